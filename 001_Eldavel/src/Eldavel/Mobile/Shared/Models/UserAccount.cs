/*
 * Holds a user's account and organisation details as flat strings and exposes the comma-separated
 * permission and module ID strings as parsed integer lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldavel.Mobile.Shared.Models
{
	public class UserAccount
	{
		//UserAccountID,Email,Full Name,Organisation ID,Password,PEncrypted, Salutation 
		//,Address,Country,Job Title,Last Sign In,Post Code,UserPermissions_ID,IsLocalAccount,
		// CompanyName,OrgAddress,OrgPostCode,OrgCountry,OrgPhone,OrgModuleIDs
		public int PersonID { get; set; }
		public string Email { get; set; }
		public string FullName { get; set; }
		public int OrgID { get; set; }
		public string Password { get; set; }
		public string PEncrypted { get; set; }
		public string Salutation { get; set; }
		public string Address { get; set; }
		public string Country { get; set; }
		public string JobTitle { get; set; }
		public string LastSignIn { get; set; }
		public string PostCode { get; set; }
 		public string UserPermissionIDs { get; set; }
		public int IsLocalAccount { get; set; }
		public string CompanyName { get; set; }
		public string OrgAddress { get; set; }
		public string OrgPostCode { get; set; }
		public string OrgCountry { get; set; }
		public string OrgPhone { get; set; }
		public string OrgModuleIDs { get; set; }

		public string Phone { get; set; }
		private const char DELIMITED = ',';
		private List<int> _perms;
		/// <summary>
		/// Parsed on first read and cached, so "3,7,12" yields [3, 7, 12]. Returns null while the
		/// source string is null or empty, and once a list is cached, later changes to
		/// UserPermissionIDs are not seen. A non-numeric piece, such as the empty one in "3,,7",
		/// makes Convert.ToInt32 throw FormatException.
		/// </summary>
		public List<int> Permissions
		{
			get
			{
				if (string.IsNullOrEmpty(UserPermissionIDs))
				{
					return null;
				}
				if(_perms == null)
				{
					_perms = UserPermissionIDs.Split(DELIMITED)
						.Select(i => Convert.ToInt32(i)).ToList();
				}
				return _perms;
			}
		}

		private List<int> _mods;
		/// <summary>
		/// Uses the same lazy parse, cache and null rule as Permissions, applied to OrgModuleIDs.
		/// </summary>
		public List<int> Modules
		{
			get
			{
				if (string.IsNullOrEmpty(OrgModuleIDs))
				{
					return null;
				}
				if(_mods == null)
				{
					_mods = OrgModuleIDs.Split(DELIMITED)
						.Select(i => Convert.ToInt32(i)).ToList();
				}
				return _mods;
			}
		}
	}

}
