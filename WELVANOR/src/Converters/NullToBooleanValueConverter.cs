using System;
using System.Globalization;
using Xamarin.Forms;

namespace WELVANOR.Converters
{
    /// <summary>
    /// True when a value is there (a string must hold text).
    /// </summary>
    public class NullToBooleanValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is string text ? text.Length > 0 : value != null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
