/*
 * Fetches the configured company's record and stores its phone and name in Settings. The response
 * is an array, and only its first object is interpreted.
 */
using WELVANOR.Resx;
using WELVANOR.Services;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace WELVANOR.Models
{
    public class CompanyREST : Model<Company>
    {
        public CompanyREST() : base(RA.Uri.GetUriOfGetCompany(WELVANOR.Helpers.Settings.CompanyID)) {
        }

        public override JObject OnParsingData(string jsonData) {
            // A non-array response or an empty array throws here.
            return JArray.Parse(jsonData)[0] as JObject;
        }

        public async Task<DataResponseResult> Request() {
            return await base.RequestAsync(HttpMethodType.Get);
        }

        protected override void OnDataModelInterpreted(Company company) {
            if (company == null) {
                RA.Nav.DisplayAlert(AppResources.FatalError, AppResources.ProblemLoadingCompanyDataMessage, AppResources.Ok);
                return;
            }
            // Removes every "+45" occurrence from the number; a null Phone stores null.
            Helpers.Settings.CompanyMainNumber = company.Phone?.Replace("+45", "");
            Helpers.Settings.CompanyName = company.Name;
        }

    }
}
