/*
 * Runs each app's task service against the test API server. It covers incident, Task Manager,
 * monitoring visit and asset auditor downloads and uploads, the new task count across apps, and
 * the HTML report pages. GetLatestTasksAsync takes a since date, null for everything, and the task
 * ids the device already holds; ids the user is no longer given come back in RemoveTasks. Stored
 * uploads are read back through Server.Upload and Server.Uploads, keyed by app and id. Repeated or
 * invalid uploads are checked through their error codes.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Models.Sync;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Api;
using Eldavel.Mobile.Shared.Api.IncidentManager;
using Eldavel.Mobile.Shared.Models.AssetAuditor;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using Eldavel.Mobile.Shared.Models.IncidentManager.Sync;
using Eldavel.Mobile.Shared.Models.LMV;
using Eldavel.Mobile.Shared.Models.TM;
using Xunit;

namespace Eldavel.Mobile.Tests
{
    /// <summary>Each app's latest tasks and completed uploads, the new task count and the report pages.</summary>
    [Collection(ApiCollection.Name)]
    public class TaskServiceTests : ApiTestBase
    {
        private const string Since = "2026-03-01T00:00:00.000"; // between the data file's two Modified stamps

        public TaskServiceTests(ApiServerFixture server) : base(server) { }

        [Fact]
        public async Task IncidentLookupsArriveAllAtFirstThenOnlyWhatChanged()
        {
            await SignInAsync();
            var service = new IMTaskServices();

            // A null since date returns every lookup, in this order.
            var all = (IMDownloadData)(await service.GetLatestTasksAsync(null, new int[0])).Result;
            Assert.Equal(new[] { "Staff", "Member of Public", "Witness", "Contractor", "Employee", "Site Visitor" }, all.PersonTypes.Select(p => p.PersonTypeName));
            Assert.Equal(5, all.IncidentTypes.Length);
            Assert.Equal(new[] { "GB", "IE", "FR" }, all.Countries.Select(c => c.CountryCode));
            Assert.Equal(4, all.Buildings.Length);
            // ParseExact throws unless LastSyncDate is day/month/year with 24-hour time, so this
            // line is itself the assertion.
            DateTime.ParseExact(all.LastSyncDate, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);

            // With Since, only rows modified after it return: one incident type, one employee and
            // no sites.
            var changed = (IMDownloadData)(await service.GetLatestTasksAsync(Since, new int[0])).Result;
            Assert.Equal("Near Miss", Assert.Single(changed.IncidentTypes).IncidentTypeName);
            Assert.Equal("Chloe Martin", Assert.Single(changed.Employees).FullName);
            Assert.Empty(changed.Sites);
        }

        [Fact]
        public async Task CompletedIncidentIsStoredOnceEvenUnderAnotherDevicesIdAndOnlyForAKnownBuilding()
        {
            await SignInAsync();
            var service = new IMTaskServices();
            // Builds an incident with the given id, building and description, one person and no
            // photos.
            UploadIMItem Incident(int id, int building, string description = "Wet floor by the lift") => new UploadIMItem
            {
                IncidentID = id,
                Incident = new IncidentReporting { IncidentId = id, IncidentTypeID = 1, SeverityTypeID = 2, BuildingID = building, IncidentDesc = description, IncidentStatusID = 2 },
                Persons = new[] { new MappedPerson { IncidentID = id, PersonID = 2001, PersonTypeID = 1 } },
                Photos = new UploadEntityPhoto[0]
            };

            Assert.True((await service.SendCompletedTaskAsync(Incident(41, 11))).Result);
            // The stored upload is read back by app and id, and its description must match what
            // was sent.
            Assert.Equal("Wet floor by the lift", (string)Server.Upload("im", 41)["Incident"]["IncidentDesc"]);

            // Sending the same incident again gives 15251 instead of storing a second copy.
            Assert.Equal(15251, (await service.SendCompletedTaskAsync(Incident(41, 11))).ErrorCode);
            // another device's first incident has the same local id, and an address without a building
            Assert.True((await service.SendCompletedTaskAsync(Incident(41, 0, "Cut hand on shelving"))).Result);
            // Both uploads under local id 41 are kept. They are sorted by description so the order
            // is fixed for the comparison.
            Assert.Equal(new[] { "Cut hand on shelving", "Wet floor by the lift" }, Server.Uploads("im").Select(u => (string)u["Incident"]["IncidentDesc"]).OrderBy(d => d));
            // Building 999 is unknown, which gives 15253 and stores nothing under id 42.
            Assert.Equal(15253, (await service.SendCompletedTaskAsync(Incident(42, 999))).ErrorCode);
            Assert.Null(Server.Upload("im", 42));
            // A plain string in place of an UploadIMItem is refused with 900.
            Assert.Equal(900, (await service.SendCompletedTaskAsync("not an incident")).ErrorCode);
        }

        [Fact]
        public async Task TaskManagerSendsTheUsersTasksWithTheirAssetAndWithdrawsTheRest()
        {
            await SignInAsync();

            // The device holds 101, 103 and 999, and the user is given 101 and 102. So 101 is sent
            // again, 102 is new, and 103 and 999 are withdrawn.
            var download = (DownloadTMItems)(await new TMTaskService().GetLatestTasksAsync(null, new[] { 101, 103, 999 })).Result;

            Assert.Equal(new[] { 101, 102 }, download.Tasks.Select(t => t.TaskID));
            Assert.Equal("Leeds Campus", download.Tasks[0].MappedAssetEntity.Asset.Building.Site.SiteName);
            Assert.Equal(new[] { 103, 999 }, download.RemoveTasks);
            TMSyncData.InsertDownloadedData(download); // every lookup array is there
            Assert.Equal(new[] { 101, 102 }, TMSyncData.GetTaskIds());
            // The download's two asset types reach the Asset_Type table.
            Assert.Equal(2, DataService.ExecuteScalar<int>("SELECT COUNT(*) FROM Asset_Type"));
        }

        [Fact]
        public async Task TaskManagerUploadCompletesTheTaskAndItsAssociatedTasks()
        {
            await SignInAsync();
            var service = new TMTaskService();
            var upload = new UploadTMItem
            {
                TaskID = 101, TaskStatusID = 3, Started = "2026-12-13 09:00", Completed = "2026-12-13 10:00", CompletedComments = "Serviced",
                AssetID = 501, EntityID = 601, Asset = new UploadAsset { AssetID = 501, BuildingID = 11, Name = "Boiler 1", Photos = new UploadEntityPhoto[0] },
                AssociatedTasks = new[] { new UploadTaskItem { TaskID = 102, TaskStatusID = 3, Completed = "2026-12-13 10:05" } }
            };

            // Completing 101 also carries its associated task 102.
            Assert.True((await service.SendCompletedTaskAsync(upload)).Result);
            Assert.Equal("Serviced", (string)Server.Upload("tm", 101)["CompletedComments"]);
            // A second send of the same task gives 15115.
            Assert.Equal(15115, (await service.SendCompletedTaskAsync(upload)).ErrorCode);

            // Once completed, neither the task nor its associated task is offered any more, and
            // both appear in RemoveTasks.
            var after = (DownloadTMItems)(await service.GetLatestTasksAsync(null, new[] { 101, 102 })).Result;
            Assert.Empty(after.Tasks);
            Assert.Equal(new[] { 101, 102 }, after.RemoveTasks);
        }

        [Fact]
        public async Task MonitoringVisitUploadIsRefusedForAnotherUsersTask()
        {
            await SignInAsync();
            var service = new LvmTaskService();
            // Builds a completed visit for the given task and asset, with no photos.
            UploadLvmItem Visit(int task, int asset) => new UploadLvmItem
            {
                Task = new UploadLvmTask { TaskID = task, AssetID = asset, TaskStatusID = 3, Completed = "2026-12-13 11:00", CompletionComment = "42C" },
                Photos = new UploadEntityPhoto[0]
            };

            var download = (DownloadLvmItems)(await service.GetLatestTasksAsync(null, new[] { 303 })).Result;
            Assert.Equal(new[] { 301, 302 }, download.Tasks.Select(t => t.TaskID));
            // The device holds only 303, which is not among the user's tasks 301 and 302, so it is
            // withdrawn.
            Assert.Equal(new[] { 303 }, download.RemoveTasks);

            // The withdrawn task 303 is refused with 15114. Task 301 goes through, and a repeat of
            // it gives 15115, the same code as a Task Manager repeat.
            Assert.Equal(15114, (await service.SendCompletedTaskAsync(Visit(303, 513))).ErrorCode);
            Assert.True((await service.SendCompletedTaskAsync(Visit(301, 511))).Result);
            Assert.Equal(15115, (await service.SendCompletedTaskAsync(Visit(301, 511))).ErrorCode);
        }

        [Fact]
        public async Task AssetAuditorAnswersAndStoresTheUpload()
        {
            await SignInAsync();
            var service = new AssetAuditorTaskService();

            // IsType also fails on a null result, so the download must be present and of the
            // auditor type.
            var download = Assert.IsType<DownloadAssetAuditorItems>((await service.GetLatestTasksAsync(null, new[] { 402 })).Result);
            // The title and the asset id of the one task are checked together as a tuple.
            Assert.Equal(("Audit North Block assets", 521), (Assert.Single(download.Tasks).TaskTitle, download.Tasks[0].AssetID));
            Assert.Equal(new[] { 402 }, download.RemoveTasks);
            Assert.NotEmpty(download.LastSyncDate);

            // An anonymous object is accepted as the auditor upload, and the stored JSON keeps
            // each asset's RAG.
            Assert.True((await service.SendCompletedTaskAsync(new { TaskID = 401, Completed = "2026-12-13 12:00", Assets = new[] { new { AssetID = 521, RAG = "G" } } })).Result);
            Assert.Equal("G", (string)Server.Upload("aa", 401)["Assets"][0]["RAG"]);
        }

        [Fact]
        public async Task NewTaskCountCountsTheUsersOpenTasksChangedSinceTheDate()
        {
            await SignInAsync();
            var service = new TMTaskService();

            Assert.Equal(5, (await service.GetNewTaskCountAsync(null)).Result);  // TM 101, 102, LMV 301, 302, AA 401
            Assert.Equal(2, (await service.GetNewTaskCountAsync(Since)).Result); // TM 102, LMV 302
            // A since date of the current minute leaves nothing changed after it, so the count is
            // 0.
            Assert.Equal(0, (await service.GetNewTaskCountAsync(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:00.000"))).Result);
        }

        [Fact]
        public void ReportPagesShowThePostedFields()
        {
            // The JSON holds the posted fields, and the result must be a full HTML document.
            var incident = new IMTaskServices().GetReportViewAsync("{\"IncidentID\":7,\"IncidentDesc\":\"Spill <aisle 3> 1+1 & more = café\",\"Persons\":[{\"FullName\":\"Priya Shah\"}]}");
            Assert.StartsWith("<!DOCTYPE html>", incident);
            // The text is compared after HtmlDecode, so markup characters such as < and & may be
            // encoded in the page but must decode back exactly, accented letter included.
            Assert.Contains("Spill <aisle 3> 1+1 & more = café", WebUtility.HtmlDecode(incident));
            Assert.Contains("Priya Shah", incident);

            var audit = new AssetAuditorTaskService().GetReportViewAsync("{\"TaskID\":401,\"Assets\":[{\"Barcode\":\"BLR-0001\",\"Note\":\"A&B=1+1 Zoë\"}]}");
            Assert.Contains("BLR-0001", audit);
            Assert.Contains("A&B=1+1 Zoë", WebUtility.HtmlDecode(audit));
        }
    }
}
