using System;
using System.Globalization;
using Xamarin.Forms;

namespace WELVANOR.Converters
{
    /// <summary>
    /// Hands a list event's item to a command: the selected item, or the tapped one.
    /// </summary>
    public class SelectedItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case SelectedItemChangedEventArgs selected:
                    return selected.SelectedItem;
                case ItemTappedEventArgs tapped:
                    return tapped.Item;
                default:
                    return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
