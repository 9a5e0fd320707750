using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WELVANOR.Models;
using Xamarin.Forms;

namespace WELVANOR.Converters
{
    /// <summary>
    /// A contact's phones to the one whose state the contact shows: the most telling state first
    /// (speaking, ringing, hold, DND, pause ... offline, unknown, in the enum's order), then the
    /// default phone, then an extension before a mobile.
    /// </summary>
    public class PrioritizedMivonixemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as IEnumerable<Mivonixem>)?
                .OrderBy(x => x.State)
                .ThenByDescending(x => x.IsDefault)
                .ThenByDescending(x => x.PhoneType == PhoneType.Extension)
                .FirstOrDefault();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
