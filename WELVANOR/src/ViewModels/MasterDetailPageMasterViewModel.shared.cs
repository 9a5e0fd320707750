/*
 * Backs the side-drawer menu of the master-detail page. Refresh rebuilds the entry list from the
 * user's allowed operations and settings, and the commands react to taps. ItemSelectedCommand
 * opens an entry's page by creating its TargetType through reflection. On iOS and Android that
 * page is pushed modally over the current content; elsewhere it replaces the detail pane and goes
 * back to the home page on back. The other commands toggle the drawer, confirm and perform logout,
 * and reopen a running transfer call page.
 */
using WELVANOR.ExtendedControls;
using WELVANOR.Helpers;
using WELVANOR.Resx;
using WELVANOR.Views;
using RA;
using RA.L;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    public class MasterDetailPageMasterViewModel : BaseViewModel
    {
        public MasterDetailPageMasterViewModel()
        {
            Collection = new ObservableCollection<MasterDetailPageMenuItem>();

            AutoHideSideDrawerCommand = new Command(() =>
            {
                // With auto-hide enabled the drawer is closed; otherwise it is kept open.
                MasterDetailPage.IsPresented = !WELVANOR.Helpers.Settings.AutoHideSideDrawer;
            });

            LogoutCommand = new Command(async () =>
            {
                if (await DisplayAlert(AppResources.Logout, AppResources.LogoutAlertMessage, AppResources.Yes, AppResources.No))
                {
                    // Runs only when the confirmation alert returns true.
                    Models.UserAuth.LogOut();
                }
            });

            ShowTransfercallPageCommand = new Command(() =>
            {
                if (TransfercallHandler.IsTransfercallRunningFlag)
                {
                    // The push is done on the main thread. Nothing happens when no transfer call
                    // is running or its handler has no navigation.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (TransfercallHandler.Navigation != null)
                            await TransfercallHandler.Navigation.PushModal(new Views.TransfercallPage());
                    });
                }
            });

            ItemSelectedCommand = new Command<MasterDetailPageMenuItem>((pageMenuItem) =>
            {
                if (pageMenuItem == null)
                    return;

                var mainPage = MasterDetailPage;

                if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
                {
                    // Index 0 is the home entry, which opens no page of its own on mobile, so only
                    // the drawer is closed.
                    if (pageMenuItem.Index != 0)
                    {
                        // The created type must derive from Page, or the cast throws.
                        var page = (Page)System.Activator.CreateInstance(pageMenuItem.TargetType);
                        page.Title = pageMenuItem.Title;
                        PushModalAsync(page);
                    }
                    mainPage.IsPresented = false;
                    return;
                }

                if (pageMenuItem.Index == 0)
                {
                    // Home puts the master page's stored home page back into the detail pane
                    // instead of creating a new one.
                    mainPage.Detail = (Page)mainPage.HomePage;
                }
                else
                {
                    // Here the type must derive from BasePage. Entries without their own
                    // TargetType get the BasePage default from the menu item constructor.
                    var basePage = (BasePage)System.Activator.CreateInstance(pageMenuItem.TargetType);
                    // When the page raises BackButtonPressed, the detail pane goes back to the
                    // home page.
                    basePage.BackButtonPressed += (sen, ev) => mainPage.Detail = (Page)mainPage.HomePage;
                    ((Page)basePage).Title = pageMenuItem.Title;
                    mainPage.Detail = new NavigationPage((Page)basePage);
                }

                mainPage.IsPresented = false;
            });
        }

        public ObservableCollection<MasterDetailPageMenuItem> Collection { get; set; }

        public ICommand AutoHideSideDrawerCommand { get; set; }

        public ICommand LogoutCommand { get; set; }

        public ICommand ItemSelectedCommand { get; set; }

        public ICommand ShowTransfercallPageCommand { get; set; }

        public void Refresh()
        {
            // Each entry's Index is the collection count just before it is added, so indexes stay
            // consecutive from 0 whatever entries are skipped. For example, without the states
            // permission the phones activity entry gets Index 1. Home is always first, and
            // Settings and About are always last.
            Collection.Clear();
            Collection.Add(new MasterDetailPageMenuItem { Index = Collection.Count, Icon = "\ue853", Title = AppResources.Home, FontFamily = ExtendedFontFamily.Fontello });
            if (AllowedOperations.HasStatus)
            {
                Collection.Add(new MasterDetailPageMenuItem { Index = Collection.Count, Icon = "\ue857", Title = AppResources.States, FontFamily = ExtendedFontFamily.Fontello, TargetType = typeof(WELVANOR.Views.StatesPage) });
            }
            if (Settings.IsPhonesActivityEnabled && AllowedOperations.HasEventViewer)
            {
                Collection.Add(new MasterDetailPageMenuItem { Index = Collection.Count, Icon = "\uf201", Title = AppResources.PhonesActivity, FontFamily = ExtendedFontFamily.Fontello, TargetType = typeof(WELVANOR.Views.PhonesActivityPage) });
            }
            if (AllowedOperations.HasGroupSMS)
            {
                Collection.Add(new MasterDetailPageMenuItem { Index = Collection.Count, Icon = "\uf7cd", Title = AppResources.GroupsSMS, FontFamily = ExtendedFontFamily.FontAwesome5Solid, TargetType = typeof(WELVANOR.Views.GroupsSmsPage) });
            }
            if (AllowedOperations.HasMyCallerHistory)
            {
                // Entries with no FontFamily set keep the solid icon font from the menu item
                // constructor.
                Collection.Add(new MasterDetailPageMenuItem { Index = Collection.Count, Icon = "\uf1da", Title = AppResources.CallHistory, TargetType = typeof(WELVANOR.Views.CallHistoryPage) });
            }
            if (AllowedOperations.HasOutGoingCallerID)
            {
                Collection.Add(new MasterDetailPageMenuItem { Index = Collection.Count, Icon = "\uf0cb", Title = AppResources.OutgoingCallerID, TargetType = typeof(WELVANOR.Views.OutgoingCallerIDPage) });
            }
            if (AllowedOperations.HasVoicemail)
            {
                Collection.Add(new MasterDetailPageMenuItem { Index = Collection.Count, Icon = "\uf2b6", Title = AppResources.Voicemail, TargetType = typeof(WELVANOR.Views.VoicemailPage) });
            }
            Collection.Add(new MasterDetailPageMenuItem { Index = Collection.Count, Icon = "\ue85c", Title = AppResources.Settings, FontFamily = ExtendedFontFamily.Fontello, TargetType = typeof(WELVANOR.Views.SettingsPage) });
            Collection.Add(new MasterDetailPageMenuItem { Index = Collection.Count, Icon = "\ue848", Title = AppResources.About, FontFamily = ExtendedFontFamily.Fontello, TargetType = typeof(WELVANOR.Views.AboutPage) });
        }
    }
}
