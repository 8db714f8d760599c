/*
 * Holds process-wide settings in static members: file and folder names, paths, the current API
 * key, the auth cookie, the local user and pluggable service instances. Initialize copies the
 * names from an AppConfig and must run before DbPath is first read. Assigning AppSpecificConfig
 * also sets the API key, and SetUserToken later joins a user token onto it. ClearDown resets the
 * session state but leaves the key as it is.
 */
#region

using System;
using Eldavel.Mobile.Shared.Api.Base;
using Eldavel.Mobile.Shared.Encryption;
using Eldavel.Mobile.Shared.Environment;
using Eldavel.Mobile.Shared.Image;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models;
using Eldavel.Mobile.Shared.Sync;
using System.IO;
using System.Net;

#endregion

namespace Eldavel.Mobile.Shared
{
    public static class AppSettings
    {
        private const string TOKENFORMAT = "{0}:{1}";
        private const string ENCKEY = "00000000-0000-0000-0000-000000000000";
        /// <summary>
        /// Index 4 is the app name, index 1 a newline, and 0, 2 and 3 are version, environment and
        /// log level.
        /// </summary>
        private const string DEBUGINFO = "{4}{1}Application Version: {0}{1}Environment: {2}{1}LogLevel: {3}";
        private static string _picPath = null;
        private static string _dbPath = null;
        private static ApplicationConfig _appConfig;
        private static string _apiKey;

        private static SyncSettings _syncSettings = new SyncSettings();

        public static Apps App { get; private set; }

        public static ApplicationConfig AppSpecificConfig
        {
            get
            {
                return _appConfig;
            }
            set
            {
                _appConfig = value;
                // Setting a new config resets the key to the config's own key and drops any user
                // token. A null value throws here.
                _apiKey = value.ApiKey;
            }
        }

        public static string LogFileDir { get; set; }

        public static string ApiKey => _apiKey;

        public static Cookie AuthCookie { get; internal set; }

        public static string LogFilePath { get; set; }

        public static string FileViewerUrl => AppSpecificConfig?.FileViewerUrl;

        public static string DatabaseFileName { get; private set; }

        public static string BackupFolderName { get; private set; }

        public static string LoggerFolderName { get; private set; }

        public static string BackUpFileName { get; private set; }

        public static string BackUpPicFileName { get; private set; }

        public static string PictureFileName { get; private set; }

        public static string PicturesPath
        {
            get
            {                
                return _picPath;
            }
            set
            {
                _picPath = value;
            }
        }

        public static string AssetPath => System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

        public static string DbPath
        {
            get
            {
                if (_dbPath == null)
                {
                    // Used only when Initialize left _dbPath null. The database file name is
                    // combined with MyDocuments, and the result is cached for all later reads.
                    _dbPath = Path.Combine(AssetPath, DatabaseFileName);
                }
                return _dbPath;
            }
        }

        public static string DBBackupPath { get; set; }

        public static string DomainUrl => AppSpecificConfig?.ApiUrl;

        public static UserAccount LocalUser { get; set; }

        /// <summary>
        /// Hashed from the constant key with Sha256HashUtility again on every read.
        /// </summary>
        public static string SaltKey => Sha256HashUtility.GetKeyUsingString(ENCKEY);

        public static SyncSettings SyncSettings
        {
            get
            {
                return _syncSettings;
            }
            set
            {
                _syncSettings = value;
            }
        }

        /// <summary>
        /// If AppName is "App" and AppVersion is "2", this yields "App", a newline, then
        /// "Application Version: 2", with environment and log level on the next lines. A missing
        /// config leaves those fields blank.
        /// </summary>
        public static string DebugInfo =>
            string.Format(DEBUGINFO, AppSpecificConfig?.AppVersion, System.Environment.NewLine, AppSpecificConfig?.EnvName,
                Logger.LogLevel.ToString(), AppSpecificConfig?.AppName);

        public static IImageProcessor<object> ImageProcessor { get; set; }

        public static ISyncService<object, object> SyncTaskService { get; set; }

        public static ISyncServiceBase SyncWrapper { get; set; }

        public static ISyncData<object> SyncData { get; set; }

        public static void ClearDown()
        {
            AuthCookie = null;
            // The API key is not reset here. Call SetUserToken(null) to drop a user token.
            LocalUser = null;
        }

        public static void SetUserToken(string token)
        {
            if (AppSpecificConfig == null)
            {
                // Without a config there is no base key, so the current key stays unchanged.
                return;
            }

            if (token == null)
            {
                _apiKey = AppSpecificConfig.ApiKey;
                return;
            }

            // With base key "abc" and token "t1", the key becomes "abc:t1".
            _apiKey = string.Format(TOKENFORMAT, AppSpecificConfig.ApiKey, token);
        }

        public static void Initialize(AppConfig appConfig)
        {
            DatabaseFileName = appConfig.DbName;
            BackupFolderName = appConfig.BackupFolderName;
            LoggerFolderName = appConfig.LoggerFolderName;
            PictureFileName = appConfig.PictureDirectoryName;
            BackUpFileName = appConfig.BackUpFileName;
            BackUpPicFileName = appConfig.BackUpPicFileName;
            // A null DbPath here lets DbPath build the path itself on first use.
            _dbPath = appConfig.DbPath;
            App = appConfig.App;
        }
    }
}
