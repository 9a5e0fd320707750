/*
 * Checks and requests the phone permission through Plugin.Permissions and treats iOS as always
 * granted.
 */
using System;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace WELVANOR.Helpers
{
    class PermissionHelper
    {
        public static async Task<bool> IsPhonePermissionGranted()
        {
            if (Device.RuntimePlatform == Device.iOS)
                return true;

            if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Phone) == PermissionStatus.Granted)
                return true;

            // The request is started but not awaited, so this call returns false before the user
            // answers; only a later call sees a grant.
            RequestPhonePermission();
            return false;
        }

        public static async Task<bool> RequestPhonePermission()
        {
            if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Phone) != PermissionStatus.Granted)
            {
                // When the plugin reports that a rationale should be shown, awaits an alert
                // through RA.Nav before the permission request.
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Phone))
                {
                    await RA.Nav.DisplayAlert("Need phone, ", "Request phone access permission", "OK");
                }

                var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Phone });

                //Best practice to always check that the key exists
                if (results.ContainsKey(Permission.Phone))
                {
                    var status = results[Permission.Phone];
                    return status == PermissionStatus.Granted;
                }
                // A result map without the Phone key counts as refused.
                return false;
            }
            return true;
        }

    }
}
