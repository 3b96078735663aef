using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// A date of a date list, e.g. a public holiday. A FIXED_DATE comes back every year on the
    /// same day and month.
    /// </summary>
    public class CalendarDate
    {
        public ulong ID { get; set; }

        public int DateListID { get; set; }

        public string Name { get; set; }

        public DateTime DateValue { get; set; }

        public DateListEntryType CalendarDateType { get; set; }

        /// <summary>
        /// Share of a leave day that is still deducted on this date: 0 for a day off, e.g. 0.5
        /// for a half holiday.
        /// </summary>
        public decimal VacationSubtractionValue { get; set; }

        public CalendarDate()
        {
        }

        /// <summary>
        /// The date in the given year. A 29 February has none in other years and gives
        /// DateTime.MinValue.
        /// </summary>
        public DateTime GetHolidayValue(int year)
        {
            if (DateValue.Month == 2 && DateValue.Day == 29 && !DateTime.IsLeapYear(year))
            {
                return DateTime.MinValue;
            }
            return new DateTime(year, DateValue.Month, DateValue.Day);
        }
    }
}
