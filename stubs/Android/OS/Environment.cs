// Stand-in for Android's Environment (the Android device cannot run here): the device's
// storage is one folder on disk, IM_DEVICE_DIR (default <temp>/im-device), with external
// storage in its "sdcard" folder. Folders are created when asked for.

using System.IO;

namespace Android.OS
{
    public static class Environment
    {
        public static readonly string DirectoryPictures = "Pictures";

        public static readonly string DirectoryDownloads = "Download";

        internal static string DeviceDirectory
        {
            get
            {
                var dir = System.Environment.GetEnvironmentVariable("IM_DEVICE_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Path.GetTempPath(), "im-device");
                }

                return dir;
            }
        }

        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                var dir = Path.Combine(DeviceDirectory, "sdcard");
                Directory.CreateDirectory(dir);
                return new Java.IO.File(dir);
            }
        }

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var dir = Path.Combine(ExternalStorageDirectory.AbsolutePath, type);
            Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }
    }
}
