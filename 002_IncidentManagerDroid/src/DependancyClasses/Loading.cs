using Eldavel.Mobile.Shared.Forms.Interfaces;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(IncidentManager.Droid.DependancyClasses.Loading))]
namespace IncidentManager.Droid.DependancyClasses
{
    /// <summary>
    /// The loading overlay: the app's loading view laid over the whole window while work runs.
    /// </summary>
    public class Loading : ILoading
    {
        public static ContentView LoadingView { get; private set; }
        public static bool IsShowing { get; private set; }

        public void InitLoadingPage(ContentView loadingPage = null)
        {
            LoadingView = loadingPage ?? new Eldavel.Mobile.Shared.Forms.Components.Loading.Views.LoadingView();
        }

        public void ShowLoadingPage()
        {
            IsShowing = true;
        }

        public void HideLoadingPage()
        {
            IsShowing = false;
        }
    }
}
