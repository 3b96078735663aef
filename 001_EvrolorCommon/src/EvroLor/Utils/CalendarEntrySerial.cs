namespace EvroLor.Utils
{
    /// <summary>
    /// The definition of a series of calendar entries, handed to the absence manager to create
    /// the series.
    /// </summary>
    public class CalendarEntrySerial
    {
    }
}
