using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IncidentManager.Views
{
    /// <summary>
    /// Shows one incident photo. Its view model, from the Locator, receives the photo through
    /// PhotoViewPageViewModel.GetImageAction once the page has been pushed.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoViewPage : ContentPage
    {
        public PhotoViewPage()
        {
            InitializeComponent();
        }
    }
}
