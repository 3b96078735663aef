/*
 * A WPF control that shows the authorised organisational units as a tree with checkboxes, where
 * the user picks either employees or whole units, depending on wayUsing. On its first visibility
 * change it loads the unit tree once, and in employee mode it adds the employees to that tree. On
 * each later show it marks busy users and rebuilds the filtered view. Checkbox clicks go through
 * chcTreeItem_Click: in employee mode, a unit's new state is pushed down by clickOnUnit and the
 * combined state is pushed up by TranformTOhierarchy, and newLeadersList is kept in step. The
 * panel can be dragged inside its canvas by its title, and its buttons clear the checkboxes and
 * raise ListUserIsSet so the owner can read NewLeadersList or selectetUnitsId.
 */
using EvroLor.Common;
using Evrolor.Common.WPF;
using EvroLor.UserManagement;
using QuavaTor.Services;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using Evrolor.WPF.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuavaTor.Businnes;
using EvroLor.Utils.Data.BL;
using Evrolor.Common.Core.Zeiterfassung;

namespace QuavaTor.MWTabs.Tools
{
    /// <summary>
    /// Interaktionslogik für ControlSelectUsers.xaml
    /// </summary>
    public partial class ControlSelectUsers : UserControl
    {
        #region Globalvariable
        /// <summary>
        /// Taken from Application.Current.MainWindow in the constructor; it supplies the language
        /// edit mode and the showDeactivated flag used when employees are loaded into the tree.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Employees checked in employee mode, kept in step with the user checkboxes; each show of
        /// the control and the cancel button empty it.
        /// </summary>
        private List<Mitarbeiter> newLeadersList = new List<Mitarbeiter>();
        public List<Mitarbeiter> NewLeadersList => newLeadersList;
        /// <summary>
        /// Raw unit list fetched once on first load; _authOrgUnitsVM is the tree built from it and
        /// is the single root item put into the TreeView.
        /// </summary>
        private OrganisationalUnitList _authOrgUnits = new OrganisationalUnitList();
        /// <summary>
        /// Offset of the pointer inside floatingControl when a drag starts, subtracted on each move
        /// so the panel keeps its grip point.
        /// </summary>
        private double FirstXPos, FirstYPos;
        private bool controlIsMoving;
        /// <summary>
        /// Default "USERS_SELECTED_USE" selects employee mode; any other value switches to unit
        /// mode, where no employees are loaded, checks do not propagate, and clicked units are
        /// collected in selectetUnitsId.
        /// </summary>
        public static readonly DependencyProperty wayUsingProperty = DependencyProperty.Register("wayUsing", typeof(string), typeof(ControlSelectUsers), new UIPropertyMetadata("USERS_SELECTED_USE"));
        private OrgUnitVM _authOrgUnitsVM;
        /// <summary>
        /// IDs handed to VariousServices.SetDisableForBusyUser each time the control becomes
        /// visible.
        /// </summary>
        public List<ulong> BusyUserIDList = new List<ulong>();
        /// <summary>
        /// Units chosen in unit mode, either set through SetForUnitsSelectUse or built up by unit
        /// checkbox clicks.
        /// </summary>
        public List<Abteilung> selectetUnitsId = new List<Abteilung>();
        /// <summary>
        /// Checkbox state captured on preview mouse down, before WPF toggles it, so
        /// chcTreeItem_Click can put a unit box back to its old state.
        /// </summary>
        private bool? oldIsChecked;
        public string wayUsing
        {
            get { return (string)GetValue(wayUsingProperty); }
            set { SetValue(wayUsingProperty, value); }
        }

        /// <summary>
        /// The getter reads the main window's mode, while the setter only changes the visibility of
        /// the ButtonLanguageEdit logical children and stores nothing.
        /// </summary>
        public Visibility IsLanguageEditMode
        {
            get { return mainWindow.IsLanguageEditMode; }
            set
            {
                foreach (ButtonLanguageEdit b in GUIServices.GetLogicalChildCollection<ButtonLanguageEdit>(this))
                { b.Visibility = value; }
            }
        }

        /// <summary>
        /// Guards the one-time load in UserControl_IsVisibleChanged, so the tree is fetched and the
        /// drag handlers are attached only once.
        /// </summary>
        private bool onlyOneLoad = true;

        #endregion


        #region Eventvariable
        /// <summary>
        /// Raised with null arguments by both floating buttons after the checkboxes are cleared;
        /// listeners read the result from NewLeadersList or selectetUnitsId.
        /// </summary>
        public event RoutedEventHandler ListUserIsSet;
        /// <summary>
        /// Raised on every change to visible, before busy users are marked, so a handler can still
        /// fill BusyUserIDList for that show.
        /// </summary>
        public event RoutedEventHandler NewOpenUserControl;
        #endregion

        #region Constructor
        public ControlSelectUsers()
        {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;
        }
        #endregion

        #region Function
        /// <summary>
        /// Needs _authOrgUnitsVM, which is built on the first visibility change. A list replaces
        /// selectetUnitsId and ticks its units, while null ticks every unit and collects them all.
        /// </summary>
        public void SetForUnitsSelectUse(List<Abteilung> list)
        {
            if (list != null)
            {
                selectetUnitsId.Clear();
                foreach (Abteilung ab in list)
                    selectetUnitsId.Add(ab);
                SetCheckedAbteilungen();
            }
            else
                CheckAllUnits();
            RefreshList();
        }

        /// <summary>
        /// Only sets isChecked2 to true: units not in the list keep their flag, and IDs with no
        /// node in the tree are skipped.
        /// </summary>
        public void SetCheckedAbteilungen()
        {
            foreach (Abteilung item in selectetUnitsId)
            {
                OrgUnitVM u = _authOrgUnitsVM.FindOrganisationalUnit(item.ID);
                if (u != null)
                    u.isChecked2 = true;
            }
        }

        /// <summary>
        /// Marks the whole tree as checked and then rebuilds selectetUnitsId from that tree, so
        /// after a null input the list holds every unit.
        /// </summary>
        private void CheckAllUnits()
        {
            selectetUnitsId.Clear();
            VariousServices.SetAllisChecked(ref _authOrgUnitsVM, true);
            VariousServices.FillAbteilungenList(ref selectetUnitsId, _authOrgUnitsVM);
        }

        private void closeControl()
        {
            // Copying the delegate to a local first means a handler removed between the null test
            // and the call cannot cause a null invocation.
            RoutedEventHandler handler = ListUserIsSet;
            if (handler != null)
                handler(this, null);
        }

        /// <summary>
        /// activate Floating function
        /// </summary>
        private void SetFloatingControl()
        {
            // Called once from the first load; a second call would subscribe each handler again,
            // and every drag event would then run twice.
            titleFloatingControl.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(FloatingControl_PreviewMouseLeftButtonDown);
            btnClose.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(btnClose_PreviewMouseLeftButtonDown);
            canvasMitarbeiterauswahl.PreviewMouseMove += new MouseEventHandler(FloatingControl_MouseMove);
            floatingControl.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(FloatingControl_PreviewMouseLeftButtonUp);
        }

        /// <summary>
        /// Pushes one node's new state up the tree. An employee node updates newLeadersList and
        /// recurses to its unit. A unit node sets its own checkbox to true, false or indeterminate
        /// (null) from its visible sub-units, then recurses to its parent until the root is
        /// reached.
        /// </summary>
        private void TranformTOhierarchy(OrgUnitVM unit, bool? clickIsTrue)
        {
            // Unit mode has no tree propagation, so the method does nothing there.
            if (wayUsing != "USERS_SELECTED_USE") return;

            CheckBox chcTreeItem = new CheckBox();
            CheckBox chcTreeItemAvoidEvent = new CheckBox();
            OrgUnitVM currentVmOrgUnit;
            bool allListChecked = true;
            Mitarbeiter currentUser;

            switch (unit.TypeNode)
            {
                case NodeType.Mitarbeiter:
                    // The employee record is fetched fresh from the facade by ID; it is added to
                    // newLeadersList, and its ID is used for removal.
                    currentUser = Facade.Instance.GetMitarbeiter(unit.UserID, false, false, false);
                    chcTreeItem = GUIServices.findChildInTreeView<CheckBox>(tvAbteilungUndUser, unit, "User");
                    if (clickIsTrue == true)
                    {
                        if (chcTreeItem.IsChecked == true)
                            newLeadersList.Add(currentUser);
                    }
                    else if (clickIsTrue == false)
                    {
                        if (chcTreeItem.IsChecked == false)
                        {
                            // Removes only the first entry with the same ID. The break is needed
                            // because changing a List inside its foreach would make the next
                            // iteration throw.
                            foreach (Mitarbeiter mnList in newLeadersList)
                            {
                                if (mnList.ID == currentUser.ID)
                                {
                                    newLeadersList.Remove(mnList);
                                    break;
                                }
                            }
                        }
                    }
                    // The unit to recurse into is the one recorded on the employee, not
                    // unit.Parent.
                    currentVmOrgUnit = _authOrgUnitsVM.FindOrganisationalUnit(((Evrolor.Zeiterfassung.Data.User)currentUser).OrgUnit.ID);
                    allListChecked = true;
                    unit.isChecked2 = clickIsTrue;

                    // If any employee checkbox in that unit differs from the clicked state, the
                    // unit becomes indeterminate. For example, with two employees where only one
                    // is checked, clickIsTrue turns from true into null.
                    foreach (OrgUnitVM vmOg in currentVmOrgUnit.vmOrgUnits)
                    {
                        if (vmOg.TypeNode == NodeType.Mitarbeiter)
                        {
                            chcTreeItem = GUIServices.findChildInTreeView<CheckBox>(tvAbteilungUndUser, vmOg, "User");
                            if (chcTreeItem.IsChecked != clickIsTrue)
                            {
                                allListChecked = false;
                                break;
                            }
                        }
                    }
                    if (!allListChecked)
                        clickIsTrue = null;
                    TranformTOhierarchy(currentVmOrgUnit, clickIsTrue);
                    break;
                case NodeType.Abteilung:
                    chcTreeItem = GUIServices.findChildInTreeView<CheckBox>(tvAbteilungUndUser, unit, "OrgUnit");
                    // An indeterminate state spreads upward without looking at children, and stops
                    // at the first ancestor that is already indeterminate.
                    if(clickIsTrue == null)
                    {
                        if (chcTreeItem.IsChecked != clickIsTrue)
                        {
                            chcTreeItem.Click -= new RoutedEventHandler(chcTreeItem_Click);
                            chcTreeItem.IsChecked = null;
                            chcTreeItem.Click += new RoutedEventHandler(chcTreeItem_Click);
                            if (unit.Parent != null)
                                TranformTOhierarchy(unit.Parent, clickIsTrue);
                        }
                        return;
                    }
                    else if((bool)clickIsTrue)
                    {
                        // An already checked unit ends the climb, so ancestors are not looked at
                        // again.
                        if (chcTreeItem.IsChecked == true) return;
                        if (chcTreeItem.IsChecked == null)
                        {
                            allListChecked = true;
                            // Holds the unit's own checkbox, because chcTreeItem is reused for
                            // each child in the loop below.
                            chcTreeItemAvoidEvent = chcTreeItem;

                            // This branch, like the branches below, compares only visible
                            // sub-departments.
                            foreach (OrgUnitVM vmOg in unit.vmOrgUnits)
                            {
                                if (vmOg.TypeNode == NodeType.Abteilung && vmOg.Visibility == Visibility.Visible)
                                {
                                    chcTreeItem = GUIServices.findChildInTreeView<CheckBox>(tvAbteilungUndUser, vmOg, "OrgUnit");
                                    if (chcTreeItem.IsChecked != clickIsTrue)
                                    {
                                        allListChecked = false;
                                        break;
                                    }
                                }
                            }
                            if (!allListChecked)
                                clickIsTrue = null;

                            chcTreeItemAvoidEvent.Click -= new RoutedEventHandler(chcTreeItem_Click);
                            chcTreeItemAvoidEvent.IsChecked = clickIsTrue;
                            chcTreeItemAvoidEvent.Click += new RoutedEventHandler(chcTreeItem_Click);
                            if (unit.Parent != null)
                                TranformTOhierarchy(unit.Parent, clickIsTrue);
                            return;
                        }
                        // The box is unchecked here. With no visible sub-units, the loop finds
                        // nothing and the box simply becomes checked.
                        allListChecked = true;
                        chcTreeItemAvoidEvent = chcTreeItem;
                        foreach (OrgUnitVM vmOg in unit.vmOrgUnits)
                        {
                            if (vmOg.TypeNode == NodeType.Abteilung && vmOg.Visibility == Visibility.Visible)
                            {
                                chcTreeItem = GUIServices.findChildInTreeView<CheckBox>(tvAbteilungUndUser, vmOg, "OrgUnit");
                                if (chcTreeItem.IsChecked != clickIsTrue)
                                {
                                    allListChecked = false;
                                    break;
                                }
                            }
                        }
                        if (!allListChecked)
                            clickIsTrue = null;

                        chcTreeItemAvoidEvent.Click -= new RoutedEventHandler(chcTreeItem_Click);
                        chcTreeItemAvoidEvent.IsChecked = clickIsTrue;
                        chcTreeItemAvoidEvent.Click += new RoutedEventHandler(chcTreeItem_Click);
                        if (unit.Parent != null)
                            TranformTOhierarchy(unit.Parent, clickIsTrue);
                        return;
                    }
                    else
                    {
                        // Unchecking only acts when the box is currently checked or indeterminate;
                        // an already unchecked box stops the climb.
                        if (chcTreeItem.IsChecked == null)
                        {
                            allListChecked = true;
                            chcTreeItemAvoidEvent = chcTreeItem;
                            foreach (OrgUnitVM vmOg in unit.vmOrgUnits)
                            {
                                if (vmOg.TypeNode == NodeType.Abteilung && vmOg.Visibility == Visibility.Visible)
                                {
                                    chcTreeItem = GUIServices.findChildInTreeView<CheckBox>(tvAbteilungUndUser, vmOg, "OrgUnit");
                                    if (chcTreeItem.IsChecked != clickIsTrue)
                                    {
                                        allListChecked = false;
                                        break;
                                    }
                                }
                            }

                            if (!allListChecked)
                                clickIsTrue = null;

                            chcTreeItemAvoidEvent.Click -= new RoutedEventHandler(chcTreeItem_Click);
                            chcTreeItemAvoidEvent.IsChecked = clickIsTrue;
                            chcTreeItemAvoidEvent.Click += new RoutedEventHandler(chcTreeItem_Click);
                            if (unit.Parent != null)
                                TranformTOhierarchy(unit.Parent, clickIsTrue);
                        }
                        else if (chcTreeItem.IsChecked == true)
                        {
                            allListChecked = true;
                            chcTreeItemAvoidEvent = chcTreeItem;
                            foreach (OrgUnitVM vmOg in unit.vmOrgUnits)
                            {
                                if (vmOg.TypeNode == NodeType.Abteilung && vmOg.Visibility == Visibility.Visible)
                                {
                                    chcTreeItem = GUIServices.findChildInTreeView<CheckBox>(tvAbteilungUndUser, vmOg, "OrgUnit");
                                    if (chcTreeItem.IsChecked != clickIsTrue)
                                    {
                                        allListChecked = false;
                                        break;
                                    }
                                }
                            }
                            if (!allListChecked)
                                clickIsTrue = null;

                            chcTreeItemAvoidEvent.Click -= new RoutedEventHandler(chcTreeItem_Click);
                            chcTreeItemAvoidEvent.IsChecked = clickIsTrue;
                            chcTreeItemAvoidEvent.Click += new RoutedEventHandler(chcTreeItem_Click);
                            if (unit.Parent != null)
                                TranformTOhierarchy(unit.Parent, clickIsTrue);
                        }
                    }
                    // Only the unchecking branch reaches this point; the other unit branches
                    // return earlier.
                    unit.isChecked2 = clickIsTrue;
                    break;
            }
        }

        /// <summary>
        /// Pushes a unit's checked state down. Every visible employee returned for the unit gets
        /// its checkbox set and newLeadersList updated, and every visible sub-unit's box is set
        /// before recursing into it.
        /// </summary>
        private void clickOnUnit(OrgUnitVM unit, bool clickIsTrue)
        {
            if (wayUsing != "USERS_SELECTED_USE") return;

            CheckBox chcTreeItem;
            OrgUnitVM currentVmOrgUnit;

            // Employees hidden by the search filter are skipped, so a unit click only affects the
            // names currently shown.
            foreach (Mitarbeiter mit in Facade.Instance.GetMitarbeiterListe(unit.UnitID, true))
            {
                currentVmOrgUnit = _authOrgUnitsVM.FindOrganisationalUnitUser(mit.ID);
                if (currentVmOrgUnit.Visibility == Visibility.Visible)
                {
                    chcTreeItem = GUIServices.findChildInTreeView<CheckBox>(tvAbteilungUndUser, currentVmOrgUnit, "User");
                    if (clickIsTrue)
                    {
                        // Adding only when the box was unchecked, then checking it, keeps an
                        // employee reached more than once from being listed twice.
                        if (!chcTreeItem.IsChecked.Value)
                        {
                            newLeadersList.Add(mit);
                            chcTreeItem.IsChecked = true;
                        }
                    }
                    else
                    {
                        if (chcTreeItem.IsChecked.Value)
                        {
                            foreach (Mitarbeiter mnList in newLeadersList)
                            {
                                if (mnList.ID == mit.ID)
                                {
                                    newLeadersList.Remove(mnList);
                                    break;
                                }
                            }
                            chcTreeItem.IsChecked = false;
                        }
                    }
                }
            }

            // Sub-unit checkboxes are set directly, and ancestors are left for
            // TranformTOhierarchy, which chcTreeItem_Click calls afterwards.
            foreach (OrgUnitVM vmOg in unit.vmOrgUnits)
            {
                if (vmOg.TypeNode == NodeType.Abteilung && vmOg.Visibility == Visibility.Visible)
                {
                    chcTreeItem = GUIServices.findChildInTreeView<CheckBox>(tvAbteilungUndUser, vmOg, "OrgUnit");
                    chcTreeItem.IsChecked = clickIsTrue;
                    clickOnUnit(vmOg, clickIsTrue);
                }
            }
        }

        /// <summary>
        /// Sets the visibility of every node below the given one; the node passed in is not
        /// changed.
        /// </summary>
        public void MitarbeiterListeFilter(OrgUnitVM authOrgUnitsVM)
        {
            foreach (OrgUnitVM vmOg in authOrgUnitsVM.vmOrgUnits)
            {
                if (vmOg.TypeNode == NodeType.Abteilung)
                {
                    // Children are filtered first, so a unit's check below sees the already
                    // updated visibility of its own employees and sub-units.
                    MitarbeiterListeFilter(vmOg);
                    // In employee mode, a unit stays visible only if at least one direct child is
                    // visible, so units with no matching names are hidden; in unit mode, every
                    // unit stays visible.
                    if (wayUsing == "USERS_SELECTED_USE")
                    {
                        vmOg.Visibility = Visibility.Collapsed;
                        foreach (OrgUnitVM vmDepartment in vmOg.vmOrgUnits)
                        {
                            if (vmDepartment.Visibility == Visibility.Visible)
                            {
                                vmOg.Visibility = Visibility.Visible;
                                break;
                            }
                        }
                    }
                    else
                        vmOg.Visibility = Visibility.Visible;
                }
                else
                {
                    // An employee is shown or hidden by VariousServices.ContainsAny, comparing the
                    // search box text with the full name.
                    if (VariousServices.ContainsAny(txtSearch.Text, vmOg.FullName))
                        vmOg.Visibility = Visibility.Visible;
                    else
                        vmOg.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Recomputes visibility and then puts the root back as the TreeView's only item, with the
        /// wait cursor shown for the duration.
        /// </summary>
        private void RefreshList()
        {
            using (new WaitCursor())
            {
                MitarbeiterListeFilter(_authOrgUnitsVM);
                tvAbteilungUndUser.Items.Clear();
                tvAbteilungUndUser.Items.Add(_authOrgUnitsVM);
            }
        }

        /// <summary>
        /// Any exception is logged and not rethrown, so a failed load leaves the control open
        /// without a tree.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(this))
                    return;
                using (new WaitCursor())
                {
                    // The first change of IsVisible, whichever direction, runs the one-time setup.
                    if (onlyOneLoad)
                    {
                        onlyOneLoad = false;
                        SetFloatingControl();
                        _authOrgUnits = Facade.Instance.GetAuthOrgUnits(true);
                        _authOrgUnitsVM = VariousServices.GetTreeOrgUnitVM(_authOrgUnits);

                        // Employees are added to the tree only in employee mode, so wayUsing must
                        // be set before the control first becomes visible.
                        if (wayUsing == "USERS_SELECTED_USE")
                            VariousServices.FillWithUsers(_authOrgUnitsVM, mainWindow.showDeactivated, false, false);

                        IsLanguageEditMode = mainWindow.IsLanguageEditMode;
                    }
                    // The rest runs each time the control is shown.
                    if ((bool)e.NewValue)
                    {
                        RoutedEventHandler handler = NewOpenUserControl;
                        if (handler != null)
                            handler(this, null);

                        // BusyUserIDList is read only here, so changes to it take effect at the
                        // next show.
                        _authOrgUnitsVM = VariousServices.SetDisableForBusyUser(_authOrgUnitsVM, BusyUserIDList);
                        RefreshList();
                        // The list is emptied after the refresh, so each opening starts with no
                        // chosen employees.
                        newLeadersList.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnClose_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                controlIsMoving = false;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void FloatingControl_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed && controlIsMoving)
                {
                    // The pointer position in canvas coordinates minus the grip offset gives the
                    // new left and top. For example, with a 800 wide canvas, a 300 wide panel, the
                    // pointer at 900 and an offset of 50, X is 850 and is clamped to 500.
                    double X = e.GetPosition(canvasMitarbeiterauswahl).X - FirstXPos;
                    double Y = e.GetPosition(canvasMitarbeiterauswahl).Y - FirstYPos;
                    if (X < 0) X = 0;
                    if (Y < 0) Y = 0;
                    // This clamp runs after the zero clamp, so a panel wider than the canvas ends
                    // up at a negative position.
                    if (X > canvasMitarbeiterauswahl.ActualWidth - floatingControl.ActualWidth) X = canvasMitarbeiterauswahl.ActualWidth - floatingControl.ActualWidth;
                    if (Y > canvasMitarbeiterauswahl.ActualHeight - floatingControl.ActualHeight) Y = canvasMitarbeiterauswahl.ActualHeight - floatingControl.ActualHeight;
                    floatingControl.SetValue(Canvas.LeftProperty, X);
                    floatingControl.SetValue(Canvas.TopProperty, Y);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void FloatingControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Both offsets are measured relative to floatingControl, not to the canvas.
                FirstXPos = e.GetPosition(floatingControl).X;
                FirstYPos = e.GetPosition(floatingControl).Y;
                controlIsMoving = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void FloatingControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Ends the drag on any left-button release over the panel; the move handler also
                // needs the button to be held down.
                controlIsMoving = false;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// The Tag tells employee boxes ("User") from unit boxes, and the Uid holds the node ID: a
        /// ulong for employees and an int for units.
        /// </summary>
        private void chcTreeItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox chcTreeItem = (CheckBox)sender;
                OrgUnitVM currentVmOrgUnit;
                ulong id;

                if ((string)chcTreeItem.Tag == "User")
                {
                    id = ulong.Parse(chcTreeItem.Uid);

                    currentVmOrgUnit = _authOrgUnitsVM.FindOrganisationalUnitUser(id);
                    TranformTOhierarchy(currentVmOrgUnit, chcTreeItem.IsChecked.Value);
                }
                else
                {
                    int idUnit = int.Parse(chcTreeItem.Uid);
                    currentVmOrgUnit = _authOrgUnitsVM.FindOrganisationalUnit(idUnit);
                    clickOnUnit(currentVmOrgUnit, chcTreeItem.IsChecked.Value);
                    bool? currentIsCheck = new bool?(chcTreeItem.IsChecked.Value);
                    // The unit box is set back to its pre-click state so that TranformTOhierarchy
                    // sees a change. For example, an unchecked unit clicked to true would
                    // otherwise hit the already-checked early return and leave its ancestors
                    // unchanged.
                    if (wayUsing == "USERS_SELECTED_USE")
                    {
                        chcTreeItem.Click -= new RoutedEventHandler(chcTreeItem_Click);
                        chcTreeItem.IsChecked = oldIsChecked;
                        chcTreeItem.Click += new RoutedEventHandler(chcTreeItem_Click);
                        TranformTOhierarchy(currentVmOrgUnit, currentIsCheck);
                    }
                    else
                    {
                        // In unit mode, a check adds a new Abteilung with the unit's name, and an
                        // uncheck removes the first entry with that ID.
                        if (currentIsCheck == true)
                        {
                            Abteilung newUnit = new Abteilung(idUnit, currentVmOrgUnit.UnitName);
                            selectetUnitsId.Add(newUnit);
                        }
                        else
                        {
                            foreach (Abteilung ab in selectetUnitsId)
                            {
                                if (ab.ID == idUnit)
                                {
                                    selectetUnitsId.Remove(ab);
                                    break;
                                }
                            }
                        }
                    }
                }
                currentVmOrgUnit.isChecked = chcTreeItem.IsChecked.Value;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Unchecks the boxes but keeps newLeadersList, so ListUserIsSet listeners receive the
        /// selection. FindVisualChildren reaches only the boxes that exist in the visual tree.
        /// </summary>
        private void bntSprechenFloating_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (CheckBox chcTreeItem in GUIServices.FindVisualChildren<CheckBox>(tvAbteilungUndUser))
                    chcTreeItem.IsChecked = false;
                closeControl();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void chcTreeItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                CheckBox chcTreeItem = (CheckBox)sender;
                oldIsChecked = chcTreeItem.IsChecked;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnAbbrechenFloating_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (CheckBox chcTreeItem in GUIServices.FindVisualChildren<CheckBox>(tvAbteilungUndUser))
                    chcTreeItem.IsChecked = false;
                // The selection is emptied before ListUserIsSet is raised, so listeners see no
                // chosen employees.
                newLeadersList.Clear();
                closeControl();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void mybtnBezeihnung_myClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The editor dialog opens only when onloneEditLanguagWnd is zero; otherwise a
                // message is shown instead. The button's Tag is passed to the dialog.
                if (UserSettings.onloneEditLanguagWnd == 0)
                {
                    BearbeitenSprache d = new BearbeitenSprache((string)(sender as ButtonLanguageEdit).Tag);
                    d.ShowDialog();
                }
                else
                    MessageBox.Show(SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnen"), SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnenTitle"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Refreshes only when there was text to clear, so clearing an empty box does not
                // rebuild the tree.
                if (!string.IsNullOrWhiteSpace(txtSearch.Text))
                {
                    txtSearch.Text = string.Empty;
                    RefreshList();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RefreshList();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }

        }

        private void txtSearch_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Only the Return key applies the filter; other keys leave the tree as it is.
                if (e.Key == Key.Return)
                    RefreshList();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        #endregion
    }
}
