/*
 * Row layout built on StackLayout whose constructor loads its XAML-defined content, compiled at
 * build time.
 */
using WELVANOR.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeStateRowTemplate : StackLayout
    {
        public ChangeStateRowTemplate()
        {
            InitializeComponent();
        }
    }
}
