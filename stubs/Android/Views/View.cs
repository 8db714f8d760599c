// Stand-in for Android's View (the Android OS cannot run here): a view only remembers its
// background colour, which the screen program reads back. As on Android, only the main thread
// may change it.

using Android.Graphics;

namespace Android.Views
{
    public class View
    {
        readonly object _windowToken = new object();

        public Color BackgroundColor { get; private set; }

        public object WindowToken
        {
            get { return _windowToken; }
        }

        public void SetBackgroundColor(Color color)
        {
            if (!Xamarin.Forms.Platform.Android.MainThread.IsMainThread)
            {
                throw new System.InvalidOperationException("Only the original thread that created a view hierarchy can touch its views.");
            }
            BackgroundColor = color;
        }
    }
}
