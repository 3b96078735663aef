using System;
using Evrolor.Common;

namespace EvroLor.Utils
{
    /// <summary>
    /// A date of a date list, e.g. a public holiday, with the rule that places it in a year: a
    /// FIXED_DATE comes back every year on the same day and month, a ROTATION is a fixed date
    /// moved off certain weekdays, RELATED_TO_EASTER and RELATED_TO_OTHER_HOLIDAY lie a number of
    /// days from Easter Sunday or from another holiday, a COMPLEX date is the n-th weekday in a
    /// month or before/after another holiday.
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

        /// <summary>
        /// The holiday this one is placed relative to (RELATED_TO_OTHER_HOLIDAY, COMPLEX).
        /// </summary>
        public CalendarDate RelatedCalendarDate { get; set; }

        /// <summary>
        /// Days from Easter Sunday or from the related holiday.
        /// </summary>
        public int OffsetDays { get; set; }

        /// <summary>
        /// COMPLEX: which occurrence of the weekday: n-th in the month, or n-th after (positive)
        /// or before (negative) the related holiday.
        /// </summary>
        public int CalendarWeekOffset { get; set; }

        /// <summary>
        /// COMPLEX: the month (1 to 12), 0 when placed relative to a holiday.
        /// </summary>
        public int ComplexMonth { get; set; }

        /// <summary>
        /// COMPLEX: the weekday sought. ROTATION: the first weekday the date is moved away from.
        /// </summary>
        public DayOfWeek SwitchWeekDay1 { get; set; }

        /// <summary>
        /// ROTATION: the second weekday the date is moved away from.
        /// </summary>
        public DayOfWeek SwitchWeekDay2 { get; set; }

        /// <summary>
        /// Days the date moves when it falls on SwitchWeekDay1 (COMPLEX: days added to the
        /// weekday found).
        /// </summary>
        public int OffsetDaysSWD1 { get; set; }

        public int OffsetDaysSWD2 { get; set; }

        public CalendarDate()
        {
        }

        /// <summary>
        /// Takes over another date: its values and its rule, with the holiday it refers to.
        /// </summary>
        protected void CopyDate(CalendarDate date)
        {
            ID = date.ID;
            DateListID = date.DateListID;
            Name = date.Name;
            DateValue = date.DateValue;
            VacationSubtractionValue = date.VacationSubtractionValue;
            CalendarDateType = date.CalendarDateType;
            RelatedCalendarDate = date.RelatedCalendarDate;
            OffsetDays = date.OffsetDays;
            CalendarWeekOffset = date.CalendarWeekOffset;
            ComplexMonth = date.ComplexMonth;
            SwitchWeekDay1 = date.SwitchWeekDay1;
            SwitchWeekDay2 = date.SwitchWeekDay2;
            OffsetDaysSWD1 = date.OffsetDaysSWD1;
            OffsetDaysSWD2 = date.OffsetDaysSWD2;
        }

        /// <summary>
        /// The date in the given year by the rule; DateTime.MinValue when there is none (a 29
        /// February in other years, a relation without its holiday).
        /// </summary>
        public DateTime GetHolidayValue(int year)
        {
            switch (CalendarDateType)
            {
                case DateListEntryType.RELATED_TO_EASTER:
                    return DateTimeUtil.GetEasterOfYear(year).AddDays(OffsetDays);
                case DateListEntryType.RELATED_TO_OTHER_HOLIDAY:
                    if (RelatedCalendarDate == null)
                        return DateTime.MinValue;
                    DateTime related = RelatedCalendarDate.GetHolidayValue(year);
                    return related == DateTime.MinValue ? related : related.AddDays(OffsetDays);
                case DateListEntryType.ROTATION:
                    DateTime date = GetFixedValue(year);
                    if (date == DateTime.MinValue)
                        return date;
                    if (OffsetDaysSWD1 != 0 && date.DayOfWeek == SwitchWeekDay1)
                        return date.AddDays(OffsetDaysSWD1);
                    if (OffsetDaysSWD2 != 0 && date.DayOfWeek == SwitchWeekDay2)
                        return date.AddDays(OffsetDaysSWD2);
                    return date;
                case DateListEntryType.COMPLEX:
                    return GetComplexValue(year);
                default:
                    return GetFixedValue(year);
            }
        }

        private DateTime GetFixedValue(int year)
        {
            if (DateValue.Month == 2 && DateValue.Day == 29 && !DateTime.IsLeapYear(year))
            {
                return DateTime.MinValue;
            }
            return new DateTime(year, DateValue.Month, DateValue.Day);
        }

        private DateTime GetComplexValue(int year)
        {
            DateTime found;
            if (ComplexMonth > 0)
            {
                // The n-th weekday of the month (n = 1 when not set).
                DateTime first = new DateTime(year, ComplexMonth, 1);
                found = first.AddDays(((int)SwitchWeekDay1 - (int)first.DayOfWeek + 7) % 7);
                found = found.AddDays(7 * (Math.Max(Math.Abs(CalendarWeekOffset), 1) - 1));
            }
            else
            {
                if (RelatedCalendarDate == null)
                    return DateTime.MinValue;
                DateTime related = RelatedCalendarDate.GetHolidayValue(year);
                if (related == DateTime.MinValue)
                    return related;
                int weeks = Math.Max(Math.Abs(CalendarWeekOffset), 1);
                if (CalendarWeekOffset < 0)
                {
                    // The n-th weekday before the holiday.
                    found = related.AddDays(-(((int)related.DayOfWeek - (int)SwitchWeekDay1 + 6) % 7 + 1));
                    found = found.AddDays(-7 * (weeks - 1));
                }
                else
                {
                    // The n-th weekday after the holiday.
                    found = related.AddDays(((int)SwitchWeekDay1 - (int)related.DayOfWeek + 6) % 7 + 1);
                    found = found.AddDays(7 * (weeks - 1));
                }
            }
            return found.AddDays(OffsetDaysSWD1);
        }
    }
}
