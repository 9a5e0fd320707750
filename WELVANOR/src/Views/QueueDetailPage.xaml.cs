/*
 * Shows one queue's waiting calls, running each call's talk-time timer only while the page is
 * visible and keeping a shared flag in step.
 */
using System.Collections.Generic;
using WELVANOR.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WELVANOR.ExtendedControls;
using WELVANOR.Models;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QueueDetailPage : BasePage
    {
        /// <summary>
        /// Captured once in the constructor, so a later swap of the view model's Queue is not seen
        /// here.
        /// </summary>
        Queue queue = null;
        public QueueDetailPage()
        {
            // Runs first so the BindingContext read below is in place.
            InitializeComponent();
            (BindingContext as QueueDetailViewModel).Navigation = Navigation;
            queue = (BindingContext as QueueDetailViewModel).Queue;
            RA.TrackEvent(nameof(QueueDetailPage));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            RA.L.IsQueueDetailPageAppearingFlag = true;
            //Set listview selected item to null again when the appearing event is fired.
            listview.SelectedItem = null;
            foreach (WaitingCall wc in queue.WaitingCallCollection)
            {
                wc.StartTalkTimeTimer();
            }
        }        

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            
            RA.L.IsQueueDetailPageAppearingFlag = false;
            foreach (WaitingCall wc in queue.WaitingCallCollection)
            {
                wc.StopTalkTimeTimer();
            }
        }

        /// <summary>
        /// Only editable queues clear the selection on tap; otherwise the tapped row stays selected
        /// until the page appears again.
        /// </summary>
        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (queue.IsEditable)
            {
                listview.SelectedItem = null;
            }
        }
    }
}
