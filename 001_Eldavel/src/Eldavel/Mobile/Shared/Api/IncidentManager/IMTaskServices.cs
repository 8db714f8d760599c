/*
 * Wraps the incident-manager task endpoints: a form post of the last sync date for new tasks, a
 * GET for the new-task count and a JSON post for a completed item. Each goes through
 * RESTService.CallAsync. GetReportViewAsync instead posts the report data straight to the file
 * viewer page and returns the raw response text.
 */
namespace Eldavel.Mobile.Shared.Api.IncidentManager
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using Eldavel.Mobile.Shared.Api.Base;
    using Eldavel.Mobile.Shared.Models.IncidentManager.Sync;

    public class IMTaskServices : ISyncService<object, object>
    {
        // Methods
        private const string WEBMETHOD_GETLATEST = "Task/IncidentManager/GetLatest";
        private const string WEBMETHOD_GETNEWTASKCOUNT = "task/NewTaskCount/{0}";
        private const string WEBMETHOD_SENDCOMPLETED = "task/IncidentManager/SendCompleted";

        private const string WEB_REPORTJSONPARAM = "report={0}";
        private const string WEB_REPORTASSETAUDITORURL = "Pages/IncidentReporting/Index.aspx";

        public async Task<ServiceResponse<object>> GetLatestTasksAsync(string lastSyncDate, int[] taskIds)
        {
            // The server reads the date from a form field named LastSyncDate in the request body.
            FormUrlEncodedContent content = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("LastSyncDate", lastSyncDate)

            });

            return await RESTService.CallAsync<IMDownloadData>(RequestType.POST, WEBMETHOD_GETLATEST, content);
        }
        public async Task<ServiceResponse<int>> GetNewTaskCountAsync(string lastSyncDate)
        {
            // The date is placed into the URL path as given.
            return await RESTService.CallAsync<int>(RequestType.GET, string.Format(WEBMETHOD_GETNEWTASKCOUNT, lastSyncDate));
        }

        /// <summary>
        /// Runs synchronously despite its name, blocking on both the request and the response.
        /// </summary>
        public string GetReportViewAsync(string data)
        {
            //Encode the to bytes, the data URL-encoded so any character reaches the form value.
            byte[] jsonData = Encoding.ASCII.GetBytes(string.Format(WEB_REPORTJSONPARAM, WebUtility.UrlEncode(data)));

            //Create the request.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(AppSettings.FileViewerUrl + WEB_REPORTASSETAUDITORURL);

            //Fill the request.
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";

            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(jsonData, 0, jsonData.Length);
            }

            // A non-success status makes GetResponse throw a WebException, which is not caught
            // here.
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                string reportResponse = reader.ReadToEnd();

                return reportResponse;
            }
        }

        public async Task<ServiceResponse<bool>> SendCompletedTaskAsync(object uploadData)
        {
            // The whole item is serialized as a UTF-8 JSON body.
            StringContent content = new StringContent(uploadData.ConvertToJson(),Encoding.UTF8, "application/json");
            return await RESTService.CallAsync<bool>(RequestType.POST, WEBMETHOD_SENDCOMPLETED, content);
        }


    }
}
