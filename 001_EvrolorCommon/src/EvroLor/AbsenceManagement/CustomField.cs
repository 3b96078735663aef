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
    }
}
