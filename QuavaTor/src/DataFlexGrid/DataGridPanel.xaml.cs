/*
 * A WPF user control that lays out the planning calendar grid: a top header of month, week and day
 * rows, a left header of organisational rows and employees, and an entry canvas with one cell per
 * row and day. Its date range and month count are read from and written back to the main window,
 * and cell sizes and fonts come from static FlexGridConstants. After a login or reload, caches are
 * cleared, settings and colours reloaded, the left header rows are rebuilt and numbered, and the
 * per-row cache is recreated. DisplayEntryPanel then redraws the entry canvas layer by layer and
 * finally applies any entry selection requested at start-up.
 */
using EvroLor.UserManagement;
using EvroLor.Utils;
using QuavaTor.Businnes;
using QuavaTor.DataFlexGrid;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using Path = System.Windows.Shapes.Path;
using Rectangle = System.Windows.Shapes.Rectangle;
using Style = System.Windows.Style;

namespace QuavaTor.DataFlexGrid
{
    /// <summary>
    /// Interaktionslogik für DataGridPanel.xaml
    /// </summary>
    public partial class DataGridPanel : UserControl
    {
        
        /// <summary>
        /// Looks up the application's main window once and keeps it; every date, month-count and
        /// master-tab access in this class goes through it. If the main window is not a MainWindow,
        /// the field stays null.
        /// </summary>
        public DataGridPanel()
        {
            InitializeComponent();

            mainWindow = Application.Current.MainWindow as MainWindow;

            // The selection manager receives all three canvases, so one selection can be shown in
            // the top header, the left header and the entry grid together.
            selectedManager = new SelectedManager(topHeaderCanvas, leftHeaderCanvas, entryCanvas);
            
        }
        
        public MainWindow mainWindow;
        /// <summary>
        /// Every left header row available to the user, built at login or reload; until then it is
        /// null and rowCacheCount cannot be read.
        /// </summary>
        public List<FlexGrid_LeftHeader> leftHeader_ALL { get; set; }
        /// <summary>
        /// The rows currently shown; rowCount and the entry canvas height are based on this list,
        /// not on leftHeader_ALL.
        /// </summary>
        public List<FlexGrid_LeftHeader> leftHeader { get; set; } = new List<FlexGrid_LeftHeader>();

        
        /// <summary>
        /// The visible date range lives on the main window; this control only forwards to it, so
        /// changes here are seen by every other user of the main window.
        /// </summary>
        public DateTime EntryStartDate { 
            get { return mainWindow.EntryStartDate; }
            set { mainWindow.EntryStartDate = value;}
        }
        public DateTime EntryEndDate {
            get { return mainWindow.EntryEndDate; }
        }

        public DateTime? CacheStartDate { get; set; }
        public DateTime? CacheEndDate { get; set; }
        /// <summary>
        /// Full cell pitch: the net cell size plus one grid line, e.g. 20 + 1 = 21. All canvas
        /// sizes are multiples of this.
        /// </summary>
        private double cellWidth { get { return FlexGridConstants.cellWidthNetto + FlexGridConstants.strokeThickness; } }
        private double CellWidthNetto { get { return FlexGridConstants.cellWidthNetto; } }
        /// <summary>
        /// Rows use the net cell width as their height, so cells are square.
        /// </summary>
        private double RowHeight {
            get { return FlexGridConstants.cellWidthNetto; }
        }
        private double PieceWidth { get { return FlexGridConstants.cellWidthNetto / 2; } }

        /// <summary>
        /// Null until a today column is known.
        /// </summary>
        private int? heuteColumn = null;
        
        public int numberOfMonthsForDisplay {
            get { return mainWindow.numberOfMonthsForDisplay; }
            set { mainWindow.numberOfMonthsForDisplay = value; }
        }
        CultureInfo culture;
        ToolTip toolTip;
        ToolTip toolTipLeft;
        ToolTip toolTipTop;

        #region Color

        private Color LineColor { get; set; }
        private Color FreeDayColor { get; set; }
        private Color WorkDayColor { get; set; }
        private Color SelectionLineColor { get; set; }

        private Color ColorFlexGridTopHeader_Top { get; set; }
        private Color ColorFlexGridTopHeader_Bottom { get; set; }
        private Color ColorFlexGridTopHeader_DaysLine { get; set; }

        private Color HeuteTagColor { get; set; }
        private Color UnsichtbarMitarbeiterForeground { get; set; }
        private Color TopLeftBackground { get; set; }
        private Color borderBrushColor { get; set; }

        #endregion

        #region Cache
        /// <summary>
        /// Per-row day cache: the array index is a row's No, as set when leftHeader_ALL is
        /// numbered, and each dictionary maps a day to what is drawn in that cell.
        /// </summary>
        public Dictionary<DateTime, PreVisualOneCell>[] FlexGridDataCache = new Dictionary<DateTime, PreVisualOneCell>[1];
        public List<CalendarEntryLight> StellvertreterEntries = new List<CalendarEntryLight>();
        public List<CommentControl> CommentCells = new List<CommentControl>();
        #endregion
        public int colCount {
            // Number of day columns, end date exclusive: January 1 to April 1 of a non-leap year
            // gives 90.
            get { return (EntryEndDate - EntryStartDate).Days; }
        }
        public int rowCount {
            get { return leftHeader.Count; }
        }
        public int rowCacheCount {
            get { return leftHeader_ALL.Count; }
        }
        /// <summary>
        /// Top header cells, three rows by colCount columns; allocated at login or reload with the
        /// column count of that moment.
        /// </summary>
        public TopHeaderCell[,] topHeader;
        public Rectangle LeftHeaderSelected;
        public SelectedManager selectedManager;

        bool AllPersonalNumberIsEmpty = true;

        /// <summary>
        /// The month count is set first, and the start date is then derived from the calendar start
        /// setting.
        /// </summary>
        public void SetCalendarView() {
            SetNumberOfMonthsForDisplay();
            SetEntryStartDate();
        }
        public void SetNumberOfMonthsForDisplay() {
            // Three months is the fallback that stays in place for an unknown mode, or when mode 1
            // has no parseable count.
            mainWindow.numberOfMonthsForDisplay = 3;

            int show;
            // If the setting is not a number, show stays 0 and the month count is fitted to the
            // window width.
            int.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.TimerHideIfActiv_displayBunisness), out show);

            if (show == 1) {
                int i;

                if (int.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.TimerHideIfActiv_displayBunisnessCount), out i)) {
                    mainWindow.numberOfMonthsForDisplay = i;
                }

            } else if (show == 0) {

                // Width mode: the window width, minus the left header and the first column,
                // divided by the width of 30.5 cells. For example, with window 1600, header 200,
                // column 95 + 5 and cells 20 + 1: (1600 - 300) / 640.5 = 2.03, rounded up to 3
                // months. Before layout the ActualWidth values are 0.
                double formWidth = mainWindow.ActualWidth;

                double widthleftHeader = mainWindow.masterTabUM.dataGridPanel.leftHeaderCanvas.ActualWidth;
                double widthfirstCol = mainWindow.masterTabUM.gridColumnNo0.ActualWidth + 5;

                double widthFor30Days;
                widthFor30Days = ((30 + 0.5) * (FlexGridConstants.cellWidthNetto + FlexGridConstants.strokeThickness));

                double number = ((formWidth - (widthleftHeader + widthfirstCol)) / widthFor30Days);

                mainWindow.numberOfMonthsForDisplay = (int)Math.Ceiling(number);
            } else if (show == 2) {
                mainWindow.numberOfMonthsForDisplay = 12;
            }
        }

        #region    onOneLoad
        public void OnceSetParameter() {

            // The three tooltip timers are DispatcherTimers, so their Tick handlers run on the UI
            // thread; each call here adds another handler, so this method must run only once.
            toolTipTimer.Interval = TimeSpan.FromSeconds(5);
            toolTipTimer.Tick += servicetoolTipTimer_Tick;

            toolTipTimerLeft.Interval = TimeSpan.FromSeconds(5);
            toolTipTimerLeft.Tick += servicetoolTipTimerLeft_Tick;

            toolTipTimerTop.Interval = TimeSpan.FromSeconds(5);
            toolTipTimerTop.Tick += servicetoolTipTimerTop_Tick;

            // The month selector cannot exceed what the global cache holds, and never goes above
            // 36.
            numMonthCount.MaxValue = Math.Min(GlobalCache.Instance.BisnisCacheMonthMax, 36);

            // Rotates the splitter button content by 270 degrees so it reads vertically.
            btnGridSplitterHorizontalContent.LayoutTransform = new RotateTransform(270);

            mainWindow.masterTabUM.isErsteStart = false;

            lblAbsent = SuiteI18N.Res("TxtAbsent");
            lblPresent = SuiteI18N.Res("TxtPresent");

            // Removing the handler before adding it keeps one subscription if this runs again; the
            // calendar open and close handlers below lack this guard.
            picker.SelectedDateChanged -= picker_SelectedDateChanged;
            picker.SelectedDateChanged += picker_SelectedDateChanged;

            picker.CalendarOpened += picker_CalendarOpened;
            picker.CalendarClosed += picker_CalendarClosed;

        }
        #endregion
        #region Einstellungen
        /// <summary>
        /// Reapplies culture-dependent labels, colours and visual settings after the settings
        /// change, without touching caches or rows.
        /// </summary>
        public void EinstellungenIsChanged() {
            culture = new CultureInfo(mainWindow.LCID);

            mainWindow.masterTabUM.LoadGlobalParameter();
            mainWindow.masterTabUM.LoadCultureLabels();
            LoadTimeLineColors();
            mainWindow.masterTabUM.SetVisualControls();

            lblAbsent = SuiteI18N.Res("TxtAbsent");
            lblPresent = SuiteI18N.Res("TxtPresent");
        }

        #endregion
        #region    _onUserLogIn
        /// <summary>
        /// Full reload after a login: clears every shared entry, type, holiday and group cache,
        /// reloads settings and colours, rebuilds the left header, restores the saved tree check
        /// state, then recreates the grid cache and holiday lists.
        /// </summary>
        public void UserIsLogedWork() {
            mainWindow.masterTabUM.abteilungenTreeControl.SetAbteilungList();

            GlobalCache.Instance.globalCalendarEntryLightCache.Clear();
            GlobalCache.Instance.globalCalendarEntryTypeLightCache.Clear();
            GlobalCache.Instance.EntryCacheInfo.Clear();
            GlobalCache.Instance.HolidaysCache = null;
            GlobalCache.Instance.FeiertageDerBenutzer.Clear();
             GlobalCache.Instance.globalGruppeCache.Clear();

            mainWindow.masterTabUM.lstAllEntries.ItemsSource = null;

            mainWindow.masterTabUM.listAllCalendarEntry.Clear();

            culture = new CultureInfo(mainWindow.LCID);

            mainWindow.masterTabUM.LoadGlobalParameter();
            mainWindow.masterTabUM.LoadCultureLabels();
            LoadTimeLineColors();
            mainWindow.masterTabUM.SetVisualControls();
            mainWindow.masterTabUM.LoadUserSettings();

            // The top header array takes its column count from the current date range.
            topHeader = new TopHeaderCell[3, colCount];

            leftHeader_ALL = GetLeftHeader_ALL(mainWindow.masterTabUM.abteilungenTreeControl._authOrgUnitsVM, mainWindow.masterTabUM.isFullOrgUnitPath);

            mainWindow.masterTabUM.SetAbsencesList();
            mainWindow.masterTabUM.RefreshFilterEntryLists();
            int i = 0;

            // Gives each row a sequential No from 0; SelectEntry uses this number as the index
            // into FlexGridDataCache.
            foreach (var item in leftHeader_ALL) {
                item.No = i;
                i++;
            }

            // The tree handlers are detached while the saved check state is loaded, so restoring
            // it does not raise the change events, and attached again afterwards.
            mainWindow.masterTabUM.abteilungenTreeControl.CheckedUnitChanged -= mainWindow.masterTabUM.abteilungenTreeControl_CheckedUnitChanged;
            mainWindow.masterTabUM.abteilungenTreeControl.HierarchicalCheckIsFinished -= mainWindow.masterTabUM.abteilungenTreeControl_HierarchicalCheckIsFinished;

            mainWindow.masterTabUM.abteilungenTreeControl.GetTreeViewStatusFromSQL();

            mainWindow.masterTabUM.abteilungenTreeControl.CheckedUnitChanged += mainWindow.masterTabUM.abteilungenTreeControl_CheckedUnitChanged;
            mainWindow.masterTabUM.abteilungenTreeControl.HierarchicalCheckIsFinished += mainWindow.masterTabUM.abteilungenTreeControl_HierarchicalCheckIsFinished;

            mainWindow.masterTabUM.LoadAllProjects();

            // Runs after the rows are numbered, as the cache is indexed by those numbers.
            CreateDataGridCache();

            // National and regional holiday dates are kept as lists for later drawing of
            // non-working days.
            Datelist alleFeiertagsDatenFromBis = Facade.Instance.GetNationalDatelist();
            nationalCalendarDatelist = alleFeiertagsDatenFromBis.GetAllDates();
            regionalCalendarDatelist = Facade.Instance.GetRegionalCalendarDatelist();
        }
        /// <summary>
        /// Same sequence as the login reload; the saved tree state is loaded, with handlers
        /// detached, only when withViewStatus is true; otherwise the current check state and
        /// subscriptions stay as they are.
        /// </summary>
        public void ReloadWithOldUser(bool withViewStatus) {
            mainWindow.masterTabUM.abteilungenTreeControl.SetAbteilungList();

            GlobalCache.Instance.globalCalendarEntryLightCache.Clear();
            GlobalCache.Instance.globalCalendarEntryTypeLightCache.Clear();
            GlobalCache.Instance.EntryCacheInfo.Clear();
            GlobalCache.Instance.HolidaysCache = null;
            GlobalCache.Instance.FeiertageDerBenutzer.Clear();
            GlobalCache.Instance.globalGruppeCache.Clear();

            mainWindow.masterTabUM.lstAllEntries.ItemsSource = null;

            mainWindow.masterTabUM.listAllCalendarEntry.Clear();

            culture = new CultureInfo(mainWindow.LCID);

            mainWindow.masterTabUM.LoadGlobalParameter();
            mainWindow.masterTabUM.LoadCultureLabels();
            LoadTimeLineColors();
            mainWindow.masterTabUM.SetVisualControls();
            mainWindow.masterTabUM.LoadUserSettings();

            topHeader = new TopHeaderCell[3, colCount];

            leftHeader_ALL = GetLeftHeader_ALL(mainWindow.masterTabUM.abteilungenTreeControl._authOrgUnitsVM, mainWindow.masterTabUM.isFullOrgUnitPath);




            mainWindow.masterTabUM.SetAbsencesList();

            mainWindow.masterTabUM.RefreshFilterEntryLists();


            int i = 0;

            foreach (var item in leftHeader_ALL) {
                item.No = i;
                i++;
            }

            if (withViewStatus) {
                mainWindow.masterTabUM.abteilungenTreeControl.CheckedUnitChanged -= mainWindow.masterTabUM.abteilungenTreeControl_CheckedUnitChanged;
                mainWindow.masterTabUM.abteilungenTreeControl.HierarchicalCheckIsFinished -= mainWindow.masterTabUM.abteilungenTreeControl_HierarchicalCheckIsFinished;

                mainWindow.masterTabUM.abteilungenTreeControl.GetTreeViewStatusFromSQL();

                mainWindow.masterTabUM.abteilungenTreeControl.CheckedUnitChanged += mainWindow.masterTabUM.abteilungenTreeControl_CheckedUnitChanged;
                mainWindow.masterTabUM.abteilungenTreeControl.HierarchicalCheckIsFinished += mainWindow.masterTabUM.abteilungenTreeControl_HierarchicalCheckIsFinished;
            }

            CreateDataGridCache();

            Datelist alleFeiertagsDatenFromBis = Facade.Instance.GetNationalDatelist();
            nationalCalendarDatelist = alleFeiertagsDatenFromBis.GetAllDates();
            regionalCalendarDatelist = Facade.Instance.GetRegionalCalendarDatelist();
        }
        /// <summary>
        /// Drops only entry-related data (entries, types, cache info, groups, deputies, comments)
        /// and rebuilds the grid cache; holidays, settings and rows are kept.
        /// </summary>
        public void ResetAllObjects() {
            GlobalCache.Instance.globalCalendarEntryLightCache.Clear();
            GlobalCache.Instance.globalCalendarEntryTypeLightCache.Clear();
            GlobalCache.Instance.EntryCacheInfo.Clear();
            GlobalCache.Instance.globalGruppeCache.Clear();
            mainWindow.masterTabUM.listAllCalendarEntry.Clear();
            StellvertreterEntries.Clear();
            CommentCells.Clear();
            CreateDataGridCache();
        }

        #endregion
        /// <summary>
        /// Redraws the entry canvas in a fixed order. Canvas children added later are drawn above
        /// earlier ones at equal Z-index, so backgrounds, non-working days and absences come before
        /// entries, and deputies, comments, the date list and today column go on top. Each console
        /// line prints the total milliseconds elapsed since the start.
        /// </summary>
        public void DisplayEntryPanel(bool isNeedFillPendingList) {
            Console.WriteLine("DisplayEntryPanel() - START");
            DateTime sw = DateTime.Now;

            EntryCanvasClear();
            double asc = (DateTime.Now - sw).TotalMilliseconds; Console.WriteLine("1: " + asc);

            DrawAbteilungRowsVor();
            DraweDatebarsEmptyRows();
            asc = (DateTime.Now - sw).TotalMilliseconds; Console.WriteLine("2: " + asc);

            SetMasterCanvas();
            asc = (DateTime.Now - sw).TotalMilliseconds; Console.WriteLine("3: " + asc);

            DrawAbteilungRowNach();
            asc = (DateTime.Now - sw).TotalMilliseconds; Console.WriteLine("4: " + asc);

            DrawNonWorkingDays();
            asc = (DateTime.Now - sw).TotalMilliseconds; Console.WriteLine("5: " + asc);

            DrawUserNotWorking();
            asc = (DateTime.Now - sw).TotalMilliseconds; Console.WriteLine("6: " + asc);

            DrawEntrys();
            asc = (DateTime.Now - sw).TotalMilliseconds; Console.WriteLine("7: " + asc);

            DrawStellvertreter(StellvertreterEntries);
            DrawCommentControl(CommentCells);

            DrawDateList();
            DrawHeuteColummn();
            asc = (DateTime.Now - sw).TotalMilliseconds; Console.WriteLine("8: " + asc);

            DrawAvailabilityForShownUnits();
            asc = (DateTime.Now - sw).TotalMilliseconds; Console.WriteLine("9: " + asc);

            mainWindow.masterTabUM.FillPendingListInBottomList(isNeedFillPendingList);
            asc = (DateTime.Now - sw).TotalMilliseconds; Console.WriteLine("10: " + asc);

            mainWindow.masterTabUM.RefreshListPendingCalendarEntryForBinding();
            asc = (DateTime.Now - sw).TotalMilliseconds; Console.WriteLine("11: " + asc);

            // Applied after drawing, because the selection refers to cells just laid out.
            SelectEntry();

            // Borders are drawn last, so they sit above all other layers.
            DrawMasterBorders();
            asc = (DateTime.Now - sw).TotalMilliseconds; Console.WriteLine("13: " + asc);

        }
        /// <summary>
        /// Handles an entry requested at start-up: finds its cells, scrolls there, selects them and
        /// opens its properties dialog; with no request pending, clears the selection.
        /// </summary>
        private void SelectEntry() {
            if (mainWindow.startSelectedEntryId != 0) {

                ulong entryId = mainWindow.startSelectedEntryId;
                // Reset before the work is done, so the request is handled only once even though
                // DisplayEntryPanel runs again.
                mainWindow.startSelectedEntryId = 0;
                CalendarEntry calendarEntry = Facade.Instance.GetCalendarEntryByID(entryId);

                PreVisualOneCell tempPreVO = null;


                CellRange cellRange = null;
                int rowNo = 0;
                int colNoStart = 0;
                int colNoEnd = 0;

                bool isSet = false;
                int differenceFromStart = 0;
                int differenceFromEnd = 0;

                // rowNo is the position in the visible leftHeader list, while item.No picks that
                // row's cache; only the first employee row whose context id matches the entry's
                // user is searched.
                foreach (var item in leftHeader) {
                    if (item.IsMitarbeiter() && item.ContextId == (long)calendarEntry.User.ID) {
                        colNoStart = 0;
                        // colNoStart counts days from the visible start, so the first day holding
                        // the entry becomes its start column.
                        for (DateTime dt = EntryStartDate; dt < EntryEndDate; dt = dt.AddDays(1)) {

                            FlexGridDataCache[item.No].TryGetValue(dt, out tempPreVO);

                            foreach (var sometingItem in tempPreVO.ListOfSomething) {
                                if (sometingItem.TypOfSometingInCell == TypOfSometingInCellEnum.Entry && sometingItem.calendarEntry.Id == calendarEntry.ID) {
                                    // The visible column span is cut by the days before
                                    // EntryStartDate and after EntryEndDate. An entry fully inside
                                    // the range that starts 5 days in with an EntryDaysCount of 3
                                    // gives columns 5 to 7.
                                    if (sometingItem.calendarEntry.EntryStart < EntryStartDate) {
                                        differenceFromStart = (EntryStartDate - sometingItem.calendarEntry.EntryStart).Days;
                                    } else {
                                        differenceFromStart = 0;
                                    }

                                    if (sometingItem.calendarEntry.EntryEnd > EntryEndDate) {
                                        differenceFromEnd = (sometingItem.calendarEntry.EntryEnd - EntryEndDate).Days + 1;
                                    } else {
                                        differenceFromEnd = 0;
                                    }

                                    colNoEnd = colNoStart + sometingItem.calendarEntry.EntryDaysCount - 1 - differenceFromStart - differenceFromEnd;

                                    isSet = true;
                                    break;
                                }
                            }
                            if (isSet) {
                                break;
                            }
                            colNoStart++;
                        }
                        // Stops after the matching employee's row whether or not the entry was
                        // found; rowNo then still holds that row's index.
                        break;

                    }
                    rowNo++;
                }
                // If no cell was found, nothing is selected or scrolled, but the dialog below
                // still opens.
                if (isSet) {
                    cellRange = new CellRange(rowNo, colNoStart, rowNo, colNoEnd);
                    ScrollTooDate(calendarEntry.EntryStart, rowNo);
                    selectedManager.SetEntryArea(cellRange);
                }

                // Modal dialog owned by the window hosting this control, so it stays in front of
                // it.
                WndEntryProperties dialog = new WndEntryProperties(entryId) { Owner = Window.GetWindow(this) };
                dialog.ShowDialog();
            } else {
                selectedManager.SetEntryArea(null);
            }
        }
        public void CacheUpdate() {
            DataGridCacheRecalculate();
        }
        /// <summary>
        /// Reads font size, cell size, line thickness and name column width from user settings,
        /// using each default when a value is missing. These are static values that every grid size
        /// calculation reads.
        /// </summary>
        public void LoadAnsichtEinstellungen() {
            double? height = Facade.Instance.GetUserSettings_Double(UserSettingsEnum.SchriftgrößeGrid);
            if (height != null) {
                FlexGridConstants.fontSize = (double)height;
            } else {
                FlexGridConstants.fontSize = FlexGridConstants.fontSizeDefault;
            }

            height = Facade.Instance.GetUserSettings_Double(UserSettingsEnum.ZellenGrößeGrid);
            if (height != null) {
                FlexGridConstants.cellWidthNetto = (double)height;
            } else {
                FlexGridConstants.cellWidthNetto = FlexGridConstants.cellWidthNettoDefault;
            }

            height = Facade.Instance.GetUserSettings_Double(UserSettingsEnum.StrichdickeGrid);
            if (height != null) {
                FlexGridConstants.strokeThickness = (double)height;
            } else {
                FlexGridConstants.strokeThickness = FlexGridConstants.strokeThicknessDefault;
            }

            height = Facade.Instance.GetUserSettings_Double(UserSettingsEnum.NamenbreiteGrid);
            if (height != null) {
                FlexGridConstants.leftHeaderWidth = (double)height;
            } else {
                FlexGridConstants.leftHeaderWidth = FlexGridConstants.leftHeaderWidthDefault;
            }

            // The top header height is the month, week and day row heights plus one line
            // thickness.
            double rowHeigth = FlexGridConstants.topHeaderRowMonthHeight + FlexGridConstants.topHeaderRowKWHeight + FlexGridConstants.topHeaderRowDayHeight + FlexGridConstants.strokeThickness * 1;
            LeftHeaderColumn.Width = new GridLength(FlexGridConstants.leftHeaderWidth);
            TopHeaderRow.Height = new GridLength(rowHeigth);

            // Restricted only for a stored user (ID above 0) who holds the change-timeline right.
            mainWindow.IsTimeLineRestricted = mainWindow.loggedUser.ID > 0 && mainWindow.loggedUser.HasAuthorisation(UM4Right.ChangeTimeLine.Description());

            leftSeveral.IsEnabled = true;
            RightSeveral.IsEnabled = true;
            leftOne.IsEnabled = true;
            RightOne.IsEnabled = true;
            numMonthCount.IsEnabled = true;
            picker.IsEnabled = true;
        }

        public void DisplayTopHeaderPanel() {
            TopHeaderCanvasClear();
            CreateTopHeaderObject();
            DrawTopHeader();
            SetPeriodLabel();
        }
        public void DisplayLeftHeaderPanel() {
            // The left header canvas height is based on rowCount, which reads leftHeader, so the
            // height follows whatever leftHeader holds when the clear runs.
            SetActivLeftHeader();
            LeftHeaderCanvasClear();
            DrawLeftHeader();

            mainWindow.masterTabUM.SetMitarbeiterInformationenenPanel(0, false);
        }
        public void RefreshPersonalstaerkeDatten() {
            mainWindow.masterTabUM.RefreshAvailabilityForShownUnits();
        }

        public void FirstLoad() {
            // Adds the handler without removing it first; calling this twice would run the handler
            // twice per change.
            numMonthCount.ValueChanged += numericControl_ValueChanged;
        }
        /// <summary>
        /// Sets up the top-left corner: the date picker, the month counter showing the current
        /// month count, and the corner background colour.
        /// </summary>
        public void CornerEinsteleln() {
            PickerEinstellen();
            numMonthCount.Value = numberOfMonthsForDisplay;
            borderTopLeftCorner.Background = new SolidColorBrush(TopLeftBackground);
        }
        #region   Canvas Clear
        private void EntryCanvasClear() {
            entryCanvas.Children.Clear();

            // The base background is the workday colour; other day types are drawn over it as
            // children.
            entryCanvas.Background = new SolidColorBrush(WorkDayColor);

            // With no rows or no days the canvas collapses to zero size and nothing else is set.
            if (rowCount == 0 || colCount == 0) {
                entryCanvas.Height = 0;
                entryCanvas.Width = 0;
                return;
            }

            //Entries
            entryCanvas.Height = (rowCount) * cellWidth + FlexGridConstants.strokeThickness;
            entryCanvas.Width = (colCount) * cellWidth + FlexGridConstants.strokeThickness;
        }
        private void TopHeaderCanvasClear() {
            topHeaderCanvas.Children.Clear();
            // The top header has one more cell than there are day columns.
            topHeaderCanvas.Width = (colCount + 1) * cellWidth + FlexGridConstants.strokeThickness;
        }
        private void LeftHeaderCanvasClear() {
            leftHeaderCanvas.Children.Clear();
            // The left header is one row taller than the row count.
            leftHeaderCanvas.Height = ((rowCount + 1) * cellWidth) + FlexGridConstants.strokeThickness;
        }
        #endregion

        // Variabel
        DispatcherTimer toolTipTimer = new System.Windows.Threading.DispatcherTimer();
        DispatcherTimer toolTipTimerLeft = new System.Windows.Threading.DispatcherTimer();
        DispatcherTimer toolTipTimerTop = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Nullable grid coordinates used by the tooltips; null means no cell position is set.
        /// </summary>
        int? toolTipX = null;
        int? toolTipY = null;
        int? toolTipLeftY = null;

        public List<CalendarDate> nationalCalendarDatelist;
        public List<CalendarDateExtend> regionalCalendarDatelist;
        /// <summary>
        /// Calendar start mode from user settings: 0 current month, 1 fiscal year start, 2 January,
        /// 3 January with the view a few days before today. Anything else also uses January; an
        /// unparseable value gives 0.
        /// </summary>
        public int tempKalendarStartTyp;

        /// <summary>
        /// The day the view is meant to show first; it may lie after EntryStartDate.
        /// </summary>
        private DateTime startViewDate;
        public Style menuItemStyle;
        ContextMenu contextMenu;

        string lblAbsent;
        string lblPresent;
        public bool quickEntryDialogOpening = false;
        /// <summary>
        /// Picks the first loaded day and the first shown day. A pending start-up entry overrides
        /// the setting and starts the range at the first of that entry's month, leaving
        /// startViewDate unchanged.
        /// </summary>
        public void SetEntryStartDate() {
            if (mainWindow.startSelectedEntryId == 0) {
                int.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.CalendarStartType), out tempKalendarStartTyp);

                if (tempKalendarStartTyp == 0) {
                    mainWindow.EntryStartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                    startViewDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                } else if (tempKalendarStartTyp == 1) {

                    int tempInt;
                    // The fiscal year start month must parse and be 1 to 12, as the DateTime
                    // constructor throws otherwise; if it does not parse, neither date is changed.
                    if (int.TryParse(Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.FiscalYearBegin.Description(), true), out tempInt)) {
                        mainWindow.EntryStartDate = new DateTime(DateTime.Now.Year, tempInt, 1);
                        startViewDate = new DateTime(DateTime.Now.Year, tempInt, 1);
                    }
                } else if (tempKalendarStartTyp == 2) {
                    mainWindow.EntryStartDate = new DateTime(DateTime.Now.Year, 1, 1);
                    startViewDate = new DateTime(DateTime.Now.Year, 1, 1);
                } else if (tempKalendarStartTyp == 3) {
                    mainWindow.EntryStartDate = new DateTime(DateTime.Now.Year, 1, 1);

                    DateTime weekDT;
                    // Mode 3 shows four days before today but never before January 1. On January 2
                    // the difference is -1, which is greater than -4, so the view starts January
                    // 1; on March 10 the offset stays -4, giving March 6.
                    int weekBiforeToShow = -4;

                    weekDT = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

                    // EntryStartDate here reads the value just written to the main window above.
                    if ((EntryStartDate - weekDT).TotalDays > weekBiforeToShow) {
                        weekBiforeToShow = (int)((EntryStartDate - weekDT).TotalDays);
                    }

                    this.startViewDate = weekDT.AddDays(weekBiforeToShow);
                } else {
                    mainWindow.EntryStartDate = new DateTime(DateTime.Now.Year, 1, 1);
                    startViewDate = new DateTime(DateTime.Now.Year, 1, 1);
                }

                // Attached only in the settings branch, so start-up with a selected entry does not
                // get this layout handler.
                this.scrEntry.LayoutUpdated += scrEntry_LayoutUpdated;
            } else {
                CalendarEntry selectedEntry = Facade.Instance.GetCalendarEntryByID(mainWindow.startSelectedEntryId);
                mainWindow.EntryStartDate = new DateTime(selectedEntry.EntryStart.Year, selectedEntry.EntryStart.Month, 1);
            }
        }
    }
}
