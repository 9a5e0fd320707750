/*
 * Colours a queue state: Available and Busy each have their own colour, and every other state or
 * null shows gray.
 */
using System;
using System.Globalization;
using WELVANOR.Models;
using Xamarin.Forms;

namespace WELVANOR.Converters
{
    public class QueueStateColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value as QueueState?)
            {
                case QueueState.Available:
                    return Color.FromHex("#4CAF50");
                // Busy uses the same code as the busy phone and employee states.
                case QueueState.Busy:
                    return Color.FromHex("#F44336");
                default:
                    return Color.Gray;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
