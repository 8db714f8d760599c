/*
 * Makes a support export off the UI thread. The database zip is written first and the pictures zip
 * second, then a notification tells the user whether it worked. Any exception from either step is
 * caught, logged and turned into a failure alert, so the caller's await does not throw. A failure
 * in the second step can leave the first zip already written.
 */
using System.IO;
using System.Threading.Tasks;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Logging;
using Xamarin.Forms;

namespace Eldavel.Mobile.Shared.Forms.Components.FileSystem
{
    /// <summary>
    /// Copies the database and the pictures, each as a zip, into the backup folder
    /// (AppSettings.DBBackupPath) so support can read them off the device.
    /// </summary>
    public static class ExportFiles
    {
        public static async Task ExportDataAsync()
        {
            // Fetched before the try so that the catch can use it too; the ?. calls skip the alert
            // when no INotification is registered.
            var notification = DependencyService.Get<INotification>();
            try
            {
                await Task.Run(() =>
                {
                    var fileSystem = DependencyService.Get<IFileSystem>();
                    Directory.CreateDirectory(AppSettings.DBBackupPath);
                    fileSystem.ExportZip(new[] { AppSettings.DbPath }, Path.Combine(AppSettings.DBBackupPath, AppSettings.BackUpFileName));
                    // A missing pictures folder gives an empty list, and ExportZip is still called
                    // with it.
                    var pictures = Directory.Exists(AppSettings.PicturesPath) ? Directory.GetFiles(AppSettings.PicturesPath) : new string[0];
                    fileSystem.ExportZip(pictures, Path.Combine(AppSettings.DBBackupPath, AppSettings.BackUpPicFileName));
                });
                notification?.Alert("Database exported to " + AppSettings.DBBackupPath, TSpan.TLong);
            }
            catch (System.Exception ex)
            {
                Logger.LogException(nameof(ExportFiles), nameof(ExportDataAsync), "Export failed", ex, ex.StackTrace);
                notification?.Alert("Database could not be exported", TSpan.TLong);
            }
        }
    }
}
