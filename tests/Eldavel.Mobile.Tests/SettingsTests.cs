using System;
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Data.LMV;
using Eldavel.Mobile.Data.TM;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Environment;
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
            Assert.Equal(0, settings.GroupBy);
            Assert.Equal(9, settings.CurrentOrg);
            Assert.Equal("Acme", Assert.Single(LMVUtil.Orgs).CompanyName);
        }

        [Fact]
        public void SyncSettingsAreResetWhenNoneAreStoredThenSavedAndLoaded()
        {
            var loaded = SyncSettings.Load();
            Assert.True(loaded.AutoSync);
            Assert.Equal(30, loaded.SyncFrequencyMins);
            Assert.Null(loaded.LastSyncDateFormatted);

            loaded.WifiOnly = true;
            loaded.LastSyncDate = new DateTime(2026, 3, 4, 5, 6, 7);
            SyncSettings.Save(loaded);

            var again = SyncSettings.Load();
            Assert.True(again.WifiOnly);
            Assert.Equal("2026-03-04T05:06:00.000", again.LastSyncDateFormatted);

            SyncSettings.Reset(again);
            Assert.False(SyncSettings.Load().WifiOnly);
        }

        [Fact]
        public void UserTokenIsAddedToTheKeyAndDroppedAgain()
        {
            AppSettings.AppSpecificConfig = new ApplicationConfig { ApiKey = "key", AppVersion = "1.2", EnvName = EnvironmentName.QA, AppName = "Incidents" };

            AppSettings.SetUserToken("tok");
            Assert.Equal("key:tok", AppSettings.ApiKey);
            AppSettings.SetUserToken(null);
            Assert.Equal("key", AppSettings.ApiKey);

            Assert.StartsWith("Incidents" + Environment.NewLine + "Application Version: 1.2" + Environment.NewLine + "Environment: QA", AppSettings.DebugInfo);
        }
    }
}
