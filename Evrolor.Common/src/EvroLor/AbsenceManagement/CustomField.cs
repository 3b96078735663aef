namespace EvroLor.AbsenceManagement
{
    /// <summary>
    /// A user-defined field of a calendar entry type; Position orders the fields (0 = not set).
    /// </summary>
    public class CustomField
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public int Position { get; set; }

        public int CalendarEntryTypeID { get; set; }

        public string Description { get; set; }

        public bool IsMandatory { get; set; }

        /// <summary>
        /// The values of a LISTVALUE field, one per line.
        /// </summary>
        public string ListOfValues { get; set; } = string.Empty;

        /// <summary>
        /// TEXT, NUMERIC or LISTVALUE.
        /// </summary>
        public string UDFClass { get; set; }
    }
}
