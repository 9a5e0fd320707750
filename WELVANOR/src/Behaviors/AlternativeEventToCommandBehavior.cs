using System.Reflection;
using Xamarin.Forms;

namespace WELVANOR.Behaviors
{
    /// <summary>
    /// As EventToCommandBehavior, but with IsCommandParameterSelfProperty the command gets the
    /// view's own property that CommandParameter names (e.g. a slider's Value).
    /// </summary>
    public class AlternativeEventToCommandBehavior : EventToCommandBehavior
    {
        public static readonly BindableProperty IsCommandParameterSelfPropertyProperty = BindableProperty.Create(nameof(IsCommandParameterSelfProperty), typeof(bool), typeof(AlternativeEventToCommandBehavior), false);

        public bool IsCommandParameterSelfProperty { get => (bool)GetValue(IsCommandParameterSelfPropertyProperty); set => SetValue(IsCommandParameterSelfPropertyProperty, value); }

        protected override object GetCommandParameter(object eventArgs)
        {
            if (IsCommandParameterSelfProperty && CommandParameter is string propertyName)
                return AssociatedObject.GetType().GetRuntimeProperty(propertyName)?.GetValue(AssociatedObject);
            return base.GetCommandParameter(eventArgs);
        }
    }
}
