/*
 * Event naming the queue a channel left; Channel overrides the base declaration.
 */
using System.Collections.Generic;

namespace WELVANOR.Models
{
    public class QueueLeaveEvent : AsteriskChannelEvent
    {
        public string Queue { get; set; }
        public override string Channel { get; set; }

        public QueueLeaveEvent()
        {

        }
    }
}
