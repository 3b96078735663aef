namespace EvroLor.Utils.Data.BL
{
    /// <summary>
    /// One global parameter of the database: its name and its value as stored (null when the
    /// database has none of that name).
    /// </summary>
    public class GlobalParameter
    {
        public string name { get; set; }

        public string value { get; set; }
    }
}
