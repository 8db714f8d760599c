using SQLite;

namespace Eldavel.Mobile.Shared.Models.SharedLmvTM
{
    /// <summary>
    /// The list settings of the TM and LMV apps, one row with ID 1.
    /// </summary>
    [Table("ApplicationSettings")]
    public class ApplicationSettings
    {
        [PrimaryKey]
        public int ID { get; set; }
        public int Site { get; set; }
        public int Area { get; set; }
        public int Building { get; set; }
        public int? GroupBy { get; set; }
        public int ExpandCollapse { get; set; }
        public int CompleteTask { get; set; }
        public int OrderBy { get; set; }
        public int? CurrentOrg { get; set; }
    }

    public class Org
    {
        public int OrgID { get; set; }
        public string CompanyName { get; set; }
    }

    /// <summary>
    /// The status of an asset, worked out from its tasks.
    /// </summary>
    [Table("Asset")]
    public class Asset
    {
        [PrimaryKey]
        public int AssetID { get; set; }
        public int AssetStatusID { get; set; }
    }

    public class TaskView
    {
        public int TaskStatusID { get; set; }
    }
}
