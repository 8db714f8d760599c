/*
 * Constructs the view and gives gl_indicator a black background at 0.3 alpha, so whatever lies
 * behind it shows through dimmed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Eldavel.Mobile.Shared.Forms.Components.Loading.Views
{
    public partial class LoadingView : ContentView
    {
        public LoadingView()
        {
            InitializeComponent();
            gl_indicator.BackgroundColor = new Color(0, 0, 0, 0.3);
        }
    }
}
