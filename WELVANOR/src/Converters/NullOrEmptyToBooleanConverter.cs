using System;
using System.Globalization;
using Xamarin.Forms;

namespace WELVANOR.Converters
{
    /// <summary>
    /// True when the text holds something, so a view shows only with content.
    /// </summary>
    public class NullOrEmptyToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !string.IsNullOrEmpty(value as string);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
