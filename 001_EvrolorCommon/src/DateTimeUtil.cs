using System;

namespace Evrolor.Common
{
    /// <summary>
    /// Date arithmetic shared by the services and reports. Weeks run Monday to Sunday and are
    /// numbered as in ISO 8601; "end" means the last millisecond of the day or month.
    /// </summary>
    public static class DateTimeUtil
    {
        public static DateTimeOffset GetCurrentTime()
        {
            return DateTimeOffset.Now;
        }

        /// <summary>
        /// ISO 8601 week number: the week belongs to the year of its Thursday, so 30 Dec 2024
        /// is in week 1 (of 2025).
        /// </summary>
        public static int GetCalendarWeek(DateTime datum)
        {
            DateTime donnerstag = GetFirstDayOfWeek(datum).AddDays(3);
            return (donnerstag.DayOfYear - 1) / 7 + 1;
        }

        /// <summary>
        /// The Monday of the week, at 00:00.
        /// </summary>
        public static DateTime GetFirstDayOfWeek(DateTime datum)
        {
            int abstand = ((int)datum.DayOfWeek + 6) % 7;
            return datum.Date.AddDays(-abstand);
        }

        /// <summary>
        /// The Sunday of the week, at 00:00.
        /// </summary>
        public static DateTime GetLastDayOfWeek(DateTime datum)
        {
            return GetFirstDayOfWeek(datum).AddDays(6);
        }

        public static DateTime GetFirstDayOfMonth(DateTime datum)
        {
            return new DateTime(datum.Year, datum.Month, 1);
        }

        /// <summary>
        /// The last day of the month, at 00:00.
        /// </summary>
        public static DateTime GetLastDayOfMonth(DateTime datum)
        {
            return GetFirstDayOfMonth(datum).AddMonths(1).AddDays(-1);
        }

        /// <summary>
        /// The last millisecond of the month.
        /// </summary>
        public static DateTime GetEndOfMonth(DateTime datum)
        {
            return GetFirstDayOfMonth(datum).AddMonths(1).AddMilliseconds(-1);
        }

        public static DateTimeOffset GetStartOfDay(DateTimeOffset zeitpunkt)
        {
            return new DateTimeOffset(zeitpunkt.Date, zeitpunkt.Offset);
        }

        /// <summary>
        /// The last millisecond of the day, in the offset of the given time.
        /// </summary>
        public static DateTimeOffset GetEndOfDay(DateTimeOffset zeitpunkt)
        {
            return GetStartOfDay(zeitpunkt).AddDays(1).AddMilliseconds(-1);
        }

        public static DateTimeOffset GetStartOfDateWithOffset(DateTimeOffset zeitpunkt)
        {
            return GetStartOfDay(zeitpunkt);
        }

        public static DateTimeOffset GetEndOfDateWithOffset(DateTimeOffset zeitpunkt)
        {
            return GetEndOfDay(zeitpunkt);
        }

        /// <summary>
        /// Drops the ticks below one millisecond, so that values read from the database compare
        /// equal to values built in code.
        /// </summary>
        public static DateTimeOffset TruncateToMilliseconds(DateTimeOffset zeitpunkt)
        {
            return zeitpunkt.AddTicks(-(zeitpunkt.Ticks % TimeSpan.TicksPerMillisecond));
        }

        public static bool IsYearMonthDaySame(DateTime a, DateTime b)
        {
            return a.Year == b.Year && a.Month == b.Month && a.Day == b.Day;
        }

        /// <summary>
        /// Values are stored in the universal format "u", which converts them to UTC; this gives
        /// back the local clock time they were saved as (e.g. "2019-02-28 23:00:00Z" saved from
        /// +01:00 gives 01.03.2019 00:00).
        /// </summary>
        public static DateTime OffsetKCorrection(DateTimeOffset zeitpunkt)
        {
            return zeitpunkt.ToLocalTime().DateTime;
        }
    }
}
