using System;
using System.Collections.Generic;
using Evrolor.Zeiterfassung.Data;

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

        /// <summary>
        /// The target time the day books to the time account (after holidays).
        /// </summary>
        public TimeSpan AccountPlannedWorkTime { get; set; }

        /// <summary>
        /// The working time the employee's working days set for this weekday, holidays aside.
        /// </summary>
        public TimeSpan RegularWorkTime { get; set; }

        public bool IsRegularWorkDay
        {
            get { return RegularWorkTime > TimeSpan.Zero; }
        }

        /// <summary>
        /// The holidays of the user on the day.
        /// </summary>
        public List<TimeTableHoliday> Holidays { get; set; } = new List<TimeTableHoliday>();
    }
}
