// Stand-in for the Xamarin.Essentials package (not served by the NuGet registry here; the
// real one only throws off a phone): the app's cache and data folders, "cache" and "files"
// under the device folder named by IM_DEVICE_DIR (default: <temp>/im-device), made on demand.

using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public const string DeviceDirVariable = "IM_DEVICE_DIR";

        public static string CacheDirectory
        {
            get { return DeviceSubdirectory("cache"); }
        }

        public static string AppDataDirectory
        {
            get { return DeviceSubdirectory("files"); }
        }

        private static string DeviceSubdirectory(string name)
        {
            string root = Environment.GetEnvironmentVariable(DeviceDirVariable);
            if (string.IsNullOrWhiteSpace(root))
            {
                root = Path.Combine(Path.GetTempPath(), "im-device");
            }

            string path = Path.Combine(root, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
