/*
 * Shows one employee's overtime for a chosen year in a dialog: a four-row summary plus three lists
 * of overtime made, overtime taken and hand-booked entries, all fetched through Facade.Instance.
 * Window_Loaded runs the setup in a fixed order (title, permission check, year combo, summary
 * rows, data load, list binding). After that, the year combo, the refresh button and each saving
 * edit action reload the summary and the lists from the shared selectedYear field. Properties,
 * edit, remove and add are routed commands whose CanExecute handlers read four cached flags, which
 * SedEnableOfButtons recomputes from the permission result, the active tab and the list selection.
 * Adding or removing an entry also asks the main window to reload its grid, and each list keeps
 * its own sort column and adorner for header-click sorting.
 */
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.Core;
using QuavaTor.DataFlexGrid;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndOvertimeDetails.xaml
    /// </summary>
    public partial class WndOvertimeDetails : Window
    {
        #region Varibles
        /// <summary>
        /// Taken from Application.Current.MainWindow with an as-cast, so it is null when the main
        /// window is some other type; FlexGridRefresh reads masterTabUM from it.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Year that every date range in this window is built from; it starts as the constructor
        /// argument and is overwritten by each change of the year combo.
        /// </summary>
        private int selectedYear;
        private Mitarbeiter mitarbeiter;

        /// <summary>
        /// Holds four summary rows once BuildYearOverViewListView has run; UpdateYearOverView
        /// addresses them by index 0 to 3.
        /// </summary>
        private List<OverTimeOverviewItem> overviewOverTimeList = new List<OverTimeOverviewItem>();
        /// <summary>
        /// Years offered in cboJahr, as returned by GetUsersYearsList for the employee.
        /// </summary>
        List<int> yahresList = new List<int>();

        /// <summary>
        /// Cached enable states for the four routed commands; SedEnableOfButtons writes them and
        /// the CanExecute handlers only read them.
        /// </summary>
        private Boolean overtimeDetailsPropertisCanExecute = false;
        private Boolean overtimeDetailsEditCanExecute = false;
        private Boolean overtimeDetailsRemoveCanExecute = false;
        private Boolean overtimeDetailsAddCanExecute = false;

        /// <summary>
        /// Result of MayEditOvertime, computed once in Window_Loaded; it gates both the command
        /// flags and the double-click action.
        /// </summary>
        private Boolean mayEditOvertime = false;

        /// <summary>
        /// Observable, so Clear and Add in FillLists update the bound list views in place without
        /// resetting ItemsSource.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<CalendarEntry> listOvertimeMade =
            new System.Collections.ObjectModel.ObservableCollection<CalendarEntry>();

        private System.Collections.ObjectModel.ObservableCollection<CalendarEntry> listOvertimeTaken =
            new System.Collections.ObjectModel.ObservableCollection<CalendarEntry>();

        /// <summary>
        /// Receives every shown entry whose type is not visible in the app, whatever its CalClass.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<CalendarEntry> listManOvertime =
            new System.Collections.ObjectModel.ObservableCollection<CalendarEntry>();


        //Sortirung
        private GridViewColumnHeader lstYearOverViewSortCol = null;
        /// <summary>
        /// Each list keeps the header it was last sorted by and the adorner drawn on it, so the
        /// next click can remove the old arrow and decide whether to flip the direction.
        /// </summary>
        private SortAdorner lstYearOverViewSortAdorner = null;

        private GridViewColumnHeader lstOvertimeMadeSortCol = null;
        private SortAdorner lstOvertimeMadeSortAdorner = null;

        private GridViewColumnHeader lstOvertimeTakenSortCol = null;
        private SortAdorner lstOvertimeTakenSortAdorner = null;

        private GridViewColumnHeader lstManOvertimeSortCol = null;
        private SortAdorner lstManOvertimeSortAdorner = null;

        #endregion Varibles


        /// <summary>
        /// Only stores inputs and loads the employee; nothing reaches the controls until
        /// Window_Loaded, whose title, permission and data steps all read fields of mitarbeiter.
        /// </summary>
        public WndOvertimeDetails(ulong mitarbeiterId, Int32 selectedYear)
        {
            InitializeComponent();
            this.mainWindow = Application.Current.MainWindow as MainWindow;
            this.mitarbeiter = Facade.Instance.GetMitarbeiter(mitarbeiterId, false, false, false);
            this.selectedYear = selectedYear;
        }

        #region Init Functions
        private void SetTitle()
        {
            // The resource text is used as a format string whose {0} receives the employee's full
            // name.
            this.Title = String.Format(SuiteI18N.Res("DialogOvertimeDetailsTitle",null), mitarbeiter.FullName);
        }

        private void YearsFill()
        {
            this.yahresList = Facade.Instance.GetUsersYearsList(mitarbeiter.ID);
            // The combo is bound to the same list instance kept in yahresList.
            this.cboJahr.ItemsSource = this.yahresList;

            Boolean selectedIsSet = false;

            if (this.yahresList.Count==0)
            {
                // With no years the combo stays empty and SelectedItem stays null, so
                // UpdateYearOverView later returns early; selectedYear keeps the constructor
                // value.
                return;
            }

            // The requested year is kept only when it is positive and present in the list;
            // otherwise the last list entry is selected, e.g. three years and a requested 0 give
            // SelectedIndex 2.
            if(this.selectedYear > 0 && this.yahresList.Contains(this.selectedYear))
            {
                // Setting the selection raises SelectionChanged; if cboJahr_SelectionChanged is
                // attached, it already updates selectedYear and loads data here, and its summary
                // part returns early because the four rows are not built yet.
                this.cboJahr.SelectedItem = this.selectedYear;
                selectedIsSet = true;
            }

            if (!selectedIsSet)
            {
                // Count-1 picks the last entry in whatever order GetUsersYearsList returns.
                this.cboJahr.SelectedIndex = this.yahresList.Count-1;
            }
        }

        private void BuildYearOverViewListView()
        {
            // Row order matters: UpdateYearOverView writes the previous-year carry-over to index
            // 0, overtime made to 1, overtime taken to 2 and the resulting balance to 3.
            OverTimeOverviewItem row1 = new OverTimeOverviewItem(SuiteI18N.Res("DialogOvertimeDetailsTab1ListItem1",null));
            OverTimeOverviewItem row2 = new OverTimeOverviewItem(SuiteI18N.Res("DialogOvertimeDetailsTab1ListItem2",null));
            OverTimeOverviewItem row3 = new OverTimeOverviewItem(SuiteI18N.Res("DialogOvertimeDetailsTab1ListItem3",null));
            OverTimeOverviewItem row4 = new OverTimeOverviewItem(SuiteI18N.Res("DialogOvertimeDetailsTab1ListItem4",null));

            // Rows are appended, so each call adds four more; Window_Loaded calls this once.
            overviewOverTimeList.Add(row1);
            overviewOverTimeList.Add(row2);
            overviewOverTimeList.Add(row3);
            overviewOverTimeList.Add(row4);

            this.lstYearOverView.ItemsSource=this.overviewOverTimeList;
        }
        #endregion Functions

        #region Update and Fill Functions
        //ListView für Year Overview
        private void UpdateYearOverView()
        {
            // Guards against an empty year combo, a missing employee, and calls made before the
            // four rows exist, such as the one raised during YearsFill.
            if(this.cboJahr.SelectedItem==null || mitarbeiter == null || this.overviewOverTimeList.Count < 4)
            {
                return;
            }

            // The range covers the whole selected year, from midnight at its start to 23:59:59 on
            // its last day.
            DateTime start = new DateTime(this.selectedYear, 1, 1);
            DateTime end = new DateTime(this.selectedYear, 12, 31, 23, 59, 59);

            // The carry-over from the previous year comes from its own facade call and is shown
            // unrounded.
            decimal time_left_of_prev_year_hours = Facade.Instance.GetOverTimeLeaveOfPrevYearInHours(this.mitarbeiter.ID, this.selectedYear);

            CalendarEntryList list = Facade.Instance.GetOvertimeEntriesOfUser(mitarbeiter.AbsUser, start, end);

            this.overviewOverTimeList[0].Hours = time_left_of_prev_year_hours;
            // Made and taken are the year's sums from the entry list, each rounded to two places.
            this.overviewOverTimeList[1].Hours = Math.Round(list.OvertimeMadeInHours, 2);
            this.overviewOverTimeList[2].Hours = Math.Round(list.OvertimeTakenInHours, 2);
            // The balance is the carry-over plus the year's total, rounded to two places with
            // decimal Math.Round's default to-even rule: 5.5 plus 3.125 gives 8.625, shown as
            // 8.62.
            this.overviewOverTimeList[3].Hours = Math.Round(time_left_of_prev_year_hours + list.TotalOvertimeInHours, 2);
        }

        private void FillLists()
        {
            // Cleared first so a reload replaces rather than appends, while the same collections
            // stay bound to the list views.
            this.listOvertimeMade.Clear();
            this.listOvertimeTaken.Clear();
            this.listManOvertime.Clear();

            DateTime start = new DateTime(this.selectedYear, 1, 1);
            DateTime end = new DateTime(this.selectedYear, 12, 31, 23, 59, 59);

            // Same query and range as UpdateYearOverView; the returned CalendarEntryList is used
            // here as a List<CalendarEntry>.
            List<CalendarEntry> overtimeList = Facade.Instance.GetOvertimeEntriesOfUser(mitarbeiter.AbsUser, start, end);

            foreach(CalendarEntry entry in overtimeList)
            {
                CalendarEntryChange lastEntryChange = entry.ChangeEntries[entry.ChangeEntries.Count-1];

                // Only entries in status APPROVAL or CANCELAPPLICATION are shown; every other
                // status is skipped in all three lists.
                if(entry.ActualStatus=="APPROVAL" || entry.ActualStatus == "CANCELAPPLICATION")
                {
                    if(entry.Type.VisibleInApp)
                    {
                        // A visible entry whose CalClass is neither OVERTIME_MADE nor
                        // OVERTIME_TAKEN lands in no list.
                        switch (entry.Type.CalClass)
                        {
                            case "OVERTIME_MADE":
                                this.listOvertimeMade.Add(entry);
                                break;
                            case "OVERTIME_TAKEN":
                                this.listOvertimeTaken.Add(entry);
                                break;
                        }
                        
                    }
                    else
                    {
                        // The entries not visible in the app are the ones booked by hand.
                        this.listManOvertime.Add(entry);
                    }
                }
            }
        }

        #endregion Functions

        #region Entrys Actions
        /// <summary>
        /// Returns the selected item of the list on the active tab, or null when the overview tab
        /// is active or nothing is selected there; each action method returns early on that null.
        /// </summary>
        private CalendarEntry GetSelectedEntry()
        {
            CalendarEntry entry = null;

            if(!this.tabOverview.IsSelected)
            {
                if (this.tabMade.IsSelected)
                {
                    if (this.lstOvertimeMade.SelectedItem != null)
                    {
                        entry = (CalendarEntry)lstOvertimeMade.SelectedItem;
                    }
                }
                else if (this.tabTaken.IsSelected)
                {
                    if (this.lstOvertimeTaken.SelectedItem != null)
                    {
                        entry = (CalendarEntry)lstOvertimeTaken.SelectedItem;
                    }
                }
                else if (this.tabManual.IsSelected)
                {
                    if (this.lstManOvertime.SelectedItem != null)
                    {
                        entry = (CalendarEntry)lstManOvertime.SelectedItem;
                    }
                }
            }
            return entry;
        }

        private void SedEnableOfButtons()
        {
            // All four flags are reset first so that switching tabs or losing the selection
            // disables what was enabled before.
            this.overtimeDetailsPropertisCanExecute = false;
            this.overtimeDetailsEditCanExecute = false;
            this.overtimeDetailsRemoveCanExecute = false;
            this.overtimeDetailsAddCanExecute = false;

            // Without edit permission every command stays disabled, on every tab.
            if(!this.mayEditOvertime)
            {
                return;
            }

            if (!this.tabOverview.IsSelected)
            {
                if (this.tabMade.IsSelected)
                {
                    if(this.lstOvertimeMade.SelectedItem!=null)
                    {
                        this.overtimeDetailsPropertisCanExecute = true;
                        this.overtimeDetailsEditCanExecute = true;
                        this.overtimeDetailsRemoveCanExecute = true;
                    }
                    
                }
                else if (this.tabTaken.IsSelected)
                {
                    if (this.lstOvertimeTaken.SelectedItem != null)
                    {
                        this.overtimeDetailsPropertisCanExecute = true;
                        this.overtimeDetailsEditCanExecute = true;
                        this.overtimeDetailsRemoveCanExecute = true;
                    }
                    
                }
                else if (this.tabManual.IsSelected)
                {
                    if (this.lstManOvertime.SelectedItem != null)
                    {
                        this.overtimeDetailsPropertisCanExecute = true;
                        this.overtimeDetailsEditCanExecute = true;
                        this.overtimeDetailsRemoveCanExecute = true;
                    }
                    // Add is offered only on the manual tab and needs no selection, since it
                    // creates a new hand-booked entry.
                    this.overtimeDetailsAddCanExecute = true;
                }
            }
        }

        /// <summary>
        /// Checks the logged-in user in this order: a user ID of 0 grants everything. Otherwise any
        /// of three rights grants it: editing all overtime entries; editing one's own, when the
        /// user is this employee; or editing those of the organisation, when both share an OrgUnit
        /// ID. A negative ID, or none of these rights, returns false.
        /// </summary>
        private Boolean MayEditOvertime()
        {
            if (Facade.Instance.GetLoggedUser().ID == 0) //Login not Active
            {
                return true;
            }

            if (Facade.Instance.GetLoggedUser().ID > 0)
            {
                if (Facade.Instance.GetLoggedUser().HasAuthorisation(UM4Right.ZE_Edit_All_Overtime_Entrys.Description()))
                {
                    return true;
                }
                else if(Facade.Instance.GetLoggedUser().ID == mitarbeiter.ID && Facade.Instance.GetLoggedUser().HasAuthorisation(UM4Right.ZE_Edit_Own_Overtime_Entrys.Description()))
                {
                    return true;
                }
                else if (Facade.Instance.GetLoggedUser().OrgUnit.ID == mitarbeiter.OrgUnit.ID && Facade.Instance.GetLoggedUser().HasAuthorisation(UM4Right.ZE_Edit_Overtime_Entrys_From_Organizations.Description()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Opens the properties dialog for the entry ID; nothing is reloaded afterwards, so this
        /// path leaves the lists as they are.
        /// </summary>
        private void EntryPropertiesShow(CalendarEntry entry)
        {
            if(entry == null)
            {
                return;
            }

            WndEntryProperties wndEntryProperties = new WndEntryProperties(entry.ID);
            wndEntryProperties.Owner = Window.GetWindow(this);
            // ShowDialog blocks until the properties window closes; Owner keeps it in front of
            // this dialog.
            wndEntryProperties.ShowDialog();
        }

        private void CalendarEntryEditShow(CalendarEntry entry)
        {
            Boolean isSaved = false;

            if(entry == null)
            {
                return;
            }

            // The dialog depends on the tab: made and taken entries open the general calendar
            // entry editor, hand-booked ones the manual overtime dialog tied to this employee.
            if (this.tabMade.IsSelected || tabTaken.IsSelected)
            {
                WndCalendarEntry wndCalendarEntry = new WndCalendarEntry(entry.ID, EdityTyp.Entry);
                wndCalendarEntry.Owner = Window.GetWindow(this);
                wndCalendarEntry.ShowDialog();
                // isSaved is read after ShowDialog returns, that is, once the editor has closed.
                isSaved = wndCalendarEntry.isSaved;
            }
            else if (this.tabManual.IsSelected)
            {
                WndManualOvertime wndManOvertime = new WndManualOvertime(this.mitarbeiter.ID, entry.ID);
                wndManOvertime.Owner = Window.GetWindow(this);
                wndManOvertime.ShowDialog();
                isSaved = wndManOvertime.isSaved;
            }

            // Data is reloaded only when the dialog reports a save; cancelling leaves the lists
            // and their selection untouched.
            if(isSaved)
            {
                this.UpdateYearOverView();
                this.FillLists();
            }
        }

        private void CalendarEntryAddShow()
        {
            // The constructor without an entry ID opens the dialog for a new hand-booked entry of
            // this employee.
            WndManualOvertime wndManOvertime = new WndManualOvertime(this.mitarbeiter.ID);
            wndManOvertime.Owner = Window.GetWindow(this);
            wndManOvertime.ShowDialog();
            if (wndManOvertime.isSaved)
            {
                this.UpdateYearOverView();
                this.FillLists();
                // After a save the main window grid is reloaded as well, so it reflects the new
                // entry.
                this.FlexGridRefresh();
            }
        }

        private void CalendarEntryRemove(CalendarEntry entry)
        {
            if(entry == null)
            {
                return;
            }
            // Deletion happens only after a Yes in the confirmation box; No leaves everything
            // unchanged.
            if (MessageBox.Show(SuiteI18N.Res("DialogOvertimeDetailsLoeschenMsg", null), SuiteI18N.Res("UMTitleSuite", null), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Deleted by ID through the facade, then the summary, the lists and the main
                // window grid are reloaded in that order.
                Facade.Instance.DeleteCalendarEntry(entry.ID);
                this.UpdateYearOverView();
                this.FillLists();
                this.FlexGridRefresh();
            }
        }
        #endregion Entrys Actions

        /// <summary>
        /// Asks GridReloadDispatcher to reload the masterTabUM control of the main window as an
        /// external-event refresh covering the All variant.
        /// </summary>
        private void FlexGridRefresh()
        {
            List<ExterneChangedVariant> eventVariantList = new List<ExterneChangedVariant>();
            eventVariantList.Add(ExterneChangedVariant.All);
            GridReloadDispatcher.ReloadFlexGridControl(this.mainWindow.masterTabUM, ReloadTyp.ExterneEventRefresh, eventVariantList, null);
        }

        #region Events

        /// <summary>
        /// Order matters: the title and permission steps need mitarbeiter, the year combo sets
        /// selectedYear before the data calls, the summary rows must exist before
        /// UpdateYearOverView fills them, and the lists are bound after FillLists. Any exception
        /// stops the remaining steps and is only logged, leaving the window open.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                SetTitle();
                // Computed before any command flag is set, because SedEnableOfButtons reads it.
                this.mayEditOvertime = MayEditOvertime();
                YearsFill();
                BuildYearOverViewListView();
                UpdateYearOverView();
                FillLists();

                this.lstOvertimeMade.ItemsSource=this.listOvertimeMade;
                this.lstOvertimeTaken.ItemsSource = this.listOvertimeTaken;
                this.lstManOvertime.ItemsSource = this.listManOvertime;

                WpfScreen.SettingToSmallScreen(this);
            }
            catch (Exception error)
            {
                AppLogManager.Error(error);
            }
        }

        #region Buttons
        //Schliessen des Dialog
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception error)
            {
                AppLogManager.Error(error);
            }
        }
        #endregion Buttons

        //ListView für Year Overview Sortierung
        private void lstYearOverView_Header_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A click on the column already sorted ascending flips it to descending; any other
                // click sorts ascending. Clicks on A, A, A give ascending, descending, ascending,
                // and a click on B then gives ascending.
                ListSortDirection sortDir = ListSortDirection.Ascending;

                GridViewColumnHeader headerClicked = sender as GridViewColumnHeader;
                // The header's Tag holds the property name to sort by; a header without a Tag
                // throws here and the catch only logs it.
                string sortBy = headerClicked.Tag.ToString();

                if (this.lstYearOverViewSortCol != null)
                {
                    // The old arrow is removed before a new adorner is created, so only one header
                    // of this list shows a sort arrow.
                    AdornerLayer.GetAdornerLayer(this.lstYearOverViewSortCol).Remove(this.lstYearOverViewSortAdorner);
                }

                sortDir = ListSortDirection.Ascending;
                // Compared before lstYearOverViewSortCol is overwritten; the adorner stores the
                // direction last applied to that header.
                if (this.lstYearOverViewSortCol == headerClicked && this.lstYearOverViewSortAdorner.Direction == sortDir)
                {
                    sortDir = ListSortDirection.Descending;
                }

                this.lstYearOverViewSortCol = headerClicked;
                this.lstYearOverViewSortAdorner = new SortAdorner(this.lstYearOverViewSortCol, sortDir);
                AdornerLayer.GetAdornerLayer(this.lstYearOverViewSortCol).Add(this.lstYearOverViewSortAdorner);

                this.SortinglstYearOverView(sortDir, sortBy);
            }
            catch (Exception error)
            {
                AppLogManager.Error(error);
            }
        }

        private void SortinglstYearOverView(ListSortDirection sortDir, String sortBy)
        {
            // Clearing first keeps a single sort key, so the newest column replaces the previous
            // one instead of becoming a secondary sort.
            this.lstYearOverView.Items.SortDescriptions.Clear();

            // Datenquelle nach einer Spalte sortieren.
            this.lstYearOverView.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }

        //ListView für Overtime Made Sortierung
        private void lstOvertimeMade_Header_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListSortDirection sortDir = ListSortDirection.Ascending;

                GridViewColumnHeader headerClicked = sender as GridViewColumnHeader;
                string sortBy = headerClicked.Tag.ToString();

                if (this.lstOvertimeMadeSortCol != null)
                {
                    AdornerLayer.GetAdornerLayer(this.lstOvertimeMadeSortCol).Remove(this.lstOvertimeMadeSortAdorner);
                }

                sortDir = ListSortDirection.Ascending;
                // Same toggle rule as the year overview: only a repeat click on an ascending
                // column turns it descending.
                if (this.lstOvertimeMadeSortCol == headerClicked && this.lstOvertimeMadeSortAdorner.Direction == sortDir)
                {
                    sortDir = ListSortDirection.Descending;
                }

                this.lstOvertimeMadeSortCol = headerClicked;
                this.lstOvertimeMadeSortAdorner = new SortAdorner(this.lstOvertimeMadeSortCol, sortDir);
                AdornerLayer.GetAdornerLayer(this.lstOvertimeMadeSortCol).Add(this.lstOvertimeMadeSortAdorner);

                this.SortinglstOvertimeMade(sortDir, sortBy);
            }
            catch (Exception error)
            {
                AppLogManager.Error(error);
            }
        }

        /// <summary>
        /// Sorts the view over listOvertimeMade, not the collection itself, so the sort still
        /// applies after FillLists clears and refills it.
        /// </summary>
        private void SortinglstOvertimeMade(ListSortDirection sortDir, String sortBy)
        {
            this.lstOvertimeMade.Items.SortDescriptions.Clear();

            // Datenquelle nach einer Spalte sortieren.
            this.lstOvertimeMade.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }

        //ListView für Overtime Taken Sortierung
        private void lstOvertimeTaken_Header_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListSortDirection sortDir = ListSortDirection.Ascending;

                GridViewColumnHeader headerClicked = sender as GridViewColumnHeader;
                string sortBy = headerClicked.Tag.ToString();

                if (this.lstOvertimeTakenSortCol != null)
                {
                    AdornerLayer.GetAdornerLayer(this.lstOvertimeTakenSortCol).Remove(this.lstOvertimeTakenSortAdorner);
                }

                sortDir = ListSortDirection.Ascending;
                // Same toggle rule: only a repeat click on the header currently sorted ascending
                // gives descending.
                if (this.lstOvertimeTakenSortCol == headerClicked && this.lstOvertimeTakenSortAdorner.Direction == sortDir)
                {
                    sortDir = ListSortDirection.Descending;
                }

                this.lstOvertimeTakenSortCol = headerClicked;
                this.lstOvertimeTakenSortAdorner = new SortAdorner(this.lstOvertimeTakenSortCol, sortDir);
                AdornerLayer.GetAdornerLayer(this.lstOvertimeTakenSortCol).Add(this.lstOvertimeTakenSortAdorner);

                this.SortinglstOvertimeTaken(sortDir, sortBy);
            }
            catch (Exception error)
            {
                AppLogManager.Error(error);
            }
        }

        /// <summary>
        /// Replaces any earlier sort of the taken list with this single column.
        /// </summary>
        private void SortinglstOvertimeTaken(ListSortDirection sortDir, String sortBy)
        {
            this.lstOvertimeTaken.Items.SortDescriptions.Clear();

            // Datenquelle nach einer Spalte sortieren.
            this.lstOvertimeTaken.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }

        //ListView für Overtime Manual Entry Sortierung
        private void lstManOvertime_Header_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListSortDirection sortDir = ListSortDirection.Ascending;

                GridViewColumnHeader headerClicked = sender as GridViewColumnHeader;
                string sortBy = headerClicked.Tag.ToString();

                if (this.lstManOvertimeSortCol != null)
                {
                    AdornerLayer.GetAdornerLayer(this.lstManOvertimeSortCol).Remove(this.lstManOvertimeSortAdorner);
                }

                sortDir = ListSortDirection.Ascending;
                // Same toggle rule: only a repeat click on the header currently sorted ascending
                // gives descending.
                if (this.lstManOvertimeSortCol == headerClicked && this.lstManOvertimeSortAdorner.Direction == sortDir)
                {
                    sortDir = ListSortDirection.Descending;
                }

                this.lstManOvertimeSortCol = headerClicked;
                this.lstManOvertimeSortAdorner = new SortAdorner(this.lstManOvertimeSortCol, sortDir);
                AdornerLayer.GetAdornerLayer(this.lstManOvertimeSortCol).Add(this.lstManOvertimeSortAdorner);

                this.SortinglstManOvertime(sortDir, sortBy);
            }
            catch (Exception error)
            {
                AppLogManager.Error(error);
            }
        }

        /// <summary>
        /// Replaces any earlier sort of the manual list with this single column.
        /// </summary>
        private void SortinglstManOvertime(ListSortDirection sortDir, String sortBy)
        {
            this.lstManOvertime.Items.SortDescriptions.Clear();

            // Datenquelle nach einer Spalte sortieren.
            this.lstManOvertime.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reloads both views from the facade for the current selectedYear; the main window
                // grid is not touched here.
                this.UpdateYearOverView();
                this.FillLists();
            }
            catch (Exception error)
            {
                AppLogManager.Error(error);
            }
        }

        private void cboJahr_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Unboxes the selected int; selectedYear has to be updated before the reloads,
                // which build their ranges from it. A cleared selection makes the cast throw, and
                // the error is only logged.
                this.selectedYear = (Int32)this.cboJahr.SelectedItem;
                this.UpdateYearOverView();
                this.FillLists();
            }
            catch (Exception error)
            {
                AppLogManager.Error(error);
            }
        }

        private void ListViev_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Double-click needs the same permission as the commands but does not consult the
                // flags; on the overview tab it finds no entry and does nothing.
                if (!this.mayEditOvertime)
                {
                    return;
                }

                CalendarEntry entry = GetSelectedEntry();
                this.EntryPropertiesShow(entry);
            }
            catch (Exception error)
            {
                AppLogManager.Error(error);
            }
        }

        #region Commands
        private void OvertimeDetailsPropertis_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // The CanExecute handlers only read cached flags, which keeps them cheap when WPF
                // re-queries the commands.
                e.CanExecute = this.overtimeDetailsPropertisCanExecute;
            }
            catch (Exception error)
            {
                AppLogManager.Error(error);
            }
        }

        private void OvertimeDetailsPropertis_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var entry = GetSelectedEntry();
                EntryPropertiesShow(entry);
            }
            catch (Exception error)
            {
                AppLogManager.Error(error);
            }
        }

        private void OvertimeDetailsEdit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = this.overtimeDetailsEditCanExecute;
            }
            catch (Exception error)
            {
                AppLogManager.Error(error);
            }
        }

        private void OvertimeDetailsEdit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var entry = GetSelectedEntry();
                CalendarEntryEditShow(entry);
            }
            catch (Exception error)
            {
                AppLogManager.Error(error);
            }
        }

        private void OvertimeDetailsRemove_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = this.overtimeDetailsRemoveCanExecute;
            }
            catch (Exception error)
            {
                AppLogManager.Error(error);
            }
        }

        private void OvertimeDetailsRemove_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var entry = GetSelectedEntry();
                CalendarEntryRemove(entry);
            }
            catch (Exception error)
            {
                AppLogManager.Error(error);
            }
        }

        private void OvertimeDetailsAdd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = this.overtimeDetailsAddCanExecute;
            }
            catch (Exception error)
            {
                AppLogManager.Error(error);
            }
        }

        private void OvertimeDetailsAdd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Add takes no selection; it always opens the dialog for a new manual entry.
                CalendarEntryAddShow();
            }
            catch (Exception error)
            {
                AppLogManager.Error(error);
            }
        }
        #endregion Commands

        private void tcEntryOverView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectionChanged is a bubbling routed event, so if this handler sits on the tab
                // control, selection changes in the list views inside it also recompute the flags.
                this.SedEnableOfButtons();
            }
            catch (Exception error)
            {
                AppLogManager.Error(error);
            }
        }
        #endregion Events
    }
}
