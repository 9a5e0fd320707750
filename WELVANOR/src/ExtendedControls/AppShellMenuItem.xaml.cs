/*
 * Shows an icon label inside a stack layout, with the label's text and font driven by two bindable
 * properties. When IconHex changes, its callback copies the new string unchanged into
 * iconLabel.Text. When FontFamily changes, its callback turns the enum value into a font name
 * through TextHelper and sets that on the label. Both callbacks use iconLabel, so they only work
 * once InitializeComponent has built it.
 */
using WELVANOR.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.ExtendedControls
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShellMenuItem : StackLayout
    {
        /// <summary>
        /// Defaults to FontAwesome5Solid, and the bindings are two-way by default; the callback
        /// runs only when the stored value actually changes.
        /// </summary>
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(ExtendedFontFamily), typeof(AppShellMenuItem), ExtendedFontFamily.FontAwesome5Solid, BindingMode.TwoWay, null, FontFamilyPropertyChanged);
        public static readonly BindableProperty IconHexProperty = BindableProperty.Create(nameof(IconHex), typeof(string), typeof(AppShellMenuItem), null, BindingMode.TwoWay, null, IconHexPropertyChanged);

        public AppShellMenuItem()
        {
            // Must run before the FontFamily assignment below, because that setter's change
            // callback reaches iconLabel.
            InitializeComponent();
            FontFamily = ExtendedFontFamily.FontAwesome5Solid;
        }


        public string IconHex {
            get => (string)GetValue(IconHexProperty);
            set => SetValue(IconHexProperty, value);
        }

        private static void IconHexPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            AppShellMenuItem menuItem = (AppShellMenuItem)bindable;
            string icon = (string)newValue;
            
            menuItem.iconLabel.Text = icon;
        }

        public ExtendedFontFamily FontFamily {
            get => (ExtendedFontFamily)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        private static void FontFamilyPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            AppShellMenuItem menuItem = (AppShellMenuItem)bindable;
            ExtendedFontFamily ef = (ExtendedFontFamily)newValue;

            // Maps the enum to a concrete font name, so a label never receives the enum value
            // itself.
            menuItem.iconLabel.FontFamily = TextHelper.GetExtendedFontFamilyName(ef);
        }


    }
}
