/*
 * Checks two parts of account handling: that Encryptor output under AppSettings.SaltKey hides the
 * plaintext, differs between two encryptions of the same text and opens only with that key; and
 * that a user saved through AccountData is read back with the password decrypted, is cached in
 * AppSettings.LocalUser, and is gone from both places after removal.
 */
using System.Security.Cryptography;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Data;
using Eldavel.Mobile.Shared.Encryption;
using Eldavel.Mobile.Shared.Models;
using Xunit;

namespace Eldavel.Mobile.Tests
{
    public class AccountTests : TestDatabase
    {
        [Fact]
        public void PasswordIsEncryptedWithTheSaltKeyAndOnlyThatKeyOpensIt()
        {
            var encrypted = new Encryptor().Encrypt("s3cret pässword", AppSettings.SaltKey);

            Assert.DoesNotContain("s3cret", encrypted);
            Assert.NotEqual(encrypted, new Encryptor().Encrypt("s3cret pässword", AppSettings.SaltKey));
            Assert.Equal("s3cret pässword", new Encryptor().Decrypt(encrypted, AppSettings.SaltKey));
            Assert.ThrowsAny<CryptographicException>(() => new Encryptor().Decrypt(encrypted, "another key"));
        }

        [Fact]
        public void StoredUserIsReadBackWithItsPasswordAndRemoved()
        {
            AccountData.SetLocalUser(new UserLoginAccount { Email = "a@b.com", FullName = "Ann", PEncrypted = new Encryptor().Encrypt("pw", AppSettings.SaltKey) });
            // Emptying the cache makes GetLocalUser read the stored row, and the Assert.Same below
            // then shows that GetLocalUser fills the cache with the user it returns.
            AppSettings.LocalUser = null;

            Assert.True(AccountData.HasLocalUser());
            var user = AccountData.GetLocalUser();
            Assert.Equal("Ann", user.FullName);
            Assert.Equal("pw", user.Password);
            Assert.Same(user, AppSettings.LocalUser);

            AccountData.RemoveLocalUser();
            Assert.False(AccountData.HasLocalUser());
            Assert.Null(AppSettings.LocalUser);
        }
    }
}
