namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// A project (TimeTableProject) that time can be booked on.
    /// </summary>
    public class Projekt
    {
        public int Id { get; set; }

        public string Bezeichnung { get; set; }

        public bool Aktiv { get; set; }
    }
}
