/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IncidentManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NonEmployeeOpenedView : ContentView
    {
        public NonEmployeeOpenedView()
        {
            // Builds the XAML-declared content; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
