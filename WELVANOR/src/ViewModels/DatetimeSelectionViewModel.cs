/*
 * Keeps an editable copy of four date bounds, two for the calendar and two for queue call history,
 * and writes them back to Settings only when BackCommand runs. The constructor reads all four from
 * Settings into private fields. The public properties read and write only those fields and raise
 * no change notifications, so edits stay in this object until the back command copies them out.
 */
using System;
using System.Windows.Input;
using WELVANOR.Helpers;
using Xamarin.Forms;
namespace WELVANOR.ViewModels
{
    public class DatetimeSelectionViewModel: BaseViewModel
    {
        DateTime _calendarpresentDate, _calendarcomingtDate, _queueHistoryPastDate, _queueHistoryPresentDate;
        public DatetimeSelectionViewModel()
        {
            // Copies all four fields back whether or not they were edited. The lambda reads the
            // fields when it runs, not when it is built, so loading them after this point is fine.
            BackCommand = new Command(() => 
            {
                Settings.CalendarPresentDate = _calendarpresentDate;
                Settings.CalendarComingDate = _calendarcomingtDate;
                Settings.QueueCallHistoryPastDate = _queueHistoryPastDate;
                Settings.QueueCallHistoryPresentDate = _queueHistoryPresentDate;
            });


            // Seeds the local copies from Settings. Until BackCommand runs, setting a property
            // leaves Settings unchanged.
            this._calendarpresentDate = Settings.CalendarPresentDate;
            this._calendarcomingtDate = Settings.CalendarComingDate;
            this._queueHistoryPastDate = Settings.QueueCallHistoryPastDate;
            this._queueHistoryPresentDate = Settings.QueueCallHistoryPresentDate;
        }
        public ICommand BackCommand { get; set; }      
        /// <summary>
        /// The setter writes only the field and raises no PropertyChanged, so a bound view will not
        /// see a change made from code.
        /// </summary>
        public DateTime CalendarPresentDate
        {
            get
            {
                return _calendarpresentDate;
            }
            set
            {
                _calendarpresentDate = value;
            }
        }
        public DateTime CalendarComingDate
        {
            get
            {
                return _calendarcomingtDate;
            }
            set
            {
                _calendarcomingtDate = value;
            }  
        }
        public DateTime QueueCallHistoryPastDate
        {
            get
            {
                return _queueHistoryPastDate;
            }
            set
            {
                _queueHistoryPastDate = value;
            }
        }
        public DateTime QueueCallHistoryPresentDate
        {
            get
            {
                return _queueHistoryPresentDate;
            }
            set
            {
                _queueHistoryPresentDate = value;
            }
        }      
    }
}
