/*
 * Declares the items pending upload, lookup by id, and checks for incomplete audits.
 */
using System.Collections.Generic;

namespace Eldavel.Mobile.Shared.Sync
{
    public interface ISyncData<T>
    {
        List<T> UploadItems { get; }

        bool HasIncompleteAudit();
        bool HasPendingUploads();

        T GetUploadItem(int id);
    }
}
