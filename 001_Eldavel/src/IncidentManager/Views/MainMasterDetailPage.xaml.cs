using System;
using IncidentManager.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IncidentManager.Views
{
    /// <summary>
    /// The signed-in shell: the side menu and, as detail, the navigation stack that starts at the
    /// reports list. The static actions let view models move through that stack.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMasterDetailPage : MasterDetailPage
    {
        public static Action<Page> PushPageAction { get; set; }
        public static Action PopPageAction { get; set; }
        public static Action PresentAction { get; set; }
        public static Func<int> GetStackCountAction { get; set; }

        public MainMasterDetailPage()
        {
            InitializeComponent();
            var navigation = new NavigationPage(new ReportsPage());
            Detail = navigation;
            PushPageAction = async page =>
            {
                // A page opened from the side menu closes the menu.
                IsPresented = false;
                await navigation.PushAsync(page);
            };
            PopPageAction = async () => await navigation.PopAsync();
            PresentAction = () => IsPresented = !IsPresented;
            GetStackCountAction = () => navigation.Navigation.NavigationStack.Count;
        }

        /// <summary>
        /// The hardware back button saves a step of the incident as its own back arrow does.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            switch (((NavigationPage)Detail).CurrentPage)
            {
                case AddIncidentDetailsPage _:
                    AddIncidentPageViewModel.BackOperation();
                    return true;
                case LocationPage _:
                    LocationPageViewModel.BackOperation();
                    return true;
                case PhotoDetailsPage _:
                    PhotoDetailsPageViewModel.BackOperation();
                    return true;
                case WitnessPage _:
                    WitnessPageViewModel.BackOperation();
                    return true;
                default:
                    return base.OnBackButtonPressed();
            }
        }
    }
}
