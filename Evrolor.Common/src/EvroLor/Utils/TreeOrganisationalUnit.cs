using System.Collections.Generic;

namespace EvroLor.Utils
{
    /// <summary>
    /// An organisational unit in the unit tree of the time tracking.
    /// </summary>
    public class TreeOrganisationalUnit
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public int ParentID { get; set; }

        public int TreeLevel { get; set; }

        public List<TreeOrganisationalUnit> DirectChildren { get; set; } = new List<TreeOrganisationalUnit>();
    }
}
