using System.Collections.Generic;
using System.Linq;

namespace EvroLor.UserManagement
{
    /// <summary>
    /// A list of unit trees (each item with its child units).
    /// </summary>
    public class OrganisationalUnitList : List<OrganisationalUnit>
    {
        /// <summary>
        /// Every unit of the trees, each parent before its children.
        /// </summary>
        public List<OrganisationalUnit> FlattenTree()
        {
            List<OrganisationalUnit> result = new List<OrganisationalUnit>();
            foreach (OrganisationalUnit unit in this)
            {
                result.Add(unit);
                if (unit.OrganisationalUnits != null)
                {
                    result.AddRange(unit.OrganisationalUnits.FlattenTree());
                }
            }
            return result;
        }

        /// <summary>
        /// The unit with that ID anywhere in the trees, or null.
        /// </summary>
        public OrganisationalUnit GetOrganisationalUnitByIDInTrees(int id)
        {
            return FlattenTree().FirstOrDefault(u => u.ID == id);
        }

        /// <summary>
        /// The units below the unit with that ID (children, their children, ...), or an empty
        /// list when the trees do not hold it.
        /// </summary>
        public List<OrganisationalUnit> GetSubOrganisationalUnitInTrees(int id)
        {
            OrganisationalUnit unit = GetOrganisationalUnitByIDInTrees(id);
            if (unit == null || unit.OrganisationalUnits == null)
            {
                return new List<OrganisationalUnit>();
            }
            return unit.OrganisationalUnits.FlattenTree();
        }

        public bool IDExistsInTrees(int id)
        {
            return GetOrganisationalUnitByIDInTrees(id) != null;
        }
    }
}
