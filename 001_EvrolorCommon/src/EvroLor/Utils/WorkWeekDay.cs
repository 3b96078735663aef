namespace EvroLor.Utils
{
    /// <summary>
    /// A day of the working week, stored as weekDayID (Monday 1 .. Sunday 7); the code
    /// names the days in more than one spelling.
    /// </summary>
    public enum WorkWeekDay
    {
        Montag = 1,
        Dienstag = 2,
        Mittwoch = 3,
        Donnerstag = 4,
        Freitag = 5,
        Samstag = 6,
        Sonntag = 7
    }
}
