/*
 * Declares toast alerts, where TSpan chooses short (0) or long (1) display, plus device
 * notifications that are shown, updated for sync, or cancelled by integer id.
 */
namespace Eldavel.Mobile.Shared.Forms.Interfaces
{
    public enum TSpan
    {
        TShort = 0,
        TLong = 1
    }

    public interface INotification
    {
        void Alert(string message, TSpan toastSpan);
        void ShowNotification(int notificationId, string title, string msg);
        void SyncNotification(int notificationId, string msg = null, string title = "Site Safety App");
        void CancelNotification(int id);
        void CancelAllNotification();
    }
}
