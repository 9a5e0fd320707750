/*
 * Builds the side drawer's menu list and turns a tapped entry into navigation. Refresh clears and
 * rebuilds Collection with Home first and Settings and About last; the entries between depend on
 * RA.AllowedOperations flags and one app setting. ItemSelectedCommand creates a page from the
 * entry's TargetType. On iOS and Android it shows that page modally; on other platforms it
 * replaces the main page's Detail. Either way the drawer is then closed. The constructor leaves
 * Collection empty, so no entries show until Refresh runs.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using WELVANOR.ExtendedControls;
using WELVANOR.Resx;
using WELVANOR.Services;
using WELVANOR.ViewModels;
using WELVANOR.Views;
using Xamarin.Forms;

namespace WELVANOR.Main
{
    public class SideDrawerViewModel : BaseViewModel
    {
        public SideDrawerViewModel()
        {
            Collection = new ObservableCollection<SideDrawerMenuItem>();

            ItemSelectedCommand = new Command<SideDrawerMenuItem>(
                (pageMenuItem) =>
                {
                    // A null selection does nothing, so the drawer stays open.
                    if (pageMenuItem == null)
                        return;

                    // Kept in a local so the BackButtonPressed handler below captures this same
                    // page.
                    var mainPage = MainPage;

                    if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
                    {
                        // On phones, Home creates no page; the drawer simply closes over the
                        // current view.
                        if (pageMenuItem.TargetType != typeof(MainTabbedPage))
                        {
                            // TargetType needs a public parameterless constructor and must derive
                            // from Page, or creation or the cast throws.
                            var targetPage = (Page)System.Activator.CreateInstance(pageMenuItem.TargetType);
                            targetPage.Title = pageMenuItem.Title;

                            // Not awaited, so the drawer closes without waiting for the modal push
                            // to finish.
                            PushModalAsync(targetPage);
                        }

                        mainPage.IsPresented = false;
                    }
                    else
                    {
                        // Home reuses the kept HomePage instead of creating a new instance.
                        if (pageMenuItem.TargetType == typeof(MainTabbedPage))
                        {
                            mainPage.Detail = mainPage.HomePage;
                        }
                        else
                        {
                            // This branch needs TargetType to derive from BasePage, which is
                            // stricter than the phone branch, because it subscribes to
                            // BackButtonPressed.
                            var page = (BasePage)System.Activator.CreateInstance(pageMenuItem.TargetType);

                            // Back swaps Detail to HomePage instead of popping the NavigationPage.
                            page.BackButtonPressed += (sen, ev) =>
                            {
                                mainPage.Detail = mainPage.HomePage;
                            };

                            page.Title = pageMenuItem.Title;

                            // Wrapping the page in a NavigationPage gives it a navigation bar
                            // showing the title set above.
                            mainPage.Detail = new NavigationPage(page);
                        }

                        mainPage.IsPresented = false;
                    }
                }
            );
        }

        public ObservableCollection<SideDrawerMenuItem> Collection { get; set; }
        public ICommand ItemSelectedCommand { get; set; }

        public void Refresh()
        {
            Collection.Clear();

            Collection.Add(new SideDrawerMenuItem { Icon = "\ue853", Title = AppResources.Home, FontFamily = ExtendedFontFamily.Fontello, TargetType = typeof(MainTabbedPage) });

            // Each optional entry is added only when its permission flag is set. The
            // phones-activity entry also needs the app setting.
            if (RA.AllowedOperations.HasStatus)
                Collection.Add(new SideDrawerMenuItem { Icon = "\ue857", Title = AppResources.States, FontFamily = ExtendedFontFamily.Fontello, TargetType = typeof(StatesPage) });

            if (Helpers.Settings.IsPhonesActivityEnabled && RA.AllowedOperations.HasEventViewer)
                Collection.Add(new SideDrawerMenuItem { Icon = "\uf201", Title = AppResources.PhonesActivity, FontFamily = ExtendedFontFamily.Fontello, TargetType = typeof(PhonesActivityPage) });

            if (RA.AllowedOperations.HasGroupSMS)
                Collection.Add(new SideDrawerMenuItem { Icon = "\uF7CD", Title = AppResources.GroupsSMS, FontFamily = ExtendedFontFamily.FontAwesome5Solid, TargetType = typeof(GroupsSmsPage) });

            if (RA.AllowedOperations.HasMyCallerHistory)
                Collection.Add(new SideDrawerMenuItem { Icon = "\uF1DA", Title = AppResources.CallHistory, TargetType = typeof(CallHistoryPage) });

            if (RA.AllowedOperations.HasOutGoingCallerID)
                Collection.Add(new SideDrawerMenuItem { Icon = "\uF0CB", Title = AppResources.OutgoingCallerID, TargetType = typeof(OutgoingCallerIDPage) });

            if (RA.AllowedOperations.HasVoicemail)
                Collection.Add(new SideDrawerMenuItem { Icon = "\uF2B6", Title = AppResources.Voicemail, TargetType = typeof(VoicemailPage) });

            // Settings and About are always added, after any optional entries.
            Collection.Add(new SideDrawerMenuItem { Icon = "\ue85c", Title = AppResources.Settings, FontFamily = ExtendedFontFamily.Fontello, TargetType = typeof(SettingsPage) });
            Collection.Add(new SideDrawerMenuItem { Icon = "\ue848", Title = AppResources.About, FontFamily = ExtendedFontFamily.Fontello, TargetType = typeof(AboutPage) });
        }
    }
}
