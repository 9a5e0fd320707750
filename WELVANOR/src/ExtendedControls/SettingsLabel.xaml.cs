/*
 * A settings row that mirrors four bindable properties onto two child labels from its XAML. The
 * text label gets Text and FontSize, and the icon label gets Icon and ExtendedFontFamily. Each
 * property's change callback writes the new value straight into its label, so the labels follow
 * bindings without any other event wiring.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.ExtendedControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsLabel : ExtendedStackLayout
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SettingsLabel), default(string), propertyChanged: TextPropertyChanged);

        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(string), typeof(SettingsLabel), default(string), propertyChanged: IconPropertyChanged);

        /// <summary>
        /// Changed callbacks run only when a value differs from the current one, so until FontSize
        /// is set to something other than 16.0, the text label keeps the size its XAML gives it.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SettingsLabel), 16.0, propertyChanged: FontSizePropertyChanged);

        public static readonly BindableProperty ExtendedFontFamilyProperty =
            BindableProperty.Create(nameof(ExtendedFontFamily), typeof(ExtendedFontFamily), typeof(SettingsLabel), ExtendedFontFamily.SystemDefaultFont, propertyChanged: ExtendedFontFamilyPropertyChanged);

        public SettingsLabel()
        {
            // Creates textLabel and iconLabel, which every change callback below dereferences.
            InitializeComponent();
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Clearing Text to null passes null through the ?. operator and blanks the label.
        /// </summary>
        static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SettingsLabel)bindable).textLabel.Text = newValue?.ToString();
        }

        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        static void IconPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SettingsLabel)bindable).iconLabel.Text = newValue?.ToString();
        }

        public double FontSize
        {
            get => (double)this.GetValue(FontSizeProperty);
            set => this.SetValue(FontSizeProperty, value);
        }

        /// <summary>
        /// Only the text label is resized; the icon keeps its own size.
        /// </summary>
        static void FontSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SettingsLabel)bindable).textLabel.FontSize = (double)newValue;
        }

        public ExtendedFontFamily ExtendedFontFamily
        {
            get => (ExtendedFontFamily)GetValue(ExtendedFontFamilyProperty);
            set => SetValue(ExtendedFontFamilyProperty, value);
        }

        /// <summary>
        /// Only the icon label takes this font family.
        /// </summary>
        static void ExtendedFontFamilyPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SettingsLabel)bindable).iconLabel.ExtendedFontFamily = (ExtendedFontFamily)newValue;
        }
    }
}
