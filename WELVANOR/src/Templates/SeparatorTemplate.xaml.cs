/*
 * A BoxView whose look comes from its precompiled XAML markup, which the constructor loads.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeparatorTemplate : BoxView
    {
        public SeparatorTemplate()
        {
            InitializeComponent();
        }
    }
}
