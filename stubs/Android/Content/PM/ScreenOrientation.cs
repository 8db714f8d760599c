// Stand-in for Android's ScreenOrientation (the Android OS cannot run here): the orientation
// an activity asks for.

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1
    }
}
