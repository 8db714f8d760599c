/*
 * Names date filter ranges from Today to Other, numbered 0 to 6.
 */
namespace Eldavel.Mobile.Shared.Models
{
    public enum Range
    {
        Today = 0,
        Yesterday = 1,
        Last7 = 2,
        Last30 = 3,
        ThisMonth = 4,
        LastMonth = 5,
        Other = 6,
    }
}
