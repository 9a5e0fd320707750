/*
 * Row view whose two handlers act on the bound item's number, one opening an SMS link and the
 * other placing a direct call with the formatted number.
 */
using System;
using System.CodeDom.Compiler;
using WELVANOR.Helpers;
using WELVANOR.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MivonixemNumberRowTemplate : StackLayout
    {
        public MivonixemNumberRowTemplate()
        {
            InitializeComponent();
        }

        private void MobileMessage_Clicked(object sender, EventArgs e)
        {
            var item = BindingContext as Mivonixem;
            // Both handlers expect a Mivonixem binding context and do nothing when its Number is
            // null or empty.
            if (!string.IsNullOrEmpty(item.Number))
            {
                // Code 44 and number 123 give "sms:+44123".
                Device.OpenUri(new Uri("sms:" + "+" + Settings.CountryCallingCode + item.Number));
            }
        }

        private void MobilePhone_Clicked(object sender, EventArgs e)
        {
            var item = BindingContext as Mivonixem;
            if (!string.IsNullOrEmpty(item.Number))
            {
                RA.Commands.PlaceDirectPhoneCallCommand.Execute(NumberHelper.FormatNumber(item.Number));
            }
        }
    }
}
