/*
 * Computes a leave entitlement for one year after an employee's entry or exit date changes. The
 * public method turns out-of-range dates into nulls and counts the weekdays that have working
 * time. It passes the new entry and exit dates to the statutory calculation. That calculation
 * clamps them to the year, counts the full months between them with GetAnzahlVolleMonate, and
 * grants either the full annual leave or one twelfth per month. The public method rounds the
 * result to whole days. A second calculation counts calendar days between the dates instead of
 * months.
 */
using EvroLor.Utils;
using System;
using System.Collections.Generic;

namespace QuavaTor.Businnes.Service
{
    public class UrlaubsberechnungService
    {
        /// <summary>
        /// Kalendertage Urlaubsanspruch.
        ///
        /// Es wird der Anspruch ermittelt im Jahr X. 
        /// Bei Eintritt unter Jahr X wird zunächst anteilig berechnet. Nach Eintritt ab 6 Monaten im Jahr X wird der gesamte Jahresurlaub gewährt.
        /// </summary>
        /// <param name="altEintritt">Eintrittsdatum vor der Änderung. Mindestens 1.1.jahr</param>
        /// <param name="altAustritt">Austrittssdatum vor der Änderung. Mindestens 1.1. jahr</param>
        /// <param name="neuEintritt">neues Eintrittsdatum. Mindestens 1.1. jahr</param>
        /// <param name="neuAustritt">neues Austrittsdatum. Mindestens 1.1. jahr</param>
        public static decimal? ErmittleUrlaubsanspruchNachAenderung(Int32 jahr, WorkDayList workdays, decimal jahresurlaub, DateTime altEintritt, DateTime altAustritt, DateTime neuEintritt, DateTime neuAustritt, bool ProRataTemporis = false)
        {
            // Stays null, and is returned as null, when none of the four dates lies in jahr and
            // they are not all in year 1900.
            decimal? result = null;

            // A single date in jahr is enough to start the calculation, whether it is old or new,
            // entry or exit.
            if (altEintritt.Year == jahr || altAustritt.Year == jahr || neuEintritt.Year == jahr || neuAustritt.Year == jahr
               || (altEintritt.Year == 1900 && altAustritt.Year == 1900 && neuEintritt.Year == 1900 && neuAustritt.Year == 1900))
            {
                // Entry dates in year 1900 or earlier become null, so they count as no entry date
                // at all.
                DateTime? dAltEintritt = CompatEintritt(altEintritt);
                // Exit dates in year 1 or in year 2200 or later become null and count as an open
                // exit.
                DateTime? dAltAustritt = CompatAustritt(altAustritt);

                DateTime? dNeuEintritt = CompatEintritt(neuEintritt);
                DateTime? dNeuAustritt = CompatAustritt(neuAustritt);
                // For example, five weekdays with time and a weekend at 0 give 5.
                int tageWoche = GetTageWoche(workdays);
                decimal kalendertageUrlaubResultat = ErmittleKalendertageFuerUrlaubsanspruchGesetzlich(jahr, jahresurlaub, tageWoche, dAltEintritt, dAltAustritt,
                   dNeuEintritt, dNeuAustritt, ProRataTemporis);

                // Rounds half away from zero, so 6.5 becomes 7 and 6.4 becomes 6; banker's
                // rounding would give 6 for 6.5.
                result = Math.Round(kalendertageUrlaubResultat, 0, MidpointRounding.AwayFromZero);
            }

            return result;
        }

        private static int GetTageWoche(WorkDayList workdays)
        {
            int result = 0;
            // Counts list entries with WorkTime above 0, whatever day they stand for. Zero or
            // negative times are not counted, and an empty list gives 0.
            for (int i = 0; i < workdays.Count; i++)
            {
                if (workdays[i].WorkTime > 0)
                {
                    result++;
                }
            }
            return result;
        }

        private static DateTime? CompatAustritt(DateTime austritt)
        {
            DateTime? rv = null;
            // Only years 2 to 2199 are kept as a real exit date.
            if (austritt.Year < 2200 && austritt.Year > 1)
            {
                rv = austritt;
            }
            return rv;
        }

        private static DateTime? CompatEintritt(DateTime eintritt)
        {
            DateTime? rv = null;
            // An entry in year 1900 or earlier is treated as no entry date.
            if (eintritt.Year > 1900)
            {
                rv = eintritt;
            }
            return rv;
        }

        /// <summary>
        /// Wenn Eintritt im laufenden Jahr ge&auml;ndert wird, gibt es eine anteilige Berechnung bis zum Monat des neuen Eintritts.
        /// 
        /// Danach wird der Jahresurlaub in voller H&ouml;he gew&auml;hrt.
        /// </summary>
        private static decimal ErmittleKalendertageFuerUrlaubsanspruchGesetzlich(Int32 jahr, decimal jahresurlaub, int tageWoche, DateTime? altEintritt, DateTime? altAustritt,
           DateTime? neuEintritt, DateTime? neuAustritt, bool ProRataTemporis = false)
        {
            decimal result = 0;

            // A missing entry, or one before jahr, starts the count on 1 January of jahr. For
            // example, an entry on 15 August of the year before counts from 1 January.
            if (!neuEintritt.HasValue)
            {
                neuEintritt = new DateTime(jahr, 1, 1);
            }
            else if (neuEintritt.Value.Year < jahr)
            {
                neuEintritt = new DateTime(jahr, 1, 1);
            }

            // A missing exit, or one after jahr, ends the count on 31 December of jahr.
            if (!neuAustritt.HasValue)
            {
                neuAustritt = new DateTime(jahr, 12, 31);
            }
            else if (neuAustritt.Value.Year > jahr)
            {
                neuAustritt = new DateTime(jahr, 12, 31);
            }

            // An exit before the year or an entry after it leaves no time worked in the year.
            if (neuAustritt.Value.Year < jahr || neuEintritt.Value.Year > jahr)
            {
                return result;
            }

            // After the clamping above, both dates have values, so the first branch is the one
            // taken.
            int anzahlVolleMonate = 0;
            if (neuEintritt.HasValue && neuAustritt.HasValue)
            {
                anzahlVolleMonate = GetAnzahlVolleMonate(neuEintritt.Value, neuAustritt.Value);
            }
            else if (neuEintritt.HasValue && !neuAustritt.HasValue)
            {
                anzahlVolleMonate = GetAnzahlVolleMonate(neuEintritt.Value, new DateTime(jahr, 12, 31));
            }
            else if (!neuEintritt.HasValue && neuAustritt.HasValue)
            {
                anzahlVolleMonate = GetAnzahlVolleMonate(new DateTime(jahr, 1, 1), neuAustritt.Value);
            }
            else
            {
                anzahlVolleMonate = 12;
            }

            // Under six full months, or when asked for, the entitlement is pro rata; for example,
            // 4 months and 30 days give 4 * 30 / 12 = 10.
            if (anzahlVolleMonate < 6 || ProRataTemporis)
            {
                // For example, 5 full months with 25 days give 125 / 12 = 10.4166…, which the
                // caller rounds to 10.
                result = ((decimal)anzahlVolleMonate * jahresurlaub) / 12;
            }
            // From six full months on, the full annual leave is granted with no pro rata share,
            // unless pro rata is asked for.
            if (anzahlVolleMonate >= 6 && !ProRataTemporis)
            {
                result = jahresurlaub;
            }

            return result;
        }

        /// <summary>
        /// für gesetzlichen Urlaub (bei Austritt muss zusätzlicher Monat her)
        /// </summary>
        private static int GetAnzahlVolleMonate(DateTime start, DateTime ende)
        {
            // Sorting first means swapped arguments give the same count, and the loop always runs
            // forward from the earlier date.
            List<DateTime> dates = new List<DateTime>() { start, ende };
            dates.Sort(DateTime.Compare);

            int anzahlMonate = 0;

            // Counts n while start plus n+1 months is still on or before the end. For 1 January to
            // 31 December, 1 December is still inside, but 1 January of the next year is not, so
            // the result is 11. AddMonths clamps to the month's end, so 31 January plus one month
            // is 28 February in a common year.
            while (dates[0].AddMonths(anzahlMonate + 1).CompareTo(dates[1]) <= 0)
            {
                anzahlMonate++;
            }

            return anzahlMonate;
        }

        /// <summary>
        /// für Math-Berechnung
        /// </summary>
        private static decimal ErmittleKalendertageFuerUrlaubsanspruchMath(int jahr, decimal jahresurlaub, DateTime? altEintritt, DateTime? altAustritt, DateTime? neuEintritt, DateTime? neuAustritt)
        {
            // Works in day differences, so the end date itself is not counted. For example, 1
            // March to 31 December in a common year gives 305.
            decimal kalendertageUrlaub = 0;

            // A changed entry in jahr is checked before a changed exit. The first matching branch
            // decides, so the later branches see only cases that did not match here.
            if (altEintritt.HasValue && altEintritt.Value.Year == jahr)
            {
                if (neuEintritt.HasValue && neuEintritt.Value.Year == jahr)
                {
                    if (neuAustritt.HasValue && neuAustritt.Value.Year == jahr)
                    {
                        kalendertageUrlaub = (decimal)(neuAustritt.Value - neuEintritt.Value).Days;
                    }
                    else
                    {
                        kalendertageUrlaub = (decimal)(new DateTime(jahr, 12, 31) - neuEintritt.Value).Days;
                    }
                }
                else
                {
                    // The old entry was in jahr but the new one is not, which gives 0 days here.
                    kalendertageUrlaub = 0;
                }
            }
            else if (altAustritt.HasValue && altAustritt.Value.Year == jahr)
            {
                if (neuAustritt.HasValue && neuAustritt.Value.Year == jahr)
                {
                    if (neuEintritt.HasValue && neuEintritt.Value.Year == jahr)
                    {
                        kalendertageUrlaub = (decimal)(neuAustritt.Value - neuEintritt.Value).Days;
                    }
                    else
                    {
                        kalendertageUrlaub = (decimal)(neuAustritt.Value - new DateTime(jahr, 1, 1)).Days;
                    }
                }
                else
                {
                    if (neuEintritt.HasValue && neuEintritt.Value.Year == jahr)
                    {
                        kalendertageUrlaub = (decimal)(new DateTime(jahr, 12, 31) - neuEintritt.Value).Days;
                    }
                    else if (neuEintritt.HasValue && jahr > neuEintritt.Value.Year && neuAustritt.HasValue && jahr < neuAustritt.Value.Year)
                    {
                        // When the new dates span jahr entirely, the whole year counts: 364 in a
                        // common year, 365 in a leap year.
                        kalendertageUrlaub = (decimal)(new DateTime(jahr, 12, 31) - new DateTime(jahr, 1, 1)).Days;
                    }
                    else
                    {
                        kalendertageUrlaub = 0;
                    }
                }
            }
            else if (neuEintritt.HasValue && neuEintritt.Value.Year == jahr)
            {
                if (altEintritt.HasValue && altEintritt.Value.Year == jahr)
                {
                    if (neuAustritt.HasValue && neuAustritt.Value.Year == jahr)
                    {
                        kalendertageUrlaub = (decimal)(neuAustritt.Value - neuEintritt.Value).Days;
                    }
                    else
                    {
                        kalendertageUrlaub = (decimal)(new DateTime(jahr, 12, 31) - neuEintritt.Value).Days;
                    }
                }
                else
                {
                    if (neuAustritt.HasValue && neuAustritt.Value.Year == jahr)
                    {
                        kalendertageUrlaub = (decimal)(neuAustritt.Value - neuEintritt.Value).Days;
                    }
                    else
                    {
                        kalendertageUrlaub = (decimal)(new DateTime(jahr, 12, 31) - neuEintritt.Value).Days;
                    }
                }
            }
            else if (neuAustritt.HasValue && neuAustritt.Value.Year == jahr)
            {
                if (neuEintritt.HasValue && neuEintritt.Value.Year == jahr)
                {
                    kalendertageUrlaub = (decimal)(neuAustritt.Value - neuEintritt.Value).Days;
                }
                else
                {
                    kalendertageUrlaub = (decimal)(neuAustritt.Value - new DateTime(jahr, 1, 1)).Days;
                }
            }
            // When no old or new date falls in jahr, none of the branches runs and the result
            // stays 0.
            return kalendertageUrlaub;
        }
    }
}
