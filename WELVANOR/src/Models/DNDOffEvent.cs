/*
 * Event carrying an extension string and the inherited CompanyID, set either by property or
 * together through the constructor.
 */
namespace WELVANOR.Models
{
    public class DNDOffEvent : AsteriskEvent
    {
        public string Extension { get; set; }
        public DNDOffEvent() { }
        public DNDOffEvent(string extension, int companyID)
        {
            Extension = extension;
            CompanyID = companyID;
        }
    }
}
