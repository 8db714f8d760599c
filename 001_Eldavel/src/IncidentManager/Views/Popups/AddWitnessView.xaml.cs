/*
 * Popup page whose layout is defined in XAML and compiled at build time.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IncidentManager.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddWitnessView : PopupPage
    {
        public AddWitnessView()
        {
            // Builds the controls declared in the XAML; named elements are null before this call.
            InitializeComponent();
        }
    }
}
