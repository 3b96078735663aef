using System;
using System.ComponentModel;
using Evrolor.Common;

namespace EvroLor.Utils
{
    /// <summary>
    /// A date of a date list as the holiday editor shows it, its rule (CalendarDate) with the
    /// kind by name.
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
            CopyDate(date);
            // The editor tells a complex rule relative to a holiday (ID > 0) from one in a month
            // by RelatedCalendarDate.ID, so a stored date without a relation gets an empty one.
            RelatedCalendarDate = date.RelatedCalendarDate != null ? new CalendarDateVM(date.RelatedCalendarDate) : new CalendarDateVM();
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
        /// The holiday this one is placed relative to (RELATED_TO_OTHER_HOLIDAY, COMPLEX), as the
        /// editor's lists offer it.
        /// </summary>
        public new CalendarDateVM RelatedCalendarDate
        {
            get { return base.RelatedCalendarDate as CalendarDateVM; }
            set { base.RelatedCalendarDate = value; }
        }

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
