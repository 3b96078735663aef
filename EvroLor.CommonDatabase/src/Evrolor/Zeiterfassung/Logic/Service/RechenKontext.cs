using System;
using System.Collections.Generic;
using System.Linq;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using Evrolor.Zeiterfassung.Database;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using EvroLor.Utils.Licence;

namespace Evrolor.Zeiterfassung.Logic.Service
{
    /// <summary>
    /// What the evaluation of an employee's days over a period reads once: the settings, working
    /// days, holidays, calendar entries, time stamps (one day more on each side, for pairs over
    /// midnight), break rules and, when asked for, the surcharge rates.
    /// </summary>
    internal class RechenKontext
    {
        public Mitarbeiter Ma;
        public AbsenceUser User;
        public MitarbeiterEinstellungen Me;
        public WorkDayList Arbeitstage;
        public bool Historisch;
        public bool Schichtmodul;
        public List<PausenabzugDefinition> Pausenregeln;
        public List<PausenabzugDefinition> KurzPausen;
        public List<CalendarDate> Feiertage;
        public List<CalendarEntry> Eintraege;
        public List<TimeTableEntry> Stempel;
        public TimeSpan Ruestzeit;
        public ZuschlagEinstellungen ZuschlagSaetze;

        /// <summary>
        /// Reads what the days from von to bis need. With me given, those settings are used, else
        /// the employee's applying ones; ruestzeit null takes the set-up time of the settings.
        /// </summary>
        public static RechenKontext Erstelle(Mitarbeiter ma, DateTime von, DateTime bis, bool mitZuschlag,
            MitarbeiterEinstellungen me = null, IEnumerable<CalendarEntry> eintraege = null, List<CalendarDate> feiertage = null,
            TimeSpan? ruestzeit = null, bool? historisch = null)
        {
            RechenKontext k = new RechenKontext();
            k.Ma = ma;
            k.User = ma.AbsUser ?? MitarbeiterDB.GetUser(ma.ID);
            int abteilungId = ma.OrgUnit != null ? ma.OrgUnit.ID : (k.User.OrgUnit != null ? k.User.OrgUnit.ID : 0);
            k.Me = me ?? GlobalCache.Instance.GetMitarbeiterEinstellungen(ma.ID, abteilungId);
            k.Historisch = historisch == true || WorkDaysDB.IstHistorischeArbeitszeitAktiv(ma.ID);
            k.Arbeitstage = k.Historisch ? new WorkDayList() : CalendarEntryDB.GetUserWorkDays(k.User);
            k.Schichtmodul = LicensManager.ActiveLicense.IsModulAktiviert(ModulList.ImportKdData);
            k.Pausenregeln = Tagesrechner.Pausenregeln(abteilungId, k.Me.Jugendlicher);
            k.KurzPausen = GlobalCache.Instance.KurzPausen;
            k.Feiertage = feiertage ?? MitarbeiterDB.GetHolidaysOfUser(k.User);
            k.Eintraege = eintraege != null
                ? eintraege.ToList()
                : CalendarEntryDB.GetCalendarEntriesOfUser(ma.ID, von.Date, bis.Date, true, false).ToList();
            k.Stempel = ZeitstempelDB.ErmittleZeitstempel(ma.ID, new DateTimeOffset(von.Date.AddDays(-1)), new DateTimeOffset(bis.Date.AddDays(2)));
            k.Ruestzeit = ruestzeit ?? TimeSpan.FromMinutes(k.Me.Ruestzeit);
            if (mitZuschlag)
            {
                k.ZuschlagSaetze = ZuschlagDB.ErmittleZuschlaege();
            }
            return k;
        }
    }
}
