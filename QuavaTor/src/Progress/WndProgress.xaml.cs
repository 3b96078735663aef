/*
 * Runs one long job on a BackgroundWorker while this window shows a progress bar, title, header
 * and footer, then closes itself. Window_ContentRendered pauses the main window's entriesSyncTimer
 * and starts the job from the arguments map. worker_DoWork picks the job by its work type and
 * sends state maps through ReportProgress, and worker_ProgressChanged applies them on the UI
 * thread; worker_Completed restarts the timer and closes the window. While IsFinished is false,
 * Window_Closing refuses to close, raises IsProgressCancel and starts a second worker that blinks
 * the bar red and green until the job ends.
 */
using QuavaTor.Businnes;
using QuavaTor.Core;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QuavaTor.Progress
{
    /// <summary>
    /// Interaktionslogik für WndProgress.xaml
    /// </summary>
    public partial class WndProgress : Window
    {
        #region Fields (8) 
        /// <summary>
        /// Taken from Application.Current.MainWindow in the constructor; its entriesSyncTimer is
        /// stopped while the job runs and started again when the job completes.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Runs the job chosen in worker_DoWork; it is created only when arguments has keys and is
        /// set to null on completion.
        /// </summary>
        private BackgroundWorker worker;
        /// <summary>
        /// Created by Window_Closing when a close is refused; it only toggles the bar colour until
        /// IsFinished becomes true.
        /// </summary>
        private BackgroundWorker waitWorker;
        /// <summary>
        /// Set to true when the user tries to close before the job ends; it is passed by reference
        /// to FillWorkDaysShadowTable, so that call can see the request while it runs.
        /// </summary>
        public bool IsProgressCancel = false;
        /// <summary>
        /// Decides whether Window_Closing lets the window close, and ends the loop in
        /// waitWorker_DoWork. It is set when there is no job or when the job completes, is written
        /// on the UI thread and is read on the wait worker's thread.
        /// </summary>
        private bool IsFinished = false;
        /// <summary>
        /// Empty by default, so a window built with the parameterless constructor runs no job and
        /// can be closed at once.
        /// </summary>
        protected EvroLor.Utils.StringHashMap arguments = new EvroLor.Utils.StringHashMap();
        /// <summary>
        /// Work type read from the arguments in worker_DoWork; the switch there branches on it.
        /// </summary>
        private int progressTyp;

        /// <summary>
        /// Reset to zero at the start of the new-year job.
        /// </summary>
        public int isChangedCount = 0; 
        #endregion Fields 

        #region Constructors (2) 
        /// <summary>
        /// WndProgress constructor
        /// </summary>
        public WndProgress()
        {
            InitializeComponent();

            this.mainWindow = Application.Current.MainWindow as MainWindow;
        }

        /// <summary>
        /// WndProgress constructor
        /// </summary>
        public WndProgress(EvroLor.Utils.StringHashMap arguments)
            : this()
        {
            // Replaces the default empty map; Window_ContentRendered starts work only if this map
            // has at least one key.
            this.arguments = arguments;
        }
        #endregion Constructors 

        #region Methods (11) 
        /// <summary>
        /// Window_ContentRendered event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Window_ContentRendered(object sender, EventArgs e)
        {
            // Starting on ContentRendered lets the window be drawn before the job begins. With no
            // keys there is nothing to run, so the window is marked finished and Window_Closing
            // lets it close.
            if (arguments.GetKeys().Count > 0)
            {
                //Stop synchronize Timer before Progress started
                if(this.mainWindow.entriesSyncTimer.IsEnabled)
                {
                    this.mainWindow.entriesSyncTimer.Stop();
                }

                worker = new BackgroundWorker();
                worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                // Must be true, or the ReportProgress calls in worker_DoWork throw
                // InvalidOperationException.
                worker.WorkerReportsProgress = true;
                worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_Completed);

                // The whole map reaches worker_DoWork as e.Argument.
                worker.RunWorkerAsync(arguments);
            }
            else
            {
                IsFinished = true;
            }
        }

        /// <summary>
        /// worker_Completed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void worker_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            //Continue Synchronizisation
            if (!this.mainWindow.entriesSyncTimer.IsEnabled)
            {
                this.mainWindow.entriesSyncTimer.Start();
            }

            // This runs on the UI thread whether DoWork ended normally or threw; e.Error is not
            // read here.
            this.worker = null;
            // IsFinished must be set before Close, otherwise Window_Closing would cancel the close
            // and start the blinking wait worker.
            IsFinished = true;

            Close();
        }

        /// <summary>
        /// worker_ProgressChanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // -1 is how worker_DoWork asks to update only the texts and leave the bar where it is;
            // any other value, such as 50 or 100, is written to the bar as given.
            if (e.ProgressPercentage != -1)
            {
                this.progress.Value = e.ProgressPercentage;
            }

            if (e.UserState != null)
            {
                // UserState must be a StringHashMap; the keys title, header and footer are each
                // optional and are applied independently.
                EvroLor.Utils.StringHashMap state = (EvroLor.Utils.StringHashMap)e.UserState;

                if (state.ContainsKey("title"))
                {
                    string title = (string)state.Value("title");
                    // An empty title is ignored, so the window keeps its current title.
                    if (title.Length > 0)
                    {
                        Title = title;
                    }
                }
                if (state.ContainsKey("header"))
                {
                    string headerText = (string)state.Value("header");
                    // Exceptions from setting the header or footer are swallowed, here and below,
                    // so a failed text update does not stop the remaining keys from being applied.
                    try
                    {
                        this.txtHeader.Text = headerText;
                    }
                    catch (Exception)
                    {
                    }
                }
                if (state.ContainsKey("footer"))
                {
                    string footerText = (string)state.Value("footer");
                    try
                    {
                        this.txtFooter.Text = footerText;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// DoWork method
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a pool thread. The outer map holds the work type and a nested parameter map,
            // and the nested map carries the Facade plus the texts and values each job needs. If
            // the work type value is null, nothing runs and the worker completes at once.
            EvroLor.Utils.StringHashMap parameters = (EvroLor.Utils.StringHashMap)e.Argument;
            if (parameters.Value(Enums.ProgressUnit.Worktype) != null)
            {
                progressTyp = (int)parameters.Value(Enums.ProgressUnit.Worktype);
                var parameter = parameters.Value(Enums.ProgressUnit.Parameter) as EvroLor.Utils.StringHashMap;
                // The facade is read from the nested map, so that map must be present for every
                // work type.
                QuavaTor.Businnes.Facade facade = (QuavaTor.Businnes.Facade)parameter.Value(Enums.ProgressUnit.Facade);
                EvroLor.Utils.CalendarEntryList ceList = new EvroLor.Utils.CalendarEntryList();

                switch (progressTyp)
                {
                    case (int)Enums.ProgressWorktype.AlleMonatszwischenstaendeAktualisieren:
                        // Only employees whose AbsUser.AppVisible is true are handled; the facade
                        // call runs once per such employee ID, with no progress reported.
                        var myMitarbeiters = facade.GetAllMitarbeiters().FindAll(m => m.AbsUser.AppVisible);
                        foreach (var Mitarbeiter in myMitarbeiters)
                        {
                            facade.AktualisierungMonatzwischenstaendeAlleNichtAbgeschlMonate((long)Mitarbeiter.ID, null);
                        }
                        break;
                    case (int)Enums.ProgressWorktype.Mitarbeiter_ShadowTableUpdate:
                        // Sends only the title, with -1 so that the bar value stays unchanged.
                        if (sender != null && parameter != null)
                        {
                            var text = (string)parameter.Value("DialogTimeLineSpinningProgressFillHistorische");
                            EvroLor.Utils.StringHashMap state = new EvroLor.Utils.StringHashMap();
                            state.Add("title", text);

                            var backgroundWorker = sender as BackgroundWorker;
                            backgroundWorker.ReportProgress(-1, state);
                        }

                        // The employee comes from the nested map under "ma"; its FullName is
                        // passed to string.Format for the header text.
                        var ma = (Evrolor.Zeiterfassung.Data.Mitarbeiter)parameter.Value("ma");

                        if (sender != null)
                        {
                            EvroLor.Utils.StringHashMap state = new EvroLor.Utils.StringHashMap();

                            var header = (string)parameter.Value("ProgressMsgHistorischeArbeitMitarbeiterWerdenBerechnet");
                            header = string.Format(header, ma.FullName);
                            state.Add("header", header);

                            var backgroundWorker = sender as BackgroundWorker;
                            // The bar jumps to 50 before the single shadow-table update for this
                            // employee, and to 100 after it.
                            backgroundWorker.ReportProgress(50, state);
                            facade.UpdateWorkDaysShadowTable(ma.ID);
                        }

                        var backgroundWorker1 = sender as BackgroundWorker;
                        backgroundWorker1.ReportProgress(100, null);
                        break;
                    case (int)Enums.ProgressWorktype.All_ShadowTableUpdate:
                        // The facade receives the cancel flag by reference, the worker as sender
                        // and the nested map, so it can report progress through the worker and
                        // read IsProgressCancel during the fill.
                        if (sender != null && parameter != null)
                        {
                            var text = (string)parameter.Value("DialogTimeLineSpinningProgressFillHistorische");
                            EvroLor.Utils.StringHashMap state = new EvroLor.Utils.StringHashMap();
                            state.Add("title", text);

                            var backgroundWorker = sender as BackgroundWorker;
                            // Starts the bar at 1 and sets the title.
                            backgroundWorker.ReportProgress(1, state);

                            text = (string)parameter.Value("ProgressMsgHistorischeArbeitMitarbeiterWerdenBerechnet");
                            state.Add("header", text);

                            facade.FillWorkDaysShadowTable(ref IsProgressCancel, sender, parameter);
                        }

                        backgroundWorker1 = sender as BackgroundWorker;
                        backgroundWorker1.ReportProgress(100, null);
                        break;
                    case (int)Enums.ProgressWorktype.NeuesJahrErstellen:
                        if (sender != null && parameter != null)
                        {
                            // The title carries the current calendar year from DateTime.Now, not
                            // the NewJahr value.
                            var text = (string)parameter.Value("ProgressCalendarEntryTitle") + " (" + DateTime.Now.Year.ToString() + ")";
                            EvroLor.Utils.StringHashMap state = new EvroLor.Utils.StringHashMap();
                            state.Add("title", text);

                            var backgroundWorker = sender as BackgroundWorker;
                            backgroundWorker.ReportProgress(-1, state);
                        }

                        // AltJahr and NewJahr must be boxed ints in the nested map, because they
                        // are unboxed directly.
                        int iStartJahr = (int)parameter.Value("AltJahr");
                        int iJahr = (int)parameter.Value("NewJahr");

                        var myMitarbeiters2 = facade.GetAllMitarbeiters().FindAll(m => m.AbsUser.AppVisible);
                        var iFirstJahr = new DateTime(iJahr, 1, 1);

                        int percent;
                        int counter = 0;
                        isChangedCount = 0;

                        foreach (var user in myMitarbeiters2)
                        {
                            counter++;
                            // Percent of employees handled so far, counting the current one.
                            // Math.Round on a decimal rounds halves to even: with 8 employees, the
                            // first gives 12.5 and shows 12, and the third gives 37.5 and shows
                            // 38. An empty list never enters the loop, so the division never sees
                            // zero.
                            percent = (int)Math.Round((decimal)counter / myMitarbeiters2.Count * 100, 0);

                            if (sender != null)
                            {
                                EvroLor.Utils.StringHashMap state = new EvroLor.Utils.StringHashMap();
                                var text = (string)parameter.Value("ProgressMsgMitarbeiterAktualisieren");
                                text = string.Format(text, user.FullName);
                                state.Add("header", text);

                                var backgroundWorker = sender as BackgroundWorker;
                                backgroundWorker.ReportProgress(percent, state);
                            }

                            // With AltJahr 0, every visible employee gets the new year's
                            // calculated leave stored under year 0, and this happens before the
                            // entry and retirement filters below.
                            if (iStartJahr == 0)
                            {
                                var calculatedLeave = Facade.Instance.GetCalculatedAnnualLeave(user.ID, iJahr);
                                Facade.Instance.SetAnnualLeave(user.ID, 0, calculatedLeave, false);
                            }

                            // Employees who join after the new year or retire before it are
                            // skipped; a join or retirement within the new year still counts.
                            if (user.EntryDate.HasValue && user.EntryDate.Value.Year > iJahr)
                            {
                                continue;
                            }

                            if (user.RetirementDate.HasValue && user.RetirementDate.Value.Year < iJahr)
                            {
                                continue;
                            }

                            // Leave is created only when the employee does not have the year yet,
                            // so employees that already have it are left unchanged. The carried
                            // leave is updated after the annual leave is set.
                            if (!Facade.Instance.IsYearExist(user.ID, iJahr))
                            {
                                var annualLeave = Facade.Instance.GetCalculatedAnnualLeave(user.ID, iJahr);
                                Facade.Instance.SetAnnualLeave(user.ID, iJahr, annualLeave, false);
                                Facade.Instance.UpdateCarriedLeaveForUser(user.ID, iJahr);
                            }
                        }
 
                        // The final report sets the bar to 100 and restores the title without the
                        // year.
                        if (sender  != null)
                        {
                            var text = (string)parameter.Value("ProgressCalendarEntryTitle");
                            EvroLor.Utils.StringHashMap state = new EvroLor.Utils.StringHashMap();
                            state.Add("title", text);

                            var backgroundWorker = sender as BackgroundWorker;
                            backgroundWorker.ReportProgress(100, state);
                        }

                        break;
                }
            }
        }

        private void progress_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }

        /// <summary>
        /// Loops every 50 ms until IsFinished becomes true. Every 20 passes, about one second, it
        /// flips between 1 and 0 and reports the new value; the first report is 1, which shows as
        /// red.
        /// </summary>
        private void waitWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            int waitCounter = 0;
            int foregoundColor = 0;
            while (!IsFinished)
            {
                // start new cycle if just finished
                if (waitCounter >= 20)
                {
                    waitCounter = 0;

                    // toggle colors
                    if (foregoundColor == 0)
                    {
                        foregoundColor = 1; // red
                    }
                    else
                    {
                        foregoundColor = 0; // green
                    }

                    // signal change in background thread
                    BackgroundWorker b = (sender as BackgroundWorker);
                    b.ReportProgress(foregoundColor);
                }
                Thread.Sleep(50);  // just to slow down thread for displaying reasons.
                waitCounter++;
            }
        }

        /// <summary>
        /// waitWorker_Completed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void waitWorker_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            this.waitWorker = null;

            // The wait loop ends only once IsFinished is true, so Window_Closing allows this
            // close.
            Close();
        }

        /// <summary>
        /// waitWorker_ProgressChanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void waitWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Only 1 maps to red; 0 or any other value shows green.
            if (e.ProgressPercentage == 1)
            {
                this.progress.Foreground = Brushes.Red;
            }
            else
            {
                this.progress.Foreground = Brushes.Green;
            }
        }

        /// <summary>
        /// Window_Closing events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // user tries to prevent close while working
            if (!IsFinished)
            {
                // Cancelling keeps the window open while the job winds down; worker_Completed
                // closes it later.
                e.Cancel = true;
                this.IsProgressCancel = true;

                waitWorker = new BackgroundWorker();
                waitWorker.DoWork += new DoWorkEventHandler(waitWorker_DoWork);
                // Required for the colour reports from waitWorker_DoWork.
                waitWorker.WorkerReportsProgress = true;
                waitWorker.ProgressChanged += new ProgressChangedEventHandler(waitWorker_ProgressChanged);
                waitWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(waitWorker_Completed);

                // start looping
                waitWorker.RunWorkerAsync(arguments);

                // The status text is looked up in the suite's resources under the given key.
                this.txtImGang.Text = Evrolor.Suite.Core.Services.SuiteI18N.Res("ProgressMsgUnterbrechungIstImGange", null);
            }
            else
            {
                e.Cancel = false;
            }
        }

        /// <summary>
        /// Window_Loaded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded runs before ContentRendered, so these blank texts and a bar at 1 are what the
            // window shows until the job's first report overwrites them.
            this.progress.Value = 1;
            this.txtImGang.Text = "";
            Title = "";
            this.txtHeader.Text = "";
            this.txtFooter.Text = "";
        }

        /// <summary>
        /// Opens "&lt;logFile&gt;_Log.txt" from "EvroLor Solutions\EvroLor Logfiles" under the
        /// roaming AppData folder, using the shell's default program. For example, "Import" opens
        /// Import_Log.txt. If the file is missing, nothing happens.
        /// </summary>
        public static void ShowLogFile(string logFile)
        {
            var  filePath =  Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions\\EvroLor Logfiles"), logFile + "_Log.txt");

            if (File.Exists(filePath))
            {
                Process.Start(filePath);
            }
        }

        #endregion;
    }
}
