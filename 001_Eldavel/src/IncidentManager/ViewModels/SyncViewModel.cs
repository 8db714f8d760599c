/*
 * Shows the last sync and a status line, binds the three sync settings directly onto the shared
 * AppSettings.SyncSettings object without backing fields, and runs a manual sync through
 * SyncService.Instance. Refresh works out both texts from the settings and the service status. It
 * runs at construction, on SyncCompleted and after every manual sync. OnSyncTapped attaches its
 * event handlers, awaits the sync, then detaches them, and hides the overlay on the main thread.
 * _isSyncing blocks a second manual sync while one is running.
 */
using System;
using System.Windows.Input;
using Eldavel.Mobile;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Network;
using Eldavel.Mobile.Shared.Sync;
using Xamarin.Forms;

namespace IncidentManager.ViewModels
{
    /// <summary>
    /// The synchronisation page: the last sync and status, the sync settings (each saved as soon
    /// as it is switched) and a manual sync. The sync events can arrive off the UI thread, so
    /// their handlers marshal to the main thread.
    /// </summary>
    public class SyncViewModel : BaseViewModel
    {
        /// <summary>
        /// Shown when the stored last sync is null or empty.
        /// </summary>
        private const string NEVER = "Never";
        private const string SYNCFAILED = "Sync failed, please try again";
        private string _lastSync;
        private string _statusText;
        private bool _isSyncing;
        public ICommand SyncCommand { get; set; }

        public string LastSync
        {
            get { return _lastSync; }
            set
            {
                if (_lastSync != value)
                {
                    _lastSync = value;
                    OnPropertyChanged(nameof(LastSync));
                }
            }
        }

        public string StatusText
        {
            get { return _statusText; }
            set
            {
                if (_statusText != value)
                {
                    _statusText = value;
                    OnPropertyChanged(nameof(StatusText));
                }
            }
        }

        public bool AutoSync
        {
            // The getter reads the shared settings object, so the switch shows a change made
            // elsewhere only once PropertyChanged is raised for it.
            get { return AppSettings.SyncSettings.AutoSync; }
            set
            {
                if (AppSettings.SyncSettings.AutoSync != value)
                {
                    AppSettings.SyncSettings.AutoSync = value;
                    SaveSettings(nameof(AutoSync));
                }
            }
        }

        public bool WifiOnly
        {
            get { return AppSettings.SyncSettings.WifiOnly; }
            set
            {
                if (AppSettings.SyncSettings.WifiOnly != value)
                {
                    AppSettings.SyncSettings.WifiOnly = value;
                    SaveSettings(nameof(WifiOnly));
                }
            }
        }

        public bool NotificationsEnabled
        {
            get { return AppSettings.SyncSettings.NotificationsEnabled; }
            set
            {
                if (AppSettings.SyncSettings.NotificationsEnabled != value)
                {
                    AppSettings.SyncSettings.NotificationsEnabled = value;
                    SaveSettings(nameof(NotificationsEnabled));
                }
            }
        }

        public SyncViewModel()
        {
            SyncCommand = new Command(OnSyncTapped);
            Refresh();
        }

        private void SaveSettings(string propertyName)
        {
            try
            {
                // A failed save is only logged. The in-memory value stays changed and the change
                // is still announced, so the switch keeps its new position even though it was not
                // stored.
                SyncSettings.Save(AppSettings.SyncSettings);
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(SaveSettings), ex.Message, ex, ex.StackTrace, true, false);
            }
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Reads the last sync and the service's status. Outside a running or failed sync the
        /// status says whether anything waits to be uploaded.
        /// </summary>
        private void Refresh()
        {
            var lastSync = AppSettings.SyncSettings.LastSync;
            LastSync = string.IsNullOrEmpty(lastSync) ? NEVER : lastSync;
            switch (SyncService.Instance.Status)
            {
                // Both transfer phases show the same in-progress text.
                case SyncStatus.Uploading:
                case SyncStatus.Downloading:
                    StatusText = Constants.LABEL_STATUS_SYNCINPROGRESS;
                    break;
                case SyncStatus.Error:
                    StatusText = SYNCFAILED;
                    break;
                default:
                    // The comparison with true makes a null SyncData count as complete.
                    StatusText = AppSettings.SyncData?.HasPendingUploads() == true ? Constants.LABEL_STATUS_SYNCREQUIRED : Constants.LABEL_STATUS_SYNCCOMPLETE;
                    break;
            }
        }

        /// <summary>
        /// The handlers are attached for this sync only: every started sync ends in SyncCompleted
        /// or SyncConnectivityDrop, and a refused one raises SyncNotAllowed, all before
        /// RunSynchronizeAsync returns. Whatever happened, the overlay goes and the status is
        /// read again afterwards.
        /// </summary>
        private async void OnSyncTapped(object obj)
        {
            // _isSyncing is cleared only inside the main-thread callback in finally, so taps that
            // arrive before that callback runs are ignored.
            if (_isSyncing)
            {
                return;
            }
            _isSyncing = true;
            var service = SyncService.Instance;
            try
            {
                // If no ILoading implementation is registered, no overlay is shown and the sync
                // still runs.
                DependencyService.Get<ILoading>()?.ShowLoadingPage();
                // Set before the await, so the status changes at once instead of after the sync.
                StatusText = Constants.LABEL_STATUS_SYNCINPROGRESS;
                // The handlers are attached before the run starts so that no event from this sync
                // is missed.
                service.SyncCompleted += OnSyncCompleted;
                service.SyncConnectivityDrop += OnSyncConnectivityDrop;
                service.SyncNotAllowed += OnSyncNotAllowed;
                await service.RunSynchronizeAsync(false);
            }
            catch (Exception ex)
            {
                Logger.LogException(GetType().Name, nameof(OnSyncTapped), ex.Message, ex, ex.StackTrace, true, false);
                Device.BeginInvokeOnMainThread(() => Toast(Constants.ALERT_CANNOTSYNC));
            }
            finally
            {
                // Detaching in finally, even after an exception, stops handlers from piling up;
                // each += adds another subscription, so a leftover handler would toast or refresh
                // twice on the next sync.
                service.SyncCompleted -= OnSyncCompleted;
                service.SyncConnectivityDrop -= OnSyncConnectivityDrop;
                service.SyncNotAllowed -= OnSyncNotAllowed;
                Device.BeginInvokeOnMainThread(() =>
                {
                    DependencyService.Get<ILoading>()?.HideLoadingPage();
                    Refresh();
                    _isSyncing = false;
                });
            }
        }

        private void OnSyncCompleted()
        {
            Device.BeginInvokeOnMainThread(Refresh);
        }

        private void OnSyncConnectivityDrop()
        {
            Device.BeginInvokeOnMainThread(() => Toast(Constants.ALERT_CANNOTSYNC));
        }

        /// <summary>
        /// Wi-Fi only without Wi-Fi (mobile data or no network) asks for Wi-Fi.
        /// </summary>
        private void OnSyncNotAllowed(bool isSyncing, NetworkState state)
        {
            // A sync already running takes precedence over the network check. With Wi-Fi only
            // switched off, any refusal not caused by a running sync gives the generic cannot-sync
            // message.
            var message = isSyncing ? Constants.ALERT_SYNCRUNNING
                : AppSettings.SyncSettings.WifiOnly && state != NetworkState.WiFi ? Constants.ALERT_TURNONWIFI
                : Constants.ALERT_CANNOTSYNC;
            Device.BeginInvokeOnMainThread(() => Toast(message));
        }

        private static void Toast(string message)
        {
            // Nothing is shown if no INotification implementation is registered.
            DependencyService.Get<INotification>()?.Alert(message, TSpan.TLong);
        }
    }
}
