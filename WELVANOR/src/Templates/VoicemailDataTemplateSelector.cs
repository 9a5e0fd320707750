/*
 * Chooses which of three row layouts displays each voicemail list item, based on the item's edit
 * and player flags.
 */
using WELVANOR.Helpers;
using WELVANOR.Models;
using Xamarin.Forms;

namespace WELVANOR.Templates
{
    public class VoicemailDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Created once in the constructor and returned by reference, so each row kind always gets
        /// the same template object.
        /// </summary>
        public readonly DataTemplate voicemailRowTemplate;
        public readonly DataTemplate voicemailRowEditTemplate;
        public readonly DataTemplate voicemailRowPlayerTemplate;

        public VoicemailDataTemplateSelector()
        {
            // Retain instances!
            this.voicemailRowTemplate = new DataTemplate(typeof(VoicemailRowTemplate));
            this.voicemailRowEditTemplate = new DataTemplate(typeof(VoicemailRowEditTemplate));
            this.voicemailRowPlayerTemplate = new DataTemplate(typeof(VoicemailRowPlayerTemplate));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var model = item as VoiceMessage;
            if (model == null)
                return null;

            // Edit mode wins, so a message flagged for both edit and player mode shows the edit
            // row.
            if (model.IsEditMode)
                return this.voicemailRowEditTemplate;
            if (model.IsPlayerMode)
                return this.voicemailRowPlayerTemplate;

            return this.voicemailRowTemplate;
        }
    }
}
