/*
 * Defines the flyout menu item templates for the shell. Each DataTemplate holds a factory that
 * builds a fresh AppShellMenuItem with an icon glyph code, and most of them also apply the shared
 * MenuItemStyle resource. A factory runs only when its template is instantiated, so the resources
 * are looked up at that time, not when AppShell is constructed.
 */
using WELVANOR.ExtendedControls;
using Xamarin.Forms;

namespace WELVANOR
{
    public partial class AppShell : Shell
    {
        /// <summary>
        /// Unlike the other templates, this one wraps the item in a ContentView and sets no Style,
        /// so the item keeps AppShellMenuItem's default look.
        /// </summary>
        private readonly DataTemplate homeItemTemplate = new DataTemplate(() =>
        {
            return new ContentView
            {
                Content = new AppShellMenuItem
                {
                    IconHex = "\uF015"
                }
            };
        });

        /// <summary>
        /// Sets the Fontello family so this glyph code is drawn from that font; templates that
        /// leave FontFamily unset keep the item's default font.
        /// </summary>
        private readonly DataTemplate screenItemTemplate = new DataTemplate(() =>
        {
            return new AppShellMenuItem
            {
                FontFamily = ExtendedFontFamily.Fontello,
                IconHex = "\uE857",
                Style = (Style)Current.Resources["MenuItemStyle"]
            };
        });

        private readonly DataTemplate commentsItemTemplate = new DataTemplate(() =>
        {
            return new AppShellMenuItem
            {
                IconHex = "\uF086",
                Style = (Style)Current.Resources["MenuItemStyle"]
            };
        });

        private readonly DataTemplate historyItemTemplate = new DataTemplate(() =>
        {
            return new AppShellMenuItem
            {
                IconHex = "\uF1DA",
                Style = (Style)Current.Resources["MenuItemStyle"]
            };
        });

        private readonly DataTemplate listItemTemplate = new DataTemplate(() =>
        {
            return new AppShellMenuItem
            {
                IconHex = "\uF0CB",
                Style = (Style)Current.Resources["MenuItemStyle"]
            };
        });

        private readonly DataTemplate envelopeItemTemplate = new DataTemplate(() =>
        {
            return new AppShellMenuItem
            {
                IconHex = "\uF2B6",
                Style = (Style)Current.Resources["MenuItemStyle"]
            };
        });

        private readonly DataTemplate signOutItemTemplate = new DataTemplate(() =>
        {
            return new AppShellMenuItem
            {
                FontFamily = ExtendedFontFamily.Fontello,
                IconHex = "\uE85C",
                Style = (Style)Current.Resources["MenuItemStyle"]
            };
        });
    }
}
