/*
 * Row shapes for the incident lookups that IMDownloadData carries, one class for each of its
 * arrays. Person also arrives there, as the Employees array. The classes hold only ids, names and
 * text, with no behaviour.
 */
namespace Eldavel.Mobile.Shared.Models.IncidentManager
{
    /// <summary>
    /// A person as the screens show it; employees are stored in the Person table.
    /// </summary>
    public class Person
    {
        public int PersonID { get; set; }
        public int PersonTypeID { get; set; }
        public int MapID { get; set; }
        public string FullName { get; set; }
        public string Phone { get; set; }
        public string PersonTypeName { get; set; }
        public string SignName { get; set; }
    }

    public class SysPersonType
    {
        public int PersonTypeID { get; set; }
        public string PersonTypeName { get; set; }
    }

    public class SysIncidentType
    {
        public int IncidentTypeID { get; set; }
        public string IncidentTypeName { get; set; }
    }

    public class SysSeverityType
    {
        public int SeverityTypeID { get; set; }
        public string SeverityTypeName { get; set; }
    }

    public class SysCountryCode
    {
        /// <summary>
        /// Keyed by a string code, the same kind of value that IncidentReporting.CountryCode and
        /// Site.CountryCode hold.
        /// </summary>
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
    }

    public class Site
    {
        public int SiteID { get; set; }
        /// <summary>
        /// Ties the site to a region; IncidentReporting keeps a nullable RegionID.
        /// </summary>
        public int RegionID { get; set; }
        public string SiteName { get; set; }
        public string CountryCode { get; set; }
    }

    public class Building
    {
        public int BuildingID { get; set; }
        /// <summary>
        /// Refers to a Site by its SiteID.
        /// </summary>
        public int SiteID { get; set; }
        public string BuildingName { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string Postcode { get; set; }
    }
}
