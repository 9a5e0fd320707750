/*
 * Data holder for one speed-dial contact: its ID, name, address and list of phones.
 */
using System.Collections.Generic;

namespace WELVANOR.Models
{
    public class SpeedDialContact : BaseModel
    {

        public int ID { get; set; }
        public string ContactName { get; set; }

        public string Address { get; set; }
        public List<SpeedDialPhone> Phones { get; set; }
 
    }
}
