/*
 * Shows Android toasts and status-bar notifications through the application context, so no
 * activity is needed. Sync messages are ordinary notifications with a default title, and the id
 * lets a later call replace or cancel one.
 */
using Android.App;
using Android.Widget;
using Eldavel.Mobile.Shared.Forms.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(IncidentManager.Droid.DependancyClasses.Notification))]
namespace IncidentManager.Droid.DependancyClasses
{
    /// <summary>
    /// Toasts and status-bar notifications.
    /// </summary>
    public class Notification : INotification
    {
        public void Alert(string message, TSpan toastSpan)
        {
            // Any span other than TLong gives a short toast.
            Toast.MakeText(Application.Context, message, toastSpan == TSpan.TLong ? ToastLength.Long : ToastLength.Short).Show();
        }

        public void ShowNotification(int notificationId, string title, string msg)
        {
            // Auto-cancel removes the notification once it is tapped.
            var notification = new Android.App.Notification.Builder(Application.Context)
                .SetContentTitle(title)
                .SetContentText(msg)
                .SetAutoCancel(true)
                .Build();
            // Notifying again with the same id replaces the notification already shown.
            NotificationManager.FromContext(Application.Context).Notify(notificationId, notification);
        }

        public void SyncNotification(int notificationId, string msg = null, string title = "Site Safety App")
        {
            ShowNotification(notificationId, title, msg);
        }

        public void CancelNotification(int id)
        {
            NotificationManager.FromContext(Application.Context).Cancel(id);
        }

        public void CancelAllNotification()
        {
            NotificationManager.FromContext(Application.Context).CancelAll();
        }
    }
}
