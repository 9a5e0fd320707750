/*
 * Holds the state of one phone activity row, found by Key, for a Mivonixem: a title with an icon,
 * the other party, detail and summary text, and a short timestamped history of past summaries.
 * While FreezeFlag is set, the text setters store their values without raising change
 * notifications.
 */
using WELVANOR.Helpers;
using System;
using System.Collections.Generic;
using WebSocket4Net;
using Xamarin.Forms;

namespace WELVANOR.Models
{
    public class PhoneActivityEntry
        : BaseModel
    {
        string icon, mivonixemtitle;
        Mivonixem othermivonixem;
        string detail;
        string summary;


        public PhoneActivityEntry(string key, Mivonixem mivonixem)
        {
            Key = key;
            Mivonixem = mivonixem;
            TemporarySummaries = new List<string>();
            // Both visibility flags are copied from Settings once, here; later settings changes do
            // not reach an existing entry.
            IsDetailVisible = Settings.IsPhoneActivityEntryDetailVisible;
            IsOtherPhoneVisible = Settings.IsPhoneActivityEntryOtherPhoneVisible;
        }

        public string Key { get; set; }
        public Mivonixem Mivonixem { get; set; }
        public AsteriskEvent AsteriskEvent { get; set; }
        public Type AsteriskEventType { get; set; }
        public List<string> TemporarySummaries { get; set; }
        /// <summary>
        /// Setting this back to false does not raise the notifications that were skipped while it
        /// was true.
        /// </summary>
        public bool FreezeFlag { get; set; }
        public bool IsDetailVisible { get; set; }

        public bool IsOtherPhoneVisible { get; set; }

        /// <summary>
        /// Setting Icon reassigns the title so a change notification for MivonixemTitle is raised,
        /// as the title text includes the icon.
        /// </summary>
        public string Icon
        {
            get => icon;
            set
            {
                icon = value;
                MivonixemTitle = mivonixemtitle;
            }
        }

        public string MivonixemTitle
        {
            // The stored title and the icon are joined by a space, so this text changes whenever
            // either of them does.
            get => mivonixemtitle + " " + Icon;
            set
            {
                mivonixemtitle = value;
                if (!FreezeFlag)
                    this.RaisePropertyChanged(nameof(MivonixemTitle));
            }
        }

        public Mivonixem OtherMivonixem
        {
            get => othermivonixem;
            set
            {
                othermivonixem = value;
                if (!FreezeFlag)
                    this.RaisePropertyChanged(nameof(OtherMivonixem));
            }
        }

        public string Detail
        {
            get => detail;
            set
            {
                detail = value;
                if (!FreezeFlag)
                    this.RaisePropertyChanged(nameof(Detail));
            }
        }

        public string Summary
        {
            get => summary;
            set
            {
                summary = value;
                if (!FreezeFlag)
                    this.RaisePropertyChanged(nameof(Summary));
            }
        }

        /// <summary>
        /// Blank summaries are skipped. When the list already holds the maximum, the oldest record
        /// at index 0 is dropped first, so with a maximum of 5 and 5 entries the count stays at 5.
        /// Each record is the string from RA.DT.GetTimeWithSecondsBySettings for now, then two
        /// spaces, then the summary.
        /// </summary>
        public void AddSummaryRecord()
        {
            if (!string.IsNullOrWhiteSpace(this.Summary))
            {
                if (this.TemporarySummaries.Count >= NumberHelper.PhoneActivityEntryMaximumSummaries)
                {
                    this.TemporarySummaries.RemoveAt(0);
                }
                this.TemporarySummaries.Add(RA.DT.GetTimeWithSecondsBySettings(DateTime.Now) + "  " + this.Summary);
            }
        }

    }
}
