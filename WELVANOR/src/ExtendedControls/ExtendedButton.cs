/*
 * Extends Button with a free-form Tag value and an ExtendedFontFamily enum. Whenever the enum
 * changes, TextHelper.GetExtendedFontFamilyName translates it into the button's FontFamily string.
 */
using Xamarin.Forms;

namespace WELVANOR.ExtendedControls
{
    public class ExtendedButton : Button
    {
        /// <summary>
        /// The button itself never reads Tag; it holds any object the caller attaches.
        /// </summary>
        public static readonly BindableProperty TagProperty =
            BindableProperty.Create(nameof(Tag), typeof(object), typeof(ExtendedButton), null, BindingMode.OneWay);

        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }

        /// <summary>
        /// The callback runs only on a change, so a button left at SystemDefaultFont keeps whatever
        /// FontFamily it already has.
        /// </summary>
        public static readonly BindableProperty ExtendedFontFamilyProperty =
            BindableProperty.Create(nameof(ExtendedFontFamily), typeof(ExtendedFontFamily), typeof(ExtendedButton), ExtendedFontFamily.SystemDefaultFont, BindingMode.OneWay, propertyChanged:FontFamilyPropertyChanged);

        public ExtendedFontFamily ExtendedFontFamily
        {
            get { return (ExtendedFontFamily)GetValue(ExtendedFontFamilyProperty); }
            set { SetValue(ExtendedFontFamilyProperty,value); }
        }

        private static void FontFamilyPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vObj = (ExtendedButton)bindable;
            var extendedfontfamily = (ExtendedFontFamily)newValue;
            vObj.FontFamily = WELVANOR.Helpers.TextHelper.GetExtendedFontFamilyName(extendedfontfamily);
        }
    }
}
