/*
 * Shows a live, filterable list of application log entries in a WPF window and lets the user queue
 * service jobs on demand. RefreshLogsInMonitoring fetches entries through Facade for the chosen
 * time filter (recent, since a date, one job, or a loaded JSON file) and merges those with unseen
 * LogdId values into listOfLogs at the front. It then calls RefreshLogsInMonitoring_New, which
 * sets each entry's IsVisible from the type, module, job-context and search filters and rebinds
 * the list. A DispatcherTimer repeats the refresh, gated by the sbtnMonitoringSunc toggle and
 * stopped when the window is hidden or minimized. The fields lastRefreshTime, isTimeFilterChanged
 * and dayFleg carry state between refreshes and decide between an incremental load and a full
 * reload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using EvroLor.Utils;
using System.Security.Cryptography.X509Certificates;
using System.DirectoryServices.ActiveDirectory;
using System.Net.Sockets;
using AppLog = EvroLor.Utils.Data.BL.AppLogManager;
using QuavaTor.Businnes;
using Evrolor.Common;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.SyncService;
using Evrolor.Suite.Core.Services;
using System.IO;
using Evrolor.WPF.Controls;
using QuavaTor.Services;
using Evrolor.Common.WPF;
using System.Linq.Expressions;
using Evrolor.Suite.Core;
using System.Globalization;
using Newtonsoft.Json;

namespace QuavaTor
{
    public partial class WndProtokoll : Window
    {
        /// <summary>
        /// Taken from Application.Current.MainWindow; its selectedJobForLogs field holds the job
        /// filter read by every refresh, and its dialogProtokoll reference is cleared on unload.
        /// </summary>
        MainWindow mainWindow;

        /// <summary>
        /// Read once in Window_Loaded; true when the global parameter EXTENDED_LOG equals "1".
        /// </summary>
        private bool isExtendedLogActiv;

        /// <summary>
        /// Every entry merged so far for the current filter. Filters only flip IsVisible, so this
        /// count is the total shown in the status line.
        /// </summary>
        internal ListOfLogs listOfLogs { get; set; } = new ListOfLogs();
        /// <summary>
        /// Ticks every numSyncInterval seconds; Tick is subscribed in TabMonitoringLoad. It is
        /// stopped during each fetching refresh and while the window is hidden or minimized.
        /// </summary>
        DispatcherTimer syncMonitoringRefreshTimer = new DispatcherTimer();

        /// <summary>
        /// Day-of-month of the last server time seen. When it differs, midnight has passed; this
        /// forces a full reload and moves the date filter back one day.
        /// </summary>
        private int dayFleg;
        /// <summary>
        /// True makes the next fetch clear listOfLogs and, in date mode, reload from the start of
        /// the selected date instead of from lastRefreshTime. It starts true so the first refresh
        /// is a full load, and each completed refresh resets it.
        /// </summary>
        private bool isTimeFilterChanged = true;
        /// <summary>
        /// Tag value of the last clicked time-filter radio button; optTimeFilter_Click ignores a
        /// click that repeats it.
        /// </summary>
        private int timeFilterAltValue;

        /// <summary>
        /// Reads the check box live; a null (indeterminate) state counts as false.
        /// </summary>
        private bool withStackTrace
        {
            get
            {
                return checkWithStackTrace.IsChecked == true;
            }
        }
        /// <summary>
        /// Start time of the current refresh, used to print elapsed milliseconds to the console.
        /// </summary>
        DateTime t = DateTime.Now;

        /// <summary>
        /// Batch from the latest fetch. It is cleared at the start of each refresh except in JSON
        /// mode, where it keeps the parsed file so it can be merged again after listOfLogs is
        /// cleared.
        /// </summary>
        private List<LogData> tempList = new List<LogData>();
        /// <summary>
        /// Lower bound for incremental fetches: one minute before construction on the client clock
        /// at first, then server time minus one second after each fetch. Entries from that last
        /// second are requested again, and the LogdId check in the merge drops the repeats.
        /// </summary>
        private DateTime lastRefreshTime = DateTime.Now.AddMinutes(-1);

        /// <summary>
        /// Last non-minimized state, used by MyShowDialog to restore and by SaveWindowDimensions in
        /// place of Minimized.
        /// </summary>
        private WindowState lastWindowState;

        #region Constructor, Window; Logs refresh

        /// <summary>
        /// Clears the shared job selection so the window opens with a time-based filter, then
        /// restores the saved geometry.
        /// </summary>
        public WndProtokoll()
        {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;
            mainWindow.selectedJobForLogs = null;
            SetWindowDimensions();
        }

        /// <summary>
        /// SetFilterToJob runs a first SetSelectedJob before the window is loaded;
        /// TabMonitoringLoad calls SetSelectedJob again once the saved settings are applied.
        /// </summary>
        public WndProtokoll(SyncServiceJob job)
        {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;
            SetWindowDimensions();
            SetFilterToJob(job);
        }

        /// <summary>
        /// Public so an already open window can be switched to another job; the job goes into
        /// mainWindow's shared field, which the refresh reads.
        /// </summary>
        public void SetFilterToJob(SyncServiceJob job)
        {
            mainWindow.selectedJobForLogs = job;
            SetSelectedJob();
        }

        /// <summary>
        /// Visibility of the optional filter boxes is settled before TabMonitoringLoad, because
        /// that call loads their states and runs the first refresh.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lastWindowState = this.WindowState;
            dayFleg = DateTime.Now.Day;

            // The job radio button stays hidden until SetSelectedJob shows it for a chosen job.
            rcbSelectedJob.Visibility = Visibility.Hidden;

            isExtendedLogActiv = (GlobalParameterManager.GetItem("EXTENDED_LOG", false)).value == "1";

            if (isExtendedLogActiv)
            {
                checkExtendedShow.Visibility = Visibility.Visible;
            }
            else
            {
                checkExtendedShow.Visibility = Visibility.Hidden;
                checkExtendedShow.IsChecked = false;
            }

            SetInfoBoardVisible();

            TabMonitoringLoad();

            Core.WpfScreen.SettingToSmallScreen(this);
        }

        /// <summary>
        /// The info-board check box appears only when the global parameter equals "1". A hidden box
        /// still filters: its IsChecked, loaded as false by default, hides InfoBoard entries in
        /// RefreshLogsInMonitoring_New.
        /// </summary>
        private void SetInfoBoardVisible()
        {
            var InfoBoardIsActivParameter = Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.PositionenProtokoll_AnzeigeInformationstafel), true);

            if (InfoBoardIsActivParameter != "1")
            {
                checInfoBoard.Visibility = Visibility.Hidden;
            }
            else
            {
                checInfoBoard.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// NewValue is the boxed bool of IsVisible. Hiding stops the timer; showing starts it
        /// unless it already runs. Errors are logged, not rethrown.
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if ((bool)e.NewValue == false)
                {
                    syncMonitoringRefreshTimer.Stop();
                }
                else if ((bool)e.NewValue == true && syncMonitoringRefreshTimer.IsEnabled == false)
                {
                    syncMonitoringRefreshTimer.Start();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Each saved value is applied only if it parses. An exception in any step skips the
        /// remaining steps without logging, leaving the XAML values in place.
        /// </summary>
        private void SetWindowDimensions()
        {
            try
            {
                int i;
                if (int.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.PositionenProtokollWindowState), out i))
                {
                    // WindowState values are Normal 0, Minimized 1, Maximized 2; a stored 1
                    // becomes Normal so the window does not open minimized. A stored "2" opens it
                    // maximized.
                    if (i == 1) { i = 0; }
                    this.WindowState = (WindowState)i;
                }

                // The parse uses the current culture, as does the ToString in SaveWindowDimensions
                // that wrote the value.
                double dV;
                if (double.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.PositionenProtokollHeight), out dV))
                {
                    this.Height = dV;
                }

                double dH;
                if (double.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.PositionenProtokollWidth), out dH))
                {
                    this.Width = dH;
                }

                double dL;
                if (double.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.PositionenProtokollLeft), out dL))
                {
                    this.Left = dL;
                }

                double dT;
                if (double.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.PositionenProtokollTop), out dT))
                {
                    this.Top = dT;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores the rendered size (ActualHeight/ActualWidth) and the position. A minimized window
        /// is stored as its last other state, or as Normal if none is known.
        /// </summary>
        private void SaveWindowDimensions()
        {
            int WindowSt;

            if (WindowState != WindowState.Minimized)
            {
                WindowSt = (int)this.WindowState;
            }
            else
            {
                // Example: maximized, then minimized and closed: lastWindowState is Maximized, so
                // 2 is saved.
                if (this.lastWindowState != WindowState.Minimized)
                {
                    WindowSt = (int)this.lastWindowState;
                }
                else
                {
                    WindowSt = (int)WindowState.Normal;
                }

            }

            Facade.Instance.SetUserSettings(UserSettingsEnum.PositionenProtokollWindowState.ToString(), WindowSt.ToString());
            Facade.Instance.SetUserSettings(UserSettingsEnum.PositionenProtokollHeight.ToString(), this.ActualHeight.ToString());
            Facade.Instance.SetUserSettings(UserSettingsEnum.PositionenProtokollWidth.ToString(), this.ActualWidth.ToString());
            Facade.Instance.SetUserSettings(UserSettingsEnum.PositionenProtokollLeft.ToString(), this.Left.ToString());
            Facade.Instance.SetUserSettings(UserSettingsEnum.PositionenProtokollTop.ToString(), this.Top.ToString());
        }

        /// <summary>
        /// Copies the saved monitoring settings into the filter controls, configures the timer and
        /// date picker, then runs the first refresh. ToBool falls back to the given default when a
        /// setting is missing.
        /// </summary>
        private void TabMonitoringLoad()
        {

            using (var _ = new WaitCursor())
            {
                SyncSettingsList lSettings = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.Monitoring);

                checkErrorShow.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringErrorTypShow, true);
                checkInfoShow.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringInfoTypShow, true);
                checkImortantInfoShow.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringImortantInfoTypShow, true);
                checkExtendedShow.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringExtendedTypShow, true);
                checkDebugShow.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringDebugTypShow, true);
                checkWithStackTrace.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringShowWithStackTrace, false); 

                checkMainAppShow.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringMainAppTypShow, true);
                checkEmailSenden.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringEmailTypShow, true);
                checkRemindern.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringRemindernTypShow, true);
                checkOoOShow.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringOoOTypShow, true);
                checkEWSShow.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringEWSTypShow, true);
                checkBerichtShow.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringZEBerichtShow, true);
                checkFingerShow.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringFingerShow, true);
                checkKernArbeitsZeit.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringKernArbeitsZeit, true);

                checkSuiteShow.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringAppSuiteShow, false);
                // The UMWeb default follows the Suite box, so checkSuiteShow must be assigned
                // first; the ZE sync box at 241 likewise follows checkSyncServiceShow.
                checkUMWebShow.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringAppUMWebShow, (bool)checkSuiteShow.IsChecked);
                checkZEClientShow.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringAppZEClientShow, false);
                checkZEWebShow.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringAppZEWebShow, false);
                checkSyncServiceShow.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringAppSyncServiceShow, true);
                checkEvroLorWeb.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringAppSuiteWebShow, false);
                checZE_V2.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringAppZEV2Show, false);
                checInfoBoard.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringAppInfoBoardShow, false);
                checkZESyncServiceShow.IsChecked = lSettings.ToBool(SyncSettingsEnum.MonitoringAppZESyncServiceShow, (bool)checkSyncServiceShow.IsChecked);

                // With the default of 10 the timer fires every 10 seconds.
                numSyncInterval.Value = lSettings.ToInt(SyncSettingsEnum.MonitoringSyncInterval, 10);
                syncMonitoringRefreshTimer.Interval = TimeSpan.FromSeconds(numSyncInterval.ValueDefault());


                // Same rule as in dateFilterNach_SelectedDateChanged: a date filter before
                // yesterday turns auto-sync off and locks the toggle.
                if (rcbNach.IsChecked == true && dateFilterNach.SelectedDate.HasValue &&
                    dateFilterNach.SelectedDate.Value < DateTime.Now.AddDays(-1).Date)
                {
                    sbtnMonitoringSunc.Value = false;
                    sbtnMonitoringSunc.IsEnabled = false;
                }
                else
                {
                    sbtnMonitoringSunc.Value = true;
                    sbtnMonitoringSunc.IsEnabled = true;
                }

                // The timer is started by the refresh at the end of this method or by
                // Window_IsVisibleChanged, not here.
                syncMonitoringRefreshTimer.Tick += syncMonitoringRefreshTimer_Tick;

                // The date is set before the handler is subscribed, so this assignment does not
                // trigger a refresh.
                dateFilterNach.SelectedDate = DateTime.Now;
                dateFilterNach.SelectedDateChanged += dateFilterNach_SelectedDateChanged;

                // The job-type box only affects SyncService entries, so it is usable only while
                // that module is shown.
                if (checkSyncServiceShow.IsChecked == true)
                {
                    boxMonitoringTypFilter.IsEnabled = true;
                }
                else
                {
                    boxMonitoringTypFilter.IsEnabled = false;
                }

                // Debug entries are hidden unconditionally by RefreshLogsInMonitoring_New, so
                // their box is hidden too.
                checkDebugShow.Visibility = Visibility.Hidden;

                // SetSelectedJob runs the refresh itself on the job path.
                if (mainWindow.selectedJobForLogs != null)
                {
                    SetSelectedJob();



                }
                else
                {
                    RefreshLogsInMonitoring();
                }
            }
        }

        /// <summary>
        /// Does nothing without a job. Otherwise it labels and checks the job radio button, e.g.
        /// "Name, Template" for a SendMessages job with a template. Setting timeFilterAltValue to 2
        /// makes a later click on the radio whose Tag is 2 count as no change, and
        /// isTimeFilterChanged makes the refresh start from an empty list. That refresh is not
        /// immediate, so it fetches nothing while the auto-sync toggle is off.
        /// </summary>
        public void SetSelectedJob()
        {
            if (mainWindow.selectedJobForLogs != null)
            {
                rcbSelectedJob.Visibility = Visibility.Visible;
                if (mainWindow.selectedJobForLogs.JobTyp == SyncServiceJobs.SendMessages && !(string.IsNullOrWhiteSpace(mainWindow.selectedJobForLogs.EmailTemplateName)))
                {
                    rcbSelectedJob.Content = mainWindow.selectedJobForLogs.Name + ", " + mainWindow.selectedJobForLogs.EmailTemplateName;
                }
                else
                {
                    rcbSelectedJob.Content = mainWindow.selectedJobForLogs.Name;
                }
                rcbSelectedJob.IsChecked = true;
                timeFilterAltValue = 2;

                isTimeFilterChanged = true;
                RefreshLogsInMonitoring();
            }
        }

        /// <summary>
        /// needNewLogs false skips fetching and only reapplies filters; istSofort true bypasses the
        /// auto-sync toggle.
        /// </summary>
        private void RefreshLogsInMonitoring(bool needNewLogs = true, bool istSofort = false)
        {
            GC.Collect();

            // This return comes before Stop, so the timer keeps ticking and each tick ends here
            // until the toggle is switched on.
            if (istSofort == false && sbtnMonitoringSunc.Value == false && needNewLogs == true)
            {
                return;
            }

            // Stopping here and starting again at the end makes the next tick come a full interval
            // after this refresh finishes.
            syncMonitoringRefreshTimer.Stop();

            t = DateTime.Now;
            Console.WriteLine("RefreshLogsInMonitoring ..... START");

            if (rcbFomJsonText.IsChecked != true)
            {
                tempList.Clear();
            }
            bool isNeedRefresh = false;
            if (needNewLogs)
            {
                // Server time, minus one second, is used for day detection and as the next
                // lastRefreshTime.
                DateTime newTimeFilter = SyncManager.GetSQLTime().DateTime.AddSeconds(-1);
                // Example: dayFleg 14 and server time now on the 15th: dayFleg becomes 15, a full
                // reload is forced and the date filter moves from the 15th to the 14th.
                if (dayFleg != newTimeFilter.Day)
                {
                    dayFleg = newTimeFilter.Day;

                    if (rcbFomJsonText.IsChecked != true)
                    {
                        isTimeFilterChanged = true;

                        if (dateFilterNach.SelectedDate.HasValue)
                        {
                            // After TabMonitoringLoad has subscribed the handler, this assignment
                            // runs a nested immediate refresh. That refresh resets
                            // isTimeFilterChanged on its way out, so the steps below see the state
                            // it left.
                            dateFilterNach.SelectedDate = dateFilterNach.SelectedDate.Value.AddDays(-1);
                        }
                    }
                }

                if (isTimeFilterChanged == true)
                {
                    // A full reload starts from an empty list, so the merge below inserts the
                    // whole batch.
                    listOfLogs.Clear();
                }

                if (rcbAktuelle.IsChecked == true)
                {
                    // Incremental: only entries since the previous fetch.
                    tempList = Facade.Instance.GetLogs(lastRefreshTime, infoShov: true, errorShov: true, important: true);
                    lastRefreshTime = newTimeFilter;
                }
                else if (rcbNach.IsChecked == true)
                {
                    if (dateFilterNach.SelectedDate.HasValue)
                    {
                        if (isTimeFilterChanged == true)
                        {
                            // Full reload from midnight of the selected date; later refreshes
                            // continue incrementally from lastRefreshTime.
                            tempList = Facade.Instance.GetLogs(dateFilterNach.SelectedDate.Value.Date, infoShov: true, errorShov: true, important: true);
                            lastRefreshTime = newTimeFilter;
                        }
                        else
                        {
                            tempList = Facade.Instance.GetLogs(lastRefreshTime, infoShov: true, errorShov: true, important: true);
                            lastRefreshTime = newTimeFilter;
                        }

                    }
                    else
                    {
                        // Without a date, logs from today's midnight are loaded and
                        // lastRefreshTime is left unchanged.
                        tempList = Facade.Instance.GetLogs(DateTime.Now.Date, infoShov: true, errorShov: true, important: true);
                    }
                }
                else if (rcbSelectedJob.IsChecked == true)
                {
                    if (mainWindow.selectedJobForLogs != null)
                    {
                        // The job's full log is fetched each time; the LogdId check keeps only
                        // entries not yet listed. Without a job, tempList stays empty.
                        tempList = Facade.Instance.GetLogsFromJob(mainWindow.selectedJobForLogs.SyncJobId);
                    }
                }
                else if (rcbFomJsonText.IsChecked == true)
                {
                    // The entries parsed from the file are still in tempList and are merged again
                    // below.
                    listOfLogs.Clear();
                }

                Console.WriteLine($"RefreshLogsInMonitoring; GetLogs is over ({tempList.Count }): " + Math.Round((DateTime.Now - t).TotalMilliseconds).ToString());

                int count = listOfLogs.Count;
                // An empty list takes the whole batch without lookups. Each entry goes to index 0,
                // so the batch order is reversed: A, B, C becomes C, B, A.
                if (listOfLogs.Count == 0)
                {
                    foreach (var log in tempList)
                    {
                        listOfLogs.Insert(0, log);
                    }

                    isNeedRefresh = true;
                }
                else
                {
                    // Otherwise each entry is inserted only if its LogdId is new; every check
                    // scans the whole list.
                    foreach (var log in tempList)
                    {
                        if (!listOfLogs.Any(l => l.LogdId == log.LogdId))
                        {
                            listOfLogs.Insert(0, log);
                            isNeedRefresh = true;
                        }
                    }
                }

                count = listOfLogs.Count - count;

                Console.WriteLine($"RefreshLogsInMonitoring; List of Logs is over, new logs is {count}: " + Math.Round((DateTime.Now - t).TotalMilliseconds).ToString());
            }

            // The view is rebuilt only when something new arrived, or for a filter-only call.
            if (isNeedRefresh || needNewLogs == false)
            {
                RefreshLogsInMonitoring_New();
            }

            isTimeFilterChanged = false;
            Console.WriteLine("RefreshLogsInMonitoring; END: " + Math.Round((DateTime.Now - t).TotalMilliseconds).ToString());

            syncMonitoringRefreshTimer.Start();
        }

        /// <summary>
        /// Sets IsVisible on every entry of listOfLogs and rebinds the list to the visible ones.
        /// Rules are checked in order; the first that matches hides the entry, and an entry that
        /// passes them all becomes visible. The ItemsSource is detached first so the list is not
        /// bound while the flags change.
        /// </summary>
        private void RefreshLogsInMonitoring_New()
        {
            listMonitoringLogs.ItemsSource = null;

            foreach (LogData log in listOfLogs)
            {
                if (checkInfoShow.IsChecked == false && log.ErrorTyp == LogErrorTyp.Info)
                {
                    log.IsVisible = false;
                    continue;
                }

                if (checkImortantInfoShow.IsChecked == false && log.ErrorTyp == LogErrorTyp.ImortantInfo)
                {
                    log.IsVisible = false;
                    continue;
                }

                if (checkExtendedShow.IsChecked == false && log.ErrorTyp == LogErrorTyp.ExtenedInfo)
                {
                    log.IsVisible = false;
                    continue;
                }

                if (checkErrorShow.IsChecked == false && log.ErrorTyp == LogErrorTyp.Error)
                {
                    log.IsVisible = false;
                    continue;
                }
                // Debug entries are hidden whatever the check boxes say.
                if (log.ErrorTyp == LogErrorTyp.Debug)
                {
                    log.IsVisible = false;
                    continue;
                }

                // Suite covers both QuavaTor and UMLib entries; ZE Web below covers
                // ZeiterfassungWeb and AbwesenheitWeb.
                if (checkSuiteShow.IsChecked == false && (log.AppModul == LogAppModul.QuavaTor || log.AppModul == LogAppModul.UMLib))
                {
                    log.IsVisible = false;
                    continue;
                }
                if (checkUMWebShow.IsChecked == false && log.AppModul == LogAppModul.UMWeb)
                {
                    log.IsVisible = false;
                    continue;
                }
                if (checkZEClientShow.IsChecked == false && log.AppModul == LogAppModul.ZeiterfassungClient)
                {
                    log.IsVisible = false;
                    continue;
                }
                if (checkZEWebShow.IsChecked == false && (log.AppModul == LogAppModul.ZeiterfassungWeb || log.AppModul == LogAppModul.AbwesenheitWeb))
                {
                    log.IsVisible = false;
                    continue;
                }
                if (checkZESyncServiceShow.IsChecked == false && log.AppModul == LogAppModul.ZeitErfassungSync)
                {
                    log.IsVisible = false;
                    continue;
                }
                if (checkSyncServiceShow.IsChecked == false && log.AppModul == LogAppModul.SyncService)
                {
                    log.IsVisible = false;
                    continue;
                }

                if (checkEvroLorWeb.IsChecked == false && log.AppModul == LogAppModul.EvroLorWeb)
                {
                    log.IsVisible = false;
                    continue;
                }
                if (checZE_V2.IsChecked == false && log.AppModul == LogAppModul.ZeitErfassungV2)
                {
                    log.IsVisible = false;
                    continue;
                }
                if (checInfoBoard.IsChecked == false && log.AppModul == LogAppModul.InfoBoard)
                {
                    log.IsVisible = false;
                    continue;
                }

                // Job-context rules apply only to SyncService entries while that module is shown;
                // KontextTyp is compared with SyncServiceJobs values cast to int.
                if(checkSyncServiceShow.IsChecked == true && log.AppModul == LogAppModul.SyncService)
                { 
                    if (checkMainAppShow.IsChecked == false && (log.KontextTyp == (int)SyncServiceJobs.ServiceStop || log.KontextTyp == (int)SyncServiceJobs.ServiceStopped) || log.KontextTyp == 0)
                    {
                        log.IsVisible = false;
                        continue;
                    }

                    if (checkEmailSenden.IsChecked == false && (log.KontextTyp == 202 || log.KontextTyp == (int)SyncServiceJobs.SendMessagesJob))
                    {
                        log.IsVisible = false;
                        continue;
                    }

                    if (checkRemindern.IsChecked == false && log.KontextTyp == (int)SyncServiceJobs.Reminder)
                    {
                        log.IsVisible = false;
                        continue;
                    }

                    if (checkOoOShow.IsChecked == false && log.KontextTyp == (int)SyncServiceJobs.OutOfOfficeDay)
                    {
                        log.IsVisible = false;
                        continue;
                    }

                    if (checkBerichtShow.IsChecked == false && (log.KontextTyp == (int)SyncServiceJobs.ZEBericht || log.KontextTyp == (int)SyncServiceJobs.UMBericht))
                    {
                        log.IsVisible = false;
                        continue;
                    }

                    if (checkEWSShow.IsChecked == false && log.KontextTyp == (int)SyncServiceJobs.EWSSyncronization)
                    {
                        log.IsVisible = false;
                        continue;
                    }

                    if (checkFingerShow.IsChecked == false && log.KontextTyp == (int)SyncServiceJobs.FingerPeriod)
                    {
                        log.IsVisible = false;
                        continue;
                    }

                    if (checkKernArbeitsZeit.IsChecked == false && log.KontextTyp == (int) SyncServiceJobs.JedeMitabeiterArbeitsZeitBerechnung)
                    {
                        log.IsVisible = false;
                        continue;
                    }
                }

                // The search test runs last, on the displayed message text.
                var msg = log.MessageSyncShow;
                if (!VariousServices.ContainsAny(txtSearch.Text, msg))
                {
                    log.IsVisible = false;
                    continue;
                }

                log.IsVisible = true;
            }


            // WithTrace is a static flag, so it affects how every LogData shows its message.
            LogData.WithTrace = (bool)checkWithStackTrace.IsChecked;

            // The Where is lazy; the list evaluates it when it enumerates its items.
            listMonitoringLogs.ItemsSource = listOfLogs.Where(l => l.IsVisible == true);

            // Status line: visible entries after filtering / all entries held.
            int countA = listOfLogs.Count;
            int count = listMonitoringLogs.Items.Count;
            txtLogStatus.Text = $"{count} {SuiteI18N.Res("SyncServiceTabMonitorinLblNachFilter")} / {countA} {SuiteI18N.Res("SyncServiceTabMonitorinLblGesamt")}";

            Console.WriteLine("RefreshLogsInMonitoring; Send to Kontroll is over: " + Math.Round((DateTime.Now - t).TotalMilliseconds).ToString());

            GC.Collect();
        }
        #endregion

        /// <summary>
        /// Shared click handler for the filter boxes. It enables the job-type box together with the
        /// SyncService box, saves the clicked control's setting and reapplies the filters without
        /// fetching.
        /// </summary>
        private void checkMonitoring_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (checkSyncServiceShow.IsChecked == true)
                {
                    boxMonitoringTypFilter.IsEnabled = true;
                }
                else
                {
                    boxMonitoringTypFilter.IsEnabled = false;
                }

                using (var _ = new WaitCursor())
                {
                    SaveSyncServiceSetting(sender, SyncSettingsTyp.Monitoring);
                    RefreshLogsInMonitoring(needNewLogs: false);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
            }
        }

        /// <summary>
        /// Saves one monitoring setting keyed by the control's Tag. Types are compared exactly, so
        /// any other control type saves nothing. A text box is saved only when its Uid holds "1",
        /// and the Uid is cleared so the same edit is not saved again on the next focus loss. A
        /// numeric value is truncated to an integer, e.g. 12.7 becomes "12".
        /// </summary>
        private void SaveSyncServiceSetting(object sender, SyncSettingsTyp syncSettingsTyp)
        {
            string tag = "";
            string value = "";
            bool needSave = false;

            if (sender.GetType() == typeof(TextBox))
            {
                TextBox rcb = (TextBox)sender;

                tag = (string)rcb.Tag;
                value = (string)rcb.Text;
                needSave = rcb.Uid != null && rcb.Uid == "1";

                rcb.Uid = "";
            }
            else if (sender.GetType() == typeof(CheckBox))
            {
                CheckBox ckb = (CheckBox)sender;
                tag = (string)ckb.Tag;
                value = ckb.IsChecked.Value.ToString();
                needSave = true;
            }
            else if(sender.GetType() == typeof(NumericUpDownControl))
            {
                NumericUpDownControl numericUpDown = (NumericUpDownControl)sender;

                tag = (string)numericUpDown.Tag;
                value = ((int)(numericUpDown.Value.Value)).ToString();
                needSave = true;
            }

            if(needSave)
            {
                SyncSetting syncSetting = new SyncSetting(syncSettingsTyp, 0, tag, value);
                Facade.Instance.SaveSyncServiceSetting(syncSetting);
            }
        }

        /// <summary>
        /// Handles a time-filter radio button. A repeat click on the current one does nothing;
        /// otherwise a full reload is forced and the auto-sync toggle is set for the new mode.
        /// </summary>
        private void optTimeFilter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var _ = new WaitCursor())
                {
                    // The Tag must parse as an integer; otherwise the FormatException is logged
                    // below.
                    int v = int.Parse((string)((RadioButton)sender).Tag);

                    if (v != timeFilterAltValue)
                    {
                        timeFilterAltValue = v;

                        isTimeFilterChanged = true;

                        // Here any date before today disables auto-sync; the immediate refresh
                        // still loads that date once.
                        if (rcbNach.IsChecked == true && dateFilterNach.SelectedDate.HasValue &&
                            dateFilterNach.SelectedDate.Value < DateTime.Now.Date)
                        {
                            RefreshLogsInMonitoring(istSofort: true);
                            sbtnMonitoringSunc.Value = false;
                            sbtnMonitoringSunc.IsEnabled = false;
                        }
                        else if (rcbAktuelle.IsChecked == true)
                        {
                            // The toggle is switched on before the refresh, because a
                            // non-immediate refresh returns early while it is off.
                            sbtnMonitoringSunc.Value = true;
                            sbtnMonitoringSunc.IsEnabled = true;
                            RefreshLogsInMonitoring();
                        }
                        else if (rcbFomJsonText.IsChecked == true)
                        {
                            sbtnMonitoringSunc.Value = false;
                            sbtnMonitoringSunc.IsEnabled = false;
                            // With tempList cleared, JSON mode shows an empty list until
                            // btnLoadJson_Click loads a file.
                            tempList.Clear();
                            RefreshLogsInMonitoring(istSofort: true);
                        }
                        else
                        {
                            // The toggle is forced on only for this refresh, to pass the early
                            // return, then restored. Example: toggle off, job radio clicked: it
                            // becomes true, the job's logs load, and it goes back to false.
                            bool oldSyncValue = sbtnMonitoringSunc.Value;
                            sbtnMonitoringSunc.IsEnabled = true;
                            sbtnMonitoringSunc.Value = true;
                            RefreshLogsInMonitoring();
                            sbtnMonitoringSunc.Value = oldSyncValue;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
            }
        }

        /// <summary>
        /// Empties the list and moves lastRefreshTime to the current server time, so the next
        /// incremental fetch returns only newer entries.
        /// </summary>
        private void btnErase_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                listOfLogs.Clear();
                lastRefreshTime = SyncManager.GetSQLTime().DateTime.AddSeconds(-1);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
            }
        }

        /// <summary>
        /// An exception thrown after the Stop in RefreshLogsInMonitoring is logged here and leaves
        /// the timer stopped until something starts it again.
        /// </summary>
        private void syncMonitoringRefreshTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                RefreshLogsInMonitoring();
            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
            }
        }

        /// <summary>
        /// A new date forces a full reload, run immediately whatever the toggle state.
        /// </summary>
        private void dateFilterNach_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                using (var _ = new WaitCursor())
                {
                    isTimeFilterChanged = true;
                    RefreshLogsInMonitoring(istSofort: true);
                }

                // Auto-sync is blocked only for dates before yesterday; today or yesterday keep it
                // available. The refresh above runs before this check and loads whatever the
                // toggle's previous state.
                if (rcbNach.IsChecked == true && dateFilterNach.SelectedDate.HasValue &&
                            dateFilterNach.SelectedDate.Value < DateTime.Now.AddDays(-1).Date)
                {
                    sbtnMonitoringSunc.Value = false;
                    sbtnMonitoringSunc.IsEnabled = false;
                }
                else
                {
                    sbtnMonitoringSunc.Value = true;
                    sbtnMonitoringSunc.IsEnabled = true;
                }

            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
            }
        }
        
        /// <summary>
        /// needNewLogs false only reapplies filters, including the search text, without fetching.
        /// </summary>
        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                RefreshLogsInMonitoring(false);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
            }
        }
        /// <summary>
        /// Manual sync: fetches immediately even while the auto-sync toggle is off.
        /// </summary>
        private void btnSynchronize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RefreshLogsInMonitoring(istSofort: true);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
            }
        }
        /// <summary>
        /// Changes only the timer interval; the value is saved through the control's own save
        /// handlers.
        /// </summary>
        private void numSyncInterval_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                syncMonitoringRefreshTimer.Interval = TimeSpan.FromSeconds(numSyncInterval.ValueDefault());
            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
            }
        }
        /// <summary>
        /// This and the following buttons each ask Facade to queue one job; failures are logged and
        /// the log list is left unchanged.
        /// </summary>
        private void btnSynchronizeEmail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Facade.Instance.AddSendMessagesJob_Sofort();
            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
            }
        }

        private void btnFingerBuchung_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Facade.Instance.AddFingerJob(); 
            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
            }
        }

        private void btnReminderSofort_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Facade.Instance.AddReminder_Sofort();
            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
            }
        }

        private void btnSynchronizeOOF_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Facade.Instance.AddOutOfOfficeDayJob_Sofort();
            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
            }
        }
        private void btnMaintenanceJob_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Facade.Instance.AddMaintenanceJob();
            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
            }
        }
        private void btnSynchronizeEWS_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The LCID is turned into a culture name, e.g. 1031 becomes "de-DE".
                Facade.Instance.AddEWSSofortJob_Sofort(new CultureInfo(mainWindow.LCID).Name);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
            }
        }
        /// <summary>
        /// Saves on focus loss; a text box is saved only when marked as changed (see
        /// SaveSyncServiceSetting).
        /// </summary>
        private void Monitoring_Control_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveSyncServiceSetting(sender, SyncSettingsTyp.Monitoring);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
            }
        }

        /// <summary>
        /// With isLastState it restores the last non-minimized state. Otherwise it toggles between
        /// minimized and that state.
        /// </summary>
        public void MyShowDialog(bool isLastState = false)
        {
            if (isLastState == true)
            {
                WindowState = this.lastWindowState;
            }
            else
            {
                if (WindowState == WindowState.Minimized)
                {
                    WindowState = this.lastWindowState;
                }
                else
                {
                    WindowState = WindowState.Minimized;
                }
            }
        }

        /// <summary>
        /// Minimizing stops the timer and restoring restarts it. lastWindowState records only
        /// states other than Minimized.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.WindowState != WindowState.Minimized)
                {
                    if (syncMonitoringRefreshTimer.IsEnabled == false)
                    {
                        syncMonitoringRefreshTimer.Start();
                    }
                }
                else
                {
                    syncMonitoringRefreshTimer.Stop();
                }

                if (WindowState != WindowState.Minimized)
                {
                    this.lastWindowState = this.WindowState;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
            }
        }
        /// <summary>
        /// Two separate try blocks so that a failed save still drops mainWindow's reference to this
        /// window.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveWindowDimensions();
            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
            }

            try
            {
                mainWindow.dialogProtokoll = null;
            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
            }
        }


        /// <summary>
        /// Copies the selected entries' messages, one per line; with nothing selected the text is
        /// empty.
        /// </summary>
        private void btnSelectedToClipboard_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string stringToClipBoard = string.Empty;

                if (listMonitoringLogs.SelectedItems.Count > 0)
                {
                    foreach (LogData log in listMonitoringLogs.SelectedItems)
                    {
                        stringToClipBoard += log.MessageSyncShow + Environment.NewLine;
                    }
                }

                Clipboard.SetText(stringToClipBoard, TextDataFormat.UnicodeText);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
            }
        }

		/// <summary>
		/// Items holds the filtered view, so only visible entries are copied.
		/// </summary>
		private void btnNachToClipboard_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				string stringToClipBoard = string.Empty;

				foreach (LogData log in listMonitoringLogs.Items)
				{
					stringToClipBoard += log.MessageSyncShow + Environment.NewLine;
				}

				Clipboard.SetText(stringToClipBoard, TextDataFormat.UnicodeText);
			}
			catch (Exception ex)
			{
				AppLog.Error(ex);
			}
		}

		/// <summary>
		/// Copies every held entry, including those hidden by filters.
		/// </summary>
		private void btnGesamtyToClipboard_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				string stringToClipBoard = string.Empty;

				foreach (LogData log in listOfLogs)
				{
					stringToClipBoard += log.MessageSyncShow + Environment.NewLine;
				}

				Clipboard.SetText(stringToClipBoard, TextDataFormat.UnicodeText);
			}
			catch (Exception ex)
			{
				AppLog.Error(ex);
			}
		}


        /// <summary>
        /// Loads a JSON array of LogData and shows it through an immediate refresh. The entries
        /// reach the view only while rcbFomJsonText is checked, since the refresh clears tempList
        /// in every other mode.
        /// </summary>
        private void btnLoadJson_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();

                // Filter in display|pattern form, limiting the dialog to .json files.
                openFileDialog.Filter = "*.json,|*.json;";
                openFileDialog.RestoreDirectory = true;

                // Cancelling returns before the current list is touched.
                if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                listOfLogs.Clear();
                string json = File.ReadAllText(openFileDialog.FileName);

                // Json.NET fills tempList; the refresh then re-merges it into the cleared list.
                tempList = (List<LogData>)JsonConvert.DeserializeObject(json, typeof(List<LogData>));
                RefreshLogsInMonitoring(istSofort: true);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
            }
        }

        /// <summary>
        /// Queues the job through Facade right away; failures are logged.
        /// </summary>
        private void btnKernArbeitsZeit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Facade.Instance.AddKernArbeitsZeit_Sofort();
            }
            catch (Exception ex)
            {
                AppLog.Error(ex);
            }
        }
    }
}
