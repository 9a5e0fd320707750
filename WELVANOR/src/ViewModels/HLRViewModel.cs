/*
 * Loads call-forwarding (HLR) settings for one of the logged-in contact's mobile numbers, lets the
 * user edit three forwarding targets and a timeout, and saves them when BackCommand runs. Each
 * target string is mirrored into a ValidatableObject whose rules reject the user's own mobile or
 * extension. The value-change callback and the TimeOut setter raise IsHLRDataModified. Init,
 * started from the constructor, picks a number and calls RequestData, which fills the fields and
 * then clears the modified flag. Update copies the fields into HLR and sends it through
 * HLRMobileNumberREST.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using WELVANOR.Base;
using WELVANOR.Models;
using WELVANOR.Resx;
using WELVANOR.Services;
using WELVANOR.Validations;
using WELVANOR.Validations.Rules;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    public class HLRViewModel: BaseViewModel
    {
        Color _backgroundcolor;
        public HLRViewModel()
        {
            // The validation objects must exist before Init runs, because the extension setters
            // write into them when RequestData assigns loaded values.
            UnavailExtensionValidationProperty = new ValidatableObject<string>(nameof(UnavailExtension), PropertyValueChangedFromToCallback);
            BusyExtensionValidationProperty = new ValidatableObject<string>(nameof(BusyExtension), PropertyValueChangedFromToCallback);
            DNDExtensionValidationProperty = new ValidatableObject<string>(nameof(DNDExtension), PropertyValueChangedFromToCallback);
            // Saving is gated in order: editing must be enabled, all three targets must be valid,
            // and something must have changed. Any failed gate returns without saving.
            BackCommand = new Command(() =>
            {
                if (!IsHLREnabled)
                    return;

                if (!Validate())
                    return;

                if (IsHLRDataModified)
                {
                    Update();
                }
            });
            // The argument is a property name. Any name other than the three targets does nothing.
            ValidateExtensionNumberCommand = new Command<string>((arg) =>
            {
                if (arg == nameof(UnavailExtension))
                {
                    UnavailExtensionValidationProperty.Validate();
                }
                else if (arg == nameof(BusyExtension))
                {
                    BusyExtensionValidationProperty.Validate();
                }
                else if (arg == nameof(DNDExtension))
                {
                    DNDExtensionValidationProperty.Validate();
                }
            });
            // Rules are attached before Init loads any data.
            AddValidations();
            Init();
           
        }
        void CreateValidationRulesForValidatableObjects(ValidatableObject<string> validationObject)
        {
            // Both rules read HLR through lambdas, so they compare against whichever record is
            // loaded when validation runs. A missing Extension passes null.
            validationObject.Validations.AddRange(new IValidationRule<string>[]
            {
                new PhoneNumbersMustNotEqualValidationRule( ()=> HLR.Mobile, AppResources.ValidationErrorMessage_CantSetCallForwardingToOwnNumber ),
                new PhoneNumbersMustNotEqualValidationRule( ()=> HLR.Extension.HasValue? HLR.Extension.Value.ToString() : null, AppResources.ValidationErrorMessage_CantSetCallForwardingToOwnNumber ),
            });
        }
        void AddValidations()
        {
            CreateValidationRulesForValidatableObjects(UnavailExtensionValidationProperty);
            CreateValidationRulesForValidatableObjects(BusyExtensionValidationProperty);
            CreateValidationRulesForValidatableObjects(DNDExtensionValidationProperty);
        }
        /// <summary>
        /// Reads each object's IsValid, and &amp;&amp; stops at the first invalid one.
        /// </summary>
        bool Validate()
        {
            return UnavailExtensionValidationProperty.IsValid
                && BusyExtensionValidationProperty.IsValid
                && DNDExtensionValidationProperty.IsValid;
        }
        public HLRMobileNumber HLR { get; set; }
        public bool IsHLRDataModified { get; set; }
        public ICommand BackCommand { get; set; }
        public ICommand ValidateExtensionNumberCommand { get; set; }
        public Color BackgroundColor
        {
            get
            {
                return _backgroundcolor;
            }
            set
            {
                SetProperty(ref _backgroundcolor, value);
               
            }
        }
        /// <summary>
        /// Set by RequestData: true only when an HLR record was loaded and its
        /// isHLRCallForwardingEnabled is false.
        /// </summary>
        bool ishlrEnabled;
        public bool IsHLREnabled
        {
            get
            {
                return ishlrEnabled;
            }
            set
            {
                SetProperty(ref ishlrEnabled, value);
            }
        }
        bool notenabledtextvisiblity;
        public bool NotEnabledTextVisibility
        {
            get
            {
                return notenabledtextvisiblity;
            }
            set
            {
                SetProperty(ref notenabledtextvisiblity, value);
            }
        }
        public ValidatableObject<string> UnavailExtensionValidationProperty { get; private set; }
        string _unavailExtension;
        public string UnavailExtension
        {
            get
            {
                return _unavailExtension;
            }
            set
            {
                SetProperty(ref _unavailExtension, value);
                // Mirrors the value into the validation object, whose change callback was
                // registered in the constructor.
                UnavailExtensionValidationProperty.Value = value;
            }
        }
        public ValidatableObject<string> BusyExtensionValidationProperty { get; private set; }
        string _busyExtension;
        public string BusyExtension
        {
            get
            {
                return _busyExtension;
            }
            set
            {
                SetProperty(ref _busyExtension, value);
                BusyExtensionValidationProperty.Value = value;
            }
        }
        public ValidatableObject<string> DNDExtensionValidationProperty { get; private set; }
        string _dndExtension;
        public string DNDExtension
        {
            get
            {
                return _dndExtension;
            }
            set
            {
                SetProperty(ref _dndExtension, value);
                DNDExtensionValidationProperty.Value = value;
            }
        }
        int timeout;
        public int TimeOut
        {
            get
            {
                return timeout;         
            }
            set
            {
                // The value is clamped before it is stored, and the flag stays set once raised.
                // With HLR.TimeOut 60, entering 75 stores 60 and leaves the flag unchanged. With
                // HLR.TimeOut null, RequestData passes 0, which stores 10, and 10 != null raises
                // the flag; RequestData then clears it.
                SetProperty(ref timeout, AdjustTimeOut(value));
                IsHLRDataModified = IsHLRDataModified || (HLR != null && timeout != HLR.TimeOut);
            }
        }
        /// <summary>
        /// Any case-insensitive change to a target marks the data as modified, and the flag stays
        /// set until the data is loaded again.
        /// </summary>
        void PropertyValueChangedFromToCallback(object sender, string oldValue, string newValue)
        {
            // Only changes coming from a ValidatableObject count, and values differing only in
            // letter case are treated as equal.
            if (sender is ValidatableObject<string>)
            {
                var isEqual = string.Equals(oldValue, newValue, StringComparison.OrdinalIgnoreCase);
                // While HLR is null, changes never mark the data as modified.
                IsHLRDataModified = IsHLRDataModified || (HLR != null && !isEqual);
            }
        }
        async void Init()
        {
            // The constructor continues at Init's first await, and IsBusy covers the rest of the
            // loading.
            IsBusy = true;
            BackgroundColor = RA.C.BackgroundColor;
            var myMobiles = RA.L.LoggedInContact.MivonixemsAsNumber;
            // With no linked number an alert is shown, with one number it loads directly, and with
            // several the user picks from an action sheet.
            if (myMobiles.Count == 0)
            {
                await this.DisplayAlert($"{AppResources.Info} !", AppResources.NoMobileNumberLinkedMessage, AppResources.Ok);
            }
            else if (myMobiles.Count == 1)
            {
                await RequestData(myMobiles[0].Number);
            }
            else
            {
                var numberArrays = myMobiles.Select(x => x.FormattedNumber).ToArray();
                var action = await DisplayActionSheet(AppResources.SelectNumberYouWantShowHLRFor, AppResources.Cancel, null, numberArrays);
                // Cancelling or dismissing the sheet leaves HLR null, so editing stays disabled.
                if (action != null && action != AppResources.Cancel)
                {
                    // The action is one of the formatted numbers offered, so the first number with
                    // that formatting is loaded.
                    var targetMobile = myMobiles.FirstOrDefault(x => action == x.FormattedNumber);
                    await RequestData(targetMobile.Number);
                }
            }
            // Without an editable record, the light background and the "not enabled" text are
            // shown.
            if (!IsHLREnabled)
                BackgroundColor = RA.C.LightBackgroundColor;
            NotEnabledTextVisibility = !IsHLREnabled;
            IsBusy = false;
        }
        async Task RequestData(string mobileNumber)
        {
            // Only the first record in the response is used.
            var hlrNumber = new HLRMobileNumbersREST(mobileNumber);
            var re = await hlrNumber.RequestData();
            if (re.IsSuccessDataRetrieved && hlrNumber.Collection.Count > 0)
            {
                // HLR is assigned before the setters, so the TimeOut comparison and the validation
                // rules already see it.
                this.HLR = hlrNumber.Collection[0];

                UnavailExtension = HLR.UnavailExtension;
                TimeOut = HLR.TimeOut.HasValue ? HLR.TimeOut.Value : 0;
                BusyExtension = HLR.BusyExtension;
                DNDExtension = HLR.DNDExtension;

            }
            // Cleared after the setters, because loading values raises the flag. This runs even
            // when the request failed.
            IsHLRDataModified = false;
            IsHLREnabled = HLR != null && !HLR.isHLRCallForwardingEnabled;


        }

        private async void Update()
        {
            // Nothing is sent when no record was loaded.
            if (HLR == null)
                return;
            // Edits are written into the loaded HLR object itself, so it keeps them even if the
            // update fails.
            HLR.UnavailExtension = UnavailExtension;
            HLR.TimeOut = TimeOut;
            HLR.BusyExtension = BusyExtension;
            HLR.DNDExtension = DNDExtension;
            var hlrRest = new HLRMobileNumberREST(HLR);
            var result = await hlrRest.Update();
            // On success the server's message is shown as a toast; otherwise it appears in an
            // error alert.
            if (result.IsSuccessDataRetrieved)
            {
                RA.T.Show(result.ExtraMessage);
            }
            else
            {
                await MainPage.DisplayAlert($"{AppResources.Error} !", result.ExtraMessage, AppResources.Ok);
            }
        }
        /// <summary>
        /// Clamps to the range 10..60: 5 gives 10, 30 stays 30, 90 gives 60.
        /// </summary>
        public static int AdjustTimeOut (int value)
        {
            if (value > 60)
                return 60;
            else if (value < 10)
                return 10;
            else
                return value;
        }
    }

}
