/*
 * Xamarin.Forms page whose constructor only loads its XAML layout and calls RA.TrackEvent.
 */
using WELVANOR.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QueueAddNewMemberPage : BasePage
    {
        public QueueAddNewMemberPage()
        {
            // Builds the XAML-declared controls, so it must run before any code uses them.
            InitializeComponent();

            RA.TrackEvent("AddNewMemberToQueuePage", null);
        }
    }
}
