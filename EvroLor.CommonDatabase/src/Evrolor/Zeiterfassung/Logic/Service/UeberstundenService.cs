using System;
using System.Collections.Generic;
using System.Linq;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using Evrolor.Zeiterfassung.Database;
using EvroLor.Utils;

namespace Evrolor.Zeiterfassung.Logic.Service
{
    /// <summary>
    /// The overtime account (standard account) of an employee per month: its balance, the month
    /// closing and release, and the stored working-time balance kept up to date.
    /// </summary>
    public class UeberstundenService
    {
        /// <summary>
        /// The balance at the end of the month, in hours (stored or worked out).
        /// </summary>
        public static decimal GetKontostandUeberstundenStandardkonto(long mitarbeiterId, DateTime monat)
        {
            Mitarbeiter ma = MitarbeiterDB.GetMitarbeiter((ulong)mitarbeiterId);
            return Convert.ToDecimal(MonatsberichtService.Berechne(ma, monat, false).Stand);
        }

        /// <summary>
        /// Whether a balance is stored for the month (by its closing or set by hand).
        /// </summary>
        public static bool HatUeberstundenkontoStandDesMitarbeitersZumMonat(long mitarbeiterId, DateTime monat)
        {
            return MonatsabschlussDB.ErmittleKontostand((ulong)mitarbeiterId, monat) != null;
        }

        /// <summary>
        /// The day the month was closed, or null while it is open.
        /// </summary>
        public static DateTime? GetAbschlussdatumUeberstundenStandardkonto(long mitarbeiterId, DateTime monat)
        {
            MonatsabschlussDB.Kontostand stand = MonatsabschlussDB.ErmittleKontostand((ulong)mitarbeiterId, monat);
            return stand != null ? stand.Abschlussdatum : null;
        }

        /// <summary>
        /// The first day of the first month not closed: the month after the last closed one, or
        /// the month time tracking started for the employee; without a start (no month ever
        /// closed) the month the employee joined.
        /// </summary>
        public static DateTimeOffset GetErsteNichtAbgeschlossenenMonat(ulong mitarbeiterId)
        {
            MonatsabschlussDB.Kontostand letzter = MonatsabschlussDB.ErmittleKontostaende(mitarbeiterId).LastOrDefault(s => s.IstAbgeschlossen);
            if (letzter != null)
            {
                return new DateTimeOffset(letzter.Monat.AddMonths(1));
            }
            Mitarbeiter ma = MitarbeiterDB.GetMitarbeiter(mitarbeiterId);
            MitarbeiterEinstellungen me = GlobalCache.Instance.GetMitarbeiterEinstellungen(ma.ID, ma.OrgUnit != null ? ma.OrgUnit.ID : 0);
            DateTime beginn = me.ZeiterfassungAktivSeit.HasValue ? me.ZeiterfassungAktivSeit.Value.Date : (ma.EntryDate ?? DateTime.Today);
            return new DateTimeOffset(MonatsabschlussDB.Monatsanfang(beginn));
        }

        /// <summary>
        /// How many monthly balances of the standard account are stored from the month of the
        /// given day on.
        /// </summary>
        public static int GetStandardkontoAnzahl(ulong mitarbeiterId, DateTimeOffset ZeiterfassungAktivSeit)
        {
            DateTime ab = MonatsabschlussDB.Monatsanfang(ZeiterfassungAktivSeit.Date);
            return MonatsabschlussDB.ErmittleKontostaende(mitarbeiterId).Count(s => s.Monat >= ab);
        }

        /// <summary>
        /// The kinds of entries that take from or add to the account, lowest value first; the
        /// surcharge kinds only while surcharges are switched on.
        /// </summary>
        public static List<UberstundenEintragArt> GetUeberstundenEntnahmeArten()
        {
            bool zuschlag = GlobalCache.Instance.GlobaleEinstellungen.ZuschlagIsAktiv;
            return Enum.GetValues(typeof(UberstundenEintragArt)).Cast<UberstundenEintragArt>()
                .Where(a => (int)a < 0)
                .Where(a => zuschlag || (a != UberstundenEintragArt.ZuschlagTaxAusbezahlen && a != UberstundenEintragArt.ZuschlagFreeAusbezahlen
                    && a != UberstundenEintragArt.ZuschlageTaxConvertToZeitsaldo && a != UberstundenEintragArt.ZuschlageTaxFreeConvertToZeitsaldo))
                .OrderBy(a => (int)a)
                .ToList();
        }

        public static List<AbsenceUser> GetUserListForCalendar(bool loadAliases, int appVisible)
        {
            return MitarbeiterDB.GetUserListForCalendar(loadAliases, appVisible);
        }

        public static bool IsMonatAbgeschlossen(ulong mitarbeiterId, DateTime monat)
        {
            MonatsabschlussDB.Kontostand stand = MonatsabschlussDB.ErmittleKontostand(mitarbeiterId, monat);
            return stand != null && stand.IstAbgeschlossen;
        }

        /// <summary>
        /// Releases the month for closing. A closed month, or one released already, is left as it
        /// is.
        /// </summary>
        public static void MonatsfreigabeSpeichern(ulong mitarbeiterId, DateTime monat, string kommentar)
        {
            if (IsMonatAbgeschlossen(mitarbeiterId, monat) || MonatsabschlussDB.IstFreigegeben(mitarbeiterId, monat))
            {
                return;
            }
            MonatsabschlussDB.FreigabeSpeichern(mitarbeiterId, monat, kommentar);
        }

        /// <summary>
        /// A changed calendar entry changes the working-time balance of its employee: the stored
        /// balance is marked out of date.
        /// </summary>
        public static void SchattenArbeitszeitsaldoNachCalEntry(CalendarEntry calEntry)
        {
            ulong userId = calEntry.UserID != 0 ? calEntry.UserID : (calEntry.User != null ? calEntry.User.ID : 0);
            MonatsabschlussDB.SaldoAlsVeraltetMarkieren(userId);
        }

        /// <summary>
        /// Works the stored working-time balance of the employee out again when it is out of date,
        /// or always when a start date is given (a change from that day on).
        /// </summary>
        public static void SchattenArbeitszeitsaldoNachBedarfPflegen(ulong mitarbeiterId, DateTime? startdate)
        {
            if (!startdate.HasValue && MonatsabschlussDB.ErmittleGueltigenSaldo(mitarbeiterId).HasValue)
            {
                return;
            }
            Mitarbeiter ma = MitarbeiterDB.GetMitarbeiter(mitarbeiterId);
            MonatsabschlussDB.SaldoSpeichern(mitarbeiterId, MonatsberichtService.Berechne(ma, DateTime.Today, false).Stand);
        }

        /// <summary>
        /// Sets the balance of the month by hand (hours), keeping a closing date it has.
        /// </summary>
        public static void SetKontostandUeberstunden(ulong mitarbeiterId, DateTime monat, double newStand, string kommentar)
        {
            MonatsabschlussDB.Kontostand stand = MonatsabschlussDB.ErmittleKontostand(mitarbeiterId, monat);
            MonatsabschlussDB.KontostandSpeichern(mitarbeiterId, monat, newStand, kommentar, stand != null ? stand.Abschlussdatum : null);
            MonatsabschlussDB.SaldoAlsVeraltetMarkieren(mitarbeiterId);
        }
    }
}
