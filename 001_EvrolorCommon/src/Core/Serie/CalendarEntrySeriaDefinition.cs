using System;
using System.Collections.Generic;
using EvroLor.Utils;

namespace Evrolor.Common.Core.Serie
{
    /// <summary>
    /// The pattern of a series of calendar entries: every n days (or working days), on chosen
    /// weekdays every n weeks, or monthly on a day or a weekday; ending after a number of
    /// repetitions or on a date. Dates receives the days the pattern yields.
    /// </summary>
    public class CalendarEntrySeriaDefinition
    {
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public SerienMusterEnum SerienMuster { get; set; }

        public EndDateTypCalculateEnum EndDateTypCalculate { get; set; }

        /// <summary>
        /// Number of repetitions when the series ends after a count.
        /// </summary>
        public int Repeats { get; set; }

        public EveryDayEnum EveryDay { get; set; }

        /// <summary>
        /// Days between two entries of a daily series.
        /// </summary>
        public double NumEveryDay { get; set; }

        public bool EveryWorkDay { get; set; }

        /// <summary>
        /// The weekdays of a weekly series.
        /// </summary>
        public List<DayOfWeek> DayList { get; set; } = new List<DayOfWeek>();

        public int NumEveryXWeek { get; set; }

        public OnMonthlyByEnum OnMonthlyBy { get; set; }

        public int NumMonthDay { get; set; }

        public int NumMonthX { get; set; }

        public int MonthDay { get; set; }

        public int NumMonthXByWeekDay { get; set; }

        public DayOfWeek WeekDaySelect { get; set; }

        public List<DateTime> Dates { get; set; }
    }
}
