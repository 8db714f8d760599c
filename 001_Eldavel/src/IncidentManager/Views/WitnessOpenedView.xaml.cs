/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IncidentManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WitnessOpenedView : ContentView
    {
        public WitnessOpenedView()
        {
            // Creates the child elements declared in the paired XAML.
            InitializeComponent();
        }
    }
}
