/*
 * Handles the buttons on one row that shows a Mivonixem phone entry, which is taken from the row's
 * BindingContext. Each handler shows an action sheet or a confirmation alert through a
 * BaseViewModel. It then either opens a page for the chosen option or sends a REST call through
 * MivonixemActionREST. REST results are reported the same way in every handler: on success
 * ExtraMessage goes to RA.T.Show, and on failure it is shown in an error alert. The option texts
 * come from AppResources, and the sheet's returned string is matched against them to pick a
 * branch.
 */
using System;
using System.Collections.Generic;
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Resx;
using WELVANOR.Services;
using WELVANOR.ViewModels;
using WELVANOR.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MePageMivonixemRowTemplate : Grid
    {
        /// <summary>
        /// Created once per row in the constructor and shared by all handlers. It supplies the
        /// dialogs and navigation, and its IsBusy flag guards MivonixemAction_Clicked.
        /// </summary>
        BaseViewModel viewModel;
        public MePageMivonixemRowTemplate()
        {
            InitializeComponent();
            // The Navigation of this Grid is copied here so that the view model's PushAsync and
            // PushModalAsync calls can navigate from this row.
            viewModel = new BaseViewModel{ Navigation = Navigation };
        }

        /// <summary>
        /// Opens the settings menu for the row's number. The title uses the number as shown in
        /// numberLabel, not a model property, so an empty label means nothing happens.
        /// </summary>
        async void MeOptions_Clicked(object sender, EventArgs e)
        {
            var mivonixem = (Mivonixem)BindingContext;
            // Rows flagged IsFakeMobile have no settings menu, so the handler exits before any
            // dialog.
            if (mivonixem?.IsFakeMobile == true)
            {
                return;
            }

            string clickedValue = numberLabel.Text;

            if (!string.IsNullOrEmpty(clickedValue))
            {
                string title = mivonixem.PhoneType == PhoneType.Extension ? AppResources.Extension + ": " + clickedValue : AppResources.Mobile + ": " + clickedValue;
                var options = new MeOptions();
                List<string> list = options.GetListOfFields();
                // Call history is offered only for extensions, and only when
                // RA.AllowedOperations.HasMyCallerHistory allows it. For example, a Mobile row
                // never shows it.
                if (mivonixem.PhoneType == PhoneType.Mobile || !RA.AllowedOperations.HasMyCallerHistory)
                {
                    list.Remove(options.CallHistory);
                }

                // The sheet returns the text of the tapped option. Cancel, or any text not matched
                // below, falls through every branch, so nothing opens.
                string action = await viewModel.DisplayActionSheet(title, AppResources.Cancel, null, list.ToArray());
                LogHelper.I.Debug(nameof(MePageMivonixemRowTemplate), "Action: " + action);
                if (action == options.DND)
                {
                    await viewModel.PushModalAsync(new DNDMePage(mivonixem));
                }
                else if (action == options.Pause)
                {
                    await viewModel.PushModalAsync(new PauseMePage(mivonixem));
                }
                else if (action == options.CFWD)
                {
                    await viewModel.PushModalAsync(new CFWDMePage(mivonixem));
                }
                else if (action == options.Dualcall)
                {
                    await viewModel.PushModalAsync(new DualCallMePage(mivonixem));
                }
                else if (action == options.CallHistory)
                {
                    // The history page is filtered to this entry as the logged-in contact. Its row
                    // count comes from Settings.MineCallHistoryRowsCount.
                    var historyFilter = new PhonesNumbers(mivonixem) { IsLoggedInContact = true };
                    // Call history is pushed onto the navigation stack, while the other options
                    // open modally.
                    await viewModel.PushAsync(new CallHistoryPage(historyFilter, Settings.MineCallHistoryRowsCount, "MyCallHistoryPage"));
                }

            }
        }

        /// <summary>
        /// Removes the call forward on this entry after the user confirms. Rows with a null
        /// CfwdValue have nothing to remove, so a tap does nothing.
        /// </summary>
        async void Callforwad_Clicked(object sender, EventArgs e)
        {
            var mivonixem = (Mivonixem)BindingContext;
            if (mivonixem.CfwdValue == null)
            {
                return;
            }
            // Builds the confirmation text from the forward target and the entry's Description.
            string message = AppResources.RemoveCallForwardConfirmation + ": " + mivonixem.CfwdValue + " " + AppResources.From + " " + mivonixem.Description + "?";
            if (await viewModel.DisplayAlert(AppResources.RemoveConfirmation + " !", message, AppResources.Yes, AppResources.No))
            {
                var action = new MivonixemActionREST(mivonixem);
                DataResponseResult dataResponseResult = await action.RemoveCFWD();
                if (dataResponseResult.IsSuccessDataRetrieved)
                {
                    RA.T.Show(dataResponseResult.ExtraMessage);
                }
                else
                {
                    await viewModel.DisplayAlert(AppResources.Error + " !", dataResponseResult.ExtraMessage, AppResources.Ok);
                }
            }
        }

        /// <summary>
        /// Removes the dual call setting in the same confirm, call and report sequence as
        /// Callforwad_Clicked, keyed on DualCallValue.
        /// </summary>
        async void DualCall_Clicked(object sender, EventArgs e)
        {
            var mivonixem = (Mivonixem)BindingContext;
            if(mivonixem.DualCallValue == null)
            {
                return;
            }
            var strmessage = AppResources.RemoveDualcallConfirmation + ": " + mivonixem.DualCallValue + " " + AppResources.From + " " + mivonixem.Description + "?" ;
            if (await viewModel.DisplayAlert(AppResources.RemoveConfirmation + " !", strmessage, AppResources.Yes, AppResources.No))
            {
                var action = new MivonixemActionREST(mivonixem);
                DataResponseResult dataResponseResult = await action.RemoveDuallCall();
                if (dataResponseResult.IsSuccessDataRetrieved)
                {
                    RA.T.Show(dataResponseResult.ExtraMessage);
                }
                else
                {
                    await viewModel.DisplayAlert(AppResources.Error + " !", dataResponseResult.ExtraMessage, AppResources.Ok);
                }
            }
        }

        /// <summary>
        /// Offers quick DND and pause changes based on the entry's current State. The chosen change
        /// is sent to the server and the result is reported.
        /// </summary>
        async void MivonixemAction_Clicked(object sender, EventArgs e)
        {
            var mivonixem = (Mivonixem)BindingContext;
            if (mivonixem.IsFakeMobile)
            {
                return;
            }
            // IsBusy blocks a second tap while a sheet or request from an earlier tap is still
            // pending. It must be cleared on every exit path below.
            if (viewModel.IsBusy)
            {
                return;
            }
            viewModel.IsBusy = true;

            var list = new List<string>();
            // DND offers only RemoveDND. Paused offers SetDND or RemovePause. Any other state
            // offers SetDND or SetPause.
            if (mivonixem.State == MivonixemState.DND)
            {
                list.Add(PhoneActions.RemoveDND);
            }
            else if (mivonixem.State == MivonixemState.Paused)
            {
                list.Add(PhoneActions.SetDND);
                list.Add(PhoneActions.RemovePause);
            }
            else
            {
                list.Add(PhoneActions.SetDND);
                list.Add(PhoneActions.SetPause);
            }

            var title = mivonixem.PhoneType == PhoneType.Extension ? AppResources.Extension + ": " + mivonixem.MobileOrExtension : AppResources.Mobile + ": " + mivonixem.MobileOrExtension;
            // Unlike MeOptions_Clicked, this sheet goes through viewModel.MainPage and builds its
            // title from MobileOrExtension.
            var action = await viewModel.MainPage.DisplayActionSheet(title, AppResources.Cancel, null, list.ToArray());
            if (action == AppResources.Cancel)
            {
                viewModel.IsBusy = false;
                return;
            }
            // Any answer other than Cancel reaches here. An answer that matches no PhoneActions
            // text leaves result null, so nothing is sent or shown.
            var request = new MivonixemActionREST(mivonixem);
            
            DataResponseResult result = null;
            if (action == PhoneActions.SetDND)
            {
                result = await request.SetDND();
                // Each action is tracked only after its request has completed, whatever the
                // outcome.
                RA.TrackEvent("Instant SetDND");
            }
            else if (action == PhoneActions.SetPause)
            {
                result = await request.SetPause();
                RA.TrackEvent("Instant SetPause");
            }
            else if (action == PhoneActions.RemoveDND)
            {
                result = await request.RemoveDND();
                RA.TrackEvent("Instant RemoveDND");
            }
            else if (action == PhoneActions.RemovePause)
            {
                result = await request.RemovePause();
                RA.TrackEvent("Instant RemovePause");
            }

            if (result != null)
            {
                if (result.IsSuccessDataRetrieved)
                {
                    RA.T.Show(result.ExtraMessage);
                }
                else
                {
                    await viewModel.MainPage.DisplayAlert(AppResources.Error + " !", result.ExtraMessage, AppResources.Ok);
                }
            }


            // Clears the busy flag after the report, so the next tap is accepted again.
            viewModel.IsBusy = false;

        }

        /// <summary>
        /// Holds the labels for the quick-action sheet. The handler branches on these same strings,
        /// so the sheet labels and the comparisons always use the same text.
        /// </summary>
        private struct PhoneActions
        {
            public static string SetDND = AppResources.SetDND;
            public static string SetPause = AppResources.SetPause;
            public static string RemoveDND = AppResources.RemoveDND;
            public static string RemovePause = AppResources.RemovePause;
        }

        /// <summary>
        /// Menu option labels, read as instance fields so that one MeOptions object both builds the
        /// sheet list and matches the answer.
        /// </summary>
        private class MeOptions : StringListHelper
        {
            public string DND = AppResources.DND;
            public string Pause = AppResources.Pause;
            public string CFWD = AppResources.CFWD;
            public string Dualcall = AppResources.Dualcall;
            public string CallHistory = AppResources.CallHistory;
        }
    }
}
