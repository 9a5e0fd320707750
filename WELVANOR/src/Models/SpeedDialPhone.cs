/*
 * Data holder for one speed-dial phone entry, carrying both an extension and a number, a mobile
 * flag and a PhoneType.
 */
namespace WELVANOR.Models
{
    public class SpeedDialPhone : BaseModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Extension { get; set; }

        public string Number { get; set; }

        public string Email { get; set; }

        public bool IsMobile { get; set; }

        public PhoneType PhoneType { get; set; }
    }
}
