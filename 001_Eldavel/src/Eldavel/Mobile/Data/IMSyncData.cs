/*
 * Gathers closed incidents with their people, photos and signature images into upload items,
 * reports whether unfinished or closed incidents remain, stores downloaded lookup lists, and
 * removes an uploaded incident's rows and picture files. All database work goes through
 * DataService, and its null result for no rows is replaced by an empty list before use. Upload
 * items are built fresh on each request, and each image file is read into base64 at that moment.
 * Deleting rows and deleting files are separate calls, so a caller removes both by calling
 * DeleteUploadItemData and DeleteAssociatedFiles.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eldavel.Mobile.Models;
using Eldavel.Mobile.Models.Sync;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Models.IncidentManager;
using Eldavel.Mobile.Shared.Models.IncidentManager.Sync;
using Eldavel.Mobile.Shared.Sync;

namespace Eldavel.Mobile.Data
{
    /// <summary>
    /// Incident data for the sync: closed incidents go up, lookups come down. An incident's photos
    /// are Entity_Photo rows with EntityID = IncidentID.
    /// </summary>
    public class IMSyncData : ISyncData<object>
    {
        /// <summary>
        /// Runs on every read: each access queries the closed incidents again and reads all their
        /// image files again, so the list reflects the database at that moment.
        /// </summary>
        public List<object> UploadItems =>
            (DataService.ExecuteQuery<IncidentReporting>("SELECT * FROM Incident WHERE IncidentStatusID = ?", (int)IncidentStatus.Closed)
             ?? new List<IncidentReporting>()).Select(i => (object)ToUploadItem(i)).ToList();

        public bool HasIncompleteAudit()
        {
            // Any status numerically below Closed counts as unfinished, so this depends on the
            // enum's values ordering the statuses up to Closed.
            return DataService.ExecuteScalar<int>("SELECT COUNT(*) FROM Incident WHERE IncidentStatusID < ?", (int)IncidentStatus.Closed) > 0;
        }

        public bool HasPendingUploads()
        {
            // Uses the same condition as UploadItems, so it is true exactly when UploadItems would
            // be non-empty.
            return DataService.ExecuteScalar<int>("SELECT COUNT(*) FROM Incident WHERE IncidentStatusID = ?", (int)IncidentStatus.Closed) > 0;
        }

        public object GetUploadItem(int id)
        {
            // Because the query requires Closed, an id that belongs to an open incident gives
            // null, just as an unknown id does.
            var incidents = DataService.ExecuteQuery<IncidentReporting>("SELECT * FROM Incident WHERE IncidentID = ? AND IncidentStatusID = ?", id, (int)IncidentStatus.Closed);
            // ExecuteQuery returns null rather than an empty list, so this null check is what
            // makes indexing [0] safe; only the first matching row is used.
            return incidents == null ? null : ToUploadItem(incidents[0]);
        }

        public static void InsertDownloadedData(IMDownloadData download)
        {
            // A list that is missing from the download is treated as empty. INSERT OR REPLACE
            // overwrites a stored row that conflicts on a key, so a repeated download refreshes
            // names instead of failing on duplicates.
            foreach (var type in download.IncidentTypes ?? new SysIncidentType[0])
            {
                // Each statement opens its own connection through DataService and runs without a
                // transaction, so an exception part way leaves the rows written before it in
                // place.
                DataService.ExecuteNonQuery("INSERT OR REPLACE INTO Sys_IncidentType (IncidentTypeID, IncidentTypeName) VALUES (?, ?)", type.IncidentTypeID, type.IncidentTypeName);
            }
            foreach (var severity in download.SeverityTypes ?? new SysSeverityType[0])
            {
                DataService.ExecuteNonQuery("INSERT OR REPLACE INTO Sys_SeverityType (SeverityTypeID, SeverityTypeName) VALUES (?, ?)", severity.SeverityTypeID, severity.SeverityTypeName);
            }
            foreach (var personType in download.PersonTypes ?? new SysPersonType[0])
            {
                DataService.ExecuteNonQuery("INSERT OR REPLACE INTO Sys_PersonType (PersonTypeID, PersonTypeName) VALUES (?, ?)", personType.PersonTypeID, personType.PersonTypeName);
            }
            foreach (var country in download.Countries ?? new SysCountryCode[0])
            {
                DataService.ExecuteNonQuery("INSERT OR REPLACE INTO Sys_CountryCode (CountryCode, CountryName) VALUES (?, ?)", country.CountryCode, country.CountryName);
            }
            foreach (var site in download.Sites ?? new Site[0])
            {
                DataService.ExecuteNonQuery("INSERT OR REPLACE INTO Site (SiteID, SiteName, RegionID, CountryCode) VALUES (?, ?, ?, ?)", site.SiteID, site.SiteName, site.RegionID, site.CountryCode);
            }
            foreach (var building in download.Buildings ?? new Building[0])
            {
                DataService.ExecuteNonQuery("INSERT OR REPLACE INTO Building (BuildingID, SiteID, BuildingName, AddressLine1, AddressLine2, City, Postcode) VALUES (?, ?, ?, ?, ?, ?, ?)",
                    building.BuildingID, building.SiteID, building.BuildingName, building.AddressLine1, building.AddressLine2, building.City, building.Postcode);
            }
            foreach (var employee in download.Employees ?? new Person[0])
            {
                DataService.ExecuteNonQuery("INSERT OR REPLACE INTO Person (PersonID, FullName, Phone, PersonTypeID) VALUES (?, ?, ?, ?)", employee.PersonID, employee.FullName, employee.Phone, employee.PersonTypeID);
            }
        }

        public static void DeleteUploadItemData(int incidentId)
        {
            // Only rows are removed here; picture and signature files on disk stay until
            // DeleteAssociatedFiles or DeletePictures runs. The dependent photo and person rows go
            // before the incident row.
            DataService.ExecuteNonQuery("DELETE FROM Entity_Photo WHERE EntityID = ?", incidentId);
            DataService.ExecuteNonQuery("DELETE FROM Map_Incident_Person WHERE IncidentID = ?", incidentId);
            DataService.ExecuteNonQuery("DELETE FROM Incident WHERE IncidentID = ?", incidentId);
        }

        /// <summary>
        /// Deletes the item's pictures, their thumbnails and the signatures.
        /// </summary>
        public static void DeleteAssociatedFiles(UploadIMItem item)
        {
            // The Photos built by ToUploadItem already include the signature images, so this one
            // list covers both the pictures and the signatures.
            DeletePictures(item.Photos.Select(p => p.ImageName));
        }

        /// <summary>
        /// Deletes pictures from the pictures folder with their thumbnails.
        /// </summary>
        internal static void DeletePictures(IEnumerable<string> fileNames)
        {
            foreach (var fileName in fileNames)
            {
                // Each name is joined to AppSettings.PicturesPath. The thumbnail is the same path
                // with its extension replaced by Constants.IMG_THUMBFORMAT, so a.jpg becomes a
                // followed by that suffix. File.Delete does nothing when the file does not exist.
                var path = fileName.GetImagePath();
                File.Delete(path);
                File.Delete(Path.ChangeExtension(path, null) + Constants.IMG_THUMBFORMAT);
            }
        }

        private static UploadIMItem ToUploadItem(IncidentReporting incident)
        {
            var persons = DataService.ExecuteQuery<MappedPerson>("SELECT * FROM Map_Incident_Person WHERE IncidentID = ?", incident.IncidentId) ?? new List<MappedPerson>();
            // Stored photos come first, then one entry for each person who has a signature; these
            // entries are typed jpg and carry no timestamp.
            var photos = (DataService.ExecuteQuery<EntityPhoto>("SELECT * FROM Entity_Photo WHERE EntityID = ?", incident.IncidentId) ?? new List<EntityPhoto>())
                .Select(p => new UploadEntityPhoto { ImageName = p.ImageFileName, ImageType = p.ImageExtension, TimeStamp = p.Timestamp })
                .Concat(persons.Where(p => !p.Signature.IsNullOrEmpty()).Select(p => new UploadEntityPhoto { ImageName = p.Signature, ImageType = "jpg" }))
                .ToArray();
            // The sequence was materialised with ToArray so that these assignments land on the
            // same objects later put in Photos; a deferred query would create new objects on each
            // enumeration and ImageContent would be lost. A missing file leaves ImageContent null.
            foreach (var photo in photos)
            {
                photo.ImageContent = photo.ImageName.GetImagePath().ConvertPictureToBase64();
            }

            // IncidentID repeats incident.IncidentId at the top level of the item.
            return new UploadIMItem { IncidentID = incident.IncidentId, Incident = incident, Persons = persons.ToArray(), Photos = photos };
        }
    }
}
