/*
 * Exercises TMSyncData against a fresh database. The tests store a downloaded batch of Task
 * Manager tasks, decide whether uploads are pending, build an upload item with its photos, and
 * delete uploaded rows and files. Download puts every task on the same entity 100, asset 1000,
 * building 50 and site 5, so the two-task tests show how tasks that share one asset affect each
 * other. Raw SQL updates mark tasks started, completed or given a status before TMSyncData is
 * asked about them.
 */
using System;
using System.IO;
using System.Linq;
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Shared.Models.SharedLmvTM;
using Eldavel.Mobile.Shared.Models.TM;
using Xunit;

namespace Eldavel.Mobile.Tests
{
    public class TMSyncDataTests : TestDatabase
    {
        /// <summary>
        /// Builds one task per id. The title and the company name contain an apostrophe and
        /// TaskStatusID is null, so storing them tests quoting and nulls. Every lookup array is
        /// set, and the unused ones are empty.
        /// </summary>
        private static DownloadTMItems Download(params int[] taskIds)
        {
            return new DownloadTMItems
            {
                LastSyncDate = "01/02/2026 10:00:00",
                Tasks = taskIds.Select(id => new DownloadTMTask
                {
                    TaskID = id, OrgID = 1, EntityID = 100, TaskStatusID = null, Priority = 2, DueDate = "2026-02-03", DueTime = "09:00",
                    TaskTitle = "Boiler's check", TaskDescription = "Yearly",
                    MappedAssetEntity = new TaskAssetEntity
                    {
                        EntityID = 100, AssetID = 1000,
                        Asset = new TaskAsset
                        {
                            AssetID = 1000, BuildingID = 50, AssetTypeID = 3, AssetName = "Boiler", Barcode = "B-1",
                            Building = new TaskBuilding { BuildingID = 50, AddressLine1 = "1 High St", City = "Leeds", Site = new TaskSite { SiteID = 5, SiteName = "North" } }
                        }
                    }
                }).ToArray(),
                OrgLookups = new[] { new OrgLookup { OrgID = 1, CompanyName = "O'Neil Ltd" } },
                MapTaskObservations = taskIds.Select(id => new MapTaskObservation { TaskObsID = id * 10, TaskID = id, ObservationID = 7 }).ToArray(),
                AssetAttributeValues = new AssetAttributeValue[0], AssetObservation = new AssetObservation[0], AssetType = new AssetType[0],
                EntitySchematic = new EntitySchematic[0], AssetSpace = new AssetSpace[0], AssetArea = new AssetArea[0],
                NoAccessReason = new NoAccessReason[0], SysDocumentType = new SysDocumentType[0], AssetSample = new AssetSample[0]
            };
        }

        [Fact]
        public void InsertedDownloadIsStoredWithQuotesAndNulls()
        {
            TMSyncData.InsertDownloadedData(Download(10, 11));

            // The ids come back in insert order, 10 then 11.
            Assert.Equal(new[] { 10, 11 }, TMSyncData.GetTaskIds());
            // The apostrophe survives into the TaskPlanTitle column.
            Assert.Equal("Boiler's check", DataService.ExecuteScalar<string>("SELECT TaskPlanTitle FROM Task WHERE TaskID = 10"));
            Assert.Null(DataService.ExecuteScalar<string>("SELECT TaskStatusID FROM Task WHERE TaskID = 10"));
            Assert.Equal("O'Neil Ltd", Eldavel.Mobile.Data.TM.TMUtil.Orgs.Single().CompanyName);
            // Both tasks name building 50, yet only one Building row may exist.
            Assert.Equal(1, DataService.ExecuteScalar<int>("SELECT COUNT(*) FROM Building WHERE BuildingID = 50"));
        }

        [Fact]
        public void PendingUploadsWaitForEveryTaskOfTheAsset()
        {
            var data = new TMSyncData();
            TMSyncData.InsertDownloadedData(Download(10, 11));
            // A fresh download has nothing started or completed, so neither check is true.
            Assert.False(data.HasPendingUploads());
            Assert.False(data.HasIncompleteAudit());

            DataService.ExecuteNonQuery("UPDATE Task SET Started = 'a' WHERE TaskID = 10");
            // Starting a task without completing it is enough to count as an incomplete audit.
            Assert.True(data.HasIncompleteAudit());

            DataService.ExecuteNonQuery("UPDATE Task SET Completed = 'b' WHERE TaskID = 10");
            // Task 10 is complete but task 11 on the same asset is not, so nothing counts as
            // pending yet.
            Assert.False(data.HasPendingUploads());

            DataService.ExecuteNonQuery("UPDATE Task SET Completed = 'b' WHERE TaskID = 11");
            // Once both tasks on asset 1000 are complete, the upload becomes pending.
            Assert.True(data.HasPendingUploads());
        }

        [Fact]
        public void UploadItemCarriesPhotosAsBase64AndIsDeletedAfterUpload()
        {
            TMSyncData.InsertDownloadedData(Download(10));
            DataService.ExecuteNonQuery("UPDATE Task SET Started = 's', Completed = 'c', CompletionComment = 'All done' WHERE TaskID = 10");
            DataService.ExecuteNonQuery("INSERT INTO Asset_Response (TaskObsID, AssetID, Response, RagResult) VALUES (100, 1000, '{}', 'Amber')");
            // There are two photo rows, but only kept.jpg is written to disk below, and gone.jpg
            // has no file.
            DataService.ExecuteNonQuery("INSERT INTO Entity_Photo (EntityID, TaskID, ImageFileName, ImageExtension, Timestamp) VALUES (100, 10, 'kept.jpg', 'jpg', 't'), (100, 10, 'gone.jpg', 'jpg', 't')");
            var bytes = new byte[] { 0xFF, 0xD8, 1, 2, 3 };
            File.WriteAllBytes(Path.Combine(Folder, "Pictures", "kept.jpg"), bytes);

            // The one started and completed task yields one upload item, and Single checks that.
            var item = (UploadTMItem)new TMSyncData().UploadItems.Single();

            Assert.Equal("All done", item.CompletedComments);
            Assert.Equal("Amber", item.Asset.RAG);
            // The photo on disk is sent as the base64 of its bytes. The missing one is only
            // counted, so MissedPhotoCount is 1.
            Assert.Equal(Convert.ToBase64String(bytes), item.Asset.Photos.Single().ImageContent);
            Assert.Equal(1, item.Asset.MissedPhotoCount);
            // GetUploadItem builds the same item for a single task id.
            Assert.Equal(10, ((UploadTMItem)new TMSyncData().GetUploadItem(10)).TaskID);

            // Rows and files are removed by two separate calls, and the checks below need both.
            TMSyncData.DeleteUploadItemData(item);
            TMSyncData.DeleteAssociatedFiles(item);

            Assert.Empty(TMSyncData.GetTaskIds());
            // The asset row goes too, because its only task was the one just deleted.
            Assert.Equal(0, DataService.ExecuteScalar<int>("SELECT COUNT(*) FROM Asset"));
            Assert.Equal(0, DataService.ExecuteScalar<int>("SELECT COUNT(*) FROM Entity_Photo"));
            Assert.False(File.Exists(Path.Combine(Folder, "Pictures", "kept.jpg")));
        }

        [Fact]
        public void DeletingOneOfTwoTasksUpdatesTheAssetStatus()
        {
            TMSyncData.InsertDownloadedData(Download(10, 11));
            DataService.ExecuteNonQuery("UPDATE Task SET TaskStatusID = 2 WHERE TaskID = 11");

            // This overload takes the task id rather than an upload item.
            TMSyncData.DeleteUploadItemData(10);

            Assert.Equal(new[] { 11 }, TMSyncData.GetTaskIds());
            // With task 10 gone, asset 1000 takes status 2 from task 11, the one task left on it.
            Assert.Equal(2, DataService.ExecuteScalar<int>("SELECT AssetStatusID FROM Asset WHERE AssetID = 1000"));
        }
    }
}
