using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// One day of a calendar entry and the share of a work day it counts for (1, 0.5 or 0).
    /// </summary>
    public class CalendarEntryDay
    {
        public DateTime DayDate { get; set; }

        public decimal DayMultiplier { get; set; }
    }
}
