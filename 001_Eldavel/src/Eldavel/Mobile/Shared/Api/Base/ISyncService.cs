/*
 * Declares the sync calls: a count of new tasks since a last-sync date string, task data of type T
 * fetched by date and ids, and upload of type J.
 */
using System.Threading.Tasks;

namespace Eldavel.Mobile.Shared.Api.Base
{
    public enum RequestType
    {
        GET,
        POST,
        PUT,
        DELETE
    }

    public interface ISyncService<T,J>
    {
        Task<ServiceResponse<int>> GetNewTaskCountAsync(string lastSyncDate);
        string GetReportViewAsync(string data);
        Task<ServiceResponse<T>> GetLatestTasksAsync(string lastSyncDate, int[] taskIds);
        Task<ServiceResponse<bool>> SendCompletedTaskAsync(J uploadData);
    }
}
