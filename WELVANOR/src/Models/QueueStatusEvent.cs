/*
 * Event carrying one queue's statistics as raw numbers, plus three read-only display strings
 * derived from them on each read.
 */
using System;
using System.Collections.Generic;

namespace WELVANOR.Models
{
    public class QueueStatusEvent : AsteriskEvent
    {
        public int Abandoned { get; set; }
        public int Calls { get; set; }
        public int Completed { get; set; }
        public int Holdtime { get; set; }
        public int Max { get; set; }
        public string Queue { get; set; }
        public int ServiceLevel { get; set; }
        public double ServiceLevelPerf { get; set; }
        public string Strategy { get; set; }
        public int TalkTime { get; set; }
        public int Weight { get; set; }
        /// <summary>
        /// Example: ServiceLevelPerf 87.5 and ServiceLevel 20 give "87.5% (20s)"; the double is
        /// printed unrounded in the current culture.
        /// </summary>
        public string FormattedServiceLevel { get => String.Format("{0}% ({1}s)", ServiceLevelPerf, ServiceLevel); }
        /// <summary>
        /// Reads TalkTime as seconds, so 3725 becomes "01:02:05"; hh drops whole days, so 90000
        /// shows "01:00:00".
        /// </summary>
        public string FormattedTalkTime { get => TimeSpan.FromSeconds(TalkTime).ToString(@"hh\:mm\:ss"); }
        public string FormattedHoldtime { get => TimeSpan.FromSeconds(Holdtime).ToString(@"hh\:mm\:ss"); }
    }
}
