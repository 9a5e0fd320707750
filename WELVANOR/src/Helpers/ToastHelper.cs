/*
 * Routes toast messages to the platform's IToastMessage implementation, which it fetches from
 * DependencyService on each call. Show picks a short or long toast from
 * Settings.ToastMessageAppearPeriod. Both alert methods also check Settings.ShowToastMessage.
 */
using WELVANOR.Interfaces;
using Xamarin.Forms;

namespace WELVANOR.Helpers
{
    public class ToastHelper
    {
        private static ToastHelper instance;
        public static ToastHelper Instance {
            get
            {
                // Creates the shared instance on first access and returns that same object on
                // later calls.
                if (instance == null)
                {
                    instance = new ToastHelper();
                }

                return instance;
            }
        }
        public void Show(string message)
        {
            // If the stored period matches neither ToastPeriod value, no toast is shown.
            if(Settings.ToastMessageAppearPeriod == (int)ToastPeriod.ShortPeriod)
            {
                ShortAlert(message);
            }else if (Settings.ToastMessageAppearPeriod == (int)ToastPeriod.LongPeriod)
            {
                LongAlert(message);
            }

        }

        public void ShortAlert(string message)
        {
            // Each alert method checks this flag itself, so calling it directly still honours the
            // setting.
            if (Settings.ShowToastMessage)
            {

                DependencyService.Get<IToastMessage>().ShortAlert(message);
            }
        }

        public void LongAlert(string message)
        {
            if (Settings.ShowToastMessage)
            {
                DependencyService.Get<IToastMessage>().LongAlert(message);
            }
        }
    }
}
