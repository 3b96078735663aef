using System.Collections.Generic;
using System.Linq;

namespace EvroLor.Utils
{
    /// <summary>
    /// The calendar entries of one day for the daily time-tracking evaluation, without the entry
    /// that is being evaluated (ohneCalendarEntryId, 0 for none).
    /// </summary>
    public class CalendarEntrysTagesDaten
    {
        public List<CalendarEntry> CalendarEntries { get; private set; }

        /// <summary>
        /// Passed on as the caller gave it to the evaluation of the day.
        /// </summary>
        public bool OhneGleichZeit { get; private set; }

        public CalendarEntrysTagesDaten(IEnumerable<CalendarEntry> entries, ulong ohneCalendarEntryId, bool ohneGleichZeit)
        {
            CalendarEntries = entries == null
                ? new List<CalendarEntry>()
                : entries.Where(e => ohneCalendarEntryId == 0 || e.ID != ohneCalendarEntryId).ToList();
            OhneGleichZeit = ohneGleichZeit;
        }
    }
}
