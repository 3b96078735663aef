using System;
using System.Collections.Generic;
using System.Linq;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Database;
using Evrolor.Zeiterfassung.Logic.Service;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using ApplicationException = Evrolor.Zeiterfassung.Data.Exceptions.ApplicationException;
using User = Evrolor.Zeiterfassung.Data.User;

namespace Evrolor.Zeiterfassung.Logic
{
    public partial class SingletonBusinessFacade
    {
        /// <summary>
        /// Books a time stamp for the user of the request, on the customer and project the user
        /// runs, and records the booking as action (a request waiting for approval when
        /// IsPending). Someone else's stamps may be booked with the right to edit them (the sync
        /// service runs as administrator). A closed month takes no stamps. A break start marks the
        /// user paused, the end of a break or of the working time ends the pause. With
        /// istMitfPflegen the stored working-time balance is marked out of date. Returns the id.
        /// </summary>
        public long? SetManualTimeStamp(LoginInfo session, TimeTableEntryRequest timeStamp, string actionComment, bool istMitfPflegen = true)
        {
            if (timeStamp.UserID != AngemeldeterBenutzer.ID && !ZE_MayEditUserTimestamps(timeStamp.UserID))
            {
                throw new ApplicationException("MsgUserHasNoPermission");
            }
            if (IsMonatAbgeschlossen(timeStamp.UserID, timeStamp.TimeStamp.Date))
            {
                throw new ApplicationException("MsgMonatAbgeschlossen");
            }

            ZeitstempelDB.Zustand zustand = ZeitstempelDB.ErmittleZustand(timeStamp.UserID) ?? new ZeitstempelDB.Zustand();
            long id = ZeitstempelDB.ZeitstempelEinfuegen(timeStamp.UserID, timeStamp.TypeID, timeStamp.TimeStamp, timeStamp.IsStart,
                timeStamp.IsPending, timeStamp.Comment, zustand.KundeId, zustand.ProjektId);
            ZeitstempelDB.AktionEinfuegen(id, TimeTableActionTypes.Buchung,
                timeStamp.IsPending ? TimeTableActionStates.Antrag : TimeTableActionStates.Genehmigt, timeStamp.TimeStamp, actionComment);
            if (timeStamp.IsPending)
            {
                ZeitstempelDB.AktionEinfuegen(id, TimeTableActionTypes.EndpointKorrektur, TimeTableActionStates.Antrag, timeStamp.TimeStamp, actionComment);
            }
            else
            {
                if (timeStamp.TypeID == Tagesrechner.TypPause)
                {
                    zustand.IstPausiert = timeStamp.IsStart;
                    zustand.PausenTyp = timeStamp.IsStart ? (int?)timeStamp.TypeID : null;
                }
                else if (timeStamp.TypeID == Tagesrechner.TypArbeitszeit && !timeStamp.IsStart)
                {
                    zustand.IstPausiert = false;
                    zustand.PausenTyp = null;
                }
                ZeitstempelDB.ZustandSpeichern(timeStamp.UserID, zustand);
            }
            if (istMitfPflegen)
            {
                MonatsabschlussDB.SaldoAlsVeraltetMarkieren(timeStamp.UserID);
            }
            return id;
        }

        /// <summary>
        /// Adds the text to the comment of the time stamp (on a new line after what is there).
        /// </summary>
        public void AddCommentToTimeStamp(long? timeStampID, string comment)
        {
            if (!timeStampID.HasValue || string.IsNullOrEmpty(comment))
            {
                return;
            }
            TimeTableEntry stempel = ZeitstempelDB.ErmittleZeitstempel(timeStampID.Value);
            if (stempel == null)
            {
                return;
            }
            ZeitstempelDB.KommentarSetzen(timeStampID.Value,
                string.IsNullOrEmpty(stempel.Comment) ? comment : stempel.Comment + Environment.NewLine + comment);
        }

        public void ClearPausedState(User user)
        {
            ZeitstempelDB.PauseBeenden(user.ID);
        }

        /// <summary>
        /// Working while the last working-time stamp is a start, on a break while a break runs
        /// within it (or the user is marked paused), absent otherwise.
        /// </summary>
        public UserStatus GetCurrentStatus(long userId)
        {
            DateTimeOffset jetzt = DateTimeOffset.Now;
            List<TimeTableEntry> stempel = ZeitstempelDB.ErmittleZeitstempel((ulong)userId, jetzt.AddDays(-2), jetzt).FindAll(s => !s.IsPending);
            TimeTableEntry arbeit = stempel.LastOrDefault(s => s.Type.ID != Tagesrechner.TypPause);
            if (arbeit == null || !arbeit.IsStart)
            {
                return UserStatus.Abwesend;
            }
            TimeTableEntry pause = stempel.LastOrDefault(s => s.Type.ID == Tagesrechner.TypPause && s.TimeStamp >= arbeit.TimeStamp);
            ZeitstempelDB.Zustand zustand = ZeitstempelDB.ErmittleZustand((ulong)userId);
            if ((pause != null && pause.IsStart) || (zustand != null && zustand.IstPausiert))
            {
                return UserStatus.Pause;
            }
            return UserStatus.Anwesend;
        }

        /// <summary>
        /// The booked (not pending) time stamps of the user from datetimeFrom to datetimeTo, in
        /// time order.
        /// </summary>
        public List<ZeiterfassungZeitstempel> getZeitstempelFuerNurTag(ulong mitarbeiterId, DateTimeOffset datetimeFrom, DateTimeOffset datetimeTo)
        {
            return ZeitstempelDB.ErmittleZeitstempel(mitarbeiterId, datetimeFrom, datetimeTo)
                .Where(s => !s.IsPending)
                .Select(s => new ZeiterfassungZeitstempel(s))
                .ToList();
        }

        public List<TimeTableDay> GetWorkDayDataForTimeInterval(User user, DateTimeOffset startDate, DateTimeOffset endDate, bool kuerzenAufZEAktivierungszeit)
        {
            return ArbeitstagService.GetWorkDayDataForTimeInterval(user, startDate, endDate, kuerzenAufZEAktivierungszeit, false);
        }

        public IEnumerable<TimeTableAction> GetActionHistoryOfTimeStamp(long timeStampId)
        {
            return ZeitstempelDB.ErmittleAktionen(timeStampId);
        }

        /// <summary>
        /// Whether the stamp lies within working time: after a working-time start whose end is
        /// not before the stamp (or not booked yet on today).
        /// </summary>
        public bool CheckTimeStampIsInWorkTime(TimeTableEntry timestamp, List<ZeiterfassungZeitstempel> ZeitstempelsInPeriod_Asc)
        {
            List<ZeiterfassungZeitstempel> arbeit = ZeitstempelsInPeriod_Asc.Where(z => z.TimeTableTypeId == Tagesrechner.TypArbeitszeit).OrderBy(z => z.TimeStamp).ToList();
            ZeiterfassungZeitstempel start = arbeit.LastOrDefault(z => z.TimeStamp <= timestamp.TimeStamp);
            if (start == null || !start.IstStart)
            {
                return false;
            }
            ZeiterfassungZeitstempel ende = arbeit.FirstOrDefault(z => z.TimeStamp > start.TimeStamp);
            if (ende == null)
            {
                return timestamp.TimeStamp.Date == DateTime.Today;
            }
            return !ende.IstStart && ende.TimeStamp >= timestamp.TimeStamp;
        }

        /// <summary>
        /// The end that closes the start: the next stamp of its type, when that is an end. A
        /// working-time pair longer than the user's maximum working time of the weekday sets
        /// isMehrArbeitFehler.
        /// </summary>
        public ZeiterfassungZeitstempel GetMatchingEndTimeStampID(TimeTableEntry timestamp, DateTimeOffset? ersteNichtAbgeschlosenTag, List<ZeiterfassungZeitstempel> ZeitstempelsInPeriod_Asc, ref bool isMehrArbeitFehler)
        {
            ZeiterfassungZeitstempel naechster = ZeitstempelsInPeriod_Asc
                .Where(z => z.Entry.ID != timestamp.ID && z.TimeTableTypeId == TypId(timestamp) && z.TimeStamp >= timestamp.TimeStamp)
                .OrderBy(z => z.TimeStamp).FirstOrDefault();
            if (naechster == null || naechster.IstStart)
            {
                return null;
            }
            PruefeMaxArbeitszeit(timestamp, timestamp.TimeStamp, naechster.TimeStamp, ref isMehrArbeitFehler);
            return naechster;
        }

        /// <summary>
        /// The start the end closes: the previous stamp of its type, when that is a start.
        /// Stamps more than a day before the first open day belong to closed months and are not
        /// taken.
        /// </summary>
        public ZeiterfassungZeitstempel GetMatchingStartTimeStampID(TimeTableEntry timestamp, DateTimeOffset? ersteNichtAbgeschlosenTag, List<ZeiterfassungZeitstempel> ZeitstempelsInPeriod_Asc, ref bool isMehrArbeitFehler)
        {
            DateTimeOffset grenze = ersteNichtAbgeschlosenTag.HasValue ? ersteNichtAbgeschlosenTag.Value.AddDays(-1) : DateTimeOffset.MinValue;
            ZeiterfassungZeitstempel voriger = ZeitstempelsInPeriod_Asc
                .Where(z => z.Entry.ID != timestamp.ID && z.TimeTableTypeId == TypId(timestamp) && z.TimeStamp <= timestamp.TimeStamp && z.TimeStamp >= grenze)
                .OrderBy(z => z.TimeStamp).LastOrDefault();
            if (voriger == null || !voriger.IstStart)
            {
                return null;
            }
            PruefeMaxArbeitszeit(timestamp, voriger.TimeStamp, timestamp.TimeStamp, ref isMehrArbeitFehler);
            return voriger;
        }

        private static int TypId(TimeTableEntry timestamp)
        {
            return timestamp.Type != null ? timestamp.Type.ID : Tagesrechner.TypArbeitszeit;
        }

        private void PruefeMaxArbeitszeit(TimeTableEntry timestamp, DateTimeOffset von, DateTimeOffset bis, ref bool isMehrArbeitFehler)
        {
            if (TypId(timestamp) != Tagesrechner.TypArbeitszeit)
            {
                return;
            }
            ulong userId = ZeitstempelDB.ErmittleBenutzer(timestamp.ID);
            if (userId == 0)
            {
                return;
            }
            WorkWeekDay wochentag = Evrolor.Common.ArbeitszeitDefinition.TransformToWorkWeekDay(von.DayOfWeek);
            KeyValuePair<WorkWeekDay, double> max = GetMaxArbeitsZeit(userId).FirstOrDefault(m => m.Key == wochentag);
            if (max.Value > 0 && (bis - von).TotalHours > max.Value)
            {
                isMehrArbeitFehler = true;
            }
        }

        /// <summary>
        /// The values of the day for the monthly report with the running sums given by value
        /// (null counts as zero); with isBericht the day counts in full, else a day after
        /// yesterday counts without its target in the sums.
        /// </summary>
        public AuswertungMonatsberichtTagDto ErmittleTagesdaten(Mitarbeiter mitarbeiter, DateTime tag, TimeSpan? wochenarbeitszeit, TimeSpan? sollWochenarbeitszeit,
            double? Feiertage, double? AutomPausenzeit, TimeSpan? sollMonatsarbeitszeit, TimeSpan? monatsarbeitszeit, TimeSpan? monatsabwesenheitszeit,
            TimeSpan? ruestzeit, List<CalendarDate> um4maFeiertage = null, AbsenceUser um4ma = null, bool isBericht = false, ulong ohneCalendarEntry = 0)
        {
            List<ZeiterfassungZeitstempel> stempel = null;
            TimeSpan woche = wochenarbeitszeit ?? TimeSpan.Zero;
            TimeSpan sollWoche = sollWochenarbeitszeit ?? TimeSpan.Zero;
            double feiertage = Feiertage ?? 0d;
            double autoPause = AutomPausenzeit ?? 0d;
            TimeSpan sollMonat = sollMonatsarbeitszeit ?? TimeSpan.Zero;
            TimeSpan monat = monatsarbeitszeit ?? TimeSpan.Zero;
            TimeSpan pause = monatsabwesenheitszeit ?? TimeSpan.Zero;
            ZuschlagWerte zuschlag = null;
            AbsenceUser user = um4ma ?? mitarbeiter.AbsUser ?? MitarbeiterDB.GetUser(mitarbeiter.ID);
            CalendarEntrysTagesDaten eintraege = new CalendarEntrysTagesDaten(
                CalendarEntryDB.GetCalendarEntriesOfUser(mitarbeiter.ID, tag.Date, tag.Date, true, false), ohneCalendarEntry, false);
            DateTime gestern = DateTime.Today.AddDays(-1);
            DateTime auswertungsende = isBericht ? tag.Date : new DateTime(gestern.Year, gestern.Month, gestern.Day, 23, 59, 59, 999);
            return Service.MitarbeiterService.ErmittleTagesdaten(mitarbeiter, user, tag, ref stempel, ref woche, ref sollWoche, ref feiertage, ref autoPause,
                ref sollMonat, ref monat, ref pause, ref zuschlag, false, ruestzeit ?? TimeSpan.Zero, um4maFeiertage, null, auswertungsende, eintraege, false);
        }

        /// <summary>
        /// The user's working-time balance as it stands today (the balance of the running month,
        /// carried from the months before); arbeitszeitProTag gets the counted time of each day
        /// of the running month. Returns null when isWorkerCancel is set before it is done. The
        /// result is kept as the stored balance of the user.
        /// </summary>
        public UserAccountStats GetCurrentUserAccountStats(User user, ref Dictionary<DateTime, TimeSpan> arbeitszeitProTag, ref bool isWorkerCancel)
        {
            if (isWorkerCancel)
            {
                return null;
            }
            Mitarbeiter ma = MitarbeiterDB.GetMitarbeiter(user.ID);
            Monatsergebnis m = MonatsberichtService.Berechne(ma, DateTime.Today, false, false, arbeitszeitProTag);
            if (isWorkerCancel)
            {
                return null;
            }
            MonatsabschlussDB.SaldoSpeichern(user.ID, m.Stand);
            return new UserAccountStats { AccumulatedWorkTimeBalance = TimeSpan.FromHours(m.Stand) };
        }
    }
}
