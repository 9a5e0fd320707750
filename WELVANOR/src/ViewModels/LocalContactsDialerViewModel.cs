using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using WELVANOR.Helpers;
using WELVANOR.Models;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
	public class LocalContactsDialerViewModel : BaseViewModel
	{
		public LocalContactsDialerViewModel()
		{
			// IsBusy stays set until contacts are available: the handler runs at once if they are
			// already loaded, otherwise on DataLoadCompleted.
			IsBusy = true;

			if (RA.L.LocalContacts.IsDataLoadCompleted)
				LocalContacts_DataLoadCompleted(null, null);
			else
				RA.L.LocalContacts.DataLoadCompleted += LocalContacts_DataLoadCompleted;

			// Watching for changing on search field
			SearchTextChangedCommand = new Command<TextChangedEventArgs>(SearchTextChanged);

			// Selecting contact in search box will add it to dial field  
			ItemSelectedCommand = new Command<LocalContact>(ItemSelectedChanged);

			// Place phone call
			PlacePhoneCallCommand = new Command(PlacePhoneCallClicked);

			// When local contacts open by default the dial button is disabled
			DisableDialButton();
		}

		// Used to reset search after empty text
		public List<LocalContact> Collection { get; set; }

		public ICommand SearchTextChangedCommand { get; set; }
		public ICommand ItemSelectedCommand { get; set; }
		public ICommand PlacePhoneCallCommand { get; set; }

		IEnumerable itemssource;
		public IEnumerable ItemsSource
		{
			get => itemssource;
			set => SetProperty(ref itemssource, value);
		}

		string dialednumber;
		public string DialedNumber
		{
			get => dialednumber;
			set => SetProperty(ref dialednumber, value);
		}

		bool isdialbuttonenabled;
		public bool IsDialButtonEnabled
		{
			get => isdialbuttonenabled;
			set => SetProperty(ref isdialbuttonenabled, value);
		}

		Color dialbuttonbackgroundcolor;
		public Color DialButtonBackgroundColor
		{
			get => dialbuttonbackgroundcolor;
			set => SetProperty(ref dialbuttonbackgroundcolor, value);
		}

		void LocalContacts_DataLoadCompleted(object sender, EventArgs e)
		{
			// Collection keeps the full list so that an empty search can restore it, while
			// ItemsSource is what the view shows.
			ItemsSource = Collection = RA.L.LocalContacts.Collection;

			IsBusy = false;
		}

		// Searches local contacts
		void SearchTextChanged(TextChangedEventArgs e)
		{
			// Getting value that user entered
			string text = e.NewTextValue;

			// Checking if the entered characters are numbers
			bool isNumericValue = NumberHelper.IsNumeric(text);

			// Non-numeric text leaves DialedNumber at its previous value and only disables the
			// dial button.
			if (isNumericValue)
				DialedNumber = text;
			else
				DisableDialButton();

			// Resets to origin
			if (string.IsNullOrWhiteSpace(text))
			{
				ItemsSource = Collection;

				// Clearing the search also clears DialedNumber.
				DialedNumber = text;

				return;
			}

			// Checking if value is in local phone contacts
			var collection = (Collection ?? Enumerable.Empty<LocalContact>()).Where(x => (x.Name?.ToUpper().Contains(text.ToUpper()) ?? false) ||
												   (Convert.ToString(x.Number)?.Replace("-", string.Empty)
																							   .Replace(" ", string.Empty).Contains(text) ?? false) ||
												   (x.Emails?.Any(m => m.ToUpper().Contains(text.ToUpper())) ?? false) ||
												   (x.Label?.ToUpper().Contains(text.ToUpper()) ?? false));

			// Disable dial button if any item found
			if (collection.Any())
				DisableDialButton();
			// Enabling dial button for numeric values when the was no matches 
			else if (isNumericValue)
				EnableDialButton();

			// Name, email and label match case-insensitively, and numbers match after removing
			// dashes and spaces, so "555" finds "+1 555-0100". The query is lazy and is evaluated
			// again by Any() and by the view.
			ItemsSource = collection;
		}

		void ItemSelectedChanged(LocalContact localcontact)
		{
			// PlacePhoneCallClicked is async void and not awaited, so EnableDialButton runs as
			// soon as the call's first await yields.
			DialedNumber = localcontact.Number;

			PlacePhoneCallClicked();

			EnableDialButton();
		}

		async void PlacePhoneCallClicked()
		{
			// The button is disabled during the call to block repeat taps, and it is re-enabled
			// afterwards whatever the call's result.
			IsDialButtonEnabled = false;

			IsBusy = true;

			await RA.L.OutgoingCallerIDViewModel.PlacePhoneCall(DialedNumber);

			IsDialButtonEnabled = true;

			IsBusy = false;
		}

		/// <summary>
		/// State and colour are always set together so that the button's look matches whether it
		/// can be tapped.
		/// </summary>
		void EnableDialButton()
		{
			IsDialButtonEnabled = true;

			DialButtonBackgroundColor = RA.C.CallButtonColor;
		}

		void DisableDialButton()
		{
			IsDialButtonEnabled = false;

			DialButtonBackgroundColor = RA.C.InactivatedButtonColor;
		}
	}
}
