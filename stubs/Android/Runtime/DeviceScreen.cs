// Stand-in for the Android device's screen (which cannot run here): every toast, notification
// and platform message shows up as one printed line. Without a subscriber the line goes to
// Console.Out.

using System;

namespace Android.Runtime
{
    public static class DeviceScreen
    {
        public static event Action<string> LinePrinted;

        public static void Print(string line)
        {
            var handler = LinePrinted;
            if (handler != null)
            {
                handler(line);
            }
            else
            {
                Console.Out.WriteLine(line);
            }
        }
    }
}
