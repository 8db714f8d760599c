/*
 * Declares task ids to remove, plus checks for data and tasks.
 */
namespace Eldavel.Mobile.Shared.Models
{
    public interface IDownloadItemBase
    {
        int[] RemoveTasks { get; set; }

        bool HasData();
        bool HasTasks();
    }
}
