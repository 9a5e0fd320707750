/*
 * Data holder for one named speed-dial group and its contacts.
 */
using System.Collections.Generic;

namespace WELVANOR.Models
{
    public class SpeedDialPhoneBook :BaseModel
    {
        public int ID { get; set; }

        public string GroupName { get; set; }
        /// <summary>
        /// Always reads as empty; assigned values are discarded.
        /// </summary>
        public string GroupKey { get => ""; set { } }
        public List<SpeedDialContact> Contacts { get; set; }

    }
}
