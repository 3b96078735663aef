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
        /// A copy of the date (null stays null).
        /// </summary>
        public static DateTime? Clone(this DateTime? datum)
        {
            return datum.HasValue ? new DateTime(datum.Value.Ticks, datum.Value.Kind) : (DateTime?)null;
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

        public static DateTime GetFirstDayOfMonth(this DateTime datum)
        {
            return new DateTime(datum.Year, datum.Month, 1);
        }

        /// <summary>
        /// The number of calendar months from von to bis, counted by month alone (15 Jan to
        /// 1 Mar gives 2); negative when bis lies before von.
        /// </summary>
        public static int MonthDifference(DateTime von, DateTime bis)
        {
            return (bis.Year - von.Year) * 12 + bis.Month - von.Month;
        }

        /// <summary>
        /// The last day of the month, at 00:00.
        /// </summary>
        public static DateTime GetLastDayOfMonth(DateTime datum)
        {
            return GetFirstDayOfMonth(datum).AddMonths(1).AddDays(-1);
        }

        /// <summary>
        /// Easter Sunday of the year (Gregorian calendar).
        /// </summary>
        public static DateTime GetEasterOfYear(int year)
        {
            int a = year % 19;
            int b = year / 100;
            int c = year % 100;
            int d = b / 4;
            int e = b % 4;
            int f = (b + 8) / 25;
            int g = (b - f + 1) / 3;
            int h = (19 * a + b - d - g + 15) % 30;
            int i = c / 4;
            int k = c % 4;
            int l = (32 + 2 * e + 2 * i - h - k) % 7;
            int m = (a + 11 * h + 22 * l) / 451;
            int month = (h + l - 7 * m + 114) / 31;
            int day = (h + l - 7 * m + 114) % 31 + 1;
            return new DateTime(year, month, day);
        }

        /// <summary>
        /// 1 January of the year, at 00:00.
        /// </summary>
        public static DateTime GetStartOfYear(int year)
        {
            return new DateTime(year, 1, 1);
        }

        /// <summary>
        /// The last millisecond of the year.
        /// </summary>
        public static DateTime GetEndOfYear(int year)
        {
            return GetStartOfYear(year).AddYears(1).AddMilliseconds(-1);
        }

        /// <summary>
        /// The last millisecond of the month.
        /// </summary>
        public static DateTime GetEndOfMonth(DateTime datum)
        {
            return GetFirstDayOfMonth(datum).AddMonths(1).AddMilliseconds(-1);
        }

        /// <summary>
        /// The day at 00:00.
        /// </summary>
        public static DateTime GetStartOfDay(this DateTime zeitpunkt)
        {
            return zeitpunkt.Date;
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
