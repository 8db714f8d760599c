/*
 * Numbers the roles of people in an incident, from Staff 1 to SiteVisitor 6.
 */
namespace IncidentManager.Models
{
    public enum PersonType
    {
        Staff = 1,
        MemberOfPublic = 2,
        Witness = 3,
        Contractor = 4,
        Employee = 5,
        SiteVisitor = 6
    }
}
