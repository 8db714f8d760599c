/*
 * An upload task record that adds asset, linked-task and signature data and renders itself as
 * JSON-like text.
 */
using System;
using System.Linq;

namespace Eldavel.Mobile.Shared.Models.TM
{
	public class UploadTMItem : UploadTaskItem
	{
		public int AssetID { get; set; }
		public int EntityID { get; set; }
		public UploadAsset Asset { get; set; }
		public UploadTaskItem[] AssociatedTasks { get; set; }

		public Signatures[] Signatures { get; set; }
		public override string ToString()
		{
			// Started and Completed are written unquoted in their default string form. Signatures
			// become null or a bracketed, comma-joined list of each signature's ToString, and
			// Asset and AssociatedTasks are left out.
			return
				$"{{ \"TaskID\":{this.TaskID}, \"TaskStatusID\":{this.TaskStatusID}, \"Started\":{this.Started}, \"Completed\":{this.Completed}, \"CompletedComments\":\"{this.CompletedComments}\", \"AssetID\":{this.AssetID}, \"EntityID\":{this.EntityID}, 'Signatures':{( this.Signatures == null? "null" :"[" + String.Join(",", this.Signatures.Select(x => x.ToString())) + "]")}}}";
		}
	}
}
