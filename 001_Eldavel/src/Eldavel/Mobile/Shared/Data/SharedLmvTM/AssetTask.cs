/*
 * Reads the status of the tasks tied to an asset through Map_Entity, and loads or saves an Asset
 * by its primary key.
 */
using System.Collections.Generic;
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Shared.Models.SharedLmvTM;

namespace Eldavel.Mobile.Shared.Data.SharedLmvTM
{
    public static class AssetTask
    {
        /// <summary>
        /// The tasks still stored for an asset; an empty list when there are none.
        /// </summary>
        public static List<TaskView> GetTasks(int assetId)
        {
            // Only TaskStatusID is selected, so every other TaskView member keeps its default
            // value.
            return DataService.ExecuteQuery<TaskView>("SELECT t.TaskStatusID FROM Task t JOIN Map_Entity me ON me.EntityID = t.EntityID WHERE me.AssetID = ?", assetId)
                   ?? new List<TaskView>();
        }
    }

    public static class AssetsData
    {
        public static Asset GetAssetByID(int assetId)
        {
            // Returns null when no asset has that key.
            return DataService.ReadByPrimaryId<Asset>(assetId);
        }

        public static void UpdateAsset(Asset asset)
        {
            DataService.ExecuteUpdate(asset);
        }
    }
}
