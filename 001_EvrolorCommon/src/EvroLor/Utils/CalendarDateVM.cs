namespace EvroLor.Utils
{
    /// <summary>
    /// A date of a date list as the holiday editor shows it.
    /// </summary>
    public class CalendarDateVM : CalendarDate
    {
        public CalendarDateVM()
        {
        }

        public CalendarDateVM(CalendarDate date)
        {
            ID = date.ID;
            DateListID = date.DateListID;
            Name = date.Name;
            DateValue = date.DateValue;
            CalendarDateType = date.CalendarDateType;
            VacationSubtractionValue = date.VacationSubtractionValue;
        }
    }
}
