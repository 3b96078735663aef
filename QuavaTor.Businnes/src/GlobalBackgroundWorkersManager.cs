/*
 * Runs two kinds of background jobs on BackgroundWorker instances and reports their state to
 * callers. The vacation-year job passes a user and a target year to the database layer, together
 * with a cancel flag by reference and the worker as sender. It turns progress reports into label
 * text raised through InfoEnsureVacationYearChanged. The settings job loads settings for each
 * employee the service returns, and an optional second worker polls its end flag every 200 ms.
 * Each worker property is non-null only while its job runs, so a Start call during a run does
 * nothing.
 */
using System.ComponentModel;
using EvroLor.Utils;
using System.Windows;
using System;
using EvroLor.Utils.Data.BL;

namespace QuavaTor.Businnes
{
    public class GlobalBackgroundWorkersManager
    {
        #region EnsureVacationYrarLogic
        /// <summary>
        /// Shared between Stop, which sets it, and DoWork, which clears it and then hands it to the
        /// database call by reference, so that call works on this same field rather than on a copy.
        /// </summary>
        private bool ensureVacationYearIsCancel = false;

        /// <summary>
        /// Non-null only while a vacation-year run is active; Start checks it to refuse a second
        /// concurrent run, and RunWorkerCompleted clears it.
        /// </summary>
        private BackgroundWorker workerEnsureVacationYear
        { get; set; }

        public event RoutedEventHandler InfoEnsureVacationYearChanged
        {
            // Kept in a Delegate field, so that the class loads where WPF is missing (the sync
            // service under Mono); only subscribing and raising need the WPF type.
            add { infoEnsureVacationYearChanged = Delegate.Combine(infoEnsureVacationYearChanged, value); }
            remove { infoEnsureVacationYearChanged = Delegate.Remove(infoEnsureVacationYearChanged, value); }
        }
        private Delegate infoEnsureVacationYearChanged;
        /// <summary>
        /// The label text travels as the sender argument and the event args are null, so handlers
        /// must read the string from sender.
        /// </summary>
        private void RaiseEventInfoLabelChanged(string infoLabel)
        {
            var handler = (RoutedEventHandler)infoEnsureVacationYearChanged;
            if (handler != null) handler(infoLabel, null);
        }
        /// <summary>
        /// The user and year reach DoWork in a StringHashMap under the keys "usr" and "targetYear",
        /// which must match the lookups there.
        /// </summary>
        public void workerEnsureVacationYear_Start(EvroLor.Utils.AbsenceUser usr, int targetYear)
        {
            if (workerEnsureVacationYear == null)
            {
                StringHashMap parameters = new StringHashMap();
                parameters.Add("usr", usr);
                parameters.Add("targetYear", targetYear);
                workerEnsureVacationYear = new BackgroundWorker();
                workerEnsureVacationYear.DoWork += workerEnsureVacationYear_DoWork;
                // Must be true before RunWorkerAsync, or progress reported through the worker
                // passed on as sender would not be allowed to reach ProgressChanged.
                workerEnsureVacationYear.WorkerReportsProgress = true;
                workerEnsureVacationYear.ProgressChanged += workerEnsureVacationYear_ProgressChanged;
                workerEnsureVacationYear.RunWorkerCompleted += workerEnsureVacationYear_RunWorkerCompleted;
                workerEnsureVacationYear.RunWorkerAsync(parameters);
            }
        }
        /// <summary>
        /// Only sets the flag and does not call CancelAsync, so whether a run stops early depends
        /// on the database call reading the flag.
        /// </summary>
        public void workerEnsureVacationYear_Stop()
        {
            ensureVacationYearIsCancel = true;
        }
        /// <summary>
        /// Runs after DoWork ends, whether it succeeded or threw: the error is logged, an empty
        /// label clears the display, and nulling the worker lets the next Start begin a new run.
        /// </summary>
        private void workerEnsureVacationYear_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null) EvroLor.Utils.Data.BL.AppLogManager.Error(e.Error);
            RaiseEventInfoLabelChanged(string.Empty);
            workerEnsureVacationYear = null;
        }
        /// <summary>
        /// Reports without a UserState are dropped; otherwise state "Step" at 40 percent becomes
        /// "Step (40% abgeschlossen)".
        /// </summary>
        private void workerEnsureVacationYear_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState != null)
            {
                string displayDisplayString = (String)e.UserState + " (" + e.ProgressPercentage.ToString() + "% abgeschlossen)";
                RaiseEventInfoLabelChanged(displayDisplayString);
            }
        }
        private void workerEnsureVacationYear_DoWork(object sender, DoWorkEventArgs e)
        {
            StringHashMap parameters = (StringHashMap)e.Argument;
            EvroLor.Utils.AbsenceUser usr = (EvroLor.Utils.AbsenceUser)parameters.Value("usr");
            int targetYear = (int)parameters.Value("targetYear");
            // Cleared at the start of each run so that a Stop left over from an earlier run does
            // not cancel this one.
            ensureVacationYearIsCancel = false;
            Evrolor.CommonDatabase.MitarbeiterDB.EnsureVacationYearForUser(usr, targetYear, ref ensureVacationYearIsCancel, sender);
        }
        #endregion

        #region Einstellungen Worker
        /// <summary>
        /// False from Start until either DoWork finishes its loop or the completed handler runs; if
        /// the loop throws, it stays false until RunWorkerCompleted, and the wait worker keeps
        /// polling until then.
        /// </summary>
        private bool worker_IsEnded = true;
        /// <summary>
        /// Public flag that callers can poll: false while a wait worker is running, true once it
        /// has seen the settings job end.
        /// </summary>
        public bool waitWorker_IsEnded = true;
        public BackgroundWorker workerMitarbeiterEinstellungen { get; set; }
        public void workerMitarbeiterEinstellungen_Start()
        {
            if (workerMitarbeiterEinstellungen == null)
            {
                worker_IsEnded = false;
                workerMitarbeiterEinstellungen = new BackgroundWorker();
                workerMitarbeiterEinstellungen.DoWork += workerMitarbeiterEinstellungen_DoWork;
                workerMitarbeiterEinstellungen.RunWorkerCompleted += workerMitarbeiterEinstellungen_RunWorkerCompleted;
                workerMitarbeiterEinstellungen.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Goes by the worker property being null rather than by worker_IsEnded, so it turns true
        /// only after RunWorkerCompleted, slightly later than the flag.
        /// </summary>
        public bool workerMitarbeiterEinstellungen_IsEnded()
        {
            if (workerMitarbeiterEinstellungen == null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exceptions are caught and logged here, so RunWorkerCompleted never sees an Error from
        /// this job, and the employees after the failing one are skipped.
        /// </summary>
        private void workerMitarbeiterEinstellungen_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                DateTime startTime = DateTime.Now;
                Console.WriteLine("workerMitarbeiterEinstellungen_DoWork   START (Alle Mitarbeiter is OFF)");

                Int32 i = 1;
                foreach (var item in QuavaTor.Businnes.Service.MitarbeiterService.GetAllMitarbeiters())
                {
                    QuavaTor.Businnes.Service.MitarbeiterService.GetMitarbeiterEinstellungen(item.ID, true);
                    i++;
                }
                worker_IsEnded = true;

                Console.WriteLine("workerMitarbeiterEinstellungen_DoWork  END: " + Math.Round((DateTime.Now - startTime).TotalMilliseconds).ToString());

            }
            catch (Exception exp)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exp);
            }
        }

        private void workerMitarbeiterEinstellungen_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            workerMitarbeiterEinstellungen = null;
            worker_IsEnded = true;
        }

        private BackgroundWorker WaitWorkerEinstellungen { get; set; }
        /// <summary>
        /// Starts only while the settings job is still running and no wait worker exists; if the
        /// job has already ended, nothing happens and waitWorker_IsEnded keeps its current value.
        /// </summary>
        public void WaitWorkerMitarbeiterEinstellungen()
        {
            if (!worker_IsEnded && WaitWorkerEinstellungen == null)
            {
                waitWorker_IsEnded = false;
                WaitWorkerEinstellungen = new BackgroundWorker();
                WaitWorkerEinstellungen.DoWork += WaitWorkerEinstellungen_DoWork;
                WaitWorkerEinstellungen.RunWorkerCompleted += WaitWorkerEinstellungen_Completed;
                WaitWorkerEinstellungen.RunWorkerAsync();
            }
        }
        public void WaitWorkerEinstellungen_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The do-while form sleeps at least once, even when the flag is already true on
                // entry.
                do
                {
                    System.Threading.Thread.Sleep(200);

                }
                while (!worker_IsEnded);
                waitWorker_IsEnded = true;
            }
            catch (Exception exp)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exp);
            }
        }

        /// <summary>
        /// Clearing the property allows a later WaitWorkerMitarbeiterEinstellungen call to start a
        /// new wait.
        /// </summary>
        public void WaitWorkerEinstellungen_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                WaitWorkerEinstellungen = null;
                waitWorker_IsEnded = true;
            }
            catch (Exception exp)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(exp);
            }
        }
        #endregion
    }
}
