namespace EvroLor.Utils.Data.BO
{
    /// <summary>
    /// The answer given to a question or action message (WndActionMessages, the entry actions
    /// of the planner grid); also stored per message type as the "don't ask again" answer.
    /// </summary>
    public enum Response
    {
        No = 0,
        Yes,
        YesToAll,
        Skip,
        // WndActionMessages answers Yes/No/Skip; the entry checks (CalendarEntryLocalService,
        // WndCalendarEntry) read the same answer as OK/Cancel/False.
        OK = Yes,
        Cancel = No,
        CANCEL = Cancel,
        False = Skip
    }
}
