using System;
using System.Globalization;
using Xamarin.Forms;

namespace WELVANOR.Converters
{
    /// <summary>
    /// True sizes a row to its content; false hides it.
    /// </summary>
    public class BooleanToGridLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b ? GridLength.Auto : new GridLength(0);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
