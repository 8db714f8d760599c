// Stand-in for Android's keyboard service (the Android device cannot run here): there is no
// soft keyboard, so hiding it always succeeds.

namespace Android.Views.InputMethods
{
    public class InputMethodManager
    {
        internal static readonly InputMethodManager Instance = new InputMethodManager();

        public bool HideSoftInputFromWindow(object windowToken, HideSoftInputFlags flags)
        {
            return true;
        }
    }
}
