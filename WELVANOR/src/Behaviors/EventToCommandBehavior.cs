/*
 * Turns a view event into a command call. OnAttachedTo finds the event named by EventName through
 * reflection, binds the private OnEvent to it and mirrors the view's binding context. OnEvent asks
 * GetCommandParameter for the argument and runs Command when CanExecute allows. OnDetachingFrom
 * removes the handler and the context subscription.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace WELVANOR.Behaviors
{
    /// <summary>
    /// Runs a command when the view raises the named event. The command gets CommandParameter
    /// when one is set, else the event's arguments, passed through Converter when one is set.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));
        public static readonly BindableProperty ConverterProperty = BindableProperty.Create(nameof(Converter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public IValueConverter Converter { get => (IValueConverter)GetValue(ConverterProperty); set => SetValue(ConverterProperty, value); }

        protected View AssociatedObject { get; private set; }
        EventInfo eventInfo;
        Delegate handler;

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;
            // Behaviors don't inherit the view's binding context, so it is copied here and kept in
            // step by OnBindingContextChanged; without it, bindings on Command would have no
            // source.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;

            // EventName must be set before the behavior is attached; a name the view's type
            // doesn't expose throws here.
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName) ?? throw new ArgumentException($"{nameof(EventToCommandBehavior)}: no event '{EventName}'");
            var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            // OnEvent takes two object parameters, so the one method fits any handler type whose
            // sender and arguments are reference types.
            handler = method.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // eventInfo is still null if attaching threw before the event was found.
            eventInfo?.RemoveEventHandler(bindable, handler);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            AssociatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        void OnBindingContextChanged(object sender, EventArgs e) => BindingContext = AssociatedObject.BindingContext;

        void OnEvent(object sender, object eventArgs)
        {
            if (Command == null)
                return;

            var parameter = GetCommandParameter(eventArgs);
            // CanExecute gets the same parameter as Execute, so a command can refuse a given
            // argument.
            if (Command.CanExecute(parameter))
                Command.Execute(parameter);
        }

        protected virtual object GetCommandParameter(object eventArgs)
        {
            // A set CommandParameter wins. The event's arguments reach the command only when it is
            // null, passed through Converter if there is one, and the converter gets no parameter
            // or culture.
            if (CommandParameter != null)
                return CommandParameter;
            return Converter != null ? Converter.Convert(eventArgs, typeof(object), null, null) : eventArgs;
        }
    }
}
