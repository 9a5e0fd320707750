/*
 * A List of voice messages. The enumerable constructor copies the given messages into a new list
 * in their given order.
 */
using WELVANOR.Helpers;
using WELVANOR.Models;
using System.Collections.Generic;

namespace WELVANOR.ViewModels.Voicemail
{
    public class VoiceMessageListViewModel : List<VoiceMessage>
    {
        public VoiceMessageListViewModel() : base() { }
        public VoiceMessageListViewModel(IEnumerable<VoiceMessage> messages) : base(messages) { }
    }
}
