/*
 * Posts a new state and description for the employee and company stored in Settings, then attaches
 * a user-facing success or error text to the result.
 */
using WELVANOR.Helpers;
using WELVANOR.Resx;
using WELVANOR.Services;
using System.Threading.Tasks;

namespace WELVANOR.Models
{
    public class EmployeeStateREST : BaseModel
    {
        private EmployeeState StateID;
        private string description;

        public EmployeeStateREST(EmployeeState employeeState, string description)
        {
            StateID = employeeState;
            this.description = description;
        }

        public async Task<DataResponseResult> RequestChange()
        {
            var result = await HttpRequestAsync(RA.Uri.GetUriOfSetEmployeeStateWithDesc(Settings.CompanyID, Settings.EmployeeID, StateID, description), HttpMethodType.Post);

            if (result.IsSuccessDataRetrieved)
            {
                // The ?? keeps the message non-null if the resource lookup returns null.
                result.ExtraMessage = AppResources.EmployeeStateChangedSuccessfully ?? "";
            }
            else
            {
                // The state is printed by its enum name, and the backend's exception message
                // follows on its own line.
                result.ExtraMessage = $"{AppResources.Error}, {AppResources.EmployeeState}: {StateID} {AppResources.CouldNotBeActivated}" +
                    $" \n {result.ExceptionMessage}";
            }

            return result;
        }
    }
}
