/*
 * Event carrying an extension string plus the inherited CompanyID, filled by the two-argument
 * constructor or by property setters.
 */
namespace WELVANOR.Models
{
    public class PauseOffEvent : AsteriskEvent
    {
        public string Extension { get; set; }
        public PauseOffEvent() { }

        public PauseOffEvent(string extension, int companyID)
        {
            Extension = extension;
            CompanyID = companyID;
        }
    }
}
