using System;
using EvroLor.UserManagement;

namespace EvroLor.Utils
{
    /// <summary>
    /// One change of a calendar entry: its kind (ChangeID, e.g. APPLICATION or APPROVAL), when
    /// and by whom.
    /// </summary>
    public class CalendarEntryChange
    {
        public string ChangeID { get; set; }

        public DateTime ChangeDate { get; set; }

        public User ChangerUser { get; set; }

        public ulong calendarEntryID { get; set; }

        /// <summary>
        /// Chosen in a list of statuses (report options).
        /// </summary>
        public bool IstSelected { get; set; }

        /// <summary>
        /// The label is not kept; readers take it from the change type.
        /// </summary>
        public CalendarEntryChange(string changeId, string label, DateTime changeDate, User changerUser)
        {
            ChangeID = changeId;
            ChangeDate = changeDate;
            ChangerUser = changerUser;
        }

        /// <summary>
        /// A change of the given kind, e.g. to filter by status.
        /// </summary>
        public CalendarEntryChange(string changeId)
        {
            ChangeID = changeId;
        }

        /// <summary>
        /// A change of the given entry, whose kind is not known yet.
        /// </summary>
        public CalendarEntryChange(ulong calendarEntryId)
        {
            calendarEntryID = calendarEntryId;
        }

        internal CalendarEntryChange Clone()
        {
            return (CalendarEntryChange)MemberwiseClone();
        }
    }
}
