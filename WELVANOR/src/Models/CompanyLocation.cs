/*
 * One location or department; a null ParentID marks a top-level entry.
 */
namespace WELVANOR.Models
{
    public class CompanyLocation
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public int? ParentID { get; set; }

        public bool? UnselectedShow { get; set; }
    }
}
