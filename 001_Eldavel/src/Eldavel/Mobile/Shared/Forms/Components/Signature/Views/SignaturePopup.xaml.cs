using Rg.Plugins.Popup.Pages;

namespace Eldavel.Mobile.Shared.Forms.Components.Signature.Views
{
    /// <summary>
    /// Shows a stored signature, handed in through SignaturePopupViewModel.ShowImageAction.
    /// </summary>
    public partial class SignaturePopup : PopupPage
    {
        public SignaturePopup()
        {
            InitializeComponent();
        }
    }
}
