/*
 * Moves task-management data between a downloaded batch, the local database and upload objects,
 * all through DataService. InsertDownloadedData stores a batch: tasks and their asset, site and
 * building rows are added only when missing, while observation and lookup rows are replaced.
 * GetUploadData groups each completed task with the other completed tasks on the same entity. It
 * then attaches the asset with its notes, photos as base64, responses, attributes, samples and a
 * RAG rating. The DeleteUploadItemData overloads remove those rows, dependents before parents.
 * They then either drop an asset and building no longer used or recompute the asset's status from
 * its remaining tasks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Eldavel.Mobile;
using Eldavel.Mobile.Models;
using Eldavel.Mobile.Models.Sync;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Data.SharedLmvTM;
using Eldavel.Mobile.Shared.Models;
using Eldavel.Mobile.Shared.Models.TM;
using Eldavel.Mobile.Shared.Sync;
using Eldavel.Mobile.Shared.Models.SharedLmvTM;

namespace Eldavel.Mobile.Data
{
    /// <summary>
    /// Holds no state of its own; everything is read from and written to the database on each call.
    /// </summary>
    public class TMSyncData : ISyncData<object>
    {

        /// <summary>
        /// Each collection in the batch is written in its own loop, one statement per row. Task and
        /// its location chain use INSERT OR IGNORE, so a row whose key already exists keeps every
        /// column it had, including Started and Completed.
        /// </summary>
        public static void InsertDownloadedData(DownloadTMItems download)
        {
            // Tasks
            foreach (DownloadTMTask task in download.Tasks)
            {
                // Numeric placeholders are written bare and text ones inside quotes. DueDate goes
                // through EscapeSqlText, so a null date is stored as an empty string literal.
                DataService.ExecuteNonQuery(string.Format("INSERT OR IGNORE INTO Task (TaskID, OrgID, EntityID, TaskStatusID, Priority, DueDate, DueTime, TaskPlanTitle, TaskDescription) VALUES ({0}, {1}, {2}, {3}, {4}, '{5}', '{6}', '{7}', '{8}');", task.TaskID, task.OrgID, task.EntityID, task.TaskStatusID.DefaultSql(), task.Priority.DefaultSql(), EscapeSqlText(task.DueDate), task.DueTime.OverrideSingleQuote(), task.TaskTitle.OverrideSingleQuote(), task.TaskDescription.OverrideSingleQuote()));

                // Asset/Entity
                DataService.ExecuteNonQuery(string.Format("INSERT OR IGNORE INTO Map_Entity (EntityID, AssetID, EntityType, BuildingID) VALUES ({0}, {1}, 'A', {2});", task.MappedAssetEntity.EntityID, task.MappedAssetEntity.AssetID, task.MappedAssetEntity.Asset.Building.BuildingID));
                // The Map_Entity row written just above carries type 'A', which GetUploadData
                // later filters on. The asset row starts with Flag 0 and, like the mapping, is
                // skipped when it already exists.
                DataService.ExecuteNonQuery(string.Format("INSERT OR IGNORE INTO Asset (AssetID, Name,\tBarcode, BuildingID, AssetTypeID, AssetSpaceID, Description, FurtherComments, Flag, AssetAreaID) VALUES ({0}, '{1}', '{2}', {3}, {4}, {5}, '{6}', '{7}', 0, {8});", task.MappedAssetEntity.Asset.AssetID.DefaultSql(), task.MappedAssetEntity.Asset.AssetName.OverrideSingleQuote().DefaultSql(), task.MappedAssetEntity.Asset.Barcode.OverrideSingleQuote().DefaultSql(), task.MappedAssetEntity.Asset.Building.BuildingID.DefaultSql(), task.MappedAssetEntity.Asset.AssetTypeID.DefaultSql(), task.MappedAssetEntity.Asset.AssetSpaceID.DefaultSql(), task.MappedAssetEntity.Asset.Description.OverrideSingleQuote().DefaultSql(), task.MappedAssetEntity.Asset.FurtherComments.OverrideSingleQuote().DefaultSql(), task.MappedAssetEntity.Asset.AssetAreaID.DefaultSql()));

                // Site/Building
                DataService.ExecuteNonQuery(string.Format("INSERT OR IGNORE INTO Site (SiteID, SiteName, BuildingID) VALUES ({0}, '{1}',{2});", task.MappedAssetEntity.Asset.Building.Site.SiteID, task.MappedAssetEntity.Asset.Building.Site.SiteName.OverrideSingleQuote(), task.MappedAssetEntity.Asset.BuildingID));
                // Buildings are keyed by BuildingID, so several tasks on assets in one building
                // add it only once. LongLat is escaped with EscapeSqlText, which doubles its
                // single quotes.
                DataService.ExecuteNonQuery(string.Format("INSERT OR IGNORE INTO Building (BuildingID, AddressLine1, AddressLine2, City, Postcode, LongLat, SiteID) VALUES ({0}, '{1}', '{2}', '{3}', '{4}', '{5}', {6});", task.MappedAssetEntity.Asset.Building.BuildingID, task.MappedAssetEntity.Asset.Building.AddressLine1.OverrideSingleQuote(), task.MappedAssetEntity.Asset.Building.AddressLine2.OverrideSingleQuote(), task.MappedAssetEntity.Asset.Building.City.OverrideSingleQuote(), task.MappedAssetEntity.Asset.Building.Postcode.OverrideSingleQuote(), EscapeSqlText(task.MappedAssetEntity.Asset.Building.LongLat), task.MappedAssetEntity.Asset.Building.Site.SiteID));
            }

            // MapTaskObservations
            foreach (MapTaskObservation obs in download.MapTaskObservations)
            {
                // From here on every table uses INSERT OR REPLACE, so a downloaded row overwrites
                // a local row with the same key.
                DataService.ExecuteNonQuery(string.Format("INSERT OR REPLACE INTO Map_TaskObservation (TaskObsID, TaskID, ObservationID) VALUES ({0}, {1}, {2});", obs.TaskObsID, obs.TaskID, obs.ObservationID));
            }

            // Tm_assetattributevalue
            foreach (var attr in download.AssetAttributeValues)
            {
                DataService.ExecuteNonQuery(string.Format("INSERT OR REPLACE INTO Asset_AttributeValue (AttributeValueID, AttributeID, AttributeName, AssetID) VALUES ({0}, {1}, '{2}', {3});", attr.AttributeValueID, attr.AssetAttributeID, attr.AttributeName.OverrideSingleQuote(), attr.AssetID));
            }

            // TM_AssetObservation
            foreach (var obs in download.AssetObservation)
            {
                DataService.ExecuteNonQuery(string.Format("INSERT OR REPLACE INTO Asset_Observation (ObservationID, Observation, ResponseList, AssetTypeID, OrgID) VALUES ({0}, '{1}', '{2}', {3}, {4});", obs.ObservationID, obs.Observation.OverrideSingleQuote(), obs.ResponseList.OverrideSingleQuote(), obs.AssetTypeID, obs.OrgID));
            }

            // OrgLookups
            foreach (var orgLk in download.OrgLookups)
            {
                DataService.ExecuteNonQuery(string.Format("INSERT OR REPLACE INTO Org (OrgID, CompanyName, Address, Postcode, Country) VALUES ({0}, '{1}', '{2}', '{3}', '{4}');", orgLk.OrgID, orgLk.CompanyName.OverrideSingleQuote(), orgLk.Address.OverrideSingleQuote(), orgLk.PostCode.OverrideSingleQuote(), orgLk.Country.OverrideSingleQuote()));
            }

            // SysDocumentTypes
            foreach (var docType in download.SysDocumentType)
            {
                DataService.ExecuteNonQuery(string.Format("INSERT OR REPLACE INTO sys_DocumentType (DocumentTypeID, DocumentTypeName, DocumentCategoryID) VALUES ({0}, '{1}', {2});", docType.DocumentTypeID, docType.DocumentTypeName.OverrideSingleQuote(), docType.DocumentCategoryID));
            }

            // AssetSchematic
            foreach (var schm in download.EntitySchematic)
            {
                DataService.ExecuteNonQuery(string.Format("INSERT OR REPLACE INTO Entity_Schematic (EntitySchematicID, EntitySchematicName, OrgID) VALUES ({0}, '{1}', {2});", schm.EntitySchematicID, schm.EntitySchematicName.OverrideSingleQuote(), schm.OrgID));
            }

            // NoAccessReasons
            foreach (var naReason in download.NoAccessReason)
            {
                DataService.ExecuteNonQuery(string.Format("INSERT OR REPLACE INTO Sys_NoAccessReasons (ReasonID, ReasonDescription) VALUES ({0}, '{1}');", naReason.ReasonID, naReason.ReasonDescription.OverrideSingleQuote()));
            }

            // Assetspace
            foreach (var space in download.AssetSpace)
            {
                DataService.ExecuteNonQuery(string.Format("INSERT OR REPLACE INTO Asset_Space (AssetSpaceID, AssetSpaceName, OrgID, AssetAreaID) VALUES ({0}, '{1}',{2}, {3});", space.AssetSpaceID, space.AssetSpaceName.OverrideSingleQuote(), space.OrgID, space.AssetAreaID));
            }

            // AssetSample
            foreach (var sample in download.AssetSample)
            {
                // Both sample dates go through EscapeSqlText and are stored as quoted text; a null
                // date becomes an empty string.
                DataService.ExecuteNonQuery(string.Format("INSERT OR REPLACE INTO Asset_Sample (SampleID, AnalysisTypeID, AssetID, SampleResultID, DateOfResult, DateofSample) VALUES ({0}, {1},{2}, {3}, '{4}','{5}');", sample.SampleID, sample.AnalysisTypeID, sample.AssetID, sample.SampleResultID, EscapeSqlText(sample.DateOfResult), EscapeSqlText(sample.DateOfSample)));
            }

            // Asset Type
            foreach (var type in download.AssetType)
            {
                DataService.ExecuteNonQuery(string.Format("INSERT OR REPLACE INTO Asset_Type (AssetTypeID, AssetTypeName, OrgID, AssetCategoryName, AssetCategoryID) VALUES ({0}, '{1}',{2}, '{3}', {4});", type.AssetTypeID, type.AssetTypeName.OverrideSingleQuote(), type.OrgID, type.AssetCategoryName.OverrideSingleQuote(), type.AssetCategoryID));
            }

            // AssetArea
            foreach (var area in download.AssetArea)
            {
                DataService.ExecuteNonQuery(string.Format("INSERT OR REPLACE INTO Asset_Area (AssetAreaID, AssetAreaName, BuildingID, OrgID) VALUES ({0}, '{1}', {2},{3});", area.AssetAreaID, area.AssetAreaName.OverrideSingleQuote(), area.BuildingID, area.OrgID));
            }
        }

        /// <summary>
        /// True when at least one completed task with a Map_Entity row exists and no other task on
        /// its entity is still open. Example: tasks 5 and 6 on entity 9, with only 5 completed,
        /// count nothing; once 6 completes, both count and the result is true.
        /// </summary>
        public bool HasPendingUploads()
        {
            return DataService.ExecuteScalar<int>(
                "SELECT COUNT(t.TaskId) FROM Task t JOIN Map_Entity me ON me.EntityID = t.EntityID WHERE t.Completed IS NOT NULL AND (SELECT COUNT(t1.TaskId) FROM Task t1 WHERE t1.EntityId = t.EntityID AND Completed IS NULL and t1.taskid is not t.taskid) = 0;") > 0;
        }

        /// <summary>
        /// True when any task has been started but not yet completed.
        /// </summary>
        public bool HasIncompleteAudit()
        {
            return DataService.ExecuteScalar<int>(
                "SELECT COUNT(TaskID) FROM Task WHERE Started IS NOT NULL AND Completed IS NULL;") > 0;
        }

        /// <summary>
        /// Returns the id of every local task in the order the query gives them, or an empty array
        /// when the query returns null.
        /// </summary>
        public static int[] GetTaskIds()
        {
            List<TaskTable> taskTable = DataService.ExecuteQuery<TaskTable>("SELECT * FROM Task");
            if (taskTable != null)
                return taskTable.Select(t => t.TaskID).ToArray();

            return new int[0];
        }

        /// <summary>
        /// A nonzero id replaces the Completed filter, so this task is built whether completed or
        /// not. The result is null when no row matches the id with a type 'A' mapping.
        /// </summary>
        public object GetUploadItem(int id)
        {
          return GetUploadData(id).FirstOrDefault();
        }

        /// <summary>
        /// Each read runs the full GetUploadData build again, including every photo file read, so
        /// each access costs a complete rebuild.
        /// </summary>
        public List<object> UploadItems => GetUploadData();

        /// <summary>
        /// Removes one task and its observation data, then refreshes the status of its asset. The
        /// asset id is read first because the join through Map_Entity can't find it once the Task
        /// row is gone.
        /// </summary>
        public static void DeleteUploadItemData(int taskID)
        {
            List<IntCast> assetIdQuery = DataService.ExecuteQuery<IntCast>($"SELECT AssetID AS PropInt FROM Map_Entity ME JOIN Task T ON ME.EntityID = T.EntityID AND T.TaskID = {taskID};");
            int assetID = assetIdQuery?[0].PropInt ?? 0;

            // Responses are deleted before their Map_TaskObservation rows because the subquery
            // finds them through that table. In the other order the responses would be left
            // behind.
            DataService.ExecuteNonQuery($"DELETE FROM Asset_Response WHERE TaskObsID IN (SELECT TaskObsID FROM Map_TaskObservation WHERE TaskID = {taskID} );");
            DataService.ExecuteNonQuery($"DELETE FROM Map_TaskObservation WHERE TaskID = {taskID} ");
            DataService.ExecuteNonQuery($"DELETE FROM Task WHERE TaskID = {taskID};");

            // With no asset id there is no status to refresh. When no tasks remain, the status
            // becomes 0, the value DetermineTaskStatus returns when every task passed.
            if (assetID != 0)
            {
                // update the assets status flag 
                List<TaskView> taskList = AssetTask.GetTasks(assetID);
                int taskstatusID = 0;
                if (taskList.Count != 0)
                {
                    taskstatusID = DetermineTaskStatus(taskList);
                }

                var asset = AssetsData.GetAssetByID(assetID);
                if (asset !=null)
                {
                    asset.AssetStatusID = taskstatusID;

                    AssetsData.UpdateAsset(asset);
                }
            }
        }

        /// <summary>
        /// Clears the rows an upload item covered. Photos and notes are removed for the main task,
        /// each associated task and TaskID 0. Attachments, no-access rows, attribute values and
        /// samples are removed for the whole entity or asset.
        /// </summary>
        public static void DeleteUploadItemData(UploadTMItem item)
        {
            if(item.Signatures != null)
            {
                // Each signature is removed both from Signature and from its task mapping in
                // Map_Signature_Task.
                foreach (Signatures signature in item.Signatures)
                {
                    DataService.ExecuteNonQuery($"DELETE FROM Signature WHERE SignatureID = {signature.SignatureID} ");
                    DataService.ExecuteNonQuery($"DELETE FROM Map_Signature_Task WHERE SignatureID = {signature.SignatureID};");
                }
            }

            DataService.ExecuteNonQuery($"DELETE FROM Entity_Photo WHERE EntityID = {item.Asset.EntityID} AND (TaskID = {item.TaskID} OR TaskID = 0 ) ;");
            DataService.ExecuteNonQuery($"DELETE FROM Entity_Attachment WHERE EntityID = {item.Asset.EntityID};");
            DataService.ExecuteNonQuery($"DELETE FROM Entity_NoAccess WHERE EntityID = {item.Asset.EntityID};");
            DataService.ExecuteNonQuery($"DELETE FROM Entity_Note WHERE EntityID = {item.Asset.EntityID} AND (TaskID = {item.TaskID} OR TaskID = 0 ) ;");
            DataService.ExecuteNonQuery($"DELETE FROM Asset_AttributeValue WHERE AssetID = {item.Asset.AssetID};");
            DataService.ExecuteNonQuery($"DELETE FROM Asset_Sample WHERE AssetID = {item.Asset.AssetID};");
            // As in the id overload, responses are deleted while their Map_TaskObservation rows
            // still exist for the subquery.
            DataService.ExecuteNonQuery($"DELETE FROM Asset_Response WHERE TaskObsID IN (SELECT TaskObsID FROM Map_TaskObservation WHERE TaskID = {item.TaskID});");
            DataService.ExecuteNonQuery($"DELETE FROM Map_TaskObservation WHERE TaskID = {item.TaskID} ");
            DataService.ExecuteNonQuery($"DELETE FROM Task WHERE TaskID = {item.TaskID};");

            // If there are associated tasks clear everything

            foreach (UploadTaskItem associatedItem in item.AssociatedTasks)
            {
                // Each associated task gets the same per-task clean-up as the main task. The
                // entity-wide tables above need no second pass.
                DataService.ExecuteNonQuery($"DELETE FROM Entity_Note WHERE EntityID = {item.Asset.EntityID} AND (TaskID = {associatedItem.TaskID} OR TaskID = 0 ) ;");
                DataService.ExecuteNonQuery($"DELETE FROM Entity_Photo WHERE EntityID = {item.Asset.EntityID} AND (TaskID = {associatedItem.TaskID} OR TaskID = 0 ) ;");
                DataService.ExecuteNonQuery($"DELETE FROM Asset_Response WHERE TaskObsID IN (SELECT TaskObsID FROM Map_TaskObservation WHERE TaskID = {associatedItem.TaskID});");
                DataService.ExecuteNonQuery($"DELETE FROM Map_TaskObservation WHERE TaskID = {associatedItem.TaskID} ");
                DataService.ExecuteNonQuery($"DELETE FROM Task WHERE TaskID = {associatedItem.TaskID};");
                
            }

            // With no task left on the entity, the asset and its mapping are dropped, and the
            // building only when no other asset points at it. Otherwise the asset status is
            // recomputed from the remaining tasks.
            int currentCountOfTasksForAsset = DataService.ExecuteScalar<int>($"SELECT COUNT(*) FROM Task WHERE EntityID = {item.EntityID}");
            if (currentCountOfTasksForAsset == 0)
            {
                DataService.ExecuteNonQuery($"DELETE FROM Asset WHERE AssetID = {item.Asset.AssetID};");
                DataService.ExecuteNonQuery($"DELETE FROM Map_Entity WHERE EntityID = {item.Asset.EntityID};");
                // Counted after the asset delete, so the removed asset no longer counts toward its
                // building.
                int onBuilding = DataService.ExecuteScalar<int>($"SELECT COUNT(BuildingID) FROM Asset WHERE BuildingID = {item.Asset.BuildingID};");
                if (onBuilding == 0)
                {
                    DataService.ExecuteNonQuery($"DELETE FROM Building WHERE BuildingID = {item.Asset.BuildingID};");
                }
            }
            else
            {
                // update the assets status flag 
                List<TaskView> taskList = AssetTask.GetTasks(item.AssetID);
                int taskstatusID = 0;
                if (taskList.Count != 0)
                {
                    taskstatusID = DetermineTaskStatus(taskList);
                }

                var asset = AssetsData.GetAssetByID(item.AssetID);
                if (asset != null)
                {
                    asset.AssetStatusID = taskstatusID;

                    AssetsData.UpdateAsset(asset);
                }
            }
        }

        /// <summary>
        /// Deletes the file of each photo in the item from the pictures folder; database rows are
        /// left to DeleteUploadItemData. Any exception from one delete is caught, so the remaining
        /// files are still tried.
        /// </summary>
        public static void DeleteAssociatedFiles(UploadTMItem item)
        {
            foreach (UploadEntityPhoto photo in item.Asset.Photos)
            {
                try
                {
                    File.Delete(Path.Combine(AppSettings.PicturesPath, photo.ImageName));
                }
                catch{}
            }
        }

        /// <summary>
        /// Drops photos whose content is null or empty. Indices are collected ascending and removed
        /// from highest to lowest so a removal doesn't shift the indices still to go. Five photos
        /// with empty content at 1 and 3 lose index 3, then 1, leaving three.
        /// </summary>
        private static UploadEntityPhoto[] CleanPhotos(UploadEntityPhoto[] photos)
        {
            var removals = new List<int>();
            for (int i = 0; i < photos.Length; i++)
            {
                if (photos[i].ImageContent == null || photos[i].ImageContent.Length == 0)
                {
                    removals.Add(i);
                }
            }

            removals.Reverse();
            foreach (var index in removals)
            {
                photos = photos.RemoveAt(index);
            }

            return photos;
        }

        /// <summary>
        /// With taskId 0, every completed task on a type 'A' entity is a candidate; with a nonzero
        /// id, only that task is. Associated counts the other tasks on the same entity and
        /// AssociatedNotComplete those still open.
        /// </summary>
        private static List<Object> GetUploadData(int taskId = 0)
        {
            List<Object> returnItems = new List<object>();

            var returnSql = "SELECT t.TaskID, t.TaskStatusID, t.EntityID, t.Started, t.Completed, t.CompletionComment AS CompletionComments, " +  " me.AssetID, (SELECT COUNT(t1.TaskId) FROM Task t1 WHERE t1.EntityId = t.EntityID AND t1.taskid IS NOT t.taskid) AS Associated," + "(SELECT COUNT(t1.TaskId) FROM Task t1 WHERE t1.EntityId = t.EntityID AND Completed IS NULL and t1.taskid is not t.taskid) AS AssociatedNotComplete, ts.SignatureBase AS Signature " + "FROM Task t " + "JOIN Map_Entity me ON me.EntityID = t.EntityID " + "LEFT JOIN TaskSignatures ts ON ts.TaskID = t.TaskID " + " WHERE " + (taskId != 0 ? "t.TaskID=" + taskId.ToString() : "t.Completed IS NOT NULL") + " AND EntityType = 'A';";

            var returnValues = DataService.ExecuteQuery<UploadTMItem>(returnSql);
            // All signatures are read and given their mapped task ids here; after the loop they
            // are attached once, to the first item.
            List<Signatures> signatures = DataService.ExecuteQuery<Signatures>("SELECT SignatureID, SignatureBase, SignedPerson, SignedDatetime FROM Signature");
            if (signatures !=null && signatures.Count != 0)
            {
                FormateSignature(signatures);
            }
            if (returnValues == null || returnValues.Count == 0) return returnItems;

            foreach (UploadTMItem item in returnValues)
            {
                // Tasks on one entity are grouped: a task already present as a main item or as an
                // associated task of an earlier item is skipped. Entity 9 with completed tasks 5
                // and 6 yields one item for whichever comes first, with the other associated.
                if (AlreadyInList(returnItems, item.TaskID)) continue;

                // Associated tasks are the other completed tasks on the same entity; a null result
                // becomes an empty array.
                item.AssociatedTasks = DataService
                                      .ExecuteQuery<UploadTaskItem>($"SELECT t1.TaskId, t1.TaskStatusId, t1.EntityId, t1.Started, t1.Completed, t1.CompletionComment, ts.SignatureBase AS Signature FROM Task t1 LEFT JOIN TaskSignatures ts ON ts.taskid = t1.taskid WHERE t1.Completed IS NOT NULL AND t1.EntityId = {item.EntityID} AND t1.taskid IS NOT {item.TaskID}")?.ToArray() ?? 
                                      new UploadTaskItem[0];

                UploadAsset asset = DataService
                                   .ExecuteQuery<UploadAsset>($"SELECT a.AssetID, b.BuildingID, a.AssetTypeID, a.Barcode, a.Description, a.Name, a.FurtherComments, a.AssetAreaID, b.LongLat FROM Asset a INNER JOIN Building b ON a.BuildingID = b.BuildingID WHERE a.AssetID = {item.AssetID}").FirstOrDefault();

                // The asset query returns no entity id, so it is copied from the task row.
                asset.EntityID = item.EntityID;

                // Here be hacks...
                if (asset.FurtherComments == "null")
                {
                    asset.FurtherComments = null;
                }

                // joinedIds lists the main task and then its associated tasks, e.g. "5 ,6". Notes,
                // photos and responses are limited to those tasks; no-access rows, attributes and
                // samples are read for the whole entity or asset.
                string joinedIds = TaskIDs(item);
                string taskIdterms = joinedIds.IsNullOrEmpty() ? string.Empty : " TaskID IN (" + joinedIds + ")";

                List<UploadEntityNoAccess> noAccess = DataService.ExecuteQuery<UploadEntityNoAccess>($"SELECT NoAccessID, EntityID, ReasonID, Timestamp, Comment FROM Entity_NoAccess WHERE EntityID = {item.EntityID}");
                List<UploadEntityPhoto> photos = DataService.ExecuteQuery<UploadEntityPhoto>($"SELECT ImageFileName AS ImageName, ImageExtension AS ImageType , Timestamp AS TimeStamp ,Null  AS ImageContent FROM Entity_Photo WHERE {taskIdterms} AND EntityID  = {item.EntityID}");
                List<UploadEntityNote> notes = DataService.ExecuteQuery<UploadEntityNote>($"SELECT NoteID, EntityID, Note, Timestamp FROM Entity_Note WHERE {taskIdterms} AND EntityID = {item.EntityID}");

                List<uploadAssetResponse> responses = DataService.ExecuteQuery<uploadAssetResponse>($"SELECT ar.TaskObsID, Response AS ResponseJson, RagResult FROM Asset_Response ar INNER JOIN Map_TaskObservation mto ON mto.TaskObsID = ar.TaskObsID WHERE TaskID IN ({joinedIds}) AND AssetID = {asset.AssetID};");
                List<UploadAssetAttributeValue> attrs = DataService.ExecuteQuery<UploadAssetAttributeValue>($"SELECT AttributeValueID, AttributeValue, AssetID FROM Asset_AttributeValue WHERE AssetID = {item.AssetID}");
                List<UploadAssetSample> samples = DataService.ExecuteQuery<UploadAssetSample>($"SELECT SampleID, AssetID, AnalysisTypeID, DateOfSample, SampleResultID, DateOfResult FROM Asset_Sample WHERE AssetID = {item.AssetID}");

                // Only the first no-access row is sent, and only when IsSet reports it filled in.
                asset.NoAccess = noAccess != null && noAccess[0].IsSet() ? noAccess[0] : null;
                asset.Photos = photos != null ? photos.ToArray() : new UploadEntityPhoto[0];
                asset.Notes = notes != null ? notes.ToArray() : new UploadEntityNote[0];
                asset.AssetResponses = responses != null ? responses.ToArray() : new uploadAssetResponse[0];
                asset.AttributeValues = attrs != null ? attrs.ToArray() : new UploadAssetAttributeValue[0];
                asset.AssetSamples = samples != null ? samples.ToArray() : new UploadAssetSample[0];

                // The RAG rating covers the responses of all grouped tasks together.
                asset.RAG = DetermineRAGResult(asset.AssetResponses);

                // Content is read from disk only now, since the query selects it as Null. Photos
                // whose conversion gives null or empty content are dropped by CleanPhotos and
                // counted: four photos with one unreadable send three and set MissedPhotoCount to
                // 1.
                if (asset.Photos != null && asset.Photos.Any())
                {
                    for(int i=0; i < asset.Photos.Length; i++)
                    {
                       asset.Photos[i].ImageContent = asset.Photos[i].ImageName.GetImagePath().ConvertPictureToBase64();
                    }                
                    var cleanedPhotos = CleanPhotos(asset.Photos);
                    asset.MissedPhotoCount = asset.Photos.Length - cleanedPhotos.Length; 
                    asset.Photos = cleanedPhotos;
                }

                item.Asset = asset;

                returnItems.Add(item);
            }

            // returnItems can't be empty here. The first row of a nonempty result is never already
            // in the list, so a first item always exists to carry every signature.
            if (signatures != null && signatures.Count != 0)
            {
                ((UploadTMItem)returnItems[0]).Signatures = signatures.ToArray();
            }

            return returnItems;
        }

        /// <summary>
        /// Fills each signature's TaskIDs from Map_Signature_Task with one query per signature; a
        /// null result gives an empty array.
        /// </summary>
        private static void FormateSignature(List<Signatures> signatures)
        {
            foreach (Signatures signature in signatures)
            {
                List<IntCast> query = DataService.ExecuteQuery<IntCast>(string.Format($"SELECT TaskID AS PropInt FROM Map_Signature_Task WHERE SignatureID = {signature.SignatureID}"));
                
                signature.TaskIDs = query != null ? query.Select(x => x.PropInt).ToArray() : new int[0];
            }
        }

        /// <summary>
        /// Checks findId against each item's own task id and against its associated tasks. The list
        /// only ever holds UploadTMItem objects, which the foreach cast relies on.
        /// </summary>
        private static bool AlreadyInList(List<object> returnItems, int findId)
        {
            foreach (UploadTMItem item in returnItems)
            {
                if (item.TaskID == findId) return true;

                foreach (UploadTaskItem associatedItem in item.AssociatedTasks)
                {
                    if (associatedItem.TaskID == findId) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The worst result wins: Red beats Amber and Amber beats Green, and any other value
        /// changes nothing. Green, Amber, Red give Red, and Amber after Red stays Red because Amber
        /// only replaces Green. No responses give Green.
        /// </summary>
        private static string DetermineRAGResult(uploadAssetResponse[] responses)
        {
            string result = "Green";
            foreach (uploadAssetResponse response in responses)
            {
                switch (response.RagResult)
                {
                    case "Red":
                        result = "Red";
                        break;
                    case "Amber":
                        if (result == "Green")
                        {
                            result = "Amber";
                        }
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Reduces the task status ids to one asset status. A 3 or a 1 returns at once, and a mix
        /// of 0 and 2 returns 1 as soon as both have been seen. Otherwise all 0s give 0 and
        /// anything else gives 2. Examples: [0,0] gives 0, [2,2] gives 2, [0,2] gives 1, [2,3]
        /// gives 3, and [0,5] gives 2 since 5 is not counted as a pass.
        /// </summary>
        private static int DetermineTaskStatus(List<TaskView> responses)
        {
            int fail =0;
            int pass = 0;
            foreach(TaskView response in responses)
            {
                
                switch (response.TaskStatusID)
                {
                    case 3:
                        return 3;
                    case 2:
                        fail++;
                        break;
                    case 1:
                        return 1;
                    // all passed so far
                    case 0:
                        pass++;
                        break;
                }
                if(fail !=0 && pass !=0)
                {
                    // have a mix so its incomplete
                    return 1;
                }
            }

            // all pass 
            if(pass == responses.Count)
            {
                return 0;
            }
            return 2;
        }

        /// <summary>
        /// Turns any value into string-literal text by doubling single quotes, e.g. O'Neil becomes
        /// O''Neil. Null returns null, which string.Format writes as an empty string.
        /// </summary>
        private static string EscapeSqlText(object value)
        {
            return value?.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Builds the list for an IN clause, starting with the item's own id: task 12 with
        /// associated 15 and 17 gives "12 ,15 ,17". The list is never empty.
        /// </summary>
        private static string TaskIDs(UploadTMItem item)
        {
            StringBuilder joinedIds = new StringBuilder(item.TaskID.ToString());
            foreach (UploadTaskItem taskId in item.AssociatedTasks)
            {
                joinedIds.Append($" ,{taskId.TaskID}");
            }
            return joinedIds.ToString();
        }
    }
}
