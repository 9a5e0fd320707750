/*
 * Event for call forwarding switched on for one extension of a company, carrying Value alongside.
 */
namespace WELVANOR.Models
{
    public class CfwdOnEvent : AsteriskEvent
    {
        public string Extension { get; set; }
        public string Value { get; set; }

        public CfwdOnEvent() { }
        public CfwdOnEvent(string extension, int companyID, string value)
        {
            Extension = extension;
            CompanyID = companyID;
            Value = value;
        }
    }
}
