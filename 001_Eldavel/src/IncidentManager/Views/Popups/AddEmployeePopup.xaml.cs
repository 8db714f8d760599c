/*
 * Code-behind for a popup page from Rg.Plugins.Popup, whose layout comes from its XAML, compiled
 * at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;

namespace IncidentManager.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEmployeePopup : PopupPage
    {
        public AddEmployeePopup()
        {
            // Creates the controls declared in the XAML, so they exist before anything uses them.
            InitializeComponent();
        }
    }
}
