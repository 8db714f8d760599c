/*
 * Shapes sent up by the TM upload. They cover a task's status and times, an asset with its photos,
 * notes, responses, attribute values and samples, and signatures that can each cover several
 * tasks.
 */
using System;
using System.Linq;
using Eldavel.Mobile.Models.Sync;
using Newtonsoft.Json;
using SQLite;

namespace Eldavel.Mobile.Shared.Models.TM
{
    public class UploadTaskItem
    {
        public int TaskID { get; set; }
        public int TaskStatusID { get; set; }
        public string Started { get; set; }
        public string Completed { get; set; }

        /// <summary>
        /// Read from the CompletionComments column of the upload query.
        /// </summary>
        [Column("CompletionComments")]
        public string CompletedComments { get; set; }

        /// <summary>
        /// The associated-task query names the column CompletionComment.
        /// </summary>
        [JsonIgnore]
        public string CompletionComment
        {
            // Both names share one value. SQLite fills it from either a CompletionComments or a
            // CompletionComment column, and JsonIgnore keeps the alias out, so the JSON carries it
            // once, as CompletedComments.
            get => CompletedComments;
            set => CompletedComments = value;
        }

        public string Signature { get; set; }
    }

    public class UploadAsset
    {
        public int AssetID { get; set; }
        public int BuildingID { get; set; }
        public int AssetTypeID { get; set; }
        public int AssetAreaID { get; set; }
        public int EntityID { get; set; }
        public string Barcode { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public string FurtherComments { get; set; }
        public string LongLat { get; set; }
        public string RAG { get; set; }
        public int MissedPhotoCount { get; set; }
        /// <summary>
        /// The child items travel inside the asset, so one UploadAsset carries everything uploaded
        /// for that asset.
        /// </summary>
        public UploadEntityNoAccess NoAccess { get; set; }
        public UploadEntityPhoto[] Photos { get; set; }
        public UploadEntityNote[] Notes { get; set; }
        public uploadAssetResponse[] AssetResponses { get; set; }
        public UploadAssetAttributeValue[] AttributeValues { get; set; }
        public UploadAssetSample[] AssetSamples { get; set; }
    }

    public class Signatures
    {
        public int SignatureID { get; set; }
        public string SignatureBase { get; set; }
        public string SignedPerson { get; set; }
        public string SignedDatetime { get; set; }
        /// <summary>
        /// One signature may cover several tasks.
        /// </summary>
        public int[] TaskIDs { get; set; }

        public override string ToString()
        {
            // Hand-built JSON-like text that leaves out SignatureBase. A null TaskIDs gives [],
            // and TaskIDs of {3, 7} gives [3,7].
            return $"{{ \"SignatureID\":{SignatureID}, \"SignedPerson\":\"{SignedPerson}\", \"SignedDatetime\":\"{SignedDatetime}\", \"TaskIDs\":[{(TaskIDs == null ? string.Empty : string.Join(",", TaskIDs.Select(x => x.ToString())))}] }}";
        }
    }
}
