/*
 * Chooses the row layout for each item of a queue list. Anything that isn't a Queue gets null.
 * Default and Search rows look up a template number stored in Settings, and every other row mode
 * uses the plain row. The three DataTemplate instances are created once in the constructor and
 * handed out again for each item.
 */
using WELVANOR.Helpers;
using WELVANOR.Models;
using Xamarin.Forms;

namespace WELVANOR.Templates
{
    public class QueueDataTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate queueRowTemplate, queueRowMetaTemplate, queueRowDetailedTemplate;

        public QueueDataTemplateSelector()
        {
            queueRowTemplate = new DataTemplate(typeof(QueueRowTemplate));
            queueRowMetaTemplate = new DataTemplate(typeof(QueueRowMetaTemplate));
            queueRowDetailedTemplate = new DataTemplate(typeof(QueueRowDetailedTemplate));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
           if (!(item is Models.Queue queue)) return null;

            switch (queue.RowMode)
            {
                case RowMode.Default:
                    return GetRowTemplate(Settings.QueueRowDefaultTemplate);
                case RowMode.Search:
                    return GetRowTemplate(Settings.QueueRowSearchTemplate);
                default:
                    return queueRowTemplate;
            }
        }

        /// <summary>
        /// Matches the number against the three NumberHelper constants in order. A number that
        /// matches none of them, such as an out-of-range stored setting, falls back to the plain
        /// row template.
        /// </summary>
        private DataTemplate GetRowTemplate(int templateNumber)
        {
            if (templateNumber == NumberHelper.QueueRowDefaultTemplate)
                return queueRowTemplate;
            else if (templateNumber == NumberHelper.QueueRowMetaTemplate)
                return queueRowMetaTemplate;
            else if (templateNumber == NumberHelper.QueueRowDetailedTemplate)
                return queueRowDetailedTemplate;
            else
                return queueRowTemplate;
        }
    }
}
