/*
 * Colours an employee state and accepts either the enum itself or any number or numeric string
 * convertible to int. The states fall into five colour groups; null or an undefined number shows
 * gray.
 */
using System;
using System.Globalization;
using WELVANOR.Models;
using Xamarin.Forms;

namespace WELVANOR.Converters
{
    public class EmployeeStateColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return Color.Gray;
            // A non-enum value is converted with Convert.ToInt32 and then cast, so 2.6 first
            // becomes 3; a value with no such conversion throws here.
            switch (value is EmployeeState s ? s : (EmployeeState)System.Convert.ToInt32(value))
            {
                case EmployeeState.Available:
                    return Color.FromHex("#4CAF50");
                case EmployeeState.Busy:
                case EmployeeState.BusyOut:
                case EmployeeState.Meeting:
                    return Color.FromHex("#F44336");
                case EmployeeState.Break:
                case EmployeeState.Lunch:
                    return Color.FromHex("#FF9800");
                case EmployeeState.VacationFree:
                case EmployeeState.Sick:
                case EmployeeState.GoneHome:
                    return Color.FromHex("#9C27B0");
                case EmployeeState.Other:
                case EmployeeState.Specify:
                    return Color.FromHex("#2196F3");
                // A number that matches no named state lands here.
                default:
                    return Color.Gray;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
