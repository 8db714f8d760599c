namespace Eldavel.Mobile.Shared.Models.AssetAuditor
{
    /// <summary>
    /// The asset auditor's latest tasks, and the device's tasks the server withdrew.
    /// </summary>
    public class DownloadAssetAuditorItems : IDownloadItemBase
    {
        public string LastSyncDate { get; set; }
        public AssetAuditorTask[] Tasks { get; set; }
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
    /// An audit of one asset.
    /// </summary>
    public class AssetAuditorTask
    {
        public int TaskID { get; set; }
        public int OrgID { get; set; }
        public int EntityID { get; set; }
        public int AssetID { get; set; }
        public string TaskTitle { get; set; }
        public string DueDate { get; set; }
    }
}
