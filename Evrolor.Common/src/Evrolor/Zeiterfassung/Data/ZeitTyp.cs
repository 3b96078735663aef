namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// A time type by id and display name; Ausserhalb marks time spent out of office.
    /// </summary>
    public class ZeitTyp
    {
        public int Id { get; set; }

        public string Bezeichnung { get; set; }

        public bool Ausserhalb { get; set; }

        public ulong WawiId { get; set; }
    }
}
