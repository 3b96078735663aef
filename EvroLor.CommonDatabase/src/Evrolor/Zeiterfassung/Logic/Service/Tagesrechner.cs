using System;
using System.Collections.Generic;
using System.Linq;
using Evrolor.Common;
using Evrolor.CommonDatabase;
using Evrolor.CommonDatabase.Core;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using Evrolor.Zeiterfassung.Database;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using EvroLor.Utils.Licence;

namespace Evrolor.Zeiterfassung.Logic.Service
{
    /// <summary>
    /// What one day of an employee comes to: target time, booked and counted working time,
    /// breaks, the automatic break deduction, absences and the overtime movements of the day.
    /// </summary>
    internal class TagesErgebnis
    {
        public DateTime Tag;
        public bool IstAktiv;
        public bool IstFeiertag;
        public TimeSpan Soll;
        /// <summary>Worked time from the bookings, breaks taken off.</summary>
        public TimeSpan Gebucht;
        public TimeSpan Pause;
        public TimeSpan? AutoPause;
        /// <summary>Time the absences of the day count for.</summary>
        public TimeSpan Abwesenheit;
        /// <summary>Counted working time: booked time after the break deduction, plus set-up time and absences.</summary>
        public TimeSpan Ist;
        public double UeGenommen;
        public double UeAusbezahlt;
        public double UeGutschrift;
        public double UeReduzierung;
        /// <summary>Surcharge hours booked as paid out or converted into the time account, taxed and tax-free.</summary>
        public double ZuschlagAusTax;
        public double ZuschlagAusTaxFree;
        public double ZuschlagUmgewandeltTax;
        public double ZuschlagUmgewandeltTaxFree;
        public List<TimeTableEntry> Stempel = new List<TimeTableEntry>();
        public List<Zeitbuchung> Buchungen = new List<Zeitbuchung>();
        public List<KeyValuePair<string, TimeSpan>> Abwesenheiten = new List<KeyValuePair<string, TimeSpan>>();
        public List<TimeTableDayEvent> Ereignisse = new List<TimeTableDayEvent>();
        public List<ZuschlagProTag> Zuschlaege = new List<ZuschlagProTag>();

        public TimeSpan Diff
        {
            get { return Ist - Soll; }
        }
    }

    /// <summary>
    /// The rules of one working day. Bookings come in pairs of start and end of a type: type 0 is
    /// working time, type 1 a break, other types are activities that count as working time; a
    /// pair running over midnight counts on each day for its part, and an open start counts until
    /// now on today. Booking requests not yet approved do not count. The target time comes from
    /// the shift of the day (shift module licensed), the historic working-time definitions or
    /// the working days of the employee; a holiday keeps only the share its date still deducts.
    /// </summary>
    internal static class Tagesrechner
    {
        public const int TypArbeitszeit = 0;
        public const int TypPause = 1;

        private static readonly TimeSpan NachtBeginn = TimeSpan.FromHours(20);
        private static readonly TimeSpan NachtEnde = TimeSpan.FromHours(6);

        /// <summary>
        /// Evaluates the day with what the context has read for the employee.
        /// </summary>
        public static TagesErgebnis Berechne(RechenKontext k, DateTime tag)
        {
            tag = tag.Date;
            TagesErgebnis e = new TagesErgebnis { Tag = tag };
            DateTimeOffset tagBeginn = new DateTimeOffset(tag);
            DateTimeOffset tagEnde = new DateTimeOffset(tag.AddDays(1));
            e.Stempel = k.Stempel.Where(s => s.TimeStamp >= tagBeginn && s.TimeStamp < tagEnde).OrderBy(s => s.TimeStamp).ToList();

            e.IstAktiv = IstAktiv(k.Ma, k.Me, tag);
            if (!e.IstAktiv)
            {
                return e;
            }

            CalendarDate feiertag = Feiertag(k.Feiertage, tag);
            e.IstFeiertag = feiertag != null;
            e.Soll = Sollzeit(k, tag);
            if (feiertag != null)
            {
                e.Soll = TimeSpan.FromTicks((long)(e.Soll.Ticks * (double)feiertag.VacationSubtractionValue));
            }

            // Working and break intervals of the day.
            List<Intervall> arbeit = new List<Intervall>();
            List<Intervall> pausen = new List<Intervall>();
            foreach (Intervall iv in Intervalle(k.Stempel.Where(s => !s.IsPending).ToList(), tagBeginn, tagEnde))
            {
                if (iv.TypId == TypPause)
                {
                    pausen.Add(iv);
                }
                else
                {
                    arbeit.Add(iv);
                    e.Buchungen.Add(new Zeitbuchung
                    {
                        von = iv.Von,
                        bis = iv.Bis,
                        dauer = iv.Bis - iv.Von,
                        zeittyp = new ZeitTyp { Id = iv.TypId, Bezeichnung = iv.TypName }
                    });
                }
            }
            List<Intervall> anwesend = Vereinige(arbeit);
            TimeSpan brutto = Summe(anwesend);
            List<Intervall> genommenePausen = Schnitt(anwesend, Vereinige(pausen));
            e.Pause = Summe(genommenePausen);
            e.Gebucht = brutto - e.Pause;

            if (e.Gebucht > TimeSpan.Zero)
            {
                PausenabzugDefinition regel = Pausenregel(k.Pausenregeln, tag, e.Gebucht);
                if (regel != null)
                {
                    TimeSpan anrechenbar = AnrechenbarePause(genommenePausen, k.KurzPausen, tag);
                    TimeSpan mindestPause = MindestPause(regel, e.Gebucht, k.Me.BerechnungsverfAutomPausenabzug ?? 1);
                    if (anrechenbar < mindestPause)
                    {
                        e.AutoPause = mindestPause - anrechenbar;
                    }
                }
            }

            TimeSpan gezaehlt = e.Gebucht - (e.AutoPause ?? TimeSpan.Zero);
            if (gezaehlt > TimeSpan.Zero)
            {
                gezaehlt += k.Ruestzeit;
            }
            else
            {
                gezaehlt = TimeSpan.Zero;
            }

            Abwesenheiten(e, tag, k.Eintraege);
            e.Ist = gezaehlt + e.Abwesenheit;

            if (k.ZuschlagSaetze != null)
            {
                e.Zuschlaege = Zuschlaege(tag, Minus(anwesend, genommenePausen), e.IstFeiertag, k.ZuschlagSaetze);
            }
            return e;
        }

        /// <summary>
        /// Time tracking counts for the day: switched on for the employee, on or after the day it
        /// started, and within the employment.
        /// </summary>
        public static bool IstAktiv(Mitarbeiter ma, MitarbeiterEinstellungen me, DateTime tag)
        {
            if (me == null || !me.ZeiterfassungAktiv || me.KeineZeitBuchungen)
            {
                return false;
            }
            if (me.ZeiterfassungAktivSeit.HasValue && tag.Date < me.ZeiterfassungAktivSeit.Value.Date)
            {
                return false;
            }
            if (ma.EntryDate.HasValue && tag.Date < ma.EntryDate.Value.Date)
            {
                return false;
            }
            if (ma.RetirementDate.HasValue && ma.RetirementDate.Value.Year > 1900 && tag.Date > ma.RetirementDate.Value.Date)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The holiday of the user on the day (by its rule in the day's year), or null.
        /// </summary>
        public static CalendarDate Feiertag(List<CalendarDate> feiertage, DateTime tag)
        {
            if (feiertage == null)
            {
                return null;
            }
            return feiertage.FirstOrDefault(f => f.GetHolidayValue(tag.Year) == tag.Date);
        }

        /// <summary>
        /// Whether a shift of the employee's groups sets the working time of the day (shift
        /// module licensed).
        /// </summary>
        public static bool IstSchichtbetrieb(Mitarbeiter ma, DateTime tag)
        {
            return LicensManager.ActiveLicense.IsModulAktiviert(ModulList.ImportKdData)
                && MitarbeiterDB.GetWorktime(tag.Date, ma, true).Worktime.HasValue;
        }

        /// <summary>
        /// The target working time of the day before holidays and absences: the shift of the day,
        /// else the historic working-time definition valid on the day, else the working days of
        /// the employee.
        /// </summary>
        public static TimeSpan Sollzeit(RechenKontext k, DateTime tag)
        {
            if (k.Schichtmodul)
            {
                WorktimeInfo schicht = MitarbeiterDB.GetWorktime(tag.Date, k.Ma, true);
                if (schicht.Worktime.HasValue)
                {
                    return TimeSpan.FromMinutes((double)schicht.Worktime.Value);
                }
            }
            if (k.Historisch)
            {
                ArbeitszeitDefinition definition = WorkDaysDB.ErmittleArbeitszeitdefinitionFuerTagUndMitarbeiter(k.Ma.ID, tag.Date, true);
                return definition == null ? TimeSpan.Zero : TimeSpan.FromHours(definition.WorkTime);
            }
            WorkWeekDay wochentag = ArbeitszeitDefinition.TransformToWorkWeekDay(tag.DayOfWeek);
            WorkDay arbeitstag = k.Arbeitstage.FirstOrDefault(w => w.WeekDay == wochentag);
            return arbeitstag == null ? TimeSpan.Zero : TimeSpan.FromMinutes(arbeitstag.WorkTime);
        }

        /// <summary>
        /// The automatic break rule whose band holds the day's working time: the rules of the
        /// employee's department (or the department above it, or the global ones, as
        /// PauseSettingsParent says), for juveniles their own group, in the version valid on the
        /// day. Bands are half open: above azVon, up to azBis.
        /// </summary>
        public static PausenabzugDefinition Pausenregel(List<PausenabzugDefinition> alle, DateTime tag, TimeSpan arbeitszeit)
        {
            List<PausenabzugDefinition> gueltig = GueltigeStufen(alle, tag);
            double stunden = arbeitszeit.TotalHours;
            foreach (PausenabzugDefinition stufe in gueltig)
            {
                bool ueberVon = !stufe.azVon.HasValue || stunden > stufe.azVon.Value;
                bool bisBis = !stufe.azBis.HasValue || stunden <= stufe.azBis.Value;
                if (ueberVon && bisBis)
                {
                    return stufe;
                }
            }
            return null;
        }

        /// <summary>
        /// The break rules that apply to the department (0: the global ones).
        /// </summary>
        public static List<PausenabzugDefinition> Pausenregeln(int abteilungId, bool jugendlich)
        {
            int id = abteilungId;
            // Walks up until a department keeps its own rules; true or the top take the global ones.
            for (int tiefe = 0; id > 0 && tiefe < 64; tiefe++)
            {
                AbteilungEinstellungen ae = GlobalCache.Instance.GetAbteilungEinstellungen(id);
                if (ae.PauseSettingsParent == false)
                {
                    return jugendlich
                        ? EinstellungenDB.ErmittleEinstellungAutoPausenabzuegeJugendlichen((ulong)id, KontextTyp.Abteilung)
                        : EinstellungenDB.ErmittleEinstellungAutoPausenabzuegeStandard((ulong)id, KontextTyp.Abteilung);
                }
                if (ae.PauseSettingsParent == true)
                {
                    break;
                }
                int parent = AbteilungDB.GetParentOrganisationalUnitID(id);
                id = parent == id ? 0 : parent;
            }
            return jugendlich
                ? EinstellungenDB.ErmittleEinstellungAutoPausenabzuegeJugendlichen(0, KontextTyp.Global)
                : EinstellungenDB.ErmittleEinstellungAutoPausenabzuegeStandard(0, KontextTyp.Global);
        }

        /// <summary>
        /// The bands of the newest version valid on the day (the rows with the latest gueltigVon
        /// not after it), lowest band first, each with the deduction of the band below it.
        /// </summary>
        public static List<PausenabzugDefinition> GueltigeStufen(List<PausenabzugDefinition> alle, DateTime tag)
        {
            List<PausenabzugDefinition> bisher = alle.Where(p => p.gueltigVon.Date <= tag.Date).ToList();
            if (bisher.Count == 0)
            {
                return bisher;
            }
            DateTime version = bisher.Max(p => p.gueltigVon.Date);
            List<PausenabzugDefinition> stufen = bisher.Where(p => p.gueltigVon.Date == version).OrderBy(p => p.azVon ?? 0d).ToList();
            double vorher = 0;
            foreach (PausenabzugDefinition stufe in stufen)
            {
                stufe.pausenabzugStufeVorher = vorher;
                vorher = stufe.pausenabzug;
            }
            return stufen;
        }

        /// <summary>
        /// The break the day's working time needs. Method 2 (full) asks for the whole break of
        /// the band. Method 1 (proportional) asks for the part of the break the time above the
        /// band's lower limit reaches, on top of the lower band's break, at most the band's
        /// break: 6:15 worked with 0:30 above 6:00 needs 0:15.
        /// </summary>
        public static TimeSpan MindestPause(PausenabzugDefinition regel, TimeSpan arbeitszeit, int verfahren)
        {
            if (verfahren == 2)
            {
                return TimeSpan.FromHours(regel.pausenabzug);
            }
            double ueber = arbeitszeit.TotalHours - (regel.azVon ?? 0d);
            double noetig = ueber > regel.pausenabzug ? regel.pausenabzug : Math.Max(0d, ueber) + regel.pausenabzugStufeVorher;
            return TimeSpan.FromHours(Math.Min(noetig, regel.pausenabzug));
        }

        /// <summary>
        /// The breaks taken that count towards the needed break: a break shorter than the short
        /// break of the settings (KurzPausen, valid on the day) does not count.
        /// </summary>
        public static TimeSpan AnrechenbarePause(List<Intervall> pausen, List<PausenabzugDefinition> kurzPausen, DateTime tag)
        {
            PausenabzugDefinition kurz = GueltigeStufen(kurzPausen, tag).LastOrDefault();
            TimeSpan mindest = kurz != null ? TimeSpan.FromHours(kurz.pausenabzug) : TimeSpan.Zero;
            return Summe(pausen.Where(p => p.Bis - p.Von >= mindest).ToList());
        }

        /// <summary>
        /// Adds what the approved calendar entries of the day count for: a leave, sickness or a
        /// whole-day absence the day's target (half of it for half a day), an absence by time its
        /// hours on the day; overtime entries are booked as taken, paid out, credited or reduced,
        /// surcharge bookings as surcharges paid out or converted.
        /// </summary>
        private static void Abwesenheiten(TagesErgebnis e, DateTime tag, IEnumerable<CalendarEntry> eintraege)
        {
            if (eintraege == null)
            {
                return;
            }
            foreach (CalendarEntry ce in eintraege)
            {
                if (ce.Type == null || !ce.IsCompleted || ce.EntryStart.Date > tag || ce.EntryEnd.Date < tag)
                {
                    continue;
                }
                // The conversion reads the part of the day, which an entry without one lacks.
                TimeTableDayEvent ev = ce.Type.IsOvertime || ce.EntryDayTime != null
                    ? ce.ToZeiterfassungEvent()
                    : new TimeTableDayEvent { Caption = ce.DisplayText, Class = TimeTableDayEvent.EventType.Unkown, StartTime = ce.EntryStart, EndTime = ce.EntryEnd };
                e.Ereignisse.Add(ev);
                string klasse = ce.Type.CalClass;
                double stunden = ce.OverTimeMinutes / 60.0;
                if (klasse == CalendarEntryList.OvertimeTakenClass)
                {
                    e.UeGenommen += stunden;
                    e.Abwesenheit += TimeSpan.FromHours(stunden);
                    e.Abwesenheiten.Add(new KeyValuePair<string, TimeSpan>(ce.DisplayText, TimeSpan.FromHours(stunden)));
                    continue;
                }
                if (klasse == CalendarEntryList.OvertimeMadeClass || klasse == "ZE_GUT_SCHRIFT")
                {
                    e.UeGutschrift += stunden;
                    continue;
                }
                if (ce.Type.IstAusZahlung)
                {
                    e.UeAusbezahlt += stunden;
                    continue;
                }
                if (klasse == "ZE_REDUZIERUNG")
                {
                    e.UeReduzierung += stunden;
                    continue;
                }
                if (ce.Type.IstZuschlageEntry)
                {
                    e.ZuschlagAusTax += ce.Type.IstZuschlageTaxAuszahlung ? stunden : 0;
                    e.ZuschlagAusTaxFree += ce.Type.IstZuschlageTaxFreeAuszahlung ? stunden : 0;
                    e.ZuschlagUmgewandeltTax += ce.Type.IstZuschlageTaxConvert ? stunden : 0;
                    e.ZuschlagUmgewandeltTaxFree += ce.Type.IstZuschlageTaxFreeConvert ? stunden : 0;
                    continue;
                }
                TimeSpan anteil;
                if (ev.Class == TimeTableDayEvent.EventType.AbsenceOnTime)
                {
                    DateTime von = ce.EntryStart.Date == tag ? ce.EntryStart : tag;
                    DateTime bis = ce.EntryEnd.Date == tag ? ce.EntryEnd : tag.AddDays(1);
                    anteil = bis > von ? bis - von : TimeSpan.Zero;
                }
                else if (ev.Class == TimeTableDayEvent.EventType.Unkown && !ce.Type.IsAbsence)
                {
                    continue;
                }
                else
                {
                    string tagesteil = ce.GetEntryDayTime(tag);
                    anteil = tagesteil == CalendarEntry.DayTimeAllDay || string.IsNullOrEmpty(tagesteil)
                        ? e.Soll : TimeSpan.FromTicks(e.Soll.Ticks / 2);
                }
                e.Abwesenheit += anteil;
                e.Abwesenheiten.Add(new KeyValuePair<string, TimeSpan>(ce.DisplayText, anteil));
            }
            if (e.Abwesenheit > e.Soll && e.UeGenommen == 0)
            {
                e.Abwesenheit = e.Soll;
            }
        }

        /// <summary>
        /// The surcharges of the worked intervals: night (20:00 to 6:00), Saturday, Sunday and
        /// holiday combine; each combination with a rate gives the time worked under it (Day)
        /// and the surcharge itself as time (Prozent).
        /// </summary>
        private static List<ZuschlagProTag> Zuschlaege(DateTime tag, List<Intervall> gearbeitet, bool feiertag, ZuschlagEinstellungen saetze)
        {
            Dictionary<ZuschlagComb, TimeSpan> zeiten = new Dictionary<ZuschlagComb, TimeSpan>();
            foreach (Intervall iv in gearbeitet)
            {
                // Cut at 6:00 and 20:00 so that each piece is night or day as a whole.
                List<DateTimeOffset> grenzen = new List<DateTimeOffset> { iv.Von, iv.Bis };
                foreach (TimeSpan t in new[] { NachtEnde, NachtBeginn })
                {
                    DateTimeOffset g = new DateTimeOffset(tag.Add(t));
                    if (g > iv.Von && g < iv.Bis)
                    {
                        grenzen.Add(g);
                    }
                }
                grenzen.Sort();
                for (int i = 0; i + 1 < grenzen.Count; i++)
                {
                    TimeSpan mitte = grenzen[i].LocalDateTime.TimeOfDay;
                    ZuschlagComb comb = ZuschlagComb.None;
                    if (mitte >= NachtBeginn || mitte < NachtEnde)
                    {
                        comb |= ZuschlagComb.Nacht;
                    }
                    if (tag.DayOfWeek == DayOfWeek.Saturday)
                    {
                        comb |= ZuschlagComb.Samstag;
                    }
                    if (tag.DayOfWeek == DayOfWeek.Sunday)
                    {
                        comb |= ZuschlagComb.Sonntag;
                    }
                    if (feiertag)
                    {
                        comb |= ZuschlagComb.Feiertag;
                    }
                    if (comb == ZuschlagComb.None)
                    {
                        continue;
                    }
                    TimeSpan bisher;
                    zeiten.TryGetValue(comb, out bisher);
                    zeiten[comb] = bisher + (grenzen[i + 1] - grenzen[i]);
                }
            }
            List<ZuschlagProTag> result = new List<ZuschlagProTag>();
            foreach (KeyValuePair<ZuschlagComb, TimeSpan> z in zeiten)
            {
                int prozent = saetze.GetZuschlagValue(tag, z.Key);
                if (prozent == 0)
                {
                    continue;
                }
                bool steuerfrei = saetze.IsTaxFree(tag, z.Key);
                result.Add(new ZuschlagProTag { Tag = tag, Comb = z.Key, Period = ZuschlagPeriod.Day, IsTaxFree = steuerfrei, Value = z.Value });
                result.Add(new ZuschlagProTag { Tag = tag, Comb = z.Key, Period = ZuschlagPeriod.Prozent, IsTaxFree = steuerfrei, Value = TimeSpan.FromTicks(z.Value.Ticks * prozent / 100) });
            }
            return result;
        }

        /// <summary>
        /// The start/end pairs of the bookings, cut to the day: a start is closed by the next end
        /// of its type, also on the next day (the caller passes the bookings around the day); a
        /// start still open runs until now when it is today's. A start followed by another start,
        /// or an end without a start, makes no pair.
        /// </summary>
        public static List<Intervall> Intervalle(List<TimeTableEntry> stempel, DateTimeOffset tagBeginn, DateTimeOffset tagEnde)
        {
            List<Intervall> result = new List<Intervall>();
            DateTimeOffset jetzt = DateTimeOffset.Now;
            foreach (IGrouping<int, TimeTableEntry> typ in stempel.Where(s => s.Type != null).GroupBy(s => s.Type.ID))
            {
                TimeTableEntry offen = null;
                foreach (TimeTableEntry s in typ.OrderBy(s => s.TimeStamp))
                {
                    if (s.IsStart)
                    {
                        offen = s;
                        continue;
                    }
                    if (offen != null)
                    {
                        Hinzu(result, typ.Key, s.Type.Name, offen.TimeStamp, s.TimeStamp, tagBeginn, tagEnde);
                    }
                    offen = null;
                }
                if (offen != null && offen.TimeStamp.Date == jetzt.Date && jetzt > offen.TimeStamp)
                {
                    Hinzu(result, typ.Key, offen.Type.Name, offen.TimeStamp, jetzt, tagBeginn, tagEnde);
                }
            }
            return result;
        }

        private static void Hinzu(List<Intervall> liste, int typId, string typName, DateTimeOffset von, DateTimeOffset bis, DateTimeOffset tagBeginn, DateTimeOffset tagEnde)
        {
            if (von < tagBeginn)
            {
                von = tagBeginn;
            }
            if (bis > tagEnde)
            {
                bis = tagEnde;
            }
            if (bis > von)
            {
                liste.Add(new Intervall { TypId = typId, TypName = typName, Von = von, Bis = bis });
            }
        }

        public static TimeSpan Summe(List<Intervall> liste)
        {
            return new TimeSpan(liste.Sum(i => (i.Bis - i.Von).Ticks));
        }

        /// <summary>
        /// The intervals merged where they overlap.
        /// </summary>
        public static List<Intervall> Vereinige(List<Intervall> liste)
        {
            List<Intervall> result = new List<Intervall>();
            foreach (Intervall iv in liste.OrderBy(i => i.Von))
            {
                Intervall letztes = result.LastOrDefault();
                if (letztes != null && iv.Von <= letztes.Bis)
                {
                    if (iv.Bis > letztes.Bis)
                    {
                        letztes.Bis = iv.Bis;
                    }
                }
                else
                {
                    result.Add(new Intervall { TypId = iv.TypId, TypName = iv.TypName, Von = iv.Von, Bis = iv.Bis });
                }
            }
            return result;
        }

        /// <summary>
        /// The parts of b that lie within a (both merged).
        /// </summary>
        public static List<Intervall> Schnitt(List<Intervall> a, List<Intervall> b)
        {
            List<Intervall> result = new List<Intervall>();
            foreach (Intervall x in a)
            {
                foreach (Intervall y in b)
                {
                    DateTimeOffset von = x.Von > y.Von ? x.Von : y.Von;
                    DateTimeOffset bis = x.Bis < y.Bis ? x.Bis : y.Bis;
                    if (bis > von)
                    {
                        result.Add(new Intervall { TypId = y.TypId, TypName = y.TypName, Von = von, Bis = bis });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The parts of a that lie in none of b.
        /// </summary>
        public static List<Intervall> Minus(List<Intervall> a, List<Intervall> b)
        {
            List<Intervall> result = new List<Intervall>();
            foreach (Intervall x in a)
            {
                DateTimeOffset von = x.Von;
                foreach (Intervall y in b.Where(y => y.Bis > x.Von && y.Von < x.Bis).OrderBy(y => y.Von))
                {
                    if (y.Von > von)
                    {
                        result.Add(new Intervall { TypId = x.TypId, TypName = x.TypName, Von = von, Bis = y.Von });
                    }
                    if (y.Bis > von)
                    {
                        von = y.Bis;
                    }
                }
                if (x.Bis > von)
                {
                    result.Add(new Intervall { TypId = x.TypId, TypName = x.TypName, Von = von, Bis = x.Bis });
                }
            }
            return result;
        }

        /// <summary>
        /// A stretch of time of one booking type.
        /// </summary>
        internal class Intervall
        {
            public int TypId;
            public string TypName;
            public DateTimeOffset Von;
            public DateTimeOffset Bis;
        }
    }
}
