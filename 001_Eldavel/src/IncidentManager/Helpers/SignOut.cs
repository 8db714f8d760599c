/*
 * Drives sign-out. When auto-sync is on, pending uploads are synced first, and the outcome arrives
 * through SyncService events rather than a return value. The user is signed out only once the
 * service reports UpToDate and any warnings are confirmed. StartAsync is the entry point, while
 * ReadyToLogout and SyncNotAllowed handle the events, and both of them detach all three handlers.
 * LogOff clears local data, re-initialises and shows the login page.
 */
using System;
using System.Threading.Tasks;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Forms.Components.Alerts;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Sync;
using IncidentManager.DependancyInterfaces;
using Xamarin.Forms;

namespace IncidentManager.Helpers
{
    public static class SignOut
    {
        /// <summary>
        /// Callback handed to the confirmation alerts; it points at LogOff, which signs out only
        /// when given true.
        /// </summary>
        private static Action<object> _confirmAction;

        static SignOut()
        {
            if (_confirmAction != null)
                _confirmAction = null;

            _confirmAction += LogOff;
        }

        public static async Task StartAsync()
        {
            if (SyncService.Instance.HasPendingUploads())
            {
                // With auto-sync off, the user is told to sync manually and sign-out stops here.
                if (!AppSettings.SyncSettings.AutoSync)
                {
                    await Alert.ShowAlertAsync("Sync before sign out", "You have completed Tasks waiting to be uploaded. Please synchronise before you sign out", "OK");
                }
                else
                {
                    //check if can start sync
                    if (AppSettings.SyncSettings.WifiOnly)
                    {
                        // Wi-Fi-only mode needs a Wi-Fi connection, and mobile data does not
                        // count.
                        if (!AppSettings.SyncSettings.DeviceNetwork.IsWifiConnected())
                        {
                            Xamarin.Forms.DependencyService.Get<INotification>().Alert("Cannot sync at this time, please check internet connection [Turn on WIFI]", TSpan.TShort);
                            return;
                        }
                    }
                    else
                    {
                        // Otherwise either mobile data or Wi-Fi is enough; with neither, sign-out
                        // is abandoned.
                        if (!AppSettings.SyncSettings.DeviceNetwork.IsMobileDataEnabled() && !AppSettings.SyncSettings.DeviceNetwork.IsWifiConnected())
                        {
                            Xamarin.Forms.DependencyService.Get<INotification>().Alert("Cannot sync at this time, please check internet connection", TSpan.TShort);
                            return;
                        }
                    }
                    //ready to sync...
                    SyncService.Instance.SyncCompleted -= ReadyToLogout;
                    // Removing each handler before adding it keeps one subscription per event,
                    // even when StartAsync runs again before an earlier sync has reported back.
                    SyncService.Instance.SyncNotAllowed -= SyncNotAllowed;
                    SyncService.Instance.SyncConnectivityDrop -= ReadyToLogout;
                    SyncService.Instance.SyncCompleted += ReadyToLogout;
                    SyncService.Instance.SyncNotAllowed += SyncNotAllowed;
                    SyncService.Instance.SyncConnectivityDrop += ReadyToLogout;
                    // The loading page stays up until ReadyToLogout or SyncNotAllowed hides it.
                    Xamarin.Forms.DependencyService.Get<ILoading>().ShowLoadingPage();
                    // The sync outcome is not read here; the subscribed events continue the flow.
                    await SyncService.Instance.RunSynchronizeAsync(true);
                }
            }
            else
            {
                // Nothing is waiting to upload, so the sign-out checks run straight away.
                ReadyToLogout();
            }
        }
        
        private static async void ReadyToLogout()
        {
            // The work is marshalled onto the main thread because it shows alerts, hides the
            // loading page and may change the main page.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Detaching here stops later syncs from re-entering the sign-out flow.
                SyncService.Instance.SyncCompleted -= ReadyToLogout;
                SyncService.Instance.SyncNotAllowed -= SyncNotAllowed;
                SyncService.Instance.SyncConnectivityDrop -= ReadyToLogout;
                Xamarin.Forms.DependencyService.Get<ILoading>().HideLoadingPage();
                // Any outcome other than UpToDate, including a connectivity drop, blocks
                // sign-out.
                if (SyncService.Instance.Status != SyncStatus.UpToDate)
                {
                    await Alert.ShowAlertAsync("Warning", "There was a problem uploading your Task. All Tasks must be uploaded in order to Sign Out, please try again.", "OK");
                }
                else
                {
                    // An unfinished task's details will be deleted, so the user must confirm, and
                    // the answer goes to LogOff through _confirmAction.
                    if (AppSettings.SyncData.HasIncompleteAudit())
                    {
                        await Alert.ShowConfirmationAlertAsync("Warning", "If a Task is unfinished it's details will be Deleted. Are you sure you want to sign out?",
                            _confirmAction, false, "YES", "NO");
                    }
                    else
                    {
                        // Uploads still pending in the sync data also need confirmation before
                        // signing out.
                        if (AppSettings.SyncData.HasPendingUploads())
                        {
                            await Alert.ShowConfirmationAlertAsync("Warning", "The sync has not completed. Do you wish to proceed?", _confirmAction, false,
                                "YES", "NO");
                        }
                        else
                        {
                            // There is nothing to warn about, so sign out without asking.
                            LogOff(true);
                        }
                    }
                }
            });
        }

        public static async void LogOff(object obj)
        {
            // The argument must be a boolean, because anything else makes the cast throw; false
            // does nothing.
            if ((bool)obj)
            {
                Xamarin.Forms.DependencyService.Get<ILoading>().ShowLoadingPage();
                // A clear-down that did not run leaves the user signed in, on the page they were on.
                if (!await Xamarin.Forms.DependencyService.Get<IInitialization>().ClearDownAsync())
                {
                    Xamarin.Forms.DependencyService.Get<ILoading>().HideLoadingPage();
                    return;
                }
                // After a successful clear-down the app is re-initialised and the login page
                // replaces the current main page.
                Xamarin.Forms.DependencyService.Get<INotification>().Alert("You have now signed out", TSpan.TLong);
                Xamarin.Forms.DependencyService.Get<IInitialization>().Init();
                Application.Current.MainPage = new Views.LoginPage();
                Xamarin.Forms.DependencyService.Get<INotification>().CancelAllNotification();
                Xamarin.Forms.DependencyService.Get<ILoading>().HideLoadingPage();
            }
        }

        /// <summary>
        /// Handles a refused sync by hiding the loading page, telling the user, and detaching all
        /// three handlers, so sign-out is abandoned and a later sync cannot resume it.
        /// </summary>
        private static void SyncNotAllowed(bool wasSyncingAlready, Eldavel.Mobile.Shared.Network.NetworkState state)
        {
            Xamarin.Forms.DependencyService.Get<ILoading>().HideLoadingPage();
            Xamarin.Forms.DependencyService.Get<INotification>().Alert("Cannot sync at this time, please check internet connection", TSpan.TLong);
            SyncService.Instance.SyncCompleted -= ReadyToLogout;
            SyncService.Instance.SyncConnectivityDrop -= ReadyToLogout;
            SyncService.Instance.SyncNotAllowed -= SyncNotAllowed;
        }
    }
}
