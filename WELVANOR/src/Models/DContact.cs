namespace WELVANOR.Models
{
    /// <summary>
    /// This class combines a contact and a deprtment name together
    /// </summary>
    public class DContact : BaseModel
    {       
        /// <summary>
        /// DepartmentName stays null with this constructor.
        /// </summary>
        public DContact(Contact contact) {
            this.Contact = contact;
        }
        public DContact(Contact contact, string departmentName) {
            this.Contact = contact;
            DepartmentName = departmentName;
        }

        public string DepartmentName { get; set; }
        public Contact Contact { get; set; }
    }
}
