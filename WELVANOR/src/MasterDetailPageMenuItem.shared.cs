/*
 * Describes one side-drawer menu entry: its position, glyph, caption, font and the page type it
 * opens. New entries default to the base page type and the solid icon font.
 */
using WELVANOR.Views;

namespace WELVANOR
{
    public class MasterDetailPageMenuItem
    {
        public MasterDetailPageMenuItem()
        {
            TargetType = typeof(BasePage);
            FontFamily = ExtendedControls.ExtendedFontFamily.FontAwesome5Solid;
        }

        public int Index { get; set; }
        public string Icon { get; set; }
        public string Title { get; set; }
        public System.Type TargetType { get; set; }
        public int Rotation { get; set; }
        public ExtendedControls.ExtendedFontFamily FontFamily { get; set; }
    }
}
