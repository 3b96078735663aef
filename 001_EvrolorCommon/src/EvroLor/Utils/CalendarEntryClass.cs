namespace EvroLor.Utils
{
    /// <summary>
    /// The class of a calendar entry type (SICKNESS, OVERTIME_MADE, LEAVESUB_ABSENCE, ...).
    /// </summary>
    public class CalendarEntryClass
    {
        public string Name { get; private set; }

        public string CalendarEntryClassID { get; private set; }

        public CalendarEntryClass(string name, string calendarEntryClassId)
        {
            Name = name;
            CalendarEntryClassID = calendarEntryClassId;
        }
    }
}
