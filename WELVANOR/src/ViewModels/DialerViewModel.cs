/*
 * Holds the number typed on a dial pad and exposes commands that append a tapped digit, drop the
 * last digit, place the call through OutgoingCallerIDViewModel, and open the local contacts page
 * after a permission check.
 */
using System;
using System.Windows.Input;
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Views;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
	public class DialerViewModel : BaseViewModel
	{
		public DialerViewModel()
		{
			// The call is placed only after contacts data has finished loading, and otherwise the
			// command just toggles IsBusy. The selected outgoing caller ID is retrieved first, and
			// the number is cleared only when PlacePhoneCall reports success, so it stays for a
			// retry.
			PlacePhoneCallCommand = new Command(async () =>
			{ 
				IsBusy = true;

				if (RA.L.ContactsViewModel.IsDataLoadCompleted)
				{
					await RA.L.OutgoingCallerIDViewModel.RetrieveSelectedOutgoingCallerID();

					if (await RA.L.OutgoingCallerIDViewModel.PlacePhoneCall(DialedNumber))
						DialedNumber = string.Empty;
				}

				IsBusy = false;
			});

			// Sets the entere value to number label
			TappedDigitsCommand = new Command((paramater) =>
			{
				// The parameter is interpolated, so a null parameter appends nothing; for example,
				// "55" followed by a tap on "1" gives "551".
				DialedNumber += $"{paramater}";
			});

			// Removes last digit form number label
			OmitLastDigitCommand = new Command(() =>
			{
				// The null-conditional length check turns a null or empty number into a no-op
				// instead of a call to Remove.
				if (dialednumber?.Length > 0)
					DialedNumber = DialedNumber.Remove(DialedNumber.Length - 1);
			});

			// Opens local view of phone contacts
			OpenLocalContactsCommand = new Command(async () =>
			{ 
				// Without contacts permission the command returns before pushing the page; with
				// it, loading is started if needed and the page is pushed once that call returns.
				bool isContactsPermissionGranted = await LocalContacts.IsPermissionGranted();

				if (isContactsPermissionGranted)
				{
					if (!RA.L.LocalContacts.IsDataLoadCompleted)
						RA.L.LocalContacts.TryLoadingLocalContacts();
				}
				else
					return;

				await PushModalAsync(new LocalContactsDialerPage());
			});
		}

		public ICommand PlacePhoneCallCommand { get; set; }
		public ICommand TappedDigitsCommand { get; set; }
		public ICommand OmitLastDigitCommand { get; set; }
		public ICommand OpenLocalContactsCommand { get; set; }

		string dialednumber;
		public string DialedNumber
		{
			get => dialednumber;
			set => SetProperty(ref dialednumber, value);
		}
	}
}
