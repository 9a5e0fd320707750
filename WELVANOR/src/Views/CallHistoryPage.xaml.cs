/*
 * Hands this page's Navigation to the CallHistoryViewModel held in BindingContext, then
 * initializes it with a set of phone numbers and a row count. The parameterless constructor builds
 * those numbers from the logged-in contact's extension, named with the localized "Me" text.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WELVANOR.ViewModels;
using WELVANOR.Models;
using WELVANOR.Helpers;
using WELVANOR.Resx;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CallHistoryPage : BasePage
    {
        public CallHistoryPage()
        {
            InitializeComponent();
            backtoolbar.IsVisible = true;
            var loggedInPhoneNumbers = new PhonesNumbers(RA.L?.LoggedInContact, PhoneType.Extension) { Name = AppResources.Me, IsLoggedInContact = true };
            (BindingContext as CallHistoryViewModel).Navigation = Navigation;
            (BindingContext as CallHistoryViewModel).Init(loggedInPhoneNumbers, Settings.MineCallHistoryRowsCount);
            RA.TrackEvent("MyCallHistoryPage");
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one leaves backtoolbar visibility as the XAML
        /// sets it.
        /// </summary>
        public CallHistoryPage(PhonesNumbers phoneNumbers, int rowsCount, string trackingName = "MyCallHistoryPage")
        {
            InitializeComponent();
            (BindingContext as CallHistoryViewModel).Navigation = Navigation;
            (BindingContext as CallHistoryViewModel).Init(phoneNumbers, rowsCount);
            RA.TrackEvent(trackingName);
        }
    }
}
