using System.Collections.Generic;

namespace EvroLor.Utils
{
    /// <summary>
    /// An organisational unit in the unit tree of the absence management.
    /// </summary>
    public class TreeOrgUnit
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public int TreeParentID { get; set; }

        public int TreeLevel { get; set; }

        public List<TreeOrgUnit> DirectSubUnits { get; set; } = new List<TreeOrgUnit>();
    }
}
