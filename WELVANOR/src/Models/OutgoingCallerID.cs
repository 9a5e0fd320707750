/*
 * Holds one outgoing caller ID option with two notifying toggle flags and a display text built
 * from its number and title.
 */
using WELVANOR.Base;
using WELVANOR.Helpers;
using WELVANOR.Resx;
using System.Windows.Input;
using Xamarin.Forms;

namespace WELVANOR.Models
{
    public class OutgoingCallerID
        : BaseNotifier
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public string ShortTitle { get; set; }
        public string Number { get; set; }
        public string FormattedNumber { get; set; }
        public ICommand ActivateOutgoingCallerIDCommand { get; set; }

        bool istoggled;
        public bool IsToggled
        {
            get => istoggled;
            set => SetProperty(ref istoggled, value);
        }

        bool istoggledonlayoutonly;
        /// <summary>
        /// Raised even when unchanged, so a switch the user flipped is put back to this value.
        /// </summary>
        public bool IsToggledOnLayoutOnly
        {
            get => istoggledonlayoutonly;
            set { istoggledonlayoutonly = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// A title equal to the Hidden resource text is shown alone. Otherwise the formatted number
        /// and the short title are joined by two spaces, so "0123 4567" and "Office" give "0123
        /// 4567  Office". Either toggle flag appends the Selected resource text in parentheses.
        /// </summary>
        public override string ToString()
        {
            var text =
                Title == AppResources.Hidden ? Title :
                FormattedNumber + "  " + ShortTitle;

            if (IsToggledOnLayoutOnly || IsToggled)
                text += "  (" + AppResources.Selected + ")";
            return text;
        }
    }
}
