namespace EvroLor.Utils
{
    /// <summary>
    /// Whether a user gets a mail when an entry of a type in a unit reaches a status.
    /// </summary>
    public class ExtendedNotificationRule
    {
        public AbsenceUser User { get; set; }

        public AbsenceOrganisationalUnit OrgUnit { get; set; }

        public CalendarEntryType Type { get; set; }

        public string Status { get; set; }

        public bool SendMail { get; set; }
    }
}
