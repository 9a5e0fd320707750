/*
 * Keeps message keys as read-only static strings, so all code matching on a key reads it from one
 * field; a sender and a receiver only meet when they use the same value.
 */
namespace WELVANOR.Helpers
{
    public class MessagingCenterHelper
    {
        public static readonly string AsteriskInitializing = "AsteriskConnectionInitializing";
        public static readonly string AsteriskInitialized = "AsteriskConnectionInitialized";

        public static readonly string LoginCompleted = "LoginCompleted";
        public static readonly string ContactsAndQueuesLoadCompleted = "ContactsAndQueuesLoadCompleted";
        public static readonly string CommunicatorNewEventReceived = "CommunicatorNewEventReceived";

        public static readonly string Audio_Stop = "Audio_Stop";
        public static readonly string Audio_Play = "Audio_Play";
    }
}
