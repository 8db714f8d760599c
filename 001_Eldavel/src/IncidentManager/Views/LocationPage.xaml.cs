/*
 * A page that loads its compiled XAML and resets the shared static IsDisableNext flag to false
 * each time it appears.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IncidentManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationPage : ContentPage
    {public static bool IsDisableNext { get; set; }

        public LocationPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The flag is static, so this reset also overwrites any value set while another page
            // was showing.
            IsDisableNext = false;
        }
    }
}
