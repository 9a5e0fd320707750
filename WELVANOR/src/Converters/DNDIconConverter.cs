using System;
using System.Globalization;
using WELVANOR.Models;
using Xamarin.Forms;

namespace WELVANOR.Converters
{
    /// <summary>
    /// A phone's state glyph: a minus circle for DND, else a circle.
    /// </summary>
    public class DNDIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value as MivonixemState? == MivonixemState.DND ? "\uf056" : "\uf111";

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
