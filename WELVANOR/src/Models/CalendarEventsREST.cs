/*
 * Loads one contact's calendar events between two dates taken from Settings and answers day-based
 * questions over the loaded Collection. The contact constructor builds the request URI from
 * AvailableEmail. The parameterless constructor leaves the URI unset. Each interpreted event gets
 * its string start and end times filled in.
 */
using System;
using WELVANOR.Helpers;
using WELVANOR.Services;
namespace WELVANOR.Models
{
    public class CalendarEventsREST : ModelCollection<CalendarEvent> {

        public CalendarEventsREST(Contact contact) : base(null) {
            string startDate = WELVANOR.RA.DT.GetFormattedDate(Settings.CalendarPresentDate);
            string endDate = WELVANOR.RA.DT.GetFormattedDate(Settings.CalendarComingDate);
            // The URI is assigned after base(null) because it needs the contact and the settings
            // dates.
            this.BackendDataUri = WELVANOR.RA.Uri.GetUriOfCalendarEvent(contact.AvailableEmail, startDate, endDate);
        }

        public CalendarEventsREST() : base(null) {
        }

        protected override void OnDataModelInterpreted(CalendarEvent obj) {
            obj.StrStartTime = RA.DT.GetDateTimeBySettings(obj.StartTime);
            obj.StrEndTime = RA.DT.GetDateTimeBySettings(obj.EndTime);
        }

        public ObservableList<CalendarEvent> GetCalendarsOfSpecificDay(DateTime specificDay) {
            var calendars = new ObservableList<CalendarEvent>();
            foreach(var item in this.Collection) {
                // IsIncluded alone would miss an event that starts later in the day when
                // specificDay is that day's midnight, so the start and end days are also compared.
                if(item.IsIncluded(specificDay) || RA.DT.IsEqualByDay(item.StartTime, specificDay) || RA.DT.IsEqualByDay(item.EndTime, specificDay)) {
                    calendars.Add(item);
                }
            }
            return calendars;
        }

        /// <summary>
        /// Caches the first answer; nothing resets it, so later changes to Collection do not change
        /// the result.
        /// </summary>
        bool? hasMoreThanEvent;
        public bool HasCalendarOfMoreThanDay() {
            if(hasMoreThanEvent.HasValue) {
                return hasMoreThanEvent.Value;
            }
            foreach(var item in this.Collection) {
                if(!item.IsOccurredWithinOneDay) {
                    hasMoreThanEvent = true;
                    return true;
                }
            }
            hasMoreThanEvent = false;
            return false;
        }
    }
}
