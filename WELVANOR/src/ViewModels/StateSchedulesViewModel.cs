/*
 * Fetches state schedules through a REST GET request, wraps each one in a StateScheduleRow ordered
 * by planned end time, and exposes the rows for binding. Two lists hold the same rows. ItemsList
 * is the master copy and Collection is the observable one, so every load, removal and refresh
 * updates or rebuilds both. AppearingCommand triggers the load, EditCommand toggles edit mode on
 * the shown rows, and ItemSelectedCommand opens a modal page chosen by the row's schedule type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using WELVANOR.Models;
using WELVANOR.Services;
using WELVANOR.Views;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    public class StateSchedulesViewModel : BaseViewModel
    {
        private bool iseditable;
        private bool noavailableitems;

        public StateSchedulesViewModel()
        {
            this.ItemsList = new List<StateScheduleRow>();
            this.Collection = new ObservableCollection<StateScheduleRow>();
            // IsBusy starts true, so the view shows as loading until the first
            // RequestStateSchedules finishes and sets it false.
            this.IsBusy = true;

            this.AppearingCommand = new Command(this.RequestStateSchedules);
            this.ItemSelectedCommand = new Command<StateScheduleRow>(this.ItemSelectedChanged);
            // Flips edit mode and copies it onto each row now in Collection. Refresh then rebuilds
            // Collection from ItemsList on platforms other than iOS, so the rows are re-added.
            this.EditCommand = new Command((sender) =>
            {
                this.IsEditable = !this.IsEditable;
                foreach (var row in this.Collection)
                    row.IsEditable = this.IsEditable;
                this.Refresh();
            });
        }

        public List<StateScheduleRow> ItemsList { get; set; }
        public ObservableCollection<StateScheduleRow> Collection { get; set; }
        public ICommand AppearingCommand { get; set; }
        public ICommand ItemSelectedCommand { get; set; }
        public ICommand EditCommand { get; set; }

        public bool IsEditable { get => this.iseditable; set => this.SetProperty(ref this.iseditable, value); }
        public bool NoAvailableItems { get => this.noavailableitems; set => this.SetProperty(ref this.noavailableitems, value); }
        

        /// <summary>
        /// Clears Collection and re-adds every ItemsList row in the same order. On iOS it returns
        /// at once and leaves Collection unchanged.
        /// </summary>
        public void Refresh()
        {
            if (Device.RuntimePlatform == Device.iOS)
                return;
            this.Collection.Clear();
            foreach (var item in this.ItemsList)
                this.Collection.Add(item);
        }

        /// <summary>
        /// Clears both lists before the request so old rows are gone while IsBusy is true. It then
        /// awaits the GET and adds the rows sorted ascending by PlannedEndTime, so end times 5 and
        /// 3 give the order 3, 5. Each row receives this view model as its second argument.
        /// </summary>
        public async void RequestStateSchedules()
        {
            this.IsBusy = true;
            this.Collection.Clear();
            this.ItemsList.Clear();
            var stateschedules = new StateSchedulesREST();

            await stateschedules.RequestAsync(HttpMethodType.Get);

            foreach (var item in stateschedules.Collection.OrderBy(x => x.PlannedEndTime))
            {
                var scheduleRow = new StateScheduleRow(item, this);
                this.ItemsList.Add(scheduleRow);
                this.Collection.Add(scheduleRow);
            }
            // DataLoadCompleted is raised with a null sender and null arguments before IsBusy
            // clears and before NoAvailableItems is set. Handlers therefore see the new rows but
            // the previous NoAvailableItems value.
            this.RaiseDataLoadCompleted(null, null);
            this.IsBusy = false;
            
            // NoAvailableItems is true only when the request yielded no rows.
            if (this.Collection.Count == 0)
            {
                this.NoAvailableItems = true;
            }
            else
            {
                this.NoAvailableItems = false;
            }
            
        }

        /// <summary>
        /// A null selection returns at once. Mivonixem is looked up only when StateSchedule is set,
        /// and it is passed to the DND, Pause, CallForward and DualCall pages. EmployeeState
        /// instead casts StateID to EmployeeState for ChangeStateDetailsPage. RemoveDND,
        /// RemovePause, Unknown and any other type open no page.
        /// </summary>
        private async void ItemSelectedChanged(StateScheduleRow scheduleRow)
        {
            if (scheduleRow == null)
                return;

            var mivonixem = scheduleRow.StateSchedule?.TryLocateMivonixem();
            switch (scheduleRow.StateScheduleType)
            {
                case StateScheduleType.EmployeeState:
                    var state = (EmployeeState)scheduleRow.StateSchedule.StateID.Value;
                    await PushModalAsync(new ChangeStateDetailsPage(state, scheduleRow));
                    break;
                case StateScheduleType.DND:
                    await PushModalAsync(new DNDMePage(mivonixem, scheduleRow));
                    break;
                case StateScheduleType.Pause:
                    await PushModalAsync(new PauseMePage(mivonixem, scheduleRow));
                    break;
                case StateScheduleType.CallForward:
                    await PushModalAsync(new CFWDMePage(mivonixem, scheduleRow));
                    break;
                case StateScheduleType.DualCall:
                    await PushModalAsync(new DualCallMePage(mivonixem, scheduleRow));
                    break;
                case StateScheduleType.RemoveDND:
                    break;
                case StateScheduleType.RemovePause:
                    break;
                case StateScheduleType.Unknown:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Removes the row from both lists, so a later Refresh, which copies ItemsList, does not
        /// show it again.
        /// </summary>
        public void RemoveItem(StateScheduleRow stateScheduleRow)
        {
            this.ItemsList.Remove(stateScheduleRow);
            this.Collection.Remove(stateScheduleRow);
        }
    }
}
