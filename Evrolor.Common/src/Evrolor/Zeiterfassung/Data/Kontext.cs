namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// A context by type and id, e.g. the parent whose settings a context inherits.
    /// </summary>
    public class Kontext
    {
        public ulong Id { get; set; }

        public KontextTyp Typ { get; set; }
    }
}
