/*
 * Declares sync callbacks, one told whether a sync is running and the network state, and sync
 * states starting at UpToDate 0.
 */
namespace Eldavel.Mobile.Shared.Sync
{
    public delegate void SyncNotAllowed(bool isSyncing, Network.NetworkState state);
    public delegate void SyncEvent();

    public enum SyncStatus
    {
        UpToDate = 0,
        Uploading,
        Downloading,
        NotAllowed,
        CannotConnect,
        Error
    }
}
