/*
 * Stores photo records in the Entity_Photo table and keeps building coordinates in the Building
 * table, all through DataService. A photo is identified by its ImageFileName: InsertPhoto looks
 * the name up first and updates the existing row instead of adding a second one. PhotoCount checks
 * each record against the files under AppSettings.PicturesPath and deletes records whose file has
 * gone, so counting also prunes the table. Most writes catch every exception and report failure as
 * false.
 */
#region

using Eldavel.Mobile.Models;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Logging;
using System;
using System.Collections.Generic;
using System.IO;

#endregion

namespace Eldavel.Mobile.Data
{
    public static class PhotoData
    {
        public static List<EntityPhoto> GetAllPhotosByEntityId(string entityId)
        {
            // Single quotes in the id are doubled before it is embedded, and photos come back
            // newest first by TimeStamp.
            return DataService.ExecuteQuery<EntityPhoto>($"SELECT * FROM Entity_Photo WHERE EntityId = '{entityId?.Replace("'", "''")}' ORDER BY TimeStamp DESC; ");
        }

        public static bool InsertPhoto(EntityPhoto photo)
        {
            try
            {
                // A PhotoID of 0 is taken to mean no row has this file name yet.
                var photoId = PhotoCheckAvailability(photo.ImageFileName);
                if (photoId != 0)
                {
                    // The found PhotoID is the key here, so the update targets the existing row
                    // rather than adding a duplicate.
                    DataService.ExecuteUpdate(new EntityPhoto
                    {
                        PhotoID = photoId,
                        EntityID = photo.EntityID,
                        ImageFileName = photo.ImageFileName,
                        ImageExtension = photo.ImageExtension,
                        Timestamp = photo.Timestamp,
                        TaskID = photo.TaskID
                    });
                }
                else
                {
                    DataService.ExecuteInsert(photo);
                }

                return true;
            }
            catch
            {
                // Any failure, whether in the lookup, the update or the insert, ends up here.
                return false;
            }
        }

        public static bool UpdatePhoto(EntityPhoto photo)
        {
            try
            {
                // The PhotoID is the key, so the update targets the photo's own row.
                DataService.ExecuteUpdate(new EntityPhoto
                {
                    PhotoID = photo.PhotoID,
                    EntityID = photo.EntityID,
                    ImageFileName = photo.ImageFileName,
                    ImageExtension = photo.ImageExtension,
                    Timestamp = photo.Timestamp,
                    TaskID = photo.TaskID
                });

                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool CheckLatLangForBuilding(int entityId)
        {
            // Follows Map_Entity from the entity to its building and takes only the first match.
            var longLat = DataService.ExecuteScalar<string>($"SELECT LongLat FROM Building b INNER JOIN Map_Entity me ON b.BuildingID = me.BuildingID WHERE EntityID = {entityId} LIMIT 1");
            // Returns true when that building's stored LongLat is null or empty.
            return longLat.IsNullOrEmpty();
        }

        public static bool DeletePhotoById(int photoId)
        {
            try
            {
                // Reads the row by primary key and then deletes it, and any exception in either
                // step returns false.
                DataService.ExecuteDelete(DataService.ReadByPrimaryId<EntityPhoto>(photoId));
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static int PhotoCount(string EntityID)
        {
            var count = 0;

            var list = GetAllPhotosByEntityId(EntityID);
            // A null result from the query counts as zero photos.
            if (list == null) return count;

            foreach (var item in list)
            {
                // A record counts only if its file exists under PicturesPath. Otherwise the record
                // is deleted, and a failed delete is ignored so counting continues.
                if (File.Exists(Path.Combine(AppSettings.PicturesPath, item.ImageFileName)))
                    count++;
                else
                {
                    try
                    {
                        DataService.ExecuteDelete(item);
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }
            return count;
        }

        public static void UpdateLongLatForBuilding(string longlat, int entityId)
        {
            // Single quotes in the value are doubled. Only the first building mapped to the entity
            // is updated.
            var query = $"UPDATE Building SET Longlat = '{longlat?.Replace("'", "''")}' WHERE BuildingID = (SELECT BuildingID FROM Map_Entity WHERE EntityID = {entityId} LIMIT 1)";

            DataService.ExecuteNonQuery(query);
        }

        private static int PhotoCheckAvailability(string filename)
        {
            // Matches on the exact file name with quotes doubled, returning the first PhotoID
            // found.
            var photoId = DataService.ExecuteScalar<int>("SELECT PhotoID FROM Entity_Photo WHERE ImageFileName = '" + filename?.Replace("'", "''") + "' LIMIT 1");
            return photoId;
        }

        public static void UpdateTaskId(int entityId, int oldId, int newId)
        {
            // Moves photos from one task to another for a single entity. For example, entity 5
            // with oldId 7 and newId 12 changes only rows where EntityID is 5 and TaskID is 7.
            string query = $"UPDATE Entity_Photo SET TaskID = {newId} WHERE EntityID = {entityId} AND TaskID = {oldId}";
            DataService.ExecuteNonQuery(query);            
        }
    }
}
