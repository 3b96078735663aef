using System;
using System.Collections.Generic;
using Evrolor.Common;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.SyncService;
using QuavaTor.Businnes;

namespace GalriNex
{
    /// <summary>
    /// Watches the core working time (Kernarbeitszeit 1 and 2 of the employee's settings, in
    /// hours of the day) of every employee with time tracking. Each change of an employee's core
    /// status is written to TimeTableCore; when an employee is not clocked in during core time
    /// and the employee's setting "KernArbeitszeit_MailSenden" is on, the leaders get a mail.
    /// </summary>
    public class KernArbeitsZeitClient
    {
        public static void JobStart(SMTPClient smtpClient, SyncService service, SyncServiceJob job)
        {
            // A job requested at once logs even when nothing changed.
            bool skipCheck = job.ContextTyp == 1;
            DateTimeOffset jetzt = DateTimeOffset.Now;
            int geaendert = 0;

            foreach (Mitarbeiter ma in Facade.Instance.GetAllMitarbeiterMitEinstelungen())
            {
                try
                {
                    if (ma.ID == 0 || ma.Einstellungen == null || Facade.Instance.IsOverTime(ma.ID))
                        continue;

                    KernArbeitsZeitStatus status = ErmittleStatus(ma, jetzt);
                    KernArbeitsZeitAction letzter = Facade.Instance.GetLastKernStatus(ma.ID);
                    if (letzter == null ? status == KernArbeitsZeitStatus.KeineKernzeit : letzter.Status == status)
                        continue;

                    Facade.Instance.SaveNewKernStatus(new KernArbeitsZeitAction { UserId = ma.ID, TimeStamp = jetzt, Status = status });
                    geaendert++;
                    AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Service, service.syncServiceId, (int)SyncServiceJobs.JedeMitabeiterArbeitsZeitBerechnung,
                        $"{service.HostName}: Kernarbeitszeit, {ma.FullName}: {status}", "", job.JobIdForLog, skipCheck);

                    if (status == KernArbeitsZeitStatus.Abwesend && ma.Einstellungen.KernArbeitszeit_MailSenden)
                        MeldeLeitern(smtpClient, service, job, ma, jetzt, skipCheck);
                }
                catch (Exception ex)
                {
                    AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.Service, service.syncServiceId, (int)SyncServiceJobs.JedeMitabeiterArbeitsZeitBerechnung,
                        $"{service.HostName}: Kernarbeitszeit, {ma.FullName}, Windows Message: {ex.Message}", ex.StackTrace, job.JobIdForLog, skipCheck);
                }
            }

            if (geaendert > 0 || skipCheck)
                AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Service, service.syncServiceId, (int)SyncServiceJobs.JedeMitabeiterArbeitsZeitBerechnung,
                    $"{service.HostName}: Kernarbeitszeit aktualisiert, {geaendert} Änderungen", "", job.JobIdForLog, skipCheck);
        }

        /// <summary>
        /// Outside both core windows, and on a day the employee is not fully present (no work day,
        /// a holiday, an out-of-office absence of the whole day or of half of it), no core time
        /// applies; inside, the status follows the employee's time stamps.
        /// </summary>
        private static KernArbeitsZeitStatus ErmittleStatus(Mitarbeiter ma, DateTimeOffset jetzt)
        {
            MitarbeiterEinstellungen e = ma.Einstellungen;
            double stunde = jetzt.TimeOfDay.TotalHours;
            if (!InFenster(e.Kernarbeitszeit1Von, e.Kernarbeitszeit1Bis, stunde) && !InFenster(e.Kernarbeitszeit2Von, e.Kernarbeitszeit2Bis, stunde))
                return KernArbeitsZeitStatus.KeineKernzeit;

            AbsenceUser user = ma.AbsUser ?? Facade.Instance.GetUser(ma.ID);
            if (Facade.Instance.UserOOFPresenteTime(user, jetzt.Date) != 1)
                return KernArbeitsZeitStatus.KeineKernzeit;

            switch (Facade.Instance.GetCurrentStatus(ma.ID))
            {
                case UserStatus.Anwesend:
                    return KernArbeitsZeitStatus.Anwesend;
                case UserStatus.Pause:
                    return KernArbeitsZeitStatus.Pause;
                default:
                    return KernArbeitsZeitStatus.Abwesend;
            }
        }

        private static bool InFenster(double? von, double? bis, double stunde)
        {
            return von.HasValue && bis.HasValue && stunde >= von.Value && stunde < bis.Value;
        }

        private static void MeldeLeitern(SMTPClient smtpClient, SyncService service, SyncServiceJob job, Mitarbeiter ma, DateTimeOffset jetzt, bool skipCheck)
        {
            string subject = $"Kernarbeitszeit: {ma.FullName}";
            string body = $"{ma.FullName} ist seit {jetzt.ToString("t")} während der Kernarbeitszeit nicht angemeldet.";
            List<AbsenceUser> leiter = Facade.Instance.GetLeadersForUser(ma.ID);
            if (leiter == null || leiter.Count == 0)
            {
                AppLogManager.AddLog(LogErrorTyp.Warning, LogAppModul.Service, service.syncServiceId, (int)SyncServiceJobs.JedeMitabeiterArbeitsZeitBerechnung,
                    $"{service.HostName}: Kernarbeitszeit, {ma.FullName} hat keinen Leiter", "", job.JobIdForLog, skipCheck);
                return;
            }
            foreach (AbsenceUser leader in leiter)
                smtpClient.SendKernArbeitsZeisStatusToMail(service, job, subject, body, leader, skipCheck);
        }
    }
}
