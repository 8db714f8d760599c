using System;
using System.Threading.Tasks;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Network;
using Xamarin.Forms;

namespace Eldavel.Mobile.Shared.Sync
{
    /// <summary>
    /// Runs the app's sync (AppSettings.SyncWrapper): upload first, then download, off the UI
    /// thread. One sync at a time, and only on a network the settings allow. Every sync that
    /// starts ends with SyncCompleted (Status says how it went) or, when the network is lost,
    /// SyncConnectivityDrop.
    /// </summary>
    public class SyncService : IDisposable
    {
        private const string CLASSNAME = nameof(SyncService);
        private const int NOTIFICATIONID = 1;
        private static SyncService _instance;
        private static readonly object _lock = new object();
        private bool _isSyncing;

        public static SyncService Instance
        {
            get
            {
                lock (_lock)
                {
                    return _instance ?? (_instance = new SyncService());
                }
            }
        }

        public event SyncEvent SyncCompleted;
        public event SyncEvent SyncConnectivityDrop;
        public event SyncNotAllowed SyncNotAllowed;

        /// <summary>
        /// The item open on screen, which the upload leaves alone.
        /// </summary>
        public int? CurrentItemId { get; set; }

        public SyncStatus Status { get; private set; }

        public bool HasPendingUploads()
        {
            return AppSettings.SyncData.HasPendingUploads();
        }

        /// <summary>
        /// With uploadOnly the download is skipped, as before signing out.
        /// </summary>
        public async Task RunSynchronizeAsync(bool uploadOnly)
        {
            var settings = AppSettings.SyncSettings;
            var state = settings.GetNetworkState();
            lock (_lock)
            {
                if (!_isSyncing && state != NetworkState.NoNetwork && (!settings.WifiOnly || state == NetworkState.WiFi))
                {
                    _isSyncing = true;
                }
                else
                {
                    // A refused sync does not run, so Status keeps telling how the last sync went
                    // (or that one is running).
                    SyncNotAllowed?.Invoke(_isSyncing, state);
                    return;
                }
            }

            try
            {
                var hasNewData = await Task.Run(() =>
                {
                    Status = SyncStatus.Uploading;
                    AppSettings.SyncWrapper.UploadSync(CurrentItemId);
                    if (uploadOnly)
                    {
                        return false;
                    }
                    Status = SyncStatus.Downloading;
                    return AppSettings.SyncWrapper.DownloadSync(CurrentItemId);
                });

                settings.LastSync = DateTime.Now.ToString(Constants.FORMAT_DATEDISPLAY);
                SyncSettings.Save(settings);
                Status = SyncStatus.UpToDate;
                if (hasNewData)
                {
                    DependencyService.Get<INotification>()?.SyncNotification(NOTIFICATIONID, Constants.NOTIFY_NEWAUDITS);
                }
                SyncCompleted?.Invoke();
            }
            catch (SyncConnectionException ex)
            {
                Logger.LogException(CLASSNAME, nameof(RunSynchronizeAsync), "Connection lost", ex, ex.State.ToString());
                Status = SyncStatus.CannotConnect;
                SyncConnectivityDrop?.Invoke();
            }
            catch (Exception ex)
            {
                Logger.LogException(CLASSNAME, nameof(RunSynchronizeAsync), "Sync failed", ex, ex.StackTrace);
                Status = SyncStatus.Error;
                SyncCompleted?.Invoke();
            }
            finally
            {
                _isSyncing = false;
            }
        }

        /// <summary>
        /// Drops the listeners and the instance; the next Instance starts afresh.
        /// </summary>
        public void Dispose()
        {
            lock (_lock)
            {
                SyncCompleted = null;
                SyncConnectivityDrop = null;
                SyncNotAllowed = null;
                CurrentItemId = null;
                if (_instance == this)
                {
                    _instance = null;
                }
            }
        }
    }
}
