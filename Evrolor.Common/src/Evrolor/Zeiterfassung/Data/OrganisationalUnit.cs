namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// The time-tracking copy of an organisational unit: id and name only.
    /// </summary>
    public class OrganisationalUnit
    {
        public int ID { get; set; }

        public string Name { get; set; }
    }
}
