/*
 * Plain data shapes sent in uploads: photos with their base64 content, no-access records, notes,
 * asset responses, attribute values and samples. They hold values only and have no behaviour apart
 * from IsSet.
 */
namespace Eldavel.Mobile.Models.Sync
{
    /// <summary>
    /// A photo sent with an upload; ImageContent holds the picture as base64.
    /// </summary>
    public class UploadEntityPhoto
    {
        public string ImageName { get; set; }
        public string ImageType { get; set; }
        /// <summary>
        /// Left null for the signature images added to an incident upload.
        /// </summary>
        public string TimeStamp { get; set; }
        /// <summary>
        /// Filled by the sync data classes from the file in the pictures folder; null when that
        /// file was missing.
        /// </summary>
        public string ImageContent { get; set; }
    }

    public class UploadEntityNoAccess
    {
        public int NoAccessID { get; set; }
        public int EntityID { get; set; }
        public int ReasonID { get; set; }
        public string Timestamp { get; set; }
        public string Comment { get; set; }

        /// <summary>
        /// True when a reason was recorded.
        /// </summary>
        public bool IsSet()
        {
            // ReasonID 0 is the default int value, so a record created without a reason reads as
            // not set.
            return ReasonID != 0;
        }
    }

    public class UploadEntityNote
    {
        public int NoteID { get; set; }
        public int EntityID { get; set; }
        public string Note { get; set; }
        public string Timestamp { get; set; }
    }

    public class uploadAssetResponse
    {
        public int TaskObsID { get; set; }
        public string ResponseJson { get; set; }
        public string RagResult { get; set; }
    }

    public class UploadAssetAttributeValue
    {
        public int AttributeValueID { get; set; }
        public string AttributeValue { get; set; }
        public int AssetID { get; set; }
    }

    public class UploadAssetSample
    {
        public int SampleID { get; set; }
        public int AssetID { get; set; }
        public int AnalysisTypeID { get; set; }
        public int SampleResultID { get; set; }
        public string DateOfSample { get; set; }
        public string DateOfResult { get; set; }
    }
}
