// Stand-in for Android's View (the Android OS cannot run here): a view only remembers its
// background colour, which the screen program reads back.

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
            BackgroundColor = color;
        }
    }
}
