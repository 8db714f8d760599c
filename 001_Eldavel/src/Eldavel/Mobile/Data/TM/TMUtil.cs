/*
 * Reads and writes app-wide settings and the organisation list in the local database through
 * DataService. All settings sit in the ApplicationSettings row with ID 1.
 */
using System.Collections.Generic;
using Eldavel.Mobile.Shared.Models.SharedLmvTM;

namespace Eldavel.Mobile.Data.TM
{
    public static class TMUtil
    {
        public static void UpdateApplicationSettings(ApplicationSettings helper)
        {
            // Values go into the SQL unquoted, so each must render as a literal SQL accepts. A
            // null GroupBy or CurrentOrg is written as its type's default.
            string query = $"UPDATE ApplicationSettings SET Site = {helper.Site}, Area = {helper.Area}, Building = {helper.Building}, GroupBy = {helper.GroupBy.GetValueOrDefault()}, ExpandCollapse = {helper.ExpandCollapse}, CompleteTask = {helper.CompleteTask}, OrderBy = {helper.OrderBy}, CurrentOrg = {helper.CurrentOrg.GetValueOrDefault()} WHERE ID = 1";
            DataService.ExecuteNonQuery(query);
        }

        /// <summary>
        /// Re-reads row 1 on every access.
        /// </summary>
        public static ApplicationSettings ApplicationSetting => DataService.ReadByPrimaryId<ApplicationSettings>(1);

        public static List<Org> Orgs
        {
            get
            {
                string query = "SELECT OrgID, CompanyName FROM Org";
                // Returns an empty list instead of null when the query yields nothing.
                return DataService.ExecuteQuery<Org>(query) ?? new List<Org>();
            }
        }
    }
}
