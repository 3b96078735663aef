/*
 * Lets the user maintain user-defined date lists and assign them to organisational units chosen in
 * a tree control. For the selected unit, the left list shows the date lists not assigned to it and
 * the right list shows the assigned ones. Moving, creating, editing, importing and deleting lists
 * changes only in-memory state: dateListsAll, the selected unit's Datelists and three
 * change-tracking lists. Save writes that state through Facade in a fixed order and then tells the
 * main grid to reload. Window_Loaded must run before any list operation, because it loads
 * dateListsAll and sets selectedOrgUnit.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Windows.Controls.Primitives;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils;
using EvroLor.Common;
using QuavaTor.Core;
using QuavaTor.Businnes;
using QuavaTor.DataFlexGrid;
using QuavaTor.MWTabs.Tools;
using EvroLor.UserManagement;
using Evrolor.Suite.Core.Services;

namespace QuavaTor
{
    /// <summary>
    /// Interaction logic for wndTerminLeisten.xaml
    /// </summary>
    public partial class WndTerminLeisten : Window, Interface.IAbteilungenTree
    {
        #region Variablen

        /// <summary>
        /// Main window of the application, used by Save to reach masterTabUM for the grid reload;
        /// it is null if the current main window is not a MainWindow.
        /// </summary>
        MainWindow MainWindow;
        /// <summary>
        /// User captured at construction; Save checks this user's authorisation before writing
        /// anything.
        /// </summary>
        User _loggedUser;

        /// <summary>
        /// Unit whose date lists fill the right list. It is null until Window_Loaded sets it to the
        /// tree's root unit, and it is replaced on every tree selection change.
        /// </summary>
        private OrgUnitVM selectedOrgUnit;

        /// <summary>
        /// Every date list the window knows. Save treats any entry whose DateListID is 0 as new and
        /// writes the id returned by SetDateList back into the same object.
        /// </summary>
        private DateListCollection dateListsAll = new DateListCollection();
        /// <summary>
        /// Display collection rebuilt by RefreshLeftAndRightLists and bound to lstLeft.
        /// </summary>
        private DateListCollection dateListsActualInlistLeft = new DateListCollection();
        /// <summary>
        /// Display collection rebuilt by RefreshLeftAndRightLists and bound to lstRight.
        /// </summary>
        private DateListCollection dateListsActualInlistRight = new DateListCollection();
        /// <summary>
        /// Lists the user deleted, waiting for DeleteDateList in Save; IsMarkedForDeletion also
        /// consults it so they are not shown as assigned or re-assigned.
        /// </summary>
        private DateListCollection dateListsToDelete = new DateListCollection();
        /// <summary>
        /// Ids of edited lists. It may hold duplicates, which is harmless because Save only tests
        /// membership.
        /// </summary>
        private List<int> dateListIsChanged = new List<int>();
        /// <summary>
        /// Unit ids whose assignment changed; every occurrence makes Save clear and rewrite that
        /// unit's assignments once more.
        /// </summary>
        private List<int> orgUnitDateListIsChanged = new List<int>();
        /// <summary>
        /// Current selection of whichever list changed its selection last; the edit and delete
        /// buttons act on it.
        /// </summary>
        private DateListCollection selectedDateBarList = new DateListCollection();

        /// <summary>
        /// Set by any in-memory change, reset by a completed Save, and read by Window_Closing to
        /// decide whether to ask about saving.
        /// </summary>
        private bool isSomethingChanged = false;

        #endregion

        #region Konstruktor

        public WndTerminLeisten()
        {
            this.InitializeComponent();

            this.MainWindow = Application.Current.MainWindow as MainWindow;
            _loggedUser = Facade.Instance.GetLoggedUser();

            // Configures the tree control before the window is loaded; the tree's SelectedChanged
            // event is only subscribed later, in Window_Loaded.
            SetAbteilungenTreeControl(EnumAbtAuswahlHierarchischVisible.Off, EnumButtonsVisible.Off, EvroLor.Common.EnumAbtAuswahlHierarchisch.Other);

        }

        #endregion

        /// <summary>
        /// Matches on both id and name because every unsaved list has id 0. For example, with
        /// unsaved lists "A" and "B", deleting "A" does not hide "B", but two unsaved lists with
        /// the same name would both match.
        /// </summary>
        private bool IsMarkedForDeletion(Datelist dl)
        {
            bool found = false;

            foreach (Datelist delDL in dateListsToDelete)
            {
                if (dl.DateListID == delDL.DateListID && dl.DateListName == delDL.DateListName)
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        #region public Funktionen

        /// <summary>
        /// Only the abtAuswahlHierarchischVisible argument is applied; button visibility is set to
        /// On whatever is passed.
        /// </summary>
        public void SetAbteilungenTreeControl(EnumAbtAuswahlHierarchischVisible abtAuswahlHierarchischVisible, EnumButtonsVisible buttonsVisible, EvroLor.Common.EnumAbtAuswahlHierarchisch abt)
        {
            abteilungenTreeControl.needLoadedMitarbeiter = false;
            abteilungenTreeControl.abtAuswahlHierarchischVisible = abtAuswahlHierarchischVisible;
            abteilungenTreeControl.IsAllowedArbeiterInnerhalbAbteilung = false;

            abteilungenTreeControl.buttonsVisible = EnumButtonsVisible.On;
            abteilungenTreeControl.AbteilungCheckIsVisible = false;
            // Makes the tree load each unit's date lists, which RefreshLeftAndRightLists reads
            // through selectedOrgUnit.Datelists.
            abteilungenTreeControl.AbsenceOrganisationalUnit_Datelists_IsNeed = true;
            // Enables the SelectedChanged event that Window_Loaded subscribes to.
            abteilungenTreeControl.IsActivatedSelectedChangeUnitEvent = true;

        }


        /// <summary>
        /// Adds each selected left item, which is the same object held in dateListsAll, to the
        /// unit's Datelists; the refresh then rebuilds both display collections from dateListsAll
        /// and the unit, so the unit's Datelists decide the result.
        /// </summary>
        private void MoveFromLeftToRightt()
        {
            if (lstLeft.SelectedItems.Count > 0)
            {
                foreach (Datelist lstItem in lstLeft.SelectedItems)
                {
                    selectedOrgUnit.Datelists.Add(lstItem);
                    dateListsActualInlistLeft.Remove(lstItem);
                }

                RefreshLeftAndRightLists();
                // Records the unit so Save rewrites its stored assignments.
                orgUnitDateListIsChanged.Add(selectedOrgUnit.UnitID);
            }
        }

        /// <summary>
        /// Mirror of MoveFromLeftToRightt: it removes the selected items from the unit's Datelists
        /// and records the unit as changed.
        /// </summary>
        private void MoveFromRighttToLeft()
        {
            if (lstRight.SelectedItems.Count > 0)
            {
                foreach (Datelist lstItem in lstRight.SelectedItems)
                {
                    dateListsActualInlistLeft.Add(lstItem);
                    selectedOrgUnit.Datelists.Remove(lstItem);
                }

                RefreshLeftAndRightLists();
                orgUnitDateListIsChanged.Add(selectedOrgUnit.UnitID);
            }
        }

        /// <summary>
        /// The order matters: marked lists are deleted, then new or edited lists are stored, then
        /// unit assignments are rewritten. Because moved items are shared objects, a new list moved
        /// to unit 5 first gets its id from SetDateList (say 17), and the unit's entry already
        /// carries 17 when the assignment is written.
        /// </summary>
        private void Save()
        {
            // Without the right, the method returns before clearing anything, so
            // isSomethingChanged stays true and closing still prompts.
            if (!_loggedUser.HasAuthorisation(EvroLor.Utils.EnumUtil.Description(Evrolor.Common.Core.UM4Right.notvailableRights)))
            {
                return;
            }

            // Deleted lists were removed from dateListsAll by the delete handler, so the loop
            // below cannot store them again.
            foreach (Datelist delDL in dateListsToDelete)
            {
                Facade.Instance.DeleteDateList(delDL);
            }

            foreach (Datelist dl in dateListsAll)
            {
                bool save = false;

                if (dl.DateListID == 0) //new
                    save = true;

                if (!save)
                {
                    // Linear scan of the edited ids; entries that are not new are stored only when
                    // their id appears here.
                    foreach (int intID in dateListIsChanged)
                    {
                        if (intID == dl.DateListID)
                        {
                            save = true;
                            break;
                        }
                    }
                }

                if (save)
                {
                    dl.DateListID = Facade.Instance.SetDateList(dl);
                }
            }

            // Each touched unit first has all stored assignments cleared, then gets its current
            // in-memory lists written back, except those marked for deletion, which the delete
            // handler left in the unit's Datelists.
            foreach (int intID in orgUnitDateListIsChanged)
            {

                Facade.Instance.ClearOrganisationalUnitDateLists(intID);

                // Looks the unit up by id starting from the tree's root unit.
                foreach (Datelist dl in abteilungenTreeControl._authOrgUnitsVM.FindOrganisationalUnit(intID).Datelists)
                {
                    if (!IsMarkedForDeletion(dl))
                    {
                        Businnes.Facade.Instance.SetDateListToOrganisationalUnit(intID, dl);
                    }
                }
            }

            // Cleared only after the assignment loop, because that loop still needs the deletion
            // marks to skip deleted lists.
            dateListsToDelete.Clear();
            dateListIsChanged.Clear();
            orgUnitDateListIsChanged.Clear();

            // Asks the main window's grid to reload for the TerminLeistenChanged variant so it
            // shows the saved date lists.
            List<ExterneChangedVariant> varListe = new List<ExterneChangedVariant>();
            varListe.Add(ExterneChangedVariant.TerminLeistenChanged);
            GridReloadDispatcher.ReloadFlexGridControl(MainWindow.masterTabUM, ReloadTyp.ExterneEventRefresh, varListe);

            isSomethingChanged = false;
        }


        /// <summary>
        /// Replaces a unit's stored assignments with the given collection, using the same
        /// clear-then-add pattern as Save.
        /// </summary>
        public void SetDateListToOrganisationalUnit(int orgUnitId, DateListCollection dateLists)
        {
            Businnes.Facade.Instance.ClearOrganisationalUnitDateLists(orgUnitId);

            foreach (Datelist dl in dateLists)
            {
                Businnes.Facade.Instance.SetDateListToOrganisationalUnit(orgUnitId, dl);
            }
        }

        /// <summary>
        /// Rebuilds both sides from dateListsAll. With dateListsAll {A(3), B(4), C(0)} and a unit
        /// holding B(4), the right side gets B and the left side gets A and C. Lists in the unit
        /// that are not in dateListsAll appear on neither side.
        /// </summary>
        private void RefreshLeftAndRightLists()
        {
            dateListsActualInlistLeft.Clear();
            dateListsActualInlistRight.Clear();

            // ItemsSource is detached while the collections are refilled and reattached at the end
            // so the lists show the new contents.
            lstRight.ItemsSource = null;
            lstLeft.ItemsSource = null;

            foreach (Datelist dlAll in dateListsAll)
            {
                bool dlIsInRightList = false;

                foreach (Datelist dl in selectedOrgUnit.Datelists)
                {
                    if (dlAll.DateListID == dl.DateListID && dlAll.DateListName == dl.DateListName)
                    {
                        // A match marked for deletion is counted as found but left out of the
                        // right list, so it appears on neither side.
                        if (!IsMarkedForDeletion(dl))
                            dateListsActualInlistRight.Add(dl);

                        dlIsInRightList = true;
                        break;
                    }
                }

                if (!dlIsInRightList)
                {
                    dateListsActualInlistLeft.Add(dlAll);
                }
            }
            
            lstLeft.ItemsSource = dateListsActualInlistLeft;
            lstRight.ItemsSource = dateListsActualInlistRight;
        }

        /// <summary>
        /// Empty body; calling it has no effect.
        /// </summary>
        public void SetAbtAuswahlHierarchisch()
        {
        }

        public void Cheking()
        {
        }

        public void RefreshList()
        {
        }

        #endregion

        #region Controll Events

        /// <summary>
        /// Exceptions from the move are logged and not rethrown. The change flag is set even when
        /// nothing was selected, so closing will prompt.
        /// </summary>
        private void btnRight_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MoveFromLeftToRightt();
                isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnleft_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MoveFromRighttToLeft();
                isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }


        private void lstLeftOneItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                MoveFromLeftToRightt();
                isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void lstRightOneItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                MoveFromRighttToLeft();
                isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// The empty Datelist is handed to the editor dialog. Only if the dialog returns true is
        /// that same object added to dateListsAll, where it shows on the left because no unit holds
        /// it yet.
        /// </summary>
        private void btnNewDateBar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Datelist dl = new Datelist();
                bool isNewDate = true;

                WndTerminleistenBearbeiten wndNewDL = new WndTerminleistenBearbeiten(dl, isNewDate, false);

                // Clearing the lists' selections fires their SelectionChanged handlers, which
                // disable the edit and delete buttons.
                selectedDateBarList.Clear();
                lstLeft.SelectedItems.Clear();
                lstRight.SelectedItems.Clear();

                wndNewDL.Owner = Window.GetWindow(this);
                wndNewDL.ShowDialog();

                if (wndNewDL.DialogResult == true)
                {
                    dateListsAll.Add(dl);
                    RefreshLeftAndRightLists();

                    isSomethingChanged = true;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnEditDateBar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (selectedDateBarList.Count > 0)
                {
                    // The id is read before the selection is cleared, because the clear empties
                    // selectedDateBarList. For an unsaved list this adds 0, which is harmless
                    // since Save stores id 0 anyway.
                    int dateListID = selectedDateBarList[0].DateListID;
                    bool isNewDate = false;

                    WndTerminleistenBearbeiten wndEditDL = new WndTerminleistenBearbeiten(selectedDateBarList[0], isNewDate, false);

                    selectedDateBarList.Clear();
                    lstLeft.SelectedItems.Clear();
                    lstRight.SelectedItems.Clear();

                    wndEditDL.Owner = Window.GetWindow(this);
                    wndEditDL.ShowDialog();

                    if (wndEditDL.DialogResult == true)
                    {
                        RefreshLeftAndRightLists();
                        dateListIsChanged.Add(dateListID);

                        // Keeps an earlier change flag and adds the dialog's own flag.
                        isSomethingChanged = isSomethingChanged || wndEditDL.isSomethingChanged;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Deletes whatever is selected on either side. The lists leave dateListsAll at once, but
        /// the database delete waits for Save.
        /// </summary>
        private void btnDeleteDateBar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (Datelist dl in selectedDateBarList)
                {
                    dateListsAll.Remove(dl);
                    dateListsToDelete.Add(dl);
                }

                selectedDateBarList.Clear();
                RefreshLeftAndRightLists();

                isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }        

        private void btnImportiCal_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses the Windows Forms file dialog; the chosen file is parsed by Facade into one
                // Datelist, which is added like a new list.
                System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
                ofd.Filter = "iCalendar|*.ics;*.ical;*.ifb;*.icalendar";
                ofd.Multiselect = false;

                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Datelist dl = Businnes.Facade.Instance.importUserDefinedICal(new System.IO.FileInfo(ofd.FileName));
                    dateListsAll.Add(dl);
                    RefreshLeftAndRightLists();
                    isSomethingChanged = true;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// The download window's owner is this window's owner, not this window. Every list it
        /// returns is added to dateListsAll.
        /// </summary>
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WndFerienImport wndFerienImport = new WndFerienImport();
                wndFerienImport.Owner = Owner;
                wndFerienImport.ShowDialog();

                if (wndFerienImport.dateListCollection != null)
                {
                    foreach (Datelist dl in wndFerienImport.dateListCollection)
                    {
                        dateListsAll.Add(dl);
                    }

                    RefreshLeftAndRightLists();
                    isSomethingChanged = true;
                }
            }

            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves and keeps the window open.
        /// </summary>
        private void btnUebernehmen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Save();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// If Save completes, the flag is false and Window_Closing does not prompt. If Save throws,
        /// Close is skipped and the window stays open.
        /// </summary>
        private void btnSpeichern_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Save();
                this.Close();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        #endregion

        #region Funktionen

        /// <summary>
        /// dateListsAll must be loaded and selectedOrgUnit set before the refresh, which reads
        /// both.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {


            try
            {
                if (abteilungenTreeControl != null)
                {
                    abteilungenTreeControl.SelectedChanged += abteilungenTreeControl_SelectedChanged;
                }
                dateListsAll = Businnes.Facade.Instance.GetUserDefinedDateLists();

                // Selects the tree's root unit and shows its assignments first.
                abteilungenTreeControl._authOrgUnitsVM.IsSelected = true;
                selectedOrgUnit = abteilungenTreeControl._authOrgUnitsVM;
                RefreshLeftAndRightLists();

                // Adjusts the window's layout for small screens.
                WpfScreen.SettingToSmallScreen(this);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        public void abteilungenTreeControl_SelectedChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // The tree passes the newly selected unit as the sender; any other sender type
                // fails the cast and is logged.
                selectedOrgUnit = (OrgUnitVM)sender;
                RefreshLeftAndRightLists();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void lstLeft_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The other list's handler is detached while its selection is cleared. Otherwise
                // that clear would run lstRight_SelectionChanged, which would clear this list's
                // selection again, so selections on the two sides stay mutually exclusive.
                lstRight.SelectionChanged -= new SelectionChangedEventHandler(lstRight_SelectionChanged);

                lstRight.SelectedItems.Clear();
                lstRight.SelectionChanged += new SelectionChangedEventHandler(lstRight_SelectionChanged);

                selectedDateBarList.Clear();

                foreach (Datelist lstItem in lstLeft.SelectedItems)
                {
                    selectedDateBarList.Add(lstItem);
                }

                // Edit and delete are enabled only while at least one list is selected.
                if (selectedDateBarList.Count > 0)
                {
                    btnEditDateBar.IsEnabled = true;
                    btnDeleteDateBar.IsEnabled = true;
                }
                else
                {
                    btnEditDateBar.IsEnabled = false;
                    btnDeleteDateBar.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Mirror of lstLeft_SelectionChanged with the two lists swapped.
        /// </summary>
        private void lstRight_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                lstLeft.SelectionChanged -= new SelectionChangedEventHandler(lstLeft_SelectionChanged);

                lstLeft.SelectedItems.Clear();
                lstLeft.SelectionChanged += new SelectionChangedEventHandler(lstLeft_SelectionChanged);

                selectedDateBarList.Clear();

                foreach (Datelist lstItem in lstRight.SelectedItems)
                {
                    selectedDateBarList.Add(lstItem);
                }

                if (selectedDateBarList.Count > 0)
                {
                    btnEditDateBar.IsEnabled = true;
                    btnDeleteDateBar.IsEnabled = true;
                }
                else
                {
                    btnEditDateBar.IsEnabled = false;
                    btnDeleteDateBar.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// With no pending changes the window closes without asking. Yes saves and closes, No
        /// discards in-memory changes and closes, and Cancel keeps the window open.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (isSomethingChanged == true)
                {
                    MessageBoxResult dialogResult = MessageBox.Show(SuiteI18N.Res("MsgAenderungenSpeichern"), SuiteI18N.Res("UMTitleSuite"),
                                                         MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                    if (dialogResult == MessageBoxResult.Yes)
                    {
                        Save();
                        DialogResult = true;
                        e.Cancel = false;
                    }
                    else if (dialogResult == MessageBoxResult.No)
                        e.Cancel = false;
                    else if (dialogResult == MessageBoxResult.Cancel)
                        e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        #endregion

        /// <summary>
        /// Empty handler; checked-unit changes have no effect in this window.
        /// </summary>
        public void abteilungenTreeControl_CheckedUnitChanged(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Empty handler; the hierarchical check result has no effect in this window.
        /// </summary>
        public void abteilungenTreeControl_HierarchicalCheckIsFinished(object sender, RoutedEventArgs e)
        {

        }
    }
}
