// Stand-in for Android's Activity (the Android OS cannot run here): the screen program
// creates the app's activity and starts it with PerformCreate, which runs OnCreate on the
// main-thread loop as Android would.

using Android.OS;
using Android.Views;
using Xamarin.Forms.Platform.Android;

namespace Android.App
{
    public class Activity : Android.Content.Context
    {
        public Activity()
        {
            Application.SetCurrentContext(this);
        }

        // The view that has the keyboard focus; null when nothing is focused. The screen
        // program may set it to simulate a focused field.
        public View CurrentFocus { get; set; }

        public void PerformCreate(Bundle savedInstanceState)
        {
            MainThread.Run(() => OnCreate(savedInstanceState));
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }
    }
}
