namespace EvroLor.Utils
{
    /// <summary>
    /// A calendar entry type as lists of types show it.
    /// </summary>
    public class CalendarEntryTypeVM
    {
        public CalendarEntryType Type { get; private set; }

        public CalendarEntryTypeVM(CalendarEntryType type)
        {
            Type = type;
        }

        public int ID
        {
            get { return Type.ID; }
        }

        public string AbsName
        {
            get { return Type.AbsName; }
        }
    }
}
