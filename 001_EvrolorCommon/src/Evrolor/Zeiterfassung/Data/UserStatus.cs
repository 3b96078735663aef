namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// The current time-tracking status of a user, as the business facade reports it.
    /// </summary>
    public enum UserStatus
    {
    }
}
