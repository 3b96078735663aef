using System;
using System.Collections.Generic;
using System.Linq;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using EvroLor.Utils;

namespace Evrolor.Zeiterfassung.Logic.Service
{
    /// <summary>
    /// Employees as the time tracking evaluates them: the search and the values of a day.
    /// </summary>
    public class MitarbeiterService
    {
        public static List<Mitarbeiter> SucheMitarbeiter(MitarbeiterSuche suchkriterien)
        {
            return MitarbeiterDB.SucheMitarbeiter(suchkriterien);
        }

        /// <summary>
        /// The values of the day for the monthly report, and the running sums of the caller
        /// advanced by the day: worked time and target of the week and month, break time, the
        /// automatic break deduction in hours and the holidays. The target of a day after
        /// gesternLetzterZeitpunkt (today or later) is not added to the sums, so an unfinished day
        /// counts with what was worked. lastTagStempel gets the day's time stamps; with
        /// mitZuschlag the day's surcharges are added to zWZahlung.
        /// </summary>
        public static AuswertungMonatsberichtTagDto ErmittleTagesdaten(Mitarbeiter mitarbeiter, AbsenceUser um4ma, DateTime tag,
            ref List<ZeiterfassungZeitstempel> lastTagStempel, ref TimeSpan wochenarbeitszeit, ref TimeSpan sollWochenarbeitszeit,
            ref double Feiertage, ref double AutomPausenzeit, ref TimeSpan sollMonatsarbeitszeit, ref TimeSpan monatsarbeitszeit,
            ref TimeSpan monatsPauseZeit, ref ZuschlagWerte zWZahlung, bool IstHistorischeArbeitszeitAktiv, TimeSpan ruestzeit,
            List<CalendarDate> um4maFeiertage, MitarbeiterEinstellungen me, DateTime gesternLetzterZeitpunkt,
            CalendarEntrysTagesDaten weCalEntries, bool mitZuschlag)
        {
            if (mitarbeiter.AbsUser == null && um4ma != null)
            {
                mitarbeiter.AbsUser = um4ma;
            }
            RechenKontext k = RechenKontext.Erstelle(mitarbeiter, tag, tag, mitZuschlag, me,
                weCalEntries != null ? weCalEntries.CalendarEntries : null, um4maFeiertage, ruestzeit, IstHistorischeArbeitszeitAktiv);
            TagesErgebnis e = Tagesrechner.Berechne(k, tag);

            lastTagStempel = e.Stempel.Select(s => new ZeiterfassungZeitstempel(s)).ToList();
            bool gezaehlt = tag.Date <= gesternLetzterZeitpunkt;
            wochenarbeitszeit += e.Ist;
            monatsarbeitszeit += e.Ist;
            monatsPauseZeit += e.Pause + (e.AutoPause ?? TimeSpan.Zero);
            if (gezaehlt)
            {
                sollWochenarbeitszeit += e.Soll;
                sollMonatsarbeitszeit += e.Soll;
            }
            if (e.IstFeiertag)
            {
                Feiertage += 1;
            }
            if (e.AutoPause.HasValue)
            {
                AutomPausenzeit += e.AutoPause.Value.TotalHours;
            }
            if (mitZuschlag && e.Zuschlaege.Count > 0)
            {
                if (zWZahlung == null)
                {
                    zWZahlung = new ZuschlagWerte(mitarbeiter.ID, tag.Year, tag.Month);
                }
                zWZahlung.Werte.AddRange(e.Zuschlaege);
            }
            return ZuTagDto(e);
        }

        internal static AuswertungMonatsberichtTagDto ZuTagDto(TagesErgebnis e)
        {
            AuswertungMonatsberichtTagDto dto = new AuswertungMonatsberichtTagDto();
            dto.tagesdatum = e.Tag;
            dto.Tagesarbeitszeit = e.Ist;
            dto.SollTagesarbeitszeit = e.Soll;
            dto.DiffTagesarbeitszeit = e.Diff;
            dto.keineArbeitszeitGeplant = e.Soll == TimeSpan.Zero;
            dto.IsFeiertag = e.IstFeiertag;
            dto.anwesenheit = e.Gebucht > TimeSpan.Zero;
            dto.abwesenheit = e.Abwesenheit > TimeSpan.Zero;
            dto.ReinePausenzeit = e.Pause;
            dto.DauerAutomatischerPausenabzug = e.AutoPause;
            dto.zeitbuchungen = e.Buchungen;
            dto.abwesenheiten = e.Abwesenheiten;
            return dto;
        }
    }
}
