/*
 * Code-behind for a popup page whose content is defined entirely in its compiled XAML.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace IncidentManager.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeListPopup : PopupPage
    {
        public EmployeeListPopup()
        {
            // Builds the XAML-declared controls, which stay unset until this call runs.
            InitializeComponent();
        }
    }
}
