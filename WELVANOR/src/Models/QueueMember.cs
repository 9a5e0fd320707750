/*
 * Wraps a SIPAccount as a bindable list row whose name, icon and description depend on the
 * account's PilotMode. In account mode the row shows the account's own data, in operator mode a
 * fixed operator string and icon, and in any other mode guest ones. IsEditable switches the row
 * between change and delete states and announces the AccessoryOption change. Account must be set
 * before Name, IconSource or Description are read, since each reads its PilotMode.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace WELVANOR.Models
{
    public partial class QueueMember : BindableObject
    {
        public int Position { get; set; }

        public bool ShowSeparator { get; }

        public double MinValue { get; }
        public double Index { get; }

        public double FirstPosition { get; }

        public string PositionToStirng { get; set; }
        private bool _isedit;
        public bool IsEditable
        {
            set
            {
                _isedit = value;
                // AccessoryOption has no backing field and is derived from this flag, so its
                // change is announced here for bound labels to refresh.
                OnPropertyChanged("AccessoryOption");
            }
            get { return _isedit; }
        }
        public string AccessoryOption
        {
            get
            {
                if (IsEditable)
                {
                    return Strings.DeleteTitleName;
                }
                return Strings.ChangeTitleName;
            }
        }
        /// <summary>
        /// The getter-only values get their fixed defaults here and cannot be changed afterwards.
        /// </summary>
        public QueueMember()
        {
            FirstPosition = 1.0d;
            Index = 0.0d;
            MinValue = 0.0f;
            ShowSeparator = false;

        }

        public SIPAccount Account { get; set; }

        public string Name
        {
            get
            {
                // Any PilotMode other than account or operator mode falls through to the guest
                // text.
                if (Account.PilotMode == PilotMode.AccountMode)
                {
                    return Account.Name;
                }
                if (Account.PilotMode == PilotMode.OperatorMode)
                {
                    return Strings.OperatorMode;
                }
                return Strings.GuestMode;
            }
        }

        public ImageSource IconSource
        {
            get
            {
                if (Account.PilotMode == PilotMode.AccountMode)
                {
                    return Account.IconSource;
                }
                if (Account.PilotMode == PilotMode.OperatorMode)
                {
                    // Operator and guest rows use bundled image files instead of an icon from the
                    // account.
                    return ImageSource.FromFile("ic_pilot_account_operator");
                }
                return ImageSource.FromFile("ic_pilot_account_guest");
            }
        }


        public string Errors { get; set; }
        public string Description
        {
            get
            {
                if (Account.PilotMode == PilotMode.AccountMode)
                    return String.Format("{0}", Account.CaptionAndExt);
                if (Account.PilotMode == PilotMode.OperatorMode)
                {
                    return Strings.PilotInQueue;
                }
                return Strings.GuestInQueue;
            }
        }

        public string HeadDescription
        {
            get
            {
                return "";
            }
        }


    }


}
