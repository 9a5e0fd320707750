/*
 * Picks a font glyph for a call-history entry: one for Outgoing, a shared one for Missed and
 * Rejected, and a third for any other direction or null.
 */
using System;
using System.Globalization;
using WELVANOR.Models;
using Xamarin.Forms;

namespace WELVANOR.Converters
{
    /// <summary>
    /// The call direction's arrow glyph.
    /// </summary>
    public class CallHistoryStateIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value as CallHistoryStateDirection?)
            {
                case CallHistoryStateDirection.Outgoing:
                    return "\ue83d";
                // Missed and Rejected share a glyph, just as they share a colour in
                // CallHistoryStateColorConverter.
                case CallHistoryStateDirection.Missed:
                case CallHistoryStateDirection.Rejected:
                    return "\ue83e";
                default:
                    return "\ue83c";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
