using System.Collections.Generic;

namespace WELVANOR.Models
{
    /// <summary>
    /// A box's messages: the new ones in Inbox, the listened ones in Old.
    /// </summary>
    public class VoiceMessageOverview : BaseModel
    {
        public List<VoiceMessage> Inbox { get; set; }
        public List<VoiceMessage> Old { get; set; }
    }
}
