/*
 * Applies a DND, pause, call-forward or dual-call action to one Mivonixem: at once through
 * MivonixemActionREST, as a timed entry through StateScheduleHandler, or both. The constructor
 * seeds the toggle from the current state and the date and time pickers from an existing schedule
 * row or from now, then attaches phone number validations. TrySave checks the chosen times and
 * saves the schedule when automatic expiration is on. It applies the action immediately unless a
 * delayed start is checked, then closes the page with a toast or shows an error, depending on the
 * last result.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Services;
using WELVANOR.Validations;
using WELVANOR.Validations.Rules;
using Xamarin.Forms;
using WELVANOR.Resx;

namespace WELVANOR.ViewModels
{
	/// <summary>
	/// Phone action view model.
	/// </summary>
	public class MePhoneactionViewModel : BaseViewModel
	{
		#region Properties

		public ICommand ValidatePhoneNumberCommand { get; set; }

		private bool _isValid;

		public bool IsValid
		{
			get => this._isValid;
			set
			{
				this._isValid = value; 
				this.RaisePropertyChanged(() => IsValid);
			}
		}

		public Mivonixem Mivonixem { get; private set; }
		public StateScheduleRow StateScheduleRow { get; private set; }
		PhoneActionID PhoneActionID { get; set; }

		private bool stateScheduleActionIsToggled;
		public bool StateScheduleActionIsToggled
		{
			get => stateScheduleActionIsToggled;
			set => SetProperty(ref stateScheduleActionIsToggled, value);
		}

		private bool automatictimeExpirationIsToggled;
		public bool AutomaticTimeExpirationIsToggled
		{
			get => automatictimeExpirationIsToggled;
			set => SetProperty(ref automatictimeExpirationIsToggled, value);
		}

		private bool delayedstartischecked;
		public bool DelayedStartIsChecked
		{
			get => delayedstartischecked;
			set => SetProperty(ref delayedstartischecked, value);
		}

		public string Description { get; set; }

		private TimeSpan plannedstarttimepicker;
		public TimeSpan PlannedStartTimePicker
		{
			get => plannedstarttimepicker;
			set => SetProperty(ref plannedstarttimepicker, value);
		}

		private DateTime plannedstartdatepicker;
		public DateTime PlannedStartDatePicker
		{
			get => plannedstartdatepicker;
			set => SetProperty(ref plannedstartdatepicker, value);
		}

		private TimeSpan plannedendtimepicker;
		public TimeSpan PlannedEndTimePicker
		{
			get => plannedendtimepicker;
			set => SetProperty(ref plannedendtimepicker, value);
		}

		private DateTime plannedenddatepicker;
		public DateTime PlannedEndDatePicker
		{
			get => plannedenddatepicker;
			set => SetProperty(ref plannedenddatepicker, value);
		}

		public ValidatableObject<string> PhoneNumberValidationProperty { get; set; }

		private string phoneactionparameterNumber;
		public string PhoneActionParameterNumber
		{
			get => phoneactionparameterNumber;
			set
			{
				// Each new number is also copied into the validatable object, so
				// ValidatePhoneNumberCommand checks the latest entry. IsValid changes only when
				// that command runs.
				SetProperty(ref phoneactionparameterNumber, value);
				PhoneNumberValidationProperty.Value = value;
			}
		}

		#endregion


		#region Public helpers methods

		public async Task ShowUnfoundNumberAlert()
		{
			await MainPage.DisplayAlert(AppResources.UnfoundNumber,
				AppResources.NumberOrExtensionNotFoundMessage + "\n" + AppResources.CorrectNumberThenTryAgain,
				AppResources.Ok);
		}

		/// <summary>
		/// res ends up holding the result of the last step that ran, schedule or immediate, and
		/// that result alone decides the outcome at the end.
		/// </summary>
		public async Task TrySave()
		{
			if (Mivonixem == null)
			{
				await DisplayUnloadedDataAlert();
				return;
			}

			DataResponseResult res = null;
			string msg = String.Empty;
			if (AutomaticTimeExpirationIsToggled)
			{
				// The date picker supplies the day and the time picker the time of day, so a
				// picked day plus 17:30 gives that day at 17:30. That end must lie after the
				// current time.
				var plannedEndTime = PlannedEndDatePicker.Date + PlannedEndTimePicker;
				if (plannedEndTime <= DateTime.Now)
				{
					await MainPage.DisplayAlert(AppResources.ImproperValue,
						AppResources.YouSelectedTimeInPastMessage,
						AppResources.Ok);
					return;
				}

				// Without a delayed start the schedule begins five seconds before now: at 14:00:00
				// the start is 13:59:55, so it is already past when saved.
				var plannedStartTime = DateTime.Now.AddSeconds(-5);
				if (DelayedStartIsChecked)
				{
					plannedStartTime = PlannedStartDatePicker.Date + PlannedStartTimePicker;
					if (plannedStartTime <= DateTime.Now)
					{
						await MainPage.DisplayAlert(AppResources.ImproperValue,
							AppResources.YouSelectedTimeInPastMessage,
							AppResources.Ok);
						return;
					}
				}

				// Catches an end at or before a delayed start, e.g. a start of 10:00 and an end of
				// 09:30 on the same day.
				if (plannedEndTime <= plannedStartTime)
				{
					await MainPage.DisplayAlert(AppResources.ImproperValue,
						AppResources.EndtimeGreaterThanStarttimeMessage,
						AppResources.Ok);
					return;
				}

				var handler = new StateScheduleHandler(StateScheduleRow);
				// The off action IDs add nothing to the handler, but its TrySave is still called
				// with the times and description.
				switch (PhoneActionID)
				{
					case PhoneActionID.DNDOn:
						handler.AddDNDAction(Mivonixem);
						break;
					case PhoneActionID.PauseOn:
						handler.AddPauseAcion(Mivonixem);
						break;
					case PhoneActionID.CallForwardOn:
						handler.AddCFWDAcion(Mivonixem, PhoneActionParameterNumber);
						break;
					case PhoneActionID.DualCallOn:
						handler.AddDualcallAcion(Mivonixem, PhoneActionParameterNumber);
						break;
					case PhoneActionID.PauseOff:
						break;
					case PhoneActionID.CallForwardOff:
						break;
				}
				// Only a successful schedule save adds text to msg. On failure res keeps the
				// failed result, which the final check reports unless the immediate step replaces
				// it.
				res = await handler.TrySave(plannedStartTime, plannedEndTime, Description);
				if (res.IsSuccessDataRetrieved)
					msg += $"{Mivonixem.MobileOrExtension } {AppResources.ScheduleSavedSuccessfully}";
			}

			// Runs whenever no delayed start is checked, whether or not a schedule was saved
			// above, so a schedule and an immediate change can both happen.
			if (!DelayedStartIsChecked)
			{
				var service = new MivonixemActionREST(Mivonixem);
				switch (PhoneActionID)
				{
					case PhoneActionID.DNDOn:
						// DND and pause are sent only when the toggle differs from the current
						// state. With the state already DND the toggle starts off, so saving
						// unchanged calls RemoveDND, while switching it on sends nothing and
						// leaves res as it was.
						if (StateScheduleActionIsToggled && Mivonixem.State != MivonixemState.DND)
						{
							res = await service.SetDND();
						}
						else if (!StateScheduleActionIsToggled && Mivonixem.State == MivonixemState.DND)
						{
							res = await service.RemoveDND();
						}
						break;
					case PhoneActionID.PauseOn:
						if (StateScheduleActionIsToggled && Mivonixem.State != MivonixemState.Paused)
						{
							res = await service.SetPause();
						}
						else if (!StateScheduleActionIsToggled && Mivonixem.State == MivonixemState.Paused)
						{
							res = await service.RemovePause();
						}
						break;
					case PhoneActionID.CallForwardOn:
						// Call forward and dual call are sent on every save, using the number from
						// the entry field.
						res = await service.SetCFWD(PhoneActionParameterNumber);
						break;
					case PhoneActionID.DualCallOn:
						res = await service.SetDuallCall(PhoneActionParameterNumber);
						break;
					case PhoneActionID.PauseOff:
						break;
					case PhoneActionID.CallForwardOff:
						break;
				}

				if (res != null && res.IsSuccessDataRetrieved)
				{
					msg += res.ExtraMessage;
				}
				else if (res != null && !res.IsSuccessDataRetrieved)
				{
					// An immediate failure returns here, after any schedule entry above has
					// already been saved.
					await MainPage.DisplayAlert(AppResources.Error + " !",
						res.ExtraMessage,
						AppResources.Ok);

					return;
				}
			}

			// When neither step produced a result, e.g. a DND toggle matching the current state
			// with expiration off, res is null and the page stays open with no message.
			if (res != null && res.IsSuccessDataRetrieved)
			{
				await PopModalAsync();
				RA.T.Show(msg);
			}
			else if (res!=null && !res.IsSuccessDataRetrieved)
			{
				// Reached only when the schedule save failed and no immediate call replaced its
				// result.
				await MainPage.DisplayAlert(AppResources.Error + " !",
					msg,
					AppResources.Ok);
			}
		}

		#endregion


		#region Private helpers methods

		private void AddValidations()
		{
			#region Add general input field validations

			// Every number must be non-empty and numeric before the own-number checks apply.
			PhoneNumberValidationProperty.Validations.AddRange(new IValidationRule<string>[]
			{
				new ShouldNotBeNullOrEmptyStringValidationRule(AppResources.ValidationErrorMessage_ThisFieldCantBeEmpty),
				new ShouldBeNumericValidationRule(AppResources.ValidationErrorMessage_OnlyNumericCharacters),
			});

			#endregion

			#region Add number dependence validations 

			// The own-number rules are added only for a non-empty number or extension, and read it
			// through a lambda so the comparison uses the value at validation time. Mivonixem must
			// be set before this runs.
			if (!String.IsNullOrEmpty(Mivonixem.Number))
			{
				PhoneNumberValidationProperty.Validations.Add(new PhoneNumbersMustNotEqualValidationRule(
					() => Mivonixem.Number,
					AppResources.ValidationErrorMessage_CantSetCallForwardingToOwnNumber
				));
			}
			if (!String.IsNullOrEmpty(Mivonixem.Extension))
			{
				PhoneNumberValidationProperty.Validations.Add(new PhoneNumbersMustNotEqualValidationRule(
					() => Mivonixem.Extension,
					AppResources.ValidationErrorMessage_CantSetCallForwardingToOwnNumber
				));
			}

			#endregion
		}

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="T:WELVANOR.ViewModels.MePhoneactionViewModel"/> class.
		/// </summary>
		/// <param name="mivonixem">Mivonixem.</param>
		/// <param name="phoneActionID">Phone action identifier.</param>
		/// <param name="statescheduleRow">Statechedule row.</param>
		public MePhoneactionViewModel(Mivonixem mivonixem, PhoneActionID phoneActionID, StateScheduleRow statescheduleRow)
		{
			PhoneNumberValidationProperty = new ValidatableObject<string>(nameof(PhoneNumberValidationProperty));

			Mivonixem = mivonixem;
			PhoneActionID = phoneActionID;
			StateScheduleRow = statescheduleRow;

			if (phoneActionID == PhoneActionID.DNDOn)
			{
				// The toggle starts as the opposite of the current state, so leaving it unchanged
				// flips the state; a phone not in DND starts toggled on.
				StateScheduleActionIsToggled = Mivonixem.State == MivonixemState.DND ? false : true;
			}
			else if (phoneActionID == PhoneActionID.PauseOn)
			{
				StateScheduleActionIsToggled = Mivonixem.State == MivonixemState.Paused ? false : true;
			}

			// A row whose schedule has an end time fills the pickers from it and turns on
			// expiration and delayed start. Its start time must then be set too, since .Value is
			// read.
			var statescadedule = statescheduleRow?.StateSchedule;
			if (statescadedule != null
					&& statescadedule.PlannedEndTime.HasValue)
			{
				automatictimeExpirationIsToggled = true;
				plannedstarttimepicker = statescadedule.PlannedStartTime.Value.TimeOfDay;
				plannedstartdatepicker = statescadedule.PlannedStartTime.Value.Date;
				plannedendtimepicker = statescadedule.PlannedEndTime.Value.TimeOfDay;
				plannedenddatepicker = statescadedule.PlannedEndTime.Value.Date;
				DelayedStartIsChecked = true;
				Description = statescadedule.Description;
			}
			else
			{
				// Otherwise both date pickers and both time pickers start at the current date and
				// time of day.
				plannedstartdatepicker = plannedenddatepicker = DateTime.Now;
				plannedstarttimepicker = plannedendtimepicker = DateTime.Now.TimeOfDay;
			}

			AddValidations();


			ValidatePhoneNumberCommand = new Command(() =>
			{
				IsValid = PhoneNumberValidationProperty.Validate();
			});
		}
	}
}
