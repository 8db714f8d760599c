// Stand-in for Android's Build (the Android device cannot run here): names the device.

namespace Android.OS
{
    public static class Build
    {
        public static string Manufacturer
        {
            get { return "Stand-in"; }
        }

        public static string Model
        {
            get { return "Text Device"; }
        }
    }
}
