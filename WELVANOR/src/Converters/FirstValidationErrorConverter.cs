/*
 * Shows the first message of a string sequence bound from a validation. Null, an empty sequence or
 * a value that isn't a string sequence each give an empty string.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace WELVANOR.Converters
{
    /// <summary>
    /// The first of a validation's errors, or nothing.
    /// </summary>
    public class FirstValidationErrorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as IEnumerable<string>)?.FirstOrDefault() ?? string.Empty;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
