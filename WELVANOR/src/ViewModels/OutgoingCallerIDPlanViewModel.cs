/*
 * Edits or creates a plan that switches a mobile's outgoing caller ID on a schedule. Init must run
 * before the commands. For a new plan it builds a schedule for the number selected in
 * RA.L.OutgoingCallerIDViewModel; for an existing plan it selects the picker entry matching it;
 * either way it fills the end-date fields. The picker, the repeated-days page and the end-date
 * fields write into Schedule. SavePlan completes the start and end fields before saving or
 * updating through OutgoingCallerIDScheduleActionREST, and DeletePlan removes an existing plan the
 * same way.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Services;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
	public class OutgoingCallerIDPlanViewModel : BaseViewModel
	{
		#region Commands

		public ICommand AppearingCommand { get; set; }
		public ICommand DeletePlanCommand { get; set; }
		public ICommand SelectedIndexChangedCommand { get; set; }
		public ICommand RepeatedDaysCommand { get; set; }
		public ICommand SavePlanCommand { get; set; }

		#endregion

		#region Private accessor fields

		private bool isnewplan;
		private OutgoingCallerIDSchedule schedule;
		private DateTime enddate;
		private string formatedrepeateddays = String.Empty;
		/// <summary>
		/// -1 stands for no caller ID chosen, and SavePlan refuses to save while it stays -1.
		/// </summary>
		private int pickerselectedindex;
		private bool isplannedendtimechecked;

		#endregion

		#region Public properties

		public List<Mivonixem> MeMobileNumbers => RA.L.LoggedInContact.MivonixemsAsNumber;

		public bool IsNewPlan
		{
			get => isnewplan;
			set => SetProperty(ref isnewplan, value);
		}

		public OutgoingCallerIDSchedule Schedule
		{
			get => schedule;
			set => SetProperty(ref schedule, value);
		}

		public DateTime EndDate
		{
			get => enddate;
			set => SetProperty(ref enddate, value);
		}

		public string FormatedRepeatedDays
		{
			get => formatedrepeateddays;
			set => SetProperty(ref formatedrepeateddays, value);
		}

		public int PickerSelectedIndex
		{
			get => pickerselectedindex;
			set => SetProperty(ref pickerselectedindex, value);
		}

		public bool IsPlannedEndtimeChecked
		{
			get => isplannedendtimechecked;
			set => SetProperty(ref isplannedendtimechecked, value);
		}

		#endregion

		public OutgoingCallerIDPlanViewModel()
		{
			AppearingCommand = new Command(() =>
			{
				// The summary is rebuilt from schedule.ToString() each time the page appears, for
				// example after returning from the repeated-days page that received this Schedule.
				// It dereferences schedule, so Init must have run.
				this.FormatedRepeatedDays = schedule.ToString();
			});
			DeletePlanCommand = new Command(DeletePlan);
			SelectedIndexChangedCommand = new Command(ChangeSelectedNumber);
			RepeatedDaysCommand = new Command(async () =>
			{
				await PushModalAsync(new Views.OutgoingCallerIDPlanRepeatedDaysPage(Schedule));
			});
			SavePlanCommand = new Command(SavePlan);
			pickerselectedindex = -1;
		}


		#region Public helpers methods

		public void Init(OutgoingCallerIDSchedule schedule)
		{
			this.Schedule = schedule;
			// A null schedule means a new plan. It starts with the mobile currently selected in
			// the caller ID list and IsNewPlan set, and the picker stays at -1 until a caller ID
			// is picked.
			if (this.Schedule == null)
			{
				Schedule = new OutgoingCallerIDSchedule
				{
					MobileInfo = RA.L.OutgoingCallerIDViewModel.SelectedMobileNumber,
					Mobile = RA.L.OutgoingCallerIDViewModel.SelectedMobileNumber.Number,
				};
				Title = Schedule.MobileInfo.FormattedNumber + ": " + Resx.AppResources.NewPlan;
				IsNewPlan = true;
			}
			else
			{
				// FindIndex gives -1 when no entry's number matches the plan's OutgoingMobile,
				// which leaves the picker empty and blocks saving until one is chosen.
				PickerSelectedIndex = RA.L.OutgoingCallerIDViewModel.Collection.FindIndex(x => x.Number == schedule.OutgoingMobile);
				Title = Schedule.MobileInfo.FormattedNumber + ": " + Schedule.Title;
			}

			if (Schedule.EndDate.HasValue) 
				IsPlannedEndtimeChecked = true;
			// Without a saved end date the picker shows today and the end-time switch keeps its
			// current value.
			EndDate = Schedule.EndDate ?? DateTime.Today;
		}

		#endregion


		#region Private helpers methods

		private async void DeletePlan()
		{
			// A plan that was never saved has nothing to delete, so the user is only asked whether
			// to close the page.
			if (Schedule == null || IsNewPlan)
			{
				var yes = await DisplayAlert(Resx.AppResources.NotSupportedPlan, Resx.AppResources.NotCreatedPlanMessage, Resx.AppResources.Yes, Resx.AppResources.No);
				if (yes)
					await PopModalAsync();
				return;
			}

			var confirmation = await DisplayAlert(Resx.AppResources.DeleteConfirmation, Resx.AppResources.OutgoingCallerIdDeletePlanConfirmation, Resx.AppResources.Yes, Resx.AppResources.No);
			if (!confirmation) return;

			var service = new OutgoingCallerIDScheduleActionREST(Schedule);
			var res = await service.Delete();
			if (res.IsSuccessDataRetrieved)
			{
				await PopModalAsync();
				RA.T.Show(res.ExtraMessage);
			}
			else
			{
				await DisplayAlert(Resx.AppResources.FailedToDelete, Schedule.Title + " " + Resx.AppResources.ScheduleCouldNotBeDeleted + ".", Resx.AppResources.Cancel);
			}
		}

		private void ChangeSelectedNumber(object sender)
		{
			// Expects the Picker as the parameter, with a selected OutgoingCallerID; both its
			// number and the object itself are copied into the schedule.
			var mobile = (OutgoingCallerID)(sender as Picker).SelectedItem;
			Schedule.OutgoingMobile = mobile.Number;
			Schedule.OutgoingCallerID = mobile;
		}

		public async void SavePlan(object sender)
		{
			if (Schedule == null) return;

			if (PickerSelectedIndex == -1)
			{
				await MainPage.DisplayAlert(
					Resx.AppResources.UncompletedAction,
					Resx.AppResources.SelectNumberYouWantToApplyPlanFor,
					Resx.AppResources.Ok);
				return;
			}

			var plan = Schedule;
			if (IsPlannedEndtimeChecked)
			{
				// The end date must be strictly after today: an end date of today is rejected, and
				// tomorrow is accepted.
				if (EndDate <= DateTime.Today)
				{
					await MainPage.DisplayAlert(Resx.AppResources.ImproperValue,
						Resx.AppResources.EnddateShouldBeInFutureMessage,
						Resx.AppResources.Ok);
					return;
				}
			}

			((Button)sender).IsEnabled = false;
			// The sender button has just been disabled for the request. EmployeeId needs a
			// logged-in contact, since .Value on a null result throws.
			plan.EmployeeId = (RA.L.LoggedInContact?.Employee.ID).Value;
			// The start is today's date plus the plan's time of day, so a StartTimeSpan of 08:30
			// gives today at 08:30. StartTime is that value as text in TimeFormat.
			plan.StartDate = DateTime.Today + plan.StartTimeSpan;
			plan.StartTime = plan.StartDate?.ToString(TimeFormat);

			if (IsPlannedEndtimeChecked)
			{
				plan.EndDate = EndDate;
				plan.EndTime = plan.EndDate?.ToString(TimeFormat);
			}
			else
			{
				// Clearing both end fields when the switch is off sends the plan without an end.
				plan.EndDate = null;
				plan.EndTime = null;
			}

			DataResponseResult res;
			// plan refers to the same object as Schedule. A new plan is created with Save and an
			// existing one sent with Update.
			if (IsNewPlan)
			{
				var service = new OutgoingCallerIDScheduleActionREST(plan);
				res = await service.Save();
			}
			else
			{
				var service = new OutgoingCallerIDScheduleActionREST(plan);
				res = await service.Update();
			}

			if (res.IsSuccessDataRetrieved)
			{
				await PopModalAsync();
				RA.T.Show(res.ExtraMessage);
			}
			else
			{
				// The failure alert adds the service's exception message, and the button is
				// re-enabled after either outcome.
				await MainPage.DisplayAlert(Resx.AppResources.FailedToSave, plan.Title + " " + Resx.AppResources.ScheduleCouldNotBeSaved + ".\n" + res.ExceptionMessage, Resx.AppResources.Cancel);
			}

			((Button)sender).IsEnabled = true;
		}
		#endregion
	}
}
