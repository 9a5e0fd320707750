/*
 * Builds two Shell flyout templates in code: a menu item template that sets a Fontello glyph and a
 * style, and a logout template that places a button in a grid. Both look up styles, sizes and
 * commands through FindStaticResource, which checks the shell's own resources before the
 * application's. Each template's lambda runs whenever an item is created, so every lookup happens
 * again for each instance.
 */
namespace WELVANOR
{
    using WELVANOR.ExtendedControls;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class AppShell
    {
        private DataTemplate CreateMenuItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var menuItem = new AppShellMenuItem();
                menuItem.SetValue(AppShellMenuItem.FontFamilyProperty, ExtendedFontFamily.Fontello);
                menuItem.SetValue(AppShellMenuItem.IconHexProperty, "\uE848");
                // A missing key gives null here, and the cast leaves the item with no style rather
                // than throwing.
                menuItem.Style = (Style)FindStaticResource("MenuItemStyle");
                return menuItem;
            });
        }

        private DataTemplate CreateLogoutTemplate()
        {
            return new DataTemplate(() =>
            {
                // With star widths of 1:8:1, the middle column takes 80% of the width, which
                // centres the button.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    },
                };

                var logoutButton = new Button();
                Grid.SetRow(logoutButton, 1);
                Grid.SetColumn(logoutButton, 1);
                logoutButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "LogoutButtonBackgroundColor");
                // The text comes from the translation extension, called with a null service
                // provider.
                logoutButton.Text = (string)((IMarkupExtension)new TranslateExtension { Text = "Logout" }).ProvideValue(null);
                logoutButton.SetDynamicResource(Button.TextColorProperty, "LogoutButtonTextColor");
                // The binding reads Value from the resource object, so the font size follows that
                // resource.
                logoutButton.SetBinding(Button.FontSizeProperty, new Binding("Value", source: FindStaticResource("ScreenWRatio14")));
                logoutButton.SetBinding(Button.CommandProperty, new Binding("LogoutCommand", source: FindStaticResource("PopularCommands")));

                grid.Children.Add(logoutButton);
                return grid;
            });
        }

        private object FindStaticResource(string key)
        {
            // Keys in the shell's own resources take precedence over application keys of the same
            // name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            // A null here reaches the callers as a null style or a null binding source.
            return null;
        }
    }
}
