/*
 * Wraps one StateSchedule for display in a list owned by a StateSchedulesViewModel. The
 * constructor finds the schedule's type, picks a title, icon text and icon colour for it, and
 * formats the planned start and end with the date and time formats from Settings.
 * DeleteScheduleCommand deletes the schedule through REST and, on success, removes this row from
 * Parent.
 */
using System;
using System.Windows.Input;
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Resx;
using WELVANOR.Services;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    public class StateScheduleRow : BaseViewModel
    {
        public StateScheduleRow(StateSchedule stateSchedule, StateSchedulesViewModel parent)
        {
            Parent = parent;
            StateSchedule = stateSchedule;
            // Parent's busy flag covers the delete request and the message or alert that follows
            // it.
            DeleteScheduleCommand = new Command(async () =>
            {
	            Parent.IsBusy = true;
	            var r = new StateScheduleActionREST(stateSchedule);
	            var result = await r.Delete();
	            // On success the row is removed and the response's ExtraMessage is passed on. On
	            // failure the row stays and the message appears in an alert.
	            if (result.IsSuccessDataRetrieved)
	            {
		            Parent?.RemoveItem(this);
		            RA.T.Show(result.ExtraMessage);
	            }
	            else
	            {
		            await MainPage.DisplayAlert("Error !", result.ExtraMessage, AppResources.Ok);
	            }
	            Parent.IsBusy = false;
                
            });

            // The title from TryGetTitleByScheduleType is kept for every type except
            // EmployeeState, whose title and colour come from converters applied to StartStateID.
            StateScheduleType = stateSchedule.TryLocateScheduleType();
            Title = stateSchedule.TryGetTitleByScheduleType(StateScheduleType);
            // Types not listed here, such as RemoveDND and RemovePause, leave Icon null and
            // IconColor at its default value.
            switch (StateScheduleType)
            {
                case StateScheduleType.EmployeeState:
                    Icon = "\uF007";
                    Title = (string) new Converters.EmployeeStateTextConverter().Convert(stateSchedule.StartStateID, typeof(string), null, null);
                    IconColor = (Color) new Converters.EmployeeStateColorConverter().Convert(stateSchedule.StartStateID, typeof(Color), null, null);
                    break;
                case StateScheduleType.DND:
                    Icon = "\uF056";
                    // DND and Pause rows use the colours the converter gives for
                    // MivonixemState.DND and Paused, so they match the Mivonixem status colours.
                    IconColor = (Color) new Converters.MivonixemStateColorConverter().Convert(MivonixemState.DND, typeof(Color), null, null);
                    break;
                case StateScheduleType.Pause:
                    Icon = "\uF111";
                    IconColor = (Color) new Converters.MivonixemStateColorConverter().Convert(MivonixemState.Paused, typeof(Color), null, null);
                    break;
                case StateScheduleType.CallForward:
                    Icon = "\uF064";
                    IconColor = Color.Gray;
                    break;
                case StateScheduleType.DualCall:
                    Icon = "\uF337";
                    IconColor = Color.Gray;
                    break;
                case StateScheduleType.Unknown:
                    Icon = "\uF059";
                    IconColor = Color.Gray;
                    break;
            }
            
            // The date and time formats are joined with two spaces. A missing start or end leaves
            // its formatted text null.
            DateTimeFormat = Settings.DateFormat + "  " + Settings.TimeFormat;
		    FormattedPlannedStartTime = stateSchedule.PlannedStartTime?.ToString(DateTimeFormat);
		    FormattedPlannedEndTime = stateSchedule.PlannedEndTime?.ToString(DateTimeFormat);
        }

        StateSchedule stateschedule;
        public StateSchedule StateSchedule
        {
            get { return stateschedule; }
            set { SetProperty(ref stateschedule, value); }
        }
        
        public string FormattedPlannedStartTime { get; set; }
        public string FormattedPlannedEndTime { get; set; }
        public StateSchedulesViewModel Parent { get; set; }
        public ICommand DeleteScheduleCommand { get; set; }
        
        public StateScheduleType StateScheduleType { get; set; }
        public string Icon { get; set; }
        public Color IconColor { get; set; }
        public string DateTimeFormat { get; set; }
        /// <summary>
        /// The constructor does not set IsEditable, so it starts false.
        /// </summary>
        bool iseditable;
        public bool IsEditable
        {
            get { return iseditable; }
            set { SetProperty(ref iseditable, value); }
        }
    }
}
