using Xamarin.Forms;

namespace WELVANOR.ExtendedControls
{
    /// <summary>
    /// Custom control for navigation link
    /// </summary>
    public class LabelButton : ExtendedStackLayout
    {
        #region - Private Fields -

        /// <summary>
        /// Internal label
        /// </summary>
        private ExtendedLabel label;

        #endregion

        #region - Constructors -

        /// <summary>
        /// Constructor
        /// </summary>
        public LabelButton()
        {
            // Padding is 20 left and right and 5 top and bottom, so the control is wider and
            // taller than the text it shows.
            Padding = new Thickness(20, 5, 20, 5);

            // Application.Current must be set, and its resources must hold "Label13Style", before
            // this constructor runs; otherwise the lookup throws.
            label = new ExtendedLabel()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["Label13Style"],
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // The label is the only child. Every bindable property below forwards its new value to
            // this label rather than styling the layout itself.
            Children.Add(label);
        }

        #endregion

        #region - Public Properties -

        /// <summary>
        /// Label text bindable property
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(LabelButton), null, BindingMode.TwoWay, null, TextPropertyChanged);

        /// <summary>
        /// Label text
        /// </summary>
        public string Text
        {
            // The label's text changes only through the changed callback, which fires only when
            // the value actually differs. Setting null clears the label.
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Text changed event
        /// </summary>
        private static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((LabelButton)bindable).label.Text = newValue?.ToString();
        }

        /// <summary>
        /// Label font size bindable property
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create("FontSize", typeof(double), typeof(LabelButton), defaultValue: 14.0, defaultBindingMode: BindingMode.TwoWay, propertyChanged: FontSizePropertyChanged);

        /// <summary>
        /// Label text font size
        /// </summary>
        public double FontSize
        {
            // Property-changed callbacks do not fire for default values. The 14.0 default here,
            // like the other defaults in this class, never reaches the label, so the label keeps
            // its style's size until FontSize is set.
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        /// Font size changed event
        /// </summary>
        private static void FontSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((LabelButton)bindable).label.FontSize = (double)newValue;
        }

        /// <summary>
        /// Label text style bindable property
        /// </summary>
        public static readonly BindableProperty TextStyleProperty =
            BindableProperty.Create("TextStyle", typeof(Style), typeof(LabelButton), (Style)Xamarin.Forms.Application.Current.Resources["Label13Style"], BindingMode.TwoWay, null, TextStylePropertyChanged);

        /// <summary>
        /// Label text style
        /// </summary>
        public Style TextStyle
        {
            // This default is read once, when the static fields are initialised on first use of
            // LabelButton, so the application's resources must be loaded before then.
            get { return (Style)GetValue(TextStyleProperty); }
            // Values already set directly on the label, such as FontSize or TextColor, take
            // precedence over setters in a style applied here.
            set { SetValue(TextStyleProperty, value); }
        }

        /// <summary>
        /// Text style changed event
        /// </summary>
        private static void TextStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((LabelButton)bindable).label.Style = (Style)newValue;
        }

        /// <summary>
        /// Label text color bindable property
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create("Color", typeof(Color), typeof(LabelButton), defaultValue: Color.Default, defaultBindingMode: BindingMode.TwoWay, propertyChanged: TextColorPropertyChanged);

        /// <summary>
        /// Label text color
        /// </summary>
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        /// <summary>
        /// Label text color changed event
        /// </summary>
        private static void TextColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((LabelButton)bindable).label.TextColor = (Color)newValue;
        }

        /// <summary>
        /// Label text height bindable property
        /// </summary>
        public static readonly BindableProperty TextHeightRequestProperty =
            BindableProperty.Create("TextHeightRequest", typeof(double), typeof(LabelButton), defaultValue: 14.0, defaultBindingMode: BindingMode.TwoWay, propertyChanged: TextHeightRequestPropertyChanged);

        /// <summary>
        /// Text height request
        /// </summary>
        public double TextHeightRequest
        {
            // This sets the inner label's HeightRequest, not this layout's. The 5 + 5 vertical
            // padding is added on top, so a value of 14 gives about 24 overall when nothing else
            // constrains it.
            get { return (double)GetValue(TextHeightRequestProperty); }
            set { SetValue(TextHeightRequestProperty, value); }
        }

        /// <summary>
        /// Label text height request changed
        /// </summary>
        private static void TextHeightRequestPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((LabelButton)bindable).label.HeightRequest = (double)newValue;
        }

        /// <summary>
        /// Label font family bindable property
        /// </summary>
        public static readonly BindableProperty ExtendedFontFamilyProperty =
            BindableProperty.Create("ExtendedFontFamily", typeof(ExtendedFontFamily), typeof(LabelButton), defaultValue: ExtendedFontFamily.SystemDefaultFont, defaultBindingMode: BindingMode.TwoWay, propertyChanged: ExtendedFontFamilyPropertyChanged);

        /// <summary>
        /// Label text font family
        /// </summary>
        public ExtendedFontFamily ExtendedFontFamily
        {
            get { return (ExtendedFontFamily)GetValue(ExtendedFontFamilyProperty); }
            set { SetValue(ExtendedFontFamilyProperty, value); }
        }

        /// <summary>
        /// Main label font family changed event
        /// </summary>
        private static void ExtendedFontFamilyPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((LabelButton)bindable).label.ExtendedFontFamily = (ExtendedFontFamily)newValue;
        }

        /// <summary>
        /// Label font attributes bindable property
        /// </summary>
        public static readonly BindableProperty FontAttributesProperty =
            BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(LabelButton), defaultValue: FontAttributes.None, defaultBindingMode: BindingMode.TwoWay, propertyChanged: FontAttributesPropertyChanged);

        /// <summary>
        /// Label text font attributes
        /// </summary>
        public FontAttributes FontAttributes
        {
            get { return (FontAttributes)GetValue(FontAttributesProperty); }
            set { SetValue(FontAttributesProperty, value); }
        }

        /// <summary>
        /// Label font attributes changed event
        /// </summary>
        private static void FontAttributesPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((LabelButton)bindable).label.FontAttributes = (FontAttributes)newValue;
        }

        #endregion
    }
}
