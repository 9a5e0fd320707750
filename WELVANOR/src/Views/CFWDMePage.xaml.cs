/*
 * Edits a call forward number. The constructor builds a view model for the CallForwardOn action,
 * fills its number from either the current forward value or parameter 1 of a schedule, and binds
 * it to the page. The save button passes that number to the view model's TrySave.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using WELVANOR.Core;

using WELVANOR.Models;
using WELVANOR.ViewModels;

namespace WELVANOR.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CFWDMePage : BasePage
	{
        MePhoneactionViewModel viewModel;

        public CFWDMePage(Mivonixem mivonixem, StateScheduleRow stateScheduleRow = null)
		{
			InitializeComponent();
            viewModel = new MePhoneactionViewModel(mivonixem, PhoneActionID.CallForwardOn, stateScheduleRow);
            viewModel.Title = mivonixem.MobileOrExtension + " : " + Resx.AppResources.CallForward;

            // The null-conditional covers both a missing row and a row without a schedule, and
            // both fall back to the current forward value.
            if (stateScheduleRow?.StateSchedule == null)
            {
                // Load current call forward number
                viewModel.PhoneActionParameterNumber = mivonixem.CfwdValue;
            }
            else
            {
                // Load call forward number from schedule
                viewModel.PhoneActionParameterNumber = stateScheduleRow.StateSchedule.TryGetPhoneActionParameterNumber(1);
            }

            BindingContext = viewModel;

            RA.TrackEvent("CallforwardMePage", null);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            numberEntry.Focus();
        }

        async void Save_Clicked(object sender, EventArgs e)
        {
            // The button stays disabled for the whole await so repeated taps cannot start
            // overlapping saves.
            saveButton.IsEnabled = false;
            await viewModel.TrySave();
            saveButton.IsEnabled = true;
        }
    }
}
