/*
 * Holds one group's number items (Mivonixem), lets the user mark some of them, and opens the
 * device SMS composer with the marked numbers. Selection lives in each item's IsSelectedSMS flag,
 * which is set by the select-all checkbox or toggled by selection changes in the collection view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using WELVANOR.ExtendedControls;
using WELVANOR.Helpers;
using WELVANOR.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
	public class GroupSMSViewModel : BaseViewModel
	{
		public GroupSMSViewModel() : base()
		{
			Collection = new List<Mivonixem>();

			SendGroupSMSCommand = new Command(async () =>
			{
				try
				{
					// IsBusy blocks a second send while one is running; it is cleared after a 500
					// ms pause, or in the catch if the composer fails.
					if (IsBusy)
						return;

					IsBusy = true;

					// Recipients are the Number of every item flagged IsSelectedSMS, and the body
					// is empty so the text is written in the composer.
					await Sms.ComposeAsync(new SmsMessage
					{
						Body = "",
						Recipients = Collection.Where(x => x.IsSelectedSMS).Select(x => x.Number).ToList()
					});

					await System.Threading.Tasks.Task.Delay(500);

					IsBusy = false;
				}
				catch (Exception ex)
				{
					LogHelper.I.Error(" Could not start SMS default app. ", ex);

					IsBusy = false;
				}
			});

			// The parameter must be a Checkbox, and its state is copied to every item in
			// Collection.
			SelectAllCommand = new Command((checkbox) =>
				{
					var ischecked = (checkbox as Checkbox).IsChecked;

					Collection.ForEach(x =>
					{
						x.IsSelectedSMS = ischecked;
					});
				});

			MultiSelectionChangedCommand = new Command<SelectionChangedEventArgs>((SelectionChangedEventArgs e) =>
			{
				// Comparing counts finds the one item that was added or removed, and its flag is
				// then flipped. For example, selecting A changes the count from 0 to 1, Except
				// yields A, and A becomes selected.
				if (e.CurrentSelection.Count > e.PreviousSelection.Count)
				{
					var newItem = e.CurrentSelection.Except(e.PreviousSelection).FirstOrDefault() as Mivonixem;

					newItem.IsSelectedSMS = !newItem.IsSelectedSMS;
				}

				else if (e.CurrentSelection.Count < e.PreviousSelection.Count)
				{
					var removedItem = e.PreviousSelection.Except(e.CurrentSelection).FirstOrDefault() as Mivonixem;

					removedItem.IsSelectedSMS = !removedItem.IsSelectedSMS;
				}
			});
		}

		public string Name { get; set; }

		public List<Mivonixem> Collection { get; set; }

		public ICommand MultiSelectionChangedCommand { get; set; }
		public ICommand SendGroupSMSCommand { get; set; }
		public ICommand SelectAllCommand { get; set; }
	}
}
