/*
 * Stores the sync settings as a single row with ID 1 and reads them back, keeping LastSyncDate as
 * a count of DateTime ticks in a nullable long column.
 */
using System;
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Shared.Sync;

namespace Eldavel.Mobile.Shared.Data
{
    /// <summary>
    /// The sync settings, one row with ID 1 in the SyncSettings table.
    /// </summary>
    public static class SyncSettingData
    {
        /// <summary>
        /// A reading shape that matches the table's columns, with LastSyncDate still as raw ticks
        /// before conversion.
        /// </summary>
        private class SyncSettingsRow
        {
            public bool AutoSync { get; set; }
            public bool WifiOnly { get; set; }
            public long? LastSyncDate { get; set; }
            public string LastSync { get; set; }
            public bool NotificationsEnabled { get; set; }
            public int SyncFrequencyMins { get; set; }
        }

        public static void SetSyncSettings(SyncSettings settings)
        {
            // INSERT OR REPLACE with the fixed ID 1 overwrites the previous settings instead of
            // adding a row. A null LastSyncDate is stored as NULL through the ?. operator.
            DataService.ExecuteNonQuery("INSERT OR REPLACE INTO SyncSettings (ID, AutoSync, WifiOnly, LastSyncDate, LastSync, NotificationsEnabled, SyncFrequencyMins) VALUES (1, ?, ?, ?, ?, ?, ?)",
                settings.AutoSync, settings.WifiOnly, settings.LastSyncDate?.Ticks, settings.LastSync, settings.NotificationsEnabled, settings.SyncFrequencyMins);
        }

        /// <summary>
        /// The stored settings; the defaults of SyncSettings.Reset, saved, when none are stored.
        /// </summary>
        public static SyncSettings SyncSettings
        {
            get
            {
                var rows = DataService.ExecuteQuery<SyncSettingsRow>("SELECT * FROM SyncSettings WHERE ID = 1");
                if (rows == null)
                {
                    // When no row exists, the result is whatever SyncSettings.Reset(null) builds.
                    return SyncSettings.Reset(null);
                }

                var row = rows[0];
                return new SyncSettings
                {
                    AutoSync = row.AutoSync,
                    WifiOnly = row.WifiOnly,
                    LastSyncDate = row.LastSyncDate.HasValue ? new DateTime(row.LastSyncDate.Value) : (DateTime?)null,
                    LastSync = row.LastSync,
                    NotificationsEnabled = row.NotificationsEnabled,
                    SyncFrequencyMins = row.SyncFrequencyMins
                };
            }
        }
    }
}
