using EvroLor.Utils;
using Evrolor.Zeiterfassung.Data;
using System;
using EvroLor.CommonDatabase;


namespace QuavaTor.Businnes.Service
{
    /// <summary>
    /// Thin entry point for reading overtime calendar entries from storage.
    /// </summary>
    public class UMUeberstundenService
    {
        /// <summary>
        /// Ermittelt alle nicht-gelöschen Calendar-Entries des Benutzers und gibt diese zurück.
        /// </summary>
        /// <param name="usr">Der Benutzer, dessen Calendar-Entries ermittelt werden sollen</param>
        /// <returns>Die CalendarEntry-Elemente, die der Benutzer bekommen hat.</returns>
        public static CalendarEntryList GetOvertimeEntriesOfUser(AbsenceUser usr, DateTime startDate, DateTime endDate)
        {
            return UMUeberstundenDB.GetOvertimeEntriesOfUser(usr, startDate, endDate);
        }
    }
}
