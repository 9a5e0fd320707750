/*
 * Event with an extension string and the inherited CompanyID, set together by the constructor or
 * singly by property.
 */
namespace WELVANOR.Models
{
    public class NOCOffEvent : AsteriskEvent
    {
        public string Extension { get; set; }

        public NOCOffEvent() { }

        public NOCOffEvent(string extension, int companyID)
        {
            Extension = extension;
            CompanyID = companyID;
        }
    }

}
