/*
 * Base for all telephony events, carrying operator, company and time; Type gives the runtime class
 * name, such as "CallEvent".
 */
using System;
namespace WELVANOR.Models
{
    public abstract class AsteriskEvent : BaseModel
    {
        public string Type => GetType().Name;
        public int WLOperatorID { get; set; }
        public int CompanyID { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
