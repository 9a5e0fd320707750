/*
 * Events on the communicator side; DefaultExtension ties a company and employee to one extension,
 * and Type reports the runtime class name.
 */
namespace WELVANOR.Models
{
    public class CommunicatorEvent
    {
        public string Type => GetType().Name;
    }

    public class DefaultExtension : CommunicatorEvent
    {
        public int CompanyID { get; set; }
        public int EmployeeID { get; set; }
        public string Extension { get; set; }
    }
}
