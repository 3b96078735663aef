namespace EvroLor.Utils
{
    /// <summary>
    /// Whether entries of a type need approval for a user.
    /// </summary>
    public class CalendarEntryTypeApprovalSetting
    {
        public CalendarEntryType CalEntryType { get; set; }

        public bool NeedsApproval { get; set; }
    }
}
