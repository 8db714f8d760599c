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
    }

    public class ContactType
    {
    }

    public class Option
    {
    }

    public class Recommendations
    {
    }
}
