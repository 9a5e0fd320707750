/*
 * Lets the user choose Light, Dark or, when ThemeManager reports dark mode support, the device
 * default. Each new picker index is turned into a Theme and passed to RA.TM.ChangeTheme.
 * BackCommand saves the choice to Settings and rebuilds the main page and the dependent view
 * models, but only when the choice differs from the saved theme.
 */
using System.Collections.ObjectModel;
using WELVANOR.Helpers;
using WELVANOR.Main;
using System.Windows.Input;
using WELVANOR.Models;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;

namespace WELVANOR.ViewModels
{
    public class ThemeViewModel : BaseViewModel
    {
        Theme SelectedTheme;
        
        public ObservableCollection<string> ThemeOptions { get; set; } = new ObservableCollection<string>();

        public ThemeViewModel()
        {
            Init();
            BackCommand = new Command((obj) =>
            {
                // Comparing with the saved value means that leaving without a change skips the
                // rebuild and the refreshes.
                if (SelectedTheme != Settings.ThemeOption)
                {
                    Settings.ThemeOption = SelectedTheme;
                    Xamarin.Forms.Application.Current.MainPage = new AppMainPage();
                    RA.L.QueuesViewModel.RefreshHeaderColor();
                    RA.L.MePageViewModel.RefreshColors();
                    RA.L.SideDrawerViewModel.Refresh();
                    RA.TrackEvent("Theme Changed To: " + Settings.ThemeOption.ToString());
                }
            });
        }

        public ICommand BackCommand { get; set; }
        
        int selectedthemeindex;
        public int SelectedThemeIndex
        {
            get { return selectedthemeindex; }
            set
            {
                // DeviceDefault is first in the list when it is offered. In that case the index
                // equals the Theme value; otherwise the Theme value is the index plus one, so with
                // two options index 0 gives (Theme)1.
                if (SetProperty(ref selectedthemeindex, value))
                {
                    if (ThemeOptions.Contains(Resx.AppResources.DeviceDefault))
                    {
                        SelectedTheme = (Theme) value;
                    }
                    else
                    {
                        SelectedTheme = (Theme) (value+1);
                    }
                    RA.TM.ChangeTheme(SelectedTheme);
                }
            }
        }

        void Init()
        {
            SelectedTheme = Settings.ThemeOption;
            if (WELVANOR.Partners.ThemeManager.IsDarkModeSupported())
            {
                ThemeOptions.Add(Resx.AppResources.DeviceDefault);
            }
            ThemeOptions.Add(Resx.AppResources.Light);
            ThemeOptions.Add(Resx.AppResources.Dark);

            // In design mode the index stays at 0 and the saved theme is not mapped.
            if (Xamarin.Forms.DesignMode.IsDesignModeEnabled)
            {
                return;
            }
            

            // A saved DeviceDefault with no matching option falls back to Light, so the computed
            // index points at an option that exists.
            if (SelectedTheme == Theme.DeviceDefault && !ThemeOptions.Contains(Resx.AppResources.DeviceDefault))
            {
                SelectedTheme = Theme.Light;
            }

            if (ThemeOptions.Contains(Resx.AppResources.DeviceDefault))
            {
                // Writing the field directly, not the property, avoids calling RA.TM.ChangeTheme
                // during construction.
                selectedthemeindex = (int) SelectedTheme;
            }
            else
            {
                selectedthemeindex = (int) SelectedTheme - 1;
            }
        }
    }
}
