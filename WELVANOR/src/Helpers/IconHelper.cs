/*
 * Holds glyph strings for icons: three static read-only ones, plus a set of settable instance
 * properties reached through the lazily created shared instance I. Each value is one character
 * from Unicode's Private Use Area, so what it shows depends on the font that renders it.
 */
namespace WELVANOR.Helpers
{
    public class IconHelper
    {
        private static IconHelper instance = null;
        public static IconHelper I { get { if (instance == null) { instance = new IconHelper(); } return instance; } }

        public static readonly string menuItem_home = "\ue853";
        public static readonly string menuItem_states_fontello = "\ue857";
        public static readonly string menuItem_phoneactivity = "\uf201";

        public string icon_users_outline { get; set; } = "\ue82e";
        public string icon_user_outline { get; set; } = "\ue82f";
        public string icon_volume_control_phone { get; set; } = "\uf2a0";
        public string icon_phone_3 { get; set; } = "\ue84c";
        public string icon_info_circled { get; set; } = "\ue860";
        public string icon_users { get; set; } = "\ue828";
        public string icon_phone { get; set; } = "\ue83b";
        public string icon_bell { get; set; } = "\ue87a";
        public string icon_bell_1 { get; set; } = "\ue87b";
        public string icon_volume_up_1 { get; set; } = "\ue892";
        public string icon_circle { get; set; } = "\uF111";
        public string icon_minus_circled { get; set; } = "\ue884";
        public string icon_circle_empty { get; set; } = "\uF10C";
        public string icon_circle_thin { get; set; } = "\uF1DB";
        /// <summary>
        /// Typed object although it holds a string, so code reading it gets an object and must cast
        /// it to use it as text.
        /// </summary>
        public object icon_bullhorn { get; set; } = "\ue88b";
        public string icon_left { get; set; } = "\ue80a";
        public string icon_right { get; set; } = "\ue80b";
        public string icon_level_up { get; set; } = "\uF148";
        public string icon_block_3 { get; set; } = "\ue850";
        public string icon_help_circled_alt { get; set; } = "\ue847";
        public string icon_to_end_1 { get; set; } = "\uf010";
        public string icon_to_end_2 { get; set; } = "\ue880";
    }
}
