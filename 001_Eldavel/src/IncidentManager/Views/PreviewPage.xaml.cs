using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IncidentManager.Views
{
    /// <summary>
    /// Shows the current incident's report; its view model starts fetching it when the page is
    /// built.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreviewPage : ContentPage
    {
        public PreviewPage()
        {
            // The binding context comes from the Locator resource, a new view model per page.
            InitializeComponent();
        }
    }
}
