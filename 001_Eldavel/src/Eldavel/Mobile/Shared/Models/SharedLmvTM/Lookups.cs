/*
 * Lookup shapes shared by the TM and LMV apps, tied together only by id fields. Several of them
 * carry an OrgID, and areas, spaces, types and observations point at one another by their ids.
 * They hold data only.
 */
namespace Eldavel.Mobile.Shared.Models.SharedLmvTM
{
    /// <summary>
    /// Like Org, with the organisation's address fields added.
    /// </summary>
    public class OrgLookup
    {
        public int OrgID { get; set; }
        public string CompanyName { get; set; }
        public string Address { get; set; }
        public string PostCode { get; set; }
        public string Country { get; set; }
    }

    /// <summary>
    /// Each row pairs one TaskID with one ObservationID.
    /// </summary>
    public class MapTaskObservation
    {
        public int TaskObsID { get; set; }
        public int TaskID { get; set; }
        public int ObservationID { get; set; }
    }

    /// <summary>
    /// AttributeName sits beside the ids, so a row names its attribute without a further lookup.
    /// </summary>
    public class AssetAttributeValue
    {
        public int AttributeValueID { get; set; }
        public int AssetAttributeID { get; set; }
        public int AssetID { get; set; }
        public string AttributeName { get; set; }
    }

    /// <summary>
    /// AssetTypeID ties the observation to an AssetType, and ResponseList is kept as one string.
    /// </summary>
    public class AssetObservation
    {
        public int ObservationID { get; set; }
        public int AssetTypeID { get; set; }
        public int OrgID { get; set; }
        public string Observation { get; set; }
        public string ResponseList { get; set; }
    }

    public class AssetType
    {
        public int AssetTypeID { get; set; }
        public int OrgID { get; set; }
        public int AssetCategoryID { get; set; }
        public string AssetTypeName { get; set; }
        public string AssetCategoryName { get; set; }
    }

    public class EntitySchematic
    {
        public int EntitySchematicID { get; set; }
        public int OrgID { get; set; }
        public string EntitySchematicName { get; set; }
    }

    public class AssetSpace
    {
        public int AssetSpaceID { get; set; }
        public int OrgID { get; set; }
        /// <summary>
        /// Points at an AssetArea, whose BuildingID in turn points at a building.
        /// </summary>
        public int AssetAreaID { get; set; }
        public string AssetSpaceName { get; set; }
    }

    public class AssetArea
    {
        public int AssetAreaID { get; set; }
        public int BuildingID { get; set; }
        public int OrgID { get; set; }
        public string AssetAreaName { get; set; }
    }

    public class NoAccessReason
    {
        public int ReasonID { get; set; }
        public string ReasonDescription { get; set; }
    }

    public class SysDocumentType
    {
        public int DocumentTypeID { get; set; }
        public int DocumentCategoryID { get; set; }
        public string DocumentTypeName { get; set; }
    }

    public class AssetSample
    {
        public int SampleID { get; set; }
        public int AnalysisTypeID { get; set; }
        public int AssetID { get; set; }
        public int SampleResultID { get; set; }
        /// <summary>
        /// Both dates are strings, and AssetID ties the sample to an asset.
        /// </summary>
        public string DateOfResult { get; set; }
        public string DateOfSample { get; set; }
    }
}
