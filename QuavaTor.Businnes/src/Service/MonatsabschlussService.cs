/*
 * Builds the data for closing an employee's month of time tracking: it lists the employees of a
 * unit who can be closed for a month, fills each with the last closed month, counts of pending and
 * faulty entries, overtime values and a release flag, checks whether the month may be closed, and
 * saves the closing. The shared core is GetEntrysForUser, which loads the days of a period, merges
 * them with bookings from the neighbouring month-edge days (GetAddEndpointBuchung), sorts
 * everything ascending, checks each stamp with VerifyTimeStamp and the stamp's action history, and
 * returns EntryItems while counting pending entries through a ref parameter. Abschlusspdate,
 * KannSchliessen and MonatsabschlussSpeichern each derive the first open day from the last closed
 * month before calling it. The class holds no fields; all shared state lives behind the singleton
 * facades and GlobalCache.
 */
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using Evrolor.Zeiterfassung.Logic;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuavaTor.Businnes.Service
{
    public class MonatsabschlussService
    {
        /// <summary>
        /// Filters the unit's employees, loaded with their settings, down to those that need a
        /// closing for `month`. Each check skips the employee on its own, so their order only
        /// matters for cost: the facade call for an already closed month runs last and only when
        /// the static flag is set. Rows carry only identity and unit data; Abschlusspdate fills in
        /// the rest.
        /// </summary>
        public static List<MitarbeiterAbschluss> GetMitarbeiterAbschluss(int UnitId, DateTime month, bool showDeactivated)
        {
            List <MitarbeiterAbschluss> mitarbeiters = new List<MitarbeiterAbschluss>();
            foreach (var mitarbeiter in MitarbeiterService.GetMitarbeiterListeMitEinstelungen(UnitId, true))
            {
                // Employees that are not AppVisible are kept only when showDeactivated is true.
                if(!mitarbeiter.AbsUser.AppVisible && !showDeactivated)
                {
                    continue;
                }
                if (mitarbeiter.Einstellungen.ZeiterfassungAktiv == false)
                {
                    continue;
                }
                if (mitarbeiter.Einstellungen.ZeiterfassungAktivSeit.HasValue)
                {
                    // Tracking that starts after the month has nothing to close, e.g. active since
                    // 3 June with month May gives a skip.
                    if (mitarbeiter.Einstellungen.ZeiterfassungAktivSeit.Value > Evrolor.Common.DateTimeUtil.GetLastDayOfMonth(month))
                    {
                        continue;
                    }
                }

                if (mitarbeiter.RetirementDate.HasValue)
                {
                    // Compares against `month` itself: with month 1 May, a retirement on 30 April
                    // skips the employee, while one on 1 May keeps them.
                    if (mitarbeiter.RetirementDate.Value < month)
                    {
                        continue;
                    }
                }
             
                if(mitarbeiter.EntryDate.HasValue)
                {
                    if(mitarbeiter.EntryDate.Value> Evrolor.Common.DateTimeUtil.GetLastDayOfMonth(month))
                    {
                        continue;
                    }
                }
           
                // Only an explicit true excludes the employee; any other value of this setting
                // keeps them.
                if(mitarbeiter.Einstellungen.KeineZeitBuchungen == true)
                {
                    continue;
                }

                // A static switch on MitarbeiterAbschluss turns the list into one of months that
                // are not yet closed.
                if (MitarbeiterAbschluss.NichtAbgeschlossenAnzeigen)
                {
                    if(SingletonBusinessFacade.Instance.IsMonatAbgeschlossen(mitarbeiter.ID, month))
                    {
                        continue;
                    }
                }

                // Only `month` goes through the constructor; the counts and flags are computed
                // later by Abschlusspdate.
                MitarbeiterAbschluss m = new MitarbeiterAbschluss(month);
                m.ID = mitarbeiter.ID;
                m.FirstName = mitarbeiter.FirstName;
                m.SurName = mitarbeiter.SurName;
                m.UnitId = mitarbeiter.OrgUnit.ID;
                m.UnitName = mitarbeiter.OrgUnit.Name;
                m.PersonnelNumber = mitarbeiter.PersonnelNumber;
                m.Position = mitarbeiter.AbsUser.Position;

                mitarbeiters.Add(m);

            }

            return mitarbeiters;
        }

        /// <summary>
        /// Fills an existing list row in place, in this order: last closed month with first open
        /// day and closing date, the previous-month flag, entry counts, overtime data and the
        /// release flag.
        /// </summary>
        public static void Abschlusspdate(MitarbeiterAbschluss mitarbeiter ,DateTime month)
        {
            // Stored on the row, since MonatsabschlussSpeichern later reads the month from it.
            mitarbeiter.month = month;


            Mitarbeiter ma = MitarbeiterService.GetMitarbeiter(mitarbeiter.ID, false, false, false);
            DateTime? letzenMonat = SingletonBusinessFacade.Instance.GetLetztenAbgeschlossenenMonat(ma);

            
            DateTimeOffset? dayStart = null;





            MitarbeiterEinstellungen meinst = Facade.Instance.GetMitarbeiterEinstellungen(mitarbeiter.ID);


            // With no closed month yet, a pseudo "last closed month" one month before the start of
            // tracking is built, taking the later of activation date and entry date. Example:
            // active since 10 March, entry 1 April gives 1 April, then 1 March, so for month April
            // the previous month counts as closed. dayStart stays null here.
            if (!letzenMonat.HasValue)
            {
                //wenn kein letzte abgeschlosse monat vohanden ist
                // Datums feld für Berechnug benutzzt 
                var dateTimeOffset = meinst.ZeiterfassungAktivSeit;
                // If there is no activation date either, letzenMonat stays null and the previous
                // month counts as not closed.
                if (dateTimeOffset != null)
                {
                    var dt = dateTimeOffset.Value;
                    letzenMonat = dt.Date;
                    if (ma.EntryDate!=null)
                    {
                        if (ma.EntryDate.Value > dateTimeOffset.Value.Date)
                        {
                            letzenMonat = ma.EntryDate.Value; 
                        }                        
                    }
                    letzenMonat = letzenMonat.Value.AddMonths(-1);
                }
            }
            else
            {
                // First open day is the first of the month after the last closed one: last closed
                // 31 January, AddMonths(1) gives 28 or 29 February, and GetFirstDayOfMonth gives 1
                // February, so the day of month does not matter.
                dayStart = Evrolor.Common.DateTimeUtil.GetFirstDayOfMonth(letzenMonat.Value.AddMonths(1));

                // The closing date of the standard overtime account is only read when a closed
                // month exists; otherwise AbgeschlossenAm is left as it was.
                mitarbeiter.AbgeschlossenAm = SingletonBusinessFacade.Instance.GetAbschlussdatumUeberstundenStandardkonto((long)mitarbeiter.ID, letzenMonat.Value.Date);

            }

            mitarbeiter.LetzterAbgeschMonat = letzenMonat;
            mitarbeiter.IstVormonatMonastGeschlossen = false;
            // Year and month are both compared with month minus one, so for January 2024 the last
            // closed month must be December 2023.
            if (letzenMonat != null) { 
                if (letzenMonat.Value.Year == month.AddMonths(-1).Year)
                {
                    if (letzenMonat.Value.Month == month.AddMonths(-1).Month)
                    {
                        mitarbeiter.IstVormonatMonastGeschlossen = true;
                    }
                }
            }


            int pendingCount = 0;
            // `month` is passed as the start unchanged, while MonatsabschlussSpeichern passes the
            // first day of the month.
            var result = GetEntrysForUser(mitarbeiter.ID, month, Evrolor.Common.DateTimeUtil.GetLastDayOfMonth(month),dayStart, ref pendingCount);
            mitarbeiter.PendingCount = pendingCount;
            // Counts both days without stamps that were flagged and individual stamps flagged in
            // GetEntrysForUser.
            mitarbeiter.ErrorCount = result.Where(e => e.IstHatError == true).ToList().Count;
           


            // The employee setting can only narrow the global switch: global true with employee
            // false gives false, global false stays false, and a null employee value keeps the
            // global one.
            bool istZuschlag = GlobalCache.Instance.GlobaleEinstellungen.ZuschlagIsAktiv;
            if (istZuschlag)
            {
                if (meinst.ZuschlagAktivMA != null)
                {
                    istZuschlag = meinst.ZuschlagAktivMA.Value;
                }
            }

            var uewerte = SingletonBusinessFacade.Instance.GetData4Monatsbericht(ma, month, istZuschlag);

            mitarbeiter.UeWerte = uewerte;
            var ges = GlobalCache.Instance.GlobaleEinstellungen;
            MonatAbschliessbarInfo info = new MonatAbschliessbarInfo();
            // Release is decided by the facade from the employee, the month and the global
            // settings.
            mitarbeiter.IsMonatFreigebbar = SingletonBusinessFacade.Instance.IsMonatFreigebbar(mitarbeiter.ID, month, ges);
        }

        /// <summary>
        /// Repeats the last-closed-month logic of Abschlusspdate on DateTimeOffset values and
        /// allows closing only if there is no expired data, no error, no pending entry and the
        /// previous month is closed; any single failure returns false.
        /// </summary>
        public static bool KannSchliessen(MitarbeiterAbschluss mitarbeiter, DateTime month)
        {

            Mitarbeiter ma = MitarbeiterService.GetMitarbeiter(mitarbeiter.ID, false, false, false);
            DateTimeOffset? letzenMonat = SingletonBusinessFacade.Instance.GetLetztenAbgeschlossenenMonat(ma);

            DateTimeOffset? dayStart = null;

            if (!letzenMonat.HasValue)
            {
                //wenn kein letzte abgeschlosse monat vohanden ist
                // Datums feld für Berechnug benutzzt 
                var dateTimeOffset = Facade.Instance.GetMitarbeiterEinstellungen(mitarbeiter.ID).ZeiterfassungAktivSeit;
                if (dateTimeOffset != null)
                {
                    // The activation value keeps its time of day here, unlike Abschlusspdate, but
                    // only year and month are read later.
                    letzenMonat = dateTimeOffset;

                    if (ma.EntryDate.HasValue)
                    {
                        if (ma.EntryDate.Value > dateTimeOffset.Value.Date)
                        {
                            letzenMonat = (DateTimeOffset)ma.EntryDate.Value;
                        }
                    }
                    letzenMonat = letzenMonat.Value.AddMonths(-1);
                }
            }
            else
            {
                // The first open day is the first of the month after the last closed one, as in
                // `Abschlusspdate`.
                dayStart = Evrolor.Common.DateTimeUtil.GetFirstDayOfMonth(letzenMonat.Value.AddMonths(1).DateTime);
            }

            bool isVormonatGeschlossen = false;
            if (letzenMonat != null)
            {
                if (letzenMonat.Value.Year == month.AddMonths(-1).Year)
                {
                    if (letzenMonat.Value.Month == month.AddMonths(-1).Month)
                    {
                        isVormonatGeschlossen = true;
                    }
                }
            }

            int pendingCount = 0;
            // Entry counting is the same as in Abschlusspdate, so both agree on errors and pending
            // entries for the same input.
            var result = GetEntrysForUser(mitarbeiter.ID, month, Evrolor.Common.DateTimeUtil.GetLastDayOfMonth(month), dayStart, ref pendingCount);

            int error = result.Where(e => e.IstHatError == true).ToList().Count;


            // Any non-null result from GetVerfallenDaten blocks closing, whatever it contains.
            var verfallenDAten = SingletonBusinessFacade.Instance.GetVerfallenDaten(mitarbeiter.ID, month);

            if(verfallenDAten!=null)
            {
                return false;
            }

            if (error > 0)
            {
                return false;
            }

            if (pendingCount != 0)
            {
                return false;
            }

            if (isVormonatGeschlossen == false)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Collects bookings from the days just outside the month: from the last day of the
        /// previous month, the first type-0 start booking and every later stamp of that day; from
        /// the first day of the next month, the first type-0 end booking and every earlier stamp.
        /// They are merged into the list used for matching, so partners across the month boundary
        /// can be found.
        /// </summary>
        private static List<ZeiterfassungZeitstempel> GetAddEndpointBuchung(ulong mitarbeiterId, DateTime month)
        {


            List<ZeiterfassungZeitstempel> result = new List<ZeiterfassungZeitstempel>();


            // Both limits use the current local offset, not the offsets of the stored stamps. For
            // month 15 March this spans the whole of the last day of February.
            DateTimeOffset datetimeFrom = Evrolor.Common.DateTimeUtil.GetStartOfDay(new DateTimeOffset(Evrolor.Common.DateTimeUtil.GetLastDayOfMonth(month.Date.AddMonths(-1)), DateTimeOffset.Now.Offset));
            DateTimeOffset datetimeTo = Evrolor.Common.DateTimeUtil.GetEndOfDay(new DateTimeOffset(Evrolor.Common.DateTimeUtil.GetLastDayOfMonth(month.Date.AddMonths(-1)), DateTimeOffset.Now.Offset));

            var timestampsN = SingletonBusinessFacade.Instance.getZeitstempelFuerNurTag(mitarbeiterId, datetimeFrom, datetimeTo);

            // Takes the first match in the order the facade returns, not a search by time.
            var lastKommenInPrevisionDay = timestampsN.FirstOrDefault(z => z.TimeTableTypeId == 0 && z.IstStart);
            if (lastKommenInPrevisionDay != null)
            {
                result.Add(lastKommenInPrevisionDay);
                var afterIndexEntries = timestampsN.FindAll(c => c.TimeStamp > lastKommenInPrevisionDay.TimeStamp);
                result.AddRange(afterIndexEntries);
            }


            // The start is the first of the next month as returned, without GetStartOfDay, and the
            // end is the end of that day.
            datetimeFrom = new DateTimeOffset(Evrolor.Common.DateTimeUtil.GetFirstDayOfMonth(month.Date.AddMonths(1)), DateTimeOffset.Now.Offset);
            datetimeTo = Evrolor.Common.DateTimeUtil.GetEndOfDay(new DateTimeOffset(Evrolor.Common.DateTimeUtil.GetFirstDayOfMonth(month.Date.AddMonths(1)), DateTimeOffset.Now.Offset));

          var timestampsN1 = SingletonBusinessFacade.Instance.getZeitstempelFuerNurTag(mitarbeiterId, datetimeFrom, datetimeTo);

            var firstGeheninNextDay = timestampsN1.FirstOrDefault(z => z.TimeTableTypeId == 0 && !z.IstStart);

            if(firstGeheninNextDay!=null)
            {
                // The earlier stamps are appended after the end booking, so this list is
                // unordered; the caller sorts it.
                var befforIndexEntries = timestampsN1.FindAll(c => c.TimeStamp < firstGeheninNextDay.TimeStamp);
                result.Add(firstGeheninNextDay);
                result.AddRange(befforIndexEntries);
            }



            return result;
        }


        /// <summary>
        /// Returns one EntryItem per stamp or stampless day between startDate and endDate and adds
        /// to pendingCount for each stamp counted as pending. ersteNichtAbgeschlosenTag is only
        /// passed on to the matching routines.
        /// </summary>
        static List<EntryItem> GetEntrysForUser(ulong userId, DateTime startDate, DateTime endDate, DateTimeOffset? ersteNichtAbgeschlosenTag, ref int pendingCount)
        {
            List<EntryItem> result = new List<EntryItem>();
            List<TimeTableDay> userDayEntries;
            
            bool isMehrArbeitFehler;
            User user = SingletonBusinessFacade.Instance.GetUserByID((long)userId, false);
            // If loading the days throws, the error is logged and an empty list is returned with
            // pendingCount untouched, so callers see zero errors and zero pending entries.
            try
            {
                userDayEntries = SingletonBusinessFacade.Instance.GetWorkDayDataForTimeInterval(user, new DateTimeOffset(startDate), new DateTimeOffset(endDate), false);

            }
            catch(Exception ex)
            {
                AppLogManager.Error(ex);
                return new List<EntryItem>();
            }
            List<TimeTableEntry> allEntries = new List<TimeTableEntry>();

            foreach (var day in userDayEntries)
            {
                allEntries.AddRange(day.TimeStamps);
            }

            // All stamps of the period plus the boundary bookings are ordered by time, forming the
            // ascending list that work-time checks and partner matching search through.
            List<ZeiterfassungZeitstempel> ZeitstempelsInPeriod_Asc = new List<ZeiterfassungZeitstempel>();

            foreach(var e in allEntries)
            {
                ZeitstempelsInPeriod_Asc.Add(new ZeiterfassungZeitstempel(e));
            }

            List<ZeiterfassungZeitstempel> endpointBuchungen = GetAddEndpointBuchung(userId, startDate);

            ZeitstempelsInPeriod_Asc.AddRange(endpointBuchungen);
            ZeitstempelsInPeriod_Asc = ZeitstempelsInPeriod_Asc.OrderBy(z => z.TimeStamp).ToList();

            foreach (var day in userDayEntries)
            {
                // Joined captions of the day's calendar entries; an empty string means no caption
                // text at all.
                string BerichtEntry = string.Join(Environment.NewLine, day.CalendarEntries.Select(um4Entry => um4Entry.Caption));

                if (day.Date > endDate)
                {
                    continue;
                }
                if (day.Date < startDate)
                {
                    continue;
                }

                // Only days later than today within the current year and month are skipped; other
                // days in range stay in.
                if (day.Date.Year == DateTime.Now.Year)
                {
                    if (day.Date.Month == DateTime.Now.Month)
                    {
                        if (day.Date.Day > DateTime.Now.Day)
                        {
                            continue;
                        }
                    }
                }

                if (user.RetirementDate.HasValue)
                {
                    if (day.Date > (DateTimeOffset)user.RetirementDate.Value)
                    {
                        continue;
                    }
                }

                // A day without stamps becomes one item without TimeStampID, so deduplication
                // never drops it. It is an error only on a planned work day with either no caption
                // text or a saved target time, e.g. a captioned holiday without target time gives
                // no error.
                if (day.TimeStamps.Any() == false)
                {
                    bool timeStampIsError = false;

                    var soll = day.CalendarEntries.Where(c => c.Class == TimeTableDayEvent.EventType.SollzeitSave && c.SollZeit != null).ToList();

                    if (string.IsNullOrEmpty(BerichtEntry) || soll.Count != 0)
                    {
                        if (day.IsPlannedWorkDay)
                        {
                            timeStampIsError = true;
                        }
                    }

                    EntryItem item = new EntryItem();
                    item.Time = day.Date;
                    item.EmployeeName = user.FullName;
                    item.UserID = user.ID;
                    item.IstHatError = timeStampIsError;

                    AddCurrentListEntries(ref result, item);

                    continue;
                }

                foreach (TimeTableEntry timestamp in day.TimeStamps)
                {
                    bool isDisableError = false;

                    bool timeStampIsError = false;
                    bool isInActivation = false;
                    TimeTableIssue timeTableIssue = TimeTableIssue.None;
                    // If checking throws, the error is logged and the stamp is treated as having
                    // no issue.
                    try
                    {
                        // The matching routines set isInActivation through the ref parameter.
                        var issues = VerifyTimeStamp(timestamp, ersteNichtAbgeschlosenTag, ZeitstempelsInPeriod_Asc, ref isInActivation);
                        if (issues.Any())
                        {
                            // Only the first issue found is kept; the rest are ignored.
                            timeTableIssue = issues.First();
                        }
                    }
                    catch (Exception e)
                    {
                        AppLogManager.Error(e);
                    }


                    isMehrArbeitFehler = false;


                    var actionUser = SingletonBusinessFacade.Instance.GetActionHistoryOfTimeStamp(timestamp.ID).ToList();

                    // Last action that created a booking-off, used below to decide between
                    // skipping and counting as pending.
                    var actionStorno = actionUser.LastOrDefault(a => a.ActionState == TimeTableActionStates.AbbuchungErstellt);

                    TimeTableActionStates? lastPending = null;
                    bool ignoreCorrection = false;
                    if (actionUser.Any())
                    {

                        // State of the last non-rejected vacation cancel, vacation request or
                        // endpoint correction on this stamp; it decides how the stamp is treated.
                        lastPending = actionUser.Where(ae => (ae.ActionType == TimeTableActionTypes.UrlaubsStorno && ae.ActionState != TimeTableActionStates.Ablehnung)
                          || (ae.ActionType == TimeTableActionTypes.UrlaubsAntrag && ae.ActionState != TimeTableActionStates.Ablehnung)
                          || (ae.ActionType == TimeTableActionTypes.EndpointKorrektur && ae.ActionState != TimeTableActionStates.Ablehnung)
                          ).LastOrDefault()?.ActionState;
                        // A lone booking-off action already makes the stamp count as pending.
                        ignoreCorrection = actionUser.Count == 1 && actionStorno != null;

                        if (lastPending.HasValue)
                        {
                            // With a pending state and no booking-off, the stamp is dropped
                            // entirely: no item and no count. With a booking-off it is counted as
                            // pending instead.
                            if (lastPending.Value.IsCountedAsPending())
                            {
                                if (actionStorno == null)
                                {
                                    continue;
                                }
                                else
                                {
                                    ignoreCorrection = true;
                                }

                            }
                            else if (lastPending.Value.IsCountedAsDeleted())
                            {
                                // A deleted state flags the item; isDisableError becomes the
                                // item's IstHatError.
                                isDisableError = true;
                            }
                        }
                    }

                    // A stamp with an issue, outside activation and without a pending action, is
                    // flagged unless it is from today. Example: an unmatched start from yesterday
                    // is flagged, one from today is not yet.
                    if (!isInActivation && timeTableIssue != TimeTableIssue.None )
                    {
                        if (lastPending == null || !lastPending.Value.IsCountedAsPending())
                        {
                            if (!(DateTime.Now.Date == timestamp.TimeStamp.Date))
                            {
                                isDisableError = true;
                            }
                        }
                    }

                    // In activation the issue is cleared; check-in/out stamps are also marked as
                    // overtime errors and counted as pending.
                    if (isInActivation)
                    {
                        if (timestamp.IsCheckInOut)
                        {
                            isMehrArbeitFehler = true;
                            lastPending = TimeTableActionStates.AbbuchungErstellt;
                            ignoreCorrection = true;
                        }

                        timeTableIssue = TimeTableIssue.None;
                    }

                    // Each stamp adds at most one to pendingCount.
                    if (ignoreCorrection)
                    {
                        pendingCount = pendingCount + 1;
                    }



                    EntryItem item = new EntryItem();
                    item.Time = timestamp.TimeStamp;
                    item.TimeStampID = timestamp.ID;
                    item.IstHatError = isDisableError;
                    item.EmployeeName = user.FullName;
                    item.UserID = user.ID;
                    item.IsStart = timestamp.IsStart;
                    item.IsMehrMaxArtbeitZeit = timestamp.IsMehrMaxArtbeitZeit;
                    item.IsMehrArbeitFehler = isMehrArbeitFehler;
                    if (timestamp.Project != null)
                    {
                        item.ProjectID = timestamp.Project.ID;
                    }

                    AddCurrentListEntries(ref result, item);

                }

            }

            return result;
        }

        /// <summary>
        /// Adds the item unless it has a positive TimeStampID already in the list; items with no
        /// ID, such as stampless days, are always added. The check scans the whole list for each
        /// add.
        /// </summary>
        static void AddCurrentListEntries(ref List<EntryItem> result ,EntryItem item)
        {
            if (item.TimeStampID>0 && result.Exists(c => c.TimeStampID == item.TimeStampID))
            {
                return;
            }

            result.Add(item);

        }

        /// <summary>
        /// Checks one stamp and returns every issue found in order. Stamps of non-zero type must
        /// lie in work time; start stamps need a matching end and end stamps a matching start, both
        /// searched in the ascending list; a found partner must carry the same project and
        /// customer.
        /// </summary>
        public static IEnumerable<TimeTableIssue> VerifyTimeStamp(TimeTableEntry timestamp, DateTimeOffset? ersteNichtAbgeschlosenTag, List<ZeiterfassungZeitstempel> ZeitstempelsInPeriod_Asc, ref bool isMehrArbeitFehler)
        {
            List<TimeTableIssue> issues = new List<TimeTableIssue>();
            if (timestamp.Type.ID != 0)
            {
                if (SingletonBusinessFacade.Instance.CheckTimeStampIsInWorkTime(timestamp, ZeitstempelsInPeriod_Asc) == false)
                {
                    issues.Add(TimeTableIssue.MstKommtGehtNichtAkziptiert);
                }
            }
            DateTime now = DateTime.Now;
            DateTimeOffset dbTime = timestamp.DBTimeStamp;
            if (timestamp.IsStart)
            {
                var matching = SingletonBusinessFacade.Instance.GetMatchingEndTimeStampID(timestamp, ersteNichtAbgeschlosenTag, ZeitstempelsInPeriod_Asc ,ref isMehrArbeitFehler);
                // A stamp dated after today without a partner yields no issue, since its partner
                // may still come.
                if (matching == null && dbTime.Date <= now.Date)
                {
                    issues.Add(TimeTableIssue.NoPendantKommt);
                }
                else if (matching != null)
                {
                    // The project of the partner booking must match, and so must the customer
                    // below it. A missing project on only one side counts as a mismatch.
                    if (matching.Projekt?.ID != timestamp.Project?.ID)
                    {
                        issues.Add(TimeTableIssue.ProjectMismatchKommt);
                    }

                    // The partner's customer id is cast to long before comparing with the stamp's.
                    if ((long)matching.KundeId != timestamp.KundeID)
                    {
                        issues.Add(TimeTableIssue.KundeMismatchKommt);
                    }
                }
            }
            else
            {
                var matching = SingletonBusinessFacade.Instance.GetMatchingStartTimeStampID(timestamp, ersteNichtAbgeschlosenTag, ZeitstempelsInPeriod_Asc, ref isMehrArbeitFehler);
                if (matching == null && dbTime.Date <= now.Date)
                {
                    issues.Add(TimeTableIssue.NoPendantGeht);
                }
                else if (matching != null)
                {
                    if (matching.Projekt?.ID != timestamp.Project?.ID)
                    {
                        issues.Add(TimeTableIssue.ProjectMismatchKommt);
                    }
                    if ((long)matching.KundeId != timestamp.KundeID)
                    {
                        issues.Add(TimeTableIssue.KundeMismatchKommt);
                    }
                }
            }
            return issues;
        }

        /// <summary>
        /// Recomputes the entries for the stored month from its first to its last day and refuses
        /// to save if anything is pending or faulty; then saves through the facade. Returns false
        /// on refusal or on a save exception, which is logged.
        /// </summary>
        public static bool MonatsabschlussSpeichern(MitarbeiterAbschluss mitarbeiterAbschluss)
        {
            int pendingCount = 0;


            DateTimeOffset? startDayOfMonate = null;

            Mitarbeiter ma = MitarbeiterService.GetMitarbeiter(mitarbeiterAbschluss.ID, false, false, false);
            DateTime? letzenMonat = SingletonBusinessFacade.Instance.GetLetztenAbgeschlossenenMonat(ma);
            // Without a closed month the first open day stays null, as in the other methods.
            if(letzenMonat.HasValue)
            {
                startDayOfMonate =Evrolor.Common.DateTimeUtil.GetFirstDayOfMonth(letzenMonat.Value.AddMonths(1));
            }


            var result = GetEntrysForUser(mitarbeiterAbschluss.ID, Evrolor.Common.DateTimeUtil.GetFirstDayOfMonth(mitarbeiterAbschluss.month), Evrolor.Common.DateTimeUtil.GetLastDayOfMonth(mitarbeiterAbschluss.month), startDayOfMonate, ref pendingCount);
            int error = result.Where(e => e.IstHatError == true).ToList().Count;

            if (pendingCount > 0 || error > 0)
            {
                return false;
            }

            Mitarbeiter mitarbeiter = MitarbeiterService.GetMitarbeiter(mitarbeiterAbschluss.ID, false, false, false);

            double? kontoAktuelNew = null;
            // The new account value is passed in hours, e.g. 7 h 30 min gives 7.5; if none is set,
            // null is passed.
            if (mitarbeiterAbschluss.StandardkontoAktuellNew != null)
            {
                kontoAktuelNew = mitarbeiterAbschluss.StandardkontoAktuellNew.Value.TotalHours; 
            }

            try
            {
                // Surcharge values are passed with their percentages, together with the comment
                // and the month from the row.
                SingletonBusinessFacade.Instance.MonatsabschlussSpeichern(mitarbeiter, mitarbeiterAbschluss.month, kontoAktuelNew, mitarbeiterAbschluss.Kommentar, mitarbeiterAbschluss.zuschlagWerte.GetValuesOfMonatWithProzent());

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                return false;
            }

            return true;

        }

        /// <summary>
        /// Only forwards to MitarbeiterDB; this class keeps no state of its own to reset.
        /// </summary>
        public static void SetNeedRecalculation()
        {
            MitarbeiterDB.SetNeedRecalculation();
        }

    }
 }
