namespace EvroLor.Utils
{
    /// <summary>
    /// The class of a calendar entry type (SICKNESS, OVERTIME_MADE, LEAVESUB_ABSENCE, ...).
    /// </summary>
    public class CalendarEntryClass
    {
        public string Name { get; private set; }

        public string CalendarEntryClassID { get; private set; }

        /// <summary>
        /// The class as the program shows it (localised).
        /// </summary>
        public string CalendarEntryClassName { get; set; }

        public CalendarEntryClass(string name, string calendarEntryClassId)
        {
            Name = name;
            CalendarEntryClassID = calendarEntryClassId;
        }
    }
}
