/*
 * Builds the XAML-defined caller ID page, stores its bound view model in RA.L and records a page
 * event; list taps clear the selection.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WELVANOR.ViewModels;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutgoingCallerIDPage : BasePage
    {
        public OutgoingCallerIDPage()
        {
            InitializeComponent();

            // The 'as' cast stores null if the binding context is another type.
            RA.L.OutgoingCallerIDViewModel = BindingContext as OutgoingCallerIDViewModel;

            RA.TrackEvent(nameof(OutgoingCallerIDPage), null);
        }

        /// <summary>
        /// Clearing the selection removes the row highlight after each tap.
        /// </summary>
        void Listview_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }
    }
}
