/*
 * Edits a dual-call number for a mivonixem through a MePhoneactionViewModel bound as the page's
 * context, seeded from the mivonixem itself or from a schedule row.
 */
using WELVANOR.Behaviors;
using WELVANOR.Resx;
using WELVANOR.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DualCallMePage : BasePage
    {
        private MePhoneactionViewModel viewModel;

        public DualCallMePage(Models.Mivonixem mivonixem, StateScheduleRow stateScheduleRow = null)
        {
            InitializeComponent();

            viewModel = new MePhoneactionViewModel(mivonixem, Models.PhoneActionID.DualCallOn, stateScheduleRow);
            viewModel.Title = mivonixem.MobileOrExtension + " : " + AppResources.Dualcall;

            // With no row or no schedule, the mivonixem's DualCallValue is used; otherwise the
            // schedule's parameter at index 2.
            if (stateScheduleRow?.StateSchedule == null)
            {
                viewModel.PhoneActionParameterNumber = mivonixem.DualCallValue;
            }
            else
            {
                viewModel.PhoneActionParameterNumber = stateScheduleRow.StateSchedule.TryGetPhoneActionParameterNumber(2);
            }

            BindingContext = viewModel;
            RA.TrackEvent("DualcallMePage", null);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            numberEntry.Focus();
        }


        async void Save_Clicked(object sender, EventArgs e)
        {
            // Disabling first stops repeated clicks from starting overlapping saves; re-enabling
            // runs only if TrySave returns without throwing.
            saveButton.IsEnabled = false;
            await viewModel.TrySave();
            saveButton.IsEnabled = true;
        }
    }

}
