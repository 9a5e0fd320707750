/*
 * Event holding an extension string plus the inherited CompanyID; the parameterless constructor
 * sets neither, leaving both to property setters.
 */
namespace WELVANOR.Models
{
    public class DNDOnEvent : AsteriskEvent
    {
        public string Extension { get; set; }
        public DNDOnEvent() { }

        public DNDOnEvent(string extension, int companyID)
        {
            Extension = extension;
            CompanyID = companyID;
        }
    }
}
