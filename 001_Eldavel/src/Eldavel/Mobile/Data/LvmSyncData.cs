/*
 * Turns completed monitoring tasks into upload items that carry their asset id and base64 photos,
 * reports tasks that are started but unfinished and tasks that are finished, stores downloaded
 * tasks, and deletes a task's rows and picture files. A task reaches the upload only when it has a
 * completion time and a Map_Entity row for its EntityID, because the upload query joins on that
 * table. Each upload item is rebuilt on access, and the image files are read at that point.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eldavel.Mobile.Models;
using Eldavel.Mobile.Models.Sync;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Models.LMV;
using Eldavel.Mobile.Shared.Sync;

namespace Eldavel.Mobile.Data
{
    /// <summary>
    /// Monitoring-visit data for the sync, kept in the shared Task and Map_Entity tables. A task's
    /// photos are Entity_Photo rows with its TaskID.
    /// </summary>
    public class LvmSyncData : ISyncData<object>
    {
        /// <summary>
        /// This is an inner join, so a completed task whose EntityID has no Map_Entity row is left
        /// out. GetUploadItem appends a further AND to this text, so the text must keep ending with
        /// its WHERE clause.
        /// </summary>
        private const string UPLOADSQL = "SELECT t.TaskID, me.AssetID, t.TaskStatusID, t.Started, t.Completed, t.CompletionComment FROM Task t JOIN Map_Entity me ON me.EntityID = t.EntityID WHERE t.Completed IS NOT NULL";

        public List<object> UploadItems =>
            (DataService.ExecuteQuery<UploadLvmTask>(UPLOADSQL) ?? new List<UploadLvmTask>()).Select(t => (object)ToUploadItem(t)).ToList();

        public bool HasIncompleteAudit()
        {
            // A task counts as in progress from the moment Started is set until Completed is set.
            return DataService.ExecuteScalar<int>("SELECT COUNT(*) FROM Task WHERE Started IS NOT NULL AND Completed IS NULL") > 0;
        }

        public bool HasPendingUploads()
        {
            return DataService.ExecuteScalar<int>("SELECT COUNT(*) FROM Task WHERE Completed IS NOT NULL") > 0;
        }

        public object GetUploadItem(int id)
        {
            // Appends the id filter to the shared query, so the result is null when the task is
            // unknown or not yet completed.
            var tasks = DataService.ExecuteQuery<UploadLvmTask>(UPLOADSQL + " AND t.TaskID = ?", id);
            return tasks == null ? null : ToUploadItem(tasks[0]);
        }

        public static int[] GetTaskIds()
        {
            // The ?. and ?? operators turn the null returned for an empty table into an empty
            // array.
            return DataService.ExecuteQuery<TaskTable>("SELECT TaskID FROM Task")?.Select(t => t.TaskID).ToArray() ?? new int[0];
        }

        public static void InsertDownloadedData(DownloadLvmItems download)
        {
            foreach (var task in download.Tasks)
            {
                // INSERT OR IGNORE keeps any stored row that conflicts on a key, so a repeated
                // download does not overwrite a task already on the device, including its Started
                // and Completed values.
                DataService.ExecuteNonQuery("INSERT OR IGNORE INTO Task (TaskID, OrgID, EntityID, TaskPlanTitle, DueDate) VALUES (?, ?, ?, ?, ?)", task.TaskID, task.OrgID, task.EntityID, task.TaskTitle, task.DueDate);
                // Each task also maps its entity to its asset with type 'A'; when several tasks
                // share one entity, the later inserts are simply ignored.
                DataService.ExecuteNonQuery("INSERT OR IGNORE INTO Map_Entity (EntityID, AssetID, EntityType) VALUES (?, ?, 'A')", task.EntityID, task.AssetID);
            }
        }

        public static void DeleteUploadItemData(UploadLvmItem item)
        {
            // Delegates to the overload that takes the id, using the task's TaskID.
            DeleteUploadItemData(item.Task.TaskID);
        }

        public static void DeleteUploadItemData(int taskId)
        {
            // Photos and notes are matched by TaskID here, whereas incident photos are matched by
            // EntityID.
            DataService.ExecuteNonQuery("DELETE FROM Entity_Photo WHERE TaskID = ?", taskId);
            DataService.ExecuteNonQuery("DELETE FROM Entity_Note WHERE TaskID = ?", taskId);
            DataService.ExecuteNonQuery("DELETE FROM Task WHERE TaskID = ?", taskId);
        }

        public static void DeleteAssociatedFiles(UploadLvmItem item)
        {
            foreach (var photo in item.Photos)
            {
                // Removes each photo's file from the pictures folder.
                File.Delete(photo.ImageName.GetImagePath());
            }
        }

        private static UploadLvmItem ToUploadItem(UploadLvmTask task)
        {
            // The column aliases match UploadEntityPhoto's property names, so each row maps
            // straight into that type.
            var photos = DataService.ExecuteQuery<UploadEntityPhoto>("SELECT ImageFileName AS ImageName, ImageExtension AS ImageType, Timestamp AS TimeStamp FROM Entity_Photo WHERE TaskID = ?", task.TaskID)
                         ?? new List<UploadEntityPhoto>();
            foreach (var photo in photos)
            {
                photo.ImageContent = photo.ImageName.GetImagePath().ConvertPictureToBase64();
            }
            return new UploadLvmItem { Task = task, Photos = photos.ToArray() };
        }
    }
}
