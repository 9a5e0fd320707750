/*
 * Looks up each colour in RA.TM under the property's own name via nameof, so renaming a property
 * changes the key it asks for. The two calendar colours are fixed hex strings that no theme
 * changes.
 */
using Xamarin.Forms;

namespace WELVANOR.Helpers
{
    /// <summary>
    /// The applied theme's colours for code that sets colours itself; each read follows the
    /// current theme.
    /// </summary>
    public class ColorHelper
    {
        private static ColorHelper instance;
        /// <summary>
        /// Made on first use and then shared.
        /// </summary>
        public static ColorHelper I => instance ?? (instance = new ColorHelper());

        /// <summary>
        /// Plain strings rather than Color values, and never looked up in the theme.
        /// </summary>
        public string BUSY_CALENDAR_COLOR => "#E57373";
        public string AVAILABLE_CALENDAR_COLOR => "#81C784";

        static Color Get(string key) => RA.TM.GetColorByKey(key);

        public Color PrimaryColor => Get(nameof(PrimaryColor));
        /// <summary>
        /// The bar has no key of its own and always matches PrimaryColor.
        /// </summary>
        public Color BarBackgroundColor => PrimaryColor;
        public Color BackgroundColor => Get(nameof(BackgroundColor));
        public Color SelectedItemBackgroundColor => Get(nameof(SelectedItemBackgroundColor));
        public Color SecondaryTextColor => Get(nameof(SecondaryTextColor));
        public Color TernaryTextColor => Get(nameof(TernaryTextColor));
        public Color LightTernaryTextColor => Get(nameof(LightTernaryTextColor));
        public Color IconColor => Get(nameof(IconColor));
        public Color CallButtonColor => Get(nameof(CallButtonColor));
        public Color InactivatedButtonColor => Get(nameof(InactivatedButtonColor));
        public Color DimColor => Get(nameof(DimColor));
        public Color LightBackgroundColor => Get(nameof(LightBackgroundColor));
        public Color SeparatorColor => Get(nameof(SeparatorColor));
        public Color SoftRedColor => Get(nameof(SoftRedColor));
    }
}
