namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// A time type as an article of the merchandise system (WawiID).
    /// </summary>
    public class Artikel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string ArtikelNummer { get; set; }

        public long WawiID { get; set; }

        public bool IsAbsence { get; set; }

        public bool IsOutOfOffice { get; set; }
    }
}
