/*
 * Shows one contact's details: the constructor uses the given contact or the currently selected
 * one and starts the view model's loading, and each appearance refreshes calendar events.
 */
using WELVANOR.Models;
using WELVANOR.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactDetailPage : BasePage
    {
        public ContactDetailPage(Contact contact = null)
        {
            InitializeComponent();
            contact = contact ?? RA.L.ContactsViewModel.CurrentSelectedContact;
            // Init is not awaited, so the constructor returns before loading finishes; the cast
            // relies on InitializeComponent having set a ContactDetailViewModel as BindingContext.
            _ = ((ContactDetailViewModel)BindingContext).Init(contact);
            RA.TrackEvent(nameof(ContactDetailPage), null);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as ContactDetailViewModel).TryRefreshCalenderEvents();
        }
    }
}
