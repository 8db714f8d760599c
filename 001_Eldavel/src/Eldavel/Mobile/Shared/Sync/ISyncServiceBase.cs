/*
 * Declares download and upload sync runs, each given an optional current item id.
 */
namespace Eldavel.Mobile.Shared.Sync
{
    public interface ISyncServiceBase
    {
        bool DownloadSync(int? currentItemId);
        void UploadSync(int? currentItemId);
    }
}
