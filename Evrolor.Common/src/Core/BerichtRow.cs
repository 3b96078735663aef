namespace Evrolor.Common.Core
{
    /// <summary>
    /// A report in the list of reports: its id (the BerichtTyp), its name and whether it can be
    /// chosen; Message tells why not.
    /// </summary>
    public class BerichtRow
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsEnabled { get; set; }

        public string Message { get; set; }
    }
}
