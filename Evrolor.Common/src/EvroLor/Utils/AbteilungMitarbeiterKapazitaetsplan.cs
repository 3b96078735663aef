namespace EvroLor.Utils
{
    /// <summary>
    /// A row of the capacity plan: an employee or the sum of a department, with capacity,
    /// absences and the capacity that is left (days).
    /// </summary>
    public class AbteilungMitarbeiterKapazitaetsplan
    {
        public bool IstAbteilung { get; set; }
        public bool IstMitarbeiter { get; set; }
        public int AbteilungId { get; set; }
        public ulong MitarbeiterId { get; set; }
        public string Name { get; set; }
        public string Personalnummer { get; set; }
        public double Kapazitaet { get; set; }
        public double Abwesenheitssumme { get; set; }
        public double Restkapazitaet { get; set; }
    }
}
