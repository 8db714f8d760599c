/*
 * One TM task as it is downloaded, nested as task, mapped entity, asset, building and site, so
 * that each task brings its location with it. Dates, times and LongLat stay strings.
 */
namespace Eldavel.Mobile.Shared.Models.TM
{
    public class DownloadTMTask
    {
        public int TaskID { get; set; }
        public int OrgID { get; set; }
        public int EntityID { get; set; }
        /// <summary>
        /// Nullable, so a task can arrive without a status or priority, and readers must handle
        /// null.
        /// </summary>
        public int? TaskStatusID { get; set; }
        public int? Priority { get; set; }
        public string DueDate { get; set; }
        public string DueTime { get; set; }
        public string TaskTitle { get; set; }
        public string TaskDescription { get; set; }
        /// <summary>
        /// A reference, so it and each nested object below it can be null.
        /// </summary>
        public TaskAssetEntity MappedAssetEntity { get; set; }
    }

    public class TaskAssetEntity
    {
        public int EntityID { get; set; }
        public int AssetID { get; set; }
        public TaskAsset Asset { get; set; }
    }

    public class TaskAsset
    {
        /// <summary>
        /// Nullable here while TaskAssetEntity.AssetID is a plain int, so the two can disagree when
        /// the asset id is missing.
        /// </summary>
        public int? AssetID { get; set; }
        public int? BuildingID { get; set; }
        public int? AssetTypeID { get; set; }
        public int? AssetSpaceID { get; set; }
        public int? AssetAreaID { get; set; }
        public string AssetName { get; set; }
        public string Barcode { get; set; }
        public string Description { get; set; }
        public string FurtherComments { get; set; }
        public TaskBuilding Building { get; set; }
    }

    public class TaskBuilding
    {
        public int BuildingID { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string Postcode { get; set; }
        public string LongLat { get; set; }
        public TaskSite Site { get; set; }
    }

    public class TaskSite
    {
        public int SiteID { get; set; }
        public string SiteName { get; set; }
    }
}
