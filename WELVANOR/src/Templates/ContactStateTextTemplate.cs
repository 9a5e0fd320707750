/*
 * A Label that shows one status text chosen from two bindable states. An Available employee shows
 * the converted MivonixemState; any other employee state shows its own converted text. Both change
 * callbacks apply this rule, so Text ends up the same whichever property is set first.
 */
using WELVANOR.Converters;
using WELVANOR.Models;
using System;
using Xamarin.Forms;

namespace WELVANOR.Templates
{
    public class ContactStateTextTemplate : Label
    {
        /// <summary>
        /// Defaults to Unknown, and the callback does not fire while the value stays unchanged, so
        /// Text remains unset until some other state is assigned.
        /// </summary>
        public static readonly BindableProperty EmployeeStateProperty = BindableProperty.Create(nameof(EmployeeState), typeof(EmployeeState), typeof(ContactStateTextTemplate), EmployeeState.Unknown, BindingMode.TwoWay, null, EmployeeStatePropertyChanged);
        public EmployeeState EmployeeState
        {
            get { return (EmployeeState)GetValue(EmployeeStateProperty); }
            set { SetValue(EmployeeStateProperty, value); }
        }

        static void EmployeeStatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue == null)
                return;

            var template = (ContactStateTextTemplate)bindable;
            var state = (EmployeeState)newValue;

            // The callback runs after the new value is stored, so this read already sees the new
            // state.
            if (template.EmployeeState != EmployeeState.Available)
                template.Text = new EmployeeStateTextConverter().Convert(state, typeof(string), null, null) as string;
            else
                template.Text = new MivonixemStateTextConverter().Convert(template.MivonixemState, typeof(string), null, null) as string;
        }

        public static readonly BindableProperty MivonixemStateProperty = BindableProperty.Create(nameof(MivonixemState), typeof(MivonixemState), typeof(ContactStateTextTemplate), MivonixemState.Unknown, BindingMode.TwoWay, null, MivonixemStatePropertyChanged);
        public MivonixemState MivonixemState
        {
            get { return (MivonixemState)GetValue(MivonixemStateProperty); }
            set { SetValue(MivonixemStateProperty, value); }
        }

        static void MivonixemStatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue == null)
                return;

            var template = (ContactStateTextTemplate)bindable;

            // While the employee is not Available, the employee text takes precedence, so this
            // change is ignored; the EmployeeState callback picks it up once the employee becomes
            // Available.
            if (template.EmployeeState == EmployeeState.Available)
            {
                var state = (MivonixemState)newValue;

                template.Text = new MivonixemStateTextConverter().Convert(state, typeof(string), null, null) as string;
            }
        }
    }
}
