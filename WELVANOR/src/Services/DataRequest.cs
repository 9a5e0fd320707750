/*
 * Sends one JSON HTTP request to a backend URI with Basic authentication and collects the outcome
 * into a result object that the instance keeps and returns. The public verb wrappers all route
 * into RequestDataAsync. It checks connectivity first, then builds a new HttpClient with Accept,
 * Authorization and DeviceType headers, sends the request and copies the body, status and success
 * flag from the response. On failure it sets an error message from the status code or, for other
 * codes, by parsing the body as a backend error object. One DataResponseResult is reused across
 * calls on an instance, so any field a later call does not set keeps the value from an earlier
 * call.
 */
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Resx;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WELVANOR.Services
{
    public class DataRequest
    {
        public UserAuth UserAuth { get; private set; }
        public BackendDataUri BackendDataUri { get; set; }
        public DataResponseResult DataResponseResult { get; private set; }

        private LogHelper log = LogHelper.CreateTagInstance("DataRequest",LogTagType.RESTApi);

        public DataRequest(BackendDataUri backendDatatype, UserAuth userAuth = null)
        {
            BackendDataUri = backendDatatype;
            DataResponseResult = new DataResponseResult();
            // With no credentials passed, the request authenticates as UserAuth.Default.
            UserAuth = userAuth ?? UserAuth.Default;
        }

        /// <summary>
        /// Raised only when a response object came back, whether or not its status was a success.
        /// It is not raised on the no-connection path or when sending throws.
        /// </summary>
        public event EventHandler DataRequestCompleted;


        public async Task<DataResponseResult> RequestDataAsync(HttpMethodType httpMethodType, object contentObject = null)
        {
            if (!await InternetConnection.HasInternetConnection())
            {
                // Without a connection, the result gets a placeholder JSON body and a NoContent
                // status, and the method returns before any client is built or any request is
                // sent.
                DataResponseResult.JsonDataString = "{\"Error\":\"No internet connection\"}";
                DataResponseResult.ExceptionMessage = AppResources.NoInternetConnection + ".";
                DataResponseResult.StatusCode = HttpStatusCode.NoContent;
                DataResponseResult.IsSuccessDataRetrieved = false;
                log.Warn(" URI could not be requested because of no internet connection ");
                return DataResponseResult;
            }

            var jsonSeializerSettings = new JsonSerializerSettings
            {
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
            };

            // A null content object becomes an empty body. Get and Delete build this content but
            // never send it.
            var httpDataContent = contentObject != null ? JsonConvert.SerializeObject(contentObject, jsonSeializerSettings) : "";
            HttpContent content = new StringContent(httpDataContent, Encoding.UTF8, "application/json");
            var uriRequest = new Uri(BackendDataUri.Uri);
            var httpClient = new HttpClient();


            httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
            // The Basic credential is "username:password" in UTF-8, base64-encoded. For example,
            // username "a" and password "b" give "a:b", which encodes to "YTpi".
            var authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(UserAuth.Username + ":" + UserAuth.Password)));
            httpClient.DefaultRequestHeaders.Authorization = authorization;


            httpClient.DefaultRequestHeaders.Add("DeviceType", Device.RuntimePlatform);

            var httpMethod = GetHttpMethod(httpMethodType);
            HttpResponseMessage response = null;

            try
            {
                log.Info($" trying Http.{httpMethod.Method} request of URI: " + BackendDataUri.Uri);

                // Only these four methods are dispatched. Head, Options and Trace map to an
                // HttpMethod but match no branch, so response stays null and nothing is sent.
                if (httpMethod == HttpMethod.Get)
                {
                    response = await httpClient.GetAsync(uriRequest);
                }
                else if (httpMethod == HttpMethod.Post)
                {
                    response = await httpClient.PostAsync(uriRequest, content);
                }
                else if (httpMethod == HttpMethod.Put)
                {
                    response = await httpClient.PutAsync(uriRequest, content);
                }
                else if (httpMethod == HttpMethod.Delete)
                {
                    response = await httpClient.DeleteAsync(uriRequest);
                }
            }
            catch (Exception ex)
            {
                RA.TrackError(ex, new Dictionary<string, string> { { "Issue", $"Error in Http.{httpMethod.Method} requst of URI: " + BackendDataUri.Uri } });

                log.Fatal($"Error in Http.{httpMethod.Method} requst of URI: " + BackendDataUri.Uri + "\n" + ex.ToString());
                // When sending throws, the result is marked failed with the exception text and a
                // null body. StatusCode is not touched, so it keeps any earlier value.
                DataResponseResult.ExceptionMessage = ex.Message;
                DataResponseResult.JsonDataString = null;
                DataResponseResult.IsSuccessDataRetrieved = false;
            }

            if (response != null)
            {
                // The body is read whatever the status, so error bodies are available for the
                // parsing below.
                DataResponseResult.JsonDataString = await response.Content?.ReadAsStringAsync();
                DataResponseResult.IsSuccessDataRetrieved = response.IsSuccessStatusCode;
                DataResponseResult.StatusCode = response.StatusCode;
                DataRequestCompleted?.Invoke(this, new DataTypeEventArgs(BackendDataUri));
            }

            // This also logs after a caught exception, because the body was set to null there.
            if(string.IsNullOrWhiteSpace(DataResponseResult.JsonDataString))
            {
                log.Error("URI: " + BackendDataUri.Uri + " Has an empty json data");
            }

            if (!DataResponseResult.IsSuccessDataRetrieved)
            {
                // 404 and 409 get fixed messages. Any other non-OK status falls through to parsing
                // the body. So does a null response, because response?.StatusCode is then null,
                // which is not equal to OK.
                if (response?.StatusCode == HttpStatusCode.NotFound)
                {
                    DataResponseResult.ExceptionMessage = AppResources.ProblemConnectingToServer + "\n 404 Not found";
                }
                else if (response?.StatusCode == HttpStatusCode.Conflict)
                {
                    DataResponseResult.ExceptionMessage = AppResources.RequestCouldNotBeCompletedDoToConflict ?? "";
                }
                else if (response?.StatusCode != HttpStatusCode.OK)
                {
                    // An empty, null or non-JSON body makes the parse throw. The catch only logs
                    // it, so ExceptionMessage keeps whatever it held before, such as the exception
                    // text from the send.
                    try
                    {
                        DataResponseResult.BackendException = JObject.Parse(DataResponseResult.JsonDataString).ToObject<CommunicatorMobileException>();
                        DataResponseResult.ExceptionMessage = DataResponseResult.BackendException?.Error;
                    }
                    catch (Exception ex)
                    {
                        log.Error("*** Erorr while reading the message error *** \n  " +
                                  "could not parse the error message from backend when requesting URI: " + BackendDataUri.Uri +
                                  " \n Exception: " + ex.ToString() +
                                  " \n *** Erorr while reading the message error ***");
                    }
                }

                // Failure logs include both the serialized request body and the response body,
                // which helps when matching a backend error to the payload that caused it.
                log.Error($"Error found {httpMethod.Method} requst of URI: {BackendDataUri.Uri} \n HttpContent body: {httpDataContent}");
                log.Error($"DataResponseResult.StatusCode: {DataResponseResult.StatusCode} \n Message: {DataResponseResult.JsonDataString}");
            }
            else
            {
                log.Info($"URI: {BackendDataUri.Uri} has been requested successfully. \n HttpContent body: {httpDataContent}");
            }

            return DataResponseResult;
        }
        #region Public Methods

        /// <summary>
        /// These wrappers fix the HTTP method. Post and Put also forward an optional object, which
        /// is serialized as the JSON body.
        /// </summary>
        public async Task<DataResponseResult> RequestDataGetAsync()
        {
            return await RequestDataAsync(HttpMethodType.Get);
        }

        public async Task<DataResponseResult> RequestDataPostAsync(object dataContent = null)
        {
            return await RequestDataAsync(HttpMethodType.Post, dataContent);
        }

        public async Task<DataResponseResult> RequestDataPutAsync(object dataContent = null)
        {
            return await RequestDataAsync(HttpMethodType.Put, dataContent);
        }

        public async Task<DataResponseResult> RequestDataDeleteAsync()
        {
            return await RequestDataAsync(HttpMethodType.Delete);
        }
        #endregion

        /// <summary>
        /// Any enum value not listed falls back to Get.
        /// </summary>
        private HttpMethod GetHttpMethod(HttpMethodType httpMethod)
        {
            switch (httpMethod)
            {
                case HttpMethodType.Get:
                    return HttpMethod.Get;
                case HttpMethodType.Post:
                    return HttpMethod.Post;
                case HttpMethodType.Put:
                    return HttpMethod.Put;
                case HttpMethodType.Delete:
                    return HttpMethod.Delete;
                case HttpMethodType.Head:
                    return HttpMethod.Head;
                case HttpMethodType.Options:
                    return HttpMethod.Options;
                case HttpMethodType.Trace:
                    return HttpMethod.Trace;
                default:
                    return HttpMethod.Get;
            }
        }
    }
}
