// Stand-in for the Rg.Plugins.Popup package (not served by the NuGet registry here):
// the entry point an app calls once at start-up; it only records that it was called.

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static bool IsInitialized { get; private set; }

        public static void Init()
        {
            IsInitialized = true;
        }
    }
}
