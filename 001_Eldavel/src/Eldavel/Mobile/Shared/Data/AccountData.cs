/*
 * Keeps a single user on the device. Writing clears the UserAccount table before inserting, and
 * reading takes the first row. Both paths refresh AppSettings.LocalUser, with the password
 * decrypted from PEncrypted.
 */
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Shared.Encryption;
using Eldavel.Mobile.Shared.Models;

namespace Eldavel.Mobile.Shared.Data
{
    /// <summary>
    /// The one signed-in user kept on the device (UserAccount table), also held in
    /// AppSettings.LocalUser with the password decrypted for signing in again.
    /// </summary>
    public static class AccountData
    {
        public static void SetLocalUser(UserLoginAccount user)
        {
            // Clearing the table first keeps at most one row, so the first row read by
            // GetLocalUser is this user.
            DataService.ExecuteNonQuery("DELETE FROM UserAccount");
            DataService.ExecuteInsert(user);
            AppSettings.LocalUser = WithPassword(user);
        }

        public static bool HasLocalUser()
        {
            return DataService.ExecuteScalar<int>("SELECT COUNT(*) FROM UserAccount") > 0;
        }

        public static UserAccount GetLocalUser()
        {
            var users = DataService.ExecuteQuery<UserLoginAccount>("SELECT * FROM UserAccount");
            // When no user is stored, AppSettings.LocalUser is set to null as well.
            AppSettings.LocalUser = users == null ? null : WithPassword(users[0]);
            return AppSettings.LocalUser;
        }

        public static void RemoveLocalUser()
        {
            DataService.ExecuteNonQuery("DELETE FROM UserAccount");
            AppSettings.LocalUser = null;
        }

        private static UserAccount WithPassword(UserAccount user)
        {
            // Changes the given object and returns it; when PEncrypted is null, Password stays as
            // it was. If SaltKey no longer matches, Decrypt throws and the exception reaches the
            // caller.
            if (user.PEncrypted != null)
            {
                user.Password = new Encryptor().Decrypt(user.PEncrypted, AppSettings.SaltKey);
            }
            return user;
        }
    }
}
