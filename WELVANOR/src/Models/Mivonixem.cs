using WELVANOR.Base;
using WELVANOR.Helpers;
using WELVANOR.Resx;
using System;

namespace WELVANOR.Models
{
    /// <summary>
    /// Hat die <see cref="Extension"/> und den Status (Online, offline,...)
    /// </summary>
    public class Mivonixem : BaseModel
    {
        public int IncomingCalls { get; set; }
        public bool IsDDI { get; set; }
        public bool IsDefault { get; set; }
        public bool IsExternalMobile { get; set; }
        public bool IsSpeeddial { get; set; }
        public int MissedCalls { get; set; }
        public int OutgoingCalls { get; set; }

        /// <summary>
        /// Is something like 'mac' or 'win'
        /// </summary>
        public string PhoneModel { get; set; }
        public int TalkCount { get; set; }

        /// <summary>
        /// in seconds
        /// </summary>
        public int TalkElapsed { get; set; }


        /// <summary>
        /// Cached display values: once computed they are not recalculated when Number, Extension or
        /// Name change later.
        /// </summary>
        private MivonixemState state;
        private string mobileorextension;
        private string availablename;
        private string cfwdvalue;
        private string dualvalue;
        /// <summary>
        /// New items start as selected for SMS.
        /// </summary>
        private bool isselectedsms = true;


        /// <summary>
        /// Phone Constructor
        /// </summary>
        public Mivonixem()
        {
            PhoneType = PhoneType.Unknown;
            StateStack = new MivonixemStateStack();
        }

        /// <summary>
        /// Phone Constructor
        /// </summary>
        public Mivonixem(string extension, string name = null, PhoneType phoneType = PhoneType.Unknown)
        {
            Extension = extension;
            Name = name;
            PhoneType = phoneType;
            StateStack = new MivonixemStateStack();
        }

        public PhoneType PhoneType { get; set; }
        public string Extension { get; set; }

        /// <summary>
        /// Phone number if <see cref="PhoneType"/> == <seealso cref="PhoneType.Mobile"/>
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// A back link to the contact that is possibly referenced by this <see cref="Mivonixem"/>.
        /// Can also be 'fakeMobile'
        /// </summary>
        public Contact Parent { get; set; }

        /// <summary>
        /// A stack of previous states
        /// </summary>
        public MivonixemStateStack StateStack { get; set; }

        /// <summary>
        /// Gets or sets the employee identifier of the person being represented by this object.
        /// </summary>
        public int? EmployeeID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the Email of the person being represented by this object.
        /// </summary>
        public string Email { get; set; }


        public string FormattedNumber => NumberHelper.FormatNumber(Number);

        /// <summary>
        /// Gets a description about this instance.
        /// </summary>
        public string Description => $"{MobileOrExtension} - {PhoneType} {AppResources.Number}";


        /// <summary>
        /// Gets or sets a flag indicating if this phone item is sms-able.
        /// </summary>
        /// <value><c>true</c> if this instance is SMS ; otherwise, <c>false</c>.</value>
        public bool IsSelectedSMS
        {
            get { return isselectedsms; }
            set
            {
                SetProperty(ref isselectedsms, value);
            }
        }

        /// <summary>
        /// Gets or sets the state of the ui.
        /// </summary>
        public MivonixemState State
        {
            get { return state; }
            // Every assignment is pushed onto the state history, even when the value is unchanged,
            // and the owning contact is told to refresh its phone list.
            set
            {
                SetProperty(ref state, value);
                StateStack.Insert(state);
                Parent?.RefreshMivonixems();
            }
        }

        /// <summary>
        /// Gets and retrieves a textual description what this ui item represents.
        /// E.g. for a Extension that is an external mobile
        /// 
        /// Typically used to format button text
        /// </summary>
        public string MobileOrExtension
        {
            get
            {
                // Computed once on first read from PhoneType; assigning the property overrides it.
                // Unknown types use the extension, and any other type stays null and is recomputed
                // on the next read.
                if (mobileorextension == null)
                {
                    switch (PhoneType)
                    {
                        case PhoneType.Extension:
                            mobileorextension = Extension;
                            break;
                        case PhoneType.Mobile:
                            mobileorextension = Number;
                            break;
                        case PhoneType.Unknown:
                            mobileorextension = Extension;
                            break;
                        default:
                            break;
                    }
                }
                return mobileorextension;
            }
            set
            {
                SetProperty(ref mobileorextension, value);
            }
        }

        /// <summary>
        /// Gets and retrieves a extension/number description of this mivonixem e.g. "Number - Extension"
        /// </summary>
        public string Number_Extension => IsFakeMobile ? Number : $"{Number} - {Extension}";

        /// <summary>
        /// Gets and retrieves a formatted extension/number description of this mivonixem.
        /// Format example "Number - Extension"
        /// </summary>
        public string FormattedNumber_Extension => IsFakeMobile ? Number : $"{FormattedNumber} - {Extension}";


        /// <summary>
        /// Gets and retrieves a formatted mobile number when this mivonixem is invoked by mobile number.
        /// E.g. "Number - Extension"
        /// 
        /// If it's a phone number it returns the 'MobileOrExtension' value.
        /// </summary>
        public string Mobile_Extension_Or_Extension => PhoneType == PhoneType.Mobile ? (IsFakeMobile ? Number : $"{Number} - {Extension}") : MobileOrExtension;

        /// <summary>
        /// Gets or sets a description of the currently invokation of this extension
        /// e.g. "Number - Extension"
        /// 
        /// When invoking this phone item by extension, it returns "Extension"
        /// </summary>
        public string FormattedMobile_Extension_Or_Extension => PhoneType == PhoneType.Mobile ? (IsFakeMobile ? Number : $"{FormattedNumber} - {Extension}") : MobileOrExtension;


        public string AvailableName_MobileOrExtension => AvailableName + " - " + MobileOrExtension;

        /// <summary>
        /// Gets and retrieves a name or comany name if no name has been set before.
        /// </summary>
        public string AvailableName
        {
            get
            {
                // Falls back to the company name from Settings when Name is null or empty, and the
                // result is cached.
                if (availablename == null)
                {
                    availablename = String.IsNullOrEmpty(Name) ? Settings.CompanyName : Name;
                }
                return availablename;
            }
        }


        public string CfwdValue
        {
            get { return cfwdvalue; }
            set
            {
                SetProperty(ref cfwdvalue, value);
            }
        }


        public string DualCallValue
        {
            get { return dualvalue; }
            set
            {
                SetProperty(ref dualvalue, value);
            }
        }

        /// <summary>
        /// The last <see cref="AsteriskEvent"/> used to interpret the current stae
        /// </summary>
        public AsteriskEvent PreviousAsteriskEvent { get; set; }

        /// <summary>
        /// Determines whether the specified numberOrExtension corresponds to this instance.
        /// Just tests the string, without any format converting
        /// </summary>
        public bool IsEqual(string numberOrExtension)
        {
            // The argument is compared raw with Extension but unformatted with Number, so the
            // stored Number is expected to be unformatted already.
            if (numberOrExtension == Extension) { return true; }
            if (NumberHelper.UnformatNumber(numberOrExtension) == Number) { return true; }
            return false;
        }


        public string GetPhoneTypeAsString()
        {
            if (PhoneType == PhoneType.Mobile)
            {
                return AppResources.Mobile;
            }
            else if (PhoneType == PhoneType.Extension)
            {
                return AppResources.Extension;
            }
            else
            {
                return PhoneType.ToString();
            }
        }



        /// <summary>
        /// Determines whether the current <see cref="Extension"/> corresponds with the <see cref="Number"/> value of this instance.
        /// 
        /// Can be used to verify 'faked' dialable mobile number
        /// </summary>
        public bool IsFakeMobile
        {
            // True when Number equals Extension, including when both are null; the setter ignores
            // assignments.
            get
            {
                return Number == Extension;
            }
            set
            {
            }
        }

        /// <summary>
        /// Called after parsing so every item starts Online, which also seeds the state history.
        /// </summary>
        public void ResetDefautlState()
        {
            State = MivonixemState.Online;
        }
    }
}
