/*
 * Plain data record for one mobile number's settings, sent whole as the PUT body by
 * HLRMobileNumberREST and used as the element type of HLRMobileNumbersREST; nullable ints let a
 * field stay null.
 */
namespace WELVANOR.Models
{
    public class HLRMobileNumber
    {
        public int? ID { get; set; }
        public int? Company { get; set; }
        public string Mobile { get; set; }
        public int? Extension { get; set; }
        public string Name { get; set; }
        public int? EmployeeID { get; set; }
        public string BusyExtension { get; set; }
        public string DNDExtension { get; set; }
        public string UnavailExtension { get; set; }
        public int? MyProperty { get; set; }
        public bool isHLRCallForwardingEnabled { get; set; }
        public int? TimeOut { get; set; }
        public string InvoiceText { get; set; }
    }
}
