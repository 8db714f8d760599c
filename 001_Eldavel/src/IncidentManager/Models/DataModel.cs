using System.Collections.ObjectModel;
using Eldavel.Mobile.Shared.Models.IncidentManager;

namespace IncidentManager.Models
{
    /// <summary>
    /// State shared by the sections of the incident being edited.
    /// </summary>
    public static class DataModel
    {
        /// <summary>
        /// The person types of the non-employee section.
        /// </summary>
        public static readonly int[] NonEmployeePersonTypes = { (int)PersonType.MemberOfPublic, (int)PersonType.Contractor, (int)PersonType.SiteVisitor };

        public static ObservableCollection<Person> AddEmployeeList { get; set; }
        public static ObservableCollection<Person> AddNonEmployeeList { get; set; }
        public static ObservableCollection<Person> AddWitnessList { get; set; }

        /// <summary>
        /// The section the next EmployeeClosedView heads.
        /// </summary>
        public static PersonType PersonType { get; set; }
    }
}
