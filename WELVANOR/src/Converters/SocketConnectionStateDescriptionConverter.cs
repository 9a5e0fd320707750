/*
 * Describes a socket connection state in the app language. Connected and Online both read Online,
 * Failed reads Failed, and every other state or null reads Offline. The groups match
 * SocketConnectionStateColorConverter case for case.
 */
using System;
using System.Globalization;
using WELVANOR.Resx;
using WELVANOR.Services;
using Xamarin.Forms;

namespace WELVANOR.Converters
{
    public class SocketConnectionStateDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value as SocketConnectionState?)
            {
                case SocketConnectionState.Connected:
                case SocketConnectionState.Online:
                    return AppResources.Online;
                case SocketConnectionState.Failed:
                    return AppResources.Failed;
                default:
                    return AppResources.Offline;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
