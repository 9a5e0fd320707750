using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WELVANOR.Helpers;
using WELVANOR.Services;

namespace WELVANOR.Models
{
    /// <summary>
    /// Loads call history for every number of one person, so the list still matches when the
    /// default number is not the first one.
    /// </summary>
    public class CallHistoryItemsREST : ModelCollection<CallHistoryItem> {

        // You can retrieve when earlier user lies number from the server but here we use one of P part numbers.
        // Bacause we user can change default number and it may not be first, so we get all numbers and give them to server
        private PhonesNumbers phones;

        /// <summary>
        /// rowsCount is baked into the request URI once; a different row count needs a new
        /// instance.
        /// </summary>
        public CallHistoryItemsREST(PhonesNumbers phonesNumbers, int rowsCount) : base(RA.Uri.GetUriOfCallHistoyOfNumbers(rowsCount)) {
            this.phones = phonesNumbers;
        }

        /// <summary>
        /// Each item gets the number set before Interprete runs, since direction is decided against
        /// these numbers.
        /// </summary>
        protected override void OnDataModelInterpreted(CallHistoryItem obj) {
            obj.PhonesNumbers = phones;
            obj.Interprete();
        }

        /// <summary>
        /// The numbers travel as the POST body, not in the URI; an empty list is still sent.
        /// </summary>
        public async Task<DataResponseResult> RequestData() {
            return await base.RequestAsync(HttpMethodType.Post, phones.Numbers);
        }

    }

    public class PhonesNumbers
    {
        private List<string> numbers;
        /// <summary>
        /// The getter never returns null: a null list, including one set from a null contact, is
        /// replaced by an empty list on first read.
        /// </summary>
        public List<string> Numbers {
            get {
                if(numbers == null) {
                    numbers = new List<string>();
                }
                return numbers;
            } set {
                numbers = value;
            }
        }

        public string Name { get; set; }
        public bool IsLoggedInContact { get; set; }

        public PhonesNumbers(List<string> numbers, string name)
        {
            this.Numbers = numbers;
            this.Name = name;
        }

        public PhonesNumbers(Contact contact)
        {
            // A null contact leaves Numbers empty, but a contact whose Mivonixems is null throws
            // here.
            this.Numbers = contact?.Mivonixems.Select(x=>  x.MobileOrExtension ).ToList();
            this.Name = contact?.Name;
        }

        public PhonesNumbers(Contact contact, PhoneType phonetype)
        {
            this.Numbers = contact?.Mivonixems.Where(x=>  x.PhoneType == phonetype ).Select(x=>  x.MobileOrExtension ).ToList();
            this.Name = contact?.Name;
        }

        public PhonesNumbers(Mivonixem mivonixem)
        {
            this.Numbers = new List<string>() { mivonixem.MobileOrExtension };
            // With a single phone item the number also serves as the display name.
            this.Name = mivonixem.MobileOrExtension;
        }
    }
}
