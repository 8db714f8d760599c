/*
 * Packs files into one zip archive and reads pictures from the pictures folder into memory.
 * Neither method catches errors, so a missing source file reaches the caller as an exception.
 */
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Eldavel.Mobile;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Forms.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(IncidentManager.Droid.DependancyClasses.FileSystem))]
namespace IncidentManager.Droid.DependancyClasses
{
    public class FileSystem : IFileSystem
    {
        /// <summary>
        /// Writes the files into one zip at destination, replacing an older one.
        /// </summary>
        public void ExportZip(string[] filenames, string destination)
        {
            // File.Delete does nothing when no file is there, so the first export needs no check.
            File.Delete(destination);
            using (var zip = ZipFile.Open(destination, ZipArchiveMode.Create))
            {
                foreach (var file in filenames)
                {
                    // Each entry is stored under its bare file name, without its folders.
                    zip.CreateEntryFromFile(file, Path.GetFileName(file));
                }
            }
        }

        /// <summary>
        /// The picture (or its thumbnail) from the pictures folder, as a seekable stream.
        /// </summary>
        public async Task<object> GetImageBytesAsync(string filename, string extension = "", bool isOriginalImage = true, bool isStreamImage = false)
        {
            var path = Path.Combine(AppSettings.PicturesPath, filename + extension);
            if (!isOriginalImage)
            {
                // For a thumbnail the extension is replaced: a path ending in x.jpg becomes x
                // followed by Constants.IMG_THUMBFORMAT.
                path = Path.ChangeExtension(path, null) + Constants.IMG_THUMBFORMAT;
            }
            // The whole file is copied into memory, so the returned stream stays readable after
            // the file is closed.
            var stream = new MemoryStream();
            using (var file = File.OpenRead(path))
            {
                await file.CopyToAsync(stream);
            }
            // Rewound so readers start at the first byte.
            stream.Position = 0;
            return stream;
        }
    }
}
