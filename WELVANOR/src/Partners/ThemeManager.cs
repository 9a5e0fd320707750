/*
 * Holds the app's current light or dark choice and applies the partner's matching resource
 * dictionary to the running application. Construction runs Init, which resolves the stored
 * setting, turning DeviceDefault into the OS's requested theme, and fetches both dictionaries from
 * PartnerProfile once. ChangeTheme then merges the chosen dictionary into
 * Application.Current.Resources, records the result in CurrentAppiedTheme and may set
 * UserAppTheme. GetColorByKey and GetStringByKey read from whichever dictionary CurrentAppiedTheme
 * names, so they follow the last Init or ChangeTheme.
 */
using Xamarin.Forms;
using System;
using WELVANOR.Models;
using Xamarin.Essentials;
using WELVANOR.Helpers;

namespace WELVANOR.Partners
{
	public class ThemeManager
	{
		static ThemeManager instance = null;

		public ThemeManager()
		{
			Init();
		}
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

		public Theme CurrentAppiedTheme { get; set; }
		public ResourceDictionary LightTheme { get; set; }
		public ResourceDictionary DarkTheme { get; set; }

		public void Init()
		{
			CurrentAppiedTheme = Settings.ThemeOption == Theme.DeviceDefault ? GetDeviceDefaultTheme() : Settings.ThemeOption;   
			LightTheme = PartnerProfile.I.GetLightTheme();
			DarkTheme = PartnerProfile.I.GetDarkTheme();
		}

		public void ChangeTheme(Theme theme)
		{
			var applicationResource = Xamarin.Forms.Application.Current.Resources;
			ResourceDictionary targetResource = null;
			// DeviceDefault is resolved to Light or Dark first, so the switch below normally sees
			// only those two; any other value throws.
			var themeToApply = theme == Theme.DeviceDefault ? GetDeviceDefaultTheme() : theme;
			switch (themeToApply)
			{
				case Theme.Light:
					targetResource = LightTheme;
					break;
				case Theme.Dark:
					targetResource = DarkTheme;
					break;
				default:
					throw new MissingMemberException("Fatal error, There should be a theme be selected.");
			}

			// Both the theme's merged dictionaries and its own top-level entries are brought over;
			// adding only the merged ones would miss keys defined directly in the theme file.
			foreach (var resourceDictionary in targetResource.MergedDictionaries)
			{
				applicationResource.MergedDictionaries.Add(resourceDictionary);
			}

			ManuallyCopyThemes(targetResource, applicationResource);

			Xamarin.Forms.Application.Current.Resources = applicationResource;
			CurrentAppiedTheme = themeToApply;
			// UserAppTheme is set only when the choice is DeviceDefault, mapped to Unspecified so
			// the OS decides, or when it equals the OS's requested theme. The cast assumes
			// Theme.Light and Theme.Dark share their numeric values with OSAppTheme, as the int
			// comparison in IsOppositeThemeApplied also does.
			if (!IsOppositeThemeApplied(theme))
			{
				Application.Current.UserAppTheme = theme == Theme.DeviceDefault ? OSAppTheme.Unspecified : (OSAppTheme)themeToApply;
			}
		}

		static void ManuallyCopyThemes(ResourceDictionary fromResource, ResourceDictionary toResource)
		{
			foreach (var item in fromResource.Keys)
			{
				// Overwrites any existing application entry with the same key.
				toResource[item] = fromResource[item];
			}
		}

		Theme GetDeviceDefaultTheme()
		{
			switch (Xamarin.Forms.Application.Current.RequestedTheme)
			{
				case OSAppTheme.Light:
					return Theme.Light;
				case OSAppTheme.Dark:
					return Theme.Dark;
				default:
					// Unspecified, or any other value, falls back to Light.
					return Theme.Light;
			}
		}

		public Color GetColorByKey(string key)
		{
			// Stays Color.Default if CurrentAppiedTheme is neither Light nor Dark.
			var result = Color.Default;
			switch (CurrentAppiedTheme)
			{
				case Theme.Light:
					// The unboxing cast throws if the stored entry is not a Color.
					result = (Color)LightTheme[key];
					break;
				case Theme.Dark:
					result = (Color)DarkTheme[key];
					break;
				default:
					break;
			}
			return result;
		}

		public string GetStringByKey(string key)
		{
			var result = string.Empty;
			switch (CurrentAppiedTheme)
			{
				case Theme.Light:
					result = (string)LightTheme[key];
					break;
				case Theme.Dark:
					result = (string)DarkTheme[key];
					break;
				default:
					break;
			}
			return result;
		}

		/// <summary>
		/// UWP always counts as supported. Android needs version 10 or later and iOS needs 13 or
		/// later, compared against DeviceInfo.Version.
		/// </summary>
		public static bool IsDarkModeSupported()
		{
			if (DeviceInfo.Platform == DevicePlatform.UWP)
				return true;

			Version versionToCheckAgainst = null;
			if (DeviceInfo.Platform == DevicePlatform.Android)
			{
				versionToCheckAgainst = new Version(10, 0, 0);
			}
			else if (DeviceInfo.Platform == DevicePlatform.iOS)
			{
				versionToCheckAgainst = new Version(13, 0, 0);
			}
			if (DeviceInfo.Version >= versionToCheckAgainst)
				return true;

			return false;
		}

		/// <summary>
		/// Returns true, if the app theme has been changed to the other option than the default
		/// </summary>
		public bool IsOppositeThemeApplied(Theme? themeOption = null)
		{
			var theme = themeOption ?? Settings.ThemeOption;
			if (theme == Theme.DeviceDefault)
			{
				return false;
			}
			var systemThemeAsAppTheme = Application.Current.RequestedTheme;
			// Compares the underlying numbers. For example, a stored Dark while the OS reports
			// Dark returns false.
			if ((int)theme == (int)systemThemeAsAppTheme)
			{
				return false;
			}

			return true;
		}

		public void DeviceRequestedThemeChanged()
		{
			Application.Current.RequestedThemeChanged += (s, a) =>
			{
			};
		}
	}

}
