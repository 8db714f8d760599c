/*
 * Runs one round of monitoring visit sync between local storage and the server. DownloadSync
 * removes the tasks the server reports as deleted, stores new data and moves the saved last sync
 * date forward. UploadSync sends each pending item and clears its local copy once the server
 * accepts it or answers with one of three listed error codes. Both methods block on async service
 * calls and leave out the item given by currentItemId. Lost connectivity is raised as
 * SyncConnectionException.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Models.Sync;
using Eldavel.Mobile.Shared.Api;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.LMV;
using Eldavel.Mobile.Shared.Network;

namespace Eldavel.Mobile.Shared.Sync
{
    public class LvmSync : ISyncServiceBase
    {
        /// <summary>
        /// Error codes that still count as a finished upload, so the item is cleared locally as if
        /// it had succeeded.
        /// </summary>
        private const int RESULT_NOPERMISSION = 15114;
        private const int RESULT_ALREADYCOMPLETE = 15112;
        private const int RESULT_DUPLICATE = 15115;

        private const string CLASSNAME = nameof(LvmSync);
        /// <summary>
        /// Returns true only when new data was stored and notifications are enabled; an empty or
        /// failed download returns false.
        /// </summary>
        public bool DownloadSync(int? currentItemId)
        {
            bool result = false;
            string lastSyncDateFormatted = AppSettings.SyncSettings.LastSyncDateFormatted;
            var taskIds = LvmSyncData.GetTaskIds();

            Logger.LogInfo(CLASSNAME, nameof(DownloadSync), "Downloading data from server", lastSyncDateFormatted);

            // The ?. yields a null response when no task comes back; .Result blocks until the
            // request ends.
            var response = AppSettings.SyncTaskService.GetLatestTasksAsync(lastSyncDateFormatted, taskIds)?.Result;
            Logger.LogDebug(CLASSNAME, nameof(DownloadSync), "Download complete", lastSyncDateFormatted, response?.Result?.ToJson());
            if (response != null && response.Success)
            {
                // The configured sync service must return DownloadLvmItems, as LvmTaskService
                // does.
                var downloadResult = response.Result as DownloadLvmItems;

                // Deletions run before the new data is inserted, and they run even when HasData is
                // false.
                RemoveDeletedTasks(downloadResult.RemoveTasks, currentItemId);

                if (downloadResult.HasData())
                {
                    Logger.LogInfo(CLASSNAME, nameof(DownloadSync), "New data downloaded");
                    LvmSyncData.InsertDownloadedData(downloadResult);

                    if (AppSettings.SyncSettings.NotificationsEnabled)
                        result = true;
                }
                else
                {
                    Logger.LogInfo(CLASSNAME, nameof(DownloadSync), "No data to download");
                }

                // The server date has '-' swapped for '/' so it parses as dd/MM/yyyy HH:mm:ss; the
                // saved date moves forward after every successful download, even one with no data.
                AppSettings.SyncSettings.LastSyncDate = DateTime.ParseExact(downloadResult.LastSyncDate.Replace('-', '/'), "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                SyncSettings.Save(AppSettings.SyncSettings);
            }
            else
            {
                // This throws only when the call did not return 200 and the device is offline; a
                // null response counts as not 200. Failures while online are logged, and the
                // method returns false.
                if (response?.HttpStatusCode != 200 && !AppSettings.SyncSettings.HasInternetAccess)
                {
                    throw new SyncConnectionException("Loss in internet connectivity", AppSettings.SyncSettings.GetNetworkState());
                }
                Logger.LogError(CLASSNAME, nameof(DownloadSync), "Problem downloading from server", response);
            }

            return result;
        }

        public void UploadSync(int? currentItemId)
        {
            Logger.LogInfo(CLASSNAME, nameof(UploadSync), "Uploading data to server");

            var items = AppSettings.SyncData.UploadItems;

            if (!items.Any())
            {
                Logger.LogInfo(CLASSNAME, nameof(UploadSync), "No data to upload");
                return;
            }

            foreach (UploadLvmItem item in items)
            {
                // The connectivity check sits outside the try, so going offline ends the whole
                // loop and leaves the remaining items for a later sync.
                if (!AppSettings.SyncSettings.HasInternetAccess)
                {
                    throw new SyncConnectionException("Loss in internet connectivity", NetworkState.NoNetwork);
                }

                try
                {
                    Logger.LogDebug(CLASSNAME, nameof(UploadSync), "Uploading", item);

                    ServiceResponse<bool> response = AppSettings.SyncTaskService.SendCompletedTaskAsync(item).Result;

                    Logger.LogDebug(CLASSNAME, nameof(UploadSync), "Upload complete", response);
                    // Any other failure leaves the item in local storage.
                    if (response.Success ||
                        response.ErrorCode == RESULT_NOPERMISSION ||
                        response.ErrorCode == RESULT_ALREADYCOMPLETE ||
                        response.ErrorCode == RESULT_DUPLICATE)
                    {
                        // The item whose Task.AssetID matches currentItemId is kept locally even
                        // when the server accepted it.
                        if (!currentItemId.HasValue ||
                            Convert.ToInt32(currentItemId) != item.Task.AssetID)
                        {
                            Logger.LogInfo(CLASSNAME, nameof(UploadSync), "Data uploaded successfully, clearing local data");
                            Logger.MessageTaskLogger(LogLevel.Info, CLASSNAME, nameof(UploadSync), item?.Task?.TaskID ?? 0, "ErrorCode : " + response.ErrorCode + "_" + item.ToJson());
                            LvmSyncData.DeleteUploadItemData(item);
                            LvmSyncData.DeleteAssociatedFiles(item);
                        }           
                    }         
                }
                catch (Exception ex)
                {
                    // An exception on one item is logged, and the loop moves on to the next item.
                    Logger.LogException(CLASSNAME, nameof(UploadSync), "Error during upload", ex, ex.Message);
                }
            }
        }

        private void RemoveDeletedTasks(int[] taskIds, int? currentTaskId)
        {
            if (taskIds == null || taskIds.Length == 0)
                return;

            Logger.LogInfo(CLASSNAME, nameof(RemoveDeletedTasks), "Tasks to be removed", taskIds);

            if (currentTaskId.HasValue)
            {
                var currentTaskIdInt = Convert.ToInt32(currentTaskId);
                // The open task is left out of the ids to remove. If it is not in the list,
                // IndexOf returns -1 and the ids stay as they are.
                taskIds = taskIds.RemoveAt(Array.IndexOf(taskIds, currentTaskIdInt));
            }

            // A task with a pending upload item loses both its item data and its files; otherwise
            // only the data stored under its id is deleted.
            for (var i = 0; i < taskIds.Length; i++)
            {
                object item = AppSettings.SyncData.GetUploadItem(taskIds[i]);
                if (item != null)
                {
                    var uploadItem = (UploadLvmItem)item;
                    
                    LvmSyncData.DeleteUploadItemData(uploadItem);
                    LvmSyncData.DeleteAssociatedFiles(uploadItem);
                }
                else
                {
                    LvmSyncData.DeleteUploadItemData(taskIds[i]);
                }
            }
        }
    }
}
