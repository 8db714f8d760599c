// Stand-in for Android's ToastLength (the Android OS cannot run here).

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }
}
