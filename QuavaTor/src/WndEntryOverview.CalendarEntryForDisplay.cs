using System;
using System.Collections.Generic;
using System.Linq;
using EvroLor.Utils;
using Evrolor.Suite.Core.Services;

namespace QuavaTor
{
    /// <summary>
    /// A calendar entry as the lists of WndEntryOverview show it (one row).
    /// </summary>
    public class CalendarEntryForDisplay
    {
        private readonly CalendarEntry entry;

        public ulong Id { get; private set; }

        public string Type { get; private set; }

        public string ActualStatus { get; private set; }

        public DateTime StartDate { get; private set; }

        public DateTime EndDate { get; private set; }

        /// <summary>Work days, or hours for overtime and payout entries.</summary>
        public string DisplayLength { get; private set; }

        public string Comment { get; private set; }

        /// <summary>Who made the latest change, and when.</summary>
        public string ChangedUser { get; private set; }

        public DateTime? Submitted { get; private set; }

        public string User { get; private set; }

        public string Deputy { get; private set; }

        /// <summary>The entry type's text colour (ARGB); 0 until SetForeColor.</summary>
        public int ForeColor { get; private set; }

        /// <summary>
        /// An entry in which the shown user stands in: all deputies of the entry are listed.
        /// </summary>
        public CalendarEntryForDisplay(CalendarEntry ce)
        {
            entry = ce;
            Id = ce.ID;
            Type = ce.DisplayText;
            ActualStatus = ce.ActualStatus == null ? string.Empty : SuiteI18N.Res(ce.ActualStatus);
            StartDate = ce.EntryStart;
            EndDate = ce.EntryEnd;
            DisplayLength = ce.DisplayLength.ToString("0.##");
            Comment = ce.Comment;
            User = ce.User != null ? ce.User.UserFullName : string.Empty;
            List<AbsenceUser> deputies = new List<AbsenceUser> { ce.Deputy, ce.Deputy2, ce.Deputy3, ce.Deputy4, ce.Deputy5 };
            Deputy = string.Join(", ", deputies.Where(d => d != null && d.ID > 0).Select(d => d.UserFullName));
            if (ce.ChangeEntries != null && ce.ChangeEntries.Count > 0)
            {
                CalendarEntryChange last = ce.ChangeEntries[ce.ChangeEntries.Count - 1];
                ChangedUser = last.ChangerUser != null ? last.ChangerUser.UserFullName : string.Empty;
                Submitted = last.ChangeDate;
            }
        }

        /// <summary>
        /// An entry of the shown user with a deputy: the first deputy (the one the caller
        /// checked) is shown.
        /// </summary>
        public CalendarEntryForDisplay(CalendarEntry ce, bool firstDeputyOnly)
            : this(ce)
        {
            if (firstDeputyOnly)
                Deputy = ce.Deputy != null ? ce.Deputy.UserFullName : string.Empty;
        }

        /// <summary>
        /// An entry of the shown user; hours (overtime, payout) carry the unit text.
        /// </summary>
        public CalendarEntryForDisplay(CalendarEntry ce, string hoursUnit)
            : this(ce)
        {
            if (IsInHours(ce))
                DisplayLength = ce.DisplayLength.ToString("0.##") + " " + hoursUnit;
        }

        /// <summary>
        /// An overtime entry: the comment says whether it comes from a calendar entry or was set
        /// by hand (a balance set by hand carries a remark starting with '*', see
        /// WndOvertimeMigration).
        /// </summary>
        public CalendarEntryForDisplay(CalendarEntry ce, string fromCalendarEntry, string setManually)
            : this(ce)
        {
            if (!string.IsNullOrEmpty(ce.Comment) && ce.Comment.StartsWith("*"))
                Comment = setManually;
            else
                Comment = string.IsNullOrEmpty(ce.Comment) ? fromCalendarEntry : fromCalendarEntry + ": " + ce.Comment;
        }

        /// <summary>
        /// Takes the text colour of the entry's type.
        /// </summary>
        public void SetForeColor()
        {
            if (entry.Type != null)
                ForeColor = entry.Type.ForeColor;
        }

        private static bool IsInHours(CalendarEntry ce)
        {
            return ce.Type != null && (ce.Type.IsOvertime || ce.Type.IstAusZahlung);
        }
    }
}
