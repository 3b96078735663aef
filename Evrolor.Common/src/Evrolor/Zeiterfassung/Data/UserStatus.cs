namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// The current time-tracking status of a user, as the business facade reports it: not
    /// clocked in, working (a working-time start without its end), or on a break.
    /// </summary>
    public enum UserStatus
    {
        Abwesend = 0,
        Anwesend = 1,
        Pause = 2
    }
}
