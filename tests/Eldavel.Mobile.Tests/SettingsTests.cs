/*
 * Checks settings kept in the local database and in AppSettings. These are the application
 * settings row written through TMUtil and read back through LMVUtil, sync settings with their
 * defaults and culture-independent date format, the log file level threshold, and the user token
 * added to the API key. Each test gets its own fresh database and folder from TestDatabase, so
 * SyncSettings.Load starts with nothing stored.
 */
using System;
using System.Globalization;
using System.IO;
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Data.LMV;
using Eldavel.Mobile.Data.TM;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Environment;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.SharedLmvTM;
using Eldavel.Mobile.Shared.Sync;
using Xunit;

namespace Eldavel.Mobile.Tests
{
    public class SettingsTests : TestDatabase
    {
        [Fact]
        public void TMAndLMVShareTheSettingsRowAndTheOrgs()
        {
            TMUtil.UpdateApplicationSettings(new ApplicationSettings { Site = 4, Area = 5, Building = 6, GroupBy = null, ExpandCollapse = 1, CompleteTask = 1, OrderBy = 2, CurrentOrg = 9 });
            DataService.ExecuteNonQuery("INSERT INTO Org (OrgID, CompanyName) VALUES (9, 'Acme')");

            var settings = LMVUtil.ApplicationSetting;

            Assert.Equal(4, settings.Site);
            // The null GroupBy written through TMUtil reads back as 0 on the LMV side.
            Assert.Equal(0, settings.GroupBy);
            Assert.Equal(9, settings.CurrentOrg);
            // LMVUtil.Orgs reads the same Org table the insert above wrote, so it must hold
            // exactly that one row.
            Assert.Equal("Acme", Assert.Single(LMVUtil.Orgs).CompanyName);
        }

        [Fact]
        public void SyncSettingsAreResetWhenNoneAreStoredThenSavedAndLoaded()
        {
            // Nothing is stored yet, so Load falls back to its defaults: auto sync on, every 30
            // minutes, and no last sync date.
            var loaded = SyncSettings.Load();
            Assert.True(loaded.AutoSync);
            Assert.Equal(30, loaded.SyncFrequencyMins);
            Assert.Null(loaded.LastSyncDateFormatted);

            loaded.WifiOnly = true;
            loaded.LastSyncDate = new DateTime(2026, 3, 4, 5, 6, 7);
            SyncSettings.Save(loaded);

            var again = SyncSettings.Load();
            Assert.True(again.WifiOnly);
            // Seconds are dropped from the formatted date: a last sync at 05:06:07 comes back as
            // 05:06:00.000.
            Assert.Equal("2026-03-04T05:06:00.000", again.LastSyncDateFormatted);
            var culture = CultureInfo.CurrentCulture;
            // Under th-TH, whose default calendar is Buddhist, the text must stay the same, which
            // shows the format does not follow CurrentCulture.
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            try
            {
                Assert.Equal("2026-03-04T05:06:00.000", again.LastSyncDateFormatted);
            }
            finally
            {
                // Restoring the culture keeps later tests from running under th-TH.
                CultureInfo.CurrentCulture = culture;
            }

            // Reset turns WifiOnly back off and stores that, as the fresh Load shows.
            SyncSettings.Reset(again);
            Assert.False(SyncSettings.Load().WifiOnly);
        }

        [Fact]
        public void TheLogKeepsWarningsAndDropsDebugAtTheInfoThreshold()
        {
            // Log output goes to the test folder only while LogFilePath is set. The finally block
            // clears it so later tests write nowhere.
            AppSettings.LogFilePath = Path.Combine(Folder, "app.log");
            try
            {
                // At the info threshold the debug line is dropped, while the warn and info lines
                // are kept.
                Logger.LogDebug("Sync", "Download", "debug line");
                Logger.MessageTaskLogger(LogLevel.Warn, "Sync", "Upload", 7, "warn line");
                Logger.LogInfo("Sync", "Download", "info line");
            }
            finally
            {
                AppSettings.LogFilePath = null;
            }

            var log = File.ReadAllText(Path.Combine(Folder, "app.log"));
            Assert.DoesNotContain("debug line", log);
            // A task logger line has the form [Level] Area.Action: Task id: message.
            Assert.Contains("[Warn] Sync.Upload: Task 7: warn line", log);
            Assert.Contains("info line", log);
        }

        [Fact]
        public void UserTokenIsAddedToTheKeyAndDroppedAgain()
        {
            AppSettings.AppSpecificConfig = new ApplicationConfig { ApiKey = "key", AppVersion = "1.2", EnvName = EnvironmentName.QA, AppName = "Incidents" };

            // SetUserToken appends the token after a colon, and null takes it off again, leaving
            // the bare key.
            AppSettings.SetUserToken("tok");
            Assert.Equal("key:tok", AppSettings.ApiKey);
            AppSettings.SetUserToken(null);
            Assert.Equal("key", AppSettings.ApiKey);

            // DebugInfo opens with the app name, the version and the environment, each on its own
            // line.
            Assert.StartsWith("Incidents" + Environment.NewLine + "Application Version: 1.2" + Environment.NewLine + "Environment: QA", AppSettings.DebugInfo);
        }
    }
}
