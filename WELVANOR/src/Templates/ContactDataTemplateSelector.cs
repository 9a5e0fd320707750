/*
 * Picks one of four contact row layouts for each list item. OnSelectTemplate reads the item's row
 * mode and, for default or search rows, takes the template number stored in Settings for that
 * mode. GetRowTemplate maps that number to a DataTemplate. The four DataTemplates are built once
 * in the constructor and reused for every item.
 */
using WELVANOR.Helpers;
using WELVANOR.Models;
using Xamarin.Forms;

namespace WELVANOR.Templates
{
    public class ContactDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Created once per selector, so repeated selections hand back the same template instances.
        /// </summary>
        private readonly DataTemplate contactRowTemplate;
        private readonly DataTemplate contactRowMetaTemplate;
        private readonly DataTemplate contactRowImageTemplate;
        private readonly DataTemplate contactRowDetailedTemplate;

        public ContactDataTemplateSelector()
        {
            contactRowTemplate = new DataTemplate(typeof(ContactRowTemplate));
            contactRowMetaTemplate = new DataTemplate(typeof(ContactRowMetaTemplate));
            contactRowImageTemplate = new DataTemplate(typeof(ContactRowImageTemplate));
            contactRowDetailedTemplate = new DataTemplate(typeof(ContactRowDetailedTemplate));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Items that are not a DContact get a null template.
            if (!(item is DContact pContact))
                return null;

            switch (pContact.Contact.RowMode)
            {
                case RowMode.Default:
                    return GetRowTemplate(Settings.ContactRowDefaultTemplate);
                case RowMode.Search:
                    return GetRowTemplate(Settings.ContactRowSearchTemplate);
            }
            // Any other row mode skips the settings lookup and gets the plain row.
            return contactRowTemplate;
        }

        /// <summary>
        /// Checks the NumberHelper constants in order, so the first one equal to templateNumber
        /// decides the result.
        /// </summary>
        private DataTemplate GetRowTemplate(int templateNumber)
        {
            if (templateNumber == NumberHelper.ContactRowDefaultTemplate)
                return contactRowTemplate;
            if (templateNumber == NumberHelper.ContactRowImageTemplate)
                return contactRowImageTemplate;
            if (templateNumber == NumberHelper.ContactRowMetaTemplate)
                return contactRowMetaTemplate;
            if (templateNumber == NumberHelper.ContactRowDetailedTemplate)
                return contactRowDetailedTemplate;

            // An unrecognised stored number falls back to the plain row rather than returning
            // null.
            return contactRowTemplate;
        }
    }
}
