/*
 * Creates a NavigationPage whose menu font and bar colours start from fixed app defaults, and both
 * constructors apply the same values through Init.
 */
using Xamarin.Forms;

namespace WELVANOR.ExtendedControls
{
    public class ExtendedNavigationPage : NavigationPage
    {
        public static readonly BindableProperty MenuFontFamilyProperty = BindableProperty.Create("MenuFontFamily", typeof(ExtendedFontFamily), typeof(ExtendedNavigationPage), null, BindingMode.OneWay);
        public ExtendedFontFamily MenuFontFamily
        {
            get { return (ExtendedFontFamily)GetValue(MenuFontFamilyProperty); }
            set { SetValue(MenuFontFamilyProperty, value); }
        }

        public static readonly BindableProperty MenuFontSizeProperty = BindableProperty.Create("MenuFontSize", typeof(double), typeof(ExtendedNavigationPage), null, BindingMode.OneWay);
        public double MenuFontSize
        {
            get { return (double)GetValue(MenuFontSizeProperty); }
            set { SetValue(MenuFontSizeProperty, value); }
        }

        public ExtendedNavigationPage()
        {
            Init();
        }

        public ExtendedNavigationPage(Page root) : base(root)
        {
            Init();
        }

        /// <summary>
        /// Runs after the base constructor, so these values replace NavigationPage's own bar
        /// settings; callers can still override any of them by setting the properties after
        /// construction.
        /// </summary>
        void Init()
        {
            MenuFontFamily = ExtendedFontFamily.FontAwesome5Solid;
            MenuFontSize = 20;
            BarBackgroundColor = RA.C.BarBackgroundColor;
            BarTextColor = RA.C.PrimaryColor;
        }
    }
}
