using DLToolkit.Forms.Controls;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using IncidentManager.Helpers;
using IncidentManager.Views;
using Xamarin.Forms;

namespace IncidentManager
{
    /// <summary>
    /// The app: builds the view model container before any page, then opens the sign-in page, or
    /// the main page when the platform start found a signed-in user.
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            BootStrap.Initialize();
            InitializeComponent();
            FlowListView.Init();
            DependencyService.Get<ILoading>()?.InitLoadingPage(new LoadingView());
            MainPage = AppSettings.LocalUser == null ? (Page)new LoginPage() : new MainMasterDetailPage();
        }
    }
}
