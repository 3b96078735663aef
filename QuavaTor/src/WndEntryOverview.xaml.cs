/*
 * Builds a window that shows one employee's calendar data for a chosen date range: all entries,
 * open requests, totals per entry type, remaining leave per year, overtime and substitutions. A
 * constructor resolves the employee and their settings, and Window_Loaded sets the date pickers to
 * a full calendar year before filling the tabs. Reload drops the cached entry list and refills the
 * tabs in a fixed order, then LoadSubstitutions runs, reading the user's ActualCalendarEntries
 * that LoadTotals filled. Each tab is a ListView over a private List; column header clicks sort
 * it, and edit dialogs trigger a Reload when they report a save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using QuavaTor.Core;
using QuavaTor.DataFlexGrid;
using QuavaTor.MWTabs;
using System.Windows.Controls;
using Evrolor.Common.Core;
using System.Windows.Documents;
using QuavaTor.Businnes;
using System.Windows.Input;
using Evrolor.WPF.Controls;
using Evrolor.Suite.Core;
using System.Linq;

namespace QuavaTor
{
    /// <summary>
    /// Interaction logic for WndEntryOverview.xaml
    /// </summary>
    public partial class WndEntryOverview : Window, INotifyPropertyChanged
    {
        #region Attribute

        /// <summary>
        /// Main application window, used for its LCID when formatting the range header, for
        /// EntryStartDate in the FlexGrid constructor and for masterTabUM when refreshing the grid
        /// after an edit.
        /// </summary>
        private MainWindow mainWindow = null;
        private DateTime startDate;
        private DateTime endDate;
        /// <summary>
        /// Year the window is centred on; it sets the default date range, is replaced when a
        /// remaining-leave row is selected, and is passed to the overtime and leave-details
        /// dialogs.
        /// </summary>
        private int year;
        internal Evrolor.Zeiterfassung.Data.Mitarbeiter mitarbeiter = null;
        internal Evrolor.Zeiterfassung.Data.Einstellungen.MitarbeiterEinstellungen userEinstellungen = null;
        /// <summary>
        /// Read anew on every access, so it always reflects the current mitarbeiter; the getter
        /// needs mitarbeiter to be set, which both constructors do.
        /// </summary>
        private AbsenceUser user { get { return mitarbeiter.AbsUser; } }
        /// <summary>
        /// Cache behind EntryListOfUser; null means the entries must be fetched again for the
        /// current picker range.
        /// </summary>
        private CalendarEntryList entryListOfUser = null;
        /// <summary>
        /// Each list keeps the header it was last sorted by and the adorner drawn on it, so the
        /// next click can remove the old arrow and decide the direction.
        /// </summary>
        private GridViewColumnHeader lstCurrentViewSortCol = null;
        private SortAdorner lstCurrentViewSortAdorner = null;
        private GridViewColumnHeader lstEntriesViewSortCol = null;
        private SortAdorner lstEntriesViewSortAdorner = null;
        private GridViewColumnHeader lstTotalsViewSortCol = null;
        private SortAdorner lstTotalsViewSortAdorner = null;
        private GridViewColumnHeader lstRemainingLeaveViewSortCol = null;
        private SortAdorner lstRemainingLeaveViewSortAdorner = null;
        private GridViewColumnHeader lstvSubstitutionsViewSortCol = null;
        private SortAdorner lstvSubstitutionsViewSortAdorner = null;
        private GridViewColumnHeader lstSubstitutionByViewSortCol = null;
        private SortAdorner lstSubstitutionBySortAdorner = null;
        private GridViewColumnHeader llstOvertimeSortCol = null;
        private SortAdorner lstOvertimeSortAdorner = null;

        #region UrlaubAnzeigen Property
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        /// <summary>
        /// The getter returns the inverse of the checkbox: checked gives false. The setter ignores
        /// the assigned value and only raises PropertyChanged, so bindings re-read the getter.
        /// </summary>
        public bool UrlaubAnzeigen
        {
            get { return (!this.chkUrlaubAnzeigen.IsChecked.Value); }
            set { NotifyPropertyChanged("UrlaubAnzeigen"); }
        }
        #endregion
        /// <summary>
        /// Backing lists for the ListViews; they are reused and refilled in place, with ItemsSource
        /// reset around each refill so the views rebuild.
        /// </summary>
        List<CalendarEntryForDisplay> listCurrent = new List<CalendarEntryForDisplay>();
        List<CalendarEntryForDisplay> listEntries = new List<CalendarEntryForDisplay>();
        List<CalendarEntryType> listTotals = new List<CalendarEntryType>();
        List<CalendarEntryForDisplay> listOvertime = new List<CalendarEntryForDisplay>();
        List<VacationYearStatisticsVM> listRemainingLeave = new List<VacationYearStatisticsVM>();
        List<CalendarEntryForDisplay> listvSubstitutions = new List<CalendarEntryForDisplay>();
        List<CalendarEntryForDisplay> listSubstitutionBy = new List<CalendarEntryForDisplay>();
        #endregion

        #region Konstruktoren

        /// <summary>
        /// Opens the overview for the employee behind a FlexGrid row header, whose ContextId is
        /// cast to ulong as the employee ID. The year comes from the main window's EntryStartDate,
        /// so the application's main window must be a MainWindow here.
        /// </summary>
        public WndEntryOverview(FlexGrid_LeftHeader left)
        {
            InitializeComponent();

            this.mainWindow = Application.Current.MainWindow as MainWindow;
            mitarbeiter = QuavaTor.Businnes.Facade.Instance.GetMitarbeiter((ulong)left.ContextId, false, false, false);
            userEinstellungen = QuavaTor.Businnes.Facade.Instance.ErmittleMitarbeiterEinstellungen(mitarbeiter.ID);
            this.year = mainWindow.EntryStartDate.Year;
        }

        /// <summary>
        /// Opens the overview for an explicit employee ID and year, without reading the year from
        /// the main window.
        /// </summary>
        public WndEntryOverview(ulong userId, int year)
        {
            InitializeComponent();

            this.mainWindow = Application.Current.MainWindow as MainWindow;
            mitarbeiter = QuavaTor.Businnes.Facade.Instance.GetMitarbeiter(userId, false, false, false);
            userEinstellungen = QuavaTor.Businnes.Facade.Instance.ErmittleMitarbeiterEinstellungen(mitarbeiter.ID);
            this.year = year;
        }
        #endregion  

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        #region Eventhandlers
        /// <summary>
        /// Sets the tab permission and date range, then fills every tab; any exception is logged
        /// and the window stays open with whatever was loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The payments tab is enabled only when the global flag is set and the logged-in
                // user may view this user's payments; both must be true.
                tabItemZahlung.IsEnabled = QuavaTor.Businnes.GlobalCache.Instance.zeAktiv && Facade.Instance.LoggedUserMayViewUserZahlungs(user.ID);
                dtpFrom.SelectedDate = new DateTime(year, 1, 1);
                dtpTo.SelectedDate = new DateTime(year, 12, 31);

                // Reload must run before LoadSubstitutions, because LoadTotals fills
                // user.ActualCalendarEntries, which LoadSubstitutions reads for the substituted-by
                // list.
                Reload();
                this.LoadSubstitutions();

                WpfScreen.SettingToSmallScreen(this);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        #region (private void Reload())
        /// <summary>
        /// Refills every tab except the substitution lists from the current date pickers. The
        /// refresh button and saved edits call this, so the substitution tabs keep the contents
        /// from Window_Loaded.
        /// </summary>
        private void Reload()
        {
            // Clearing the cache makes the next EntryListOfUser read fetch the entries again for
            // the current picker range; LoadEntries and LoadTotals then share that single fetched
            // list.
            this.EntryListOfUser = null; // clear EntryListOfUser
            this.LoadEntries();
            this.LoadTotals();
            this.LoadOvertimeEntries();
            // LoadRemainingLeave clears the remaining-leave selection, and LoadOvertime runs after
            // it, so within Reload the overtime figures start from no selected year.
            this.LoadRemainingLeave();
            this.LoadOvertime();
        }
        #endregion

        /// <summary>
        /// Fills two lists: entries of others where this user is deputy, fetched for the picker
        /// range, and this user's own entries that name a deputy. The second list comes from
        /// ActualCalendarEntries as LoadTotals left it.
        /// </summary>
        private void LoadSubstitutions()
        {
            List<AbsenceUser> list = new List<AbsenceUser> { user };
            CalendarEntryList calendarEntryList = Facade.Instance.GetCalendarEntriesOfDeputies(list, (DateTime)dtpFrom.SelectedDate, (DateTime)dtpTo.SelectedDate, true);

            // ItemsSource is cleared before refilling because a plain List raises no change
            // notifications; setting the same list again after null makes the view rebuild.
            listvSubstitutions.Clear();
            lstvSubstitutions.ItemsSource = null;
            foreach (CalendarEntry calendarEntry in calendarEntryList)
            {
                CalendarEntryForDisplay ce = new CalendarEntryForDisplay(calendarEntry);
                listvSubstitutions.Add(ce);
            }
            lstvSubstitutions.ItemsSource = listvSubstitutions;

            listSubstitutionBy.Clear();
            lstSubstitutionBy.ItemsSource = null;
            foreach (CalendarEntry calendarEntry in user.ActualCalendarEntries)
            {
                // Only entries with a deputy object whose ID is above zero count; a deputy with ID
                // 0 is treated like no deputy.
                if (calendarEntry.Deputy != null && calendarEntry.Deputy.ID > 0)
                {
                    CalendarEntryForDisplay ce = new CalendarEntryForDisplay(calendarEntry, true);
                    listSubstitutionBy.Add(ce);
                }
            }
            lstSubstitutionBy.ItemsSource = listSubstitutionBy;
        }

        /// <summary>
        /// Fills the overtime labels twice: rounded decimal hours, and a time-span text from
        /// TimeSpanUtil. Available equals the previous-year carry-over plus TotalOvertimeInHours of
        /// the fetched entries; for example, a carry-over of 10.5 and 2.25 give "12.75".
        /// </summary>
        private void LoadOvertime()
        {
            CalendarEntryList ocel = new CalendarEntryList();
            try
            {
                if (lstRemainingLeave.SelectedItem != null)
                {
                    // This local year shadows the field: it is the year of the selected
                    // remaining-leave row and sets only the carry-over used for the available
                    // figures, while the entries still follow the date pickers.
                    int year = (lstRemainingLeave.SelectedItem as VacationYearStatisticsVM).YearNumber;
                    ocel = QuavaTor.Businnes.Facade.Instance.GetOvertimeEntriesOfUser(user.ID, (DateTime)dtpFrom.SelectedDate, (DateTime)dtpTo.SelectedDate, false, false, true);
                    lblAvaliable.Text = Math.Round(Facade.Instance.GetOverTimeLeaveOfPrevYearInHours(user.ID, year) + ocel.TotalOvertimeInHours, 2).ToString("0.00");
                    lblAvaliable2.Text = TimeSpanUtil.GetTimespanFormatted((Facade.Instance.GetOverTimeLeaveOfPrevYearInHours(user.ID, year) + ocel.TotalOvertimeInHours),false);
                }
                else
                {
                    // With no row selected, the field year is used and the entries span the whole
                    // calendar year, regardless of the pickers.
                    ocel = QuavaTor.Businnes.Facade.Instance.GetOvertimeEntriesOfUser(user.ID, new DateTime(year, 1, 1), new DateTime(year, 12, 31), false, false, true);
                    lblAvaliable.Text = Math.Round(Facade.Instance.GetOverTimeLeaveOfPrevYearInHours(user.ID, year) + ocel.TotalOvertimeInHours, 2).ToString("0.00");
                    lblAvaliable2.Text = TimeSpanUtil.GetTimespanFormatted((Facade.Instance.GetOverTimeLeaveOfPrevYearInHours(user.ID, year) + ocel.TotalOvertimeInHours),false);
                }

                // Outside the if block the name year is the field again, so the previous-year
                // label uses the field year even when a different row was selected.
                lblPrevYear.Text = Math.Round(Facade.Instance.GetOverTimeLeaveOfPrevYearInHours(user.ID, year), 2).ToString("0.00");
                lblTotal.Text = Math.Round(ocel.OvertimeMadeInHours, 2).ToString("0.00");
                lblTaken.Text = Math.Round(ocel.OvertimeTakenInHours, 2).ToString("0.00");

                // Ermittle Zeitwerte
                lblPrevYear2.Text = TimeSpanUtil.GetTimespanFormatted((Facade.Instance.GetOverTimeLeaveOfPrevYearInHours(user.ID, year)),false);
                lblTotal2.Text = TimeSpanUtil.GetTimespanFormatted(ocel.OvertimeMadeInHours,false);
                lblTaken2.Text = TimeSpanUtil.GetTimespanFormatted(ocel.OvertimeTakenInHours,false);
            }
            catch
            {
                // The exception is dropped and only a fixed message is logged, so labels set
                // before the failure keep their new text and the rest keep their old text.
                AppLogManager.Important(String.Format("LoadOvertime; ?"), LogAppModul.Undefined);
            }
        }

        /// <summary>
        /// Builds one statistics row per year the facade lists for the user, fetching each year
        /// separately.
        /// </summary>
        private void LoadRemainingLeave()
        {
            lstRemainingLeave.ItemsSource = null;
            listRemainingLeave.Clear();
            // Clearing the selection raises lstRemainingLeave_SelectionChanged with no item, which
            // returns early, so the year and dates are not changed here.
            lstRemainingLeave.SelectedItem = null;

            var years = QuavaTor.Businnes.Facade.Instance.GetUsersYearsList(this.user.ID);
            foreach (int year in years)
            {
                VacationYearStatisticsVM vacation = QuavaTor.Businnes.Facade.Instance.GetVacationYearStatisticsForUserWithID(this.user.ID, year);
                listRemainingLeave.Add(vacation);
            }
            lstRemainingLeave.ItemsSource = listRemainingLeave;
        }

        /// <summary>
        /// Lists overtime entries for the picker range; the two localized labels are handed to each
        /// display object, which selects the note for calendar-based or manually set entries.
        /// </summary>
        private void LoadOvertimeEntries()
        {
            listOvertime.Clear();
            lstOvertime.ItemsSource = null;
            CalendarEntryList calendarEntryList = QuavaTor.Businnes.Facade.Instance.GetOvertimeEntriesOfUser(user.ID, (DateTime)dtpFrom.SelectedDate, (DateTime)dtpTo.SelectedDate, true, true, true);
            string strNote = SuiteI18N.Res("DialogEntryOverviewTabOvertimeLabelCalendarEntry");
            string strNote2 = SuiteI18N.Res("DialogEntryOverviewTabOvertimeLabelManuallySet");
            foreach (CalendarEntry calendarEntry in calendarEntryList)
            {
                CalendarEntryForDisplay ce = new CalendarEntryForDisplay(calendarEntry, strNote, strNote2);
                listOvertime.Add(ce);
            }
            lstOvertime.ItemsSource = listOvertime;
        }

        /// <summary>
        /// Lazily loads the user's entries for the picker range and caches them until Reload sets
        /// this to null. Changing the pickers alone does not refresh the cache.
        /// </summary>
        private CalendarEntryList EntryListOfUser
        {
            get
            {
                if (entryListOfUser == null)
                {
                    // Casting SelectedDate throws when a picker is empty, so both pickers need a
                    // date before this first read.
                    entryListOfUser = QuavaTor.Businnes.Facade.Instance.GetCalendarEntriesOfUser(user.ID, (DateTime)dtpFrom.SelectedDate, (DateTime)dtpTo.SelectedDate, true, true, false);
                }
                return entryListOfUser;
            }
            set
            {
                entryListOfUser = value;
            }
        }

        #region (private void LoadTotals())
        /// <summary>
        /// Adds each entry's DisplayLength to a per-type counter chosen by status, then shows only
        /// the types with a non-zero counter. It also replaces the user's ActualCalendarEntries and
        /// ActualRegionHolidays, which LoadSubstitutions and the entry display rely on.
        /// </summary>
        private void LoadTotals()
        {
            // Returns without touching the totals tab when either picker is empty, unlike the
            // other loaders, which cast the dates directly.
            if (!this.dtpFrom.SelectedDate.HasValue || !this.dtpTo.SelectedDate.HasValue)
            {
                return;
            }
            user.ActualCalendarEntries.Clear();
            user.ActualCalendarEntries.AddRange(this.EntryListOfUser);

            user.ActualRegionHolidays.Clear();
            user.ActualRegionHolidays.AddRange(QuavaTor.Businnes.Facade.Instance.GetHolidayListOfUser(user.ID));

            CalendarEntryTypeList calendarEntryTypeList = QuavaTor.Businnes.Facade.Instance.GetCalendarEntryTypes();

            // Payout and credit entries are skipped and never count toward any total.
            foreach (CalendarEntry calEntry in user.ActualCalendarEntries)
            {
                if (calEntry.Type.IstAusZahlung || calEntry.Type.IstGutSchrift)
                {
                    continue;
                }
                // Only when the entry's user already has holidays are more added: the window
                // user's list for the same ID, otherwise that user's own list fetched from the
                // facade after a log line.
                if (calEntry.User.ActualRegionHolidays.Any())
                {
                    if (calEntry.User.ID == user.ID)
                    {
                        calEntry.User.ActualRegionHolidays.AddRange(user.ActualRegionHolidays);
                    }
                    else
                    {
                        AppLogManager.Important(String.Format("LoadTotals; ?"), LogAppModul.Undefined);
                        calEntry.User.ActualRegionHolidays.AddRange(QuavaTor.Businnes.Facade.Instance.GetHolidayListOfUser(calEntry.User.ID));
                    }
                }
                // The counters are added onto the objects GetCalendarEntryTypes returns and are
                // not reset here; an entry type missing from that list makes Find return null.
                CalendarEntryType calendarEntryType = calendarEntryTypeList.Find((CalendarEntryType ct) => ct.ID == calEntry.Type.ID);
                decimal lengthOfTime = (decimal)calEntry.DisplayLength;
                // The status checks run in order, so each entry counts once: PLAN goes to planned,
                // then completed to approved, then pending or CREATE to created. Any other status
                // is not counted; for example, two approved entries of 1.0 and 0.5 give
                // CounterApproved 1.5.
                if (calEntry.ActualStatus == "PLAN")
                {
                    calendarEntryType.CounterPlaned += lengthOfTime;
                }
                else if (calEntry.IsCompleted)
                {
                    calendarEntryType.CounterApproved += lengthOfTime;
                }
                else if (calEntry.IsPending || calEntry.ActualStatus == "CREATE")
                {
                    calendarEntryType.CounterCreated += lengthOfTime;
                }
            }
            listTotals.Clear();
            lstTotals.ItemsSource = null;
            foreach (CalendarEntryType ce in calendarEntryTypeList)
            {
                // Types with all three counters at zero are left out of the totals list.
                if (ce.CounterPlaned != 0m || ce.CounterCreated != 0m || ce.CounterApproved != 0m)
                {
                    listTotals.Add(ce);
                }
            }
            lstTotals.ItemsSource = listTotals;

        }
        #endregion

        #region (private void LoadEntries())

        /// <summary>
        /// Fills the all-entries list and the open-requests list from the cached, sorted entries,
        /// and writes the header with the user's name and date range. It also restores the holiday
        /// checkbox from the stored user setting.
        /// </summary>
        private void LoadEntries()
        {
            listCurrent.Clear();
            listEntries.Clear();
            lstCurrent.ItemsSource = null;
            lstEntries.ItemsSource = null;

            // The setting is stored as text; only "1" checks the box, and any other value,
            // including a missing one, clears it.
            if (Facade.Instance.GetUserSettings(UserSettingsEnum.VIEW_HOLIDAYS) == "1")
            {
                chkUrlaubAnzeigen.IsChecked = true;
            }
            else
            {
                chkUrlaubAnzeigen.IsChecked = false;
            }

            // The assigned value is ignored by the setter; this only notifies bindings that
            // UrlaubAnzeigen, the inverse of the checkbox, may have changed.
            UrlaubAnzeigen = (bool)chkUrlaubAnzeigen.IsChecked;

            startDate = (DateTime)dtpFrom.SelectedDate;
            endDate = (DateTime)dtpTo.SelectedDate;

            // Sort works on the cached list itself, so LoadTotals, which reads the same instance
            // in this Reload, sees it in sorted order.
            CalendarEntryList entryListOfUser = this.EntryListOfUser;
            entryListOfUser.Sort();
            // The user's holidays are appended to the list's CalendarDates so entries whose user
            // has no holidays yet can be given them below.
            entryListOfUser.CalendarDates.AddRange(QuavaTor.Businnes.Facade.Instance.GetHolidayListOfUser(user.ID));
            string strNote = SuiteI18N.Res("DialogEntryOverviewLabelHours");
            foreach (CalendarEntry calendarEntry in entryListOfUser)
            {
                if (calendarEntry.Type.IstAusZahlung || calendarEntry.Type.IstGutSchrift)
                {
                    continue;
                }
                // Holidays are filled in only when the entry's user has none, so a user that
                // already has holidays is left unchanged.
                if (!calendarEntry.User.ActualRegionHolidays.Any())
                {
                    calendarEntry.User.ActualRegionHolidays.AddRange(entryListOfUser.CalendarDates);
                }
                CalendarEntryForDisplay ce = new CalendarEntryForDisplay(calendarEntry, strNote);
                ce.SetForeColor();
                listEntries.Add(ce);

                // Entries still in application, deputy-approval or partial-approval status also
                // appear on the open-requests tab, as a separate display object from the one in
                // the all-entries list.
                if (calendarEntry.ActualStatus == "APPLICATION" || calendarEntry.ActualStatus == "DEPUTYAPPROVAL" || calendarEntry.ActualStatus == "PARTIALAPPROVAL")
                {
                    CalendarEntryForDisplay cfd = new CalendarEntryForDisplay(calendarEntry, strNote);
                    listCurrent.Add(cfd);
                }

            }

            // Both dates are formatted as day.month.four-digit year with the main window's
            // culture, joined by " - " after the full name.
            txtSpacer.Text = user.UserFullName + "  " + string.Format(new System.Globalization.CultureInfo(mainWindow.LCID), "{0:dd.MM.yyyy}", dtpFrom.SelectedDate.Value) + " - " + string.Format(new System.Globalization.CultureInfo(mainWindow.LCID), "{0:dd.MM.yyyy}", dtpTo.SelectedDate.Value);
            lstCurrent.ItemsSource = listCurrent;
            lstEntries.ItemsSource = listEntries;

        }
        #endregion

        #region Clicked

        /// <summary>
        /// Reloads from the current pickers; if the remaining-leave tab was showing, the tab
        /// control switches to the first tab.
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Reload();
                if (((TabItem)tcEntryOverView.SelectedItem).Name == "tiRemainingLeave")
                {
                    tcEntryOverView.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        /// <summary>
        /// Selecting a remaining-leave row sets the year and moves the pickers to that whole year,
        /// but loads nothing; the new range takes effect on the next refresh.
        /// </summary>
        private void lstRemainingLeave_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (lstRemainingLeave.SelectedItem == null)
                    return;
                year = (lstRemainingLeave.SelectedItem as VacationYearStatisticsVM).YearNumber;
                dtpFrom.SelectedDate = new DateTime(year, 1, 1);
                dtpTo.SelectedDate = new DateTime(year, 12, 31);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        #region Current
        /// <summary>
        /// Opens the read-only properties dialog for the selected open request; with nothing
        /// selected, reading Id throws and the error is only logged.
        /// </summary>
        private void MenuItemTabCurentProperties_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WndEntryProperties wnd = new WndEntryProperties(((CalendarEntryForDisplay)lstCurrent.SelectedItem).Id);
                wnd.Owner = Window.GetWindow(this);
                wnd.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        /// <summary>
        /// Opens the edit dialog for the selected open request. After a save, the main grid's
        /// temporary-entry cache is reloaded and then this window's tabs.
        /// </summary>
        private void MenuItemTabCurentEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WndCalendarEntry wnd = new WndCalendarEntry(((CalendarEntryForDisplay)lstCurrent.SelectedItem).Id, EdityTyp.Entry);
                wnd.Owner = Window.GetWindow(this);
                wnd.ShowDialog();

                if (wnd.IsSavedSomething)
                {
                    GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.GlobalCacheTemporaryEntrys);
                    Reload();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        private void lstCurrent_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                WndEntryProperties wnd = new WndEntryProperties(((CalendarEntryForDisplay)lstCurrent.SelectedItem).Id);
                wnd.Owner = Window.GetWindow(this);
                wnd.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }
        #endregion

        #region All
        /// <summary>
        /// Same as the open-requests properties item, but for the selection in the all-entries
        /// list.
        /// </summary>
        private void MenuItemTabAllEntriesProperties_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WndEntryProperties wnd = new WndEntryProperties(((CalendarEntryForDisplay)lstEntries.SelectedItem).Id);
                wnd.Owner = Window.GetWindow(this);
                wnd.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        /// <summary>
        /// Same as the open-requests edit item, but for the all-entries list; the main grid and
        /// this window reload only when the dialog saved something.
        /// </summary>
        private void MenuItemabAllEntriesEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WndCalendarEntry wnd = new WndCalendarEntry(((CalendarEntryForDisplay)lstEntries.SelectedItem).Id, EdityTyp.Entry);
                wnd.Owner = Window.GetWindow(this);
                wnd.ShowDialog();

                if (wnd.IsSavedSomething)
                {
                    GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.GlobalCacheTemporaryEntrys);
                    Reload();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        /// <summary>
        /// Double-clicking an entry opens its properties dialog, as the context menu item does.
        /// </summary>
        private void lstAllEntries_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                WndEntryProperties wnd = new WndEntryProperties(((CalendarEntryForDisplay)lstEntries.SelectedItem).Id);
                wnd.Owner = Window.GetWindow(this);
                wnd.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }
        #endregion
        #region Remaining Leave Details

        /// <summary>
        /// Opens the leave details for the current year field, which the last selected
        /// remaining-leave row set. Only a true dialog result triggers a Reload.
        /// </summary>
        private void MenuItemTabRemainingLeaveEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WndMitarbeiterInformationen wnd = new WndMitarbeiterInformationen(this.user.ID, year, false);
                if ((bool)wnd.ShowDialog())
                {
                    this.Reload();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        /// <summary>
        /// Double-clicking a row opens the same leave details dialog as the menu item, for the
        /// current year field.
        /// </summary>
        private void remainingLeave_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                WndMitarbeiterInformationen wnd = new WndMitarbeiterInformationen(this.user.ID, year, false);
                if ((bool)wnd.ShowDialog())
                {
                    this.Reload();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        #endregion

        #region Sortings
        #region lstCurrentViewSortings
        /// <summary>
        /// Sorts the open-requests list by the clicked column: the header's Tag is the property
        /// path. A different column, or the same column shown descending, sorts ascending; the same
        /// column shown ascending switches to descending. For example, three clicks on one header
        /// give ascending, descending, ascending.
        /// </summary>
        private void lstCurrent_Header_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListSortDirection direction = ListSortDirection.Ascending;
                string header;
                GridViewColumnHeader column = sender as GridViewColumnHeader;
                // A header without a Tag throws here; the error is logged and the sort stays as it
                // was.
                header = column.Tag.ToString();

                // The arrow is removed from the previous header before the new one is drawn, so
                // only one column shows a sort arrow.
                if (lstCurrentViewSortCol != null)
                {
                    AdornerLayer.GetAdornerLayer(lstCurrentViewSortCol).Remove(lstCurrentViewSortAdorner);
                }

                direction = ListSortDirection.Ascending;
                if (lstCurrentViewSortCol == column
                    && lstCurrentViewSortAdorner.Direction == direction)
                    direction = ListSortDirection.Descending;

                lstCurrentViewSortCol = column;
                lstCurrentViewSortAdorner = new SortAdorner(lstCurrentViewSortCol, direction);
                AdornerLayer.GetAdornerLayer(lstCurrentViewSortCol).Add(lstCurrentViewSortAdorner);
                this.SortingLstCurrent(direction, header);

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        /// <summary>
        /// Replaces any earlier sort, so the list is sorted by one column at a time.
        /// </summary>
        void SortingLstCurrent(ListSortDirection sortDir, string sortBy)
        {
            this.lstCurrent.Items.SortDescriptions.Clear();
            this.lstCurrent.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }
        #endregion

        #region lstEntriesViewSortings

        /// <summary>
        /// Same toggle scheme as the open-requests headers, kept in its own column and adorner
        /// fields for the all-entries list.
        /// </summary>
        private void lstEntries_Header_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListSortDirection direction = ListSortDirection.Ascending;
                string header;
                GridViewColumnHeader column = sender as GridViewColumnHeader;
                header = column.Tag.ToString();

                if (lstEntriesViewSortCol != null)
                {
                    AdornerLayer.GetAdornerLayer(lstEntriesViewSortCol).Remove(lstEntriesViewSortAdorner);
                }

                direction = ListSortDirection.Ascending;
                if (lstEntriesViewSortCol == column
                    && lstEntriesViewSortAdorner.Direction == direction)
                    direction = ListSortDirection.Descending;

                lstEntriesViewSortCol = column;
                lstEntriesViewSortAdorner = new SortAdorner(lstEntriesViewSortCol, direction);
                AdornerLayer.GetAdornerLayer(lstEntriesViewSortCol).Add(lstEntriesViewSortAdorner);
                this.SortinglstEntries(direction, header);

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        void SortinglstEntries(ListSortDirection sortDir, string sortBy)
        {
            this.lstEntries.Items.SortDescriptions.Clear();
            this.lstEntries.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }
        #endregion

        #region lstTotalsViewSortings
        /// <summary>
        /// Same header toggle for the totals list; the Tag must name a property of
        /// CalendarEntryType.
        /// </summary>
        private void lstTotals_Header_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListSortDirection direction = ListSortDirection.Ascending;
                string header;
                GridViewColumnHeader column = sender as GridViewColumnHeader;
                header = column.Tag.ToString();

                if (lstTotalsViewSortCol != null)
                {
                    AdornerLayer.GetAdornerLayer(lstTotalsViewSortCol).Remove(lstTotalsViewSortAdorner);
                }

                direction = ListSortDirection.Ascending;
                if (lstTotalsViewSortCol == column
                    && lstTotalsViewSortAdorner.Direction == direction)
                    direction = ListSortDirection.Descending;

                lstTotalsViewSortCol = column;
                lstTotalsViewSortAdorner = new SortAdorner(lstTotalsViewSortCol, direction);
                AdornerLayer.GetAdornerLayer(lstTotalsViewSortCol).Add(lstTotalsViewSortAdorner);
                this.SortinglstTotals(direction, header);

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        void SortinglstTotals(ListSortDirection sortDir, string sortBy)
        {
            this.lstTotals.Items.SortDescriptions.Clear();
            this.lstTotals.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }
        #endregion

        #region lstRemainingLeaveViewSortings
        /// <summary>
        /// Same header toggle for the remaining-leave list; the Tag must name a property of
        /// VacationYearStatisticsVM.
        /// </summary>
        private void lstRemainingLeave_Header_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListSortDirection direction = ListSortDirection.Ascending;
                string header;
                GridViewColumnHeader column = sender as GridViewColumnHeader;
                header = column.Tag.ToString();

                if (lstRemainingLeaveViewSortCol != null)
                {
                    AdornerLayer.GetAdornerLayer(lstRemainingLeaveViewSortCol).Remove(lstRemainingLeaveViewSortAdorner);
                }

                direction = ListSortDirection.Ascending;
                if (lstRemainingLeaveViewSortCol == column
                    && lstRemainingLeaveViewSortAdorner.Direction == direction)
                    direction = ListSortDirection.Descending;

                lstRemainingLeaveViewSortCol = column;
                lstRemainingLeaveViewSortAdorner = new SortAdorner(lstRemainingLeaveViewSortCol, direction);
                AdornerLayer.GetAdornerLayer(lstRemainingLeaveViewSortCol).Add(lstRemainingLeaveViewSortAdorner);
                this.SortinglstRemainingLeave(direction, header);

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        void SortinglstRemainingLeave(ListSortDirection sortDir, string sortBy)
        {
            this.lstRemainingLeave.Items.SortDescriptions.Clear();
            this.lstRemainingLeave.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }
        #endregion

        #region lstvSubstitutionsViewSortings
        /// <summary>
        /// Same header toggle for the list of entries where this user substitutes.
        /// </summary>
        private void lstvSubstitutions_Header_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListSortDirection direction = ListSortDirection.Ascending;
                string header;
                GridViewColumnHeader column = sender as GridViewColumnHeader;
                header = column.Tag.ToString();

                if (lstvSubstitutionsViewSortCol != null)
                {
                    AdornerLayer.GetAdornerLayer(lstvSubstitutionsViewSortCol).Remove(lstvSubstitutionsViewSortAdorner);
                }

                direction = ListSortDirection.Ascending;
                if (lstvSubstitutionsViewSortCol == column
                    && lstvSubstitutionsViewSortAdorner.Direction == direction)
                    direction = ListSortDirection.Descending;

                lstvSubstitutionsViewSortCol = column;
                lstvSubstitutionsViewSortAdorner = new SortAdorner(lstvSubstitutionsViewSortCol, direction);
                AdornerLayer.GetAdornerLayer(lstvSubstitutionsViewSortCol).Add(lstvSubstitutionsViewSortAdorner);
                this.SortinglstvSubstitutions(direction, header);

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        void SortinglstvSubstitutions(ListSortDirection sortDir, string sortBy)
        {
            this.lstvSubstitutions.Items.SortDescriptions.Clear();
            this.lstvSubstitutions.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }
        #endregion

        #region lstSubstitutionByViewSortings
        /// <summary>
        /// Same header toggle for the list of this user's entries that have a deputy.
        /// </summary>
        private void lstSubstitutionBy_Header_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListSortDirection direction = ListSortDirection.Ascending;
                string header;
                GridViewColumnHeader column = sender as GridViewColumnHeader;
                header = column.Tag.ToString();

                if (lstSubstitutionByViewSortCol != null)
                {
                    AdornerLayer.GetAdornerLayer(lstSubstitutionByViewSortCol).Remove(lstSubstitutionBySortAdorner);
                }

                direction = ListSortDirection.Ascending;
                if (lstSubstitutionByViewSortCol == column
                    && lstSubstitutionBySortAdorner.Direction == direction)
                    direction = ListSortDirection.Descending;

                lstSubstitutionByViewSortCol = column;
                lstSubstitutionBySortAdorner = new SortAdorner(lstSubstitutionByViewSortCol, direction);
                AdornerLayer.GetAdornerLayer(lstSubstitutionByViewSortCol).Add(lstSubstitutionBySortAdorner);
                this.SortinglstSubstitutionBy(direction, header);

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        void SortinglstSubstitutionBy(ListSortDirection sortDir, string sortBy)
        {
            this.lstSubstitutionBy.Items.SortDescriptions.Clear();
            this.lstSubstitutionBy.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }
        #endregion

        #region Context Menü
        private void MenuEigenschaften_Click(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        #region lstOvertimeViewSortings
        /// <summary>
        /// Same header toggle for the overtime list.
        /// </summary>
        private void lstOvertime_Header_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListSortDirection direction = ListSortDirection.Ascending;
                string header;
                GridViewColumnHeader column = sender as GridViewColumnHeader;
                header = column.Tag.ToString();

                if (llstOvertimeSortCol != null)
                {
                    AdornerLayer.GetAdornerLayer(llstOvertimeSortCol).Remove(lstOvertimeSortAdorner);
                }

                direction = ListSortDirection.Ascending;
                if (llstOvertimeSortCol == column
                    && lstOvertimeSortAdorner.Direction == direction)
                    direction = ListSortDirection.Descending;

                llstOvertimeSortCol = column;
                lstOvertimeSortAdorner = new SortAdorner(llstOvertimeSortCol, direction);
                AdornerLayer.GetAdornerLayer(llstOvertimeSortCol).Add(lstOvertimeSortAdorner);
                this.SortinglstvlstOvertime(direction, header);

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        void SortinglstvlstOvertime(ListSortDirection sortDir, string sortBy)
        {
            this.lstOvertime.Items.SortDescriptions.Clear();
            this.lstOvertime.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }
        #endregion
        #endregion

        /// <summary>
        /// Opens the properties dialog for the selected overtime entry; with nothing selected the
        /// error is only logged.
        /// </summary>
        private void lstOvertime_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                WndEntryProperties wnd = new WndEntryProperties(((CalendarEntryForDisplay)lstOvertime.SelectedItem).Id);
                wnd.Owner = Window.GetWindow(this);
                wnd.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        /// <summary>
        /// Opens the overtime details for the user and current year field; the labels in this
        /// window are not reloaded afterwards.
        /// </summary>
        private void btnEditOvertime_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WndOvertimeDetails wnd = new WndOvertimeDetails(user.ID, year);
                wnd.Owner = Window.GetWindow(this);
                wnd.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        /// <summary>
        /// Stores the checkbox state as "1" or "0" under VIEW_HOLIDAYS, the value LoadEntries reads
        /// back on the next reload.
        /// </summary>
        private void chkUrlaubAnzeigen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string sValue = "0";
                if ((bool)chkUrlaubAnzeigen.IsChecked)
                {
                    sValue = "1";
                }
                Facade.Instance.SetUserSettings(UserSettingsEnum.VIEW_HOLIDAYS.ToString(), sValue);
                // The setter only raises PropertyChanged, so bindings to UrlaubAnzeigen re-read
                // the inverted checkbox state.
                UrlaubAnzeigen = !(bool)chkUrlaubAnzeigen.IsChecked;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        /// <summary>
        /// SelectionChanged bubbles up from the ListViews inside the tabs too, so this also runs on
        /// list selections; it only shows the holiday checkbox while the all-entries tab is
        /// selected.
        /// </summary>
        private void tcEntryOverView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (tabAllEntrys.IsSelected)
                {
                    chkUrlaubAnzeigen.Visibility = Visibility.Visible;
                }
                else
                {
                    chkUrlaubAnzeigen.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        /// <summary>
        /// Opens the working-time and leave report options for the user, passing each picker date
        /// or null when that picker is empty.
        /// </summary>
        private void btnDetailBerichte_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DateTime? dtGültigAbStart = null;
                DateTime? dtGültigBisEnde = null;

                if (dtpFrom.SelectedDate.HasValue)
                    dtGültigAbStart = dtpFrom.SelectedDate.Value;

                if (dtpTo.SelectedDate.HasValue)
                    dtGültigBisEnde = dtpTo.SelectedDate.Value;


                BerichtOptionen wnd = new BerichtOptionen(BerichtTyp.ArbeitszeitUrlaubsbericht, user.ID, dtGültigAbStart, dtGültigBisEnde);
                wnd.Owner = this;
                wnd.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        /// <summary>
        /// Opens the calendar summary report options with only the start date, or null when the
        /// start picker is empty.
        /// </summary>
        private void btnJahresKalendarBerichte_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DateTime? _active = null;

                if (this.dtpFrom.SelectedDate != null)
                    _active = this.dtpFrom.SelectedDate.Value;

                BerichtOptionen wnd = new BerichtOptionen(BerichtTyp.CalendarSummaryReport, user.ID, _active, null);
                wnd.Owner = this;
                wnd.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Undefined);
            }
        }

        #endregion
        #endregion

    }
}
