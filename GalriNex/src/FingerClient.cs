/*
 * Pulls check-in/out bookings from connected finger readers through one shared FingerManager and
 * sends them on with Facade.Instance.SentBuchungToZE, and runs jobs that delete all device records
 * or reboot the readers. Each job calls FingerManagaer_init, then for each reader sets a static
 * busy flag, starts the device operation and sleeps in 100 ms steps until the matching completion
 * handler clears the flag. The handlers share conectCount, so a reported error gets one reconnect
 * and one repeat before the result counts. Online status goes through SetDeviseIsOnline, and outer
 * failures drop the manager via FingerManagaer_Restart.
 */
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.SyncService;
using QuavaTor.Businnes;
using QuavaTor.Businnes.Service;
using System;
using System.Collections.Generic;

namespace GalriNex
{
    public class FingerClient
    {
        /// <summary>
        /// Created lazily by FingerManagaer_init and set back to null by FingerManagaer_Restart.
        /// Every job and handler in this class goes through this one instance, and its buchungList
        /// collects the bookings read during Start.
        /// </summary>
        private static FingerManager manager = null;
        /// <summary>
        /// Retry marker shared by all completion handlers. 0 means the current operation may still
        /// get one reconnect and repeat; 1 means the repeat has been issued. Jobs set it to 0
        /// before each reader, and a handler's finally sets it back to 0 once a result is final.
        /// </summary>
        private static int conectCount =0;
        /// <summary>
        /// Last enabled state seen by IsFingerEnabled, kept only to log a line when the setting
        /// changes.
        /// </summary>
        private static bool isFingerEnabled = false;
        /// <summary>
        /// Busy flags for the waiting loops: a job sets its flag before starting a device operation
        /// and sleeps until the matching completion handler clears it in finally.
        /// </summary>
        private static bool isRuns_DeleteAllRecords = false;
        private static bool isRuns_FingerReboots = false;
        private static bool isRuns_GetCheckinout = false;
        /// <summary>
        /// For each reader ClientId, the number of consecutive failed status reports not yet passed
        /// on, kept by SetDeviseIsOnline.
        /// </summary>
        private static Dictionary<int, int> fingerErrors = new();


        public FingerClient()
        {

        }

        #region Jobs
        public static void AddFingerDeleteRecordsJob()
        {
            Facade.Instance.AddFingerDeleteRecordsJob();
        }
        public static void AddFingerRebootJob()
        {
            Facade.Instance.AddFingerRebootJob();
        }
        #endregion

        #region ZKFinger Manager
        /// <summary>
        /// Creates the manager only when none exists, so repeated calls keep one instance and
        /// subscribe the four completion handlers to it once.
        /// </summary>
        private static void FingerManagaer_init()
        {
            if (manager == null)
            {
                manager = new();
                manager.GetCheckinoutCompleted += GetCheckinoutCompleted;
                manager.DeleteAllRecordsCompleted += DeleteAllRecordsCompleted;
                manager.IsDeviceOnlineIsOver += IsDeviceOnlineCompleted;
                manager.RebbotCompleted += FingerRebootCompleted;

            }
        }
        /// <summary>
        /// Drops the shared manager so the next FingerManagaer_init builds a new one; the counts in
        /// fingerErrors stay as they are.
        /// </summary>
        private static void FingerManagaer_Restart()
        {
            conectCount = 0;
            manager = null;
        }
        
        /// <summary>
        /// Completion handler for GetCheckinout, with sender being the reader the call was made
        /// for. On the first reported error it clears IsError, reconnects and repeats the read,
        /// leaving isRuns_GetCheckinout set so Start keeps waiting for the second completion. A
        /// second error, or any exception, goes to SetDeviseIsOnline as offline.
        /// </summary>
        public static void GetCheckinoutCompleted(object? sender, EventArgs e)
        {
            bool conectIsInOrder = true;


            FingerReader? finger = null;

            try
            {
                // A null sender still reaches finally, so the flag is cleared and the waiting job
                // goes on.
                if (sender == null) return;
                finger = (FingerReader)sender;
                // Retry only while conectCount is 0. For a failing reader the first completion
                // arrives with 0 and sets 1; the repeated call's completion arrives with 1 and
                // falls through to the status update.
                if (finger.IsError && conectCount == 0)
                {
                    conectCount = 1;
                    finger.IsError = false;
                    manager.Reconect();
                    manager.GetCheckinout(finger);
                    // Set only after the repeat was issued, so if Reconect or GetCheckinout
                    // throws, finally still clears the busy flag and the waiting loop in Start
                    // ends.
                    conectIsInOrder = false;
                    return;
                }
                if (finger.IsError)
                {
                    SetDeviseIsOnline(finger, false);
                }
                else
                {
                    SetDeviseIsOnline(finger, true);

                }
            }
            catch (Exception ex)
            {
                string errorMessage;
                if (finger != null)
                {
                    errorMessage = $"Finger reader '{finger.Name}', MachineId:{finger.MachineId}: {ex.Message}";
                    SetDeviseIsOnline(finger, false);
                }
                else
                    errorMessage = ex.Message;
                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.Synconizer, 0, (int)SyncLogSource.FingerReader
                    , errorMessage, ex.StackTrace);
            }
            finally
            {
                // Skipped after a retry was issued, because the flag must stay set until the
                // repeated operation completes.
                if (conectIsInOrder)
                {
                    conectCount = 0;
                    isRuns_GetCheckinout = false;
                }
            }

        }
        /// <summary>
        /// Same retry pattern as GetCheckinoutCompleted, applied to DeleteAllRecords, but a final
        /// result is also logged as an error or info line. Clearing isRuns_DeleteAllRecords in
        /// finally releases the loop in DeleteRecords.
        /// </summary>
        private static void DeleteAllRecordsCompleted(object? sender, EventArgs e)
        {
            bool conectIsInOrder = true;
            FingerReader? finger = null;

            try
            {
                if (sender == null) return;
                finger = (FingerReader)sender;
                if (finger.IsError && conectCount == 0)
                {                    
                    conectCount = 1;
                    finger.IsError = false;
                    manager.Reconect();
                    manager.DeleteAllRecords(finger);
                    conectIsInOrder = false;
                    return;
                }
                if (finger.IsError)
                {
                    SetDeviseIsOnline(finger, false);
                    string errorMessage = $"Finger reader '{finger.Name}', MachineId:{finger.MachineId}, Delete all records, error ";
                    AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.Synconizer, 0, (int)SyncLogSource.FingerReader, errorMessage);
                }
                else
                {
                    SetDeviseIsOnline(finger, true);
                    string message = $"Finger reader '{finger.Name}', MachineId:{finger.MachineId}, Delete all records, successfull ";
                    AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Synconizer, 0, (int)SyncLogSource.FingerReader, message);
                }
            }
            catch (Exception ex)
            {
                string errorMessage;
                if (finger != null)
                {
                    errorMessage = $"Finger reader '{finger.Name}', MachineId:{finger.MachineId}: {ex.Message}";
                    SetDeviseIsOnline(finger, false);
                }
                else
                    errorMessage = ex.Message;
                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.Synconizer, 0, (int)SyncLogSource.FingerReader
                    , errorMessage, ex.StackTrace);
            }
            finally
            {
                if (conectIsInOrder)
                {
                    conectCount = 0;
                    isRuns_DeleteAllRecords = false;
                }
            }

        }
        /// <summary>
        /// Same retry pattern, applied to FingerReboot; clearing isRuns_FingerReboots in finally
        /// releases the loop in FingerReboot.
        /// </summary>
        private static void FingerRebootCompleted(object? sender, EventArgs e)
        {
            bool conectIsInOrder = true;
            FingerReader? finger = null;

            try
            {
                if (sender == null) return;
                finger = (FingerReader)sender;
                if (finger.IsError && conectCount == 0)
                {
                    conectCount = 1;
                    finger.IsError = false;
                    manager.Reconect();
                    manager.FingerReboot(finger);
                    conectIsInOrder = false;
                    return;
                }
                if (finger.IsError)
                {
                    SetDeviseIsOnline(finger, false);
                    string errorMessage = $"Finger reader '{finger.Name}', MachineId:{finger.MachineId}, Finger reboot, error ";
                    AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.Synconizer, 0, (int)SyncLogSource.FingerReader, errorMessage);
                }
                else
                {
                    SetDeviseIsOnline(finger, true);
                    string message = $"Finger reader '{finger.Name}', MachineId:{finger.MachineId}, Finger reboot, successfull ";
                    AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Synconizer, 0, (int)SyncLogSource.FingerReader, message);
                }
            }
            catch (Exception ex)
            {
                string errorMessage;
                if (finger != null)
                {
                    errorMessage = $"Finger reader '{finger.Name}', MachineId:{finger.MachineId}: {ex.Message}";
                    SetDeviseIsOnline(finger, false);
                }
                else
                    errorMessage = ex.Message;
                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.Synconizer, 0, (int)SyncLogSource.FingerReader
                    , errorMessage, ex.StackTrace);
            }
            finally
            {
                if (conectIsInOrder)
                {
                    conectCount = 0;
                    isRuns_FingerReboots = false;
                }
            }

        }
        /// <summary>
        /// Handles IsDeviceOnline completions with the same single retry. No busy flag belongs to
        /// it, so finally only resets conectCount.
        /// </summary>
        private static void IsDeviceOnlineCompleted(object? sender, EventArgs e)
        {
            bool conectIsInOrder = true;
            FingerReader? finger = null;

            try
            {
                if (sender == null) return;
                finger = (FingerReader)sender;
                if (finger.IsError && conectCount == 0)
                {
                    // Unlike the other handlers, this is cleared before the retry calls, so if
                    // Reconect or IsDeviceOnline throws, conectCount stays at 1.
                    conectIsInOrder = false;
                    conectCount = 1;
                    finger.IsError = false;
                    manager.Reconect();
                    manager.IsDeviceOnline(finger);
                    return;
                }
                if (finger.IsError)
                {
                    SetDeviseIsOnline(finger, false);
                }
                else
                {
                    SetDeviseIsOnline(finger, true);
                }
            }
            catch (Exception ex)
            {
                string errorMessage;
                if (finger != null)
                {
                    errorMessage = $"Finger reader '{finger.Name}', MachineId:{finger.MachineId}: {ex.Message}";
                    SetDeviseIsOnline(finger, false);
                }
                else
                    errorMessage = ex.Message;
                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.Synconizer, 0, (int)SyncLogSource.FingerReader
                    , errorMessage, ex.StackTrace);
            }
            finally
            {
                if (conectIsInOrder)
                {
                    conectCount = 0;
                   
                }
            }
        }        
        #endregion

        #region Service Buchungs Job
        /// <summary>
        /// Sends each booking through Facade.Instance.SentBuchungToZE and folds the per-booking
        /// results into one: null until a write gives a non-null result, then the AND of all
        /// non-null results. For example, results null, true, false give res null, then true, then
        /// false; if every result is null, null is returned. An empty list counts as success.
        /// </summary>
        public static bool? SentBuchungToZE(SyncService service, List<DataOffBuchung> buchungList )
        {
            
            bool? res = null;

            if (buchungList.Count <= 0)
            {
                // The note about no bookings is written only during the first jobs after start.
                if(JobManager.ersteJobsNachStart)
                    AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Synconizer, (ulong)service.syncServiceId, (int)SyncLogSource.FingerReader
                        , $"{service.HostName}: Finger reader. No today checkinout");
                return true;
            }

            List<string> messages = new();

            // One-based position, so the last argument is true only for the final booking in the
            // list.
            int i = 0;

            bool? writeOk;

            string infoMessage;
            
            try
            {
                foreach (var buch in buchungList)
                {
                    i++;

                    string readerName = SyncServiceSettingsService.GetNameOfFingerReader(buch.MachineId);
                    if (string.IsNullOrWhiteSpace(readerName))
                        infoMessage = $"Finger reader, MachineId:{buch.MachineId} ";
                    else
                        infoMessage = $"Finger reader '{readerName}', MachineId:{buch.MachineId} ";

                    // messages goes by ref to the call; whatever it holds afterwards is logged
                    // below and then cleared.
                    writeOk = Facade.Instance.SentBuchungToZE(buch, ServiceCycler.loginInfo, ref messages
                        , i == buchungList.Count);
                    if (writeOk != null)
                    {
                        if (res != null)
                            res = res.Value && writeOk.Value;
                        else
                            res = writeOk;
                    }
                    // When writeOk is null the collected messages are neither logged nor cleared
                    // here, so they are still in the list passed with the next booking.
                    if(writeOk != null)
                    {
                        if (writeOk == true)
                        {
                            var user = Facade.Instance.GetUser(buch.UserId);
                            infoMessage = $"{infoMessage}; User:{user.UserFullName}({buch.UserId}), BuchungTyp:{buch.buchungTyp.ToString()}, TimeStamp:{buch.TimeStamp.DateTime.ToString("G")}, successfull ";
                            AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Synconizer, (ulong)service.syncServiceId, (int)SyncLogSource.FingerReader
                               , $"{service.HostName}: {infoMessage}");
                        }
                        // Messages are logged as info after a successful write and as warnings
                        // after a failed one.
                        foreach (var message in messages)
                        {
                            if (writeOk == true)
                            {
                                AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Synconizer, (ulong)service.syncServiceId, (int)SyncLogSource.FingerReader
                                            , $"{service.HostName}: {message}");
                            }
                            else if (writeOk == false)
                            {
                                AppLogManager.AddLog(LogErrorTyp.Warning, LogAppModul.Synconizer, (ulong)service.syncServiceId, (int)SyncLogSource.FingerReader
                                      , $"{service.HostName}: {message}");
                            }
                        }
                        messages.Clear();
                    }
                }


            }
            catch (Exception ex)
            {
                // An exception stops the loop, and res then holds only the results of the bookings
                // handled before it.
                AppLogManager.AddLog(LogErrorTyp.Exception, LogAppModul.Synconizer, (ulong)service.syncServiceId, (int)SyncLogSource.FingerReader
                    , $"{service.HostName}: SentBuchungToZE !!!!, , Windows Message: {ex.Message}", ex.StackTrace);
            }
            return res;
        }
      
        /// <summary>
        /// Reads the Finger settings when the caller passes none, with Enabled defaulting to false.
        /// The state is logged when it differs from the cached isFingerEnabled, which starts false,
        /// so the first enabled read logs "Enable". It is also logged on every call during the
        /// first jobs after start.
        /// </summary>
        private static bool IsFingerEnabled(SyncService service, SyncSettingsList? syncSettings = null)
        {
            if(syncSettings == null)
                 syncSettings = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.Finger);
            bool enable = syncSettings.ToBool(SyncSettingsEnum.Enabled, false);
            if(enable != isFingerEnabled)
            {
                isFingerEnabled = enable;
                string enableText = "Disable";
                if (enable)
                    enableText = "Enable";
                 AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Synconizer, 0, (int)SyncLogSource.FingerReader
                            , $"{service.HostName}: Fingerleser Syncservice ist {enableText}");
            }
            else if (JobManager.ersteJobsNachStart)
            {
                string enableText = "Disable";
                if (enable)
                    enableText = "Enable";
                AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Synconizer, 0, (int)SyncLogSource.FingerReader
                           , $"{service.HostName}: Fingerleser Syncservice ist {enableText}");
            }        

            return enable;
        }
        /// <summary>
        /// Reads bookings from every connected reader into manager.buchungList and sends them. It
        /// returns true when disabled, skipped or when there is nothing to send, false when an
        /// exception drops the manager, and otherwise the combined SentBuchungToZE result.
        /// istSofort bypasses the cycle check and adds a per-reader count to the log.
        /// </summary>
        public static bool? Start(SyncService service, bool istSofort)
        {   
            try
            {
                SyncSettingsList syncSettings = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.Finger);
                if (!IsFingerEnabled(service, syncSettings))
                    return true;
                // Periodic calls run only once JobManager.CycleTime in seconds times
                // FingerPeriodCounter exceeds the CycleTime setting (default 30). With a 10 s job
                // cycle and the counter reset to 1 after a run, the next calls give 20 and 30 and
                // are skipped, and the third gives 40 and runs. During the first jobs after start
                // the check is skipped.
                if (!istSofort)
                {
                    JobManager.FingerPeriodCounter++;
                    int cycle = (int)syncSettings.ToDouble(SyncSettingsEnum.CycleTime, 30);
                    if (!JobManager.ersteJobsNachStart && JobManager.CycleTime.TotalSeconds * JobManager.FingerPeriodCounter <= cycle)
                        return true;
                }

                // Reset on immediate runs as well, so an istSofort run restarts the period count.
                JobManager.FingerPeriodCounter = 1;


                FingerManagaer_init();

                List<FingerReader> fingerReaders = Facade.Instance.GetConnectedFingerReaders();
                // Having no readers is only a warning: the loop is skipped and SentBuchungToZE
                // gets an empty list and returns true.
                if (fingerReaders.Count == 0)
                    AppLogManager.AddLog(LogErrorTyp.Warning, LogAppModul.Synconizer, (ulong)service.syncServiceId, (int)SyncLogSource.FingerReader
                       , $"{service.HostName}: Finger reader. No devices connected");


                // Cleared once per run, so the list holds only this run's bookings from all
                // readers.
                if (manager != null)
                    manager.buchungList.Clear();

                // Holds the list count before the current reader. With 5 bookings from the first
                // reader and 3 from the second, the logged counts are 5 - 0 and 8 - 5.
                int startIndex = 0;

                foreach (var finger in fingerReaders)
                {
                    conectCount = 0;
                    try
                    {
                        // The flag must be set before the call because the completion handler
                        // clears it. The loop ends only after the handler's finally runs, and
                        // never if no completion arrives.
                        isRuns_GetCheckinout = true;
                        manager.GetCheckinout(finger);
                        while (isRuns_GetCheckinout)
                            System.Threading.Thread.Sleep(100);

                        if (istSofort)
                        {
                            string message = $"Finger reader '{finger.Name}', MachineId:{finger.MachineId}  hat {manager.buchungList.Count - startIndex} Buchungen";
                            AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Synconizer, (ulong)service.syncServiceId, (int)SyncLogSource.FingerReader
                                       , $"{service.HostName}: {message}");
                        }

                        startIndex = manager.buchungList.Count;

                    }
                    catch
                    {
                        // An exception from the call counts as a failed status report for this
                        // reader, and the loop goes on with the next one.
                        SetDeviseIsOnline(finger, false);
                    }
                }
                return SentBuchungToZE(service, manager.buchungList);
            }
            catch (Exception ex)
            {
                // Any other exception drops the manager, so the next run builds a new one, and
                // this run reports false.
                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.Synconizer, 0, (int)SyncLogSource.FingerReader
                , ex.Message, ex.StackTrace);
                FingerManagaer_Restart();
                return false;
            }
        }
        
        /// <summary>
        /// Reports a reader as offline only on the third failed report in a row, and as online on
        /// every success. Trace for a new ClientId: a failure adds 1 and returns, a second raises
        /// it to 2 and returns, and a third finds 2, resets it to 0 and reports offline. A success
        /// at any point sets 0 and reports online. Exceptions here are swallowed, so a status
        /// update cannot end the calling handler or job.
        /// </summary>
        private static void SetDeviseIsOnline(FingerReader finger, bool newStatus)
        {
            try
            {
                if(!fingerErrors.ContainsKey(finger.ClientId))
                {
                    if(newStatus)
                        fingerErrors.Add(finger.ClientId, 0);
                    else
                    {
                        fingerErrors.Add(finger.ClientId, 1);
                        return;
                    }
                }               
                // Failures with a count of 0 or 1 only raise the count and are not reported.
                if(!newStatus &&  fingerErrors[finger.ClientId] <= 1)
                {
                    fingerErrors[finger.ClientId]++;
                    return;
                }
                // Reaching here with a count above 1 means either the third failure in a row or a
                // success after failures; both reset the count before reporting.
                if( fingerErrors[finger.ClientId] > 1)
                    fingerErrors[finger.ClientId] = 0;
                else if(newStatus)
                    fingerErrors[finger.ClientId] = 0;


                Facade.Instance.UpdateFingerIsOnline(finger, newStatus);
            }
            catch
            { }
        }


        #region Finger reader Jobs
        /// <summary>
        /// Before deleting, runs Start with istSofort so the device bookings are read and sent
        /// first; a false result cancels the deletion. It then runs DeleteAllRecords on each
        /// connected reader in turn, waiting on isRuns_DeleteAllRecords for each.
        /// </summary>
        public static void DeleteRecords(SyncService service)
        {
            try
            {
                if (!IsFingerEnabled(service))
                    return;

                AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Synconizer, (ulong)service.syncServiceId, (int)SyncLogSource.FingerReader
                                             , $"{service.HostName}: Finger reader. Delete records. Start");

                // Start returns null only when it ran but no write produced a result; when it
                // returns false the "Canceled" note is logged and the deletion does not go on.
                if (Start(service, true) == false)
                {
                    AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Synconizer, (ulong)service.syncServiceId, (int)SyncLogSource.FingerReader
                       , $"{service.HostName}: Finger reader. Delete records. Canceled");
                    return;
                }

                SyncSettingsList syncSettings = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.Finger);

                // Keeps the manager Start used, or creates one if none exists.
                FingerManagaer_init();

                List<FingerReader> fingerReaders = Facade.Instance.GetConnectedFingerReaders();
                if (fingerReaders.Count == 0)
                {
                    AppLogManager.AddLog(LogErrorTyp.Warning, LogAppModul.Synconizer, (ulong)service.syncServiceId, (int)SyncLogSource.FingerReader
                        , $"{service.HostName}: Finger reader. Delete records. No devices connected");                  
                    return;
                }
                foreach (var finger in fingerReaders)
                {
                    conectCount = 0;
                    try
                    {
                        isRuns_DeleteAllRecords = true;
                        manager.DeleteAllRecords(finger);
                        while (isRuns_DeleteAllRecords)
                            System.Threading.Thread.Sleep(100);
                    }
                    catch (Exception ex)
                    {
                        // After a thrown delete the connection is rebuilt before the next reader;
                        // the reader's online status is not changed here.
                        manager.Reconect();
                        string errorMessage = $"Finger reader '{finger.Name}', MachineId:{finger.MachineId}: {ex.Message}";
                        AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.Synconizer, 0, (int)SyncLogSource.FingerReader
                        , errorMessage, ex.StackTrace);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.Synconizer, 0, (int)SyncLogSource.FingerReader
                    , ex.Message, ex.StackTrace);
                FingerManagaer_Restart();
            }
        }
        /// <summary>
        /// Reboots each connected reader in turn, waiting on isRuns_FingerReboots for each. At the
        /// end it drops the manager, so the next FingerManagaer_init creates a new FingerManager
        /// and subscribes the handlers again. Unlike DeleteRecords, it does not read bookings
        /// first.
        /// </summary>
        public static void FingerReboot(SyncService service)
        {
            try
            {
                if (!IsFingerEnabled(service))
                    return;
                AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Synconizer, (ulong)service.syncServiceId, (int)SyncLogSource.FingerReader
                       , $"{service.HostName}: Finger reader. Rebbot. Start");

                SyncSettingsList syncSettings = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.Finger);

                FingerManagaer_init();
                List<FingerReader> fingerReaders = Facade.Instance.GetConnectedFingerReaders();
                if (fingerReaders.Count == 0)
                {
                    AppLogManager.AddLog(LogErrorTyp.Warning, LogAppModul.Synconizer, (ulong)service.syncServiceId, (int)SyncLogSource.FingerReader
                             , $"{service.HostName}: Finger reader. Rebbot. No devices connected");
                    return;
                }
                foreach (var finger in fingerReaders)
                {
                    conectCount = 0;
                    try
                    {
                        conectCount = 0;
                        isRuns_FingerReboots = true;
                        manager.FingerReboot(finger);
                        while (isRuns_FingerReboots)
                            System.Threading.Thread.Sleep(100);
                        // Written once the wait ends, whatever the handler found, so a failed
                        // reboot also gets the handler's error line next to this one.
                        AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Synconizer, (ulong)service.syncServiceId, (int)SyncLogSource.FingerReader
                             , $"{service.HostName}: Finger reader '{finger.Name}', MachineId:{finger.MachineId}. Rebbot successfull");
                    }
                    catch (Exception ex)
                    {
                        // Unlike in DeleteRecords, a thrown call here also counts as a failed
                        // status report.
                        SetDeviseIsOnline(finger, false);
                        manager.Reconect();
                        string errorMessage = $"Finger reader '{finger.Name}', MachineId:{finger.MachineId}: {ex.Message}";
                        AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.Synconizer, 0, (int)SyncLogSource.FingerReader
                        , errorMessage, ex.StackTrace);

                    }
                }
                FingerManagaer_Restart();
            }
            catch (Exception ex)
            {
                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.Synconizer, 0, (int)SyncLogSource.FingerReader
                  , ex.Message, ex.StackTrace);
                FingerManagaer_Restart();
            }
        }
        #endregion
        #endregion
    }
}
