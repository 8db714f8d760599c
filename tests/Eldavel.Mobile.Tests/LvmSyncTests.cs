/*
 * Runs the monitoring-visit sync from end to end against the in-process server that ApiTestBase
 * resets for each test. Each test signs in and installs the Lvm task service, sync data and
 * settings into AppSettings. It then drives LvmSync and checks the local Task table and what the
 * server stored. Changes on the server side go through EditData, and the server sees them on its
 * next request.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Api;
using Eldavel.Mobile.Shared.Forms.Components.Network;
using Eldavel.Mobile.Shared.Sync;
using Xunit;

namespace Eldavel.Mobile.Tests
{
    /// <summary>The monitoring-visit sync against the server: download, withdrawal and upload.</summary>
    [Collection(ApiCollection.Name)]
    public class LvmSyncTests : ApiTestBase
    {
        public LvmSyncTests(ApiServerFixture server) : base(server) { }

        private async Task SetUpSyncAsync()
        {
            await SignInAsync();
            AppSettings.SyncTaskService = new LvmTaskService();
            AppSettings.SyncData = new LvmSyncData();
            AppSettings.SyncSettings = SyncSettings.Load();
            AppSettings.SyncSettings.DeviceNetwork = new NetworkStatus();
        }

        [Fact]
        public async Task DownloadStoresTheTasksAndRemovesAWithdrawnOneUnlessItIsOpen()
        {
            await SetUpSyncAsync();

            new LvmSync().DownloadSync(null);
            Assert.Equal(new[] { 301, 302 }, LvmSyncData.GetTaskIds());
            Assert.Equal("Shower head descale", DataService.ExecuteScalar<string>("SELECT TaskPlanTitle FROM Task WHERE TaskID = 302"));
            var saved = SyncSettings.Load().LastSyncDate;
            // The saved LastSyncDate must fall between two minutes before and one minute after
            // now, so a download stamps the time of the sync.
            Assert.InRange(saved.Value, DateTime.Now.AddMinutes(-2), DateTime.Now.AddMinutes(1));

            Server.EditData(d => d["MonitoringVisit"]["Tasks"].AsArray().First(t => (int)t["TaskID"] == 302)["Withdrawn"] = true);

            // When 302 itself is passed in, the withdrawn task stays. Passing 301 instead removes
            // 302 and keeps 301.
            new LvmSync().DownloadSync(302);
            Assert.Equal(new[] { 301, 302 }, LvmSyncData.GetTaskIds());
            new LvmSync().DownloadSync(301);
            Assert.Equal(new[] { 301 }, LvmSyncData.GetTaskIds());
        }

        [Fact]
        public async Task UploadClearsTheCompletedTaskOnSuccessAndOnADoneErrorCode()
        {
            await SetUpSyncAsync();
            new LvmSync().DownloadSync(null);

            // Once 301 has Started and Completed times, the upload sends it and then deletes the
            // local row, leaving only 302.
            DataService.ExecuteNonQuery("UPDATE Task SET Started = '2026-12-13 09:00', Completed = '2026-12-13 09:30', CompletionComment = 'First visit' WHERE TaskID = 301");
            new LvmSync().UploadSync(null);
            Assert.Equal(new[] { 302 }, LvmSyncData.GetTaskIds());
            Assert.Equal("First visit", (string)Server.Upload("lmv", 301)["Task"]["CompletionComment"]);

            // The same task completed again on the device: the server answers 15112, and the local copy goes all the same.
            DataService.ExecuteNonQuery("INSERT INTO Task (TaskID, OrgID, EntityID, Completed, CompletionComment) VALUES (301, 10, 701, '2026-12-13 10:00', 'Second visit')");
            // Sending directly shows the server's answer for a repeat completion. The upload
            // stored on the server is unchanged, and it still holds the first comment checked
            // below.
            Assert.Equal(15112, (await new LvmTaskService().SendCompletedTaskAsync(AppSettings.SyncData.GetUploadItem(301))).ErrorCode);
            new LvmSync().UploadSync(null);
            Assert.Equal(new[] { 302 }, LvmSyncData.GetTaskIds());
            Assert.Equal("First visit", (string)Server.Upload("lmv", 301)["Task"]["CompletionComment"]);
        }
    }
}
