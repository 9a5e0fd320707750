/*
 * Deletes one voice message on the backend through the inherited DELETE request and, after a
 * successful response, removes its locally stored audio file; the result carries a caller-labelled
 * status message for display.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using WELVANOR.Helpers;
using WELVANOR.Resx;
using WELVANOR.Services;
using Xamarin.Forms;

namespace WELVANOR.Models
{
    public class DeleteVoiceMessage_TEST_REST : Model<string>
    {
        public DeleteVoiceMessage_TEST_REST(VoiceMessage message) : base(RA.Uri.GetUriOfDeleteVoiceMessage_TEST(message.ID))
        {
            Message = message;
        }

        protected DeleteVoiceMessage_TEST_REST(BackendDataUri uri, VoiceMessage message) : base(uri)
        {
            Message = message;
        }

        public VoiceMessage Message { get; }
        
        public async Task<DataResponseResult> Request()
        {
            var result = await RequestAsync(HttpMethodType.Delete);

            if (result.IsSuccessDataRetrieved)
            {
                // For caller name A and number 100 this gives "A - 100 " followed by the localized
                // success text.
                result.ExtraMessage = Message.CallerID_Name + " - " + Message.CallerID_Number + " " + AppResources.HasBeenRemovedSuccessfully;

                try
                {
                    // A failure here is only logged; the result still reports the server-side
                    // deletion as successful.
                    File.Delete(VoiceMessage.GetFileName(Message.ID));
                }
                catch (Exception ex)
                {                    
                    LogHelper.I.Fatal($"Could not delete the voice file from local storage.\n {VoiceMessage.GetFileName(Message.ID)} \n{ex}");
                }
            }
            else
            {
                // The failure text puts the request's exception message on a new line after the
                // localized text.
                result.ExtraMessage = Message.CallerID_Name + " - " + Message.CallerID_Number + " " + AppResources.CouldNotBeRemoved + " \n" + result.ExceptionMessage;
            }

            return result;
        }
    }
}
