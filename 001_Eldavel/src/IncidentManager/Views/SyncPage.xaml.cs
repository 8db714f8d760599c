using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IncidentManager.Views
{
    /// <summary>
    /// The synchronisation page pushed from the side menu; its view model comes from the Locator.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncPage : ContentPage
    {
        public SyncPage()
        {
            InitializeComponent();
        }
    }
}
