/*
 * Fetches one employee's picture and turns it into a bindable image. The URI comes from the
 * employee ID given at construction, and only the first element of the returned JSON array is
 * parsed as the model.
 */
using Xamarin.Forms;
using WELVANOR.Services;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Threading.Tasks;

namespace WELVANOR.Models
{
    public class EmployeeImageREST : Model<EmployeeImage>
    {
        private int employeeID;
        public EmployeeImageREST(int employeeID) : base(null)
        {
            this.employeeID = employeeID;
        }
        public override BackendDataUri BackendDataUri => RA.Uri.GetUriOfGetEmployeeImage(employeeID);

        public override JObject OnParsingData(string jsonData)
        {
            return JArray.Parse(jsonData)[0] as JObject;
        }
        public async Task<ImageUri> RequestEmployeeImage()
        {
            await RequestAsync(HttpMethodType.Get);

            if (String.IsNullOrEmpty(DataModel?.EmployeePicture))
            {
                return new ImageUri(true);
            }

            // Decoding is deferred: the base64 text is converted each time the image source
            // invokes this stream factory.
            var imageSource = ImageSource.FromStream(() =>
            {
                byte[] imageAsBytes = Convert.FromBase64String(DataModel.EmployeePicture);
                return new MemoryStream(imageAsBytes);
            });

            return new ImageUri(false) {ImageSource = imageSource};
        }
    }
}
