/*
 * Label set up entirely in code with the Fontello font, a fixed glyph, grey color and vertical
 * centering, sized from the ScreenWRatio22 app resource.
 */
using WELVANOR.ExtendedControls;
using WELVANOR.Helpers;
using Xamarin.Forms;

namespace WELVANOR.Templates
{
    public class RightArrowIconTemplate : ExtendedLabel
    {
        public RightArrowIconTemplate()
        {
            InitializeComponent();
        }

        void InitializeComponent()
        {
            ExtendedFontFamily = ExtendedFontFamily.Fontello;

            this.FontSize = (Application.Current.Resources["ScreenWRatio22"] as ScreenWRatio).Value;
            this.Text = "\ue803";
            this.TextColor = Color.FromHex("#5d5d5d");
            this.VerticalOptions = LayoutOptions.Center;
        }
    }
}
