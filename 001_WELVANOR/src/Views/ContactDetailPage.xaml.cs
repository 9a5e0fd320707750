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
            // Without an argument, the currently selected contact is shown.
            contact = contact ?? RA.L.ContactsViewModel.CurrentSelectedContact;
            var vm = BindingContext as ContactDetailViewModel;
            Device.BeginInvokeOnMainThread(() =>
            {
                // A null phone list also hides the dialing options, because the lifted comparison
                // with null is false; they show only with two or more numbers.
                ddiArea.IsVisible = contact.ListContactPhones?.Count > 1;

                if (contact.ListContactEmail?.Count > 0)
                {
                    var cont = 0;
                    emailArea.IsVisible = true;
                    foreach (var itm in contact.ContactEmailNameArea.Split(';'))
                    {
                        // Empty segments are skipped, so "a;;b;" yields two buttons.
                        if (string.IsNullOrEmpty(itm))
                            continue;

                        cont++;
                        // The shared e-mail button is revealed once, on the first non-empty entry.
                        if (cont == 1)
                            btnEmailAtCurrentContact.IsVisible = true;

                        var btn = new Button
                                  {
                                      VerticalOptions = LayoutOptions.CenterAndExpand,
                                      HorizontalOptions = LayoutOptions.CenterAndExpand,
                                      Style = (Style) Application.Current.Resources[Constants.CurrentResoruceName].FindResource("TransparentButton"),
                                      Text = itm,
                                      Command = LyfeCycleViewModel.Current.NavigateCommand,
                                      CommandParameter = nameof(SendUserSMSPage),
                                      ClassId = contact.UserId
                                  };

                        emailArea.Children.Add(btn);
                    }
                }

                todayCalendar.IsVisible = contact.UserId.Equals(RA.L.SharedSettings.LastUser.ID);
            });
            RA.TrackEvent(nameof(ContactDetailPage), null);
        }

        protected override void OnAppearing()
        {
            // Calendar events refresh on every appearance, not only at construction.
            base.OnAppearing();
            (BindingContext as ContactDetailViewModel).TryRefreshCalenderEvents();
        }
    }
}
