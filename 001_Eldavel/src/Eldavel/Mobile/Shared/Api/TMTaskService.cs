/*
 * Implements the sync service contract for task manager tasks. A download posts the last sync date
 * plus one TaskIDs entry per known id, and the reply is read as DownloadTMItems and returned as
 * ServiceResponse<object> through the implicit conversion. An upload serializes one item to JSON.
 * The new-task count shares its endpoint with the other task services. The report view is a
 * blocking form POST to the file viewer page also used by the asset auditor service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Eldavel.Mobile.Models.Sync;
using Eldavel.Mobile.Shared.Api.Base;
using Eldavel.Mobile.Shared.Models.LMV;
using Xamarin.Forms;

namespace Eldavel.Mobile.Shared.Api
{
    public class TMTaskService : ISyncService<object, object>
    {
        private const string WEBMETHOD_GETLATEST = "task/TaskManager/GetLatest";
        private const string WEBMETHOD_GETNEWTASKCOUNT = "task/NewTaskCount/{0}";
        private const string WEBMETHOD_SENDCOMPLETED = "task/TaskManager/SendCompleted";
        private const string WEB_REPORTJSONPARAM = "report={0}";
        private const string WEB_REPORTASSETAUDITORURL = "Pages/AssetAuditor/Index.aspx";
        public async Task<ServiceResponse<object>> GetLatestTasksAsync(string lastSyncDate, int[] taskIds)
        {
            var nvc = new List<KeyValuePair<string, string>>();
            nvc.Add(new KeyValuePair<string, string>("LastSyncDate", lastSyncDate));
            // The TaskIDs key repeats per id, for example TaskIDs=3&TaskIDs=7 for ids 3 and 7;
            // taskIds must be non-null or the loop throws.
            foreach (int _id in taskIds)
            {
                nvc.Add(new KeyValuePair<string, string>("TaskIDs", _id.ToString()));
            }
            var req = new FormUrlEncodedContent(nvc);

            var task = await RESTService.CallAsync<Shared.Models.TM.DownloadTMItems>(RequestType.POST, WEBMETHOD_GETLATEST, req);

            return task;
        }

        public async Task<ServiceResponse<int>> GetNewTaskCountAsync(string lastSyncDate)
        {
            // lastSyncDate is inserted into the path unencoded.
            var task = await RESTService.CallAsync<int>(RequestType.GET, string.Format(WEBMETHOD_GETNEWTASKCOUNT, lastSyncDate), null);
            return task;
        }

        public async Task<ServiceResponse<bool>> SendCompletedTaskAsync(object uploadData)
        {
            // ConvertToJson produces the body, which is sent as UTF-8 JSON.
            var content = new StringContent(uploadData.ConvertToJson(), Encoding.UTF8, "application/json");
            var task = await RESTService.CallAsync<bool>(RequestType.POST, WEBMETHOD_SENDCOMPLETED, content);
            return task;

        }

        /// <summary>
        /// Blocks while it posts and reads the full reply as text. Any exception yields null,
        /// including HTTP error statuses, which GetResponse raises as exceptions.
        /// </summary>
        public string GetReportViewAsync(string data)
        {
            try
            {

                // The data is URL-encoded, so '&', '=', '+' and non-ASCII characters reach the
                // server's form value as they are.
                var buffer = Encoding.ASCII.GetBytes(string.Format(WEB_REPORTJSONPARAM, WebUtility.UrlEncode(data)));
                var webRequest = (HttpWebRequest)WebRequest.Create(AppSettings.FileViewerUrl + WEB_REPORTASSETAUDITORURL);
                webRequest.Method = "POST";
                webRequest.ContentType = "application/x-www-form-urlencoded";
                using (var postData = webRequest.GetRequestStream())
                {
                    postData.Write(buffer, 0, buffer.Length);
                }
                using (var response = webRequest.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    var result = reader.ReadToEnd();
                    return result;
                }
            }
            catch (Exception)
            {
                return null;
            }

        }


    }
}
