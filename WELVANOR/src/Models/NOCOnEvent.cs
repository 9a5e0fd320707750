/*
 * Event holding an extension and the inherited CompanyID; the parameterless constructor leaves
 * both for property setters.
 */
namespace WELVANOR.Models
{
    public class NOCOnEvent : AsteriskEvent
    {
        public string Extension { get; set; }

        public NOCOnEvent() { }

        public NOCOnEvent(string extension, int companyID)
        {
            Extension = extension;
            CompanyID = companyID;
        }
    }
}
