namespace EvroLor.Utils
{
    /// <summary>
    /// A date together with the name of the date list it belongs to.
    /// </summary>
    public class CalendarDateExtend : CalendarDate
    {
        public string DateListName { get; set; }

        public CalendarDateExtend(CalendarDate date)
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
