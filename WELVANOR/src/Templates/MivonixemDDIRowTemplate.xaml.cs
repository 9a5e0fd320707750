/*
 * Row view for a Mivonixem entry: tapping the phone control takes the bound item's Number, formats
 * it through NumberHelper and hands the result to the shared direct-call command.
 */
namespace WELVANOR.Templates
{
    using static WELVANOR.RA;
    using WELVANOR.Helpers;
    using WELVANOR.Models;
    using WELVANOR.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MivonixemDDIRowTemplate : StackLayout
    {
        public MivonixemDDIRowTemplate()
        {
            InitializeComponent();
        }

        private void MobilePhone_Clicked(object sender, System.EventArgs e)
        {
            var item = BindingContext as Mivonixem;
            // A null or empty Number places no call.
            if (!string.IsNullOrEmpty(item.Number))
            {
                Commands.PlaceDirectPhoneCallCommand.Execute(NumberHelper.FormatNumber(item.Number));
            }
        }
    }
}
