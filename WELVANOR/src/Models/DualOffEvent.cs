/*
 * Event with an extension and the inherited CompanyID, filled by the two-argument constructor or
 * left for property setters.
 */
namespace WELVANOR.Models
{
    public class DualOffEvent : AsteriskEvent
    {
        public DualOffEvent() { }
        public DualOffEvent(string extension, int companyID)
        {
            Extension = extension;
            CompanyID = companyID;
        }
        public string Extension { get; set; }
    }
}
