namespace Evrolor.Common
{
    /// <summary>
    /// The priorities a calendar entry type can have (CalendarEntryType.prioritaet): where entries
    /// of several types meet, the higher one wins (an imported sick note, for example, only
    /// replaces entries of priority 3 and above).
    /// </summary>
    public enum CalentarEntryTypPrioritiesEnum
    {
        Keine = 0,
        Stufe1 = 1,
        Stufe2 = 2,
        Stufe3 = 3,
        Stufe4 = 4,
        Stufe5 = 5,
        Stufe6 = 6,
        Stufe7 = 7,
        Stufe8 = 8,
        Stufe9 = 9,
        Stufe10 = 10
    }
}
