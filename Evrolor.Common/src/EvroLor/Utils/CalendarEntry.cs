using System;
using System.Collections.Generic;
using System.Linq;

namespace EvroLor.Utils
{
    /// <summary>
    /// An entry of the absence calendar (leave, sickness, overtime, ...) of one user, with its
    /// deputies and its history of changes. Its status is the latest displayed change.
    /// </summary>
    public class CalendarEntry : IComparable<CalendarEntry>
    {
        public const string DayTimeAllDay = "ALL_DAY";
        public const string DayTimeMorning = "MORNING";
        public const string DayTimeAfternoon = "AFTERNOON";

        public ulong ID { get; set; }

        public ulong UserID { get; set; }

        public AbsenceUser User { get; set; }

        public CalendarEntryType Type { get; set; }

        public DateTime EntryStart { get; set; }

        public DateTime EntryEnd { get; set; }

        /// <summary>
        /// When the entry was created.
        /// </summary>
        public DateTime EntryTimeStamp { get; set; }

        public CalendarEntryDayTime EntryDayTime { get; set; }

        /// <summary>
        /// A multi-day entry whose first day is taken only in the afternoon.
        /// </summary>
        public bool StartNachmittag { get; set; }

        /// <summary>
        /// A multi-day entry whose last day is taken only in the morning.
        /// </summary>
        public bool EndVormittag { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// The series the entry belongs to, if any.
        /// </summary>
        public ulong? SerialID { get; set; }

        /// <summary>
        /// Entries made together (for several users at once) share a group.
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// The status the entry is to be saved with (APPLICATION, APPROVAL, CHANGE, ...).
        /// </summary>
        public string BeatragtStatus { get; set; }

        /// <summary>
        /// The displayed changes, oldest first.
        /// </summary>
        public List<CalendarEntryChange> ChangeEntries { get; set; } = new List<CalendarEntryChange>();

        /// <summary>
        /// The days of the entry with the share of a work day each counts for.
        /// </summary>
        public List<CalendarEntryDay> EntryDays { get; set; } = new List<CalendarEntryDay>();

        /// <summary>
        /// The first deputy; an empty user (ID 0) when there is none, as a stored entry reads it.
        /// </summary>
        public AbsenceUser Deputy { get; set; } = new AbsenceUser();
        public AbsenceUser Deputy2 { get; set; }
        public AbsenceUser Deputy3 { get; set; }
        public AbsenceUser Deputy4 { get; set; }
        public AbsenceUser Deputy5 { get; set; }

        public DeputyStatus deputyStatus1 { get; set; }
        public DeputyStatus deputyStatus2 { get; set; }
        public DeputyStatus deputyStatus3 { get; set; }
        public DeputyStatus deputyStatus4 { get; set; }
        public DeputyStatus deputyStatus5 { get; set; }

        /// <summary>
        /// Overtime minutes of an overtime or payout entry, as stored (also for overtime taken).
        /// </summary>
        public int OverTime { get; set; }

        /// <summary>
        /// Leave days the entry deducts.
        /// </summary>
        public decimal UrlaubsAbZug { get; set; }

        /// <summary>
        /// Bounds of the period a report looks at, for cutting the entry to it.
        /// </summary>
        public DateTime? CutStart { get; set; }

        public DateTime? CutEnd { get; set; }

        public CalendarEntry()
        {
        }

        public CalendarEntry(ulong id)
        {
            ID = id;
        }

        public CalendarEntry(DateTime entryStart, DateTime entryEnd)
        {
            EntryStart = entryStart;
            EntryEnd = entryEnd;
        }

        /// <summary>
        /// An entry for the user with the data of the template (ID, period, type, part of the
        /// day, comment, overtime, deputies); it has no history yet.
        /// </summary>
        public CalendarEntry(CalendarEntry template, AbsenceUser user)
            : this(template.EntryStart, template.EntryEnd)
        {
            ID = template.ID;
            User = user;
            UserID = user.ID;
            Type = template.Type;
            EntryDayTime = template.EntryDayTime;
            StartNachmittag = template.StartNachmittag;
            EndVormittag = template.EndVormittag;
            Comment = template.Comment;
            Caption = template.Caption;
            OverTime = template.OverTime;
            Deputy = template.Deputy;
            Deputy2 = template.Deputy2;
            Deputy3 = template.Deputy3;
            Deputy4 = template.Deputy4;
            Deputy5 = template.Deputy5;
            GroupId = template.GroupId;
        }

        /// <summary>
        /// The subject shown in the entry dialog.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// The start the entry had when it was loaded for editing; time data is recalculated from
        /// the earlier of this and the new start.
        /// </summary>
        public DateTime? DateForReCalculation { get; set; }

        /// <summary>
        /// The overtime minutes each entry made from this one (e.g. of a series) takes over.
        /// </summary>
        public int GetOverTimeRichtigWerte()
        {
            return OverTime;
        }

        public int OverTimeMinutes
        {
            get { return OverTime; }
        }

        private bool? istOverTimeCustom;

        /// <summary>
        /// Time off from the overtime account for a period of the day typed in (from/to) rather
        /// than a whole or half day. Unless set, an entry read back counts as such when its start
        /// has a time of day.
        /// </summary>
        public bool IstOverTimeCustom
        {
            get { return istOverTimeCustom ?? (Type != null && Type.IsZeAbsenceDays && EntryStart.TimeOfDay != TimeSpan.Zero); }
            set { istOverTimeCustom = value; }
        }

        /// <summary>
        /// Id of the latest displayed change (APPLICATION, APPROVAL, CANCELATION, ...), or null
        /// for an entry without history.
        /// </summary>
        public string ActualStatus
        {
            get { return ChangeEntries != null && ChangeEntries.Count > 0 ? ChangeEntries[ChangeEntries.Count - 1].ChangeID : null; }
        }

        /// <summary>
        /// Approved.
        /// </summary>
        public bool IsCompleted
        {
            get { return ActualStatus == "APPROVAL"; }
        }

        /// <summary>
        /// Applied for and not yet decided (partly approved or approved by a deputy only).
        /// </summary>
        public bool IsApplication
        {
            get { return ActualStatus == "APPLICATION" || ActualStatus == "PARTIALAPPROVAL" || ActualStatus == "DEPUTYAPPROVAL"; }
        }

        /// <summary>
        /// Waiting for a decision: an application or an application to cancel.
        /// </summary>
        public bool IsPending
        {
            get { return IsApplication || ActualStatus == "CANCELAPPLICATION"; }
        }

        /// <summary>
        /// Whether the month of the entry is closed for the employee (set where the entries of
        /// the payments tab are loaded).
        /// </summary>
        public bool MonatAbgeschlossen { get; set; }

        /// <summary>
        /// Cancelled or refused.
        /// </summary>
        public bool IsDeleted
        {
            get
            {
                return ActualStatus == "CANCELATION" || ActualStatus == "CANCELAPPROVAL"
                    || ActualStatus == "DISAPPROVAL" || ActualStatus == "DEPUTYDISAPPROVAL";
            }
        }

        /// <summary>
        /// Calendar days the entry touches, first and last included.
        /// </summary>
        public int TotalLengthInDays
        {
            get { return (EntryEnd.Date - EntryStart.Date).Days + 1; }
        }

        /// <summary>
        /// Work days the entry covers: the sum of the shares of its days.
        /// </summary>
        public decimal TotalLengthInWorkDays
        {
            get { return EntryDays == null ? 0m : EntryDays.Sum(d => d.DayMultiplier); }
        }

        /// <summary>
        /// The length shown for the entry: hours for overtime and payout entries, work days for
        /// all others.
        /// </summary>
        public double DisplayLength
        {
            get
            {
                if (Type != null && (Type.IsOvertime || Type.IstAusZahlung))
                {
                    return OverTimeMinutes / 60.0;
                }
                return (double)TotalLengthInWorkDays;
            }
        }

        public string DisplayText
        {
            get { return Type != null ? Type.AbsName : null; }
        }

        /// <summary>
        /// True when the entry has the user as deputy.
        /// </summary>
        public bool isDeputy(ulong userId)
        {
            return (Deputy != null && Deputy.ID == userId) || (Deputy2 != null && Deputy2.ID == userId)
                || (Deputy3 != null && Deputy3.ID == userId) || (Deputy4 != null && Deputy4.ID == userId)
                || (Deputy5 != null && Deputy5.ID == userId);
        }

        /// <summary>
        /// Entries sort by their start, then by their ID.
        /// </summary>
        public int CompareTo(CalendarEntry other)
        {
            if (other == null)
            {
                return 1;
            }
            int result = EntryStart.CompareTo(other.EntryStart);
            return result != 0 ? result : ID.CompareTo(other.ID);
        }

        /// <summary>
        /// The entry's deputies, in their order.
        /// </summary>
        public List<AbsenceUser> GetAllDeputys()
        {
            List<AbsenceUser> deputies = new List<AbsenceUser>();
            foreach (AbsenceUser deputy in new[] { Deputy, Deputy2, Deputy3, Deputy4, Deputy5 })
            {
                if (deputy != null)
                {
                    deputies.Add(deputy);
                }
            }
            return deputies;
        }

        /// <summary>
        /// True when the user has given a partial approval of the entry.
        /// </summary>
        public bool HasPartialApprovalBy(EvroLor.UserManagement.User user)
        {
            return user != null && ChangeEntries != null
                && ChangeEntries.Any(c => c.ChangeID == "PARTIALAPPROVAL" && c.ChangerUser != null && c.ChangerUser.ID == user.ID);
        }

        /// <summary>
        /// True when deputies have to approve (the setting deputyApprovals) and the entry has a
        /// deputy, or, when deputy is given, has that user as deputy.
        /// </summary>
        public bool isStellvetreterMussGenehmigt(bool deputyApprovals, AbsenceUser deputy)
        {
            if (!deputyApprovals)
            {
                return false;
            }
            if (deputy != null)
            {
                return isDeputy(deputy.ID);
            }
            return Deputy != null && Deputy.ID != 0;
        }

        /// <summary>
        /// True when the first day is taken only in the afternoon.
        /// </summary>
        public bool IsFirstDayAfternoon()
        {
            return StartNachmittag || (EntryDayTime != null && EntryDayTime.ID == DayTimeAfternoon);
        }

        private bool IsLastDayMorning()
        {
            return EndVormittag || (EntryDayTime != null && EntryDayTime.ID == DayTimeMorning);
        }

        /// <summary>
        /// Which part of the given day the entry takes: MORNING, AFTERNOON or ALL_DAY.
        /// </summary>
        public string GetEntryDayTime(DateTime day)
        {
            bool firstDay = day.Date == EntryStart.Date;
            bool lastDay = day.Date == EntryEnd.Date;
            if (firstDay && IsFirstDayAfternoon())
            {
                return DayTimeAfternoon;
            }
            if (lastDay && IsLastDayMorning())
            {
                return DayTimeMorning;
            }
            return DayTimeAllDay;
        }

        /// <summary>
        /// True when the two entries share a day. With halfDays, an entry that ends in the
        /// morning and one that starts that afternoon do not collide.
        /// </summary>
        public bool collidesWith(CalendarEntry other, bool halfDays)
        {
            if (other.EntryStart.Date > EntryEnd.Date || other.EntryEnd.Date < EntryStart.Date)
            {
                return false;
            }
            if (halfDays)
            {
                if (EntryEnd.Date == other.EntryStart.Date && IsLastDayMorning() && other.IsFirstDayAfternoon())
                {
                    return false;
                }
                if (other.EntryEnd.Date == EntryStart.Date && other.IsLastDayMorning() && IsFirstDayAfternoon())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A copy with its own lists of changes and days; user, type and deputies are shared.
        /// </summary>
        public CalendarEntry DeepClone()
        {
            CalendarEntry clone = (CalendarEntry)MemberwiseClone();
            clone.ChangeEntries = ChangeEntries == null ? null : ChangeEntries.Select(c => c.Clone()).ToList();
            clone.EntryDays = EntryDays == null ? null : new List<CalendarEntryDay>(EntryDays);
            return clone;
        }
    }
}
