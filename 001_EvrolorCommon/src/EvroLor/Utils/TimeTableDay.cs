using System;
using System.Collections.Generic;

namespace EvroLor.Utils
{
    /// <summary>
    /// One day of a user's time table: its bookings and its calendar events.
    /// </summary>
    public class TimeTableDay
    {
        public DateTime Date { get; set; }

        public bool IsPlannedWorkDay { get; set; }

        public List<TimeTableEntry> TimeStamps { get; set; } = new List<TimeTableEntry>();

        public List<TimeTableDayEvent> CalendarEntries { get; set; } = new List<TimeTableDayEvent>();
    }
}
