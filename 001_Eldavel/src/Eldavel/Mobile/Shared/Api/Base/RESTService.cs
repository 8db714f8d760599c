/*
 * Sends JSON API calls and turns every outcome into a ServiceResponse, including failures and
 * non-API pages. CallAsync builds a new HttpClient for each call, carrying the stored auth cookie,
 * the API key, the JSON Accept header and the user agent. It then picks the HTTP verb and hands
 * the reply to BuildContentResponse. A 401 makes it log in again and retry, counted by the static
 * _retryCount that all calls share. BuildContentResponse deserializes the body and, on success,
 * saves the first cookie in the handler's container as AppSettings.AuthCookie for the next call.
 * Exceptions become error responses with ErrorCode -1; HTML replies become responses with
 * ErrorCode -2.
 */
namespace Eldavel.Mobile.Shared.Api.Base
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Collections;
    using System.Collections.Generic;
    using Eldavel.Mobile.Shared.Models;
    using Newtonsoft.Json;
    using System.Net.Http.Headers;
    using System.Reflection;
    using System.Linq;

    /// <summary>
    /// Fields are static, so the retry counter is shared by every concurrent and nested call.
    /// </summary>
    public static class RESTService
    {
        // Static Fields
        private static int _retryCount = 0;

        // Constants
        private const int WEBTIMEOUTSECONDS = 180;
        private const string WEBMETHOD_MOBILELOGIN = "account/mobilelogin";
        
        private const string RESPONSE_TYPE = "application/json";
        private const string HEADER_APIKEY = "X-ACL-Key";
        private const string HEADER_USERAGENT_KEY = "User-Agent";
        private const string HEADER_USERAGENT_VALUE = "Mobile App";
        private const string FORMAT_API = "{0}api/{1}";
        private const string DOCTYPE = "<!DOCTYPE";
        private const string FIELD_MLIST = "m_list";
        private const string FIELD_MDOMAIN = "m_domainTable";
        private const char FORWARDSLASH = '/';

        public static async Task<ServiceResponse<T>> CallAsync<T>(RequestType type, string webMethod,
            HttpContent content = null)
        {
            // Exceptions thrown before any response arrives are reported with this initial Created
            // status.
            HttpStatusCode code = HttpStatusCode.Created;
            // The default token never cancels, so the only cut-off is the client Timeout set
            // below.
            CancellationToken cts = default(CancellationToken);

            try
            {
                // Create a cookies container to capture the cookie
                HttpClientHandler handler = new HttpClientHandler();
                // A fresh container per call captures any cookie the server sets, so
                // BuildContentResponse can read it back from the handler.
                handler.CookieContainer = new CookieContainer();

                // Add existing cookie if it's there
                if (AppSettings.AuthCookie != null)
                {
                    handler.CookieContainer.Add(AppSettings.AuthCookie);
                }
            
                using (HttpClient request = new HttpClient(handler))
                {
                    // Set up the header
                    request.DefaultRequestHeaders.Add(HEADER_APIKEY, AppSettings.ApiKey);
                    request.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(RESPONSE_TYPE));
                    
                    // Ensure the requests gets through security
                    request.DefaultRequestHeaders.Add(HEADER_USERAGENT_KEY, HEADER_USERAGENT_VALUE);

                    // Increase the timeout
                    request.Timeout = TimeSpan.FromSeconds(WEBTIMEOUTSECONDS);

                    // Make the async call
                    HttpResponseMessage response;
                    // Any RequestType other than POST, PUT or DELETE is sent as a GET, and content
                    // is only sent for POST and PUT.
                    switch (type)
                    {
                        case RequestType.POST:
                            response = await request.PostAsync(GetMethodUrl(webMethod), content, cts);
                            break;
                        case RequestType.PUT:
                            response = await request.PutAsync(GetMethodUrl(webMethod), content, cts);
                            break;
                        case RequestType.DELETE:
                            response = await request.DeleteAsync(GetMethodUrl(webMethod), cts);
                            break;
                        default:
                            response = await request.GetAsync(GetMethodUrl(webMethod), cts);
                            break;
                    }

                    // Update the status code
                    code = response.StatusCode;

                    // Check for expired token
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && AppSettings.LocalUser != null && webMethod != WEBMETHOD_MOBILELOGIN && _retryCount < 3)
                    {
                        // Up to three re-logins in a row; the counter goes back to zero on any
                        // response that does not take this branch, so a long run of 401s ends by
                        // returning the 401 result.
                        _retryCount++;
                        // Authenticate the user
                        var loginResult = await AccountService.MobileLoginAsync(new UserLogin() { Email = AppSettings.LocalUser.Email, Password = AppSettings.LocalUser.Password });
                        // If the login fails, control falls through and the original 401 response
                        // is built and returned.
                        if (loginResult.Success)
                        {
                            // Try again
                            return await CallAsync<T>(type, webMethod, content);
                        }
                    }
                    else 
                    { 
                        _retryCount = 0; 
                    }

                    return BuildContentResponse<T>(handler,response);
                }
            }
            catch (WebException ex1)
            {
                return BuildErrorResponse<T>(ex1, code);
            }
            catch (TaskCanceledException ex2)
            {
                // HttpClient reports its Timeout of 180 seconds as a TaskCanceledException.
                return BuildErrorResponse<T>(ex2, code);
            }
            catch (Exception ex3)
            {
                return BuildErrorResponse<T>(ex3, code);
            }
        }

        private static IEnumerable<Cookie> GetAllCookies(this CookieContainer c)
        {
            // Reads the container's non-public domain table by reflection, using the field names
            // in the constants, because CookieContainer has no public way to list cookies across
            // all domains.
            Hashtable k = (Hashtable)c.GetType().GetField(FIELD_MDOMAIN, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c);
            foreach (DictionaryEntry element in k)
            {
                // Each domain entry holds a sorted list whose values are CookieCollections, so
                // each cookie is yielded in domain then path order.
                SortedList l = (SortedList)element.Value.GetType().GetField(FIELD_MLIST, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(element.Value);
                foreach (var e in l)
                {

                    var cl = (CookieCollection)((DictionaryEntry)e).Value;

                    foreach (Cookie fc in cl)
                    {
                        yield return fc;
                    }
                }
            }
        }

        private static string GetMethodUrl(string webMethod)
        {
            // An empty method name yields a null URL rather than a bare API root.
            if (string.IsNullOrEmpty(webMethod)) { return null; }
            // Only one leading slash is dropped, so "/account/x" and "account/x" both become
            // ApiUrl + "api/account/x".
            if (webMethod[0] == FORWARDSLASH) { webMethod = webMethod.Remove(0, 1); }
            return string.Format(FORMAT_API, AppSettings.AppSpecificConfig.ApiUrl, webMethod);
        }
        /// <summary>
        /// ErrorCode -1 marks a transport or client exception, as opposed to -2 for a non-JSON
        /// reply.
        /// </summary>
        private static ServiceResponse<T> BuildErrorResponse<T>(Exception ex, HttpStatusCode code)
        {
            return new ServiceResponse<T>()
            {
                Error = ex,
                Message = ex.Message,
                ErrorCode = -1,
                HttpStatus = code
            };
        }

        private static ServiceResponse<T> BuildContentResponse<T>(HttpClientHandler handler, HttpResponseMessage response)
        {
            // Blocks on the body read; the headers have already arrived at this point.
            string responseContent = response.Content.ReadAsStringAsync().Result;
            // An HTML page (e.g. a 404 page) is treated as a non-API response
            if (responseContent != null && !responseContent.Contains(DOCTYPE))
            {
                // An HTTP error status with a JSON body is still deserialized, so the server's own
                // Success and ErrorCode pass through.
                ServiceResponse<T> fullResponse = JsonConvert.DeserializeObject<ServiceResponse<T>>(responseContent);

                // Retrieve the cookie set in the response IF it was a successful response
                if (fullResponse.Success)
                {
                    List<Cookie> cookies = handler.CookieContainer.GetAllCookies().ToList();
                    // Only the first cookie found is kept, and a successful reply with no cookies
                    // clears the stored one.
                    AppSettings.AuthCookie = cookies != null && cookies.Any() ? handler.CookieContainer.GetAllCookies().ToList()[0] : null;
                }

                // The status is written after deserializing so it overrides any value that came in
                // the body.
                fullResponse.HttpStatusCode = (int)response.StatusCode;
                fullResponse.HttpStatus = response.StatusCode;

                return fullResponse;
            }
            // ErrorCode -2 marks a reply that held "<!DOCTYPE", such as an HTML error page.
            return new ServiceResponse<T>
            {
                ErrorCode = -2,
                HttpStatusCode = (int)response.StatusCode,
                HttpStatus = response.StatusCode
            };
        }
    }

}
