/*
 * Sends one HLRMobileNumber to the update URI as a PUT body and turns the outcome into a
 * user-facing message in ExtraMessage. The record is held from construction, so each Update call
 * resends its current state, and success is judged by IsSuccessDataRetrieved on the result of the
 * base RequestAsync.
 */
using WELVANOR.Resx;
using WELVANOR.Services;
using System;
using System.Threading.Tasks;

namespace WELVANOR.Models
{
    public class HLRMobileNumberREST : Model<HLRMobileNumber>
    {
        private HLRMobileNumber hlrMobile;

        public HLRMobileNumberREST(HLRMobileNumber hLRMobileNumber) : base(RA.Uri.GetUriOfUpdateHLR())
        {
            hlrMobile = hLRMobileNumber;
        }

        public async Task<DataResponseResult> Update()
        {
            var r =  await RequestAsync(HttpMethodType.Put, dataContent: hlrMobile);

            if (r.IsSuccessDataRetrieved)
            {
                // The null fallback keeps ExtraMessage a string even when the resource lookup
                // yields nothing.
                r.ExtraMessage = AppResources.SettingsSavedSuccessfully ?? "";
            } else
            {
                r.ExtraMessage = AppResources.Error + ", " + AppResources.SettingsCouldNotBeSaved + ".";
            }

            return r;
        }
    }
}
