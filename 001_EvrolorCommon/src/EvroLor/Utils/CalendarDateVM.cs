using System;
using System.ComponentModel;
using Evrolor.Common;

namespace EvroLor.Utils
{
    /// <summary>
    /// A date of a date list as the holiday editor shows it, with the rule that places it in a
    /// year: a fixed date, a fixed date moved off certain weekdays (ROTATION), a distance to
    /// Easter Sunday or to another holiday, or the n-th weekday in a month or before/after
    /// another holiday (COMPLEX).
    /// </summary>
    public class CalendarDateVM : CalendarDate, INotifyPropertyChanged
    {
        private DateTime? holidayDate;

        public event PropertyChangedEventHandler PropertyChanged;

        public CalendarDateVM()
        {
        }

        public CalendarDateVM(CalendarDate date)
        {
            ID = date.ID;
            DateListID = date.DateListID;
            Name = date.Name;
            DateValue = date.DateValue;
            base.CalendarDateType = date.CalendarDateType;
            VacationSubtractionValue = date.VacationSubtractionValue;
        }

        /// <summary>
        /// The kind of rule by its name (FIXED_DATE, ROTATION, RELATED_TO_EASTER,
        /// RELATED_TO_OTHER_HOLIDAY, COMPLEX).
        /// </summary>
        public new string CalendarDateType
        {
            get { return base.CalendarDateType.ToString(); }
            set { base.CalendarDateType = (DateListEntryType)Enum.Parse(typeof(DateListEntryType), value); }
        }

        public string CalendarDateTypeName
        {
            get { return CalendarDateType; }
        }

        /// <summary>
        /// The holiday this one is placed relative to (RELATED_TO_OTHER_HOLIDAY, COMPLEX).
        /// </summary>
        public CalendarDateVM RelatedCalendarDate { get; set; }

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

        /// <summary>
        /// The date in the preview year.
        /// </summary>
        public DateTime? HolidayDate
        {
            get { return holidayDate; }
            set
            {
                holidayDate = value;
                OnPropertyChanged("HolidayDate");
            }
        }

        public string IsVacationLabel
        {
            get { return VacationSubtractionValue.ToString("0.##"); }
        }

        /// <summary>
        /// Shown in a list below the one that defines it.
        /// </summary>
        public bool IsFromParent { get; set; }

        public string OrginalDateListName { get; set; }

        public bool isSomethingChanged { get; set; }

        /// <summary>
        /// The date in the given year by the rule; DateTime.MinValue when there is none.
        /// </summary>
        public new DateTime GetHolidayValue(int year)
        {
            switch (base.CalendarDateType)
            {
                case DateListEntryType.RELATED_TO_EASTER:
                    return DateTimeUtil.GetEasterOfYear(year).AddDays(OffsetDays);
                case DateListEntryType.RELATED_TO_OTHER_HOLIDAY:
                    if (RelatedCalendarDate == null)
                        return DateTime.MinValue;
                    DateTime related = RelatedCalendarDate.GetHolidayValue(year);
                    return related == DateTime.MinValue ? related : related.AddDays(OffsetDays);
                case DateListEntryType.ROTATION:
                    DateTime date = base.GetHolidayValue(year);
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
                    return base.GetHolidayValue(year);
            }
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

        /// <summary>
        /// Recomputes the shown date for the year.
        /// </summary>
        public void HolidayDateChanged(int year)
        {
            HolidayDate = GetHolidayValue(year);
        }

        public void NameChanged()
        {
            OnPropertyChanged("Name");
        }

        public void IsVacationLabelChanged()
        {
            OnPropertyChanged("IsVacationLabel");
        }

        public void CalendarDateTypeNameChanged()
        {
            OnPropertyChanged("CalendarDateTypeName");
        }

        /// <summary>
        /// A copy with the same data and rule.
        /// </summary>
        public CalendarDateVM GetCopyInstance()
        {
            return (CalendarDateVM)MemberwiseClone();
        }

        private void OnPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }
}
