// Stand-in for Xamarin.Forms' Android colour conversion (the Android platform cannot run
// here): a Forms colour (0..1 components) becomes an Android ARGB colour; Color.Default
// becomes transparent.

using AColor = Android.Graphics.Color;

namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color color)
        {
            if (color.IsDefault)
            {
                return AColor.Transparent;
            }

            return new AColor(ToByte(color.R), ToByte(color.G), ToByte(color.B), ToByte(color.A));
        }

        static int ToByte(double component)
        {
            var value = (int)System.Math.Round(component * 255);
            if (value < 0)
            {
                return 0;
            }

            return value > 255 ? 255 : value;
        }
    }
}
