/*
 * Builds the page's layout in code, with a header toolbar and a scrolling body that is bound to a
 * new HLRViewModel. The body has three sections, headed "NoAnswer", "Busy" and "DoNotDisturb_DND",
 * each holding a number entry, a validation error label, a description label and a footer. One
 * view-model property name drives each section's helpers, which derive from it the bound value,
 * the "<name>ValidationProperty" validation members and the validation command parameter. A
 * spinner spanning both grid rows shows over everything while IsBusy is true.
 */
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.StyleSheets;
using Xamarin.Forms.Xaml;
using WELVANOR.Behaviors;
using WELVANOR.Converters;
using WELVANOR.EffectProviders;
using WELVANOR.ExtendedControls;
using WELVANOR.Templates;
using WELVANOR.ViewModels;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HLRPage : BasePage
    {
        BackToolbarTemplate backtoolbar;
        ActivityIndicator spinner;

        public HLRPage()
        {
            InitializeComponent ();
        }

        /// <summary>
        /// Resources are filled first because every later FindStaticResource call depends on them,
        /// and CreateExtensionEntry needs "HLREntryStyle" to exist already. Bindings set before
        /// BindingContext is assigned still resolve once the view model is attached. In the
        /// no-answer section, the timeout entry and the stepper both bind to TimeOut, and the
        /// stepper limits it to 10–60 in steps of 1.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            Resources = resources;
            resources.Add("phoneDesc", new MivonixemDescriptionConverter());
            resources.Add("ValidationErrorConverter", new FirstValidationErrorConverter());
            resources.Add(StyleSheet.FromResource("Styles/HLRPage.css", typeof(HLRPage).GetTypeInfo().Assembly));

            var entryStyle = new Style(typeof(Entry))
            {
                BasedOn = (Style)FindStaticResource("ValidatableNumericEntryStyle")
            };
            entryStyle.Setters.Add(new Setter { Property = Entry.PlaceholderProperty, Value = Translate("NumberToForwardTo") });
            entryStyle.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = new Binding("IsHLREnabled") });
            resources.Add("HLREntryStyle", entryStyle);

            SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackgroundColor"));
            SetBinding(BasePage.BackButtonCommandProperty, new Binding("BackCommand"));
            BindingContext = new HLRViewModel();

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            backtoolbar = new BackToolbarTemplate { StyleId = "backtoolbar" };
            backtoolbar.SetBinding(BackToolbarTemplate.CommandProperty, new Binding("BackCommand"));
            backtoolbar.Text = (string)Translate("HLR");
            grid.Children.Add(backtoolbar);

            var scrollView = new ScrollView();
            Grid.SetRow(scrollView, 1);

            var body = new FlexLayout { StyleClass = new List<string> { "body" } };

            var notEnabledLabel = new ExtendedLabel();
            notEnabledLabel.SetBinding(ExtendedLabel.CommandProperty, new Binding("ContactSupportCommand", source: FindStaticResource("Locator")));
            FlexLayout.SetAlignSelf(notEnabledLabel, FlexAlignSelf.Stretch);
            notEnabledLabel.SetBinding(Label.FontSizeProperty, new Binding("Value", source: FindStaticResource("ScreenWRatio16")));
            notEnabledLabel.HorizontalTextAlignment = TextAlignment.Center;
            notEnabledLabel.SetValue(ExtendedLabel.IsClickableProperty, true);
            notEnabledLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("NotEnabledTextVisibility"));
            notEnabledLabel.Text = (string)Translate("HLRNotEnabledMessage");
            notEnabledLabel.TextColor = Color.Red;
            body.Children.Add(notEnabledLabel);

            var notEnabledSeparator = CreateSeparator();
            notEnabledSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("NotEnabledTextVisibility"));
            body.Children.Add(notEnabledSeparator);

            var noAnswerTitle = new Label { HorizontalTextAlignment = TextAlignment.Center };
            ApplyTitle(noAnswerTitle, "NoAnswer");
            body.Children.Add(noAnswerTitle);
            body.Children.Add(CreateValidationErrorLabel("UnavailExtension"));
            body.Children.Add(CreateExtensionEntry("UnavailExtension"));
            body.Children.Add(CreatePhoneDescriptionLabel("UnavailExtension"));

            var timeOutLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5d
            };

            var timeOutLabel = new Label { Style = (Style)FindStaticResource("LightLabel15Style") };
            timeOutLabel.SetBinding(Label.TextProperty, new Binding(".", source: Translate("TimeOut"), stringFormat: " {0}:"));
            timeOutLabel.VerticalOptions = LayoutOptions.FillAndExpand;
            timeOutLabel.VerticalTextAlignment = TextAlignment.Center;
            timeOutLayout.Children.Add(timeOutLabel);

            var timeOutEntry = new Entry { StyleId = "TimeOut", Margin = new Thickness(0d, 0d, 5d, 0d) };
            timeOutEntry.SetBinding(Entry.FontSizeProperty, new Binding("Value", source: FindStaticResource("ScreenWRatio16")));
            timeOutEntry.SetBinding(Entry.TextProperty, new Binding("TimeOut"));
            timeOutEntry.SetBinding(VisualElement.WidthRequestProperty, new Binding("Value", source: FindStaticResource("ScreenWRatio52")));
            timeOutLayout.Children.Add(timeOutEntry);

            var timeOutStepper = new Stepper { Increment = 1d };
            timeOutStepper.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsHLREnabled"));
            timeOutStepper.Maximum = 60d;
            timeOutStepper.Minimum = 10d;
            timeOutStepper.SetBinding(Stepper.ValueProperty, new Binding("TimeOut"));
            timeOutLayout.Children.Add(timeOutStepper);

            body.Children.Add(timeOutLayout);
            body.Children.Add(CreateFooterLabel("HLRNoAnswerDescription"));
            body.Children.Add(CreateSeparator());

            var busyTitle = new Label();
            ApplyTitle(busyTitle, "Busy");
            body.Children.Add(busyTitle);
            body.Children.Add(CreateValidationErrorLabel("BusyExtension"));
            body.Children.Add(CreateExtensionEntry("BusyExtension"));
            body.Children.Add(CreatePhoneDescriptionLabel("BusyExtension"));
            body.Children.Add(CreateFooterLabel("HLRBusyDescription"));
            body.Children.Add(CreateSeparator());

            var doNotDisturbTitle = new Label();
            ApplyTitle(doNotDisturbTitle, "DoNotDisturb_DND");
            body.Children.Add(doNotDisturbTitle);
            var doNotDisturbErrorLabel = CreateValidationErrorLabel("DNDExtension");
            doNotDisturbErrorLabel.SetDynamicResource(Label.TextColorProperty, "EntryControlValidationErrorColor");
            body.Children.Add(doNotDisturbErrorLabel);
            body.Children.Add(CreateExtensionEntry("DNDExtension"));
            body.Children.Add(CreatePhoneDescriptionLabel("DNDExtension"));
            body.Children.Add(CreateFooterLabel("HLRDoNotDisturbDescription"));

            scrollView.Content = body;
            grid.Children.Add(scrollView);

            spinner = new ActivityIndicator { StyleId = "spinner" };
            Grid.SetRowSpan(spinner, 2);
            spinner.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy"));
            spinner.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
            spinner.Style = (Style)FindStaticResource("IndicatorStyle");
            grid.Children.Add(spinner);

            Content = grid;
        }

        /// <summary>
        /// Gives a section heading the shared bold title style plus the "title" CSS class from
        /// HLRPage.css; the text is looked up by translation key, not shown as passed.
        /// </summary>
        private void ApplyTitle(Label label, string textKey)
        {
            label.Style = (Style)FindStaticResource("BoldLabel16Style");
            label.StyleClass = new List<string> { "title" };
            label.Text = (string)Translate(textKey);
        }

        private SeparatorTemplate CreateSeparator()
        {
            var separator = new SeparatorTemplate();
            // Stretch makes the separator fill the cross axis of the body FlexLayout instead of
            // keeping its own size.
            FlexLayout.SetAlignSelf(separator, FlexAlignSelf.Stretch);
            return separator;
        }

        private Label CreateValidationErrorLabel(string propertyName)
        {
            var label = new Label();
            // The path is built from the property name, so the view model must expose e.g.
            // "BusyExtensionValidationProperty" with Errors and IsValid members, or the binding
            // silently shows nothing.
            label.SetBinding(Label.TextProperty, new Binding(propertyName + "ValidationProperty.Errors", converter: (IValueConverter)FindStaticResource("ValidationErrorConverter")));
            label.Style = (Style)FindStaticResource("ValidationErrorLabelStyle");

            // The label stays visible until IsValid is true, so it still shows while IsValid is
            // null or unresolved; the converter is expected to return empty text then.
            var validTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding(propertyName + "ValidationProperty.IsValid"),
                Value = "True"
            };
            validTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            label.Triggers.Add(validTrigger);
            return label;
        }

        private Entry CreateExtensionEntry(string propertyName)
        {
            // The StyleId takes the property name, such as "BusyExtension". The shared style
            // supplies the translated placeholder and binds IsEnabled to IsHLREnabled, so all
            // three entries are enabled or disabled together.
            var entry = new Entry { StyleId = propertyName, Style = (Style)FindStaticResource("HLREntryStyle") };
            // TwoWay so typed text reaches the view model before TextChanged fires the validation
            // command below.
            entry.SetBinding(Entry.TextProperty, new Binding(propertyName, BindingMode.TwoWay));

            var validateBehavior = new EventToCommandBehavior();
            validateBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "TextChanged");
            validateBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("ValidateExtensionNumberCommand"));
            // The property name is the parameter, letting one command validate whichever of the
            // three entries changed.
            validateBehavior.SetValue(EventToCommandBehavior.CommandParameterProperty, propertyName);
            entry.Behaviors.Add(validateBehavior);

            // Only the underline colour changes on error; the resource is dynamic so theme changes
            // apply without rebuilding the trigger.
            var invalidTrigger = new DataTrigger(typeof(Entry))
            {
                Binding = new Binding(propertyName + "ValidationProperty.IsValid"),
                Value = "False"
            };
            invalidTrigger.Setters.Add(new Setter
            {
                Property = EntryBaseLine.LineColorProperty,
                Value = new DynamicResource("EntryControlValidationErrorColor")
            });
            entry.Triggers.Add(invalidTrigger);
            return entry;
        }

        private Label CreatePhoneDescriptionLabel(string propertyName)
        {
            // The element style and the "label" CSS class from HLRPage.css both apply to this
            // label.
            var label = new Label
            {
                Style = (Style)FindStaticResource("LightLabel13Style"),
                StyleClass = new List<string> { "label" }
            };
            // The "phoneDesc" converter turns the entered number into the text shown, and the
            // label refreshes whenever that view-model property changes.
            label.SetBinding(Label.TextProperty, new Binding(propertyName, converter: (IValueConverter)FindStaticResource("phoneDesc")));
            return label;
        }

        private Label CreateFooterLabel(string textKey)
        {
            // The text is translated once, here at construction.
            return new Label
            {
                Style = (Style)FindStaticResource("FooterTextStyle"),
                StyleClass = new List<string> { "label" },
                Text = (string)Translate(textKey)
            };
        }

        /// <summary>
        /// Page resources win over application resources, so "HLREntryStyle" and the converters
        /// added above shadow any same-named app keys; a missing key in both throws
        /// KeyNotFoundException.
        /// </summary>
        private object FindStaticResource(string key)
        {
            // The null check lets lookups fall through to application resources when the page has
            // no dictionary of its own.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Each call creates a new extension instance, so repeated keys are translated again on
        /// every call rather than cached.
        /// </summary>
        private static object Translate(string key)
        {
            // ProvideValue is called with no service provider, so the extension must not depend on
            // one.
            return new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
