/*
 * Carries an employee picture as a Base64 string, with ID and name.
 */
namespace WELVANOR.Models {
    public class EmployeeImage {
        public string EmployeePicture { get; set; }
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
