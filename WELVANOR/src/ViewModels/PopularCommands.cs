/*
 * Builds a set of shared commands for common app actions: opening settings, language, about,
 * favourites and transfer-call pages as modals, toggling the side drawer, logging out after
 * confirmation, resetting the socket connections, opening a page by type name and dialling a
 * number. Each command is created once in the constructor and exposed through a settable ICommand
 * property. Most of them act on shared state reached through RA, RA.L and the Settings helper
 * rather than on fields of this class.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    public class PopularCommands : BaseViewModel
    {
        public PopularCommands() : base()
        {
            // Runs an empty action, so executing it has no effect.
            DoNothingCommand = new Command(() =>
            {

            });

            EndpointPreferencesPageCommand = new Command(() =>
            {
                PushModalAsync(new Views.EndpointPage());
            });

            LogPreferencesPageCommand = new Command(() =>
            {
                PushModalAsync(new Views.LogPreferencesPage());
            });

            ForgotPasswordPageCommand = new Command(() =>
            {
                PushModalAsync(new Views.ForgotPasswordPage());
            });

            LanguagePageCommand = new Command(() =>
            {
                RA.Nav.PushModalAsync(new Views.LanguagePage());
            });

            AboutPageCommand = new Command(() =>
            {
                RA.Nav.PushModalAsync(new Views.AboutPage());
            });

            AutoHideSideDrawerCommand = new Command(() =>
            {
                // The drawer's state is the inverse of the auto-hide setting: with
                // AutoHideSideDrawer true the drawer is closed, and with it false the drawer is
                // shown.
                RA.Nav.MainPage.IsPresented = !Helpers.Settings.AutoHideSideDrawer;
            });

            FavoritePageCommand = new Command(() =>
            {
                // A tap is ignored until the contacts data load completes, and the page is pushed
                // through ContactsViewModel rather than through this instance.
                if (RA.L.ContactsViewModel.IsDataLoadCompleted == true)
                    RA.L.ContactsViewModel.PushModalAsync(new Views.FavoriteContactsPage());
            });

            ShowTransfercallPageCommand = new Command(() =>
            {
                // Runs only while a transfer call is flagged as running. The push is moved onto
                // the main thread and is dropped if the handler has no Navigation.
                if (RA.L.TransfercallHandler.TransfercallRunningFlag == true)
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        var navigation = RA.L.TransfercallHandler.Navigation;
                        if (navigation != null)
                            await navigation.PushModal(new Views.TransfercallPage());
                    });
            });

            LogoutCommand = new Command(async () =>
            {
                if(await DisplayAlert(Resx.AppResources.Logout, Resx.AppResources.LogoutAlertMessage, Resx.AppResources.Yes, Resx.AppResources.No))
                    WELVANOR.Models.UserAuth.LogOut();
            });

            ResetWebSocketConnectionCommand = new Command<BaseViewModel>(async (viewmodel) =>
            {
                // The passed view model is marked busy for the prompt and the reset, then cleared
                // at the end of the command whether or not the user confirmed.
                viewmodel.IsBusy = true;

                if(await DisplayAlert("Reset confirmation!", "Do you want to reset asterisks socket connection?", Resx.AppResources.Yes, Resx.AppResources.No))
                {
                    RA.L.AsteriskConnectionManager?.Dispose();
                    RA.L.AsteriskConnectionManager = null;
                    await RA.L.AsteriskConnectionManager.TryKeepConnectionAsync();

                    RA.L.CommunicatorConnectionManager?.Dispose();
                    RA.L.CommunicatorConnectionManager = null;
                    await RA.L.CommunicatorConnectionManager.TryKeepConnectionAsync();
                }

                viewmodel.IsBusy = false;
            });

            PushModalAsyncCommand = new Command(async (obj) =>
            {
                try
                {
                    // The parameter's string form must name a Page type with a parameterless
                    // constructor, resolved by Type.GetType (namespace-qualified for types in this
                    // assembly, otherwise assembly-qualified). An unknown name, a null parameter
                    // or a non-Page type throws, and the catch below only logs it.
                    Page page = (Page)System.Activator.CreateInstance(System.Type.GetType(obj.ToString()));
                    await PushModalAsync(page);
                }
                catch(System.Exception e)
                {
                    Helpers.LogHelper.I.Error("There should be parameter passed from type Page.", e.Message);
                }
            });

            PlaceDirectPhoneCallCommand = new Command<string>(async (number) =>
            {
                if(!await Helpers.PermissionHelper.IsPhonePermissionGranted())
                    return;

                // Only spaces are stripped, so "0 12 345" becomes "012345" while other separators
                // are kept.
                string dialNumber = number.Replace(" ", "");

                // On Android the call is placed directly through the registered
                // IAndroidPhoneDialer service. Other platforms open a tel: URI for the system to
                // handle.
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                {
                    try
                    {
                        Interfaces.IAndroidPhoneDialer phoneDialer = Xamarin.Forms.DependencyService.Get<Interfaces.IAndroidPhoneDialer>();
                        // If no Android implementation is registered, the command returns without
                        // logging anything.
                        if (phoneDialer == null)
                            return;

                        phoneDialer.PlaceDirectPhoneCall(dialNumber);
                    }
                    catch (System.Exception ex)
                    {
                        // Dialer exceptions are logged and sent to error tracking instead of
                        // propagating out of the command.
                        RA.Log.Error("Could not place a direct phone call: " + ex.Message, ex);
                        RA.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> {
                            { "Issue", "Could not place a direct phone call DialerViewModel.PlacePhoneCall()" },
                        });
                    }
                }
                else
                {
                    Device.OpenUri(new System.Uri("tel:" + dialNumber));
                }
            });
        }

        public ICommand PushModalAsyncCommand { get; set; }

        public ICommand DoNothingCommand { get; set; }
        public ICommand EndpointPreferencesPageCommand { get; set; }
        public ICommand LogPreferencesPageCommand { get; set; }
        public ICommand ForgotPasswordPageCommand { get; set; }
        public ICommand LanguagePageCommand { get; set; }
        public ICommand AboutPageCommand { get; set; }
        public ICommand AutoHideSideDrawerCommand { get; set; }
        public ICommand FavoritePageCommand { get; set; }
        public ICommand LogoutCommand { get; set; }
        public ICommand ShowTransfercallPageCommand { get; set; }
        public ICommand ResetWebSocketConnectionCommand { get; set; }

        public ICommand PlaceDirectPhoneCallCommand { get; set; }
    }
}
