/*
 * Uploads a profile picture. The constructor encodes the bytes as Base64 into an EmployeeImage
 * carrying the contact's employee ID and name. SaveToServer posts it and records in Settings
 * whether the upload succeeded.
 */
using System;
using System.Threading.Tasks;

namespace WELVANOR.Models {
    /// <summary>
    /// communicates with web api to upload profile image
    /// </summary>
    public class EmployeeImageSaver : BaseModel {
        public EmployeeImageSaver(byte[] arr, Contact contact) {
            this.arr = arr;
            this.contact = contact;
            // contact.Employee must not be null here, or reading ID throws NullReferenceException.
            // A null arr makes Convert.ToBase64String throw ArgumentNullException.
            this.dataContent = new EmployeeImage {
                EmployeePicture = Convert.ToBase64String(this.arr),
                ID = contact.Employee.ID,
                Name = contact.Name,
            };
        }

        byte[] arr;
        Contact contact;
        EmployeeImage dataContent;
        public async Task<Services.DataResponseResult> SaveToServer() {
            var result = await HttpRequestAsync(RA.Uri.GetUriOfSaveEmployeeImage(), Services.HttpMethodType.Post, dataContent);

            // The flag is overwritten on every call, so it reflects only the latest upload
            // attempt.
            if(result.IsSuccessDataRetrieved) {
                Helpers.Settings.IsEmployeeImageSavedToBackend = true;
            } else {
                Helpers.Settings.IsEmployeeImageSavedToBackend = false;
            }

            return result;
        }
    }
}
