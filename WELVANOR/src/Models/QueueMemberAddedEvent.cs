/*
 * Event describing a member added to a queue: its interface, pause flag, penalty, calls taken, add
 * order and time since its last call.
 */
using System.Collections.Generic;

namespace WELVANOR.Models
{
    public class QueueMemberAddedEvent : AsteriskEvent
    {
        public string Queue { get; set; }
        public string Member { get; set; }
        public string Iface { get; set; }
        public bool Paused { get; set; }
        public int Penalty { get; set; }
        public int CallsTaken { get; set; }
        public int AddedOrder { get; set; }
        public TimeSpanAlias DurationSinceLastCall { get; set; }

        public QueueMemberAddedEvent()
        {
        }
    }
}
