using SQLite;

namespace Eldavel.Mobile.Shared.Models
{
    public class UserLogin
    {
        public string Email { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// The signed-in user as the API returns it; stored in the UserAccount table.
    /// </summary>
    [Table("UserAccount")]
    public class UserLoginAccount : UserAccount
    {
    }

    public class RejectReason
    {
        public int ReasonID { get; set; }
        public string Reason { get; set; }
    }

    public class ContactType
    {
        public int ContactTypeID { get; set; }
        public string ContactTypeName { get; set; }
    }

    public class Option
    {
    }

    public class Recommendations
    {
    }
}
