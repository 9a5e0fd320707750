/*
 * A Xamarin.Forms page that lists phone activity entries, bound to a view model taken from RA.L
 * and refreshed each time the page appears. While the page is on screen,
 * RA.L.IsPhonesActivityPageAppearingFlag is true. A reset button runs the web socket reset command
 * and shows a spinner, which is hidden again when RA.L.AsteriskEventsHandler raises
 * DataLoadCompleted. Typing in the search bar either refreshes the list or replaces
 * FilteredCollection with the view model's Filter result. Tapping a row opens a popup sheet with
 * that entry's TemporarySummaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVANOR.Core;
using WELVANOR.Models;
using WELVANOR.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhonesActivityPage : BasePage
    {
        /// <summary>
        /// Taken from RA.L rather than created here, and also used as the page's BindingContext.
        /// </summary>
        private ViewModels.PhonesActivityViewModel viewModel;
        public PhonesActivityPage()
        {
            InitializeComponent();
            viewModel = RA.L.PhonesActivityViewModel;
            BindingContext = viewModel;

            // This handler is the only shown place that turns the spinner off after
            // ResetConnection_Clicked turns it on, whatever sender raises the event.
            RA.L.AsteriskEventsHandler.DataLoadCompleted += (sender, e) =>
            {
                spinner.IsVisible = spinner.IsRunning = false;
            };
            RA.TrackEvent("PhonesActivityPage", null);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Raised here and cleared in OnDisappearing, so the flag tracks whether this page is
            // on screen.
            RA.L.IsPhonesActivityPageAppearingFlag = true;
            // Runs on every appearance, so coming back to the page reloads the list.
            viewModel.Refresh();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            RA.L.IsPhonesActivityPageAppearingFlag = false;
        }

        #region ⚓ Events Calls
        // ⚓ Reload the web socket
        private void ResetConnection_Clicked(object sender, EventArgs e)
        {
            // The view model is passed as the command parameter, and the spinner stays visible
            // until DataLoadCompleted fires.
            RA.Commands.ResetWebSocketConnectionCommand.Execute(viewModel);
            spinner.IsVisible = spinner.IsRunning = true;
        }
        // ✏ When a user start typing in the SearchBar
        // Submit a query to the viewmodel to get the result
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            var newText = e.NewTextValue;
            // Blank or whitespace text, for example after the bar is cleared, restores the list
            // through Refresh instead of filtering.
            if (string.IsNullOrWhiteSpace(newText))
            {
                viewModel.Refresh();
                return;
            }
            // Skips filtering when the text did not actually change.
            if (e.OldTextValue == newText) return;

            // Filter is always given the full Collection, not the previous FilteredCollection, so
            // each change filters from the complete set.
            viewModel.FilteredCollection = viewModel.Filter(viewModel.Collection.AsQueryable());
        }

        #region 🔳 Listview Events
        private void Listview_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // Reads the list's selected item rather than the tapped argument. A null or
                // non-PhoneActivityEntry selection ends the handler without opening the popup.
                var item = listview?.SelectedItem as PhoneActivityEntry;
                if (item == null)
                    return;

                // Open the hourly details resume window of the selected item
                popupSheet.Title = item?.Mivonixem.AvailableName_MobileOrExtension;
                // PopupItems is set before Show, so the sheet opens with this entry's summaries.
                viewModel.PopupItems = item.TemporarySummaries;
                popupSheet.Show();
                // Clear the selection
                listview.SelectedItem = null;
            }
            catch (Exception ex)
            {
                // Any exception while opening the sheet is reported through TrackError with an
                // issue label, then shown to the user along with the exception message.
                RA.TrackError(ex, new Dictionary<string, string> { { "Issue", "Could not open the summary history of this selected item." } });
                DisplayAlert("Error!", "Could not open the summary history of this selected item.\n" + ex.Message, AppResources.Ok);
            }
        }
        private void Listview_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }
        #endregion

        #region ✅ Checkboxes Events
        // ✅ Checkboxes click events
        private void AllCheckbox_Checked(object sender, EventArgs e)
        {
        }
        private void UnknownCheckbox_Checked(object sender, EventArgs e)
        {
        }
        private void OnlineCheckbox_Checked(object sender, EventArgs e)
        {
        }
        private void OfflineCheckbox_Checked(object sender, EventArgs e)
        {
        }
        private void DNDCheckbox_Checked(object sender, EventArgs e)
        {
        }
        private void PauseCheckbox_Checked(object sender, EventArgs e)
        {
        }
        private void RingingCheckbox_Checked(object sender, EventArgs e)
        {
        }
        private void SpeakingCheckbox_Checked(object sender, EventArgs e)
        {
        }
        private void QueueJoinCheckbox_Checked(object sender, EventArgs e)
        {
        }
        private void QueueSpeakingCheckbox_Checked(object sender, EventArgs e)
        {
        }
        private void UnknownSpeakingCheckbox_Checked(object sender, EventArgs e)
        {
        }
        #endregion

        #endregion
    }
}
