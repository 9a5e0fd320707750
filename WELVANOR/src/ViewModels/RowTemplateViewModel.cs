/*
 * Lets the user choose the row template for contact lists and for queue lists, each with a default
 * and a search variant. Init fills two fixed lists of RowTemplateInfo, stores each entry's list
 * position as FakeIndex, and sets the four picker indexes from the template IDs saved in Settings.
 * Every index setter writes the chosen entry's RowTemplateID back to Settings at once, so the
 * pickers work by position while Settings holds IDs. BackCommand refreshes the contacts and queues
 * view models so they pick up the new templates.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using WELVANOR.Helpers;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    public class RowTemplateViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing fields for the four picker indexes. Their setters raise no change notification.
        /// </summary>
        int pickerselectedindexContactRowDefault;
        int pickerselectedindexContactRowSearch;
        int pickerselectedindexQueueRowDefault;
        int pickerselectedindexQueueRowSearch;

        /// <summary>
        /// Both lists must exist before Init, which adds to them and whose index setters read from
        /// them.
        /// </summary>
        public RowTemplateViewModel()
        {
            ContactRowTemplateCollection = new List<RowTemplateInfo>();
            QueueRowTemplateCollection = new List<RowTemplateInfo>();
            Init();
        }

        public class RowTemplateInfo
        {
            public int RowTemplateID { get; set; }

            /// <summary>
            /// The entry's position in its list, set in Init; it turns a stored template ID into a
            /// picker index.
            /// </summary>
            public int FakeIndex { get; set; }

            public string DisplayName { get; set; }

            public override string ToString()
            {

                // A null DisplayName shows as empty text.
                return DisplayName ?? "";
            }
        }
        public ICommand BackCommand { get; set; }
        public List<RowTemplateInfo> ContactRowTemplateCollection { get; set; }
        public List<RowTemplateInfo> QueueRowTemplateCollection { get; set; }

        public int ContactRowDefaultSelectedItemIndex
        {
            get => pickerselectedindexContactRowDefault;
            // value indexes ContactRowTemplateCollection, which has four entries, so it must be 0
            // to 3. The search setter below has the same range.
            set
            {
                this.pickerselectedindexContactRowDefault = value;
                Settings.ContactRowDefaultTemplate = ContactRowTemplateCollection[value].RowTemplateID;
            }
        }

        public int ContactRowSearchSelectedItemIndex
        {
            get => pickerselectedindexContactRowSearch;
            set
            {
                this.pickerselectedindexContactRowSearch = value;
                Settings.ContactRowSearchTemplate = ContactRowTemplateCollection[value].RowTemplateID;
            }
        }

        public int QueueRowDefaultSelectedItemIndex
        {
            get => pickerselectedindexQueueRowDefault;
            set
            {
                this.pickerselectedindexQueueRowDefault = value;
                // QueueRowTemplateCollection has three entries, so valid values here and in the
                // search setter are 0 to 2.
                Settings.QueueRowDefaultTemplate = QueueRowTemplateCollection[value].RowTemplateID;
            }
        }

        public int QueueRowSearchSelectedItemIndex
        {
            get => pickerselectedindexQueueRowSearch;
            set
            {
                this.pickerselectedindexQueueRowSearch = value;
                Settings.QueueRowSearchTemplate = QueueRowTemplateCollection[value].RowTemplateID;
            }
        }

        void Init()
        {
            BackCommand = new Command(() =>
            {
                RA.L.ContactsViewModel.Refresh();
                RA.L.QueuesViewModel.Refresh();
            });
            ContactRowTemplateCollection.Add(new RowTemplateInfo() { RowTemplateID = NumberHelper.ContactRowDefaultTemplate, DisplayName = "Default" });
            ContactRowTemplateCollection.Add(new RowTemplateInfo() { RowTemplateID = NumberHelper.ContactRowMetaTemplate, DisplayName = "With meta" });
            ContactRowTemplateCollection.Add(new RowTemplateInfo() { RowTemplateID = NumberHelper.ContactRowDetailedTemplate, DisplayName = "Detailed" });
            ContactRowTemplateCollection.Add(new RowTemplateInfo() { RowTemplateID = NumberHelper.ContactRowImageTemplate, DisplayName = "With image" });
            // FakeIndex equals list position, so the "Detailed" contact entry gets 2.
            for (int i = 0; i < ContactRowTemplateCollection.Count; i++)
            {
                ContactRowTemplateCollection[i].FakeIndex = i;
            }

            QueueRowTemplateCollection.Add(new RowTemplateInfo() { RowTemplateID = NumberHelper.QueueRowDefaultTemplate, DisplayName = "Default" });
            QueueRowTemplateCollection.Add(new RowTemplateInfo() { RowTemplateID = NumberHelper.QueueRowMetaTemplate, DisplayName = "With more data" });
            QueueRowTemplateCollection.Add(new RowTemplateInfo() { RowTemplateID = NumberHelper.QueueRowDetailedTemplate, DisplayName = "Detailed" });
            for (int i = 0; i < QueueRowTemplateCollection.Count; i++)
            {
                QueueRowTemplateCollection[i].FakeIndex = i;
            }

            // A saved ID that matches no entry falls back to index 0, the "Default" entry. Because
            // the value goes through the property, that entry's ID is also written back to
            // Settings, replacing the unmatched value.
            var rowContactDefaultTemplate = ContactRowTemplateCollection.FirstOrDefault(x=> x.RowTemplateID == Settings.ContactRowDefaultTemplate);
            ContactRowDefaultSelectedItemIndex = rowContactDefaultTemplate?.FakeIndex ?? 0;
            var rowContactSearchTemplate =  ContactRowTemplateCollection.FirstOrDefault(x=> x.RowTemplateID == Settings.ContactRowSearchTemplate);
            ContactRowSearchSelectedItemIndex = rowContactSearchTemplate?.FakeIndex ?? 0;

            var rowQueueDefaultTemplate = QueueRowTemplateCollection.FirstOrDefault(x=> x.RowTemplateID == Settings.QueueRowDefaultTemplate);
            QueueRowDefaultSelectedItemIndex = rowQueueDefaultTemplate?.FakeIndex ?? 0;
            var rowQueueSearchTemplate = QueueRowTemplateCollection.FirstOrDefault(x=> x.RowTemplateID == Settings.QueueRowSearchTemplate);
            QueueRowSearchSelectedItemIndex = rowQueueSearchTemplate?.FakeIndex ?? 0;

        }
    }
}
