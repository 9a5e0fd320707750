/*
 * Null gives 0. Math.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4. ConvertBack
 * hands the value back unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace WELVANOR.Converters
{
    public class ToIntegerConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value == null ? 0 : (int)Math.Round(System.Convert.ToDouble(value));

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }
}
