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
            CopyDate(date);
        }

        /// <summary>
        /// The date's name with its date list, and the share of a leave day it counts for when
        /// that is a fraction: "Heiligabend (0.5 Tage) - Bayern". dayText is the word for days.
        /// </summary>
        public string GetFullName(string dayText)
        {
            string name = Name;
            if (VacationSubtractionValue > 0m && VacationSubtractionValue < 1m)
            {
                name += " (" + VacationSubtractionValue.ToString() + " " + dayText + ")";
            }
            if (!string.IsNullOrEmpty(DateListName))
            {
                name += " - " + DateListName;
            }
            return name;
        }
    }
}
