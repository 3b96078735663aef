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
    public class CalendarEntrySeriaDefinition : CalendarEntrySerial
    {
        public SerienMusterEnum SerienMuster { get; set; }

        public EndDateTypCalculateEnum EndDateTypCalculate { get; set; }

        public EveryDayEnum EveryDay { get; set; }

        /// <summary>
        /// Days between two entries of a daily series.
        /// </summary>
        public double NumEveryDay { get; set; }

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

        /// <summary>
        /// The part of the day each entry of the series takes (all day, morning, afternoon).
        /// </summary>
        public CalendarEntryDayTime CalDayTime { get; set; }

        /// <summary>
        /// The entries are made even where exclusion rules forbid it.
        /// </summary>
        public bool IgnoresExclusions { get; set; }
    }
}
