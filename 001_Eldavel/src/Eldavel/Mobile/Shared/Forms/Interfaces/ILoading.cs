/*
 * Declares set-up, then show and hide, of a loading overlay view.
 */
using Xamarin.Forms;

namespace Eldavel.Mobile.Shared.Forms.Interfaces
{
    public interface ILoading
    {
        void InitLoadingPage(ContentView loadingPage = null);
        void ShowLoadingPage();
        void HideLoadingPage();
    }
}
