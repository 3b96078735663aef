namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// The type of a user column, which decides how a changed value is written.
    /// </summary>
    public enum DataTyp
    {
        String,
        DateTime,
        Bool,
        Integer,
        UlongUserId
    }
}
