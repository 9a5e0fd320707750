namespace WELVANOR.Models
{
    /// <summary>
    /// The logged-in user's voicemail box with its message counts.
    /// </summary>
    public class VoicemailBox : BaseModel
    {
        public string Mailbox { get; set; }
        public int Company { get; set; }
        public int NewMessages { get; set; }
        public int OldMessages { get; set; }
    }
}
