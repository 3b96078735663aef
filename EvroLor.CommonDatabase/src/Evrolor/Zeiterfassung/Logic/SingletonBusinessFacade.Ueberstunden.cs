using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Logic.Service;
using EvroLor.CommonDatabase;
using EvroLor.Utils;

namespace Evrolor.Zeiterfassung.Logic
{
    public partial class SingletonBusinessFacade
    {
        private const string TextGleicherTypImZeitraum = "DialogCalendarEntryMSGGleicTypInGleichPeriod";

        private const string TextUeberschneidung = "DialogUeberstundenEntryCollision";

        /// <summary>
        /// The payouts (UeEintragArt -1) or times off in lieu (-5) of the employee from von to
        /// bis, both for any other value; with nurMit0Stunden only those without hours yet.
        /// Cancelled, refused and deleted entries are left out.
        /// </summary>
        public ObservableCollection<CalendarEntry> GetPaymentsAndLeisureBalancing(Mitarbeiter mitarbeiter, int UeEintragArt, DateTime? von, DateTime? bis, bool nurMit0Stunden)
        {
            DateTime start = von ?? new DateTime(1900, 1, 1);
            DateTime ende = bis ?? new DateTime(2200, 1, 1);
            IEnumerable<CalendarEntry> eintraege = CalendarEntryDB.GetCalendarEntriesOfUser(mitarbeiter.ID, start, ende, true, false)
                .Where(e => e.Type != null && !e.IsDeleted)
                .Where(e => UeEintragArt == (int)UberstundenEintragArt.Auszahlen ? e.Type.IstAusZahlung
                    : UeEintragArt == (int)UberstundenEintragArt.AbfeiernVonGleitzeitkonto ? e.Type.CalClass == CalendarEntryList.OvertimeTakenClass
                    : e.Type.IstAusZahlung || e.Type.CalClass == CalendarEntryList.OvertimeTakenClass)
                .Where(e => !nurMit0Stunden || e.OverTimeMinutes == 0);
            ObservableCollection<CalendarEntry> liste = new ObservableCollection<CalendarEntry>(eintraege.OrderBy(e => e.EntryStart));
            foreach (CalendarEntry eintrag in liste)
            {
                eintrag.MonatAbgeschlossen = UeberstundenService.IsMonatAbgeschlossen(mitarbeiter.ID, eintrag.EntryStart);
            }
            return liste;
        }

        /// <summary>
        /// Enters an overtime entry (payout, time off, credit, reduction) in the user management
        /// as applied for. An entry of the same type in the same period is refused: 0 is returned and
        /// errormsg holds the text for it from resDict. An overlap with another overtime entry is
        /// stored with the overlap text as warning in errormsg.
        /// </summary>
        public ulong CreateOvertimeEntryInUM4(CalendarEntry calEntry, Dictionary<string, string> resDict, ref string errormsg)
        {
            if (calEntry.Type != null && calEntry.Type.ID == 0)
            {
                // The overtime window names the type by its class only.
                calEntry.Type = CalendarEntryDB.GetCalendarEntrysOfClass(calEntry.Type.CalClass) ?? calEntry.Type;
            }
            ulong userId = calEntry.UserID != 0 ? calEntry.UserID : calEntry.User.ID;
            List<CalendarEntry> vorhanden = CalendarEntryDB.GetCalendarEntriesOfUser(userId, calEntry.EntryStart.Date, calEntry.EntryEnd.Date, true, false)
                .Where(e => e.Type != null && !e.IsDeleted && e.ID != calEntry.ID && e.EntryStart <= calEntry.EntryEnd && e.EntryEnd >= calEntry.EntryStart)
                .ToList();
            if (vorhanden.Any(e => calEntry.Type != null && e.Type.ID == calEntry.Type.ID))
            {
                errormsg = Text(resDict, TextGleicherTypImZeitraum);
                return 0;
            }
            if (vorhanden.Any(e => e.Type.IsOvertime || e.Type.IstAusZahlung))
            {
                errormsg = Text(resDict, TextUeberschneidung);
            }
            // As the entry dialog writes an entry: created, then applied for.
            string meldung = "";
            ulong id = CalendarEntryDB.SetCalendarEntry(calEntry, "CREATE", ref meldung, false);
            if (id != 0)
            {
                calEntry.ID = id;
                id = CalendarEntryDB.SetCalendarEntry(calEntry, "APPLICATION", ref meldung, false);
            }
            if (string.IsNullOrEmpty(errormsg) && !string.IsNullOrEmpty(meldung))
            {
                errormsg = meldung;
            }
            if (id != 0)
            {
                UeberstundenService.SchattenArbeitszeitsaldoNachCalEntry(calEntry);
            }
            return id;
        }

        public bool DeleteCalendarEntryInUM4(ulong calendarId)
        {
            CalendarEntry eintrag = CalendarEntryDB.GetCalendarEntryByID(calendarId);
            if (eintrag == null)
            {
                return false;
            }
            bool result = CalendarEntryDB.DeleteCalendarEntry(eintrag);
            UeberstundenService.SchattenArbeitszeitsaldoNachCalEntry(eintrag);
            return result;
        }

        /// <summary>
        /// The texts of the user manager's last action messages, one per line.
        /// </summary>
        public string GetLastActionInfoMessage()
        {
            List<ActionMessageEX> meldungen = CalendarEntryDB.GetLastActionInfo();
            if (meldungen == null)
            {
                return "";
            }
            return string.Join(Environment.NewLine, meldungen.Select(m => string.IsNullOrEmpty(m.LongText) ? m.ShortText : m.LongText));
        }

        private static string Text(Dictionary<string, string> texte, string key)
        {
            string text;
            return texte != null && texte.TryGetValue(key, out text) ? text : key;
        }
    }
}
