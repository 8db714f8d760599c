// Stand-in for Android's NotificationManager (the Android OS cannot run here): showing or
// cancelling a notification prints one line to the device screen.

using Android.Content;
using Android.Runtime;

namespace Android.App
{
    public class NotificationManager
    {
        static readonly NotificationManager s_instance = new NotificationManager();

        public static NotificationManager FromContext(Context context)
        {
            return s_instance;
        }

        public void Notify(int id, Notification notification)
        {
            DeviceScreen.Print("[notification " + id + "] " + notification.Title + ": " + notification.Text);
        }

        public void Cancel(int id)
        {
            DeviceScreen.Print("[notification " + id + " cancelled]");
        }

        public void CancelAll()
        {
            DeviceScreen.Print("[all notifications cancelled]");
        }
    }
}
