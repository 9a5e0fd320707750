/*
 * Describes one caller ID that outgoing calls can use, with its location, and a collection that
 * loads the list of them from its backend endpoint.
 */
using WELVANOR.Services;
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Forms;

namespace WELVANOR.Models
{

    public class AvailableOutGoingCallerID
    {

        public string Number { get; set; }
        public string Location { get; set; }
    }

    public class AvailableOutGoingCallerIDsREST
       : ModelCollection<AvailableOutGoingCallerID>
    {
        public AvailableOutGoingCallerIDsREST()
          : base(RA.Uri.GetUriOfGetAvailableOutGoingCallerIds())
        {
        }

    }

}
