/*
 * Downloads one voice message's audio with an authenticated HTTP GET, writes the body to the
 * message's local file when the status is successful, and turns the outcome into a
 * DataResponseResult with a caller-labelled message. Request builds its own HttpClient rather than
 * going through the base model's request, then maps any exception and the status code onto the
 * result after the client is disposed.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using WELVANOR.Helpers;
using WELVANOR.Resx;
using WELVANOR.Services;
using Xamarin.Forms;

namespace WELVANOR.Models
{
    public class DownloadVoiceMessage_TEST_REST : Model<Stream>
    {
        public DownloadVoiceMessage_TEST_REST(VoiceMessage message) : base(
            RA.Uri.GetUriOfDownloadVoiceMessage_TEST(message.ID))
        {
            Message = message;
        }

        protected DownloadVoiceMessage_TEST_REST(BackendDataUri uri, VoiceMessage message) : base(uri)
        {
            Message = message;
        }

        public VoiceMessage Message { get; }

        public async Task<DataResponseResult> Request()
        {
            DataResponseResult DataResponseResult = new DataResponseResult();
            // Built before the try block, so an exception from parsing the URI string reaches the
            // caller instead of being tracked and logged below.
            var uri = new Uri(BackendDataUri.Uri);
            HttpResponseMessage response = null;            

            try
            {
                LogHelper.I.Info($" trying Http.Get request of URI: {BackendDataUri.Uri}");

                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Add("Accept", "application/json");
                    // Basic authentication: the UTF-8 bytes of "username:password" from the
                    // default user credentials, Base64-encoded.
                    client.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue(
                            "Basic",
                            Convert.ToBase64String(
                                Encoding.UTF8.GetBytes(UserAuth.Default.Username + ":" + UserAuth.Default.Password)));

                    client.DefaultRequestHeaders.Add("DeviceType", Device.RuntimePlatform);
                    
                    // ResponseHeadersRead returns once headers arrive, so the audio body is
                    // streamed into the file instead of being buffered in memory first.
                    using (var res = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead))
                    using (var streamToReadFrom = await res.Content.ReadAsStreamAsync())
                    {
                        if (res.IsSuccessStatusCode)
                        {
                            // The path comes from the message ID through VoiceMessage.GetFileName,
                            // the same path the delete request removes.
                            using (var streamToWriteTo = File.Open(VoiceMessage.GetFileName(Message.ID), FileMode.OpenOrCreate))
                            {
                                // The body is written only for a success status code.
                                await streamToReadFrom.CopyToAsync(streamToWriteTo);
                            }
                        }

                        // Kept so the status can be read after the using blocks; it stays null if
                        // GetAsync throws or the body cannot be written.
                        response = res;
                    }
                }
            }
            catch (Exception e)
            {
                RA.TrackError(e, new System.Collections.Generic.Dictionary<string, string>() { { "Issue", "Error in Http.Get requst of URI:" + BackendDataUri.Uri } });
                LogHelper.I.Fatal($"Error in Http.Get requst of URI: {BackendDataUri.Uri} \n{e.ToString()}");
                // With response still null, the status checks below are skipped and only this
                // message explains the failure.
                DataResponseResult.ExceptionMessage = e.Message;
            }

            if (response != null)
            {
                // A status such as 404 or 409 makes this false; those two codes also replace
                // ExceptionMessage with a localized text, while other failure codes leave it
                // unchanged.
                DataResponseResult.IsSuccessDataRetrieved = response.IsSuccessStatusCode;
                DataResponseResult.StatusCode = response.StatusCode;

                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    DataResponseResult.ExceptionMessage = AppResources.ProblemConnectingToServer;
                }
                else if (response.StatusCode == HttpStatusCode.Conflict)
                {
                    DataResponseResult.ExceptionMessage = AppResources.RequestCouldNotBeCompletedDoToConflict;
                }
            }

            if (DataResponseResult.IsSuccessDataRetrieved)
            {
                DataResponseResult.ExtraMessage = Message.CallerID_Name + " - " + Message.CallerID_Number + " " + AppResources.HasBeenDownloadedSuccessfully;
            }
            else
            {
                // ExceptionMessage goes on a new line, whether it came from a caught exception or
                // the status mapping.
                DataResponseResult.ExtraMessage = Message.CallerID_Name + " - " + Message.CallerID_Number + " " + AppResources.CouldNotBeDownloaded + " \n" + DataResponseResult.ExceptionMessage;
            }

            return DataResponseResult;
        }
    }
}
