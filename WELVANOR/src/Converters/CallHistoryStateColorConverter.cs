/*
 * Colours a call-history entry by its direction: Missed and Rejected take the soft red, and every
 * other direction and null take the icon colour. Both colours are read through RA.C on each
 * conversion.
 */
using System;
using System.Globalization;
using WELVANOR.Models;
using Xamarin.Forms;

namespace WELVANOR.Converters
{
    /// <summary>
    /// Missed and rejected calls show red.
    /// </summary>
    public class CallHistoryStateColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value goes to the default branch.
            switch (value as CallHistoryStateDirection?)
            {
                case CallHistoryStateDirection.Missed:
                case CallHistoryStateDirection.Rejected:
                    return RA.C.SoftRedColor;
                default:
                    return RA.C.IconColor;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
