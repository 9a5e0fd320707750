/*
 * Names a phone state in the app language from AppResources. Hold and MusicHold read as Speaking,
 * CalendarBusy as Busy and Paused as Pause. Offline has its own text, while null or any state
 * without a case reads Unknown.
 */
using System;
using System.Globalization;
using WELVANOR.Models;
using WELVANOR.Resx;
using Xamarin.Forms;

namespace WELVANOR.Converters
{
    public class MivonixemStateTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value as MivonixemState?)
            {
                // The three in-call states share one label, as they share a colour in
                // MivonixemStateColorConverter.
                case MivonixemState.Speaking:
                case MivonixemState.Hold:
                case MivonixemState.MusicHold:
                    return AppResources.Speaking;
                case MivonixemState.Ringing:
                    return AppResources.Ringing;
                case MivonixemState.DND:
                    return AppResources.DoNotDisturb;
                case MivonixemState.Paused:
                    return AppResources.Pause;
                case MivonixemState.CalendarBusy:
                    return AppResources.Busy;
                case MivonixemState.Online:
                    return AppResources.Online;
                case MivonixemState.Offline:
                    return AppResources.Offline;
                default:
                    return AppResources.Unknown;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
