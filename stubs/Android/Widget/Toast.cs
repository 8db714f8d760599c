// Stand-in for Android's Toast (the Android device cannot run here): showing a toast prints
// "[toast] text" to the device screen.

using Android.Content;
using Android.Runtime;

namespace Android.Widget
{
    public class Toast
    {
        readonly string _text;

        Toast(string text)
        {
            _text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            DeviceScreen.Print("[toast] " + _text);
        }
    }
}
