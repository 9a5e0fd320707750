/*
 * Colours a phone state with the same four codes as EmployeeStateColorConverter. Online stands
 * alone; Speaking, Hold, MusicHold and DND share a colour; Ringing goes with Paused; CalendarBusy
 * stands alone.
 */
using System;
using System.Globalization;
using WELVANOR.Models;
using Xamarin.Forms;

namespace WELVANOR.Converters
{
    public class MivonixemStateColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value as MivonixemState?)
            {
                case MivonixemState.Online:
                    return Color.FromHex("#4CAF50");
                case MivonixemState.Speaking:
                case MivonixemState.Hold:
                case MivonixemState.MusicHold:
                // DND shares the in-call colour, so only the state text tells them apart.
                case MivonixemState.DND:
                    return Color.FromHex("#F44336");
                case MivonixemState.Ringing:
                case MivonixemState.Paused:
                    return Color.FromHex("#FF9800");
                case MivonixemState.CalendarBusy:
                    return Color.FromHex("#9C27B0");
                // Offline, any state without a case above, and null all show gray.
                default:
                    return Color.Gray;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
