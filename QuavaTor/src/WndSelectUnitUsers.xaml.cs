/*
 * Shows a modal tree of organisational units and their users, lets the person check users or
 * units, and returns the IDs they checked. A constructor stores the mode, the preselected IDs and
 * the busy IDs, reads the saved expand setting, and passes the options on to
 * abteilungenTreeControl. The Loaded handler then wires the tree events, disables busy users,
 * refills the shared static OrgUnitVM list, filters and rebuilds the tree, and checks the
 * preselected nodes. Searching reruns the same filter and rebuild. Confirming writes the checked
 * IDs back into ListOfUsersId and closes with DialogResult true, so callers read ListOfUsersId
 * after ShowDialog returns.
 */
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;
using Evrolor.Zeiterfassung.Data;
using EvroLor.Common;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.Interface;
using QuavaTor.MWTabs.Tools;
using QuavaTor.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndSelectUnitUsers.xaml
    /// </summary>
    public partial class WndSelectUnitUsers : Window, IAbteilungenTree
    {
        /// <summary>
        /// Main window of the application, taken with an `as` cast. The IsLanguageEditMode getter
        /// reads from it, so it must be assigned before that property is first read.
        /// </summary>
        MainWindow mainWindow;


        /// <summary>
        /// Full constructor. ListOfUsersId is stored by reference, so Sprechen in multi-selection
        /// mode clears and refills the caller's own list. A null busyUserIDList becomes an empty
        /// list, so BusyUserIDList is never null. obligatorySelectionNumberUser keeps its field
        /// default of 1, and TreeViewControlTyp keeps its enum default.
        /// </summary>
        public WndSelectUnitUsers(EnumSelectUnitUserTyp wayUsing, EnumAbtAuswahlHierarchischVisible abtAuswahlHierarchischVisible, EnumButtonsVisible buttonsVisible, List<ulong> ListOfUsersId,List<ulong> busyUserIDList, EnumAbtAuswahlHierarchisch abt = EnumAbtAuswahlHierarchisch.NextWithAllChilds,
            bool isextended_SelectionTyp=false,bool nurZeUser=false,bool nurOhneZeUser=false)
        {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;        
            IsLanguageEditMode = mainWindow.IsLanguageEditMode;
            WayUsing = wayUsing;
            this.ListOfUsersId = ListOfUsersId;
            if (busyUserIDList != null)
            {
                BusyUserIDList = busyUserIDList;
            }
            else
            {
                BusyUserIDList = new List<ulong>();
            }
            SetTitle();
            abteilungenTreeControl.AbtAuswahlHierarchish = abt;
            // If the setting is missing or is not "true"/"false", TryParse fails and the tree
            // starts collapsed (false).
            if (!bool.TryParse(Facade.Instance.GetUserSettings(Evrolor.Common.UserSettingsEnum.ExpandedUserList), out bool res))
                res = false;
            abteilungenTreeControl.isExpanded = res;
            IsExtended_SelectionTyp = isextended_SelectionTyp;
            this.nurZeUser = nurZeUser;
            this.nurOhneZeUser = nurOhneZeUser;
            // This call must come after the option fields are set, because it copies them into the
            // tree control. It can still override IsExtended_SelectionTyp when abt is None.
            SetAbteilungenTreeControl(abtAuswahlHierarchischVisible, buttonsVisible, abt); 
        }

        /// <summary>
        /// Short constructor. The buttons are off and hierarchical selection is visible. nurZeUser,
        /// nurOhneZeUser and IsExtended_SelectionTyp stay false, and the busy list starts empty.
        /// </summary>
        public WndSelectUnitUsers(EnumSelectUnitUserTyp wayUsing, List<ulong> ListOfUsersId, EnumAbtAuswahlHierarchisch abt)
        {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;
            IsLanguageEditMode = mainWindow.IsLanguageEditMode;
            EnumButtonsVisible buttonsVisible = EnumButtonsVisible.Off;
            EnumAbtAuswahlHierarchischVisible abtAuswahlHierarchischVisible= EnumAbtAuswahlHierarchischVisible.On;

            WayUsing = wayUsing;
            this.ListOfUsersId = ListOfUsersId;

            BusyUserIDList = new List<ulong>();

            SetTitle();
            abteilungenTreeControl.AbtAuswahlHierarchish = abt;
            if (!bool.TryParse(Facade.Instance.GetUserSettings(Evrolor.Common.UserSettingsEnum.ExpandedUserList), out bool res))
                res = false;
            abteilungenTreeControl.isExpanded = res;

            SetAbteilungenTreeControl(abtAuswahlHierarchischVisible, buttonsVisible, abt);
        }


        /// <summary>
        /// Constructor for an empty preselection that passes a tree view type and an optional
        /// calendar entry to the tree control. The obligatorySelectionNumberUser parameter defaults
        /// to 0 and replaces the field's default of 1, so a caller that omits it gets the simple
        /// confirm path in Sprechen.
        /// </summary>
        public WndSelectUnitUsers(EnumSelectUnitUserTyp wayUsing, EnumAbtAuswahlHierarchischVisible abtAuswahlHierarchischVisible, EnumButtonsVisible buttonsVisible,
            TreeViewControlTypEnum treeViewControlTyp, EnumAbtAuswahlHierarchisch abt = EnumAbtAuswahlHierarchisch.NextWithAllChilds, List<ulong> busyUserIDList = null, int obligatorySelectionNumberUser = 0, CalendarEntry entry=null)
        {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;
            IsLanguageEditMode = mainWindow.IsLanguageEditMode;

            WayUsing = wayUsing;
            ListOfUsersId = new List<ulong>();
            if (busyUserIDList != null)
            {
                BusyUserIDList = busyUserIDList;
            }
            else
            {
                BusyUserIDList = new List<ulong>();
            }

            TreeViewControlTyp = treeViewControlTyp;
            SetTitle();
            abteilungenTreeControl.AbtAuswahlHierarchish = abt;
            abteilungenTreeControl.calendarEntry=entry;
            this.obligatorySelectionNumberUser = obligatorySelectionNumberUser;
            if (!bool.TryParse(Facade.Instance.GetUserSettings(Evrolor.Common.UserSettingsEnum.ExpandedUserList), out bool res))
                res = false;
            // The value is widened to bool? so deputy selection can pass the tree a third state: a
            // saved false becomes null, while true stays true.
            bool? isExpanded = res;
            
            if (wayUsing == EnumSelectUnitUserTyp.DEPUTYS_SELECT)
            {
                if (isExpanded == false)
                    isExpanded = null;
            }
            abteilungenTreeControl.isExpanded = isExpanded;

            SetAbteilungenTreeControl(abtAuswahlHierarchischVisible, buttonsVisible, abt);
        }

        /// <summary>
        /// Passes a group/department entry with its validity range straight to the tree control.
        /// </summary>
        public void AddGruppeAbteilung(ulong gruppeId, ulong userId, DateTime von, DateTime bis)
        {
            this.abteilungenTreeControl.AddGruppeAbteilung(gruppeId, userId, von, bis);
        }

        /// <summary>
        /// Sets the label of the second confirm button and makes it visible. That button also sets
        /// IsBtnbntSprechenClicked.
        /// </summary>
        public void SetBtnbntSprechenUnd(string btnContent)
        {
            bntSprechenUnd.Content = btnContent;
            bntSprechenUnd.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Copies this window's selection options into the tree control. The constructors call it
        /// last, so every field it reads is already assigned.
        /// </summary>
        public void SetAbteilungenTreeControl(EnumAbtAuswahlHierarchischVisible abtAuswahlHierarchischVisible, EnumButtonsVisible buttonsVisible, EnumAbtAuswahlHierarchisch abt)
        {
            abteilungenTreeControl.IsAllowedArbeiterInnerhalbAbteilung = true;
            abteilungenTreeControl.WayUsing = WayUsing;
            abteilungenTreeControl.buttonsVisible = buttonsVisible;
            abteilungenTreeControl.TreeViewControlTyp = TreeViewControlTyp;
            abteilungenTreeControl.obligatorySelectionNumberUser = obligatorySelectionNumberUser;
            abteilungenTreeControl.isAnzeigenButtonsVisible = true;
            abteilungenTreeControl.abtAuswahlHierarchischVisible = abtAuswahlHierarchischVisible;
           
            // With hierarchical selection set to None, the extra buttons, the hierarchy switch and
            // the extended selection row are turned off, and the tree is forced open.
            if (abt == EnumAbtAuswahlHierarchisch.None)
            {
                IsExtended_SelectionTyp = false;
                abteilungenTreeControl.buttonsVisible = EnumButtonsVisible.Off;
                abteilungenTreeControl.abtAuswahlHierarchischVisible = EnumAbtAuswahlHierarchischVisible.Off;
                abteilungenTreeControl.isExpanded = true;
              
            }

            abteilungenTreeControl.nurZeUser = nurZeUser;
            abteilungenTreeControl.nurOhneZeUser = nurOhneZeUser;
            
        }

        /// <summary>
        /// Removes the handlers before adding them, so calling this more than once still leaves
        /// exactly one subscription per event. Delegates with the same target and method compare
        /// equal, which is what lets `-=` with a fresh delegate remove the earlier one.
        /// </summary>
        public void SetAbtAuswahlHierarchisch()
        {        
            abteilungenTreeControl.CheckedUnitChanged -= new RoutedEventHandler(abteilungenTreeControl_CheckedUnitChanged);
            abteilungenTreeControl.HierarchicalCheckIsFinished -= new RoutedEventHandler(abteilungenTreeControl_HierarchicalCheckIsFinished);
            abteilungenTreeControl.CheckedUnitChanged += new RoutedEventHandler(abteilungenTreeControl_CheckedUnitChanged);
            abteilungenTreeControl.HierarchicalCheckIsFinished += new RoutedEventHandler(abteilungenTreeControl_HierarchicalCheckIsFinished);            
        }

        /// <summary>
        /// A null or whitespace title falls back to the localized default title.
        /// </summary>
        public void SetTitle(string title= null)
        {
            if (string.IsNullOrWhiteSpace(title))
                Title =($"{SuiteI18N.Res("DialogSelectUnitUsersTitle")}");
            else
                Title = title;
        }

        /// <summary>
        /// ListOfUsersId holds unit IDs in ABTEILUNGEN_SELECT mode and user IDs in every other
        /// mode. This method picks the matching check routine.
        /// </summary>
        public void Cheking()
        {
            if (WayUsing == EnumSelectUnitUserTyp.ABTEILUNGEN_SELECT)
            {
                ChekingAbteilungen();
            }
            else
            {
                ChekingUsers();
            }
        }

        /// <summary>
        /// Checks each preselected user that FindUser returns and expands its ancestors so the
        /// checked node can be seen.
        /// </summary>
        public void ChekingUsers()
        {
            foreach (ulong i in ListOfUsersId)
            {

                OrgUnitVM MA = abteilungenTreeControl._authOrgUnitsVM.FindUser(i);
                if (MA != null)
                {
                    OrgUnitVM parent = MA.Parent;
                    MA.isChecked = true;

                    // Walks upward and expands each ancestor until it reaches one with a negative
                    // UnitID or none at all. For a user under unit 5, under unit 2, under a root
                    // with UnitID -1, units 5 and 2 are expanded and the root is not.
                    while (parent != null && parent.UnitID >= 0)
                    {
                        parent.IsExpanded = true;
                        if (parent.Parent != null && parent.Parent.UnitID >= 0)
                        {
                            parent = parent.Parent;
                            continue;
                        }

                        parent = null;
                    }
                }
            }

            // A second pass records the found nodes in ListOfUsersId order. Sprechen later uses
            // LastCheckedUserdNodeVM to keep these users first in the result.
            foreach (ulong i in ListOfUsersId)
            {
                OrgUnitVM MA = abteilungenTreeControl._authOrgUnitsVM.FindUser(i);
               
                if (MA != null)
                {
                    abteilungenTreeControl.LastCheckedUserdNodeVM.Add(MA);
                }
            }

            // The current user's node is disabled so it cannot be toggled. CurentUserID must be
            // set after construction and before Loaded, because this runs from Window_Loaded. The
            // default 0 skips this step.
            if (CurentUserID > 0)
            {
                OrgUnitVM currentUser = abteilungenTreeControl._authOrgUnitsVM.FindUser(CurentUserID);
                if (currentUser != null){
                    currentUser.IsEnabled = false;            
                
                }
                    
            }

            // Only in Next mode are the check states recomputed after the direct isChecked
            // assignments above.
            if (abteilungenTreeControl.AbtAuswahlHierarchish == EnumAbtAuswahlHierarchisch.Next)
            {
                abteilungenTreeControl._authOrgUnitsVM.IsCheckedRefresh();
            }
        }

        /// <summary>
        /// Same as ChekingUsers, but for unit IDs. It adds nothing to LastCheckedUserdNodeVM and
        /// does not disable the current user.
        /// </summary>
        public void ChekingAbteilungen()
        {
            foreach (ulong i in ListOfUsersId)
            {

                // Unit IDs are kept as ulong but narrowed to int for the unit lookup.
                OrgUnitVM units = abteilungenTreeControl._authOrgUnitsVM.FindOrganisationalUnit((int)i);
                if (units != null)
                {
                    OrgUnitVM parent = units.Parent;
                    units.isChecked = true;

                    while (parent != null && parent.UnitID >= 0)
                    {
                        parent.IsExpanded = true;
                        if (parent.Parent != null && parent.Parent.UnitID >= 0)
                        {
                            parent = parent.Parent;
                            continue;
                        }

                        parent = null;
                    }
                }
            }


            if (abteilungenTreeControl.AbtAuswahlHierarchish == EnumAbtAuswahlHierarchisch.Next)
            {
                abteilungenTreeControl._authOrgUnitsVM.IsCheckedRefresh();
            }
        }

        /// <summary>
        /// Input is the preselected IDs. Output, after a confirm, is the selected user or unit IDs.
        /// </summary>
        public List<ulong> ListOfUsersId { get; set; }

        /// <summary>
        /// ID of the user whose node is disabled once the window loads. The default 0 means none.
        /// </summary>
        public ulong CurentUserID { get; set; }

        /// <summary>
        /// Decides at load whether the extended selection-type row is 70 pixels high or hidden.
        /// SetAbteilungenTreeControl forces it to false when the hierarchy mode is None.
        /// </summary>
        bool IsExtended_SelectionTyp { get; set; }

        /// <summary>
        /// Loaded runs the setup in a fixed order. Busy users are disabled first, then the static
        /// list is filled from the current tree, then the tree is filtered and rebuilt, and only
        /// then are the preselections checked. Any exception is logged and the window stays open.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }
               
                SetAbtAuswahlHierarchisch();
               
                if (BusyUserIDList!=null && BusyUserIDList.Count > 0)
                {
                    // VariousServices returns the root to use from now on, so it is assigned back
                    // to the tree control.
                    abteilungenTreeControl._authOrgUnitsVM = VariousServices.SetDisableForBusyUser(abteilungenTreeControl._authOrgUnitsVM, BusyUserIDList);
                }
                // AllOrgUnitVM is static and shared by all instances, so it is emptied before
                // refilling to drop nodes from an earlier window. In unit mode it is filled with
                // units, otherwise with the user list.
                OrgUnitVM.AllOrgUnitVM.Clear();
                if (WayUsing == EnumSelectUnitUserTyp.ABTEILUNGEN_SELECT)
                {
                    OrgUnitVM.FillAllUnits(abteilungenTreeControl._authOrgUnitsVM);
                }
                else
                {
                    OrgUnitVM.FillAllOrgUnitVMList(abteilungenTreeControl._authOrgUnitsVM);
                }
                RefreshList();
                Cheking();
               
                if (IsExtended_SelectionTyp)
                {
                    rowExtendedSelectionTyp.Height =  new GridLength(70);
                }
                else
                {
                    rowExtendedSelectionTyp.Height = new GridLength(0);
                }
                // Newlines and spaces pad the localized help text inside the tooltip.
                helpForTheseCommands.ToolTip = Environment.NewLine + "  " +
                SuiteI18N.Res("SyncServiceSelectionHelpForCommands") + "  " + Environment.NewLine;

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Rebuilds the tree under a wait cursor, which the using block releases when it ends.
        /// Visibility is filtered first, then the root is put back as the single item of the
        /// TreeView.
        /// </summary>
        public void RefreshList()
        {
            using (new Evrolor.Common.WPF.WaitCursor())
            {
                MitarbeiterListeFilter(abteilungenTreeControl._authOrgUnitsVM);

                // Clearing first prevents the root from being listed twice after repeated
                // searches.
                abteilungenTreeControl.tvAbteilungen.Items.Clear();
                OrgUnitVM orgUnitVM_nt = abteilungenTreeControl._authOrgUnitsVM;
                abteilungenTreeControl.tvAbteilungen.Items.Add(abteilungenTreeControl._authOrgUnitsVM);
                 
                SelectVisiblityEntry(orgUnitVM_nt);
            
            }
        }

        /// <summary>
        /// Descends through the first visible child at each level until a node has no visible
        /// child, and returns the value from that deepest call.
        /// </summary>
        private OrgUnitVM SelectVisiblityEntry(OrgUnitVM orgUnitVM)
        {
            OrgUnitVM select = null;
            foreach (OrgUnitVM vm in orgUnitVM.vmOrgUnits)
            {
                if (vm.Visibility == Visibility.Visible)
                {
                    select = SelectVisiblityEntry(vm);
                    break;
                }
            }

            return select;
        }

        /// <summary>
        /// Sets Visibility for every node under the given root. The root itself is not changed.
        /// </summary>
        public void MitarbeiterListeFilter(OrgUnitVM authOrgUnitsVM)
        {

            foreach (OrgUnitVM vm in authOrgUnitsVM.vmOrgUnits)
            {
                if (vm.TypeNode == NodeType.Abteilung)
                {
                    // Children are filtered before their department, so the department's own
                    // visibility can depend on the result.
                    MitarbeiterListeFilter(vm);

                    // In the three user-selection modes, a department is shown only if at least
                    // one direct child is still visible. Because subdepartments are handled first,
                    // a match deep in the tree keeps every ancestor department visible. Searching
                    // "mei" keeps Sales visible if a user named Meier sits under it, and collapses
                    // HR if nothing in it matches. In other modes all departments stay visible.
                    if (WayUsing == EnumSelectUnitUserTyp.USERS_SELECT || WayUsing == EnumSelectUnitUserTyp.ONE_USER_SELECT || WayUsing == EnumSelectUnitUserTyp.DEPUTYS_SELECT)
                    {
                        vm.Visibility = Visibility.Collapsed;
                        foreach (OrgUnitVM vmsub in vm.vmOrgUnits)
                        {
                            if (vmsub.Visibility == Visibility.Visible)
                            {
                                vm.Visibility = Visibility.Visible;
                                break;
                            }
                        }
                    }
                    else
                    {
                        vm.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // Non-department nodes are shown or hidden by whether
                    // VariousServices.ContainsAny matches the search text against the node's
                    // FullName.
                    if (VariousServices.ContainsAny(txtSearch.Text, vm.FullName))
                    {
                        vm.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        vm.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }



        /// <summary>
        /// Reruns the filter, then expands every node for a non-empty search so matches are
        /// visible. For an empty search it passes null to SetTreeViewExpanded.
        /// </summary>
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RefreshList();
                if (string.IsNullOrWhiteSpace(txtSearch.Text))
                {
                    abteilungenTreeControl.SetTreeViewExpanded(null);
                }
                else
                {
                    abteilungenTreeControl.SetTreeViewExpanded(true);
                }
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
                // If the box is already empty, nothing happens, so no rebuild is done for nothing.
                if (!string.IsNullOrWhiteSpace(txtSearch.Text))
                {
                    txtSearch.Text = string.Empty;
                    RefreshList();
                    abteilungenTreeControl.SetTreeViewExpanded(null);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Selection mode, stored as a dependency property with a default of ONE_USER_SELECT. Every
        /// constructor sets it before SetAbteilungenTreeControl copies it to the tree.
        /// </summary>
        public EnumSelectUnitUserTyp WayUsing
        {
            get { return (EnumSelectUnitUserTyp)GetValue(wayUsingProperty); }
            set { SetValue(wayUsingProperty, value); }
        }

        public static readonly DependencyProperty wayUsingProperty = 
            DependencyProperty.Register("WayUsing", typeof(EnumSelectUnitUserTyp), typeof(WndSelectUnitUsers), new UIPropertyMetadata(EnumSelectUnitUserTyp.ONE_USER_SELECT));

        private void mybtnBezeihnung_myClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only one language editor may be open at a time. It opens for the resource key in
                // the button's Tag only when the setting is 0, and otherwise a message is shown.
                if (Evrolor.Common.Core.Zeiterfassung.UserSettings.onloneEditLanguagWnd == 0)
                {
                    BearbeitenSprache BearbeitenSprachenDlg = new BearbeitenSprache((sender as ButtonLanguageEdit).Tag as string);
                    BearbeitenSprachenDlg.ShowDialog();
                }
                else
                {
                    MessageBox.Show(SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnen"), SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnenTitle"), MessageBoxButton.OK, MessageBoxImage.Information);
                }
                
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// A value above 1 makes Sprechen build an ordered list of users. Only the third
        /// constructor changes this default.
        /// </summary>
        public int obligatorySelectionNumberUser = 1;

        public void abteilungenTreeControl_CheckedUnitChanged(object sender, RoutedEventArgs e)
        {
        }

        public void abteilungenTreeControl_HierarchicalCheckIsFinished(object sender, RoutedEventArgs e)
        {
        }


        public void abteilungenTreeControl_SelectedChanged(object sender, RoutedEventArgs e)
        {
           
        }

 
        /// <summary>
        /// While the search box has focus, Enter runs the search instead of confirming. Leaving the
        /// box makes confirm the default button again.
        /// </summary>
        private void txtSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            bntSprechen.IsDefault = false;
            btnSearch.IsDefault = true;
        }

        private void txtSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            btnSearch.IsDefault = false;
            bntSprechen.IsDefault = true;
            
        }

        private void abteilungenTreeControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Unchecks the checked users who do not fit the selection type in the button's Tag. Type 1
        /// keeps those for whom IsLeaderOrAssistent(id, 2) is true, type 2 keeps those for level 1,
        /// and type 3 keeps those for either level. Other values uncheck nobody. Example: with Tag
        /// "3" and checked users 10 and 11, where only 10 passes level 1, user 11 is unchecked.
        /// </summary>
        private void sbtnSelectionTyp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A Tag that is not a number makes int.Parse throw. The catch below logs the error
                // and nothing changes.
                int SelectionTyp = int.Parse((sender as Button).Tag as string);

                Mitarbeiter mA;
                List<ulong> NotTargeted = new List<ulong>();
                foreach (ulong id in abteilungenTreeControl._authOrgUnitsVM.GetAllCheckedUser())
                {
                    mA = Facade.Instance.GetMitarbeiter(id, false, false, false);
                    switch (SelectionTyp)
                    {
                        case 1:
                            if (!Facade.Instance.IsLeaderOrAssistent(id, 2))
                            {
                                NotTargeted.Add(mA.ID);
                            }
                            break;
                        case 2:
                            if (!Facade.Instance.IsLeaderOrAssistent(id, 1))
                            {
                                NotTargeted.Add(mA.ID);
                            }
                            break;
                        case 3:
                            if (!Facade.Instance.IsLeaderOrAssistent(id, 2) && !Facade.Instance.IsLeaderOrAssistent(id, 1))
                            {
                                NotTargeted.Add(mA.ID);
                            }
                            break;
                        default:
                            break;
                    }
                }


                // Every check decision is made before any node is unchecked. Each unchecked node's
                // ancestors are expanded so the change can be seen.
                foreach (ulong i in NotTargeted)
                {

                    OrgUnitVM MA = abteilungenTreeControl._authOrgUnitsVM.FindUser(i);
                    if (MA != null)
                    {
                        OrgUnitVM parent = MA.Parent;
                        MA.isChecked = false;

                        while (parent != null && parent.UnitID >= 0)
                        {
                            parent.IsExpanded = true;
                            if (parent.Parent != null && parent.Parent.UnitID >= 0)
                            {
                                parent = parent.Parent;
                                continue;
                            }

                            parent = null;
                        }
                    }
                }

                if (abteilungenTreeControl.AbtAuswahlHierarchish == EnumAbtAuswahlHierarchisch.Next)
                {
                    abteilungenTreeControl._authOrgUnitsVM.IsCheckedRefresh();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Writes the result into ListOfUsersId and closes the window. Setting DialogResult is
        /// valid only for a window shown with ShowDialog; otherwise it throws, and the calling
        /// click handler logs the error.
        /// </summary>
        private void Sprechen()
        {
            // In multi-selection mode the caller's list is cleared in place. It is then refilled
            // first with the preselected users that are still checked, in their original order,
            // and then with the other checked users. Example: LastCheckedUserdNodeVM holds users 7
            // and 3 and the checked users are 3, 5 and 7, giving 7, 3, 5.
            if (this.obligatorySelectionNumberUser > 1)
            {
                ListOfUsersId.Clear();
                List<ulong> atho = this.abteilungenTreeControl._authOrgUnitsVM.GetAllCheckedUser();
                foreach (OrgUnitVM orgUnitVM in this.abteilungenTreeControl.LastCheckedUserdNodeVM)
                {
                    if (atho.Exists((ulong t) => { return t == orgUnitVM.UserID; }))
                    {
                        this.ListOfUsersId.Add(orgUnitVM.UserID);
                    }
                }
                foreach (ulong id in atho)
                {
                    if (!this.ListOfUsersId.Exists((ulong t) => { return t == id; }))
                    {
                        this.ListOfUsersId.Add(id);
                    }
                }
            }
            else if (WayUsing == EnumSelectUnitUserTyp.ABTEILUNGEN_SELECT)
            {
                // In the other modes the property is replaced with a new list, of unit IDs or user
                // IDs, and the caller's original list is left untouched.
                ListOfUsersId = abteilungenTreeControl._authOrgUnitsVM.GetAllCheckedUnit();
            }
            else
            {
                ListOfUsersId = abteilungenTreeControl._authOrgUnitsVM.GetAllCheckedUser();
            }

            this.DialogResult = true;
            this.Close();
        }

        private void bntSprechen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Sprechen();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Set to true only by the second confirm button, so the caller can tell which button
        /// closed the dialog.
        /// </summary>
        public bool IsBtnbntSprechenClicked { get; set; }
        private void bntSprechenUnd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.IsBtnbntSprechenClicked = true;
                Sprechen();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Filter options passed to the tree control. Only the full constructor sets them.
        /// </summary>
        private bool nurZeUser { get; set; }

        private bool nurOhneZeUser { get; set; }
        /// <summary>
        /// Ist die UsERID die nicht check werden darf
        /// </summary>
        private List<ulong> BusyUserIDList { get; set; }

        /// <summary>
        /// The getter always reads the main window. The setter stores nothing and only shows or
        /// hides every ButtonLanguageEdit in this window's logical tree, so it has an effect only
        /// after InitializeComponent.
        /// </summary>
        public Visibility IsLanguageEditMode {
            get { return mainWindow.IsLanguageEditMode; }
            set
            {
                foreach (ButtonLanguageEdit b in GUIServices.GetLogicalChildCollection<ButtonLanguageEdit>(this))
                {
                    b.Visibility = value;
                }
            }
        }

        /// <summary>
        /// Set only by the third constructor. Otherwise the enum default is passed to the tree
        /// control.
        /// </summary>
        private TreeViewControlTypEnum TreeViewControlTyp { get; set; }
    }
}
