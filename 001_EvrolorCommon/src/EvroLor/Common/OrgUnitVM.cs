using System.Collections.Generic;
using System.Collections.ObjectModel;
using Evrolor.Common;

namespace EvroLor.Common
{
    /// <summary>
    /// A node of the unit tree of the program, with its child nodes and whether it is checked
    /// and expanded. A change of either marks the node changed (IsStatusChanged).
    /// </summary>
    public class OrgUnitVM
    {
        private bool isCheckedValue;
        private bool isExpandedValue;

        public int UnitID { get; set; }

        public OrgUnitVM Parent { get; set; }

        public ObservableCollection<OrgUnitVM> vmOrgUnits { get; set; } = new ObservableCollection<OrgUnitVM>();

        public ClickStatusEnum ClickStatus { get; set; }

        public bool IsStatusChanged { get; set; }

        public bool isChecked
        {
            get { return isCheckedValue; }
            set
            {
                if (isCheckedValue != value)
                {
                    isCheckedValue = value;
                    IsStatusChanged = true;
                }
            }
        }

        public bool IsExpanded
        {
            get { return isExpandedValue; }
            set
            {
                if (isExpandedValue != value)
                {
                    isExpandedValue = value;
                    IsStatusChanged = true;
                }
            }
        }

        /// <summary>
        /// This node or the node below it with that unit ID, or null.
        /// </summary>
        public OrgUnitVM FindOrganisationalUnit(int unitId)
        {
            if (UnitID == unitId)
            {
                return this;
            }
            foreach (OrgUnitVM child in vmOrgUnits)
            {
                OrgUnitVM found = child.FindOrganisationalUnit(unitId);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The checked and expanded state of this node and every node below it, to be saved.
        /// </summary>
        public IEnumerable<TreeViewSettings> GetTreeViewState()
        {
            List<TreeViewSettings> state = new List<TreeViewSettings>();
            state.Add(new TreeViewSettings { UnitId = UnitID, IsChecked = isChecked, IsExpanded = IsExpanded });
            foreach (OrgUnitVM child in vmOrgUnits)
            {
                state.AddRange(child.GetTreeViewState());
            }
            return state;
        }
    }
}
