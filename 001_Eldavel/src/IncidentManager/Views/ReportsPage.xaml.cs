/*
 * Code-behind for a Xamarin.Forms reports page that, each time it appears, clears shared actions,
 * re-enables adding and asks its view model to reload data.
 */
using IncidentManager.Models;
using IncidentManager.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IncidentManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportsPage : ContentPage
    {
        /// <summary>
        /// Static, so one value is shared by every instance of this page.
        /// </summary>
        public static bool IsDisableAdd { get; set; }

        public ReportsPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            MainMasterDetailPageViewModel.ClearActions(false);
            // Reset on every appearance, so a true value set elsewhere lasts only until the page
            // shows again.
            IsDisableAdd = false;
            (BindingContext as ReportsPageViewModel)?.LoadData();
        }
    }
}
