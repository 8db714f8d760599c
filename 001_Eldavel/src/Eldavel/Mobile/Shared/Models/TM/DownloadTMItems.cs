/*
 * Carries one download batch of task data and its lookup tables, together with the last sync stamp
 * and the IDs of tasks to remove.
 */
using Eldavel.Mobile.Models;
using Eldavel.Mobile.Shared.Models.SharedLmvTM;

namespace Eldavel.Mobile.Shared.Models.TM
{
	public class DownloadTMItems : IDownloadItemBase
	{
		public string LastSyncDate { get; set; }

		//TM
		public DownloadTMTask[] Tasks { get; set; }
		public OrgLookup[] OrgLookups { get; set; }
		public MapTaskObservation[] MapTaskObservations { get; set; }
		public AssetAttributeValue[] AssetAttributeValues { get; set; }

		public AssetObservation[] AssetObservation { get; set; }
		public AssetType[] AssetType { get; set; }
		public EntitySchematic[] EntitySchematic { get; set; }
		public AssetSpace[] AssetSpace { get; set; }
		public AssetArea[] AssetArea {get;set;}
		public NoAccessReason[] NoAccessReason { get;set;}
		public SysDocumentType[] SysDocumentType { get;set;}
		public AssetSample[] AssetSample { get; set; }

		//deleted items
		public int[] RemoveTasks { get;set;}

		public bool HasTasks()
		{
			return Tasks != null && Tasks.Length > 0;
		}

		/// <summary>
		/// Only Tasks and MapTaskObservations count here: a batch holding just lookup arrays or
		/// RemoveTasks IDs reports no data, and a null or empty array counts as none.
		/// </summary>
		public bool HasData()
		{
			if ((Tasks != null && Tasks.Length > 0) || (MapTaskObservations != null && MapTaskObservations.Length > 0))
			{				
				return true;
			}
			return false;
		}
	}
}
