// Stand-in for Android's Bundle (the Android OS cannot run here): no saved state is kept.

namespace Android.OS
{
    public class Bundle
    {
    }
}
