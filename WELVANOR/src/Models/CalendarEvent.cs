/*
 * Holds one calendar entry's text, email, status and time span, and turns the start and end times
 * into display strings. FormatedDateTime chooses between two layouts: a same-day layout (date,
 * weekday, start hour and end hour) and a multi-day layout (the "dd/MM HH:mm" form and weekday for
 * each end). DateTimeColor goes through SetProperty, so changes to it notify bound views.
 */
using System;
using Xamarin.Forms;
using WELVANOR.Helpers;
namespace WELVANOR.Models
{
    public class CalendarEvent : BaseModel
    {
        public string BodyText { get; set; }
        public string Email { get; set; }
        public CalendarEventStatus? EventStatus { get; set; }
        public int ID { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Title { get; set; }
        public string StrStartTime { get; set; }
        public string StrEndTime { get; set; }

        /// <summary>
        /// Negative when EndTime precedes StartTime; for example, 09:00 to 17:30 on the same day
        /// gives 8.5.
        /// </summary>
        public double TotalHours { get => (EndTime - StartTime).TotalHours; }

        Color datetimecolor = RA.C.SecondaryTextColor;
        public Color DateTimeColor { get => datetimecolor; set => SetProperty(ref datetimecolor , value); }

        /// <summary>
        /// Both ends are inclusive, so a time exactly equal to StartTime or EndTime counts as
        /// included.
        /// </summary>
        public bool IsIncluded(DateTime toCheckDate) {
            return toCheckDate >= StartTime && toCheckDate <= EndTime;
        }

        public bool IsOccurredWithinOneDay { get => RA.DT.IsEqualByDay(StartTime, EndTime); }

         public string FormatedDateTime
        {
            get
            {
                string datetime = "";
                // The "D. " prefix marks the single-day form, and the "W. " prefix marks the
                // spanning form.
                if(IsOccurredWithinOneDay) {
                    datetime = "D. " + RA.DT.GetShortDate(this.StartTime) + " - " + RA.DT.GetShortNameOfDay(this.StartTime) + "   " + GetSartHour() + " till " + GetEndHour();
                } else {
                    datetime = "W. " + GetFormatedDateTime(this.StartTime) + " - " + RA.DT.GetShortNameOfDay(this.StartTime) + "   till   " + GetFormatedDateTime(this.EndTime) + " - " + RA.DT.GetShortNameOfDay(this.EndTime);
                }
                return datetime;
            }
        }

        
        public string GetSartHour() {
            return RA.DT.GetTimeBySettings(this.StartTime);
        }

        public string GetEndHour() {
            return RA.DT.GetTimeBySettings(this.EndTime);
        }

        public string GetStartDate() {
            return GetFormatedDateTime(this.StartTime);
        }
        public string GetEndDate() {
            return GetFormatedDateTime(this.EndTime);
        }

        public string GetFormatedDateTime(DateTime dateTime) {
            // Uses a fixed pattern that ignores the time settings GetSartHour uses: 5 March 14:07
            // gives "05/03 14:07", with "/" replaced by the current culture's date separator.
            return dateTime.ToString("dd/MM HH:mm");
        }
    }
}
