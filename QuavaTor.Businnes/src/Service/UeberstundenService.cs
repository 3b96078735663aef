/*
 * Static business layer for overtime and working-time accounts, mostly forwarding each call
 * unchanged to the services in Evrolor.Zeiterfassung.Logic or to SingletonBusinessFacade.Instance.
 * Its own logic sums one month's completed overtime calendar entries into hours and reads month
 * balances from a caller-held cache before asking the standard account. It also builds a
 * per-employee cache of overtime minutes, either for one employee or for all calendar users in one
 * pass. Finally, it filters login users down to those whose payments the logged-in user may edit.
 * The caches are dictionaries owned by the caller and passed by ref, and the class itself keeps no
 * state.
 */
using EvroLor.Utils;
using Evrolor.Common.Core;
using Evrolor.Zeiterfassung.Data;
using System;
using System.Collections.Generic;
using Evrolor.Zeiterfassung.Logic;
using EvroLor.Utils.Data.BL;
using System.Linq;
using EvroLor.UserManagement;
using User = Evrolor.Zeiterfassung.Data.User;


namespace QuavaTor.Businnes.Service
{
    public class UeberstundenService
    {
        public static decimal GetKontostandUeberstundenStandardkonto(long mitarbeiterId, DateTime monat)
        {
            return Evrolor.Zeiterfassung.Logic.Service.UeberstundenService.GetKontostandUeberstundenStandardkonto(mitarbeiterId, monat);
        }

        /// <summary>
        /// The balance of the working-time account at the end of the month: taken from the cache
        /// when the month was computed before, else the standard account's balance. The caller
        /// adds it to the cache.
        /// </summary>
        public static TimeSpan GetArbeitszeitSaldoFuerMonat(long mitarbeiterId, DateTime monat, ref Dictionary<DateTime, TimeSpan> saldenDerMonateCache)
        {
            TimeSpan saldo;
            // A cached month is returned as is; the key must match the DateTime exactly, so
            // another day or time within the same month misses the cache.
            if (saldenDerMonateCache.TryGetValue(monat, out saldo))
            {
                return saldo;
            }
            // The account's decimal hours become a TimeSpan, e.g. 7.5 gives 7 hours 30 minutes;
            // the value is not written back into the cache.
            return TimeSpan.FromHours((double)GetKontostandUeberstundenStandardkonto(mitarbeiterId, monat));
        }

        /// <summary>
        /// Hours of overtime paid out in the month (approved payout entries).
        /// </summary>
        public static double GetUeberstundenAusgezahltGleitzeit(ulong mitarbeiterId, DateTime monat)
        {
            return GetUeberstundenImMonat(mitarbeiterId, monat, t => t.IstAusZahlung);
        }

        /// <summary>
        /// Hours of overtime taken as time off in the month (approved overtime-taken entries).
        /// </summary>
        public static double GetUeberstundenGenommenGleitzeit(ulong mitarbeiterId, DateTime monat)
        {
            return GetUeberstundenImMonat(mitarbeiterId, monat, t => t.CalClass == EvroLor.Utils.CalendarEntryList.OvertimeTakenClass);
        }

        /// <summary>
        /// Sums OverTimeMinutes of completed entries whose type is set and satisfies art over the
        /// calendar month of monat, in hours: entries of 90 and 30 minutes give 2.0.
        /// </summary>
        private static double GetUeberstundenImMonat(ulong mitarbeiterId, DateTime monat, Func<CalendarEntryType, bool> art)
        {
            var von = new DateTime(monat.Year, monat.Month, 1);
            // The range runs from midnight on the first day of the month to one tick before the
            // next month starts, so any day inside monat selects the whole month.
            var entries = CalendarEntryService.GetCalendarEntriesOfUser(mitarbeiterId, von, von.AddMonths(1).AddTicks(-1), true, true, false);
            return entries.Where(e => e.IsCompleted && e.Type != null && art(e.Type)).Sum(e => e.OverTimeMinutes) / 60.0;
        }

        public static bool HatUeberstundenkontoStandDesMitarbeitersZumMonat(long mitarbeiterId, DateTime monat)
        {
            return Evrolor.Zeiterfassung.Logic.Service.UeberstundenService.HatUeberstundenkontoStandDesMitarbeitersZumMonat(mitarbeiterId, monat);
        }

        public static DateTime? GetAbschlussdatumUeberstundenStandardkonto(long mitarbeiterId, DateTime monat)
        {
            return Evrolor.Zeiterfassung.Logic.Service.UeberstundenService.GetAbschlussdatumUeberstundenStandardkonto(mitarbeiterId, monat);
        }

        /// <summary>
        /// Returns an employee's total overtime minutes, not hours, from allUserStatistics,
        /// building that cache on first use; an employee missing from the cache gives 0.
        /// </summary>
        public static decimal GetVorschlagUMFuerUeberstundenkontoWithCache(ulong mitarbeiterId, bool nurEinUser, ref Dictionary<ulong, int> allUserStatistics)
        {
            decimal result = 0;
            // The cache is built only when it is null; once it exists nurEinUser is ignored, so a
            // cache built in single-employee mode answers 0 for every other employee.
            if (allUserStatistics == null)
            {
                allUserStatistics = new Dictionary<ulong, int>();
                if (nurEinUser)
                {
                    var von = new DateTime(1900,1,1);
                    var bis = new DateTime(2200, 1, 1);
                    // Single-employee mode reads all of that employee's entries over a fixed, very
                    // wide date range.
                    var entryList = CalendarEntryService.GetCalendarEntriesOfUser(mitarbeiterId, von, bis, true, true, false);
                    allUserStatistics.Add(mitarbeiterId, entryList.TotalOvertimeMinutes);
                }
                else
                {
                    // All-employee mode loads entries once per type whose class is overtime made
                    // or overtime taken, rather than once per employee, and keeps only completed
                    // entries.
                    var calEntryTypes = Facade.Instance.GetCalendarEntryTypes();
                    var lstWithAllCalEntries = new List<CalendarEntry>();
                    foreach (var type in calEntryTypes)
                    {
                        if (type.CalClass == "OVERTIME_MADE" || type.CalClass == "OVERTIME_TAKEN")
                        {
                            var st = CalendarEntryService.GetCalendarEntrysOfTyp(type.ID);
                            var lst = st.Where((t) => { return t.IsCompleted; }).ToList();
                            // ToList forces the Select to run only for its side effect of stamping
                            // the loop's CalClass onto each entry's Type; the projected list
                            // itself is discarded.
                            lst.Select((c) =>
                            {
                                c.Type.CalClass = type.CalClass;
                                return c;
                            }).ToList();
                            lstWithAllCalEntries.AddRange(lst);
                        }
                    }

                    // Entries are split by UserID for each calendar user, so entries of users
                    // outside that list are never counted; Dictionary.Add throws if the list
                    // repeats an ID.
                    foreach (var user in GetUserListForCalendar(false, 2))
                    {
                        var ci = new EvroLor.Utils.CalendarEntryList();
                        var lst = lstWithAllCalEntries.Where((e) => { return e.UserID == user.ID; }).ToList();
                        ci.AddRange(lst);
                        allUserStatistics.Add(user.ID, ci.TotalOvertimeMinutes);
                    }
                }
            }

            if (allUserStatistics.ContainsKey(mitarbeiterId))
            {
                // The int minutes are widened to decimal unchanged, with no conversion to hours.
                result = allUserStatistics[mitarbeiterId];
            }
            return result;
        }

        public static List<AbsenceUser> GetUserListForCalendar(bool loadAliases, int appVisible)
        {
            return Evrolor.Zeiterfassung.Logic.Service.UeberstundenService.GetUserListForCalendar(loadAliases, appVisible);
        }

        public static void SetKontostandUeberstunden(ulong mitarbeiterId, DateTime monat, double newStand, string kommentar)
        {
            Evrolor.Zeiterfassung.Logic.Service.UeberstundenService.SetKontostandUeberstunden(mitarbeiterId, monat, newStand, kommentar);
        }

        public static bool IsMonatAbgeschlossen(ulong mitarbeiterId, DateTime monat)
        {
            return Evrolor.Zeiterfassung.Logic.Service.UeberstundenService.IsMonatAbgeschlossen(mitarbeiterId, monat);
        }

        public static void MonatsfreigabeSpeichern(ulong mitarbeiterId, DateTime monat, string kommentar)
        {
            Evrolor.Zeiterfassung.Logic.Service.UeberstundenService.MonatsfreigabeSpeichern(mitarbeiterId, monat, kommentar);
        }

        public static void SchattenArbeitszeitsaldoNachCalEntry(EvroLor.Utils.CalendarEntry calEntry)
        {
            Evrolor.Zeiterfassung.Logic.Service.UeberstundenService.SchattenArbeitszeitsaldoNachCalEntry(calEntry);
        }

        public static void SchattenArbeitszeitsaldoNachBedarfPflegen(ulong mitarbeiterId, DateTime? startdate)
        {
            Evrolor.Zeiterfassung.Logic.Service.UeberstundenService.SchattenArbeitszeitsaldoNachBedarfPflegen(mitarbeiterId, startdate);
        }

        public static int GetStandardkontoAnzahl(ulong mitarbeiterId, DateTimeOffset ZeiterfassungAktivSeit)
        {
            return Evrolor.Zeiterfassung.Logic.Service.UeberstundenService.GetStandardkontoAnzahl(mitarbeiterId, ZeiterfassungAktivSeit);
        }

        public static DateTimeOffset GetErsteNichtAbgeschlossenenMonat(ulong mitarbeiterId)
        {
            return Evrolor.Zeiterfassung.Logic.Service.UeberstundenService.GetErsteNichtAbgeschlossenenMonat(mitarbeiterId);
        }

        public static List<UberstundenEintragArt> GetUeberstundenEntnahmeArten()
        {
            return Evrolor.Zeiterfassung.Logic.Service.UeberstundenService.GetUeberstundenEntnahmeArten();
        }

        public static List<TimeTableDay> GetWorkDayDataForTimeInterval(User user, DateTimeOffset startDate, DateTimeOffset endDate, bool kuerzenAufZEAktivierungszeit)
        {
            return Evrolor.Zeiterfassung.Logic.Service.ArbeitstagService.GetWorkDayDataForTimeInterval(user, startDate, endDate, kuerzenAufZEAktivierungszeit, false);
        }

        public static List<Mitarbeiter> SucheMitarbeiter(MitarbeiterSuche dto)
        {
            return Evrolor.Zeiterfassung.Logic.Service.MitarbeiterService.SucheMitarbeiter(dto);
        }

        public static ulong CreateOvertimeEntryInUM4(EvroLor.Utils.CalendarEntry calEntry, Dictionary<string, string> resDict, ref string errormsg)
        {
            return Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance.CreateOvertimeEntryInUM4(calEntry, resDict, ref errormsg);
        }

        /// <summary>
        /// Es kann sein dass ein Mitarbeiter keine MA Daten (WochenArbeitsZeit) hat wegen evtl. löschen der Schicht die er hatte.
        /// Also muss diese Zeit noch ermittelt und übergeben werden.
        /// </summary>
        /// <param name="mitarbeiter"></param>
        /// <param name="tag"></param>
        /// <param name="wochenarbeitszeit"></param>
        /// <returns></returns>
        public static AuswertungMonatsberichtTagDto ErmittleTagesdaten(Mitarbeiter mitarbeiter, DateTime tag, TimeSpan? wochenarbeitszeit, TimeSpan? sollWochenarbeitszeit, double? Feiertage, double? AutomPausenzeit, TimeSpan? sollMonatsarbeitszeit,
            TimeSpan? monatsarbeitszeit, TimeSpan? monatsabwesenheitszeit,TimeSpan? ruestzeit, List<CalendarDate> um4maFeiertage = null, AbsenceUser um4ma = null, bool isBericht = false, ulong ohneCalendarEntry=0)
        {
            return Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance.ErmittleTagesdaten(mitarbeiter, tag, wochenarbeitszeit, sollWochenarbeitszeit, Feiertage, AutomPausenzeit, sollMonatsarbeitszeit,
                monatsarbeitszeit, monatsabwesenheitszeit, ruestzeit, um4maFeiertage, um4ma, isBericht, ohneCalendarEntry);
        }

        public static MonatsAllWerte GetData4Monatsbericht(Mitarbeiter mitarbeiter, DateTime monat, bool isZuschlagNeed)
        {
            var showFeiertagsRueckstand = false;
            var showKrankmeldungen = false;            
            var showUeberstundenutzungsdaten = false;
            // The report flags start as false and are passed by ref; whatever the report service
            // writes into them is dropped when this method returns.
            return Evrolor.Zeiterfassung.Logic.Service.MonatsberichtService.getMonatsberichtTageEinzeln(mitarbeiter, monat, showFeiertagsRueckstand,isZuschlagNeed, ref showKrankmeldungen,ref showUeberstundenutzungsdaten, false, null);
        }

        public static bool IsMindEinFolgemonatAbgeschlossen(ulong mitarbeiterId, DateTime monat)
        {
            return SingletonBusinessFacade.Instance.IsMindEinFolgemonatAbgeschlossen(mitarbeiterId, monat);
        }

        public static List<LoginUser> CanZahlungUserList(DateTime date)
        {
            List<LoginUser> lst = new List<LoginUser>();
            try
            {
                // Keeps users whose EntryDate is not after now and whose retirementDate is on or
                // after date, then only those with a positive UserId whose payments the logged-in
                // user may edit.
                foreach (LoginUser u in SingletonBusinessFacade.Instance.GetLoginUsersForZE().FindAll((c) =>
                    {
                        return c.EntryDate <= DateTime.Now && c.retirementDate >= date;
                    }))
                {
                    if (u.UserId > 0 && SingletonBusinessFacade.Instance.LoggedUserMayEditUserZahlungs(u.UserId))
                    {
                        lst.Add(u);
                    }
                }
            }
            catch (Exception en)
            {
                // Any exception is logged and the users collected so far are returned, so a
                // failure yields a partial or empty list instead of a throw.
                AppLogManager.Error(en);
            }
            return lst;
        }

        public static bool DeleteCalendarEntryInUM4(ulong calendarId)
        {
            return SingletonBusinessFacade.Instance.DeleteCalendarEntryInUM4(calendarId);
        }

        public static string GetLastActionInfoMessage()
        {
            return SingletonBusinessFacade.Instance.GetLastActionInfoMessage();
        }

        public static StringHashMap GetZahlungsuebersichtBerichtPdfPfad(Mitarbeiter mitarbeiter, int UeEintragArt, DateTime? von, DateTime? bis, bool nurMit0Stunden)
        {
            // This wrapper always passes isUeU as true to the facade.
            var isUeU = true;
            return SingletonBusinessFacade.Instance.GetZahlungsuebersichtBerichtPdfPfad(mitarbeiter, UeEintragArt, von, bis, nurMit0Stunden,isUeU);
        }

        public static bool LoggedUserMayEditUserZahlungs(ulong userId)
        {
            return SingletonBusinessFacade.Instance.LoggedUserMayEditUserZahlungs(userId);
        }

        public static bool LoggedUserMayViewUserZahlungs(ulong userId)
        {
            return SingletonBusinessFacade.Instance.LoggedUserMayViewUserZahlungs(userId);
        }

    }
}
