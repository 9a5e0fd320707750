using System;
using System.Globalization;
using WELVANOR.Models;
using WELVANOR.Resx;
using Xamarin.Forms;

namespace WELVANOR.Converters
{
    /// <summary>
    /// An employee state (or its number) to its text, and a text back to the state it names; any
    /// other text, such as Cancel, gives Unknown.
    /// </summary>
    public class EmployeeStateTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;
            var state = value is EmployeeState s ? s : (EmployeeState)System.Convert.ToInt32(value);
            return AppResources.ResourceManager.GetString(state.ToString(), AppResources.Culture) ?? state.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            foreach (EmployeeState state in Enum.GetValues(typeof(EmployeeState)))
            {
                if (Equals(Convert(state, typeof(string), null, culture), value))
                    return state;
            }
            return EmployeeState.Unknown;
        }
    }
}
