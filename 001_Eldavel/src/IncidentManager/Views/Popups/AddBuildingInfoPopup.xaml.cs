/*
 * Code-behind whose layout is defined in the paired XAML, compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace IncidentManager.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddBuildingInfoPopup
    {
        public AddBuildingInfoPopup()
        {
            // Creates the elements declared in XAML; named controls are unset until this runs.
            InitializeComponent();
        }
    }
}
