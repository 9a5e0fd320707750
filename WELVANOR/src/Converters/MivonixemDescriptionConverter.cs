using System;
using System.Globalization;
using Xamarin.Forms;

namespace WELVANOR.Converters
{
    /// <summary>
    /// A number or extension to the name of the contact it belongs to, or nothing.
    /// </summary>
    public class MivonixemDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return RA.L?.ContactsViewModel?.Contacts?.FindMivonixem(value?.ToString())?.Parent?.Name ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
