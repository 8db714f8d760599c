/*
 * Runs one incident-manager sync cycle in each direction. DownloadSync asks the server for tasks
 * changed since the stored last sync date, saves them locally and stores the server's new sync
 * date. UploadSync posts each queued upload item and deletes the item's local data and files once
 * the server accepts it or rejects it permanently. Both block on the async service calls. Both
 * throw SyncConnectionException when the device has lost internet access, so the caller can stop
 * the cycle.
 */
namespace Eldavel.Mobile.Shared.Api.IncidentManager
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using Eldavel.Mobile.Shared.Logging;
    using Eldavel.Mobile.Shared.Models.IncidentManager.Sync;
    using Eldavel.Mobile.Shared.Network;
    using Eldavel.Mobile.Shared.Sync;

    public class IMSync : ISyncServiceBase
    {
        // Constants
        private const int RESULT_NOPERMISSION = 15253;
        private const int RESULT_ALREADYCOMPLETE = 15251;
        private const string CLASSNAME = "IMSync";

        public bool DownloadSync(int? currentItemId)
        {
            bool hasNewData = false;

            // Build the parameters
            string lastSyncDate = AppSettings.SyncSettings.LastSyncDateFormatted;
            // Sent as an empty list; the request body built by the service carries only the last
            // sync date.
            int[] taskIds = new int[] { };

            Logger.LogInfo(CLASSNAME, nameof(DownloadSync), "Downloading data from server", lastSyncDate);

            // Call the service
            ServiceResponse<object> response = AppSettings.SyncTaskService.GetLatestTasksAsync(lastSyncDate, taskIds)?.Result;

            // Add some logging
            Logger.LogDebug(CLASSNAME, nameof(DownloadSync), "Download complete", new object[] { lastSyncDate, response?.Result?.ToJson() });

            // A null response, which happens when the service returns no task, counts as a failure
            // here.
            if (response != null && response.Success)
            {
                // Cast the result
                IMDownloadData model = response.Result as IMDownloadData;

                // Check if any new data was returned
                if (model.HasData())
                {
                    Logger.LogInfo(CLASSNAME, nameof(DownloadSync), "New data downloaded");

                    // Save these tasks
                   Eldavel.Mobile.Data.IMSyncData.InsertDownloadedData(model);

                    // Update the has new data value
                    if (AppSettings.SyncSettings.NotificationsEnabled)
                    {
                        // Reports new data only when notifications are on, so the caller never
                        // notifies when they are disabled.
                        hasNewData = true;
                    }
                }
                else
                {
                    Logger.LogInfo(CLASSNAME, nameof(DownloadSync), "No data to download");
                }

                // Save the last sync date we were returned back
                AppSettings.SyncSettings.LastSyncDate = DateTime.ParseExact(model.LastSyncDate, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                // The date is saved whether or not data came back, so the next download starts
                // from the server's time.
                SyncSettings.Save(AppSettings.SyncSettings);
            }
            else
            {
                // If no internet connection then throw
                if (response?.HttpStatusCode != 200)
                {
                    // Only a non-200 status together with lost connectivity throws; other failures
                    // are logged, and the method returns false.
                    if (AppSettings.SyncSettings.HasInternetAccess == false)
                    {
                        throw new SyncConnectionException("Loss in internet connectivity", AppSettings.SyncSettings.GetNetworkState());
                    }
                }

                Logger.LogError(CLASSNAME, nameof(DownloadSync), "Problem downloading from server", response);
            }

            // Return the flag
            return hasNewData;
        }

        public void UploadSync(int? currentItemId)
        {
            Logger.LogInfo(CLASSNAME, nameof(UploadSync), "Uploading data to server");

            // Get the upload items
            List<object> items = AppSettings.SyncData.UploadItems;

            // Nothing is logged per item when the queue is empty.
            if (!items.Any())
            {
                Logger.LogInfo(CLASSNAME, nameof(UploadSync), "No data to upload");
                return;
            }

            // Loop through each item to upload
            foreach (UploadIMItem uploadItem in items)
            {
                // If no internet connection then throw right now
                if (AppSettings.SyncSettings.HasInternetAccess == false)
                {
                    // Thrown outside the try, so it stops the whole loop instead of being logged
                    // per item.
                    throw new SyncConnectionException("Loss in internet connectivity", NetworkState.NoNetwork);
                }

                // Attempt to upload
                try
                {
                    Logger.LogDebug(CLASSNAME, nameof(UploadSync), "Uploading", uploadItem);

                    // Skip the item that is currently open being filled out
                    if (SyncService.Instance.CurrentItemId == uploadItem.IncidentID)
                    {
                        // The item that is open for editing stays queued and goes up in a later
                        // cycle.
                        continue;
                    }
                    else
                    {
                        // Upload the taskID
                        var uploadResponse = AppSettings.SyncTaskService.SendCompletedTaskAsync(uploadItem).Result;

                        // Logging
                        Logger.LogDebug(CLASSNAME, nameof(UploadSync), "Upload complete", uploadResponse);

                        // Any other failure leaves the item and its files in place, so the next
                        // sync retries it.
                        if (uploadResponse.Success || uploadResponse.ErrorCode == RESULT_NOPERMISSION || uploadResponse.ErrorCode == RESULT_ALREADYCOMPLETE)
                        {
                            // Check it's not the same as the current item being filled
                            if (!(SyncService.Instance.CurrentItemId.HasValue && Convert.ToInt32(SyncService.Instance.CurrentItemId) == uploadItem.IncidentID))
                            {
                                // Clear the data for the item uploaded so we won't upload it again
                                Logger.LogInfo(CLASSNAME, nameof(UploadSync), "Data uploaded successfully, clearing local data");

                                Logger.MessageTaskLogger(LogLevel.Debug, CLASSNAME, nameof(UploadSync), uploadItem.IncidentID, "ErrorCode : " + uploadResponse.ErrorCode + "_" + uploadItem.ToJson());

                                Eldavel.Mobile.Data.IMSyncData.DeleteUploadItemData(uploadItem.IncidentID);
                                Eldavel.Mobile.Data.IMSyncData.DeleteAssociatedFiles(uploadItem);
                            }
                        }
                    }                    
                }
                catch (Exception ex)
                {
                    // Per-item errors are logged and the loop goes on to the next item.
                    Logger.LogException(CLASSNAME, nameof(UploadSync), "Error during upload", ex, ex.Message, true, false);
                }
            }
        }
    }
}
