/*
 * Content view built from compiled XAML that hands its list control to callers.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QueuesView : ContentView
    {
        public QueuesView()
        {
            // Loads the XAML layout, which must run before the list field is read.
            InitializeComponent();

        }

        public ListView ListView
        {
            get { return listview; }
        }
    }
}
