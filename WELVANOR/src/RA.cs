/*
 * Gives the rest of the app one static point of access to shared helpers, app-wide settings and
 * telemetry. Most members just return a singleton. AppInitializer, AllowedOperations and
 * PopularCommands are stored in the application resource dictionary, so they need
 * Application.Current to exist. Screen size is read from the device once and then cached. Error
 * reports get caller, file, line and app details added before going to App Center.
 */
using WELVANOR.Base;
using WELVANOR.Services;
using WELVANOR.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using System;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.AppCenter.Analytics;
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Partners;

namespace WELVANOR
{
    public class RA
    {
        public static BaseObjectLocator L => BaseObjectLocator.Instance;
        public static AppInitializer A
        {
            // Stored under the key "AppInitializer". The getter returns null if the entry is
            // missing or holds another type.
            get => Application.Current.Resources[nameof(AppInitializer)] as AppInitializer;
            set => Application.Current.Resources[nameof(AppInitializer)] = value;
        }
        public static ThemeManager TM => ThemeManager.I;
        public static ToastHelper T => ToastHelper.Instance;
        public static BaseViewModel Nav => BaseViewModel.Instance;
        public static DateTimeHelper DT => DateTimeHelper.Instance;
        public static BackendDataUri Uri => BackendDataUri.Instance;
        public static AllowedOperations AllowedOperations
        {
            get => Application.Current.Resources[nameof(AllowedOperations)] as AllowedOperations;
            set => Application.Current.Resources[nameof(AllowedOperations)] = value;
        }
        public static ColorHelper C => ColorHelper.I;
        /// <summary>
        /// Read only, using a literal key. It is null unless a PopularCommands object was placed in
        /// resources under that name.
        /// </summary>
        public static PopularCommands Commands => Application.Current.Resources["PopularCommands"] as PopularCommands;
        public static CurrentBranchPartnerProfile CP => CurrentBranchPartnerProfile.I;
        public static LogHelper Log => LogHelper.I;

        static double screenwidth;
        public static double ScreenWidth
        {
            get
            {
                // Zero means "not read yet". So setting ScreenWidth to 0 makes the next get query
                // DeviceDisplay again.
                if (screenwidth == 0)
                {
                    screenwidth = DeviceDisplay.MainDisplayInfo.Width;
                }
                return screenwidth;
            }
            // A set value replaces the cached one and is returned as is, until it is set to 0.
            set => screenwidth = value;
        }

        static double screenheight;
        public static double ScreenHeight
        {
            get
            {
                if (screenheight == 0)
                {
                    screenheight = DeviceDisplay.MainDisplayInfo.Height;
                }
                return screenheight;

            }
            set => screenheight = value;
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            Analytics.TrackEvent(name, properties);
        }
        public static void TrackError(Exception exception, Dictionary<string, string> properties = null, [CallerMemberName]string caller = null, [CallerFilePath]string callingFilePath = null, [CallerLineNumber] int lineNumber = 0)
        {
            // The caller's dictionary is changed in place. Dictionary.Add throws if it already
            // holds "Caller", "Filepath", "Line number", "AppName" or "Extra", so callers must not
            // pass those keys.
            if (properties == null)
                properties = new Dictionary<string, string>();
            properties.Add("Caller", caller);
            properties.Add("Filepath", callingFilePath);
            properties.Add("Line number", lineNumber.ToString());
            properties.Add("AppName", CP.AppName);
            // Joins the two IDs with a hyphen; for example, company 12 and employee 7 give "12-7".
            properties.Add("Extra", $"{Settings.CompanyID}-{Settings.EmployeeID}");
            Crashes.TrackError(exception, properties);
        }
        static int _InitialMainTabPageIndex = 0;
        public static int InitialMainTabPageIndex { get => _InitialMainTabPageIndex; set => _InitialMainTabPageIndex = value; }

        public static Xamarin.Forms.Color LookupColor(string key)
        {
            try
            {
                object value;
                // A missing key leaves value null. Unboxing null to the Color struct throws, and
                // so does a value of another type. Both are caught and turn into White.
                Application.Current.Resources.TryGetValue(key, out value);
                return (Xamarin.Forms.Color)value;
            }
            catch
            {
                return Xamarin.Forms.Color.White;
            }
        }
    }
}
