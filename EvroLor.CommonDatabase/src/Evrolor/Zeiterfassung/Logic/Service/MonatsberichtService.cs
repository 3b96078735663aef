using System;
using System.Collections.Generic;
using System.Linq;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using Evrolor.Zeiterfassung.Database;
using EvroLor.Utils;

namespace Evrolor.Zeiterfassung.Logic.Service
{
    /// <summary>
    /// The values of an employee's month: target and counted working time, the overtime account
    /// and the surcharges.
    /// </summary>
    public class MonatsberichtService
    {
        /// <summary>
        /// The month values of the employee. A month's balance carries the balance before it
        /// (the stored balance of the last month that has one, plus the months worked out since),
        /// its difference of counted and target time after the monthly expiry and cap, less what
        /// was taken, paid out or reduced, plus credits; the account maximum cuts off the rest.
        /// A stored balance of the month (closing or set by hand) replaces the worked-out one.
        /// showKrankmeldungen and showUeberstundenutzungsdaten tell whether the month has sick
        /// days or overtime taken or paid out; showFeiertagsRueckstand is a display option of the
        /// report and changes no value. With nurBisGestern the month counts up to yesterday,
        /// else up to today when the global settings count the current day. arbeitszeitProTag,
        /// when given, gets the counted time of each day.
        /// </summary>
        public static MonatsAllWerte getMonatsberichtTageEinzeln(Mitarbeiter mitarbeiter, DateTime monat, bool showFeiertagsRueckstand, bool isZuschlagNeed,
            ref bool showKrankmeldungen, ref bool showUeberstundenutzungsdaten, bool nurBisGestern, Dictionary<DateTime, TimeSpan> arbeitszeitProTag)
        {
            Monatsergebnis m = Berechne(mitarbeiter, monat, isZuschlagNeed, nurBisGestern, arbeitszeitProTag);
            showKrankmeldungen = m.Tage.Any(t => t.Ereignisse.Any(e => e.Class == TimeTableDayEvent.EventType.Sick || e.Class == TimeTableDayEvent.EventType.SickWithWorkTime));
            showUeberstundenutzungsdaten = m.Werte.UeberstundenGenommen > 0 || m.Werte.UeberstundenAusbezahlt > 0;
            return m.Werte;
        }

        /// <summary>
        /// The last day the balance of a month counts: the month's end for a past month,
        /// yesterday (or today when the global settings count the current day) for the running
        /// one.
        /// </summary>
        internal static DateTime Auswertungsende(DateTime monat, bool nurBisGestern)
        {
            DateTime monatsende = MonatsabschlussDB.Monatsanfang(monat).AddMonths(1).AddDays(-1);
            DateTime ende = DateTime.Today;
            if (nurBisGestern || !GlobalCache.Instance.GlobaleEinstellungen.AktTagImSaldoBeruecksichtigen)
            {
                ende = ende.AddDays(-1);
            }
            return monatsende < ende ? monatsende : ende;
        }

        internal static Monatsergebnis Berechne(Mitarbeiter ma, DateTime monat, bool mitZuschlag, bool nurBisGestern = false, Dictionary<DateTime, TimeSpan> arbeitszeitProTag = null)
        {
            DateTime anfang = MonatsabschlussDB.Monatsanfang(monat);
            RechenKontext k = RechenKontext.Erstelle(ma, anfang, anfang.AddMonths(1).AddDays(-1), mitZuschlag || Umwandlung());
            double uebertrag = Uebertrag(ma, k.Me, anfang);
            Monatsergebnis m = Rechne(k, anfang, uebertrag, Auswertungsende(anfang, nurBisGestern), mitZuschlag, arbeitszeitProTag);

            MonatsabschlussDB.Kontostand gespeichert = MonatsabschlussDB.ErmittleKontostand(ma.ID, anfang);
            if (gespeichert != null)
            {
                m.Stand = gespeichert.Stand;
                m.Werte.StandardkontoAktuell = gespeichert.Stand;
                m.Werte.Kommentar = gespeichert.Kommentar;
                m.Werte.AbgeschlossenAm = gespeichert.Abschlussdatum;
            }
            return m;
        }

        /// <summary>
        /// The balance of the standard account before the month: the stored balance of the last
        /// month before it that has one, carried on over the months since (or since time tracking
        /// started for the employee).
        /// </summary>
        internal static double Uebertrag(Mitarbeiter ma, MitarbeiterEinstellungen me, DateTime anfang)
        {
            MonatsabschlussDB.Kontostand letzter = MonatsabschlussDB.ErmittleKontostaende(ma.ID).LastOrDefault(s => s.Monat < anfang);
            double stand = letzter != null ? letzter.Stand : 0d;
            DateTime start;
            if (letzter != null)
            {
                start = letzter.Monat.AddMonths(1);
            }
            else
            {
                if (!me.ZeiterfassungAktivSeit.HasValue)
                {
                    return 0d;
                }
                start = MonatsabschlussDB.Monatsanfang(me.ZeiterfassungAktivSeit.Value.Date);
                if (ma.EntryDate.HasValue && MonatsabschlussDB.Monatsanfang(ma.EntryDate.Value) > start)
                {
                    start = MonatsabschlussDB.Monatsanfang(ma.EntryDate.Value);
                }
            }
            for (DateTime m = start; m < anfang; m = m.AddMonths(1))
            {
                RechenKontext k = RechenKontext.Erstelle(ma, m, m.AddMonths(1).AddDays(-1), Umwandlung(), me);
                stand = Rechne(k, m, stand, Auswertungsende(m, false), false, null).Stand;
            }
            return stand;
        }

        /// <summary>
        /// Whether surcharges go into the time account (global settings), so that the balance
        /// needs them.
        /// </summary>
        private static bool Umwandlung()
        {
            GlobaleEinstellungen ge = GlobalCache.Instance.GlobaleEinstellungen;
            return ge.ZuschlagIsAktiv && ge.ZuschlagAutoUmwandlung;
        }

        private static Monatsergebnis Rechne(RechenKontext k, DateTime anfang, double uebertrag, DateTime ende, bool mitZuschlag, Dictionary<DateTime, TimeSpan> arbeitszeitProTag)
        {
            Monatsergebnis m = new Monatsergebnis();
            MonatsAllWerte w = m.Werte;
            TimeSpan soll = TimeSpan.Zero;
            TimeSpan ist = TimeSpan.Zero;
            ZuschlagWerte zuschlaege = new ZuschlagWerte(k.Ma.ID, anfang.Year, anfang.Month);
            for (DateTime tag = anfang; tag < anfang.AddMonths(1); tag = tag.AddDays(1))
            {
                TagesErgebnis e = Tagesrechner.Berechne(k, tag);
                m.Tage.Add(e);
                if (tag > ende)
                {
                    continue;
                }
                soll += e.Soll;
                ist += e.Ist;
                w.UeberstundenGenommen += e.UeGenommen;
                w.UeberstundenAusbezahlt += e.UeAusbezahlt;
                w.UberstundenGutSchrift += e.UeGutschrift;
                w.UeberstundenReduzierung += e.UeReduzierung;
                w.ZuschlageZahlungTax += e.ZuschlagAusTax;
                w.ZuschlageZahlungTaxFree += e.ZuschlagAusTaxFree;
                w.UeberstundenAusZuschlageTax += e.ZuschlagUmgewandeltTax;
                w.UeberstundenAusZuschlageTaxFree += e.ZuschlagUmgewandeltTaxFree;
                zuschlaege.Werte.AddRange(e.Zuschlaege);
                if (arbeitszeitProTag != null)
                {
                    arbeitszeitProTag[tag] = e.Ist;
                }
            }
            w.SollArbeitszeit = soll;
            w.Arbeitszeit = ist;
            w.DiffArbeitszeit = ist - soll;
            w.UeberstundenUebertrag = uebertrag;

            if (Umwandlung())
            {
                // Converted automatically: all the surcharges earned go into the time account.
                w.UeberstundenAusZuschlageTax = zuschlaege.GetSumOfMonatOfProzent(anfang, false).TotalHours;
                w.UeberstundenAusZuschlageTaxFree = zuschlaege.GetSumOfMonatOfProzent(anfang, true).TotalHours;
            }
            double zuschlagImKonto = w.UeberstundenAusZuschlageTax + w.UeberstundenAusZuschlageTaxFree;
            // The surcharges of the month are handed on whether or not the caller asked for them:
            // the department report reads them every time.
            w.ZuschlagWerte = zuschlaege;

            m.Stand = Kontoregel(w, k.Me, zuschlagImKonto);
            w.StandardkontoAktuell = m.Stand;
            return m;
        }

        /// <summary>
        /// The account rule of a month (all in hours). A plus expires up to UeberstundenVerfall
        /// and is capped at UeberstundenMonatMax; a minus counts only with
        /// MinusstundenVerrechnen. What was taken, paid out or reduced is taken off, credits and
        /// converted surcharges are added, and the account is cut at UeberstundenkontoMax. The
        /// parts are written into w; the result is the new balance.
        /// </summary>
        internal static double Kontoregel(MonatsAllWerte w, AbstractEinstellungen me, double zuschlagImKonto)
        {
            double diff = w.DiffArbeitszeit.TotalHours;
            double monat = 0;
            if (diff > 0)
            {
                double verfall = me.UeberstundenVerfall ?? 0d;
                w.Verfallen = Math.Min(diff, Math.Max(0d, verfall));
                monat = diff - w.Verfallen;
                if (me.UeberstundenMonatMax.HasValue && monat > me.UeberstundenMonatMax.Value)
                {
                    w.Gekappt = monat - me.UeberstundenMonatMax.Value;
                    monat = me.UeberstundenMonatMax.Value;
                }
            }
            else if (diff < 0 && me.MinusstundenVerrechnen)
            {
                monat = diff;
            }
            w.NachEntnahme = monat - w.UeberstundenGenommen - w.UeberstundenAusbezahlt - w.UeberstundenReduzierung + w.UberstundenGutSchrift + zuschlagImKonto;
            double stand = w.UeberstundenUebertrag + w.NachEntnahme;
            if (me.UeberstundenkontoMax.HasValue && stand > me.UeberstundenkontoMax.Value)
            {
                w.Verfall_KontoMax = stand - me.UeberstundenkontoMax.Value;
                stand = me.UeberstundenkontoMax.Value;
            }
            return stand;
        }
    }

    /// <summary>
    /// A worked-out month: the values, the days and the balance at its end.
    /// </summary>
    internal class Monatsergebnis
    {
        public MonatsAllWerte Werte = new MonatsAllWerte();

        public List<TagesErgebnis> Tage = new List<TagesErgebnis>();

        public double Stand;
    }
}
