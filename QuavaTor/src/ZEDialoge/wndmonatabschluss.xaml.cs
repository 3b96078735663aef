/*
 * Lists MitarbeiterAbschluss rows for the org units checked in abteilungenTreeControl and for the
 * month picked by the Month and Year selectors, and fills each row's data on a background worker.
 * Window_Loaded builds the year and month lists, binds mitarbeiters to lstUserList, wires the tree
 * events and creates the three BackgroundWorkers. A tree check, a month or year change, or
 * NichtAbgeschlossenAnzeigen_Click rebuilds mitarbeiters and restarts bgDataLoad, which loads
 * every row whose IsDataLoaded is false. The row buttons and the "All" buttons run Facade's
 * MonatsabschlussSpeichern and MonatsfreigabeSpeichern calls, and the IsWorkerFinished flags tell
 * bindings when a worker is busy.
 */
using Evrolor.Common.WPF;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Logic.Service;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.MWTabs.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.ObjectModel;
using EvroLor.Utils;
using EvroLor.Common;

namespace QuavaTor.ZEDialoge
{
    /// <summary>
    /// Interaktionslogik für wndMonatAbschluss.xaml
    /// </summary>
    public partial class wndMonatAbschluss : Window, INotifyPropertyChanged
    { 
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Loads row data for each entry in mitarbeiters whose IsDataLoaded is false. It is the
        /// only worker created with cancellation support, so StoptDataLoad can interrupt it.
        /// </summary>
        public BackgroundWorker bgDataLoad { get; set; }

        /// <summary>
        /// Together with bgFreigeben, runs the batch actions over the whole list. While either of
        /// them is busy, a cancelled bgDataLoad does not restart itself. It waits until the batch
        /// worker completes.
        /// </summary>
        public BackgroundWorker bgAbschlissen { get; set; }

        public BackgroundWorker bgFreigeben { get; set; }

        #region Liste

        /// <summary>
        /// ItemsSource of lstUserList. The UI thread changes this collection. bgDataLoad enumerates
        /// a copy of it, and the batch workers enumerate it directly.
        /// </summary>
        public ObservableCollection<MitarbeiterAbschluss> mitarbeiters = new ObservableCollection<MitarbeiterAbschluss>();

        public ObservableCollection<object> monthList = new ObservableCollection<object>();

        /// <summary>
        /// Zero-based month index into MonthList, so 0 is January and 11 is December. Every
        /// workmonth is built as new DateTime(Year, Month + 1, 1).
        /// </summary>
        public int month = -1;

        public int monthAbt = -1;

        public ObservableCollection<object> yearList = new ObservableCollection<object>();

        /// <summary>
        /// Index into YearList. A value of -1 makes Year fall back to the last, newest entry.
        /// </summary>
        public int yearIndex = -1;

        public int yearAbtIndex = -1;

        #endregion

        /// <summary>
        /// Supplies showDeactivated to every Facade query for the employee list.
        /// </summary>
        MainWindow mainWindow;

        public wndMonatAbschluss()
        {
            InitializeComponent();
            // The cast yields null if the application's main window is not a MainWindow.
            mainWindow = Application.Current.MainWindow as MainWindow;

            // Hides the tree's own buttons. SetAbteilungenTreeControl can set them again from
            // outside.
            abteilungenTreeControl.buttonsVisible = EnumButtonsVisible.Off;
            abteilungenTreeControl.abtAuswahlHierarchish = default(EvroLor.Common.EnumAbtAuswahlHierarchisch);
        }

        #region Sort

        /// <summary>
        /// Remember the header clicked last and its adorner, so a second click on the same header
        /// can flip the direction and the old arrow can be removed.
        /// </summary>
        private GridViewColumnHeader lstUserListViewSortCol = null;
        private SortAdorner lstUserListViewSortAdorner = null;

        private string sortBy = "";

        #endregion

        #region Events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Year and month are set before the workers exist. bgDataLoad is still null here,
                // so the MonthIsChanged calls made by these setters return early and nothing loads
                // until the tree reports checked units.
                LoadYearList();
                LoadMonthList();
                lstUserList.ItemsSource = mitarbeiters;

                SetAbtAuswahlHierarchisch();
                // Only bgDataLoad accepts CancelAsync. The two action workers always run to the
                // end.
                bgDataLoad = new BackgroundWorker();
                bgDataLoad.WorkerSupportsCancellation = true;
                bgDataLoad.DoWork += bgDataLoad_DoWork;
                bgDataLoad.RunWorkerCompleted += bgDataLoad_RunWorkerCompleted;

                bgAbschlissen = new BackgroundWorker();
                bgAbschlissen.DoWork += bgAbschlissen_DoWork;
                bgAbschlissen.RunWorkerCompleted += bgAbschlissen_RunWorkerCompleted;

                bgFreigeben = new BackgroundWorker();
                bgFreigeben.DoWork += bgFreigeben_DoWork;
                bgFreigeben.RunWorkerCompleted += bgFreigeben_RunWorkerCompleted;


                // These labels are static, so they are shared by every MitarbeiterAbschluss row.
                // They are read from resources once per window load.
                MitarbeiterAbschluss.LblRefresh = SuiteI18N.Res("TxtAktualisieren");
                MitarbeiterAbschluss.LblComment = SuiteI18N.Res("TxtComment");
                MitarbeiterAbschluss.LblMonatswerte = SuiteI18N.Res("MonatswerteTxt");
                MitarbeiterAbschluss.LblAbschliessen = SuiteI18N.Res("BtnAbschliessenKurz");
                MitarbeiterAbschluss.LblFreigeben = SuiteI18N.Res("BtnFreigebenKurz");
                MitarbeiterAbschluss.LblAbgeschlossAm = SuiteI18N.Res("DialogMonatAbschsAbgeschlossen");
                MitarbeiterAbschluss.LblGesamtAbgeschl = SuiteI18N.Res("DialogMonatsabschlussBezeichnungGesamtGekappt");
                MitarbeiterAbschluss.LblRest = SuiteI18N.Res("DialogMonatsabschlussBezeichnungRest");
                MitarbeiterAbschluss.LblGesamt = SuiteI18N.Res("DialogMonatsabschlussBezeichnungGesamt");
                MitarbeiterAbschluss.LblErfolgreich = SuiteI18N.Res("TxtErfolgreich");
                MitarbeiterAbschluss.LblFehler = SuiteI18N.Res("MsgFehler");

                // The flags read false while the workers were null. Raising them now lets bindings
                // pick up true.
                NotifyPropertyChanged("IsWorkerFinished");
                NotifyPropertyChanged("IsWorkerFinished_2");
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        #region Properties

        private void NotifyPropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        public ObservableCollection<object> MonthList
        {
            get { return monthList; }
            set
            {
                monthList = value;
                NotifyPropertyChanged("MonthList");
            }
        }

        /// <summary>
        /// When the month wraps, the selected year moves with it. Going from 11 to 0 selects Year +
        /// 1, and going from 0 to 11 selects Year - 1. With the 12 entries of MonthList, Count - 12
        /// is 0 and Count - 1 is 11.
        /// </summary>
        public int Month
        {
            get { return month; }
            set
            {
                if (month == value)
                    return;

                var monthBefore = month;
                month = value;

                var newYearIndex = -1;

                // Example: December of year Y is selected and the user steps to January.
                // monthBefore is 11 and value is 0, so the year index becomes that of Y + 1. If Y
                // + 1 is not in YearList, IndexOf gives -1 and the year stays unchanged.
                if (value == MonthList.Count - 12 && monthBefore == MonthList.Count - 1)
                {
                    newYearIndex = yearList.IndexOf(Year + 1);
                }

                if (value == MonthList.Count - 1 && monthBefore == MonthList.Count - 12)
                {
                    newYearIndex = yearList.IndexOf(Year - 1);
                }

                if (newYearIndex != -1)
                {
                    // This writes the field instead of going through the YearIndex setter. That
                    // way MonthIsChanged runs only once, below, and not a second time for the
                    // year.
                    yearIndex = newYearIndex;
                    NotifyPropertyChanged("YearIndex");
                }

                NotifyPropertyChanged("Month");
                MonthIsChanged();
            }
        }

        /// <summary>
        /// False until Window_Loaded has created all three workers. True only when none of them is
        /// busy.
        /// </summary>
        public bool IsWorkerFinished
        {
            get
            {
                if (bgDataLoad == null || bgAbschlissen == null || bgFreigeben == null)
                    return false;
                return !bgDataLoad.IsBusy && !bgAbschlissen.IsBusy && !bgFreigeben.IsBusy;
            }
        }

        /// <summary>
        /// Ignores bgDataLoad, so bindings on this flag stay enabled while row data is still
        /// loading. Only a running Abschliessen or Freigeben batch sets it to false.
        /// </summary>
        public bool IsWorkerFinished_2
        {
            get
            {
                if (bgAbschlissen == null || bgFreigeben == null)
                    return false;
                return !bgAbschlissen.IsBusy && !bgFreigeben.IsBusy;
            }
        }

        #region Property Year
        public ObservableCollection<object> YearList
        {
            get { return yearList; }
            set
            {
                yearList = value;
                NotifyPropertyChanged("YearList");
            }
        }

        public int YearIndex
        {
            get { return yearIndex; }
            set
            {
                if (yearIndex == value)
                    return;
                yearIndex = value;

                NotifyPropertyChanged("YearIndex");

                MonthIsChanged();
            }
        }

        /// <summary>
        /// With YearIndex below 0, the last entry of YearList is used. Because LoadYearList fills
        /// the list in ascending order, that entry is the current year.
        /// </summary>
        public int Year
        {
            get
            {
                if (YearIndex < 0)
                {
                    return (int)YearList[YearList.Count - 1];
                }
                else
                {
                    return (int)YearList[YearIndex];
                }

            }
            set
            {
                // A year that is not in YearList gives index -1, and the getter then falls back to
                // the newest year.
                YearIndex = YearList.IndexOf(value);
            }
        }
        #endregion

        #endregion

        #region Sortierung Mitarbeiterliste

        private void SortingLstCurrent1(ListSortDirection sortDir, string sortBy)
        {
            lstUserList.Items.SortDescriptions.Clear();
            lstUserList.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }

        /// <summary>
        /// Maps the global employee sort setting to a row property name. This sort replaces any
        /// sort chosen by a header click, and it runs after every list change.
        /// </summary>
        private void SetInitialSortingMitarbeiter()
        {
            string sortBy = "";

            var globalSortBy = QuavaTor.Businnes.GlobalCache.Instance.GlobalSortBy;
            switch (globalSortBy)
            {
                case MitarbeiterSortEnum.Surname:
                    sortBy = "SurName";
                    break;
                case MitarbeiterSortEnum.Firstname:
                    sortBy = "FirstName";
                    break;
                case MitarbeiterSortEnum.PersonalNumber:
                    sortBy = "PersonnelNumber";
                    break;
                case MitarbeiterSortEnum.JobTitle:
                    sortBy = "Position";
                    break;
                default:
                    break;
            }

            SortingLstCurrent(ListSortDirection.Ascending, sortBy);

        }

        /// <summary>
        /// Each header's Tag holds the name of the property to sort by.
        /// </summary>
        private void lstUserListHeader_Click(object sender, RoutedEventArgs e)
        {

            try
            {

                ListSortDirection sortDir = ListSortDirection.Ascending;

                // Get the column which was clicked on
                GridViewColumnHeader column = sender as GridViewColumnHeader;
                sortBy = column.Tag.ToString();

                // Remove the adorner of the previously sorted column
                if (null != lstUserListViewSortCol)
                {
                    AdornerLayer.GetAdornerLayer(lstUserListViewSortCol).Remove(lstUserListViewSortAdorner);
                }
                sortDir = ListSortDirection.Ascending;
                // A header keeps sorting ascending unless it was also the last header clicked and
                // that sort was ascending. So repeated clicks on one header go ascending, then
                // descending, then ascending again, and clicking another header starts it
                // ascending.
                if (lstUserListViewSortCol == column && lstUserListViewSortAdorner.Direction == sortDir)
                {
                    sortDir = ListSortDirection.Descending;
                }

                // Remember the sorting column an it's adorner for next time
                lstUserListViewSortCol = column;
                lstUserListViewSortAdorner = new SortAdorner(lstUserListViewSortCol, sortDir);
                // Draw the new column header
                AdornerLayer.GetAdornerLayer(lstUserListViewSortCol).Add(lstUserListViewSortAdorner);

                // Sort
                SortingLstCurrent(sortDir, sortBy);

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }

        }

        private void SortingLstCurrent(ListSortDirection sortDir, string sortBy)
        {
            lstUserList.Items.SortDescriptions.Clear();
            lstUserList.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }

        #endregion

        private void gridSplitteAbteilungWidth_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {

        }

        /// <summary>
        /// Adds every year from the year of zeAktivierung up to the current year, in ascending
        /// order, and then selects the current year.
        /// </summary>
        private void LoadYearList()
        {
            var fristMonth = Evrolor.Zeiterfassung.Logic.Service.GlobalCache.Instance.zeAktivierung.Date;
            for (int i = fristMonth.Year; i <= DateTime.Now.Year; i++)
            {
                // Years of 1900 or earlier are skipped. For a DateTime with year 1, the list
                // therefore starts at 1901.
                if (i > 1900)
                {
                    YearList.Add(i);
                }
            }

            // At this point bgDataLoad is null, so the YearIndex setter does not trigger a load.
            YearIndex = YearList.IndexOf(DateTime.Now.Year);
        }

        /// <summary>
        /// Month names use the "MMMM" format in the current culture. The preselected period is the
        /// month before today.
        /// </summary>
        private void LoadMonthList()
        {
            for (int i = 1; i <= 12; i++)
            {
                MonthList.Add(new DateTime(DateTime.Now.Year, i, 1).ToString("MMMM"));
            }

            // Example: in March, before is February of the same year, so Month becomes 1. In
            // January, before is December of the previous year, so Month becomes 11 and Year is
            // set to the previous year. If that year is missing from YearList, YearIndex becomes
            // -1 and Year falls back to the current year.
            var before = DateTime.Now.AddMonths(-1);
            Month = before.Month - 1;
            Year = before.Year;
        }

        /// <summary>
        /// Rebuilds the row list for the new period and reloads the data of every row. This is
        /// needed because rows kept by ReloadMitarbeiterList still hold the values of the previous
        /// period.
        /// </summary>
        private void MonthIsChanged()
        {
            // Returns early while the window is not loaded or while the workers are not yet
            // created.
            if (!IsLoaded)
                return;
            if (bgDataLoad == null)
                return;

            // Cancelling only sets a flag. If the loader is still running, StartDataLoad below
            // does nothing, and bgDataLoad_RunWorkerCompleted starts the new pass once the
            // cancellation has taken effect.
            StoptDataLoad();

            ReloadMitarbeiterList();

            foreach (var user in mitarbeiters)
            {
                user.IsDataLoaded = false;
            }

            StartDataLoad();
        }


        #region Abt Tree Control

        public void SetAbtAuswahlHierarchisch()
        {
            abteilungenTreeControl.CheckedUnitChanged += new RoutedEventHandler(abteilungenTreeControl_CheckedUnitChanged);
            abteilungenTreeControl.HierarchicalCheckIsFinished += new RoutedEventHandler(abteilungenTreeControl_HierarchicalCheckIsFinished);
        }

        /// <summary>
        /// Handles a single unit being checked or unchecked. The sender is the OrgUnitVM that
        /// changed, and only that unit's employees for the selected month are queried.
        /// </summary>
        public void abteilungenTreeControl_CheckedUnitChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                StoptDataLoad();
                var unit = (OrgUnitVM)sender;
                var workmonth = new DateTime(Year, Month + 1, 1);
                var list = Facade.Instance.GetMitarbeiterAbschluss(unit.UnitID, workmonth, mainWindow.showDeactivated);

                // When checked, all returned entries are appended. When unchecked, only entries
                // matching both ID and UnitId are removed, so the same employee shown for another
                // unit stays in the list.
                if (unit.isChecked == true)
                {
                    foreach (var user in list)
                    {
                        mitarbeiters.Add(user);
                    }
                }
                else
                {
                    foreach (var user in list)
                    {
                        if (mitarbeiters.Any(m => m.ID == user.ID && m.UnitId == user.UnitId))
                        {
                            mitarbeiters.Remove(mitarbeiters.First(m => m.ID == user.ID && m.UnitId == user.UnitId));
                        }
                    }
                }

                SetInitialSortingMitarbeiter();
                StartDataLoad();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Walks the unit tree depth-first. Each checked unit contributes its Facade result, and
        /// every child is visited whether or not its parent is checked. An employee listed under
        /// two checked units appears twice in the result.
        /// </summary>
        private List<MitarbeiterAbschluss> AddAllMiatrbeiter(OrgUnitVM unit, DateTime month, bool showDeactivated)
        {

            List<MitarbeiterAbschluss> result = new List<MitarbeiterAbschluss>();
            if (unit.isChecked == true)
            {
                foreach (var user in Facade.Instance.GetMitarbeiterAbschluss(unit.UnitID, month, showDeactivated))
                {
                    result.Add(user);
                }
            }

            foreach (var ou in unit.vmOrgUnits)
            {
                result.AddRange(AddAllMiatrbeiter(ou, month, showDeactivated));
            }

            return result;
        }

        /// <summary>
        /// Runs after a hierarchical check has finished. It rebuilds the list from the whole tree
        /// in one pass instead of once per unit.
        /// </summary>
        public void abteilungenTreeControl_HierarchicalCheckIsFinished(object sender, RoutedEventArgs e)
        {
            try
            {
                StoptDataLoad();
                ReloadMitarbeiterList();
                StartDataLoad();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Synchronises mitarbeiters with the rows of all checked units for the selected month.
        /// Matching is by ID only, and rows already present are kept as the same objects.
        /// </summary>
        public void ReloadMitarbeiterList()
        {
            var month = new DateTime(Year, Month + 1, 1);
            var showDeactivated = mainWindow.showDeactivated;

            if (abteilungenTreeControl._authOrgUnitsVM != null)
            {
                var newusers = AddAllMiatrbeiter(abteilungenTreeControl._authOrgUnitsVM, month, showDeactivated);

                bool successfuldDelete;
                // An ObservableCollection cannot be changed while it is being enumerated. So each
                // removal breaks out of the foreach and starts a new scan, and the loop ends after
                // a scan that removes nothing.
                do
                {
                    successfuldDelete = true;
                    foreach (var oldUser in mitarbeiters)
                    {
                        if (!newusers.Any(t => t.ID == oldUser.ID))
                        {
                            mitarbeiters.Remove(oldUser);
                            successfuldDelete = false;
                            break;
                        }
                    }
                } while (!successfuldDelete);

                // Only IDs not yet in the list are added, so a duplicate ID from AddAllMiatrbeiter
                // is added only once.
                foreach (var newUser in newusers)
                {
                    if (!mitarbeiters.Any(t => t.ID == newUser.ID))
                    {
                        mitarbeiters.Add(newUser);
                    }
                }
            }
            // This also runs when the tree has no authorised units and the list is left as it is.
            SetInitialSortingMitarbeiter();
        }

        #endregion

        /// <summary>
        /// Only requests cancellation. bgDataLoad_DoWork checks the request after the current row's
        /// Abschlusspdate has returned, so the worker may still be busy when this method returns.
        /// </summary>
        private void StoptDataLoad()
        {
            if (bgDataLoad.IsBusy)
            {
                bgDataLoad.CancelAsync();
            }
        }

        /// <summary>
        /// Does nothing while a pass is still running. A cancelled pass starts again from
        /// bgDataLoad_RunWorkerCompleted.
        /// </summary>
        private void StartDataLoad()
        {
            if (!bgDataLoad.IsBusy)
            {
                bgDataLoad.RunWorkerAsync();
                NotifyPropertyChanged("IsWorkerFinished");
            }
        }

        /// <summary>
        /// Sets the tree options that control how units can be selected. The options are passed in
        /// from outside this window.
        /// </summary>
        public void SetAbteilungenTreeControl(EnumAbtAuswahlHierarchischVisible abtAuswahlHierarchischVisible,
                                                EnumButtonsVisible buttonsVisible, EvroLor.Common.EnumAbtAuswahlHierarchisch abt)
        {
            abteilungenTreeControl.abtAuswahlHierarchischVisible = abtAuswahlHierarchischVisible;
            abteilungenTreeControl.needLoadedMitarbeiter = false;
            abteilungenTreeControl.IsAllowedArbeiterInnerhalbAbteilung = false;
            abteilungenTreeControl.buttonsVisible = buttonsVisible;
            abteilungenTreeControl.AbsenceOrganisationalUnit_Datelists_IsNeed = true;
            abteilungenTreeControl.IsActivatedSelectedChangeUnitEvent = true;
            abteilungenTreeControl.abtAuswahlHierarchish = abt;

        }

        /// <summary>
        /// A cancelled pass restarts at once unless a batch worker is busy, so a Stop-then-Start
        /// sequence always ends with a fresh pass over the rows still marked as not loaded. In the
        /// other case, the completion of the batch worker calls StartDataLoad.
        /// </summary>
        public void bgDataLoad_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled && IsWorkerFinished_2)
            {
                bgDataLoad.RunWorkerAsync();
            }
            else
            {
                NotifyPropertyChanged("IsWorkerFinished");
            }
        }

        #region workerSpaltenAuffuellen
        /// <summary>
        /// Runs on a worker thread. It calls Abschlusspdate for each row whose IsDataLoaded is
        /// false and then marks that row as loaded.
        /// </summary>
        public void bgDataLoad_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;

            // The period is read once, so the whole pass uses the month that was selected when the
            // pass started.
            var monat = new DateTime(Year, Month + 1, 1);
            // ToList takes a snapshot, so rows added or removed on the UI thread during the pass
            // do not break the enumeration.
            foreach (var mitarbeiter in mitarbeiters.ToList())
            {
                try
                {
                    if (!mitarbeiter.IsDataLoaded)
                    {
                        Facade.Instance.Abschlusspdate(mitarbeiter, monat);

                        // A row whose update finished just as cancellation was requested is left
                        // with IsDataLoaded false, so the next pass loads it again.
                        if (worker.CancellationPending)
                        {
                            e.Cancel = true;
                            break;
                        }
                        // A row that throws is never marked here, so it stays marked as not loaded
                        // and the next pass tries it again.
                        mitarbeiter.IsDataLoaded = true;
                    }


                }
                catch (Exception ex)
                {
                }
            }
        }
        #endregion

        #region workerAbschliessen
        /// <summary>
        /// Back on the UI thread, this shows the list of names built by bgAbschlissen_DoWork,
        /// rebuilds the rows and resumes data loading. The loading resumes only if no other batch
        /// worker is still busy.
        /// </summary>
        public void bgAbschlissen_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var message = (string)e.Result;

            ReloadMitarbeiterList();

            MessageBox.Show(message, SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Asterisk);

            NotifyPropertyChanged("IsWorkerFinished");
            NotifyPropertyChanged("IsWorkerFinished_2");
            if (IsWorkerFinished_2)
            {
                StartDataLoad();
            }
        }

        /// <summary>
        /// For each row whose KanAbschlissen is true, this refreshes the row, saves the month
        /// closing and refreshes the row again. Each successful name is appended to the message on
        /// its own line. If the closing fails, the row is released with FreigebenAndRefresh and
        /// refreshed once more.
        /// </summary>
        public void bgAbschlissen_DoWork(object sender, DoWorkEventArgs e)
        {
            var message = SuiteI18N.Res("DialogMonatAbschsGemachtFur");
            var monat = new DateTime(Year, Month + 1, 1);
            foreach (var mitarbeiter in mitarbeiters)
            {
                try
                {

                    if (!mitarbeiter.KanAbschlissen) continue;
                    mitarbeiter.IsDataLoaded = false;
                    // This refresh comes before the save, so that MonatsabschlussSpeichern checks
                    // KanAbschlissen against the row's current values.
                    Facade.Instance.Abschlusspdate(mitarbeiter, monat);

                    var successful = AbschlussAndRefresh(mitarbeiter);

                    Facade.Instance.Abschlusspdate(mitarbeiter, monat);
                    mitarbeiter.IsDataLoaded = true;

                    if (successful)
                        message += "\r\n" + mitarbeiter.FullName;
                    else
                    {
                        FreigebenAndRefresh(mitarbeiter);
                        Facade.Instance.Abschlusspdate(mitarbeiter, monat);
                    }

                    mitarbeiter.SuccessfulIsVisible = successful;
                }
                catch (Exception ex)
                {
                    // The row is marked with the error flag and left as not loaded, so the next
                    // loader pass fetches its data again.
                    AppLogManager.Error(ex);
                    mitarbeiter.IsDataLoaded = false;
                    mitarbeiter.FehlerIsVisible = true;
                }
            }

            // Read as e.Result by bgAbschlissen_RunWorkerCompleted. If no row succeeds, the
            // message holds only the heading text.
            e.Result = message;
        }
        #endregion

        #region workerFreigeben

        /// <summary>
        /// Rebuilds the rows after a batch release and resumes data loading only if no other batch
        /// worker is running.
        /// </summary>
        public void bgFreigeben_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ReloadMitarbeiterList();

            NotifyPropertyChanged("IsWorkerFinished");
            NotifyPropertyChanged("IsWorkerFinished_2");
            if (IsWorkerFinished_2)
            {
                StartDataLoad();
            }
        }

        /// <summary>
        /// For each row whose KanFreigeben is true, this refreshes the row, saves the release and
        /// refreshes the row again. Failures are logged and shown on the row through
        /// FehlerIsVisible.
        /// </summary>
        public void bgFreigeben_DoWork(object sender, DoWorkEventArgs e)
        {
            var monat = new DateTime(Year, Month + 1, 1);
            foreach (var mitarbeiter in mitarbeiters)
            {
                try
                {

                    if (!mitarbeiter.KanFreigeben) continue;
                    mitarbeiter.IsDataLoaded = false;
                    Facade.Instance.Abschlusspdate(mitarbeiter, monat);

                    var successful = FreigebenAndRefresh(mitarbeiter);

                    Facade.Instance.Abschlusspdate(mitarbeiter, monat);
                    mitarbeiter.IsDataLoaded = true;

                    mitarbeiter.SuccessfulIsVisible = successful;
                }
                catch (Exception ex)
                {
                    AppLogManager.Error(ex);
                    mitarbeiter.IsDataLoaded = false;
                    mitarbeiter.FehlerIsVisible = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Reloads one row. The button's Tag must hold the row ID boxed as a ulong, or the unboxing
        /// throws. An ID not in the list makes First throw as well, and both cases are logged.
        /// </summary>
        private void lstUserList_Refresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                StoptDataLoad();
                var button = (Button)sender;
                var userId = (ulong)button.Tag;

                var mitarbeiter = mitarbeiters.First(m => m.ID == userId);
                mitarbeiter.IsDataLoaded = false;

                StartDataLoad();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Opens the monthly values of the clicked row in a modal window owned by this window.
        /// </summary>
        private void lstUserList_Werte_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var button = (Button)sender;
                new WndMonatsWerte((MitarbeiterAbschluss)button.DataContext) { Owner = Window.GetWindow(this) }.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
       

        /// <summary>
        /// Closes the month for the clicked row on the UI thread under a wait cursor. The
        /// confirmation box is shown only after the using block has restored the cursor.
        /// </summary>
        private void lstUserList_Abschliessen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var successful = false;
                var mitarbeiterName = "";
                using (new WaitCursor())
                {
                    var button = (Button)sender;
                    var mitarbeiter = (MitarbeiterAbschluss)button.DataContext;
                    mitarbeiterName = mitarbeiter.FullName;
                    var workmonth = new DateTime(Year, Month + 1, 1);
                    // If the loader is running, it restarts itself after this cancellation from
                    // bgDataLoad_RunWorkerCompleted, so this handler does not call StartDataLoad.
                    StoptDataLoad();

                    mitarbeiter.SuccessfulIsVisible = false;
                    mitarbeiter.FehlerIsVisible = false;
                    mitarbeiter.IsDataLoaded = false;
                    // The save is attempted only if KannSchliessen allows it. Otherwise successful
                    // stays false and the failure path below runs.
                    if (Facade.Instance.KannSchliessen(mitarbeiter, workmonth))
                    {
                        successful = AbschlussAndRefresh(mitarbeiter);
                    }

                    if (successful)
                    {
                        // When NichtAbgeschlossenAnzeigen is set, a closed row no longer belongs
                        // in the list, so it is removed. The break right after Remove avoids
                        // changing the collection while it is being enumerated.
                        if (MitarbeiterAbschluss.NichtAbgeschlossenAnzeigen)
                        {
                            foreach (var m in mitarbeiters)
                            {
                                if (mitarbeiter.ID == m.ID)
                                {
                                    mitarbeiters.Remove(m);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            Facade.Instance.Abschlusspdate(mitarbeiter, workmonth);
                            mitarbeiter.IsDataLoaded = true;
                        }
                    }
                    else
                    {
                        // A failed closing is followed by a release attempt, with a refresh before
                        // and after it. The row then shows the current state from the Facade.
                        Facade.Instance.Abschlusspdate(mitarbeiter, workmonth);
                        FreigebenAndRefresh(mitarbeiter);
                        Facade.Instance.Abschlusspdate(mitarbeiter, workmonth);
                        mitarbeiter.IsDataLoaded = true;
                    }

                    mitarbeiter.SuccessfulIsVisible = successful;
                    mitarbeiter.FehlerIsVisible = !successful;
                }

                if (successful)
                {
                    MessageBox.Show(SuiteI18N.Res("DialogMonatAbschsGemachtFur") + "\r\n" + mitarbeiterName, SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void lstUserList_Freigeben_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The period is computed before the wait cursor appears and is used for both
                // refreshes.
                var workmonth = new DateTime(Year, Month + 1, 1);
                using (new WaitCursor())


                {
                    var button = (Button)sender;
                    var mitarbeiter = (MitarbeiterAbschluss)button.DataContext;
                    StoptDataLoad();

                    mitarbeiter.SuccessfulIsVisible = false;
                    mitarbeiter.FehlerIsVisible = false;
                    mitarbeiter.IsDataLoaded = false;
                    Facade.Instance.Abschlusspdate(mitarbeiter, workmonth);


                    var successful = FreigebenAndRefresh(mitarbeiter);
                    // When NichtAbgeschlossenAnzeigen is set, a released row is open again and
                    // belongs in the list. It is re-added if a rebuild has removed it.
                    if (MitarbeiterAbschluss.NichtAbgeschlossenAnzeigen
                        && !mitarbeiters.Any(m => m.ID == mitarbeiter.ID))
                    {
                        mitarbeiters.Add(mitarbeiter);
                    }
                    Facade.Instance.Abschlusspdate(mitarbeiter, workmonth);

                    mitarbeiter.IsDataLoaded = true;
                    mitarbeiter.SuccessfulIsVisible = successful;
                    mitarbeiter.FehlerIsVisible = !successful;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Marks every row as not loaded and starts a fresh loader pass. If the loader is still
        /// busy, the restart in bgDataLoad_RunWorkerCompleted covers it.
        /// </summary>
        private void All_Refresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                StoptDataLoad();

                foreach (var user in mitarbeiters)
                {
                    user.IsDataLoaded = false;
                }

                StartDataLoad();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Clears the success and error marks on all rows and starts the batch closing. While it
        /// runs, IsWorkerFinished_2 is false, so a cancelled loader waits until
        /// bgAbschlissen_RunWorkerCompleted starts it again.
        /// </summary>
        private void All_Abschliessen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                StoptDataLoad();

                foreach (var user in mitarbeiters)
                {
                    try
                    {
                        user.SuccessfulIsVisible = false;
                        user.FehlerIsVisible = false;
                    }
                    catch (Exception ex)
                    {
                        AppLogManager.Error(ex);
                    }
                }

                // A second click while the batch is still running is ignored.
                if (!bgAbschlissen.IsBusy)
                {
                    bgAbschlissen.RunWorkerAsync();
                    NotifyPropertyChanged("IsWorkerFinished");
                    NotifyPropertyChanged("IsWorkerFinished_2");
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Same sequence as All_Abschliessen_Click, but it starts bgFreigeben.
        /// </summary>
        private void All_Freigeben_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                StoptDataLoad();

                foreach (var user in mitarbeiters)
                {
                    try
                    {
                        user.SuccessfulIsVisible = false;
                        user.FehlerIsVisible = false;
                    }
                    catch (Exception ex)
                    {
                        AppLogManager.Error(ex);
                    }
                }

                if (!bgFreigeben.IsBusy)
                {
                    bgFreigeben.RunWorkerAsync();
                    NotifyPropertyChanged("IsWorkerFinished");
                    NotifyPropertyChanged("IsWorkerFinished_2");
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        #endregion

        private bool AbschlussAndRefresh(MitarbeiterAbschluss mitarbeiter)
        {
            return MonatsabschlussSpeichern(mitarbeiter);
        }

        /// <summary>
        /// Returns false when the row cannot be closed or when the Facade call throws. The
        /// exception is logged, so callers only see the boolean result.
        /// </summary>
        private bool MonatsabschlussSpeichern(MitarbeiterAbschluss mitarbeiter)
        {
            try

            {
                if (!mitarbeiter.KanAbschlissen)
                    return false;
                return Facade.Instance.MonatsabschlussSpeichern(mitarbeiter);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                return false;
            }
        }

        private bool FreigebenAndRefresh(MitarbeiterAbschluss mitarbeiter)
        {
            return MonatsfreigabeSpeichern(mitarbeiter);
        }

        /// <summary>
        /// Returns true once the Facade call returns, because the call itself gives no result. An
        /// exception from it propagates to the caller's try block.
        /// </summary>
        private bool MonatsfreigabeSpeichern(MitarbeiterAbschluss mitarbeiter)
        {
            if (!mitarbeiter.KanFreigeben)
                return false;
            Facade.Instance.MonatsfreigabeSpeichern(mitarbeiter.ID, mitarbeiter.month, mitarbeiter.Kommentar);
            return true;
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e) { }

        /// <summary>
        /// Rebuilds the list for the current period so that the changed NichtAbgeschlossenAnzeigen
        /// setting applies.
        /// </summary>
        private void NichtAbgeschlossenAnzeigen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MonthIsChanged();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
    }
}
