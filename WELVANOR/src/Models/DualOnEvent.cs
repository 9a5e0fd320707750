/*
 * Event with an extension, the inherited CompanyID and an extra Value string; the full constructor
 * sets all three, while the empty one leaves them for property setters.
 */
namespace WELVANOR.Models
{
    public class DualOnEvent : AsteriskEvent
    {
        public DualOnEvent() { }

        public DualOnEvent(string extension, int companyID, string value)
        {
            Extension = extension;
            CompanyID = companyID;
            Value = value;
        }
        public string Extension { get; set; }
        public string Value { get; set; }
    }
}
