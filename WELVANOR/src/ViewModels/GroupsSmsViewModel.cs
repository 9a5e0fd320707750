/*
 * Builds one GroupSMSViewModel for each contact group, named by the group key and filled with
 * every number of every contact in that group. Groups with no numbers are dropped. Selecting a
 * group opens SendGroupSMSPage for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Views;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
	public class GroupsSmsViewModel : BaseViewModel
	{
		public GroupsSmsViewModel() : base()
		{ 
			Collection = RA.L.ContactsViewModel.ContactsGroups.Select(a=>new GroupSMSViewModel 
            { 
                Name = a.Key,
                Collection = a.SelectMany(d=>d.Contact.MivonixemsAsNumber).ToList() 
            }).Where(x=>x.Collection.Count>0).ToList();
			
			ItemSelectedCommand = new Command<GroupSMSViewModel>(async (GroupSMSViewModel selectedGroup) =>
			{
				if (selectedGroup == null)
					return;

				// IsBusy stays set until the modal push completes, so a second tap during the push
				// is ignored.
				if (IsBusy)
					return;
				
				IsBusy = true;

				await PushModalAsync(new SendGroupSMSPage(selectedGroup));

				IsBusy = false;
			});
		}

		public List<GroupSMSViewModel> Collection { get; set; }

		public ICommand ItemSelectedCommand { get; set; }
	}
}
