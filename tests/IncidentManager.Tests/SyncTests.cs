/*
 * Tests for the sync page and the sync run, each starting from a signed-in phone. The tests check
 * that the page shows the stored last-sync time and saves each switch as soon as it flips. They
 * check that Sync Now fetches newer lookup rows, uploads closed incidents except the one marked on
 * screen, and deletes what it uploaded. They also check that the network rules can refuse the run.
 * OpenSyncPage reaches the page through the side menu, and Descendants walks the page's element
 * tree to find its switches.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Eldavel.Mobile;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Data.IM;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using Eldavel.Mobile.Shared.Sync;
using IncidentManager.Droid.DependancyClasses;
using IncidentManager.ViewModels;
using IncidentManager.Views;
using Xamarin.Forms;
using Xunit;

namespace IncidentManager.Tests
{
    [Collection(PhoneCollection.Name)]
    public class SyncTests
    {
        private readonly Eldavel.Mobile.Tests.ApiServerFixture _server;

        public SyncTests(Eldavel.Mobile.Tests.ApiServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Opens the page from the menu's sync command, checks that it is now on top and returns
        /// its view-model.
        /// </summary>
        private static SyncViewModel OpenSyncPage(Phone phone)
        {
            phone.FromMenu(m => m.SyncCommand);
            Assert.IsType<SyncPage>(phone.Top);
            return phone.Vm<SyncViewModel>();
        }

        [Fact]
        public void SyncPageShowsTheLastSyncAndSavesEachSwitch()
        {
            using (var phone = new Phone(_server, signIn: true))
            {
                var sync = OpenSyncPage(phone);
                // The pattern expects two digits, two digits, a four-digit year, then hours and
                // minutes, e.g. "05/03/2024 14:07".
                Assert.Matches(@"^\d\d/\d\d/\d{4} \d\d:\d\d$", sync.LastSync);
                Assert.Equal(AppSettings.SyncSettings.LastSync, sync.LastSync);
                Assert.Equal(Constants.LABEL_STATUS_SYNCCOMPLETE, sync.StatusText);

                // The switches on the page, as the user flips them: auto sync, Wi-Fi only, notifications.
                var switches = phone.Get(() => Descendants<Switch>(phone.Top).ToList());
                Assert.Equal(new[] { true, false, true }, switches.Select(s => s.IsToggled));
                // Every switch is flipped once. Reloading the settings from storage then shows
                // each flip was saved at once, and that flipping leaves LastSync untouched.
                phone.Do(() => switches.ForEach(s => s.IsToggled = !s.IsToggled));

                var saved = phone.Get(SyncSettings.Load);
                Assert.Equal((false, true, false), (saved.AutoSync, saved.WifiOnly, saved.NotificationsEnabled));
                Assert.Equal((false, true, false), (sync.AutoSync, sync.WifiOnly, sync.NotificationsEnabled));
                Assert.Equal(sync.LastSync, saved.LastSync);
            }
        }

        [Fact]
        public void SyncNowDownloadsNewLookupsAndUploadsClosedIncidentsButNotTheOneOnScreen()
        {
            using (var phone = new Phone(_server, signIn: true))
            {
                Assert.NotNull(phone.Get(() => IMUtil.IncidentTypes));
                _server.EditData(data =>
                {
                    // A Modified stamp far in the future makes each added row later than the rows
                    // the phone already has.
                    const string later = "2099-01-01T00:00:00";
                    data["IncidentManager"]["IncidentTypes"].AsArray().Add(new JsonObject { ["IncidentTypeID"] = 9, ["IncidentTypeName"] = "Chemical Spill", ["Modified"] = later });
                    data["IncidentManager"]["Employees"].AsArray().Add(new JsonObject { ["PersonID"] = 2009, ["FullName"] = "Zoe Quinn", ["Phone"] = "+44 113 496 0109", ["PersonTypeID"] = 1, ["Modified"] = later });
                    data["Sites"].AsArray().Add(new JsonObject { ["SiteID"] = 9, ["RegionID"] = 1, ["SiteName"] = "York Depot", ["CountryCode"] = "GB", ["Modified"] = later });
                });
                var closed = phone.AddIncident(IncidentStatus.Closed);
                var onScreen = phone.AddIncident(IncidentStatus.Closed);
                // Marking this incident as the current item is what the test expects to keep it
                // out of the upload.
                phone.Do(() => SyncService.Instance.CurrentItemId = onScreen.Id);

                var sync = OpenSyncPage(phone);
                // Closed incidents waiting on the phone make the page ask for a sync before it
                // runs.
                Assert.Equal(Constants.LABEL_STATUS_SYNCREQUIRED, sync.StatusText);
                phone.Execute(sync.SyncCommand);

                Assert.Contains("Chemical Spill", phone.Get(() => IMUtil.IncidentTypes.Select(t => t.IncidentTypeName).ToList()));
                Assert.Contains("Zoe Quinn", phone.Get(() => IMUtil.Employees.Select(e => e.FullName).ToList()));
                Assert.Contains("York Depot", phone.Get(() => IMUtil.Sites.Select(s => s.SiteName).ToList()));
                Assert.True(phone.HasPrinted("[notification 1] Site Safety App: " + Constants.NOTIFY_NEWAUDITS));

                var upload = _server.Upload("im", closed.Id);
                Assert.NotNull(upload);
                Assert.Equal("Slipped on a wet floor", (string)upload["Incident"]["IncidentDesc"]);
                Assert.Equal(2001, (int)upload["Persons"][0]["PersonID"]);
                // Only the first and third file names of the closed incident reach the upload, in
                // that order, each with non-empty image content.
                Assert.Equal(new[] { closed.Files[0], closed.Files[2] }, upload["Photos"].AsArray().Select(p => (string)p["ImageName"]));
                Assert.All(upload["Photos"].AsArray(), p => Assert.False(string.IsNullOrEmpty((string)p["ImageContent"])));
                Assert.Null(_server.Upload("im", onScreen.Id));

                // After the run only the on-screen incident is left. The uploaded one loses its
                // photo data and its picture files, while the on-screen incident keeps its own.
                Assert.Equal(new[] { onScreen.Id }, phone.Get(() => IMUtil.Incidents.Select(i => i.IncidentId)));
                Assert.Null(phone.Get(() => IMUtil.GetPhotoData(closed.Id)));
                Assert.All(closed.Files, f => Assert.False(File.Exists(Path.Combine(AppSettings.PicturesPath, f)), f));
                Assert.All(onScreen.Files, f => Assert.True(File.Exists(Path.Combine(AppSettings.PicturesPath, f)), f));

                // The service reports up to date, yet the label still says a sync is required
                // while the on-screen closed incident is still on the phone.
                Assert.Equal(SyncStatus.UpToDate, SyncService.Instance.Status);
                Assert.Equal(Constants.LABEL_STATUS_SYNCREQUIRED, sync.StatusText);
                Assert.False(Loading.IsShowing);
            }
        }

        [Fact]
        public void SyncNowIsRefusedWhenTheNetworkForbidsIt()
        {
            using (var phone = new Phone(_server, signIn: true))
            {
                var closed = phone.AddIncident(IncidentStatus.Closed);
                var sync = OpenSyncPage(phone);

                // With Wi-Fi only on, a cellular network is refused with the turn-on-Wi-Fi toast.
                phone.Do(() => sync.WifiOnly = true);
                System.Environment.SetEnvironmentVariable("IM_DEVICE_NETWORK", "cellular");
                phone.Execute(sync.SyncCommand);
                Assert.True(phone.HasPrinted("[toast] " + Constants.ALERT_TURNONWIFI));

                phone.Do(() => sync.WifiOnly = false);
                // With Wi-Fi only off, having no network gives the cannot-sync toast instead.
                System.Environment.SetEnvironmentVariable("IM_DEVICE_NETWORK", "none");
                phone.Execute(sync.SyncCommand);
                Assert.True(phone.HasPrinted("[toast] " + Constants.ALERT_CANNOTSYNC));

                // Neither refused run uploads or deletes anything, or leaves the loading overlay
                // up.
                Assert.Null(_server.Upload("im", closed.Id));
                Assert.Equal(new[] { closed.Id }, phone.Get(() => IMUtil.Incidents.Select(i => i.IncidentId)));
                Assert.Equal(Constants.LABEL_STATUS_SYNCREQUIRED, sync.StatusText);
                Assert.False(Loading.IsShowing);
            }
        }

        /// <summary>
        /// Walks the logical tree depth first and yields each matching element before the elements
        /// below it. The root itself is never tested. The walk is lazy, so it has to be enumerated
        /// inside the caller's phone.Get.
        /// </summary>
        internal static IEnumerable<T> Descendants<T>(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                if (child is T match)
                {
                    yield return match;
                }
                foreach (var inner in Descendants<T>(child))
                {
                    yield return inner;
                }
            }
        }
    }
}
