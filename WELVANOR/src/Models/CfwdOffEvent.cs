/*
 * Event for call forwarding switched off on one extension of a company.
 */
namespace WELVANOR.Models
{
    public class CfwdOffEvent : AsteriskEvent
    {
        public string Extension { get; set; }

        public CfwdOffEvent()
        { }
        public CfwdOffEvent(string extension, int companyID)
        {
            Extension = extension;
            CompanyID = companyID;
        }
    }
}
