// Stand-in for the Android app's private file store used by Xamarin.Forms (the Android
// device cannot run here): a folder "data/isolated" inside the device folder.

using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    sealed class AndroidIsolatedStorageFile : IIsolatedStorageFile
    {
        readonly string _root;

        public AndroidIsolatedStorageFile()
        {
            _root = Path.Combine(global::Android.OS.Environment.DeviceDirectory, "data", "isolated");
            Directory.CreateDirectory(_root);
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(FullPath(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path)
        {
            return Task.FromResult(Directory.Exists(FullPath(path)));
        }

        public Task<bool> GetFileExistsAsync(string path)
        {
            return Task.FromResult(File.Exists(FullPath(path)));
        }

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
        {
            return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(FullPath(path))));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            return Task.FromResult<Stream>(new FileStream(FullPath(path), mode, access));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(FullPath(path), mode, access, share));
        }

        /// <summary>
        /// Leading slashes are dropped so that a rooted path such as "/cache/a" still lands under
        /// the store folder; Path.Combine would otherwise return the rooted path unchanged.
        /// </summary>
        string FullPath(string path)
        {
            return Path.Combine(_root, path.TrimStart('/', '\\'));
        }
    }
}
