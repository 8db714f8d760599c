/*
 * Asks the server to start a password reset for an email address, which goes into the request path
 * instead of a body.
 */
using System.Threading.Tasks;
using Eldavel.Mobile.Shared.Api.Base;

namespace Eldavel.Mobile.Shared.Api
{
    public static class RegistrationService
    {
        private const string WEBMETHOD_REGISTERPASSWORDRESET = "registration/registerpasswordreset/{0}";

        public static async Task<ServiceResponse<bool>> ForgottenPasswordAsync(string email)
        {
            return await RESTService.CallAsync<bool>(RequestType.POST, string.Format(WEBMETHOD_REGISTERPASSWORDRESET, email), null);
        }
    }
}
