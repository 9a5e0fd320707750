/*
 * Plain data for a recurring time window: a start date with an optional end date, start and end
 * times of day with a timezone name, and one flag per weekday.
 */
using System;

namespace WELVANOR.Models
{
    public class Recurrence
    {
        public DateTime ActiveFromDate { get; set; }
        public DateTime? ActiveToDate { get; set; }


        public TimeSpan LocalStartTime { get; set; }

        public TimeSpan LocalEndTime { get; set; }
        public string LocalTimezone { get; set; }


        // using SYBYDAY to define recurrent times
        public bool Monday { get; set; }
        public bool Tuesday { get; set; }
        public bool Wednesday { get; set; }
        public bool Thursday { get; set; }
        public bool Friday { get; set; }
        public bool Saturday { get; set; }
        public bool Sunday { get; set; }
    }
}
