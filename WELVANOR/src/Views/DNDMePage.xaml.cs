/*
 * Shows a do-not-disturb page for one mivonixem: the constructor binds a MePhoneactionViewModel
 * fixed to DNDOn, optionally with a schedule row, and the save button delegates to its TrySave.
 */
using WELVANOR.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DNDMePage : BasePage
    {
        MePhoneactionViewModel viewModel;

        public DNDMePage(Models.Mivonixem mivonixem, StateScheduleRow statescheduleRow = null)
        {
            InitializeComponent();

            this.viewModel = new MePhoneactionViewModel(mivonixem, Models.PhoneActionID.DNDOn, statescheduleRow);
            this.viewModel.Title = mivonixem.MobileOrExtension + " : " + WELVANOR.Resx.AppResources.DoNotDisturb;
            this.BindingContext = viewModel;

            RA.TrackEvent(nameof(DNDMePage), null);
        }

        async void Save_Clicked(object sender, EventArgs e)
        {
            // Blocks repeat taps from starting overlapping saves; if TrySave throws, the button is
            // not re-enabled.
            this.saveButton.IsEnabled = false;
            await viewModel.TrySave();
            this.saveButton.IsEnabled = true;
        }
    }
}
