/*
 * Company record; FullName joins ID and Name without a separator, for example 12 and "North" give
 * "12North".
 */
namespace WELVANOR.Models
{
    public class Company
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Phone { get; set; }

        public int? Server { get; set; }

        public string FullName { get => ID.ToString() + Name; }

    }
}
