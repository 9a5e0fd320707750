/*
 * Fetches the HLR records for one mobile number: the number is fixed into the GET URI at
 * construction, and RequestData issues that request each time it is called.
 */
using WELVANOR.Services;
using System;
using System.Threading.Tasks;

namespace WELVANOR.Models
{
    public class HLRMobileNumbersREST : ModelCollection<HLRMobileNumber>
    {
        public HLRMobileNumbersREST(string mobileNumber) : base(RA.Uri.GetUriOfGetHLR(mobileNumber))
        {
        }
        public Task<DataResponseResult> RequestData() => RequestAsync(HttpMethodType.Get);
    }
}
