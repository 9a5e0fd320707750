/*
 * Holds one shared theme state for the app and swaps the light or dark resource dictionary into
 * the application's resources. The constructor resolves the saved theme option, turning the
 * device-default option into light or dark from the OS. ChangeTheme resolves its argument the same
 * way, adds the chosen theme's merged dictionaries, copies its top-level keys into the live
 * resources, and records the result. GetColorByKey then reads colors from the theme matching that
 * recorded value.
 */
using System;
using WELVANOR.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WELVANOR.Styles
{
    public class ThemeManager
    {
        private static ThemeManager instance;

        public ThemeManager()
        {
            CurrentAppTheme = Helpers.Settings.ThemeOption == Theme.DeviceDefault ? GetDeviceDefaultTheme() : Helpers.Settings.ThemeOption;
        }

        /// <summary>
        /// Creates the shared instance lazily on first access. The constructor is public, so
        /// separate instances can still be made.
        /// </summary>
        public static ThemeManager I
        {
            get
            {
                if (instance == null)
                {
                    instance = new ThemeManager();
                }
                return instance;
            }
        }

        private LightTheme LightTheme { get; set; } = new LightTheme();

        private DarkTheme DarkTheme { get; set; } = new DarkTheme();

        public Theme CurrentAppTheme { get; set; }

        public void ChangeTheme(Theme theme)
        {

            var currentApplicationResources = Application.Current.Resources;
            ResourceDictionary selectedTheme = null;
            // Device-default is resolved here through the OS theme, so the stored value reflects
            // the theme actually shown rather than the option.
            Theme calculatedAppTheme = theme == Theme.DeviceDefault ? GetDeviceDefaultTheme() : theme;

            switch (calculatedAppTheme)
            {
                case Theme.Light:
                    selectedTheme = LightTheme;
                    break;
                case Theme.Dark:
                    selectedTheme = DarkTheme;
                    break;
            }

            foreach (var themeDict in selectedTheme.MergedDictionaries)
            {
                currentApplicationResources.MergedDictionaries.Add(themeDict);
            }

            // Merged dictionaries carry the nested resources, but keys defined directly on the
            // theme must be copied one by one. An existing key with the same name is overwritten.
            ManuallyCopyThemes(selectedTheme, currentApplicationResources);
            Application.Current.Resources = currentApplicationResources;

            CurrentAppTheme = calculatedAppTheme;
        }

        private static void ManuallyCopyThemes(ResourceDictionary fromResource, ResourceDictionary toResource)
        {
            foreach (var key in fromResource.Keys)
            {
                toResource[key] = fromResource[key];
            }
        }

        /// <summary>
        /// Any OS theme other than dark, including unspecified, falls back to light.
        /// </summary>
        private Theme GetDeviceDefaultTheme()
        {
            switch (Xamarin.Forms.Application.Current.RequestedTheme)
            {
                case OSAppTheme.Dark:
                    return Theme.Dark;
                case OSAppTheme.Light:
                    return Theme.Light;
                default:
                    return Theme.Light;
            }
        }

        public Theme GetAppliedTheme()
        {
            if (CurrentAppTheme == Theme.DeviceDefault)
                return GetDeviceDefaultTheme();

            return CurrentAppTheme;
        }

        /// <summary>
        /// UWP always counts as supporting dark mode. Android needs OS version 10 or later, and iOS
        /// needs version 13 or later.
        /// </summary>
        public static bool IsDarkModeSupported()
        {
            if (DeviceInfo.Platform == DevicePlatform.UWP)
                return true;

            Version systemReqVersion = null;

            if (DeviceInfo.Platform == DevicePlatform.Android)
                systemReqVersion = new Version(10, 0, 0);
            else if (DeviceInfo.Platform == DevicePlatform.iOS)
                systemReqVersion = new Version(13, 0, 0);

            if (DeviceInfo.Version >= systemReqVersion)
                return true;

            return false;
        }

        /// <summary>
        /// Reads from the theme instance that matches CurrentAppTheme, and the cast fails if the
        /// key's value is not a Color. Any other theme value returns Color.Default.
        /// </summary>
        public Color GetColorByKey(string key)
        {
            var color = Color.Default;
            switch (CurrentAppTheme)
            {
                case Theme.Light:
                    color = (Color)LightTheme[key];
                    break;
                case Theme.Dark:
                    color = (Color)DarkTheme[key];
                    break;
            }
            return color;
        }
    }
}
