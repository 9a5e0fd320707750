/*
 * Backs advanced-settings switches with booleans that read and write Settings. The phone-activity
 * switches also pass each new value to the PhonesActivityViewModel captured once in the
 * constructor, so that view model reflects a change at once rather than waiting for its next read
 * of Settings.
 */
using WELVANOR.Helpers;

namespace WELVANOR.ViewModels
{
    public class AdvancedSettingsViewModel
    {
        #region -- Initialize --
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>

        public AdvancedSettingsViewModel() 
        {
            // Captured once here; the setters below depend on it, so it must be set before any of
            // them runs.
            phonesActivityVM = RA.L.PhonesActivityViewModel;
        }
        #endregion -- Initialize --

        #region -- Public properties --
        public bool IsPhonesActivityEnabled
        {
            get => Settings.IsPhonesActivityEnabled;
            // Chained assignment runs right to left: the view model gets the value first, then the
            // same value is stored in Settings.
            set => Settings.IsPhonesActivityEnabled = phonesActivityVM.IsPhonesActivityEnabled = value;
        }

        public bool IsPhoneActivityEntryDetailVisible
        {
            get => Settings.IsPhoneActivityEntryDetailVisible;
            set 
            {
                Settings.IsPhoneActivityEntryDetailVisible = value;
                phonesActivityVM.SetPhoneEntryDetailVisibility(value);
            }
        }

        public bool IsPhoneActivityEntryOtherPhoneVisible
        {
            get => Settings.IsPhoneActivityEntryOtherPhoneVisible;
            set 
            {
                Settings.IsPhoneActivityEntryOtherPhoneVisible = value;
                phonesActivityVM.SetPhoneEntryOtherPhoneVisibility(value);
            }
        }

        public bool EnableExtensionForTransfercall
        {
            get => Settings.EnableExtensionForTransfercall;
            set => Settings.EnableExtensionForTransfercall = value;
        }
        #endregion -- Public properties --

        #region -- Attributes --
        private PhonesActivityViewModel phonesActivityVM;
        #endregion -- Attributes --
    }
}
