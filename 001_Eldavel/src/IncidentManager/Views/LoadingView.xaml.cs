/*
 * Loading overlay view whose indicator element gets a translucent black backdrop.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IncidentManager.Views
{
    public partial class LoadingView : ContentView
    {
        public LoadingView()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates gl_indicator; alpha 0.3 gives black
            // at 30% opacity.
            gl_indicator.BackgroundColor = new Color(0, 0, 0, 0.3);
        }
    }
}
