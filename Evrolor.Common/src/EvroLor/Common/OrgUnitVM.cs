using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Evrolor.Common;
using Evrolor.Common.Core;
using EvroLor.UserManagement;
using EvroLor.Utils;
using Mitarbeiter = Evrolor.Zeiterfassung.Data.Mitarbeiter;
using MediaColor = System.Windows.Media.Color;

namespace EvroLor.Common
{
    /// <summary>
    /// A node of the unit tree of the program: a department (TypeNode Abteilung) with its
    /// sub-departments and, once FillUsers has run, its employees (TypeNode Mitarbeiter) as
    /// child nodes. The tree views bind to the node's name, colours, check box, visibility,
    /// expanded and selected state. A change of the check or expanded state marks the node
    /// changed (IsStatusChanged), the state that is saved per user.
    /// </summary>
    public class OrgUnitVM : INotifyPropertyChanged
    {
        /// <summary>
        /// The nodes a selection dialog searches: filled by FillAllUnits or FillAllOrgUnitVMList.
        /// </summary>
        public static List<OrgUnitVM> AllOrgUnitVM = new List<OrgUnitVM>();

        private bool isCheckedValue;
        private bool? isChecked2Value = false;
        private bool isExpandedValue;
        private bool isSelectedValue;
        private bool isEnabledValue = true;
        private bool checkBoxIsVisibilityValue = true;
        private Visibility visibilityValue = Visibility.Visible;
        private string unitNameValue;
        private MediaColor? backgroundValue;
        private MediaColor? foreColorValue;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised with the node as sender when its check state changes.
        /// </summary>
        public event SelectionChangedEventHandler IsCheckedChanged;

        /// <summary>
        /// Raised with the node as sender when a hierarchical check (the node and everything
        /// below it) is complete.
        /// </summary>
        public event SelectionChangedEventHandler HierarchicalCheckIsFinished;

        /// <summary>
        /// Raised with the node as sender when the node gets selected.
        /// </summary>
        public event SelectionChangedEventHandler SelectedChanged;

        public OrgUnitVM()
        {
        }

        /// <summary>
        /// The node of a unit below parent (null for the root). The caller adds it to the
        /// parent's vmOrgUnits.
        /// </summary>
        public OrgUnitVM(OrganisationalUnit orgUnit, OrgUnitVM parent)
        {
            OrgUnit = orgUnit;
            UnitID = orgUnit.ID;
            unitNameValue = orgUnit.Name;
            Parent = parent;
            TypeNode = NodeType.Abteilung;
        }

        /// <summary>
        /// The node of a group below parent, with the group's active members whose membership
        /// overlaps von..bis as employee nodes. The node adds itself to the parent. Its UnitID
        /// is below -1 (-2 for group 1, ...) so that it never meets a unit's ID.
        /// </summary>
        public OrgUnitVM(Gruppe gruppe, ObservableCollection<GruppenMitarbeiter> mitarbeiter, OrgUnitVM parent, DateTime von, DateTime bis)
        {
            UnitID = -1 - (int)gruppe.Id;
            unitNameValue = gruppe.Bezeichnung;
            Parent = parent;
            TypeNode = NodeType.Abteilung;
            if (parent != null)
            {
                AbtAuswahlHierarchisch = parent.AbtAuswahlHierarchisch;
            }
            if (mitarbeiter != null)
            {
                foreach (GruppenMitarbeiter m in mitarbeiter)
                {
                    bool overlaps = m.GueltigVon.Date <= bis.Date && (!m.GueltigBis.HasValue || m.GueltigBis.Value.Date >= von.Date);
                    if (m.Aktiv && overlaps && FindUser(m.ID) == null)
                    {
                        vmOrgUnits.Add(CreateUserNode(m));
                    }
                }
            }
            if (parent != null)
            {
                parent.vmOrgUnits.Add(this);
            }
        }

        /// <summary>
        /// The unit the node stands for (null for an employee or group node).
        /// </summary>
        public OrganisationalUnit OrgUnit { get; set; }

        /// <summary>
        /// The unit ID; an employee node carries the ID of the unit it is listed in.
        /// </summary>
        public int UnitID { get; set; }

        /// <summary>
        /// The employee's ID (employee nodes only).
        /// </summary>
        public ulong UserID { get; set; }

        public NodeType TypeNode { get; set; }

        public OrgUnitVM Parent { get; set; }

        public ObservableCollection<OrgUnitVM> vmOrgUnits { get; set; } = new ObservableCollection<OrgUnitVM>();

        public ClickStatusEnum ClickStatus { get; set; }

        /// <summary>
        /// How the node's check applies: to the node alone or to everything below it.
        /// </summary>
        public EnumAbtAuswahlHierarchisch AbtAuswahlHierarchisch { get; set; }

        /// <summary>
        /// The date lists (date bars) of the unit, shown as rows of the calendar grid.
        /// </summary>
        public List<Datelist> Datelists { get; set; } = new List<Datelist>();

        /// <summary>
        /// The shown name: the unit's name, or the employee's full name.
        /// </summary>
        public string UnitName
        {
            get { return unitNameValue; }
            set
            {
                unitNameValue = value;
                OnPropertyChanged("UnitName");
                OnPropertyChanged("FullName");
            }
        }

        /// <summary>
        /// The employee's full name; for a unit node its name.
        /// </summary>
        public string FullName
        {
            get { return unitNameValue; }
        }

        /// <summary>
        /// The unit's colours in the trees and the calendar grid (white on black when the unit
        /// has none); employee nodes take their unit's colours.
        /// </summary>
        public MediaColor Background
        {
            get
            {
                if (backgroundValue.HasValue)
                {
                    return backgroundValue.Value;
                }
                AbsenceOrganisationalUnit unit = OrgUnit as AbsenceOrganisationalUnit;
                return unit != null && !unit.BackColor.IsEmpty ? ToMediaColor(unit.BackColor) : System.Windows.Media.Colors.White;
            }
            set
            {
                backgroundValue = value;
                OnPropertyChanged("Background");
            }
        }

        public MediaColor ForeColor
        {
            get
            {
                if (foreColorValue.HasValue)
                {
                    return foreColorValue.Value;
                }
                AbsenceOrganisationalUnit unit = OrgUnit as AbsenceOrganisationalUnit;
                return unit != null && !unit.ForeColor.IsEmpty ? ToMediaColor(unit.ForeColor) : System.Windows.Media.Colors.Black;
            }
            set
            {
                foreColorValue = value;
                OnPropertyChanged("ForeColor");
            }
        }

        public bool IsStatusChanged { get; set; }

        /// <summary>
        /// The node's check. A change raises IsCheckedChanged. With AbtAuswahlHierarchisch
        /// AlleAbteilungen a unit's check is given to every node below it, and
        /// HierarchicalCheckIsFinished follows.
        /// </summary>
        public bool isChecked
        {
            get { return isCheckedValue; }
            set
            {
                if (ChangeChecked(value) && TypeNode == NodeType.Abteilung && AbtAuswahlHierarchisch == EnumAbtAuswahlHierarchisch.AlleAbteilungen)
                {
                    foreach (OrgUnitVM child in vmOrgUnits)
                    {
                        child.SetCheckedDown(value);
                    }
                    HierarchicalCheckIsFinished?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// The three-state check of the selection trees (null: partly checked below).
        /// </summary>
        public bool? isChecked2
        {
            get { return isChecked2Value; }
            set
            {
                isChecked2Value = value;
                OnPropertyChanged("isChecked2");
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
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        /// <summary>
        /// Selected in the tree view; selecting raises SelectedChanged.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelectedValue; }
            set
            {
                if (isSelectedValue != value)
                {
                    isSelectedValue = value;
                    OnPropertyChanged("IsSelected");
                    if (value)
                    {
                        SelectedChanged?.Invoke(this, null);
                    }
                }
            }
        }

        public bool IsEnabled
        {
            get { return isEnabledValue; }
            set
            {
                isEnabledValue = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public bool CheckBoxIsVisibility
        {
            get { return checkBoxIsVisibilityValue; }
            set
            {
                checkBoxIsVisibilityValue = value;
                OnPropertyChanged("CheckBoxIsVisibility");
            }
        }

        public Visibility Visibility
        {
            get { return visibilityValue; }
            set
            {
                visibilityValue = value;
                OnPropertyChanged("Visibility");
            }
        }

        /// <summary>
        /// The unit's name, or its path from the top unit ("Firma / Vertrieb / Nord").
        /// </summary>
        public string GetOrganisationName(bool isFullOrgUnitPath)
        {
            if (OrgUnit == null)
            {
                return unitNameValue ?? string.Empty;
            }
            return isFullOrgUnitPath ? OrgUnit.GetFullOrgUnitPath() : OrgUnit.Name;
        }

        /// <summary>
        /// Adds the employees of this unit as employee nodes in front of the sub-units:
        /// deleted ones never, deactivated ones only with showDeactivated, and with nurZeUser
        /// only those with time tracking on (nurOhneZeUser: only those with it off; both read
        /// the employee's Einstellungen, which the caller loads). An employee already listed
        /// here is not added again.
        /// </summary>
        public void FillUsers(List<Mitarbeiter> users, bool showDeactivated, bool nurZeUser, bool nurOhneZeUser)
        {
            if (users == null)
            {
                return;
            }
            int position = 0;
            foreach (Mitarbeiter user in users)
            {
                if (user.IsDeleted || (!user.IsActive && !showDeactivated))
                {
                    continue;
                }
                bool zeAktiv = user.Einstellungen != null && user.Einstellungen.ZeiterfassungAktiv;
                if ((nurZeUser && !zeAktiv) || (nurOhneZeUser && zeAktiv))
                {
                    continue;
                }
                if (vmOrgUnits.Any(n => n.TypeNode == NodeType.Mitarbeiter && n.UserID == user.ID))
                {
                    continue;
                }
                vmOrgUnits.Insert(position, CreateUserNode(user));
                position++;
            }
        }

        private OrgUnitVM CreateUserNode(Mitarbeiter user)
        {
            OrgUnitVM node = new OrgUnitVM();
            node.TypeNode = NodeType.Mitarbeiter;
            node.UserID = user.ID;
            node.UnitID = UnitID;
            node.unitNameValue = user.FullName;
            node.Parent = this;
            node.AbtAuswahlHierarchisch = AbtAuswahlHierarchisch;
            node.CheckBoxIsVisibility = true;
            node.backgroundValue = Background;
            node.foreColorValue = ForeColor;
            return node;
        }

        private bool ChangeChecked(bool value)
        {
            if (isCheckedValue == value)
            {
                return false;
            }
            isCheckedValue = value;
            IsStatusChanged = true;
            OnPropertyChanged("isChecked");
            IsCheckedChanged?.Invoke(this, null);
            return true;
        }

        private void SetCheckedDown(bool value)
        {
            ChangeChecked(value);
            foreach (OrgUnitVM child in vmOrgUnits)
            {
                child.SetCheckedDown(value);
            }
        }

        /// <summary>
        /// Gives the check of every checked unit to everything below it (the hierarchical
        /// selection), then raises HierarchicalCheckIsFinished on this node.
        /// </summary>
        public void IsCheckedRefresh()
        {
            RefreshDown(false);
            HierarchicalCheckIsFinished?.Invoke(this, null);
        }

        private void RefreshDown(bool parentChecked)
        {
            if (parentChecked)
            {
                SetCheckedDown(true);
                return;
            }
            bool checkedUnit = TypeNode == NodeType.Abteilung && isCheckedValue;
            foreach (OrgUnitVM child in vmOrgUnits)
            {
                child.RefreshDown(checkedUnit);
            }
        }

        /// <summary>
        /// This node or the unit node below it with that unit ID, or null.
        /// </summary>
        public OrgUnitVM FindOrganisationalUnit(int unitId)
        {
            if (TypeNode == NodeType.Abteilung && UnitID == unitId)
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
        /// The first employee node of that employee in this subtree, or null.
        /// </summary>
        public OrgUnitVM FindUser(ulong userId)
        {
            if (TypeNode == NodeType.Mitarbeiter && UserID == userId)
            {
                return this;
            }
            foreach (OrgUnitVM child in vmOrgUnits)
            {
                OrgUnitVM found = child.FindUser(userId);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The employee node of that employee (see FindUser).
        /// </summary>
        public OrgUnitVM FindOrganisationalUnitUser(ulong userId)
        {
            return FindUser(userId);
        }

        /// <summary>
        /// The first unit node below root (root included) whose name is name, ignoring case,
        /// else the first whose name contains it; null when none does.
        /// </summary>
        public static OrgUnitVM FindNameWithContainsName(string name, OrgUnitVM root)
        {
            if (root == null || string.IsNullOrWhiteSpace(name))
            {
                return null;
            }
            List<OrgUnitVM> units = new List<OrgUnitVM>();
            CollectUnits(root, units);
            OrgUnitVM found = units.FirstOrDefault(u => string.Equals(u.UnitName, name.Trim(), StringComparison.CurrentCultureIgnoreCase));
            if (found == null)
            {
                found = units.FirstOrDefault(u => u.UnitName != null && u.UnitName.IndexOf(name.Trim(), StringComparison.CurrentCultureIgnoreCase) >= 0);
            }
            return found;
        }

        /// <summary>
        /// Adds every unit node of the tree to AllOrgUnitVM.
        /// </summary>
        public static void FillAllUnits(OrgUnitVM root)
        {
            if (root != null)
            {
                CollectUnits(root, AllOrgUnitVM);
            }
        }

        /// <summary>
        /// Adds every employee node of the tree to AllOrgUnitVM.
        /// </summary>
        public static void FillAllOrgUnitVMList(OrgUnitVM root)
        {
            if (root == null)
            {
                return;
            }
            if (root.TypeNode == NodeType.Mitarbeiter)
            {
                AllOrgUnitVM.Add(root);
            }
            foreach (OrgUnitVM child in root.vmOrgUnits)
            {
                FillAllOrgUnitVMList(child);
            }
        }

        private static void CollectUnits(OrgUnitVM node, List<OrgUnitVM> units)
        {
            if (node.TypeNode == NodeType.Abteilung)
            {
                units.Add(node);
            }
            foreach (OrgUnitVM child in node.vmOrgUnits)
            {
                CollectUnits(child, units);
            }
        }

        /// <summary>
        /// The IDs of the checked unit nodes of this subtree.
        /// </summary>
        public List<ulong> GetAllCheckedUnit()
        {
            List<ulong> result = new List<ulong>();
            List<OrgUnitVM> units = new List<OrgUnitVM>();
            CollectUnits(this, units);
            foreach (OrgUnitVM unit in units)
            {
                if (unit.isCheckedValue && unit.UnitID >= 0 && !result.Contains((ulong)unit.UnitID))
                {
                    result.Add((ulong)unit.UnitID);
                }
            }
            return result;
        }

        /// <summary>
        /// The IDs of the checked employee nodes of this subtree, each once.
        /// </summary>
        public List<ulong> GetAllCheckedUser()
        {
            List<ulong> result = new List<ulong>();
            CollectCheckedUsers(this, result);
            return result;
        }

        private static void CollectCheckedUsers(OrgUnitVM node, List<ulong> result)
        {
            if (node.TypeNode == NodeType.Mitarbeiter && node.isCheckedValue && !result.Contains(node.UserID))
            {
                result.Add(node.UserID);
            }
            foreach (OrgUnitVM child in node.vmOrgUnits)
            {
                CollectCheckedUsers(child, result);
            }
        }

        /// <summary>
        /// The checked and expanded state of this unit node and every unit node below it, to be
        /// saved.
        /// </summary>
        public IEnumerable<TreeViewSettings> GetTreeViewState()
        {
            List<TreeViewSettings> state = new List<TreeViewSettings>();
            if (TypeNode == NodeType.Abteilung && UnitID >= 0)
            {
                state.Add(new TreeViewSettings { UnitId = UnitID, IsChecked = isChecked, IsExpanded = IsExpanded });
            }
            foreach (OrgUnitVM child in vmOrgUnits)
            {
                state.AddRange(child.GetTreeViewState());
            }
            return state;
        }

        private static MediaColor ToMediaColor(System.Drawing.Color color)
        {
            return MediaColor.FromArgb(color.A, color.R, color.G, color.B);
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
