/*
 * A Grid whose rows, columns and children come from its precompiled XAML markup, which the
 * constructor loads.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitingInQueueRowTemplate : Grid
    {
        public WaitingInQueueRowTemplate()
        {
            InitializeComponent();
        }
    }
}
