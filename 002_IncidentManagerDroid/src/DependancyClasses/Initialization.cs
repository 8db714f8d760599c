/*
 * Android start-up and sign-out teardown for the app, registered as its Xamarin.Forms
 * IInitialization dependency. Run keeps its arguments in static fields, configures AppSettings,
 * copies the bundled SQLite database out of the app assets on first launch and sets the picture,
 * log and backup paths. It may then start a background sync. IsInitialized makes repeated Run
 * calls do nothing until ClearDownAsync logs off, deletes local data and resets the flag, after
 * which Init can run Run again with the kept arguments.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Api;
using Eldavel.Mobile.Shared.Api.Base;
using Eldavel.Mobile.Shared.Data;
using Eldavel.Mobile.Shared.Environment;
using Eldavel.Mobile.Shared.Forms.Components.Network;
using Eldavel.Mobile.Shared.Image;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Sync;
using Environment = System.Environment;
using Path = System.IO.Path;
using SQLitePCL;
using Eldavel.Mobile.Shared.Models;
using IncidentManager.DependancyInterfaces;

[assembly: Xamarin.Forms.Dependency(typeof(IncidentManager.Droid.DependancyClasses.Initialization))]
namespace IncidentManager.Droid.DependancyClasses
{
    public class Initialization : IInitialization
    {
        #region Singleton Implementation

        private static Initialization _instance;
        /// <summary>
        /// Lazily created on first read. All state here is static, so this and any instance the
        /// dependency service creates share it.
        /// </summary>
        public static Initialization Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Initialization();
                }
                return _instance;
            }
        }

        #endregion

        public static string AssetPath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
        }

        public static bool IsInitialized { get; private set; }

        // What the first Run was given, for Init to run again with after a sign-out.
        private static ApplicationConfig _env;
        private static ISyncServiceBase _syncWrapper;
        private static ISyncData<object> _syncData;
        private static ISyncService<object, object> _syncTasks;
        private static AppConfig _appConfig;

        /// <summary>
        /// Before any Run call, every stored argument is still null, so Run would receive nulls.
        /// </summary>
        public void Init()
        {
            Run(_env, _syncWrapper, _syncData, _syncTasks, _appConfig);
        }

        public void Run(ApplicationConfig env, ISyncServiceBase syncWrapper, 
            ISyncData<object> syncData, ISyncService<object, object> syncTasks, AppConfig appConfig)
        {
            // Later calls change nothing until ClearDownAsync resets the flag.
            if (IsInitialized)
            {
                return;
            }

            _env = env;
            _syncWrapper = syncWrapper;
            _syncData = syncData;
            _syncTasks = syncTasks;
            _appConfig = appConfig;

            // Goes first because the lines below read DbPath, DatabaseFileName and the folder
            // names from AppSettings.
            AppSettings.Initialize(appConfig);

            env.DeviceName = $"{Build.Manufacturer} {Build.Model}";

            // Sets up the SQLitePCL native provider before anything below opens the database.
            Batteries_V2.Init();

            // The asset copy happens only when no database file exists, so an existing local
            // database and its data are kept.
            if (!File.Exists(AppSettings.DbPath))
            {
                using (var br = new BinaryReader(Application.Context.Assets.Open(AppSettings.DatabaseFileName)))
                {
                    using (var bw = new BinaryWriter(File.Open(AppSettings.DbPath, FileMode.OpenOrCreate)))
                    {
                        byte[] buffer = new byte[2048];
                        int len;
                        // Copies in 2048-byte chunks. Read returns 0 at the end of the asset,
                        // which ends the loop.
                        while ((len = br.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            bw.Write(buffer, 0, len);
                        }
                    }
                }
            }

            AppSettings.SyncSettings = SyncSettings.Load();

            AppSettings.ImageProcessor = new ImageProcessor();
               
            AppSettings.SyncWrapper = syncWrapper;
            AppSettings.SyncTaskService = syncTasks;
            AppSettings.SyncData = syncData;
            AppSettings.AppSpecificConfig = env;

            // The leading dot gives a hidden folder name on Android's Unix file system.
            AppSettings.PicturesPath = Path.Combine(
                Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).AbsolutePath,
                "." + AppSettings.PictureFileName);

            AppSettings.LogFileDir = Path.Combine(
                Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath,
                AppSettings.LoggerFolderName);

            // One log file per day, named by an eight-digit yyyyMMdd stamp taken at start-up.
            AppSettings.LogFilePath = Path.Combine(AppSettings.LogFileDir, DateTime.Now.ToString("yyyyMMdd") + ".log");

            AppSettings.DBBackupPath = Path.Combine(
                Android.OS.Environment.ExternalStorageDirectory.AbsolutePath,
                AppSettings.BackupFolderName);

            AppSettings.SyncSettings.DeviceNetwork = new NetworkStatus();

            var hasLocalUser = AccountData.HasLocalUser();

            if (hasLocalUser)
            {
                var localUser = AccountData.GetLocalUser();

                if (AppSettings.SyncSettings.AutoSync)
                {
                    // A sync is due if none has ever run, or enough minutes have passed. For
                    // example, with SyncFrequencyMins 60 and the last sync 90 minutes ago, 90 >=
                    // 60 starts one.
                    if (!AppSettings.SyncSettings.LastSyncDate.HasValue ||
                        (DateTime.Now - AppSettings.SyncSettings.LastSyncDate.Value).TotalMinutes >= AppSettings.SyncSettings.SyncFrequencyMins)
                    {
                        // Not awaited, so Run finishes while the sync carries on.
                        SyncService.Instance.RunSynchronizeAsync(false);
                    }
                }
            }

            // Set only at the end, so an exception above leaves it false and the next Run tries
            // again.
            IsInitialized = true;
        }

        public async Task<bool> ClearDownAsync()
        {
            // Returns false when there is nothing to clear.
            if (!IsInitialized)
                return false;
                        
            // The server logoff is awaited before the local account and settings are removed.
            await AccountService.MobileLogoffAsync();

            AppSettings.ClearDown();

            AccountData.RemoveLocalUser();

            // The sync service is disposed before its database file is deleted.
            SyncService.Instance.Dispose();
            File.Delete(AppSettings.DbPath);

            // Failures while deleting pictures are logged, not thrown, so the flag is still reset
            // and true is returned.
            try
            {
                if (Directory.Exists(AppSettings.PicturesPath))
                {
                    foreach (var file in Directory.GetFiles(AppSettings.PicturesPath))
                    {
                        if (File.Exists(file))
                        {
                            File.Delete(file);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException("Initialization", "ClearDown", string.Empty, ex, ex.StackTrace, false, true);
            }

            IsInitialized = false;

            return true;
        }
    }
}
