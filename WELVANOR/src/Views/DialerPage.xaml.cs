/*
 * Builds the dialer screen in code: InitializeComponent registers page resources, sets a
 * DialerViewModel as binding context, then fills a ten-row, five-column grid with the number and
 * name labels, a digit keypad, contacts, call and delete controls, and three activity indicators.
 * Controls act through bindings to view-model commands and properties or to app-level resources
 * fetched by FindStaticResource. Keypad buttons come from CreateDigitButton and share one style
 * whose margin is chosen per platform.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

using WELVANOR.Converters;
using WELVANOR.ExtendedControls;
using WELVANOR.ViewModels;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DialerPage : BasePage
    {
        Grid mainGrid;
        Label dialledNumberLabel, dailledNameLabel;
        Button button00, button01, button02, button03, button04, button05, button06, button07, button08, button09;
        ExtendedButton contactsButton, callButton;

        public DialerPage()
        {
            // Calls the private builder below, so the page's layout and binding context both exist
            // before the constructor returns.
            InitializeComponent();
        }

        /// <summary>
        /// The page resources must be added before any FindStaticResource call that needs them,
        /// because "digitButtonStyle" and "phoneDesc" are looked up later in this method.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("phoneDesc", new MivonixemDescriptionConverter());

            var digitButtonStyle = new Style(typeof(Button));
            digitButtonStyle.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = new Binding("Value", source: FindStaticResource("ScreenWRatio33")) });
            digitButtonStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("SecondaryTextColor") });
            digitButtonStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("LightTernaryTextColor") });
            digitButtonStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = GetDigitButtonMargin() });
            digitButtonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = new Binding("Value", source: FindStaticResource("ScreenWRatio75")) });
            digitButtonStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = new Binding("Value", source: FindStaticResource("ScreenWRatio75")) });
            digitButtonStyle.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = new Binding("HalfValue", source: FindStaticResource("ScreenWRatio75")) });
            digitButtonStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            Resources.Add("digitButtonStyle", digitButtonStyle);

            Title = (string)new TranslateExtension { Text = "Dialer" }.ProvideValue(null);
            BindingContext = new DialerViewModel();

            mainGrid = new Grid { RowSpacing = 0 };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            dialledNumberLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.HeadTruncation
            };
            Grid.SetRow(dialledNumberLabel, 1);
            Grid.SetColumn(dialledNumberLabel, 0);
            Grid.SetColumnSpan(dialledNumberLabel, 5);
            dialledNumberLabel.SetBinding(Label.FontSizeProperty, new Binding("Value", source: FindStaticResource("ScreenWRatio53")));
            dialledNumberLabel.SetBinding(Label.TextProperty, new Binding("DialedNumber", stringFormat: " {0}"));
            dialledNumberLabel.SetDynamicResource(Label.TextColorProperty, "DarkColor");
            mainGrid.Children.Add(dialledNumberLabel);

            dailledNameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = (Style)FindStaticResource("Label13Style")
            };
            Grid.SetRow(dailledNameLabel, 2);
            Grid.SetColumn(dailledNameLabel, 0);
            Grid.SetColumnSpan(dailledNameLabel, 5);
            dailledNameLabel.SetBinding(Label.FontSizeProperty, new Binding("Value", source: FindStaticResource("ScreenWRatio16")));
            dailledNameLabel.SetBinding(Label.TextProperty, new Binding("DialedNumber", converter: (IValueConverter)FindStaticResource("phoneDesc"), stringFormat: " {0}"));
            mainGrid.Children.Add(dailledNameLabel);

            var initializingIndicator = new ActivityIndicator { Style = (Style)FindStaticResource("IndicatorStyle2") };
            Grid.SetColumnSpan(initializingIndicator, 5);
            Grid.SetRowSpan(initializingIndicator, 3);
            initializingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsAsteriskInitializing", source: FindStaticResource("AppInitializer")));
            initializingIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAsteriskInitializing", source: FindStaticResource("AppInitializer")));
            mainGrid.Children.Add(initializingIndicator);

            button01 = CreateDigitButton("1", 4, 1);
            mainGrid.Children.Add(button01);
            button02 = CreateDigitButton("2", 4, 2);
            mainGrid.Children.Add(button02);
            button03 = CreateDigitButton("3", 4, 3);
            mainGrid.Children.Add(button03);
            button04 = CreateDigitButton("4", 5, 1);
            mainGrid.Children.Add(button04);
            button05 = CreateDigitButton("5", 5, 2);
            mainGrid.Children.Add(button05);
            button06 = CreateDigitButton("6", 5, 3);
            mainGrid.Children.Add(button06);
            button07 = CreateDigitButton("7", 6, 1);
            mainGrid.Children.Add(button07);
            button08 = CreateDigitButton("8", 6, 2);
            mainGrid.Children.Add(button08);
            button09 = CreateDigitButton("9", 6, 3);
            mainGrid.Children.Add(button09);
            button00 = CreateDigitButton("0", 7, 2);
            mainGrid.Children.Add(button00);

            contactsButton = new ExtendedButton
            {
                BackgroundColor = Color.FromRgb(112, 146, 190),
                Style = (Style)FindStaticResource("digitButtonStyle"),
                Text = "\uF064"
            };
            Grid.SetRow(contactsButton, 8);
            Grid.SetColumn(contactsButton, 1);
            contactsButton.SetBinding(Button.CommandProperty, "OpenLocalContactsCommand");
            contactsButton.SetValue(ExtendedButton.ExtendedFontFamilyProperty, ExtendedFontFamily.Fontello);
            contactsButton.SetBinding(Button.FontSizeProperty, new Binding("Value", source: FindStaticResource("ScreenWRatio28")));
            contactsButton.SetDynamicResource(Button.TextColorProperty, "LightTernaryTextColor");
            mainGrid.Children.Add(contactsButton);

            callButton = new ExtendedButton
            {
                AutomationId = "buttonCall",
                BackgroundColor = Color.FromRgb(118, 214, 114),
                Style = (Style)FindStaticResource("digitButtonStyle"),
                Text = "\uE84A",
                TextColor = Color.WhiteSmoke
            };
            Grid.SetRow(callButton, 8);
            Grid.SetColumn(callButton, 2);
            callButton.SetBinding(Button.CommandProperty, "PlacePhoneCallCommand");
            callButton.SetValue(ExtendedButton.ExtendedFontFamilyProperty, ExtendedFontFamily.Fontello);
            callButton.SetBinding(Button.FontSizeProperty, new Binding("Value", source: FindStaticResource("ScreenWRatio36")));
            callButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsBusy", converter: (IValueConverter)FindStaticResource("InverseBoolean")));
            mainGrid.Children.Add(callButton);

            var deleteBackgroundLabel = new ExtendedLabel
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "\uE8A3",
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(deleteBackgroundLabel, 8);
            Grid.SetColumn(deleteBackgroundLabel, 3);
            deleteBackgroundLabel.SetBinding(ExtendedLabel.CommandProperty, "OmitLastDigitCommand");
            deleteBackgroundLabel.SetValue(ExtendedLabel.ExtendedFontFamilyProperty, ExtendedFontFamily.Fontello);
            deleteBackgroundLabel.SetBinding(Label.FontSizeProperty, new Binding("Value", source: FindStaticResource("ScreenWRatio30")));
            deleteBackgroundLabel.SetValue(ExtendedLabel.IsClickableProperty, true);
            deleteBackgroundLabel.SetDynamicResource(Label.TextColorProperty, "LightTernaryTextColor");
            mainGrid.Children.Add(deleteBackgroundLabel);

            var deleteIconLabel = new ExtendedLabel
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "\uE8A5",
                TranslationX = 2.5,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(deleteIconLabel, 8);
            Grid.SetColumn(deleteIconLabel, 3);
            deleteIconLabel.SetBinding(ExtendedLabel.CommandProperty, "OmitLastDigitCommand");
            deleteIconLabel.SetValue(ExtendedLabel.ExtendedFontFamilyProperty, ExtendedFontFamily.Fontello);
            deleteIconLabel.SetBinding(Label.FontSizeProperty, new Binding("Value", source: FindStaticResource("ScreenWRatio19")));
            deleteIconLabel.SetValue(ExtendedLabel.IsClickableProperty, true);
            deleteIconLabel.SetDynamicResource(Label.TextColorProperty, "DarkTernaryTextColor");
            mainGrid.Children.Add(deleteIconLabel);

            var busyIndicator = new ActivityIndicator { Style = (Style)FindStaticResource("IndicatorStyle") };
            Grid.SetRowSpan(busyIndicator, 10);
            Grid.SetColumnSpan(busyIndicator, 5);
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            mainGrid.Children.Add(busyIndicator);

            var transferIndicator = new ActivityIndicator { Style = (Style)FindStaticResource("IndicatorStyle") };
            Grid.SetRowSpan(transferIndicator, 10);
            Grid.SetColumnSpan(transferIndicator, 5);
            transferIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("TransfercallHandler.TransfercallPagesAppearingFlag", source: FindStaticResource("Locator")));
            transferIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("TransfercallHandler.TransfercallPagesAppearingFlag", source: FindStaticResource("Locator")));
            mainGrid.Children.Add(transferIndicator);

            Content = mainGrid;
        }

        private Button CreateDigitButton(string digit, int row, int column)
        {
            // The digit is both the label and the command parameter, so TappedDigitsCommand
            // receives exactly the text shown.
            var button = new Button
            {
                CommandParameter = digit,
                Style = (Style)FindStaticResource("digitButtonStyle"),
                Text = digit
            };
            Grid.SetRow(button, row);
            Grid.SetColumn(button, column);
            // The path resolves against the DialerViewModel that the button inherits as binding
            // context once it is added to mainGrid.
            button.SetBinding(Button.CommandProperty, "TappedDigitsCommand");
            return button;
        }

        /// <summary>
        /// Platforms other than Android, iOS and UWP get a zero margin.
        /// </summary>
        private static Thickness GetDigitButtonMargin()
        {
            // Thickness(horizontal, vertical): Android gets 9 left and right and 5 top and bottom,
            // while iOS and UWP get 10 and 6.
            if (Device.RuntimePlatform == Device.Android)
                return new Thickness(9, 5);
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.UWP)
                return new Thickness(10, 6);
            return new Thickness();
        }

        /// <summary>
        /// Looks up the page's own resources first, then the application's, so a page key shadows
        /// an app-wide key of the same name. Throws KeyNotFoundException instead of returning null,
        /// so a misspelt key fails when the page is built.
        /// </summary>
        private object FindStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException(string.Format("StaticResource not found for key {0}", key));
        }
    }
}
