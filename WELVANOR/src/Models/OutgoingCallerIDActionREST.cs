/*
 * Reads and changes the outgoing caller ID of the single mobile number given at construction,
 * using requests made through HttpRequestAsync. UpdateCallerID puts a user-facing message on the
 * result for both success and failure, while GetCurrentCallerID returns the current ID as a plain
 * string.
 */
using WELVANOR.Helpers;
using WELVANOR.Resx;
using WELVANOR.Services;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WELVANOR.Models
{
    public class OutgoingCallerIDActionREST
       : BaseModel
    {
        string mobileNumber;

        public OutgoingCallerIDActionREST(string mobileNumber)
        {
            this.mobileNumber = mobileNumber;
        }

        public async Task<DataResponseResult> UpdateCallerID(string outgoingCallerId)
        {
            // The PUT sends no body, because the new ID travels in the URI built for this mobile
            // number.
            var result = await HttpRequestAsync(RA.Uri.GetUriOfSetOutgoingCallerId(mobileNumber, outgoingCallerId), HttpMethodType.Put, null);
            if (result.IsSuccessDataRetrieved)
            {
                result.ExtraMessage =
                    AppResources.OutgoingCallerIDChangedTo + ": " + outgoingCallerId + ".";
            }
            else
            {
                // The failure text adds the result's exception message on a new line after the ID
                // that was attempted.
                result.ExtraMessage =
                   AppResources.OutgoingCallerIDCouldNotChangedTo + ": " + outgoingCallerId + "." + "\n" + result.ExceptionMessage;
            }
            return result;
        }

        public async Task<string> GetCurrentCallerID()
        {
            var backendUri = RA.Uri.GetUriOfGetOutgoingCallerId(mobileNumber);
            var result = await HttpRequestAsync(backendUri, HttpMethodType.Get, null);

            try
            {
                // The body must be a JSON array whose first element is the ID. A body that is not
                // an array, an empty array failing at json[0], or any other parse error lands in
                // the catch.
                var json = JArray.Parse(result.JsonDataString);
                return json[0].Value<string>();
            }
            catch (Exception ex)
            {
                RA.TrackError(ex, new Dictionary<string, string> {
                    { "Issue", "Json of " + backendUri.LogDataType + " could not be interpreted" },
                    { backendUri.LogDataType, result.JsonDataString }
                });

                // The raw response body is logged in full along with the exception.
                LogHelper.I.Fatal(
                    "OutgoingCallerIdAction.GetCurrentCallerID()",
                    $"json of {backendUri.LogDataType} could not be interpreted \n {backendUri.LogDataType} object: {result.JsonDataString} \n" +
                    $" Error Message:{ex.Message} \n Exception Details: {ex.ToString()}"
                );
            }

            return "";
        }

    }
}
