/*
 * Picks the row template for each list item by its IsEditable flag. Editable members get the
 * delete template and all other members get the plain one. Both templates are built once in the
 * constructor and reused for every item.
 */
using WELVANOR.Models;
using Xamarin.Forms;

namespace WELVANOR.Templates
{
    public class QueueMemberDataTemplateSelector : Xamarin.Forms.DataTemplateSelector
    {
        private readonly DataTemplate queuememberTemplate;
        private readonly DataTemplate queuememberDeleteTemplate;

        public QueueMemberDataTemplateSelector()
        {
            queuememberTemplate = new DataTemplate(typeof(QueueMemberTemplate));
            queuememberDeleteTemplate = new DataTemplate(typeof(QueueMemberDeleteTemplate));
        }


        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            QueueMember q = item as QueueMember;
            if (q == null)
            {
                // Items that are not QueueMember instances get no template.
                return null;
            }

            if (q.IsEditable)
            {
                return queuememberDeleteTemplate;
            }
            return queuememberTemplate;

        }
    }
}
