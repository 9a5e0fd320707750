/*
 * TimeSpan-shaped model with every component and total as a settable property, used for
 * CallEvent.Duration. ToString rebuilds a TimeSpan from Days through Milliseconds only, so Ticks
 * and the Total values play no part in it.
 */
using System;

namespace WELVANOR.Models
{
    public class TimeSpanAlias : AsteriskEvent
    {
        public int Hours { get; set; }

        public int Minutes { get; set; }

        public int Seconds { get; set; }

        public int Milliseconds { get; set; }

        public long Ticks { get; set; }

        public int Days { get; set; }
        public double TotalDays { get; set; }
        public double TotalHours { get; set; }
        public double TotalMilliseconds { get; set; }
        public double TotalMinutes { get; set; }
        public double TotalSeconds { get; set; }

        public override string ToString()
        {
            // Example: Hours 1, Minutes 2, Seconds 3, Milliseconds 40 gives "01:02:03.0400000".
            TimeSpan timeSpan = new TimeSpan(Days, Hours, Minutes, Seconds, Milliseconds);
            return timeSpan.ToString();
        }
    }
}
