using System;
using System.Collections.Generic;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Database;
using EvroLor.Utils;

namespace Evrolor.Zeiterfassung.Logic.Service
{
    /// <summary>
    /// The working days of a user as the time tracking shows them.
    /// </summary>
    public class ArbeitstagService
    {
        /// <summary>
        /// One entry per day from startDate to endDate: the time stamps (requests not yet approved
        /// included, deleted ones with auchGeloeschte), the approved calendar entries, and whether
        /// work is planned (a target time). With kuerzenAufZEAktivierungszeit the period starts
        /// no earlier than the day time tracking started for the user.
        /// </summary>
        public static List<TimeTableDay> GetWorkDayDataForTimeInterval(User user, DateTimeOffset startDate, DateTimeOffset endDate, bool kuerzenAufZEAktivierungszeit, bool auchGeloeschte)
        {
            Mitarbeiter ma = MitarbeiterDB.GetMitarbeiter(user.ID);
            DateTime von = startDate.Date;
            DateTime bis = endDate.Date;
            RechenKontext k = RechenKontext.Erstelle(ma, von, bis, false);
            if (kuerzenAufZEAktivierungszeit && k.Me.ZeiterfassungAktivSeit.HasValue && k.Me.ZeiterfassungAktivSeit.Value.Date > von)
            {
                von = k.Me.ZeiterfassungAktivSeit.Value.Date;
            }
            List<TimeTableEntry> mitGeloeschten = auchGeloeschte
                ? ZeitstempelDB.ErmittleZeitstempel(ma.ID, new DateTimeOffset(von), new DateTimeOffset(bis.AddDays(1)), true)
                : null;

            List<TimeTableDay> result = new List<TimeTableDay>();
            for (DateTime tag = von; tag <= bis; tag = tag.AddDays(1))
            {
                TagesErgebnis e = Tagesrechner.Berechne(k, tag);
                CalendarDate feiertag = Tagesrechner.Feiertag(k.Feiertage, tag);
                result.Add(new TimeTableDay
                {
                    Date = tag,
                    IsPlannedWorkDay = e.Soll > TimeSpan.Zero,
                    AccountPlannedWorkTime = e.Soll,
                    RegularWorkTime = e.IstAktiv ? Tagesrechner.Sollzeit(k, tag) : TimeSpan.Zero,
                    Holidays = feiertag == null ? new List<TimeTableHoliday>()
                        : new List<TimeTableHoliday> { new TimeTableHoliday { Name = feiertag.Name, Multiplier = (double)feiertag.VacationSubtractionValue } },
                    TimeStamps = mitGeloeschten == null ? e.Stempel
                        : mitGeloeschten.FindAll(s => s.TimeStamp >= new DateTimeOffset(tag) && s.TimeStamp < new DateTimeOffset(tag.AddDays(1))),
                    CalendarEntries = e.Ereignisse
                });
            }
            return result;
        }
    }
}
