/*
 * Event identifying a queue and the member interface removed from it.
 */
using System.Collections.Generic;

namespace WELVANOR.Models
{
    public class QueueMemberRemovedEvent : AsteriskEvent
    {
        public string Queue { get; set; }
        public string Iface { get; set; }

        public QueueMemberRemovedEvent()
        {
        }
    }
}
