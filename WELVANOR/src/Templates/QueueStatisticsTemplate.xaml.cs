/*
 * Grid-based view template whose layout is defined in its XAML markup, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QueueStatisticsTemplate : Grid
    {
        public QueueStatisticsTemplate()
        {
            // Builds the child views declared in the XAML; without it the grid stays empty.
            InitializeComponent();
        }
    }
}
