/*
 * Keeps the shared GlobalCache and the Zeiterfassung business facade cache in step, and reads
 * global settings and time values from them. Each CacheUpdate method refreshes GlobalCache first
 * and the facade second with the same id. The settings getters read GlobaleEinstellungen from
 * GlobalCache only, so they return stale values until CacheUpdate_Globale has run.
 */
using Evrolor.Common.Core;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Exceptions;
using Evrolor.Common;

using System;

namespace QuavaTor.Businnes.Service
{
    public class GlobalService
    {

        public static void CacheUpdate_Mitarbeiter(ulong userId)
        {
            // Both caches are refreshed before the reload below, so GetMitarbeiter works on the
            // updated employee data.
            GlobalCache.Instance.CacheUpdate_Mitarbeiter(userId);
            Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance.CacheUpdate_Mitarbeiter(userId);
            MitarbeiterService.GetMitarbeiter(userId, true, false, false); //Lade Kuenstlicher Cache an der ZeitIdee
        }

        public static void CacheUpdate_Unit(int unitId)
        {
            GlobalCache.Instance.CacheUpdate_Unit(unitId);
            Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance.CacheUpdate_Unit(unitId);
        }


        public static void CacheUpdate_Globale()
        {
            GlobalCache.Instance.CacheUpdate_Globale();
            Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance.CacheUpdate_Globale();

        }

        public static bool IsZeiterfassungAktiviert()
        {
            return GlobalCache.Instance.GlobaleEinstellungen.ZeiterfassungAktiv;
        }


        public static DateTimeOffset? GetZeiterfassungAktivSeit()
        {
            return GlobalCache.Instance.GlobaleEinstellungen.ZeiterfassungAktivSeit;
        }

        public static double? GetMaximallohnGeringfBeschaeftigung()
        {
            return GlobalCache.Instance.GlobaleEinstellungen.MaximallohnGeringfBeschaeftigung;
        }
        public static double? GetMindestlohn()
        {
            return GlobalCache.Instance.GlobaleEinstellungen.Mindestlohn;
        }

        public static int? GetBerechnungsverfAutomPausenabzug()
        {
            return GlobalCache.Instance.GlobaleEinstellungen.BerechnungsverfAutomPausenabzug;
        }

        public static DateTimeOffset GetCurrentSQLTime()
        {
            // The offset is zero, so the result equals DateTimeUtil.GetCurrentTime().
            var timediff = TimeSpan.Zero;
            return Evrolor.Common.DateTimeUtil.GetCurrentTime() + timediff;
        }

        /// <summary>
        /// Returns the year of the earliest calendar entry, but never a year before 2010.
        /// </summary>
        public static int GetErsteJahrWannVerwendetUM()
        {
            int ersteJahr;
            try
            {
                ersteJahr = CalendarEntryService.GetErsteCalendarEntry().EntryStart.Year;
            }
            catch
            {
                // Any exception from the lookup gives 0, and the floor below turns that into 2010.
                ersteJahr = 0;
            }

            // For example, a first entry in 2008 gives 2010, and a first entry in 2015 gives 2015.
            if (ersteJahr < 2010)
                ersteJahr = 2010;
            return ersteJahr;
        }

    }
}
