using Eldavel.Mobile.Models.Sync;

namespace Eldavel.Mobile.Shared.Models.IncidentManager.Sync
{
    /// <summary>
    /// The incident lookups changed since the last sync.
    /// </summary>
    public class IMDownloadData
    {
        public string LastSyncDate { get; set; }
        public SysIncidentType[] IncidentTypes { get; set; }
        public SysSeverityType[] SeverityTypes { get; set; }
        public SysPersonType[] PersonTypes { get; set; }
        public SysCountryCode[] Countries { get; set; }
        public Site[] Sites { get; set; }
        public Building[] Buildings { get; set; }
        public Person[] Employees { get; set; }

        public bool HasData()
        {
            return IncidentTypes?.Length > 0 || SeverityTypes?.Length > 0 || PersonTypes?.Length > 0 || Countries?.Length > 0
                || Sites?.Length > 0 || Buildings?.Length > 0 || Employees?.Length > 0;
        }
    }

    /// <summary>
    /// A closed incident as sent to the server, with its people and, as base64, its photos and
    /// signatures.
    /// </summary>
    public class UploadIMItem
    {
        public int IncidentID { get; set; }
        public IncidentReporting Incident { get; set; }
        public MappedPerson[] Persons { get; set; }
        public UploadEntityPhoto[] Photos { get; set; }
    }
}
