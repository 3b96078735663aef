using System;
using EvroLor.Utils;

namespace Evrolor.Common
{
    /// <summary>
    /// A calendar entry reduced to what the calendar grid, the caches and the reports need.
    /// </summary>
    public class CalendarEntryLight
    {
        public ulong Id { get; set; }

        public ulong UserId { get; set; }

        public string UserFullName { get; set; }

        public int UserOrgUnitId { get; set; }

        public int TypId { get; set; }

        public CalendarEntryTypeLight LightType { get; set; }

        public CalendarEntryActualStatus ActualStatus { get; set; }

        public DateTime EntryStart { get; set; }

        public DateTime EntryEnd { get; set; }

        public CalendarEntryDayTime EntryDayTime { get; set; }

        public bool StartNachmittag { get; set; }

        public bool EndVormittag { get; set; }

        public string Comment { get; set; }

        public ulong? SerialID { get; set; }

        public int GroupId { get; set; }

        public bool IsRestricted { get; set; }

        public ulong? DeputyId { get; set; }
        public ulong? Deputy2Id { get; set; }
        public ulong? Deputy3Id { get; set; }
        public ulong? Deputy4Id { get; set; }
        public ulong? Deputy5Id { get; set; }

        public DeputyStatus deputyStatus1 { get; set; }
        public DeputyStatus deputyStatus2 { get; set; }
        public DeputyStatus deputyStatus3 { get; set; }
        public DeputyStatus deputyStatus4 { get; set; }
        public DeputyStatus deputyStatus5 { get; set; }

        /// <summary>
        /// The status id as the entry has it, kept when the lists of the planner show another
        /// status in ActualStatus (e.g. a deputy request).
        /// </summary>
        public string ActualStatusOriginal { get; set; }

        /// <summary>
        /// Ticked in the entry lists of the planner.
        /// </summary>
        public bool IsChecked { get; set; }

        public CalendarEntryLight()
        {
        }

        /// <summary>
        /// The light form of a full calendar entry, as the cache keeps it.
        /// </summary>
        public CalendarEntryLight(CalendarEntry entry)
        {
            Id = entry.ID;
            if (entry.User != null)
            {
                UserId = entry.User.ID;
                UserFullName = entry.User.UserFullName;
                if (entry.User.OrgUnit != null)
                {
                    UserOrgUnitId = entry.User.OrgUnit.ID;
                }
            }
            else
            {
                UserId = entry.UserID;
            }
            if (entry.Type != null)
            {
                TypId = entry.Type.ID;
                LightType = new CalendarEntryTypeLight(entry.Type);
            }
            if (entry.ActualStatus != null)
            {
                ActualStatus = new CalendarEntryActualStatus(entry.ActualStatus);
            }
            EntryStart = entry.EntryStart;
            EntryEnd = entry.EntryEnd;
            EntryDayTime = entry.EntryDayTime;
            StartNachmittag = entry.StartNachmittag;
            EndVormittag = entry.EndVormittag;
            Comment = entry.Comment;
            DeputyId = entry.Deputy?.ID;
            Deputy2Id = entry.Deputy2?.ID;
            Deputy3Id = entry.Deputy3?.ID;
            Deputy4Id = entry.Deputy4?.ID;
            Deputy5Id = entry.Deputy5?.ID;
            deputyStatus1 = entry.deputyStatus1;
            deputyStatus2 = entry.deputyStatus2;
            deputyStatus3 = entry.deputyStatus3;
            deputyStatus4 = entry.deputyStatus4;
            deputyStatus5 = entry.deputyStatus5;
        }

        /// <summary>
        /// Calendar days the entry touches, first and last included.
        /// </summary>
        public int EntryDaysCount
        {
            get { return (EntryEnd.Date - EntryStart.Date).Days + 1; }
        }

        /// <summary>
        /// A cancelled (CANCELATION, CANCELAPPROVAL) or rejected (DISAPPROVAL, DEPUTYDISAPPROVAL)
        /// entry no longer stands in the calendar.
        /// </summary>
        public bool IsDeleted
        {
            get
            {
                if (ActualStatus == null)
                {
                    return false;
                }
                string status = ActualStatus.StringId;
                return status == "CANCELATION" || status == "CANCELAPPROVAL" || status == "DISAPPROVAL" || status == "DEPUTYDISAPPROVAL";
            }
        }

        /// <summary>
        /// Whether the user is one of the entry's up to five deputies.
        /// </summary>
        public bool isDeputy(ulong userId)
        {
            return DeputyId == userId || Deputy2Id == userId || Deputy3Id == userId || Deputy4Id == userId || Deputy5Id == userId;
        }

        /// <summary>
        /// Approved.
        /// </summary>
        public bool IsCompleted
        {
            get { return ActualStatus != null && ActualStatus.StringId == "APPROVAL"; }
        }

        /// <summary>
        /// Waiting for a decision: applied for and not yet decided (partly approved or approved
        /// by a deputy only), or an application to cancel.
        /// </summary>
        public bool IsPending
        {
            get
            {
                if (ActualStatus == null)
                {
                    return false;
                }
                string status = ActualStatus.StringId;
                return status == "APPLICATION" || status == "PARTIALAPPROVAL" || status == "DEPUTYAPPROVAL" || status == "CANCELAPPLICATION";
            }
        }

        /// <summary>
        /// Whether the entry touches the period from von to bis (bis not included).
        /// </summary>
        public bool IsInPeriod(DateTime von, DateTime bis)
        {
            return EntryStart < bis && EntryEnd >= von;
        }

        /// <summary>
        /// Whether deputies have to approve the entry: the setting deputyApprovals is on and the
        /// entry has a deputy. user is the entry's user; the rule does not depend on it.
        /// </summary>
        public bool isDeputyMustApprove(bool deputyApprovals, AbsenceUser user)
        {
            return deputyApprovals && DeputyId.HasValue && DeputyId.Value != 0;
        }

        /// <summary>
        /// Whether the user is a deputy of the entry who is asked to accept it (REQUEST).
        /// </summary>
        public bool isDeputyAndApplication(ulong userId)
        {
            return GetDeputyStatus(userId) == DeputyStatus.REQUEST;
        }

        /// <summary>
        /// Whether the user is a deputy of the entry who has accepted it (APPROVE).
        /// </summary>
        public bool isDeputyAndApproval(ulong userId)
        {
            return GetDeputyStatus(userId) == DeputyStatus.APPROVE;
        }

        private DeputyStatus? GetDeputyStatus(ulong userId)
        {
            if (DeputyId == userId) return deputyStatus1;
            if (Deputy2Id == userId) return deputyStatus2;
            if (Deputy3Id == userId) return deputyStatus3;
            if (Deputy4Id == userId) return deputyStatus4;
            if (Deputy5Id == userId) return deputyStatus5;
            return null;
        }

        /// <summary>
        /// Only an entry whose end is not before its start can be drawn.
        /// </summary>
        public bool IsForView()
        {
            return EntryStart <= EntryEnd;
        }
    }
}
