using System.IO;
using Eldavel.Mobile;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Image;
using SkiaSharp;

namespace IncidentManager.Droid.DependancyClasses
{
    /// <summary>
    /// Makes the thumbnail of a picture taken for an incident: "name.jpg" in the pictures
    /// folder gets "name_thumb.jpg" beside it, upright and at most 300 pixels on its long side.
    /// </summary>
    public class ImageProcessor : IImageProcessor<object>
    {
        private const int THUMBSIZE = 300;
        private const int QUALITY = 80;

        public void LoadAndResizeBitmap(string fileName)
        {
            var path = Path.Combine(AppSettings.PicturesPath, fileName);
            using (var codec = SKCodec.Create(path))
            using (var bitmap = SKBitmap.Decode(codec))
            {
                var scale = System.Math.Min(1f, (float)THUMBSIZE / System.Math.Max(bitmap.Width, bitmap.Height));
                var thumbnail = bitmap.Resize(new SKImageInfo((int)(bitmap.Width * scale), (int)(bitmap.Height * scale)), SKSamplingOptions.Default);
                SaveImage(SetImageOrientation(thumbnail, ((int)codec.EncodedOrigin).ToString()), Path.ChangeExtension(path, null) + Constants.IMG_THUMBFORMAT);
            }
        }

        public void SaveImage(object bitmap, string fileName)
        {
            using (var data = ((SKBitmap)bitmap).Encode(SKEncodedImageFormat.Jpeg, QUALITY))
            using (var file = File.Create(fileName))
            {
                data.SaveTo(file);
            }
        }

        /// <summary>
        /// Turns the picture upright by its EXIF orientation: 6 is turned right, 3 upside down and
        /// 8 left; others stay as they are.
        /// </summary>
        public object SetImageOrientation(object thumbnail, string orientation)
        {
            var bitmap = (SKBitmap)thumbnail;
            var degrees = orientation == "6" ? 90 : orientation == "3" ? 180 : orientation == "8" ? 270 : 0;
            if (degrees == 0)
            {
                return bitmap;
            }

            var turned = new SKBitmap(degrees == 180 ? bitmap.Width : bitmap.Height, degrees == 180 ? bitmap.Height : bitmap.Width);
            using (var canvas = new SKCanvas(turned))
            {
                canvas.Translate(turned.Width / 2f, turned.Height / 2f);
                canvas.RotateDegrees(degrees);
                canvas.DrawBitmap(bitmap, -bitmap.Width / 2f, -bitmap.Height / 2f);
            }
            return turned;
        }
    }
}
