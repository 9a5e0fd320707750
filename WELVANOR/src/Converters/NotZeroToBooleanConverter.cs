using System;
using System.Globalization;
using Xamarin.Forms;

namespace WELVANOR.Converters
{
    /// <summary>
    /// True for a number other than zero.
    /// </summary>
    public class NotZeroToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null && System.Convert.ToDouble(value) != 0;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
