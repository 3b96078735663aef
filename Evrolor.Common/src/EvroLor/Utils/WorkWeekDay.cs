namespace EvroLor.Utils
{
    /// <summary>
    /// A day of the working week, stored as weekDayID (Monday 1 .. Sunday 7).
    /// </summary>
    public enum WorkWeekDay
    {
        Monday = 1,
        Tuesday = 2,
        Wednesday = 3,
        Thursday = 4,
        Friday = 5,
        Saturday = 6,
        Sunday = 7
    }
}
