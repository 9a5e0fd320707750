/*
 * Models one outgoing caller ID schedule for a mobile: the weekdays it repeats on, a start time,
 * an optional end date and the outgoing number. It also derives display text, a label style and an
 * inactive flag from these, and Clone copies the stored fields into a plain anonymous object.
 */
using WELVANOR.Helpers;
using System;

namespace WELVANOR.Models
{
    public class OutgoingCallerIDSchedule
        : BaseModel
    {
        string outgoingMobile;

        public int ID { get; set; }
        public int? EmployeeId { get; set; }
        public string Mobile { get; set; }
        public string Title { get; set; } = "";
        public bool? Repeat { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public bool Sunday { get; set; }
        public bool Monday { get; set; }
        public bool Tuesday { get; set; }
        public bool Wednesday { get; set; }
        public bool Thursday { get; set; }
        public bool Friday { get; set; }
        public bool Saturday { get; set; }
        public DateTime? LastPlanDate { get; set; }
        public DateTime? CreatedDate { get; set; }
        public DateTime? LastEditDate { get; set; }
        /// <summary>
        /// This defaults to the time of day when the object is created, and it only reflects
        /// StartTime after something parses that string into it.
        /// </summary>
        public TimeSpan StartTimeSpan { get; set; } = DateTime.Now.TimeOfDay;

        public string OutgoingMobile
        {
            get => outgoingMobile;
            // Assigning the Hidden resource text stores TextHelper.Anonymous instead; any other
            // value is kept as given.
            set => outgoingMobile = (value == Resx.AppResources.Hidden) ? TextHelper.Anonymous : value;
        }

        public Mivonixem MobileInfo { get; set; }
        public OutgoingCallerID OutgoingCallerID { get; set; }

        /// <summary>
        /// Combines the day list from ToString, the start time as hh:mm and, when EndDate is set, "
        /// - End: " with the date in Settings.DateFormat. For example, Monday and Sunday at 08:30
        /// with no end date gives "Mon, Sun | 08:30" when the day resources read Mon and Sun.
        /// </summary>
        public string FormatedSchedule { get => this.ToString() + " | " + this.StartTimeSpan.ToString(@"hh\:mm") + (EndDate == null ? "" : " - End: " + EndDate?.ToString(Settings.DateFormat)); }

        public Xamarin.Forms.Style LabelStyle
        {
            get
            {
                // A null EndDate makes this lifted comparison false, so a schedule without an end
                // date counts as active. One ending today or earlier gets the lighter style, as
                // NotActive below also reports.
                if (EndDate <= DateTime.Today)
                    return Xamarin.Forms.Application.Current.Resources["LightLabel15Style"] as Xamarin.Forms.Style;
                return Xamarin.Forms.Application.Current.Resources["Label13Style"] as Xamarin.Forms.Style;
            }
        }
        public bool NotActive
        {
            get
            {
                if (EndDate <= DateTime.Today)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Lists the selected days from Monday to Sunday. As a side effect it sets Repeat to true
        /// whenever any day is selected, and it never sets Repeat back to false.
        /// </summary>
        public override string ToString()
        {
            var value = "" +
                   (this.Monday ? Resx.AppResources.Mon + ", " : string.Empty) +
                   (this.Tuesday ? Resx.AppResources.Tue + ", " : string.Empty) +
                   (this.Wednesday ? Resx.AppResources.Wed + ", " : string.Empty) +
                   (this.Thursday ? Resx.AppResources.Thu + ", " : string.Empty) +
                   (this.Friday ? Resx.AppResources.Fri + ", " : string.Empty) +
                   (this.Saturday ? Resx.AppResources.Sat + ", " : string.Empty) +
                   (this.Sunday ? Resx.AppResources.Sun : string.Empty);

            if (!string.IsNullOrEmpty(value))
                this.Repeat = true;

            return value;
        }

        /// <summary>
        /// Returns an anonymous object, not an OutgoingCallerIDSchedule. StartTimeSpan, MobileInfo
        /// and OutgoingCallerID are left out.
        /// </summary>
        public object Clone()
        {
            return new
            {
                ID,
                EmployeeId,
                Mobile,
                Repeat,
                StartDate,
                EndDate,
                StartTime,
                EndTime,
                Sunday,
                Monday,
                Tuesday,
                Wednesday,
                Thursday,
                Friday,
                Saturday,
                LastPlanDate,
                CreatedDate,
                LastEditDate,
                Title,
                OutgoingMobile
            };
        }

    }
}
