/*
 * Shows a filtered list of calendar entries for the employee held by the open WndEntryOverview
 * window, and lets the user create, edit, delete and export them as reports. Nothing is loaded
 * until the control first becomes visible and IsZEUserOk accepts the employee's time-tracking
 * settings. UserControlLoad then fills the year, month and ArtListe pickers, binds the list view
 * and sets loaded. From then on, each change of Month, YearIndex or ArtSelected calls
 * ExecuteSearch, which uses SetStartEndDate to turn the selection into a date range limited by
 * entry and retirement dates and refills the bound collection from the Facade. Edit, delete and
 * new-entry actions refresh the list after a successful dialog, and the report buttons reuse the
 * same range to build a PDF, Excel file, preview or designer session.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using Evrolor.Common;
using Evrolor.Common.WPF;
using Evrolor.Suite.Core.Services;
using QuavaTor.Businnes;
using Evrolor.Zeiterfassung.Data;

namespace QuavaTor.MWTabs
{
    public partial class TabBenutzerZahlung : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The application's main window, cast with as, so it is null if the main window is not a
        /// MainWindow. The shown code reads it only for titleVersion in the Excel export title.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// The WndEntryOverview found in the constructor. It supplies mitarbeiter and
        /// userEinstellungen to nearly every method, so such a window must be open before this tab
        /// is loaded or shown.
        /// </summary>
        private WndEntryOverview mitarbeiterWindow;
        /// <summary>
        /// Set to true once, at the end of UserControlLoad. It blocks a second load on later
        /// visibility changes and turns ExecuteSearch into a no-op while the picker setters fire
        /// during setup.
        /// </summary>
        public bool loaded = false;
        /// <summary>
        /// The header last clicked for sorting and the adorner drawn on it. listHeader_Click reads
        /// both to remove the old arrow and to decide whether to flip the direction.
        /// </summary>
        private GridViewColumnHeader lstCurrentViewSortCol;
        private SortAdorner lstCurrentViewSortAdorner;
        /// <summary>
        /// Computed in UserControl_Loaded for the displayed employee. It controls the new-entry
        /// button and the enabled state of the edit and delete menu items.
        /// </summary>
        private bool loggedUserMayEditUserZahlungs = false;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The entry kinds offered as a filter, filled by LoadArt. Each item's Value is the int of
        /// an UberstundenEintragArt member.
        /// </summary>
        public ObservableCollection<LabelValueObject> ArtListe
        {
            get { return this.artListe; }
            set
            {
                this.artListe = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("ArtListe"));
            }
        }

        /// <summary>
        /// Assigning a kind re-runs the search at once. Before loaded is set, ExecuteSearch returns
        /// without querying.
        /// </summary>
        public LabelValueObject ArtSelected
        {
            get { return this.artSelected; }
            set
            {
                this.artSelected = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("ArtSelected"));
                ExecuteSearch();
            }
        }

        /// <summary>
        /// Any exception here is logged and not rethrown, so the control is still created, possibly
        /// with mitarbeiterWindow left null.
        /// </summary>
        public TabBenutzerZahlung()
        {
            try
            {
                InitializeComponent();

                this.mainWindow = Application.Current.MainWindow as MainWindow;
                // Every open WndEntryOverview overwrites the field, so the last one enumerated
                // wins. If none is open, the field stays null.
                foreach (Window window in Application.Current.Windows.OfType<WndEntryOverview>())
                {
                    this.mitarbeiterWindow = (WndEntryOverview)window;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// The selected kind. ExecuteSearch and the report handlers read its Value as the kind
        /// number passed to the Facade.
        /// </summary>
        private LabelValueObject artSelected;

        private ObservableCollection<LabelValueObject> artListe = new ObservableCollection<LabelValueObject>();

        /// <summary>
        /// Index 0 holds a localized whole-year label and indexes 1 to 12 the month names, so a
        /// list index equals the calendar month number.
        /// </summary>
        public ObservableCollection<object> monthList = new ObservableCollection<object>();

        /// <summary>
        /// Index into MonthList: 0 means the whole year, 1 to 12 a calendar month. It stays -1
        /// until LoadMonthList sets it to 0.
        /// </summary>
        public int month = -1;
        public int monthAbt = -1;

        /// <summary>
        /// Index 0 holds a localized all-years label (a string), followed by boxed int years added
        /// by LoadYearList.
        /// </summary>
        public ObservableCollection<object> yearList = new ObservableCollection<object>();

        /// <summary>
        /// Index into YearList, where 0 means all years. It stays -1 until LoadYearList selects the
        /// current year.
        /// </summary>
        public int yearIndex = -1;
        public int yearAbtIndex = -1;

        /// <summary>
        /// The collection bound as the list view's ItemsSource. ExecuteSearch clears and refills
        /// this same instance so the binding keeps working.
        /// </summary>
        private ObservableCollection<CalendarEntry> GezahltUndAbgefeiert { get; set; } = new ObservableCollection<CalendarEntry>();

        public ObservableCollection<object> MonthList
        {
            get { return this.monthList; }
            set
            {
                this.monthList = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("MonthList"));
            }
        }
        public int Month
        {
            get { return this.month; }
            set
            {
                // The equality check stops a repeated assignment from raising events or querying
                // again.
                if (this.month != value)
                {
                    int oldMonth = this.month;
                    this.month = value;

                    // Stepping from December to January moves the year forward, and from January
                    // to December moves it back. Example: Year 2023, Month 12 set to 1 looks up
                    // 2024. If the neighbouring year is not in YearList (or Year is 0 for all
                    // years), index stays -1 and the year is left alone.
                    int index = -1;
                    if (value == 1 && oldMonth == 12)
                    {
                        // IndexOf compares with Equals on object, so the boxed int matches the int
                        // entries LoadYearList added, never the label at index 0.
                        index = this.yearList.IndexOf(this.Year + 1);
                    }
                    else if (value == 12 && oldMonth == 1)
                    {
                        index = this.yearList.IndexOf(this.Year - 1);
                    }

                    if (index != -1)
                    {
                        // The field is set directly rather than through YearIndex, so only the
                        // single ExecuteSearch below runs for a month change that also changes the
                        // year.
                        this.yearIndex = index;
                        this.PropertyChanged(this, new PropertyChangedEventArgs("YearIndex"));
                    }

                    this.PropertyChanged(this, new PropertyChangedEventArgs("Month"));
                    ExecuteSearch();
                }
            }
        }
        public ObservableCollection<object> YearList
        {
            get { return this.yearList; }
            set
            {
                this.yearList = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("YearList"));
            }
        }
        public int YearIndex
        {
            get { return this.yearIndex; }
            set
            {
                // Like Month, it only notifies and searches when the index actually changes.
                if (this.yearIndex != value)
                {
                    this.yearIndex = value;
                    this.PropertyChanged(this, new PropertyChangedEventArgs("YearIndex"));
                    ExecuteSearch();
                }
            }
        }
        /// <summary>
        /// Turns the selected index into a calendar year, returning 0 for the all-years entry.
        /// SetStartEndDate treats 0 as "from time-tracking start to the end of the current month".
        /// </summary>
        public int Year
        {
            get
            {
                if (YearIndex == 0)
                {
                    return 0;
                }
                else
                {
                    // Every entry after index 0 is an int year, so the conversion does not depend
                    // on the label text.
                    return Convert.ToInt32(YearList[YearIndex]);
                }
            }
            // A year not in the list gives IndexOf -1, which then becomes the selected index.
            set { YearIndex = YearList.IndexOf(value); }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Edit permission depends on the displayed employee's ID. BtnBericht is also
                // enabled when the logged-in user is that same employee, even without edit
                // permission.
                this.loggedUserMayEditUserZahlungs = QuavaTor.Businnes.Facade.Instance.LoggedUserMayEditUserZahlungs(this.mitarbeiterWindow.mitarbeiter.ID);
                btnNewOvertimeEntry.IsEnabled = this.loggedUserMayEditUserZahlungs;
                BtnBericht.IsEnabled = this.loggedUserMayEditUserZahlungs || this.mitarbeiterWindow.mitarbeiter.ID == QuavaTor.Businnes.Facade.Instance.GetLoggedUser().ID;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        public void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // In the designer no owning window or settings exist, so loading is skipped.
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }

                // Only the transition to visible matters. Together with loaded, this makes
                // UserControlLoad run on the first time the tab is shown, not on every tab switch.
                if (this.Visibility != Visibility.Visible)
                {
                    return;
                }

                if (this.loaded)
                {
                    return;
                }

                UserControlLoad();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void UserControlLoad()
        {
            // If the settings check fails, the whole control is disabled and loaded stays false,
            // so the next visibility change tries again.
            if (!IsZEUserOk())
            {
                this.IsEnabled = false;
                return;
            }

            // The pickers are filled while loaded is still false. The YearIndex, Month and
            // ArtSelected setters they trigger therefore skip their searches, and only the
            // ExecuteSearch at the end queries.
            LoadYearList();
            LoadMonthList();
            LoadArt();

            // ItemsSource is bound before the first search so its results appear in the list.
            this.lstGezahltUndAbgefeiert.ItemsSource = GezahltUndAbgefeiert;

            this.loaded = true;

            ExecuteSearch();
        }

        private bool IsZEUserOk()
        {
            // All three checks must pass: time tracking switched on, a start date present, and
            // KeineZeitBuchungen false. LoadYearList and SetStartEndDate read
            // ZeiterfassungAktivSeit.Value, which this check makes sure has a value.
            if (this.mitarbeiterWindow.userEinstellungen.ZeiterfassungAktiv == false)
            {
                return false;
            }

            if (!this.mitarbeiterWindow.userEinstellungen.ZeiterfassungAktivSeit.HasValue)
            {
                return false;
            }
            if (mitarbeiterWindow.userEinstellungen.KeineZeitBuchungen)
            {
                return false;
            }

            return true;
        }

        private void LoadYearList()
        {
            // Items are appended without clearing, so this relies on UserControlLoad running only
            // once.
            this.YearList.Add(SuiteI18N.Res("DialogMitarbeiterTabZahlungKompletAllYears"));

            // Example: time tracking active since 2021 and the current year 2024 gives [label,
            // 2021, 2022, 2023, 2024, 2025], and the current year ends up at index 4.
            for (int ii = this.mitarbeiterWindow.userEinstellungen.ZeiterfassungAktivSeit.Value.Year; ii <= (DateTime.Now.Year + 1); ii++)
            {
                YearList.Add(ii);
            }

            this.YearIndex = this.YearList.IndexOf(DateTime.Now.Year);
        }

        private void LoadMonthList()
        {
            this.MonthList.Add(SuiteI18N.Res("DialogMitarbeiterTabZahlungKompletJahr"));

            for (int ii = 1; ii <= 12; ii++)
            {
                // Month names use the current culture's "MMMM" format, and a fixed day 1 keeps
                // each date valid.
                this.MonthList.Add((new DateTime(DateTime.Now.Year, ii, 1)).ToString("MMMM"));
            }

            // Month starts at -1, so setting 0 passes the change check. Neither year-wrap branch
            // applies, so the year is unchanged.
            this.Month = 0;
        }

        private void LoadArt()
        {
            // The five base kinds are always offered. Each label is the localized resource named
            // by the enum member's Description().
            var listItemUEartRestzeitBuchung = new LabelValueObject(SuiteI18N.Res(UberstundenEintragArt.RestzeitBuchung.Description()), (int)UberstundenEintragArt.RestzeitBuchung);
            var listItemUEartSeminar = new LabelValueObject(SuiteI18N.Res(UberstundenEintragArt.Seminar.Description()), (int)UberstundenEintragArt.Seminar);
            var listItemUEartMehrarbeit = new LabelValueObject(SuiteI18N.Res(UberstundenEintragArt.Mehrarbeit.Description()), (int)UberstundenEintragArt.Mehrarbeit);
            var listItemUEartNachtarbeit = new LabelValueObject(SuiteI18N.Res(UberstundenEintragArt.Nachtarbeit.Description()), (int)UberstundenEintragArt.Nachtarbeit);
            var listItemUEartGleitzeit = new LabelValueObject(SuiteI18N.Res(UberstundenEintragArt.Gleitzeit.Description()), (int)UberstundenEintragArt.Gleitzeit);
            this.ArtListe.Add(listItemUEartRestzeitBuchung);
            this.ArtListe.Add(listItemUEartSeminar);
            this.ArtListe.Add(listItemUEartMehrarbeit);
            this.ArtListe.Add(listItemUEartNachtarbeit);
            this.ArtListe.Add(listItemUEartGleitzeit);
            // The four surcharge kinds are added only while surcharges are active in the global
            // settings.
            if (GlobalCache.Instance.GlobaleEinstellungen.ZuschlagIsAktiv)
            {
                var listItemUEartZuschlag25 = new LabelValueObject(SuiteI18N.Res(UberstundenEintragArt.Zuschlag25.Description()), (int)UberstundenEintragArt.Zuschlag25);
                var listItemUEartZuschlag50 = new LabelValueObject(SuiteI18N.Res(UberstundenEintragArt.Zuschlag50.Description()), (int)UberstundenEintragArt.Zuschlag50);
                var listItemUEartZuschlag100 = new LabelValueObject(SuiteI18N.Res(UberstundenEintragArt.Zuschlag100.Description()), (int)UberstundenEintragArt.Zuschlag100);
                var listItemUEartZuschlagSumme = new LabelValueObject(SuiteI18N.Res(UberstundenEintragArt.ZuschlagSumme.Description()), (int)UberstundenEintragArt.ZuschlagSumme);
                this.ArtListe.Add(listItemUEartZuschlag25);
                this.ArtListe.Add(listItemUEartZuschlag50);
                this.ArtListe.Add(listItemUEartZuschlag100);
                this.ArtListe.Add(listItemUEartZuschlagSumme);
            }

            // RestzeitBuchung is the default kind. Its setter's search is skipped because loaded
            // is still false.
            this.ArtSelected = listItemUEartRestzeitBuchung;
        }

        /// <summary>
        /// Every branch assigns both ref arguments, so the callers' MinValue and MaxValue starting
        /// values are always replaced. Examples: year 0 gives time-tracking start to the last day
        /// of the current month; 2024 with month 0 gives 2024-01-01 to 2024-12-31; 2024 with month
        /// 2 gives 2024-02-01 to 2024-02-29.
        /// </summary>
        public void SetStartEndDate(int year, int month, ref DateTime startDate, ref DateTime endDate)
        {
            if (year == 0)
            {
                startDate = this.mitarbeiterWindow.userEinstellungen.ZeiterfassungAktivSeit.Value.Date;
                endDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month));
            }
            else
            {
                // Month is only looked at when a specific year is chosen. With all years it is
                // ignored.
                if (month == 0)
                {
                    startDate = new DateTime(year, 1, 1);
                    endDate = new DateTime(year, 12, 31);
                }
                else
                {
                    startDate = new DateTime(year, month, 1);
                    endDate = new DateTime(year, month, DateTime.DaysInMonth(year, month));
                }
            }

            // The range is narrowed to employment. An entry date after the computed start replaces
            // the start, and a retirement date before the computed end replaces the end.
            if (this.mitarbeiterWindow.mitarbeiter.EntryDate.HasValue)
            {
                if (this.mitarbeiterWindow.mitarbeiter.EntryDate.Value > startDate)
                {
                    startDate = this.mitarbeiterWindow.mitarbeiter.EntryDate.Value;
                }
            }

            if (this.mitarbeiterWindow.mitarbeiter.RetirementDate.HasValue)
            {
                if (endDate > this.mitarbeiterWindow.mitarbeiter.RetirementDate.Value)
                {
                    endDate = this.mitarbeiterWindow.mitarbeiter.RetirementDate.Value;
                }
            }
        }

        private void ExecuteSearch()
        {
            // Setters call this during setup, before the lists and binding exist, so it returns
            // until UserControlLoad has finished.
            if (!this.loaded)
            {
                return;
            }

            DateTime startDate = DateTime.MinValue;
            DateTime endDate = DateTime.MaxValue;

            // The same range calculation is used by the report buttons, so the list and the
            // reports cover the same period.
            this.SetStartEndDate(this.Year, this.Month, ref startDate, ref endDate);

            var monthClosed = false;
            var gezahltUndAbgefeiert = QuavaTor.Businnes.Facade.Instance.GetPaymentsAndLeisureBalancing(this.mitarbeiterWindow.mitarbeiter, (int)ArtSelected.Value, startDate, endDate, monthClosed);
            // Clearing and adding to the bound instance updates the list view item by item without
            // replacing its ItemsSource.
            this.GezahltUndAbgefeiert.Clear();
            foreach (var entry in gezahltUndAbgefeiert)
            {
                this.GezahltUndAbgefeiert.Add(entry);
            }
        }

        private void lstGezahltUndAbgefeiert_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            try
            {
                // Delete starts disabled, so it stays off when nothing is selected.
                this.menuEntryLoeschen.IsEnabled = false;
                if (this.lstGezahltUndAbgefeiert.SelectedItem != null)
                {
                    CalendarEntry selectedEntry = (CalendarEntry)this.lstGezahltUndAbgefeiert.SelectedItem;

                    // Entries of a closed month can be neither edited nor deleted. In an open
                    // month both follow the permission flag, except that when automatic surcharge
                    // conversion is on, surcharge entries can only be deleted, not edited.
                    if (selectedEntry.MonatAbgeschlossen == false)
                    {
                        if (GlobalCache.Instance.GlobaleEinstellungen.ZuschlagAutoUmwandlung)
                        {
                            if (selectedEntry.Type.IstZuschlageEntry)
                            {
                                this.menuEntryBearbeiten.IsEnabled = false;
                                this.menuEntryLoeschen.IsEnabled = this.loggedUserMayEditUserZahlungs;
                            }
                            else
                            {
                                this.menuEntryBearbeiten.IsEnabled = this.loggedUserMayEditUserZahlungs;
                                this.menuEntryLoeschen.IsEnabled = this.loggedUserMayEditUserZahlungs;
                            }
                        }
                        else
                        {
                            this.menuEntryBearbeiten.IsEnabled = this.loggedUserMayEditUserZahlungs;
                            this.menuEntryLoeschen.IsEnabled = this.loggedUserMayEditUserZahlungs;
                        }
                    }
                    else
                    {
                        this.menuEntryBearbeiten.IsEnabled = false;
                        this.menuEntryLoeschen.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void lstGezahltUndAbgefeiert_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Under automatic surcharge conversion, a double-click on a surcharge entry does
                // nothing, matching the disabled edit menu item.
                if (lstGezahltUndAbgefeiert.SelectedItem != null)
                {
                    CalendarEntry SelectedEntry = (CalendarEntry)lstGezahltUndAbgefeiert.SelectedItem;
                    if (GlobalCache.Instance.GlobaleEinstellungen.ZuschlagAutoUmwandlung && SelectedEntry.Type.IstZuschlageEntry)
                    {
                        return;
                    }
                }

                // The double-click reuses the edit menu handler by raising its Click event, so the
                // same permission and closed-month checks apply.
                this.menuEntryBearbeiten.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void listHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListSortDirection sortDir = ListSortDirection.Ascending;
                string sortBy;
                GridViewColumnHeader headerClicked = sender as GridViewColumnHeader;
                // Each sortable header carries the sort property name in its Tag.
                sortBy = headerClicked.Tag.ToString();

                if (this.lstCurrentViewSortCol != null)
                {
                    // The arrow is removed from the previous header before a new one is drawn, so
                    // only one column shows an arrow.
                    AdornerLayer.GetAdornerLayer(this.lstCurrentViewSortCol).Remove(this.lstCurrentViewSortAdorner);
                }

                // The direction toggles only on repeated clicks of the same column. Example: click
                // the date column for ascending, click again for descending, a third time for
                // ascending; clicking another column always starts ascending.
                sortDir = ListSortDirection.Ascending;
                if (this.lstCurrentViewSortCol == headerClicked && this.lstCurrentViewSortAdorner.Direction == sortDir)
                {
                    sortDir = ListSortDirection.Descending;
                }

                this.lstCurrentViewSortCol = headerClicked;
                this.lstCurrentViewSortAdorner = new SortAdorner(this.lstCurrentViewSortCol, sortDir);

                AdornerLayer.GetAdornerLayer(this.lstCurrentViewSortCol).Add(this.lstCurrentViewSortAdorner);

                SortingLstCurrent(sortDir, sortBy);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void SortingLstCurrent(ListSortDirection sortDir, string sortBy)
        {
            // Existing sort keys are cleared, so the list is sorted by one property at a time
            // through its items view.
            this.lstGezahltUndAbgefeiert.Items.SortDescriptions.Clear();
            this.lstGezahltUndAbgefeiert.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }

        private void menuEntryBearbeiten_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Permission and closed month are checked again here because a double-click can
                // reach this handler as well as the context menu.
                if (this.loggedUserMayEditUserZahlungs && lstGezahltUndAbgefeiert.SelectedItem != null)
                {
                    CalendarEntry SelectedEntry = (CalendarEntry)lstGezahltUndAbgefeiert.SelectedItem;

                    if (SelectedEntry.MonatAbgeschlossen == false)
                    {
                        try
                        {
                            wndOvertime overtimeWindow = new wndOvertime(SelectedEntry);
                            overtimeWindow.Owner = this.mitarbeiterWindow;
                            bool? result = overtimeWindow.ShowDialog();
                            // Only a true dialog result reloads the list. Cancel (false) or no
                            // result leaves it unchanged.
                            if (result.HasValue)
                            {
                                if (result.Value)
                                {
                                    ExecuteSearch();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            AppLogManager.Error(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void menuEntryLoeschen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lstGezahltUndAbgefeiert.SelectedItem != null)
                {
                    CalendarEntry SelectedEntry = (CalendarEntry)lstGezahltUndAbgefeiert.SelectedItem;
                    if (SelectedEntry.MonatAbgeschlossen == false)
                    {
                        try
                        {
                            // Nothing is deleted unless the user confirms.
                            MessageBoxResult result = MessageBox.Show(SuiteI18N.Res("MsgDeleteEntry"), "", MessageBoxButton.YesNo, MessageBoxImage.Question);

                            if (result == MessageBoxResult.Yes)
                            {
                                using (new WaitCursor())
                                {
                                    // The delete runs first. The interim balances of the user's
                                    // open months from the entry's start are then recalculated,
                                    // and only then is the list reloaded, so the view reflects
                                    // both steps.
                                    QuavaTor.Businnes.Facade.Instance.DeleteCalendarEntryInUM4(SelectedEntry.ID);
                                    QuavaTor.Businnes.Facade.Instance.AktualisierungMonatzwischenstaendeAlleNichtAbgeschlMonate((long)SelectedEntry.User.ID, SelectedEntry.EntryStart);

                                    ExecuteSearch();

                                    // The Facade's last action message is appended when it is not
                                    // empty, and the dialog then uses a warning icon instead of
                                    // the information icon.
                                    string eMailSendStatus = QuavaTor.Businnes.Facade.Instance.GetLastActionInfoMessage();
                                    if (eMailSendStatus.Equals(string.Empty))
                                    {
                                        MessageBox.Show(SuiteI18N.Res("DialogUeberstundenGeleaschtErfolgreich"), SuiteI18N.Res("TxtInformationen"), MessageBoxButton.OK, MessageBoxImage.Information);
                                    }
                                    else
                                    {
                                        MessageBox.Show(SuiteI18N.Res("DialogUeberstundenGeleaschtErfolgreich") + Environment.NewLine + Environment.NewLine + eMailSendStatus, SuiteI18N.Res("TxtInformationen"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            AppLogManager.Error(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnNewOvertimeEntry_Click(object sender, RoutedEventArgs e)
        {
            // The new entry starts with the currently selected kind. The button is only enabled
            // with edit permission, set in UserControl_Loaded.
            wndOvertime overtimeWindow = new wndOvertime(this.mitarbeiterWindow.mitarbeiter, (int)this.artSelected.Value);
            overtimeWindow.Owner = this.mitarbeiterWindow;
            bool? result = overtimeWindow.ShowDialog();
            if (result.HasValue)
            {
                if (result.Value)    // Datensatz hinzugefügt
                {
                    this.ExecuteSearch();
                }
            }
        }

        /// <summary>
        /// Asks the Facade for report data, reads the temporary file path stored under "tempPath",
        /// and lets the user choose where to save it. The temporary file is copied to that target
        /// (overwriting it) and then deleted. Returns the saved path, or an empty string on cancel
        /// or error.
        /// </summary>
        private string PdfBerichtGenerieren(Mitarbeiter mitarbeiter, int UeEintragArt, DateTime? von, DateTime? bis)
        {
            string filenameSaved = string.Empty;

            try
            {
                using (new WaitCursor())
                {
                    string tempFilename = "";
                    var showReport = false;
                    var reportDaten = QuavaTor.Businnes.Facade.Instance.GetZahlungsuebersichtBerichtPdfPfad(mitarbeiter, UeEintragArt, von, bis, showReport);
                    if (reportDaten.ContainsKey("tempPath"))
                        tempFilename = (string)reportDaten.Value("tempPath");

                    Microsoft.Win32.SaveFileDialog saveFileDialog1 = new Microsoft.Win32.SaveFileDialog();
                    saveFileDialog1.Title = SuiteI18N.Res("DialogSaveFileTitle");
                    // The suggested name is the localized title, the employee's full name when
                    // present, and the start and end formatted with a localized pattern, using "x"
                    // for a missing date.
                    if (mitarbeiter != null)
                        saveFileDialog1.FileName = SuiteI18N.Res("DialogSaveFileFilenameZahlungsuebersicht") + " " + mitarbeiter.FullName + " " + (von.HasValue ? von.Value.ToString(SuiteI18N.Res("DialogSavefileFilenameMonatFormat")) : "x") + " - " + (bis.HasValue ? bis.Value.ToString(SuiteI18N.Res("DialogSavefileFilenameMonatFormat")) : "x") + ".pdf";
                    else
                        saveFileDialog1.FileName = SuiteI18N.Res("DialogSaveFileFilenameZahlungsuebersicht") + " " + (von.HasValue ? von.Value.ToString(SuiteI18N.Res("DialogSavefileFilenameMonatFormat")) : "x") + " - " + (bis.HasValue ? bis.Value.ToString(SuiteI18N.Res("DialogSavefileFilenameMonatFormat")) : "x") + ".pdf";

                    saveFileDialog1.Filter = SuiteI18N.Res("DialogSavePdfFileFilter");
                    saveFileDialog1.InitialDirectory = Environment.SpecialFolder.Personal.ToString();
                    saveFileDialog1.FilterIndex = 1;

                    if (saveFileDialog1.ShowDialog() == true)
                    {
                        System.IO.File.Copy(tempFilename, saveFileDialog1.FileName, true);
                        System.IO.File.Delete(tempFilename);
                        filenameSaved = saveFileDialog1.FileName;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }

            return filenameSaved;
        }

        /// <summary>
        /// An empty or missing path fails File.Exists, so a cancelled save opens nothing.
        /// </summary>
        static internal void PdfBerichtOeffnen(string filenameSaved)
        {
            try
            {
                using (new WaitCursor())
                {
                    if (File.Exists(filenameSaved))
                    {
                        FileUtil.DefaultLaunch(filenameSaved, "");
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void BtnBericht_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // When the menu is closed, a synthetic right-button mouse-up is raised on the
                // button, so a left click opens its context menu as a right click would. Handled
                // stops further handling of the click.
                if (BtnBericht.ContextMenu.IsOpen == false)
                {
                    e.Handled = true;
                    var evemtArg = new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Right) { RoutedEvent = Mouse.MouseUpEvent, Source = sender };
                    System.Windows.Input.InputManager.Current.ProcessInput(evemtArg);
                }                              
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        private void BtnPdfBericht_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Kind and date range are taken from the current pickers, the same way
                // ExecuteSearch gets them.
                int UeEintragArt = Convert.ToInt32(artSelected.Value);
                DateTime von = DateTime.MinValue;
                DateTime bis = DateTime.MaxValue;
                this.SetStartEndDate(this.Year, this.Month, ref von, ref bis);

                PdfBerichtOeffnen(PdfBerichtGenerieren(this.mitarbeiterWindow.mitarbeiter, UeEintragArt, (DateTime?)von, (DateTime?)bis));
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        private void BtnExcelBericht_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int UeEintragArt = Convert.ToInt32(artSelected.Value);
                DateTime von = DateTime.MinValue;
                DateTime bis = DateTime.MaxValue;
                this.SetStartEndDate(this.Year, this.Month, ref von, ref bis);

                string tempFilename = "";
                var showReport = false;
                var reportDaten = QuavaTor.Businnes.Facade.Instance.GetZahlungsuebersichtBerichtPdfPfad(this.mitarbeiterWindow.mitarbeiter, UeEintragArt, (DateTime?)von, (DateTime?)bis, showReport);
                if (reportDaten.ContainsKey("tempPath"))
                    tempFilename = (string)reportDaten.Value("tempPath");

                // The Excel export uses the report object from the same Facade call, not the
                // temporary file.
                if (reportDaten.ContainsKey("report"))
                {
                    var report = (Stimulsoft.Report.StiReport)reportDaten.Value("report");

                    Microsoft.Win32.SaveFileDialog saveFileDialog1 = new Microsoft.Win32.SaveFileDialog();

                    saveFileDialog1.Title = SuiteI18N.Res("DialogSaveFileTitle");
                    saveFileDialog1.Title += " " + this.mainWindow.titleVersion;
                    saveFileDialog1.FileName = SuiteI18N.Res("DialogSaveFileFilenameZahlungsuebersicht") + " " + this.mitarbeiterWindow.mitarbeiter.FullName + " " + von.ToString(SuiteI18N.Res("DialogSavefileFilenameMonatFormat")) + " - " + bis.ToString(SuiteI18N.Res("DialogSavefileFilenameMonatFormat")) + ".xls";

                    saveFileDialog1.Filter = SuiteI18N.Res("DialogSaveExcelFileFilter");
                    saveFileDialog1.InitialDirectory = Environment.SpecialFolder.Personal.ToString();
                    saveFileDialog1.FilterIndex = 1;

                    if (saveFileDialog1.ShowDialog() == true)
                    {
                        Stimulsoft.Report.Export.StiExcelExportSettings setting = new Stimulsoft.Report.Export.StiExcelExportSettings();
                        // Excel output keeps a single header and footer for the whole export.
                        setting.UseOnePageHeaderAndFooter = true;
                        report.ExportDocument(Stimulsoft.Report.StiExportFormat.Excel, saveFileDialog1.FileName, setting);
                        // The temporary file is deleted and the new file opened only after the
                        // export file exists.
                        if (File.Exists(saveFileDialog1.FileName))
                        {
                            System.IO.File.Delete(tempFilename);
                            FileUtil.DefaultLaunch(saveFileDialog1.FileName, "");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        private void BtnVorschauBericht_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int UeEintragArt = Convert.ToInt32(artSelected.Value);
                DateTime von = DateTime.MinValue;
                DateTime bis = DateTime.MaxValue;
                this.SetStartEndDate(this.Year, this.Month, ref von, ref bis);

                var showReport = false;
                var reportDaten = QuavaTor.Businnes.Facade.Instance.GetZahlungsuebersichtBerichtPdfPfad(this.mitarbeiterWindow.mitarbeiter, UeEintragArt, (DateTime?)von, (DateTime?)bis, showReport);
                if (reportDaten.ContainsKey("tempPath"))
                {
                    var tempFilename = (string)reportDaten.Value("tempPath");
                }

                // The report from the Facade opens in the report library's viewer.
                if (reportDaten.ContainsKey("report"))
                {
                    var report = (Stimulsoft.Report.StiReport)reportDaten.Value("report");
                    report.Show();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        private void BtnDesignerBericht_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int UeEintragArt = Convert.ToInt32(artSelected.Value);
                DateTime von = DateTime.MinValue;
                DateTime bis = DateTime.MaxValue;
                this.SetStartEndDate(this.Year, this.Month, ref von, ref bis);

                var showReport = false;
                var reportDaten = QuavaTor.Businnes.Facade.Instance.GetZahlungsuebersichtBerichtPdfPfad(this.mitarbeiterWindow.mitarbeiter, UeEintragArt, (DateTime?)von, (DateTime?)bis, showReport);
                if (reportDaten.ContainsKey("tempPath"))
                {
                    var tempFilename = (string)reportDaten.Value("tempPath");
                }

                // The report from the Facade opens in the report library's designer.
                if (reportDaten.ContainsKey("report"))
                {
                    var report = (Stimulsoft.Report.StiReport)reportDaten.Value("report");
                    report.Design();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
    }
}
