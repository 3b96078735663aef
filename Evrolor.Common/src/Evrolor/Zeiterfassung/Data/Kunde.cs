namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// A customer that projects are booked for; WawiID is its key in the merchandise system.
    /// </summary>
    public class Kunde
    {
        public long ID { get; set; }

        public long WawiID { get; set; }

        public string Bezeichnung { get; set; }

        public bool Aktiv { get; set; }
    }
}
