using SQLite;

namespace Eldavel.Mobile.Shared.Models.IncidentManager
{
    /// <summary>
    /// Numbers as stored in Incident.IncidentStatusID: a closed incident is read-only and waits
    /// for upload.
    /// </summary>
    public enum IncidentStatus
    {
        InProgress = 1,
        Closed = 2
    }

    /// <summary>
    /// One incident report, a row of the Incident table.
    /// </summary>
    [Table("Incident")]
    public class IncidentReporting
    {
        [PrimaryKey, AutoIncrement, Column("IncidentID")]
        public int IncidentId { get; set; }
        public int IncidentTypeID { get; set; }
        public int SeverityTypeID { get; set; }
        public string IncidentDate { get; set; }
        public string IncidentTime { get; set; }
        public int IncidentStatusID { get; set; }
        public int? BuildingID { get; set; }
        public int? RegionID { get; set; }
        public string CountryCode { get; set; }
        public string IncidentDesc { get; set; }
        public string IncidentLocation { get; set; }
        public string PostCode { get; set; }
        public string Street { get; set; }
        public string Town { get; set; }
        public string InjuriesSustained { get; set; }
        public string FirstAidTreatment { get; set; }
        public string ReportedByName { get; set; }
        public string ReportedByPhone { get; set; }
    }

    /// <summary>
    /// A person linked to an incident (Map_Incident_Person): an employee by PersonID, anyone
    /// else by name and phone. Signature is the file name of the signature picture.
    /// </summary>
    [Table("Map_Incident_Person")]
    public class MappedPerson
    {
        [PrimaryKey, AutoIncrement]
        public int MappingID { get; set; }
        public int IncidentID { get; set; }
        public int? PersonID { get; set; }
        public int PersonTypeID { get; set; }
        public string NonEmployeeName { get; set; }
        public string NonEmployeePhone { get; set; }
        public string Signature { get; set; }
    }
}
