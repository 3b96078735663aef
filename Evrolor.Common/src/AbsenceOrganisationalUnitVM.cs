namespace Evrolor.Common
{
    /// <summary>
    /// A unit in which an employee holds a rank, for the employee's rights tab: unit ID, unit name
    /// and the rank's display text.
    /// </summary>
    public class AbsenceOrganisationalUnitVM
    {
        public int ID { get; set; }

        public string UnitName { get; set; }

        public string Level { get; set; }
    }
}
