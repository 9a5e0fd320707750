/*
 * Event with an extension and the inherited CompanyID, set together through the constructor or
 * separately by property.
 */
namespace WELVANOR.Models
{
    public class PauseOnEvent : AsteriskEvent
    {
        public string Extension { get; set; }
        public PauseOnEvent() { }

        public PauseOnEvent(string extension, int companyID)
        {
            Extension = extension;
            CompanyID = companyID;
        }
    }
}
