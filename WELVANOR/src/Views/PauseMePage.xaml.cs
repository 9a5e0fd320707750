/*
 * Pause settings page for one mivonixem: it builds a view model for the PauseOn phone action, with
 * an optional schedule row, binds the page to it, and saves through that view model.
 */
using System;
using WELVANOR.ExtendedControls;
using WELVANOR.ViewModels;
using WELVANOR.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PauseMePage : BasePage
    {
        MePhoneactionViewModel viewModel;

        public PauseMePage(Mivonixem mivonixem, StateScheduleRow stateScheduleRow = null)
        {
            InitializeComponent();

            this.viewModel = new MePhoneactionViewModel(mivonixem, PhoneActionID.PauseOn, stateScheduleRow);
            this.viewModel.Title = mivonixem.MobileOrExtension + " : " + Resx.AppResources.Pause;

            BindingContext = this.viewModel;

            RA.TrackEvent(nameof(PauseMePage));
        }


        /// <summary>
        /// The save button is disabled while TrySave runs, so repeated taps cannot start
        /// overlapping saves.
        /// </summary>
        async void Save_Clicked(object sender, EventArgs e)
        {
            this.saveButton.IsEnabled = false;
            await viewModel.TrySave();
            this.saveButton.IsEnabled = true;
        }
    }
}
