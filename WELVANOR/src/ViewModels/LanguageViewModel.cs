/*
 * Offers a fixed list of two languages in a picker, preselects the one matching
 * Settings.LanguageCultureID, and applies a changed choice when BackCommand runs. Applying it
 * stores the culture id, reloads the resource culture, replaces the main page and refreshes
 * several other view models so their text and colors are rebuilt. LoadLanguageResources is static
 * and always reads the culture from Settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using WELVANOR.Base;
using WELVANOR.Helpers;
using WELVANOR.Main;
using WELVANOR.Resx;
using Xamarin.Forms;
namespace WELVANOR.ViewModels
{
    public class LanguageViewModel: BaseViewModel
    {
        public LanguageViewModel()
        {
            Collection = new List<LanguageInfo>();
            // Expects a Picker whose SelectedItem is a LanguageInfo.
            ChangeLanguageCommand = new Command((sender)=>
            {
                var picker = sender as Picker;
                this.SelectedItem = (LanguageInfo)picker.SelectedItem;
               
            });
            BackCommand = new Command<object>((obj) =>
            {
                // SelectedItem is set only by ChangeLanguageCommand, not by SelectedItemIndex, so
                // leaving without using the picker changes nothing.
                if (SelectedItem == null)
                {
                    return;
                }
                // Order matters: Settings is written first because LoadLanguageResources reads it,
                // and resources are loaded before the new AppMainPage is built so that page uses
                // the new culture.
                if(SelectedItem.LanguageCultureID != Settings.LanguageCultureID)
                {
                    Settings.LanguageCultureID = SelectedItem.LanguageCultureID;
                    LoadLanguageResources();
                    Xamarin.Forms.Application.Current.MainPage = new AppMainPage();
                    RA.L.QueuesViewModel.RefreshHeaderColor();
                    RA.L.MePageViewModel.RefreshColors();
                    RA.L.SideDrawerViewModel.Refresh();
                    RA.TrackEvent("Language.ChangedTo: " + Settings.LanguageCultureID);
                }
             
            });
            // Focusing the picker opens it. A non-Picker argument is ignored.
            FocusPickerCommand = new Command((obj) => (obj as Picker)?.Focus());
            Init();
        }
        public List<LanguageInfo> Collection { get; set; }
        public ICommand ChangeLanguageCommand { get; set; }
        public ICommand BackCommand { get; set; }
        public ICommand FocusPickerCommand { get; set; }
        public LanguageInfo SelectedItem { get; set; }
        int pickerselectedindex;
        public int SelectedItemIndex
        {
            get
            {
                return pickerselectedindex;
            }
            set
            {
                SetProperty(ref pickerselectedindex, value);
            }
        }
        public SettingsViewModel SettingsViewModel { get; set; }
        void Init()
        {
            Collection.Add(new LanguageInfo()
            {
                LanguageCultureID = "en",
                EnglishName = "English",
                NativeName = "Engelsk",                
            });
            Collection.Add(new LanguageInfo()
            {
                LanguageCultureID = "da-DK",
                EnglishName = "Danish",
                NativeName = "Dansk",               
            });
            // FakeIndex records each entry's list position so the saved culture can be mapped to a
            // picker index.
            for (int k = 0; k < Collection.Count; k++)
            {
                Collection[k].FakeIndex = k;
            }
            // An unknown saved culture falls back to index 0, English.
            var selectedLang = Collection.FirstOrDefault(x => x.LanguageCultureID == Settings.LanguageCultureID);
            if (selectedLang != null)
                SelectedItemIndex = selectedLang.FakeIndex;
            else
                SelectedItemIndex = 0;
        }  
        public static void LoadLanguageResources()
        {
            var settingCulture = Settings.LanguageCultureID;
            LogHelper.I.Info(nameof(LanguageViewModel), "Trying to load language resource of: "+ settingCulture );
            // Stays null if the culture name is rejected. The error is tracked, and
            // AppResources.Culture becomes null, which makes resource lookups use the current UI
            // culture.
            System.Globalization.CultureInfo selectedCulter = null;
            try
            {
                selectedCulter = new System.Globalization.CultureInfo(settingCulture);
                LogHelper.I.Info(nameof(LanguageViewModel), $"language resource:{settingCulture} has been loaded successfully");
            }
            catch(Exception e)
            {
                RA.TrackError(e, new Dictionary<string, string>() { { "Issue", "Failed to load language resource of: " + settingCulture } });
                LogHelper.I.Error(nameof(LanguageViewModel), "Failed to load language resource of: " + settingCulture );
            }
            AppResources.Culture = selectedCulter;
        }
        public class LanguageInfo
        {
            public string LanguageCultureID { get; set; }
            public string EnglishName { get; set; }
            public string NativeName { get; internal set; }
            public int FakeIndex { get; set; }
            /// <summary>
            /// Picker display text, for example "Danish  (Dansk)".
            /// </summary>
            public override string ToString()
            {
                return EnglishName + "  (" + NativeName + ")";
            }
        }       
    }
}
