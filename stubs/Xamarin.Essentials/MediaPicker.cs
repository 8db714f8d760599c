// Stand-in for the Xamarin.Essentials package (not served by the NuGet registry here; the
// real one only throws off a phone): the camera. A capture writes a blank placeholder
// picture, a real 640x480 light grey JPEG made with SkiaSharp, into FileSystem.CacheDirectory.

using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;

namespace Xamarin.Essentials
{
    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    public class FileResult
    {
        public FileResult(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
            {
                throw new ArgumentNullException(nameof(fullPath));
            }

            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }

        public string FileName { get; }

        /// <summary>
        /// This stub always returns image/jpeg, while Xamarin.Essentials works out the content type
        /// from the file.
        /// </summary>
        public string ContentType
        {
            get { return "image/jpeg"; }
        }

        public Task<Stream> OpenReadAsync()
        {
            return Task.FromResult<Stream>(File.OpenRead(FullPath));
        }
    }

    public static class MediaPicker
    {
        private const int PhotoWidth = 640;
        private const int PhotoHeight = 480;
        private static readonly object NameGate = new object();

        /// <summary>
        /// This stub always returns true, while in Xamarin.Essentials the result depends on the
        /// device having a camera.
        /// </summary>
        public static bool IsCaptureSupported
        {
            get { return true; }
        }

        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null)
        {
            return Task.Run(() =>
            {
                byte[] jpeg = MakePlaceholderJpeg();
                string path = ReserveUniquePath(FileSystem.CacheDirectory);
                File.WriteAllBytes(path, jpeg);
                return new FileResult(path);
            });
        }

        private static byte[] MakePlaceholderJpeg()
        {
            var info = new SKImageInfo(PhotoWidth, PhotoHeight);
            using (SKSurface surface = SKSurface.Create(info))
            {
                surface.Canvas.Clear(new SKColor(0xD3, 0xD3, 0xD3));
                surface.Canvas.Flush();
                using (SKImage image = surface.Snapshot())
                using (SKData data = image.Encode(SKEncodedImageFormat.Jpeg, 90))
                {
                    return data.ToArray();
                }
            }
        }

        // Names are IMG_yyyyMMdd_HHmmss_fff.jpg; two captures in the same millisecond wait for the next one.
        private static string ReserveUniquePath(string directory)
        {
            lock (NameGate)
            {
                while (true)
                {
                    string name = "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".jpg";
                    string path = Path.Combine(directory, name);
                    if (!File.Exists(path))
                    {
                        using (new FileStream(path, FileMode.CreateNew))
                        {
                        }

                        return path;
                    }

                    Thread.Sleep(1);
                }
            }
        }
    }
}
