// Stand-in for Android's ConfigChanges flags (the Android OS cannot run here): the
// configuration changes an activity declares it handles itself.

using System;

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800
    }
}
