/*
 * Shared base for the view models: change-notifying properties for busy state, refresh flag, title
 * and time and date formats, plus guarded navigation and alert helpers. Every navigation method
 * follows the same pattern: skip if IsNavigating is set, set it, await the platform call on
 * Navigation, and on an exception show an alert on MainPage, then log and track the error with the
 * caller details the compiler fills in. The pop methods first check the matching stack and, when
 * it is empty, only log and track. Alerts and action sheets are forwarded to MainPage, so they
 * need the application's main page to be an AppMainPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using WELVANOR.Helpers;
using WELVANOR.Main;
using System.Runtime.CompilerServices;

namespace WELVANOR.ViewModels
{
    public class BaseViewModel : Base.BaseNotifier
    {
        /// <summary>
        /// Backing field for Instance; created lazily on the first read and then shared by every
        /// caller, separate from any subclass instance.
        /// </summary>
        private static BaseViewModel instance;

        /// <summary>
        /// Stays null until something assigns Navigation; the getter then falls back to the main
        /// page's navigation.
        /// </summary>
        private INavigation navigation;
        private bool isBusy = false;
        private bool needtorefresh = false;
        private string title = string.Empty;
        private string timeformat;
        private string dateformat;

        public static BaseViewModel Instance
        {
            get 
            {
                if(instance == null)
                {
                    instance = new BaseViewModel();
                }
                return instance; 
            }
        }

        public INavigation Navigation
        {
            get 
            { 
                // Reads Application.Current.MainPage on each access, so after the main page is
                // replaced the fallback follows the new page.
                return navigation ?? Application.Current.MainPage.Navigation; 
            }
            set 
            { 
                SetProperty(ref navigation, value); 
            }
        }

        /// <summary>
        /// Guard shared by the four navigation methods: while one of them awaits, a second call to
        /// any of them returns at once and its request is dropped. It is a plain auto-property, so
        /// setting it raises no change notification.
        /// </summary>
        public bool IsNavigating { get; set; }

        /// <summary>
        /// The three trailing parameters are filled by the compiler with the calling member, its
        /// source file and its line, and are only passed on to the error log and tracker.
        /// </summary>
        public async Task PushModalAsync(Page page, [CallerMemberName] string caller = null, [CallerFilePath] string callerfilepath = null, [CallerLineNumber] int lineNumber = 0)
        {
            if (IsNavigating)
                return;

            IsNavigating = true;
            try
            {
                await Navigation.PushModalAsync(page);
            }
            catch (Exception e)
            {
                var msg = $"Can not navigate to page: {page.GetType()}, it might be unassigned navigation reference.\n\nDetails: {e.Message}";
                var title = "Navigation Failed!";
                // The alert is awaited before logging, so the log entry is written only after the
                // user dismisses it.
                await MainPage.DisplayAlert(title, msg, Resx.AppResources.Ok);

                RA.Log.Error(title, msg+" \n Details: "+e.Message, e, caller, callerfilepath, lineNumber);
                RA.TrackError(e, new Dictionary<string, string> { { title, msg } }, caller, callerfilepath, lineNumber);
            }
            // Cleared after the try/catch, so both the success path and the caught-failure path
            // release the guard for the next navigation.
            IsNavigating = false;
        }

        public async Task PopModalAsync([CallerMemberName] string caller = null, [CallerFilePath] string callerfilepath = null, [CallerLineNumber] int lineNumber = 0)
        {
            if (IsNavigating)
                return;

            // An empty modal stack is logged and tracked without any alert, and IsNavigating is
            // left untouched because no navigation starts.
            if(Navigation.ModalStack.Count == 0)
            {
                var logText = "There is no more pages in ModalStack to pop off.";
                var title = "Pop Model Failed!";
                RA.Log.Error(title, logText, null, caller, callerfilepath, lineNumber);
                // No exception exists here, so null is passed as the error and the text travels
                // only in the property dictionary.
                RA.TrackError(null, new Dictionary<string, string> { { title, logText } }, caller, callerfilepath, lineNumber);
                return;
            }

            IsNavigating = true;
            try
            {
                await Navigation.PopModalAsync();
            }
            catch (Exception e)
            {
                var msg = "Can not pop from ModalStack, it might be unassigned navigation reference.\n\nDetails: "+e.Message;
                var title = "Pop Model Failed!";
                await MainPage.DisplayAlert(title, msg, Resx.AppResources.Ok);

                RA.Log.Error(title, msg+" \n Details: "+e.Message, e, caller, callerfilepath, lineNumber);
                RA.TrackError(e, new Dictionary<string, string> { { title, msg } }, caller, callerfilepath, lineNumber);
            }
            IsNavigating = false;
        }

        public async Task PushAsync(Page page, [CallerMemberName] string caller = null, [CallerFilePath] string callerfilepath = null, [CallerLineNumber] int lineNumber = 0)
        {
            if (IsNavigating)
                return;

            IsNavigating = true;
            try
            {
                await Navigation.PushAsync(page);
            }
            catch (Exception e)
            {
                var msg = $"Can not navigate to page: {page.GetType()}, it might be unassigned navigation reference.\n\nDetails: {e.Message}";
                var title = "Navigation Failed!";
                await MainPage.DisplayAlert(title, msg, Resx.AppResources.Ok);

                RA.Log.Error(title, msg + " \n Details: "+e.Message, e, caller, callerfilepath, lineNumber);
                RA.TrackError(e, new Dictionary<string, string> { { title, msg } }, caller, callerfilepath, lineNumber);
            }
            IsNavigating = false;
        }

        public async Task PopAsync([CallerMemberName] string caller = null, [CallerFilePath] string callerfilepath = null, [CallerLineNumber] int lineNumber = 0)
        {
            if (IsNavigating)
                return;

            // Same empty-stack check as PopModalAsync, applied to the navigation stack.
            if (Navigation.NavigationStack.Count == 0)
            {
                var logText = "There is no more pages in NavigationStack to pop off.";
                var title = "Pop Failed!";
                RA.Log.Error(title, logText, null, caller, callerfilepath, lineNumber);
                RA.TrackError(null, new Dictionary<string, string> { { title, logText } }, caller, callerfilepath, lineNumber);
                return;
            }

            IsNavigating = true;
            try
            {
                await Navigation.PopAsync();
            }
            catch (Exception e)
            {
                var msg = "Can not pop from NavigationStack, it might be unassigned navigation reference.\n\nDetails: "+e.Message;
                var title = "Pop Failed!";
                await MainPage.DisplayAlert(title, msg, Resx.AppResources.Ok);

                RA.Log.Error(title, msg+" \n Details: "+e.Message, e, caller, callerfilepath, lineNumber);
                RA.TrackError(e, new Dictionary<string, string> { { title, msg } }, caller, callerfilepath, lineNumber);
            }
            IsNavigating = false;
        }

        /// <summary>
        /// Formats are copied from Settings once at construction; a later change in Settings
        /// reaches an existing view model only if TimeFormat or DateFormat is set again.
        /// </summary>
        public BaseViewModel()
        {
            timeformat = Settings.TimeFormat;
            dateformat = Settings.DateFormat;
        }

        public bool IsBusy
        {
            get 
            { 
                return isBusy; 
            }
            set 
            { 
                SetProperty<bool>(ref isBusy, value); 
            }
        }
        public bool NeedToRefresh
        {
            get 
            { 
                return needtorefresh; 
            }
            set 
            { 
                SetProperty<bool>(ref needtorefresh, value); 
            }
        }
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                SetProperty(ref title, value);
            }
        }
        public string TimeFormat
        {
            get
            {
                return timeformat;
            }
            set
            {
                SetProperty(ref timeformat, value);
            }
        }
        public string DateFormat
        {
            get
            {
                return dateformat;
            }
            set
            {
                SetProperty(ref dateformat, value);
            }
        }

        /// <summary>
        /// Cast with as, so it evaluates to null when the current main page is some other page
        /// type; it is re-read on every access.
        /// </summary>
        public AppMainPage MainPage => Application.Current.MainPage as AppMainPage;

        public async Task DisplayUnloadedDataAlert()
        {
            // Uses fixed texts rather than the resource strings used by the navigation alerts.
            await MainPage.DisplayAlert("Unloaded Data", "Some data missed out, reload data.", "OK");
        }
        public async Task DisplayAlert(string title, string message, string cancel)
        {
            await MainPage.DisplayAlert(title, message, cancel);
        }
        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            // Completes with true when the user taps accept and false when the user taps cancel.
            return await MainPage.DisplayAlert(title, message, accept, cancel);
        }
        public async Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            // Completes with the text of the button the user tapped.
            return await MainPage.DisplayActionSheet(title, cancel, destruction, buttons);
        }
    }
}
