/*
 * Reads the incident manager's lookup lists and stored incidents, saves incidents and the people
 * linked to them, and deletes an incident together with its files. Every member calls DataService
 * directly, and each call uses its own connection, so multi-step saves and deletes are not atomic.
 * Most list members pass on DataService's null for no rows; GetCountryName is the one that returns
 * an empty list instead.
 */
using System.Collections.Generic;
using System.Linq;
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Models;
using Eldavel.Mobile.Shared.Models.IncidentManager;

namespace Eldavel.Mobile.Shared.Data.IM
{
    /// <summary>
    /// The incident manager's lookups and incidents in the local database. Lists are null when
    /// nothing is stored, as DataService returns them.
    /// </summary>
    public static class IMUtil
    {
        /// <summary>
        /// Each of these properties runs its query on every read; no result is cached.
        /// </summary>
        public static List<SysCountryCode> Countries => DataService.ExecuteQuery<SysCountryCode>("SELECT * FROM Sys_CountryCode ORDER BY CountryName");

        public static IEnumerable<Site> Sites => DataService.ExecuteQuery<Site>("SELECT * FROM Site WHERE SiteName IS NOT NULL ORDER BY SiteName");

        public static IEnumerable<SysPersonType> SysPersonTypes => DataService.ExecuteQuery<SysPersonType>("SELECT * FROM Sys_PersonType ORDER BY PersonTypeID");

        public static IEnumerable<SysIncidentType> IncidentTypes => DataService.ExecuteQuery<SysIncidentType>("SELECT * FROM Sys_IncidentType ORDER BY IncidentTypeName");

        public static IEnumerable<SysSeverityType> SeverityTypes => DataService.ExecuteQuery<SysSeverityType>("SELECT * FROM Sys_SeverityType ORDER BY SeverityTypeID");

        public static IEnumerable<Person> Employees => DataService.ExecuteQuery<Person>("SELECT * FROM Person ORDER BY FullName");

        public static IEnumerable<SysCountryCode> GetCountryName(string countryCode)
        {
            // Unlike the properties above, this returns an empty list when the code is unknown.
            return DataService.ExecuteQuery<SysCountryCode>("SELECT * FROM Sys_CountryCode WHERE CountryCode = ?", countryCode) ?? new List<SysCountryCode>();
        }

        public static IEnumerable<Building> GetBuildings(int siteId)
        {
            // Returns null, not an empty list, when the site has no buildings.
            return DataService.ExecuteQuery<Building>("SELECT * FROM Building WHERE SiteID = ? ORDER BY BuildingName", siteId);
        }

        /// <summary>
        /// The stored incidents, newest first.
        /// </summary>
        public static List<IncidentReporting> Incidents => DataService.ExecuteQuery<IncidentReporting>("SELECT * FROM Incident ORDER BY IncidentID DESC");

        /// <summary>
        /// Stores a new incident or updates a stored one; a new one gets its IncidentId.
        /// </summary>
        public static void UpdateIncident(IncidentReporting incident)
        {
            // An IncidentId of 0 marks an incident that has not been stored yet.
            if (incident.IncidentId == 0)
            {
                DataService.ExecuteInsert(incident);
            }
            else
            {
                DataService.ExecuteUpdate(incident);
            }
        }

        /// <summary>
        /// Deletes the incident with its people and photo rows, its pictures and signatures.
        /// </summary>
        public static void DeleteIncident(int incidentId)
        {
            // Collects the photo file names and the signature names of people with types 1 to 6,
            // then drops empty names; ToList fixes the list before anything is deleted.
            var files = (GetPhotoData(incidentId) ?? new List<EntityPhoto>()).Select(p => p.ImageFileName)
                .Concat((GetMappedPersons(incidentId, new[] { 1, 2, 3, 4, 5, 6 }) ?? new List<MappedPerson>()).Select(p => p.Signature))
                .Where(f => !string.IsNullOrEmpty(f));
            // The files are deleted first; DeleteUploadItemData then removes the photo, person and
            // incident rows.
            Eldavel.Mobile.Data.IMSyncData.DeletePictures(files.ToList());
            Eldavel.Mobile.Data.IMSyncData.DeleteUploadItemData(incidentId);
        }

        public static List<MappedPerson> GetMappedPersons(int incidentId, int[] personTypeIds)
        {
            // Adds one ? for each type id and passes the incident id as the first argument. For
            // example, ids {1, 2} give IN (?,?) with the arguments incidentId, 1, 2.
            return DataService.ExecuteQuery<MappedPerson>($"SELECT * FROM Map_Incident_Person WHERE IncidentID = ? AND PersonTypeID IN ({string.Join(",", personTypeIds.Select(_ => "?"))})",
                new object[] { incidentId }.Concat(personTypeIds.Cast<object>()).ToArray());
        }

        /// <summary>
        /// Replaces the incident's people of the given types with these.
        /// </summary>
        public static void SaveMappedPersons(int incidentId, int[] personTypeIds, IEnumerable<Person> persons)
        {
            // Only mappings of the given types are replaced; mappings of other types for the
            // incident stay.
            var stored = GetMappedPersons(incidentId, personTypeIds);
            foreach (var mapping in stored ?? new List<MappedPerson>())
            {
                DataService.ExecuteDelete(mapping);
            }
            foreach (var person in persons)
            {
                // A PersonID of 0 is stored as null. Name and phone go into the NonEmployee
                // columns for every person, employee or not.
                DataService.ExecuteInsert(new MappedPerson
                {
                    IncidentID = incidentId,
                    PersonID = person.PersonID == 0 ? (int?)null : person.PersonID,
                    PersonTypeID = person.PersonTypeID,
                    NonEmployeeName = person.FullName,
                    NonEmployeePhone = person.Phone,
                    Signature = person.SignName
                });
            }
        }

        public static List<EntityPhoto> GetPhotoData(int incidentId)
        {
            // Ordered by PhotoID, so with its auto-increment key the photos come back in the order
            // they were stored.
            return DataService.ExecuteQuery<EntityPhoto>("SELECT * FROM Entity_Photo WHERE EntityID = ? ORDER BY PhotoID", incidentId);
        }

        public static int GetPhotoCount(int incidentId)
        {
            return DataService.ExecuteScalar<int>("SELECT COUNT(*) FROM Entity_Photo WHERE EntityID = ?", incidentId);
        }

        public static void DeletePhoto(int photoId)
        {
            // Removes only the row; the picture file stays on disk.
            DataService.ExecuteNonQuery("DELETE FROM Entity_Photo WHERE PhotoID = ?", photoId);
        }
    }
}
