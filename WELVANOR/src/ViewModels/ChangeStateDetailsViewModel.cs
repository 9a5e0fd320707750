/*
 * Backs a page that changes an employee's state, either at once or as a schedule with a start and
 * an end, optionally with a DND or pause action for each Mivonixem. Init takes the contact, the
 * chosen state and an optional existing StateScheduleRow, builds Collection from the contact's
 * Mivonixems, and fills the pickers from the schedule when there is one. SaveCommand runs TrySave.
 * TrySave either sends the state change and each Mivonixem action right away through REST calls,
 * or checks the times and hands everything to a StateScheduleHandler. The messages from all calls
 * are joined and shown once at the end, and the modal closes only when no call failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using WELVANOR.Models;
using WELVANOR.Resx;
using WELVANOR.Services;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    /// <summary>
    /// Init must run before SaveCommand is used, because TrySave reads Contact.Mivonixems and
    /// Collection.
    /// </summary>
    public class ChangeStateDetailsViewModel: BaseViewModel
    {
        
        public ChangeStateDetailsViewModel()
        {
            
            // IsBusy stays raised for the whole save. The early returns in TrySave after a
            // validation alert still come back to this lambda, so the flag is cleared on those
            // paths too.
            SaveCommand = new Command(async () =>
            {
                IsBusy = true;
                await TrySave();
                IsBusy = false;
            });
        }
        /// <summary>
        /// Call once after construction. stateScheduleRow may be null for a new change; the pickers
        /// then start at the current date and time, and both schedule switches keep their default
        /// of false.
        /// </summary>
        public void Init(Contact contact, EmployeeState employeestate, StateScheduleRow stateScheduleRow)
        {
            EmployeeState = employeestate;
            StateScheduleRow = stateScheduleRow;
            Contact = contact;
            // Collection is built after Contact is set, because GetMivonixemsActionState returns
            // null when Contact is null.
            Collection = GetMivonixemsActionState();

            // An existing schedule turns on both automatic expiration and delayed start, so a
            // later save takes the scheduled path with the stored start time.
            var schedule = StateScheduleRow?.StateSchedule;
            if (schedule != null)
            {
                AutomaticTimeExpirationIsToggled = true;
                
                // The stored start and end are split into a date part and a time-of-day part to
                // suit the separate pickers. TrySave joins them again by adding the TimeSpan to
                // the Date, so 14:30 on a given day becomes that day at 14:30.
                PlannedStartTimePicker = schedule.PlannedStartTime.Value.TimeOfDay;
                PlannedStartDatePicker = schedule.PlannedStartTime.Value.Date;
                
                PlannedEndTimePicker = schedule.PlannedEndTime.Value.TimeOfDay;
                PlannedEndDatePicker = schedule.PlannedEndTime.Value.Date;
                
                DelayedStartIsChecked = true;
                Description = schedule.Description;
            }
            else
            {
                // Start and end both get the same current moment. When automatic expiration is on,
                // an untouched end is therefore already past at save time and is rejected until
                // the user moves it forward.
                PlannedEndDatePicker = PlannedStartDatePicker = DateTime.Now;
                PlannedEndTimePicker = PlannedStartTimePicker = DateTime.Now.TimeOfDay;
            }
        }
        
        public Contact Contact { get; set; }
        public StateScheduleRow StateScheduleRow { get; set; }
        public ICommand SaveCommand { get; set; }
        EmployeeState employeestate;
        public EmployeeState EmployeeState
        {
            get { return employeestate; }
            set { SetProperty(ref employeestate, value); }
        }
        
        bool automatictimeExpirationIsToggled;
        public bool AutomaticTimeExpirationIsToggled
        {
            get { return automatictimeExpirationIsToggled; }
            set { SetProperty(ref automatictimeExpirationIsToggled, value); }
        }
        
        bool delayedstartischecked;
        public bool DelayedStartIsChecked
        {
            get { return delayedstartischecked; }
            set { SetProperty(ref delayedstartischecked, value); }
        }

        public string description;
        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }

        }

        TimeSpan plannedstarttimepicker;
        public TimeSpan PlannedStartTimePicker
        {
            get { return plannedstarttimepicker; }
            set { SetProperty(ref plannedstarttimepicker, value); }

        }
        
        DateTime plannedstartdatepicker;
        public DateTime PlannedStartDatePicker
        {
            get { return plannedstartdatepicker; }
            set { SetProperty(ref plannedstartdatepicker, value); }

        }

        TimeSpan plannedendtimepicker;
        public TimeSpan PlannedEndTimePicker
        {
            get { return plannedendtimepicker; }
            set { SetProperty(ref plannedendtimepicker, value); }

        }
        
        DateTime plannedenddatepicker;
        public DateTime PlannedEndDatePicker
        {
            get { return plannedenddatepicker; }
            set { SetProperty(ref plannedenddatepicker ,value); }

        }

        /// <summary>
        /// GetMivonixemsActionState sets this to true when any Mivonixem already has an action in
        /// the existing schedule; that method never sets it back to false.
        /// </summary>
        bool dndPauseSwitchIsToggled;
        public bool DNDPauseSwitchIsToggled
        {
            get { return dndPauseSwitchIsToggled; }
            set { SetProperty(ref dndPauseSwitchIsToggled, value); }
        }
        
        List<MivonixemActionState> collection;
        public List<MivonixemActionState> Collection
        {
            get { return collection; }
            set { SetProperty(ref collection, value); }

        }

        /// <summary>
        /// Builds one MivonixemActionState for each Mivonixem, in the contact's order, paired with
        /// the first matching action pair from the existing schedule. The pair is null when there
        /// is no row, no schedule or no match. Returns null when Contact is null, and an empty list
        /// when the contact has no Mivonixems.
        /// </summary>
        public List<MivonixemActionState> GetMivonixemsActionState()
        {
	        if (Contact == null)
	        {
		        return null;
	        }
            var items = new List<MivonixemActionState>();
            var pairs = StateScheduleRow?.StateSchedule?.ReadStateScheduleActionPair();
            foreach (var mivonixem in Contact.Mivonixems)
            {
                // The match uses == on Mivonixem, so it follows whatever equality that type
                // defines.
                var actionpair = pairs?.FirstOrDefault(x => x.Mivonixem == mivonixem);
                var actionState = new MivonixemActionState(mivonixem, actionpair);
                if (actionpair != null)
                {
                    DNDPauseSwitchIsToggled = true;
                }
                items.Add(actionState);
            }
            return items;
        }

        /// <summary>
        /// The path is chosen by AutomaticTimeExpirationIsToggled. Each response's ExtraMessage is
        /// appended to msg with a newline between entries, so "A" followed by "B" gives "A\nB". Any
        /// unsuccessful response sets errorTookPlace.
        /// </summary>
        public async Task TrySave()
        {
	        bool errorTookPlace = false;
	        string msg = "";
	        var phones = Contact.Mivonixems;
	        // Immediate path: the state change is requested first. The Mivonixem actions follow
	        // only when the DND/pause switch is on, and they are sent even if the state change
	        // failed.
	        if (!AutomaticTimeExpirationIsToggled)
            {
                var employeestaterest = new EmployeeStateREST(EmployeeState, Description);
                DataResponseResult res = await employeestaterest.RequestChange();
                msg = string.IsNullOrEmpty(msg) ? res.ExtraMessage : msg + "\n" +res.ExtraMessage;
                if (!res.IsSuccessDataRetrieved)
                {
                    errorTookPlace = true;
                }

                if (DNDPauseSwitchIsToggled && !AutomaticTimeExpirationIsToggled)
                {
                    foreach (var item in Collection)
                    {
                        // A null result means the item's type had no matching request, so it adds
                        // no message and no error.
                        var r = await ApllyMivonixemAction(item);
                        if (r != null)
                        {
                            msg = string.IsNullOrEmpty(msg) ? r.ExtraMessage : msg + "\n" +r.ExtraMessage;
                            if (!r.IsSuccessDataRetrieved)
                            {
                                errorTookPlace = true;
                            }
                        }
                    }
                }
            }
            // Scheduled path: every validation failure shows an alert and returns before any
            // request is sent, leaving the page open.
            if (AutomaticTimeExpirationIsToggled)
            {
	            DateTime endtime = PlannedEndDatePicker.Date + PlannedEndTimePicker;
	            if (endtime <= DateTime.Now && AutomaticTimeExpirationIsToggled)
	            {
		            await MainPage.DisplayAlert(AppResources.ImproperValue, AppResources.YouSelectedTimeInPastMessage, AppResources.Ok);
		            return;
	            }

	            // Without delayed start the schedule begins immediately. Moving it back five
	            // seconds keeps the start before the moment the request is built.
	            DateTime starttime = DateTime.Now.AddSeconds(-5);
	            if (DelayedStartIsChecked)
	            {
		            starttime = PlannedStartDatePicker.Date + PlannedStartTimePicker;
		            if (starttime <= DateTime.Now)
		            {
			            await MainPage.DisplayAlert(AppResources.ImproperValue, AppResources.YouSelectedTimeInPastMessage, AppResources.Ok);
                        return;
                    }
	            }

	            // Rejects an end that is not after the start, for example a start at 15:00 and an
	            // end at 14:00 on the same day.
	            if (endtime <= starttime)
	            {
		            await MainPage.DisplayAlert(AppResources.ImproperValue, AppResources.EndtimeGreaterThanStarttimeMessage, AppResources.Ok);
		            return;
	            }

	            // The handler is built from the existing row, which is null for a new change. The
	            // employee state is added first, then one action per Mivonixem item, and the
	            // handler's TrySave sends them with the chosen window and Description.
	            var handler = new StateScheduleHandler(StateScheduleRow);
	            handler.AddEmployeeState(EmployeeState);

	            if (DNDPauseSwitchIsToggled)
	            {
		            foreach (var item in Collection)
		            {
			            // Unknown items add nothing, in the same way that they send no request on
			            // the immediate path.
			            switch (item.StateScheduleType)
			            {
				            case StateScheduleType.DND:
					            handler.AddDNDAction(item.Mivonixem);
					            break;
				            case StateScheduleType.Pause:
					            handler.AddPauseAcion(item.Mivonixem);
					            break;
				            case StateScheduleType.RemoveDND:
					            handler.AddRemoveDNDAction(item.Mivonixem);
					            break;
				            case StateScheduleType.RemovePause:
					            handler.AddRemovePauseAcion(item.Mivonixem);
					            break;
				            case StateScheduleType.Unknown:
					            break;
			            }
		            }
	            }
                var res = await handler.TrySave(starttime, endtime, Description);
                msg = string.IsNullOrEmpty(msg) ? res.ExtraMessage : msg + "\n" + res.ExtraMessage;
                if (!res.IsSuccessDataRetrieved)
                {
                    errorTookPlace = true;
                }

            }


            // On success the modal is popped before msg is passed on. On any failure the page
            // stays open and one alert shows every collected message, including those of calls
            // that succeeded.
            if (!errorTookPlace)
            {
	            await PopModalAsync();
                RA.T.Show(msg);
            }
            else
            {
	            await MainPage.DisplayAlert(AppResources.UnknownAction, msg, AppResources.Ok);
            }
        }

        /// <summary>
        /// Maps the item's StateScheduleType to the matching MivonixemActionREST call for its
        /// Mivonixem. Unknown and any type not listed return null without a request.
        /// </summary>
        async Task<DataResponseResult> ApllyMivonixemAction(MivonixemActionState item)
        {
	        
	        DataResponseResult res = null;
	        var mivoNixemRest = new MivonixemActionREST(item.Mivonixem);
			switch (item.StateScheduleType)
			{
				case StateScheduleType.DND:
					res = await mivoNixemRest.SetDND();
					break;
				case StateScheduleType.Pause:
					res = await mivoNixemRest.SetPause();
					break;
				case StateScheduleType.RemoveDND:
					res =await mivoNixemRest.RemoveDND();
					break;
				case StateScheduleType.RemovePause:
					res =await mivoNixemRest.RemovePause();
					break;
				case StateScheduleType.Unknown:
					break;
			}

			return res;
        }
        
    }
}
