/*
 * Colours a socket connection state. Connected and Online both count as up, Failed has its own
 * colour, and every other state or null shows gray, matching the Offline text that
 * SocketConnectionStateDescriptionConverter gives them.
 */
using System;
using System.Globalization;
using WELVANOR.Services;
using Xamarin.Forms;

namespace WELVANOR.Converters
{
    public class SocketConnectionStateColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value as SocketConnectionState?)
            {
                case SocketConnectionState.Connected:
                case SocketConnectionState.Online:
                    return Color.FromHex("#4CAF50");
                case SocketConnectionState.Failed:
                    return Color.FromHex("#F44336");
                default:
                    return Color.Gray;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
