/*
 * Tests sign-out from the menu in several states: nothing pending, closed incidents waiting to
 * upload with auto sync off or on, an unfinished incident, and a sync that cannot upload.
 * AssertSignedIn and AssertSignedOut gather what each outcome must look like. That covers the page
 * on top and the printed toasts, as well as the local user, pictures folder, database contents and
 * sync settings. Network conditions are switched through the IM_DEVICE_NETWORK variable and the
 * API URL, and uploads are checked on the server fixture.
 */
using System.IO;
using System.Linq;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Data;
using Eldavel.Mobile.Shared.Data.IM;
using Eldavel.Mobile.Shared.Forms.ViewModels;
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
    public class SignOutTests
    {
        /// <summary>
        /// Printed accumulates for the whole life of a Phone, so the absence of this toast is how
        /// AssertSignedIn tells that no sign-out happened earlier in the test.
        /// </summary>
        private const string SIGNEDOUT = "[toast] You have now signed out";
        private readonly Eldavel.Mobile.Tests.ApiServerFixture _server;

        public SignOutTests(Eldavel.Mobile.Tests.ApiServerFixture server)
        {
            _server = server;
        }

        private static void SignOut(Phone phone)
        {
            // FromMenu runs the command picked from the menu view model.
            phone.FromMenu(m => m.SignOutCommand);
        }

        private static void AssertSignedIn(Phone phone)
        {
            Assert.IsType<ReportsPage>(phone.Top);
            Assert.NotNull(AppSettings.LocalUser);
            Assert.False(phone.HasPrinted(SIGNEDOUT));
        }

        private static void AssertSignedOut(Phone phone)
        {
            Assert.IsType<LoginPage>(phone.Top);
            Assert.True(phone.HasPrinted(SIGNEDOUT));
            Assert.True(phone.HasPrinted("[all notifications cancelled]"));
            Assert.Null(AppSettings.LocalUser);
            Assert.False(phone.Get(AccountData.HasLocalUser));
            // The pictures folder is emptied, including files no record points to, such as
            // left.jpg written by the first test.
            Assert.Empty(Directory.GetFiles(AppSettings.PicturesPath));
            // The database was deleted and the bundled one copied again by the new Init.
            Assert.True(File.Exists(AppSettings.DbPath));
            // The recreated database has no incident types or incidents until a sign-in loads
            // them.
            Assert.Null(phone.Get(() => IMUtil.IncidentTypes));
            Assert.Null(phone.Get(() => IMUtil.Incidents));
            Assert.True(Initialization.IsInitialized);
            Assert.Null(AppSettings.SyncSettings.LastSync);
            Assert.False(Loading.IsShowing);
        }

        [Fact]
        public void SignOutWithNothingPendingClearsDownAndReturnsToSignIn()
        {
            using (var phone = new Phone(_server, signIn: true))
            {
                File.WriteAllBytes(Path.Combine(AppSettings.PicturesPath, "left.jpg"), new byte[] { 1 });
                // Incident types were loaded by the sign-in.
                Assert.NotNull(phone.Get(() => IMUtil.IncidentTypes));

                // A Sync now refused before (Wi-Fi only on mobile data) does not stand in the way.
                phone.FromMenu(m => m.SyncCommand);
                var sync = phone.Vm<SyncViewModel>();
                // WifiOnly on cellular makes the sync page refuse with the turn-on-Wi-Fi toast;
                // Wi-Fi is restored before signing out.
                phone.Do(() => sync.WifiOnly = true);
                System.Environment.SetEnvironmentVariable("IM_DEVICE_NETWORK", "cellular");
                phone.Execute(sync.SyncCommand);
                Assert.True(phone.HasPrinted("[toast] " + Eldavel.Mobile.Constants.ALERT_TURNONWIFI));
                System.Environment.SetEnvironmentVariable("IM_DEVICE_NETWORK", "wifi");

                SignOut(phone);
                AssertSignedOut(phone);

                // The app runs again from the re-initialised state.
                phone.SignIn(Phone.Email, Phone.Password);
                Assert.IsType<ReportsPage>(phone.Top);
                Assert.NotNull(phone.Get(() => IMUtil.IncidentTypes));
            }
        }

        [Fact]
        public void SignOutWithPendingUploadsAndAutoSyncOffAsksToSyncFirst()
        {
            using (var phone = new Phone(_server, signIn: true))
            {
                // A closed incident counts as a pending upload, and auto sync is switched off to
                // reach the sync-first prompt.
                var closed = phone.AddIncident(IncidentStatus.Closed);
                phone.Do(() => AppSettings.SyncSettings.AutoSync = false);

                SignOut(phone);
                Assert.Equal("Sync before sign out", phone.Vm<AlertPopupViewModel>().HeadingText);
                // Answering yes to the prompt leaves the user signed in, nothing uploaded and the
                // incident still stored.
                phone.Answer(true);

                AssertSignedIn(phone);
                Assert.Null(_server.Upload("im", closed.Id));
                Assert.Equal(new[] { closed.Id }, phone.Get(() => IMUtil.Incidents.Select(i => i.IncidentId)));
            }
        }

        [Fact]
        public void SignOutWithPendingUploadsAndAutoSyncOnUploadsThemUnderTheLoadingOverlayThenSignsOut()
        {
            using (var phone = new Phone(_server, signIn: true))
            {
                var closed = phone.AddIncident(IncidentStatus.Closed);

                // No network the settings allow: a toast, and still signed in.
                phone.Do(() => AppSettings.SyncSettings.WifiOnly = true);
                System.Environment.SetEnvironmentVariable("IM_DEVICE_NETWORK", "cellular");
                SignOut(phone);
                Assert.True(phone.HasPrinted("[toast] Cannot sync at this time, please check internet connection [Turn on WIFI]"));
                phone.Do(() => AppSettings.SyncSettings.WifiOnly = false);
                System.Environment.SetEnvironmentVariable("IM_DEVICE_NETWORK", "none");
                SignOut(phone);
                Assert.True(phone.HasPrinted("[toast] Cannot sync at this time, please check internet connection"));
                AssertSignedIn(phone);
                Assert.Null(_server.Upload("im", closed.Id));

                System.Environment.SetEnvironmentVariable("IM_DEVICE_NETWORK", "wifi");
                // Records whether the loading overlay is up when the sync completes; the handler
                // is attached on the main thread.
                bool? loadingDuringSync = null;
                phone.Do(() => SyncService.Instance.SyncCompleted += () => loadingDuringSync = Loading.IsShowing);
                SignOut(phone);

                // The upload reached the server while the overlay was showing, and sign-out then
                // completed.
                Assert.NotNull(_server.Upload("im", closed.Id));
                Assert.True(loadingDuringSync);
                AssertSignedOut(phone);
            }
        }

        [Fact]
        public void SignOutWithAnUnfinishedIncidentAsksBeforeDeletingIt()
        {
            using (var phone = new Phone(_server, signIn: true))
            {
                var open = phone.AddIncident(IncidentStatus.InProgress);

                SignOut(phone);
                // Declining keeps the unfinished incident; confirming on the second try signs out.
                Assert.Equal("If a Task is unfinished it's details will be Deleted. Are you sure you want to sign out?", phone.Answer(false));
                AssertSignedIn(phone);
                Assert.Equal(new[] { open.Id }, phone.Get(() => IMUtil.Incidents.Select(i => i.IncidentId)));

                SignOut(phone);
                phone.Answer(true);
                AssertSignedOut(phone);
            }
        }

        [Fact]
        public void SignOutWarnsWhenTheSyncCouldNotUpload()
        {
            const string NOTSENT = "The sync has not completed. Do you wish to proceed?";
            using (var phone = new Phone(_server, signIn: true))
            {
                var closed = phone.AddIncident(IncidentStatus.Closed);
                // The real URL is kept so it can be restored after the unreachable-server case.
                var url = AppSettings.AppSpecificConfig.ApiUrl;

                // The server cannot be reached.
                phone.Do(() => AppSettings.AppSpecificConfig.ApiUrl = $"http://127.0.0.1:{Eldavel.Mobile.Tests.ApiServerFixture.FreePort()}/");
                SignOut(phone);
                Assert.Equal("Warning", phone.Vm<AlertPopupViewModel>().HeadingText);
                Assert.Equal(NOTSENT, phone.Answer(false));
                AssertSignedIn(phone);

                // The server refuses the upload (it no longer takes the app's key).
                phone.Do(() => AppSettings.AppSpecificConfig.ApiUrl = url);
                // Both failures give the same Warning prompt; declining keeps the user signed in,
                // and the incident stays stored and unuploaded.
                _server.EditData(data => data["ApiKey"] = "another-key");
                SignOut(phone);
                Assert.Equal("Warning", phone.Vm<AlertPopupViewModel>().HeadingText);
                Assert.Equal(NOTSENT, phone.Answer(false));
                AssertSignedIn(phone);

                Assert.Null(_server.Upload("im", closed.Id));
                Assert.Equal(new[] { closed.Id }, phone.Get(() => IMUtil.Incidents.Select(i => i.IncidentId)));
            }
        }
    }
}
