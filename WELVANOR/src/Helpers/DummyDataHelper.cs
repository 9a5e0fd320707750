using System.Collections.ObjectModel;
using WELVANOR.Models;

namespace WELVANOR.Helpers
{
    /// <summary>
    /// The Dummy Data helper's function is provide test operations for the development of the application or it's unit test cases
    /// 
    /// Instead of initialising objects in the application's core, the dummydatahelper services such needs.
    /// </summary>
    public class DummyDataHelper
    {
        /// <summary>
        /// Retrieve dummy data for the client contact test cases and development
        /// </summary>
        /// <returns>ObservableCollection<Contact>, dummy contact data</returns>
        public static ObservableCollection<Contact> GetContactDummyData()
        {
            // Always returns a new, empty collection, so callers can add to it without affecting
            // any other caller.
            return new ObservableCollection<Contact>();
        }
    }
}
