/*
 * Content view whose layout is declared in its XAML, which the attribute compiles at build time.
 */
using IncidentManager.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IncidentManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeOpenedView : ContentView
    {
        public EmployeeOpenedView()
        {
            // Loads the XAML layout; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
