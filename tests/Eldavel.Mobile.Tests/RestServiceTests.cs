/*
 * Runs the account, REST and system services against the shared test API server and checks what
 * each call leaves in AppSettings and the local database. A successful sign-in turns
 * AppSettings.ApiKey into the server key, a colon and the returned token, while a failed one
 * leaves the bare key. Other tests cover sign-off, a stale token replaced during a later call, the
 * error codes for an HTML answer and for an unreachable server, password reminders, and system
 * lists refused under a wrong key. The tests write AppSettings directly, so each one sets up the
 * state it relies on.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Api;
using Eldavel.Mobile.Shared.Api.Base;
using Eldavel.Mobile.Shared.Encryption;
using Eldavel.Mobile.Shared.Environment;
using Eldavel.Mobile.Shared.Models;
using Xunit;

namespace Eldavel.Mobile.Tests
{
    /// <summary>Sign-in, the key and token, error answers, password reminders and system lists.</summary>
    [Collection(ApiCollection.Name)]
    public class RestServiceTests : ApiTestBase
    {
        public RestServiceTests(ApiServerFixture server) : base(server) { }

        [Fact]
        public async Task SignInStoresTheTokenAndTheUserWithTheEncryptedPassword()
        {
            var login = new UserLogin { Email = ApiServerFixture.Email, Password = ApiServerFixture.Password };

            var token = await AccountService.MobileLoginAsync(login);
            Assert.True(token.Success);
            // The key is the server key joined to the token by a colon: key K and token T give
            // K:T. The auth cookie must also have been kept.
            Assert.Equal(ApiServerFixture.Key + ":" + token.Result, AppSettings.ApiKey);
            Assert.NotNull(AppSettings.AuthCookie);

            var user = await AccountService.GetLoggedInUserAsync(login);
            Assert.True(user.Success);
            // Single throws unless exactly one UserAccount row exists.
            var stored = DataService.ExecuteQuery<UserLoginAccount>("SELECT * FROM UserAccount").Single();
            Assert.Equal("Anna Active", stored.FullName);
            Assert.Equal(1001, stored.PersonID);
            // The clear Password column stays null. PEncrypted must not contain the password, yet
            // it must decrypt back to it with AppSettings.SaltKey, so the round trip depends on
            // that salt.
            Assert.Null(stored.Password);
            Assert.DoesNotContain(ApiServerFixture.Password, stored.PEncrypted);
            Assert.Equal(ApiServerFixture.Password, new Encryptor().Decrypt(stored.PEncrypted, AppSettings.SaltKey));
            Assert.Equal(ApiServerFixture.Email, AppSettings.LocalUser.Email);
        }

        [Fact]
        public async Task WrongPasswordOrInactiveAccountDoesNotSignIn()
        {
            var wrong = await AccountService.MobileLoginAsync(new UserLogin { Email = ApiServerFixture.Email, Password = "nope" });
            var locked = await AccountService.MobileLoginAsync(new UserLogin { Email = "lars.locked@example.com", Password = ApiServerFixture.Password });

            Assert.False(wrong.Success);
            // A wrong password gives 801 and the locked account gives 802, so a caller can tell
            // the two apart.
            Assert.Equal(801, wrong.ErrorCode);
            Assert.Equal(802, locked.ErrorCode);
            // Neither failure may leave a token behind: the key stays exactly the server key, with
            // no colon suffix.
            Assert.Equal(ApiServerFixture.Key, AppSettings.ApiKey);
        }

        [Fact]
        public async Task SigningOffEndsTheSession()
        {
            await SignInAsync();

            Assert.True((await AccountService.MobileLogoffAsync()).Result);

            AppSettings.LocalUser = null; // no automatic sign-in again
            // A user fetch carrying only a password must now get 401, which shows that the ended
            // session is no longer accepted.
            var after = await AccountService.GetLoggedInUserAsync(new UserLogin { Password = ApiServerFixture.Password });
            Assert.Equal(HttpStatusCode.Unauthorized, after.HttpStatus);
        }

        [Fact]
        public async Task StaleTokenIsRefusedAndTheCallSignsInAgainOnce()
        {
            await SignInAsync();
            // The next call carries K:stale instead of the token the server issued.
            AppSettings.SetUserToken("stale");

            var latest = await new LvmTaskService().GetLatestTasksAsync(null, new int[0]);

            // The call must still succeed and leave a fresh token after the colon, not the stale
            // one.
            Assert.True(latest.Success);
            Assert.StartsWith(ApiServerFixture.Key + ":", AppSettings.ApiKey);
            Assert.NotEqual(ApiServerFixture.Key + ":stale", AppSettings.ApiKey);
        }

        [Fact]
        public async Task AnHtmlPageGivesMinusTwoAndNoServerGivesMinusOne()
        {
            var page = await RESTService.CallAsync<object>(RequestType.GET, "no/such/route");
            // An unknown route is reported as -2, and the 404 status is still kept on the result.
            Assert.Equal(-2, page.ErrorCode);
            Assert.Equal(404, page.HttpStatusCode);

            // Pointing ApiUrl at a free local port leaves nothing to answer, so the connect check
            // fails with -1.
            AppSettings.AppSpecificConfig = new ApplicationConfig { ApiKey = ApiServerFixture.Key, ApiUrl = $"http://127.0.0.1:{ApiServerFixture.FreePort()}/" };
            var none = await SystemService.GetCanConnectAsync();
            Assert.False(none.Success);
            Assert.Equal(-1, none.ErrorCode);
        }

        [Fact]
        public async Task PasswordReminderIsRecordedForAnActiveAccountOnly()
        {
            var sent = await RegistrationService.ForgottenPasswordAsync(ApiServerFixture.Email);
            Assert.True(sent.Success && sent.Result);
            // Only the active account's address reaches the reset log.
            Assert.Contains(ApiServerFixture.Email, File.ReadAllText(Server.PasswordResetLog));

            // The unknown, locked, retired and new addresses each get their own code, from 854 to
            // 857.
            Assert.Equal(854, (await RegistrationService.ForgottenPasswordAsync("nobody@example.com")).ErrorCode);
            Assert.Equal(855, (await RegistrationService.ForgottenPasswordAsync("lars.locked@example.com")).ErrorCode);
            Assert.Equal(856, (await RegistrationService.ForgottenPasswordAsync("rita.retired@example.com")).ErrorCode);
            Assert.Equal(857, (await RegistrationService.ForgottenPasswordAsync("nina.new@example.com")).ErrorCode);
            // A single line in the log proves that none of the four refused requests was written.
            Assert.Single(File.ReadAllLines(Server.PasswordResetLog));
        }

        [Fact]
        public async Task SystemListsNeedTheKey()
        {
            // The reasons must arrive in exactly this order.
            Assert.Equal(new[] { "Duplicate report", "Not enough detail", "Wrong site" }, (await SystemService.GetRejectReasonsAsync()).Result.Select(r => r.Reason));
            // ElementAt(1) takes the second contact type, which must be id 2 named Email.
            Assert.Equal((2, "Email"), (await SystemService.GetContactTypesAsync()).Result.Select(c => (c.ContactTypeID, c.ContactTypeName)).ElementAt(1));
            Assert.True((await SystemService.GetCanConnectAsync()).Result);

            AppSettings.AppSpecificConfig = new ApplicationConfig { ApiKey = "wrong-key", ApiUrl = Server.Url };
            // With the right URL but a wrong key, the connect check reports 401 both as its error
            // code and as its HTTP status.
            var refused = await SystemService.GetCanConnectAsync();
            Assert.False(refused.Success);
            Assert.Equal(401, refused.ErrorCode);
            Assert.Equal(HttpStatusCode.Unauthorized, refused.HttpStatus);
        }
    }
}
