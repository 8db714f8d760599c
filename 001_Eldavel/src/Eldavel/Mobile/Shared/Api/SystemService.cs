/*
 * Fetches the reject reason and contact type lists and a connectivity check from the system
 * endpoints; each call is a GET with no body, and its ServiceResponse is returned unchanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Eldavel.Mobile.Shared.Api.Base;
using Eldavel.Mobile.Shared.Models;

namespace Eldavel.Mobile.Shared.Api
{
    public static class SystemService
    {
        private const string WEBMETHOD_REJECTREASONS = "system/rejectreasons";
        private const string WEBMETHOD_CONTACTTYPES = "system/contacttypes";
        private const string WEBMETHOD_CANCONNECT = "system/canconnect";

        public static async Task<ServiceResponse<IEnumerable<RejectReason>>> GetRejectReasonsAsync()
        {
            return await RESTService.CallAsync<IEnumerable<RejectReason>>(RequestType.GET, WEBMETHOD_REJECTREASONS, null);
        }

        public static async Task<ServiceResponse<IEnumerable<ContactType>>> GetContactTypesAsync()
        {
            return await RESTService.CallAsync<IEnumerable<ContactType>>(RequestType.GET, WEBMETHOD_CONTACTTYPES, null);
        }

        /// <summary>
        /// Failures are reported through Success and the error fields, so callers should check them
        /// before reading Result.
        /// </summary>
        public static async Task<ServiceResponse<bool>> GetCanConnectAsync()
        {
            return await RESTService.CallAsync<bool>(RequestType.GET, WEBMETHOD_CANCONNECT, null);
        }
    }
}
