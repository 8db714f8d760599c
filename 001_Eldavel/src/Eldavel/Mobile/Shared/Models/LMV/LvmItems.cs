using Eldavel.Mobile.Models.Sync;

namespace Eldavel.Mobile.Shared.Models.LMV
{
    /// <summary>
    /// Monitoring-visit tasks changed since the last sync and the ids of tasks withdrawn on the
    /// server.
    /// </summary>
    public class DownloadLvmItems : IDownloadItemBase
    {
        public string LastSyncDate { get; set; }
        public LvmTask[] Tasks { get; set; }
        public int[] RemoveTasks { get; set; }

        public bool HasData()
        {
            return HasTasks();
        }

        public bool HasTasks()
        {
            return Tasks != null && Tasks.Length > 0;
        }
    }

    /// <summary>
    /// A visit to one asset; stored in Task and Map_Entity.
    /// </summary>
    public class LvmTask
    {
        public int TaskID { get; set; }
        public int OrgID { get; set; }
        public int EntityID { get; set; }
        public int AssetID { get; set; }
        public string TaskTitle { get; set; }
        public string DueDate { get; set; }
    }

    /// <summary>
    /// A completed visit as sent to the server, with its photos as base64.
    /// </summary>
    public class UploadLvmItem
    {
        public UploadLvmTask Task { get; set; }
        public UploadEntityPhoto[] Photos { get; set; }
    }

    public class UploadLvmTask
    {
        public int TaskID { get; set; }
        public int AssetID { get; set; }
        public int TaskStatusID { get; set; }
        public string Started { get; set; }
        public string Completed { get; set; }
        public string CompletionComment { get; set; }
    }
}
