namespace EvroLor.Utils
{
    /// <summary>
    /// The percentage of a leave day deducted on a day of the week, and whether that day is a
    /// working day.
    /// </summary>
    public class UrlaubsTeilAbzug
    {
        public ulong Id { get; set; }

        public WorkWeekDay WeekDay { get; set; }

        public double AbzugProzent { get; set; }

        public bool IsWorkingDay { get; set; }
    }
}
