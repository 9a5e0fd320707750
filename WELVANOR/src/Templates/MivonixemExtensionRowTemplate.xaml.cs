/*
 * Code-behind for a row layout bound to a Mivonixem item: tapping the phone dials the number shown
 * in its label, and tapping the label runs the item's parent call-history command.
 */
using WELVANOR.ExtendedControls;
using static WELVANOR.RA;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MivonixemExtensionRowTemplate : StackLayout
    {
        public MivonixemExtensionRowTemplate()
        {
            InitializeComponent();
        }

        void ExtensionPhone_Clicked(object sender, System.EventArgs e)
        {
            var number = numberLabel.Text;
            // Skips the call when the label shows nothing, so the command never receives null or
            // an empty string.
            if (!string.IsNullOrEmpty(number))
            {
                Commands.PlaceDirectPhoneCallCommand.Execute(number);
            }
        }

        void MivonixemLabel_Clicked(object sender, System.EventArgs e)
        {
            // Clickable only with the others-caller-history operation: opens the contact's call
            // history (ContactsViewModel gives each contact this command).
            ((BindingContext as Models.Mivonixem)?.Parent?.CallHistoryCommand)?.Execute(null);
        }
    }
}
