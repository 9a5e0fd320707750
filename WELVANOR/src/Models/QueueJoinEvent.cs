/*
 * Event for a caller entering a queue, carrying a Channel that overrides the base declaration,
 * caller ID and name, extra caller variables, queue position and a duration.
 */
using System.Collections.Generic;

namespace WELVANOR.Models
{
    public class QueueJoinEvent : AsteriskChannelEvent
    {
        public override string Channel { get; set; }
        public string Queue { get; set; }
        public string CallerID { get; set; }
        public string CallerIDName { get; set; }
        public Dictionary<string, string> CallerVariables { get; set; }
        public int Position { get; set; }
        public TimeSpanAlias Duration { get; set; }


        public QueueJoinEvent()
        {
        }
    }
}
