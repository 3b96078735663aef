namespace Evrolor.Common.Core
{
    /// <summary>
    /// A group of employees or time profiles.
    /// </summary>
    public class Gruppe
    {
        public ulong Id { get; set; }

        public string Bezeichnung { get; set; }

        public string Kommentar { get; set; }

        public bool Aktiv { get; set; }

        public GruppenTyp Typ { get; set; }

        /// <summary>
        /// Number of assigned employees, filled in by the group search.
        /// </summary>
        public int Anzahl { get; set; }
    }
}
