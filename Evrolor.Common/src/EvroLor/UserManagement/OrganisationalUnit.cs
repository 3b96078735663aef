using System.Collections.Generic;

namespace EvroLor.UserManagement
{
    /// <summary>
    /// A unit of the organisation tree: its parent and its child units.
    /// </summary>
    public class OrganisationalUnit
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public OrganisationalUnit Parent { get; set; }

        public OrganisationalUnitList OrganisationalUnits { get; set; } = new OrganisationalUnitList();

        /// <summary>
        /// The names from the top unit down to this one, e.g. "Firma / Vertrieb / Nord".
        /// </summary>
        public string GetFullOrgUnitPath()
        {
            List<string> names = new List<string>();
            for (OrganisationalUnit unit = this; unit != null; unit = unit.Parent)
            {
                names.Insert(0, unit.Name);
            }
            return string.Join(" / ", names);
        }
    }
}
