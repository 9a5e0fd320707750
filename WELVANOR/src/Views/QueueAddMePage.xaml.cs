/*
 * Xamarin.Forms page code-behind that builds its XAML, passes an event name to RA.TrackEvent when
 * constructed, and clears list selection after each tap.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QueueAddMePage : BasePage
    {
        public QueueAddMePage()
        {
            InitializeComponent();
            RA.TrackEvent("AddMeToQueuePage", null);
        }

        /// <summary>
        /// Setting SelectedItem back to null removes the highlight that the tap leaves on the row.
        /// </summary>
        void listview_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }
    }
}
