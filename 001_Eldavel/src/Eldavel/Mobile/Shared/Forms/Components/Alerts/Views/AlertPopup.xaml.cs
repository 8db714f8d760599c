using Rg.Plugins.Popup.Pages;

namespace Eldavel.Mobile.Shared.Forms.Components.Alerts.Views
{
    /// <summary>
    /// Shows the alert that Alert set up, through AlertPopupViewModel.
    /// </summary>
    public partial class AlertPopup : PopupPage
    {
        public AlertPopup()
        {
            InitializeComponent();
        }
    }
}
