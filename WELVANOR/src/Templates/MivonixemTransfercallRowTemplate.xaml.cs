using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MivonixemTransfercallRowTemplate : StackLayout
    {
        public MivonixemTransfercallRowTemplate()
        {
            InitializeComponent();
        }

        //blind transfer to phone number
        async void BlindTransfer_Clicked(object sender, System.EventArgs e)
        {
            // Set the shared view model's selection before the transfer. The as-cast stores null
            // if this row's binding context is not a Mivonixem.
            RA.L.TransfercallHandler.TransfercallViewModel.SelectedMivonixem = BindingContext as Models.Mivonixem;
            ((ExtendedControls.LabelButton)sender).IsClickable = false;
            // This button stays unclickable until the awaited transfer completes.
            await RA.L.TransfercallHandler.TransfercallViewModel.BlindTransfer();
            ((ExtendedControls.LabelButton)sender).IsClickable = true;
        }

        //attended transfer to phone number
        async void TransferPage_Clicked(object sender, System.EventArgs e)
        {
            RA.L.TransfercallHandler.TransfercallViewModel.SelectedMivonixem = BindingContext as Models.Mivonixem;
            ((ExtendedControls.LabelButton)sender).IsClickable = false;
            // Same sequence as the blind transfer, for the attended one.
            await RA.L.TransfercallHandler.TransfercallViewModel.AttendedTransferStart();
            ((ExtendedControls.LabelButton)sender).IsClickable = true;
        }
    }
}
