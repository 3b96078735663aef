/*
 * Drains a queue of sync-service jobs on each call to StartJob and dispatches each job by type to
 * report, mail, Exchange, working-time and finger-reader clients. After each job it either deletes
 * it or reschedules it. Static fields carry state between calls: per-type failure counts, the
 * times the SMS, EWS and core-working-time cycles last ran, the shared SMTP client and the
 * first-run flag. After the queue is empty, any cycle that did not run for more than a minute is
 * run directly with a fresh job object. The finger reader is polled at the end of every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.SyncService;
using QuavaTor.Businnes;

namespace GalriNex
{
    public class JobManager
    {
        /// <summary>
        /// Used as a map from job type to consecutive failure count. AddError removes an entry
        /// before re-adding it, so each type has at most one entry, and Single() in the lookups
        /// relies on that.
        /// </summary>
        private static List<KeyValuePair<SyncServiceJobs, int>> errorCount = new List<KeyValuePair<SyncServiceJobs, int>>();
        /// <summary>
        /// Failure threshold for IsErrorOk: a type is reported not OK only when its count exceeds
        /// 99, that is, from the 100th failure in a row onward.
        /// </summary>
        private static int countErrorIsOK = 99;
        /// <summary>
        /// Starts true and is cleared at the end of the first StartJob call, so it is true only
        /// until one full pass has finished.
        /// </summary>
        public static bool ersteJobsNachStart = true;
        public static int FingerPeriodCounter = 1;

        public JobManager()
        {
        }

        public static TimeSpan CycleTime = new TimeSpan(0, 0, 6);

        /// <summary>
        /// Set ten minutes in the past so that the one-minute checks in StartJob already hold on
        /// the first call, which forces all three cycles to run once at startup.
        /// </summary>
        private static DateTime timeCircleSMS = DateTime.Now.AddMinutes(-10);
        private static DateTime timeCircleEWS = DateTime.Now.AddMinutes(-10);
        private static DateTime timeCircleKernArbeitsZeit = DateTime.Now.AddMinutes(-10);

        /// <summary>
        /// One client instance is shared by every job type and every call. StartJob refreshes its
        /// settings before any job uses it.
        /// </summary>
        private static SMTPClient smtpClient = new SMTPClient();

        /// <summary>
        /// Updates the failure count for a job type from a tri-state result. False adds one, or
        /// starts at 1 if there is no entry. True removes the entry, which resets the count to
        /// zero. Null leaves the count unchanged.
        /// </summary>
        private static void AddError(SyncServiceJobs jobTyp, bool? isOk)
        {
            if (isOk == false)
            {
                int count;
                // Read the old value, then remove and re-add, because KeyValuePair is immutable
                // and its Value cannot be changed in place. For example, an entry (ZEBericht, 2)
                // becomes (ZEBericht, 3).
                if (errorCount.Any(t => t.Key == jobTyp))
                {
                    count = errorCount.Single(t => t.Key == jobTyp).Value + 1;
                    errorCount.Remove(errorCount.Single(t => t.Key == jobTyp));
                }
                else
                {
                    count = 1;
                }
                errorCount.Add(new KeyValuePair<SyncServiceJobs, int>(jobTyp, count));
                return;
            }
            // A success clears the history, so counts always measure consecutive failures rather
            // than total failures.
            if (isOk == true)
            {
                if (errorCount.Any(t => t.Key == jobTyp))
                {
                    errorCount.Remove(errorCount.Single(t => t.Key == jobTyp));
                }
            }
        }

        /// <summary>
        /// Returns true when the type has no entry or its count is 99 or less.
        /// </summary>
        private static bool IsErrorOk(SyncServiceJobs jobTyp)
        {
            bool ok = true;
            if (errorCount.Any(t => t.Key == jobTyp))
            {
                if (errorCount.Single(t => t.Key == jobTyp).Value > countErrorIsOK)
                {
                    ok = false;
                }
            }
            return ok;
        }

        /// <summary>
        /// Returns the current consecutive failure count, or 0 when there is no entry. The warning
        /// logged after a failed job uses this value.
        /// </summary>
        private static int ErrorCount(SyncServiceJobs jobTyp)
        {
            int count = 0;
            if (errorCount.Any(t => t.Key == jobTyp))
            {
                count = errorCount.Single(t => t.Key == jobTyp).Value;
            }

            return count;
        }

        /// <summary>
        /// True when the last recorded result for the type was not a failure. Successes remove the
        /// entry, so in practice this means the type has no entry. Types that never call AddError,
        /// such as Maintenance or SMSErinnern, always pass this check.
        /// </summary>
        private static bool IsErrorEmpty(SyncServiceJobs jobTyp)
        {
            bool ok = true;
            if (errorCount.Any(t => t.Key == jobTyp))
            {
                if (errorCount.Single(t => t.Key == jobTyp).Value > 0)
                {
                    ok = false;
                }
            }
            return ok;
        }

        /// <summary>
        /// Runs one service cycle in a fixed order. It loads the settings that enable job types,
        /// processes queued jobs until GetNextSyncServiceJob returns null, then runs any overdue
        /// SMS, EWS and core-working-time cycles, and finally polls the finger reader. Each stage
        /// has its own catch, so a failure is logged and the later stages still run.
        /// </summary>
        public static void StartJob(SyncService service)
        {
            string message;

            bool queueEmpty = false;

            smtpClient.SettingsUpdate();
            bool? ok;
            int secounds;

            bool runZEBerichtJobs = false;
            bool runUMBerichtJobs = false;
            bool runEmailTemplateJobs = false;
            var smsGesendet = false;

            // A cycle counts as overdue when more than one minute has passed since it last ran.
            // Matching queued jobs inside the loop can clear these flags, and a successful
            // OutOfOfficeDay job with ContextTyp 2 can set them.
            var isCircleSMSForce = DateTime.Now > timeCircleSMS.AddMinutes(1);
            var isCircleEWSForce = DateTime.Now > timeCircleEWS.AddMinutes(1);
            var isCircleKernArbeitszeitForce = DateTime.Now > timeCircleKernArbeitsZeit.AddMinutes(1);
            var jobKernArbeitszeit = false;

            try
            {
                SyncServiceInstanceManager.ResetCacheInArbeit();

                // Each setting enables one job type, and a missing setting leaves that type off.
                // OhneSMSVersand gates UMBericht, OhneZEBearbeitungVersand gates ZEBericht, and
                // KernArbeitszeitSyncAus gates EmailTemplateSenden.
                var setting = new SyncSetting(SyncSettingsTyp.EmailService,
                    0, SyncSettingsEnum.OhneSMSVersand.ToString());
                setting = Facade.Instance.GetSyncServiceSetting(setting);
                if (setting != null)
                {
                    runUMBerichtJobs = setting.ToBool();
                }

                setting = new SyncSetting(SyncSettingsTyp.ZEBerichtBearbeitung,
                    0, SyncSettingsEnum.OhneZEBearbeitungVersand.ToString());
                setting = Facade.Instance.GetSyncServiceSetting(setting);
                if (setting != null)
                {
                    runZEBerichtJobs = setting.ToBool();
                }

                setting = new SyncSetting(SyncSettingsTyp.EmailTemplate,
                    0, SyncSettingsEnum.KernArbeitszeitSyncAus.ToString());
                setting = Facade.Instance.GetSyncServiceSetting(setting);
                if (setting != null)
                {
                    runEmailTemplateJobs = setting.ToBool();
                }
            }
            catch (Exception ex)
            {
                // If any settings lookup throws, the flags not yet read stay false, so those job
                // types are skipped for the whole call.
                message = service.HostName + ":StartJob error, Windows Message: " + ex.Message;
                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.Service, service.syncServiceId, 100, message, ex.StackTrace);
            }

            try
            {
                var durchlauf = 0;
                // The loop ends only when no job is returned or when an exception reaches the
                // outer catch. An exception ends the loop and leaves the remaining queued jobs for
                // the next call.
                while (queueEmpty == false)
                {
                    durchlauf++;
                    // After the fifth job in one call, a warning is logged for every further job,
                    // which shows unusually long queues.
                    if (durchlauf > 5)
                    {
                        AppLogManager.AddLog(LogErrorTyp.Warning, LogAppModul.Service, 0, 100, string.Format(
                            "{0}: Count ist {1}.", service.HostName, durchlauf), "", 0, false);
                    }
                    secounds = 0;

                    var job = Facade.Instance.GetNextSyncServiceJob();
                    if (job == null)
                    {
                        queueEmpty = true;


                    }
                    else
                    {
                        // A job whose type is disabled is neither run, deleted nor rescheduled.
                        // The loop simply asks for the next job.
                        if (job.JobTyp != SyncServiceJobs.UMBericht || runUMBerichtJobs)
                        {
                            if (job.JobTyp != SyncServiceJobs.ZEBericht || runZEBerichtJobs)
                            {
                                if (job.JobTyp != SyncServiceJobs.EmailTemplateSenden || runEmailTemplateJobs)
                                {

                                    // Passed to GetNexttermin in every rescheduling path below and
                                    // never changed in this method.
                                    var firstTermin = true;
                                    bool ersteJob = false;

                                    switch (job.JobTyp)
                                    {
                                        case SyncServiceJobs.UMBericht:
                                            // Marks a one-time job that links to another job. The
                                            // same value is passed to the report creator and to
                                            // the start and end log entries.
                                            ersteJob = job.IstNurEinaml && job.LinkToJobId.HasValue;
                                            AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Service, 0, (int)SyncServiceJobs.UMBericht, service.HostName + ": '" + job.Name + "' UMBericht, start", "", job.JobIdForLog, ersteJob);
                                            ok = BerichteCreator.UMBerichtJob(service, job, smtpClient, ersteJob);
                                            AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Service, 0, (int)SyncServiceJobs.UMBericht, service.HostName + ": '" + job.Name + "' UMBericht, end", "", job.JobIdForLog, ersteJob);

                                            AddError(job.JobTyp, ok);
                                            // A one-time report job is deleted under both the
                                            // UMBericht and UMBerichtMonatAbschluss setting types.
                                            // continue then skips the common rescheduling block.
                                            if (job.IstNurEinaml)
                                            {
                                                Facade.Instance.DeleteSyncServiceJob(SyncSettingsTyp.UMBericht, job.SyncJobId);
                                                Facade.Instance.DeleteSyncServiceJob(SyncSettingsTyp.UMBerichtMonatAbschluss, job.SyncJobId);
                                                continue;
                                            }
                                            break;
                                        case SyncServiceJobs.ZEBericht:
                                            ersteJob = job.IstNurEinaml && job.LinkToJobId.HasValue;
                                            AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Service, 0, (int)SyncServiceJobs.ZEBericht, service.HostName + ": '" + job.Name + "' ZEBericht, start", "", job.JobIdForLog, ersteJob);
                                            ok = BerichteCreator.ZEBerichtJob(service, job, smtpClient, ersteJob);
                                            AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Service, 0, (int)SyncServiceJobs.ZEBericht, service.HostName + ": '" + job.Name + "' ZEBericht, end", "", job.JobIdForLog, ersteJob);
                                            AddError(job.JobTyp, ok);
                                            if (job.IstNurEinaml)
                                            {
                                                Facade.Instance.DeleteSyncServiceJob(SyncSettingsTyp.UMBericht, job.SyncJobId);
                                                Facade.Instance.DeleteSyncServiceJob(SyncSettingsTyp.UMBerichtMonatAbschluss, job.SyncJobId);
                                                continue;
                                            }
                                            break;
                                        case SyncServiceJobs.EmailTemplateSenden:
                                            ersteJob = job.IstNurEinaml && job.LinkToJobId.HasValue;
                                            AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Service, 0, 100, service.HostName + ": '" + job.Name + "' Send mail template, start", "", job.JobIdForLog, ersteJob);
                                            ok = smtpClient.EmailTemplateSenden(service, job, ersteJob);
                                            AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Service, 0, 100, service.HostName + ": '" + job.Name + "' Send mail template, end", "", job.JobIdForLog, ersteJob);
                                            AddError(job.JobTyp, ok);
                                            if (job.IstNurEinaml)
                                            {
                                                Facade.Instance.DeleteSyncServiceJob(SyncSettingsTyp.EmailTemplate, job.SyncJobId);
                                                continue;
                                            }
                                            break;
                                        case SyncServiceJobs.SMS:
                                            ersteJob = true;
                                            ok = smtpClient.SendTestMessage(service, job, ersteJob);
                                            AddError(job.JobTyp, ok);
                                            // The test mail is sent once: the job is deleted whatever
                                            // the result, because continue skips rescheduling and a
                                            // job kept here would stay claimed and never run again.
                                            Facade.Instance.DeleteSyncServiceJob(SyncSettingsTyp.FileImportExportService, job.SyncJobId);
                                            continue;
                                        case SyncServiceJobs.Maintenance:

                                            Maintenance.Start(service);

                                            // A recurring maintenance job falls through to
                                            // rescheduling. It never calls AddError, so it always
                                            // takes the success branch there.
                                            if (job.IstNurEinaml)
                                            {
                                                Facade.Instance.DeleteSyncServiceJob(SyncSettingsTyp.Maintenance, job.SyncJobId);
                                                continue;
                                            }
                                            break;
                                        case SyncServiceJobs.OutOfOfficeDay:
                                            // ContextTyp 3 runs the out-of-office change in single
                                            // mode. After a success, the ContextTyp value decides
                                            // the job's fate: 1 keeps it and reschedules it, 2
                                            // also forces the SMS and EWS cycles after the loop
                                            // and then deletes it, 3 deletes it.
                                            bool nurEins = job.ContextTyp == 3;
                                            ok = EWSClient.OutOfOfficeStart(service, job, nurEins);
                                            AddError(job.JobTyp, ok);
                                            if (IsErrorEmpty(job.JobTyp) == true)
                                            {
                                                if (job.ContextTyp == 1) { }
                                                else if (job.ContextTyp == 2)
                                                {
                                                    isCircleSMSForce = true;
                                                    isCircleEWSForce = true;
                                                    Facade.Instance.DeleteSyncServiceJob(SyncSettingsTyp.EMailService, job.SyncJobId);
                                                    continue;
                                                }
                                                else if (job.ContextTyp == 3)
                                                {
                                                    Facade.Instance.DeleteSyncServiceJob(SyncSettingsTyp.EMailService, job.SyncJobId);
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                // After a failure the next run is pushed 60 seconds
                                                // past the computed time. For example, a next time
                                                // of 08:00:00 becomes 08:01:00.
                                                secounds = 60;
                                            }
                                            break;

                                        case SyncServiceJobs.SendMessages:
                                            // A queued send both deletes the job and resets the
                                            // SMS timer. Clearing the force flag stops the
                                            // post-loop SMS cycle from sending a second time in
                                            // this call.
                                            smtpClient.SendMessages(service, job);
                                            smsGesendet = true;
                                            Facade.Instance.DeleteSyncServiceJob(SyncSettingsTyp.FileImportExportService, job.SyncJobId);
                                            isCircleSMSForce = false;
                                            timeCircleSMS = DateTime.Now;
                                            continue;
                                        case SyncServiceJobs.SMSErinnern:
                                            smtpClient.Reminder(service, job);
                                            // Only ContextTyp 1 reminder jobs are deleted. Any
                                            // other value falls through to the common rescheduling
                                            // block.
                                            if (job.ContextTyp == 1)
                                                Facade.Instance.DeleteSyncServiceJob(SyncSettingsTyp.SMSErinnern, job.SyncJobId);

                                            break;
                                        case SyncServiceJobs.JedeMitabeiterArbeitsZeitBerechnung:
                                            // Setting this flag stops the post-loop
                                            // core-working-time run from repeating the calculation
                                            // in the same call.
                                            jobKernArbeitszeit = true;
                                            KernArbeitsZeitClient.JobStart(smtpClient, service, job);
                                            if (job.ContextTyp == 1)
                                                Facade.Instance.DeleteSyncServiceJob(SyncSettingsTyp.KernZeitSync, job.SyncJobId);
                                            break;
                                        case SyncServiceJobs.EWSSyncronization:
                                            EWSClient.EWSJobStart(service, job);
                                            Facade.Instance.DeleteSyncServiceJob(SyncSettingsTyp.EMailService, job.SyncJobId);
                                            // Like SendMessages, a queued EWS job counts as this
                                            // call's EWS cycle, so the cycle is not forced again
                                            // after the loop.
                                            isCircleEWSForce = false;
                                            timeCircleEWS = DateTime.Now;
                                            continue;
                                        case SyncServiceJobs.FingerPeriod:
                                            // Finger jobs choose their action by ContextTyp. 1
                                            // imports new bookings and deletes the job. 2 deletes
                                            // records on the device and 3 reboots it, and both
                                            // reschedule in place before the continue. Any other
                                            // value breaks to the common block.
                                            switch (job.ContextTyp)
                                            {
                                                case 1:
                                                    var neueBuchungen = FingerClient.Start(service, true);
                                                    // A null result from Start is logged as meaning
                                                    // there are no new bookings. Either way the import
                                                    // job is deleted.
                                                    if (neueBuchungen.HasValue == false)
                                                    {
                                                        message = "Finger reader, es gibt keine neuen Buchungen";
                                                        AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Service, service.syncServiceId, (int)SyncServiceJobs.FingerPeriod, service.HostName + ": " + message, "", 0, true);
                                                    }
                                                    Facade.Instance.DeleteSyncServiceJob(SyncSettingsTyp.FingerPeriod, job.SyncJobId);
                                                    continue;
                                                case 2:
                                                    FingerClient.DeleteRecords(service);
                                                    // secounds is still 0 here, so the next run is
                                                    // exactly the time computed from the interval. A
                                                    // null time stops the job.
                                                    job.NextTermin = job.IntervalDaten.GetNexttermin(firstTermin);
                                                    if (job.NextTermin != null)
                                                    {
                                                        job.NextTermin = job.NextTermin.Value.AddSeconds(secounds);
                                                        job.Status = JobStatus.InQueue;
                                                    }
                                                    else
                                                    {
                                                        job.Status = JobStatus.Stop;
                                                    }
                                                    Facade.Instance.UpdateSyncJob(job);
                                                    continue;
                                                case 3:
                                                    FingerClient.FingerReboot(service);
                                                    job.NextTermin = job.IntervalDaten.GetNexttermin(firstTermin);
                                                    if (job.NextTermin != null)
                                                    {
                                                        job.NextTermin = job.NextTermin.Value.AddSeconds(secounds);
                                                        job.Status = JobStatus.InQueue;
                                                    }
                                                    else
                                                    {
                                                        job.Status = JobStatus.Stop;
                                                    }
                                                    Facade.Instance.UpdateSyncJob(job);
                                                    continue;
                                            }
                                            break;
                                        case SyncServiceJobs.OpenSPProcess:

                                            break;
                                    }

                                    // Both branches reschedule recurring jobs the same way. The
                                    // failure branch also logs the consecutive failure count.
                                    // One-time jobs that reach this point are neither rescheduled
                                    // nor deleted here.
                                    if (IsErrorEmpty(job.JobTyp) == true)
                                    {
                                        if (job.IntervalDaten.Interval != Interval.OneTime)
                                        {
                                            job.NextTermin = job.IntervalDaten.GetNexttermin(firstTermin);
                                            if (job.NextTermin != null)
                                            {
                                                // secounds is 0 except after a failed OutOfOfficeDay
                                                // job, where it is 60.
                                                job.NextTermin = job.NextTermin.Value.AddSeconds(secounds);
                                                job.Status = JobStatus.InQueue;
                                            }
                                            else
                                            {
                                                job.Status = JobStatus.Stop;
                                            }
                                            Facade.Instance.UpdateSyncJob(job);
                                        }
                                    }
                                    else
                                    {
                                        if (job.IntervalDaten.Interval != Interval.OneTime)
                                        {
                                            job.NextTermin = job.IntervalDaten.GetNexttermin(firstTermin);
                                            if (job.NextTermin != null)
                                            {
                                                job.NextTermin = job.NextTermin.Value.AddSeconds(secounds);
                                                job.Status = JobStatus.InQueue;
                                            }
                                            else
                                            {
                                                job.Status = JobStatus.Stop;
                                            }
                                            Facade.Instance.UpdateSyncJob(job);
                                            // Logged after every failed run of a recurring job,
                                            // with the consecutive count from ErrorCount. For
                                            // example, a third failure in a row reports 3.
                                            AppLogManager.AddLog(LogErrorTyp.WarningsAndErrors, LogAppModul.Service, 0, 100, string.Format(
                                                    "{0}: {1}. In diesem Job ist {2} mal ein Fehler aufgetreten. Der nächste Termin wurde planmäßig vereinbart.", 
                                                    service.HostName, job.Name, ErrorCount(job.JobTyp)), "", job.JobIdForLog, false);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //Wenn deaktiviert dann nichts machen
                            }
                        }
                        else
                        {
                            //Wenn deaktiviert dann nichts machen
                        }

                    }
                }// while
            }
            catch (Exception ex)
            {
                // An exception here also skips any rescheduling or deletion still pending for the
                // current job.
                message = service.HostName + ":StartJob error (in while), Windows Message: " + ex.Message;
                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.Service, service.syncServiceId, 100, message, ex.StackTrace);
            }
            // The SMS cycle is run directly with a bare SendMessages job unless a queued send
            // already ran in this call. The timer is reset even when the send throws, so a failing
            // send is retried at most once a minute.
            if (isCircleSMSForce == true)
            {
                try
                {
                    if (smsGesendet == false)
                    {
                        SyncServiceJob newJob = new SyncServiceJob();
                        newJob.JobTyp = SyncServiceJobs.SendMessages;
                        smtpClient.SendMessages(service, newJob);
                    }
                }
                catch (Exception ex)
                {
                    message = service.HostName + ":SendMessages error, Windows Message: " + ex.Message;
                    AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.Service, service.syncServiceId, (int)SyncServiceJobs.SendMessages, message, ex.StackTrace);
                }

                timeCircleSMS = DateTime.Now;
            }

            if (isCircleEWSForce == true)
            {
                try
                {
                    // The forced EWS run uses a job object that carries only its type, not a job
                    // from the queue.
                    SyncServiceJob ewsJob = new SyncServiceJob();
                    ewsJob.JobTyp = SyncServiceJobs.EWSSyncronization;
                    EWSClient.EWSJobStart(service, ewsJob);
                }
                catch (Exception ex)
                {
                    message = service.HostName + ":EWSSynchronization error, Windows Message: " + ex.Message;
                    AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.Service, service.syncServiceId, (int)SyncServiceJobs.EWSSyncronization, message, ex.StackTrace);
                }
                timeCircleEWS = DateTime.Now;
            }

            // Runs when the cycle is overdue and no queued core-working-time job ran in this call.
            // The timer is reset whether or not the run succeeds.
            if (isCircleKernArbeitszeitForce == true && jobKernArbeitszeit == false)
            {
                try
                {
                    SyncServiceJob kernJob = new SyncServiceJob();
                    kernJob.JobTyp = SyncServiceJobs.JedeMitabeiterArbeitsZeitBerechnung;
                    KernArbeitsZeitClient.JobStart(smtpClient, service, kernJob);
                }
                catch (Exception ex)
                {
                    message = service.HostName + ":KernarbeitsZeit Synchronization error, Windows Message: " + ex.Message;
                    AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.Service, service.syncServiceId, (int)SyncServiceJobs.JedeMitabeiterArbeitsZeitBerechnung, message, ex.StackTrace);
                }
                timeCircleKernArbeitsZeit = DateTime.Now;
            }

            try
            {
                // The finger reader is polled with false on every call, independent of the queue.
                // A FingerPeriod job with ContextTyp 1 uses true instead.
                FingerClient.Start(service, false);
            }
            catch (Exception ex)
            {
                message = service.HostName + ":Finger Job error, Windows Message: " + ex.Message;
                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.Service, service.syncServiceId, (int)SyncServiceJobs.FingerPeriod, message, ex.StackTrace);
            }

            // Cleared at the very end, after every stage, including ones whose exceptions were
            // caught, so one full pass ends the startup phase.
            ersteJobsNachStart = false;
        }
    }
}
