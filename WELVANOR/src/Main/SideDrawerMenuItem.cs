/*
 * Holds one side drawer menu entry: its icon, title, rotation, font and target page type. New
 * items default to BasePage and the solid Font Awesome family.
 */
using System;

using Xamarin.Forms;
using WELVANOR.Services;
using WELVANOR.Views;

namespace WELVANOR.Main
{
    public class SideDrawerMenuItem
    {
        public SideDrawerMenuItem()
        {
            TargetType = typeof(BasePage);
            FontFamily = ExtendedControls.ExtendedFontFamily.FontAwesome5Solid;
        }
        public string Icon { get; set; }
        public string Title { get; set; }
        public Type TargetType { get; set; }
        public int Rotation { get; set; }
        public ExtendedControls.ExtendedFontFamily FontFamily { get; set; }
    }
}
