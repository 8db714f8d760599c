/*
 * Wraps the account endpoints of the REST service: login, logoff and fetching the signed-in user.
 * A successful login stores the returned token in AppSettings. A successful user fetch saves the
 * account locally with an encrypted copy of the login password, so the stored token and the
 * offline copy only ever come from successful responses.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Eldavel.Mobile.Shared.Api.Base;
using Eldavel.Mobile.Shared.Data;
using Eldavel.Mobile.Shared.Encryption;
using Eldavel.Mobile.Shared.Models;

namespace Eldavel.Mobile.Shared.Api
{
    public static class AccountService
    {
        private const string WEBMETHOD_MOBILELOGIN = "account/mobilelogin";
        private const string WEBMETHOD_MOBILELOGOFF = "account/mobilelogoff";
        private const string WEBMETHOD_GETLOGGEDINUSER = "account/getloggedinusermobile/{0}";

        public static async Task<ServiceResponse<string>> MobileLoginAsync(UserLogin userLogin)
        {
            var content = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("Email", userLogin.Email),
                new KeyValuePair<string, string>("Password", userLogin.Password)
            });

            ServiceResponse<string> response = await RESTService.CallAsync<string>(RequestType.POST, WEBMETHOD_MOBILELOGIN, content);

            // The token is saved only on success, so a failed login leaves any earlier token in
            // place.
            if (response.Success)
            {
                AppSettings.SetUserToken(response.Result.ToString());
            }

            return response;
        }

        public static async Task<ServiceResponse<bool>> MobileLogoffAsync()
        {
            return await RESTService.CallAsync<bool>(RequestType.GET, WEBMETHOD_MOBILELOGOFF, null);
        }

        public static async Task<ServiceResponse<UserLoginAccount>> GetLoggedInUserAsync(UserLogin userLogin)
        {
            // The current time's ticks go into the path, so no two calls use the same URL.
            var response = await RESTService.CallAsync<UserLoginAccount>(RequestType.GET, string.Format(WEBMETHOD_GETLOGGEDINUSER, DateTime.Now.Ticks), null);

            if (response.Success)
            {
                // The password comes from the passed UserLogin, not from the response, so callers
                // pass the same credentials they logged in with.
                var userAccount = response.Result;

                //User password for offline validation
                userAccount.PEncrypted = new Encryptor().Encrypt(userLogin.Password, AppSettings.SaltKey);

                //Save the user locally for offline access
                AccountData.SetLocalUser(userAccount);
            }

            return response;
        }
    }
}
