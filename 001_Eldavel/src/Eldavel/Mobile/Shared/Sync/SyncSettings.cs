/*
 * Holds sync preferences, the last sync time and the network hook used for connectivity checks,
 * with static helpers that load, save and reset them through SyncSettingData.
 */
using System;
using System.Globalization;
using Eldavel.Mobile.Shared.Data;
using Eldavel.Mobile.Shared.Network;

namespace Eldavel.Mobile.Shared.Sync
{
    public class SyncSettings
    {
        /// <summary>
        /// Seconds are always written as 00, so a time of 14:30:45 is sent as 14:30:00.000.
        /// </summary>
        public const string FORMAT_DATETIMESYNC = "yyyy-MM-ddTHH:mm:00.000";

        public bool AutoSync { get; set; }

        public bool WifiOnly { get; set; }

        public DateTime? LastSyncDate { get; set; }
        public string LastSyncDateFormatted
        {
            get
            {
                // Null until a sync has completed, and Reset also clears it.
                if (!this.LastSyncDate.HasValue) return null;

                return LastSyncDate.Value.ToString(FORMAT_DATETIMESYNC, CultureInfo.InvariantCulture);
            }
        }

        public string LastSync { get; set; }

        public bool NotificationsEnabled { get; set; }

        public int SyncFrequencyMins { get; set; }

        public IDeviceNetwork DeviceNetwork { get; set; }

        public Api.Base.ISyncService<object, object> SyncApiService { get; set; }

        public bool? IsWifiConnection
        {
            get
            {
                if (DeviceNetwork == null) return null;

                return DeviceNetwork.IsWifiConnected();
            }
        }

        public bool HasInternetAccess
        {
            // GetNetworkState reads DeviceNetwork with no null check, so DeviceNetwork must be set
            // before this property or GetNetworkState is used.
            get { return GetNetworkState() != NetworkState.NoNetwork; }
        }

        public NetworkState GetNetworkState()
        {
            return DeviceNetwork.GetNetworkState();
        }

        public static void Save(SyncSettings settings)
        {
            SyncSettingData.SetSyncSettings(settings);
        }

        /// <summary>
        /// Builds fresh defaults (auto sync on, 30 minutes, no last sync date) and saves them
        /// unless save is false; DeviceNetwork and SyncApiService stay null on the result.
        /// </summary>
        public static SyncSettings Reset(SyncSettings settings, bool save = true)
        {
            var newSettings = new SyncSettings
            {
                AutoSync = true,
                WifiOnly = false,
                LastSyncDate = null,
                NotificationsEnabled = true,
                SyncFrequencyMins = 30
            };

            if (save)
            {
                Save(newSettings);
            }

            return newSettings;
        }

        public static SyncSettings Load()
        {
            return SyncSettingData.SyncSettings;
        }
    }
}
