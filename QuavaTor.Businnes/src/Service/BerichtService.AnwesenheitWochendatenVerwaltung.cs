/*
 * Builds the data behind the attendance and absence reports, and manages stored report files. The
 * monthly presence and absence report first loads, for the whole period, each employee's
 * vacation-year statistics per year, calendar entries and overtime entries. It then walks month by
 * month and emits a month marker row, one row per employee that has counted values, and a month
 * sum row. A weekly report collects per-day data for one employee into a keyed map, and a row
 * builder turns one day's data into a DataRow. The remaining public methods pass through to
 * BerichteDB, or load and create the mail template and logo stored as large data.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using EvroLor.CommonDatabase;
using Evrolor;
using EvroLor;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.Common.Core.Zeiterfassung.Berichte;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using EvroLor.AbsenceManagement;
using EvroLor.UserManagement;
using EvroLor.Utils;
using User = EvroLor.UserManagement.User;
using OrganisationalUnit = EvroLor.UserManagement.OrganisationalUnit;

#endregion

namespace QuavaTor.Businnes.Service
{
    public partial class BerichtService
    {
        #region private Methods
        /// <summary>
        /// Returns a flat list whose order carries the structure: for each month a row with IsMonat
        /// set, then employee rows, then a row with IsMonatSumme set. Every row's Names, Types and
        /// Values arrays are sized to bOpt.AnAbwesenheiten.Count, so a position means the same
        /// report item in every row.
        /// </summary>
        private static List<BerichtAnwesenheitAbwesenheitData> GetAnwesenheitAbwesenheitData(BerichtOptionenMonatlichAnwesenheitAbwesenheit bOpt)
        {
            List<BerichtAnwesenheitAbwesenheitData> daten = new List<BerichtAnwesenheitAbwesenheitData>();

            // The period is widened to whole months: Von 2024-02-17 becomes 2024-02-01 00:00, and
            // Bis 2024-02-03 becomes 2024-02-29 23:59:59.999, so the first and last months are
            // counted in full.
            DateTime von = new DateTime(bOpt.Von.Year, bOpt.Von.Month, 1, 0, 0, 0, 0);
            DateTime bis = new DateTime(bOpt.Bis.Year, bOpt.Bis.Month, DateTime.DaysInMonth(bOpt.Bis.Year, bOpt.Bis.Month), 23, 59, 59, 999);

            DateTime AktuellVon = von;
            // AktuellVon and AktuellBis bound the month being processed and are advanced together
            // at the end of each pass of the month loop.
            DateTime AktuellBis = new DateTime(AktuellVon.Year, AktuellVon.Month, DateTime.DaysInMonth(AktuellVon.Year, AktuellVon.Month), 23, 59, 59, 999);
            Dictionary<UInt64, decimal> MitarbeiterSummen = new Dictionary<UInt64, decimal>();
            VacationYearStatistics vacYearStat = null;
            CalendarEntryTypeList anwAbwTypes = CalendarEntryService.GetCalendarEntryTypes();

            // Visible and invisible user attributes are merged into one list, but the custom
            // attribute columns later use only entries whose Visible flag is set.
            UserAttributeList attributeListUMNeu = new UserAttributeList();
            UserAttributeList atributeListUMVisible = MitarbeiterService.GetAttributeListUM(true);
            attributeListUMNeu.AddRange(atributeListUMVisible);

            UserAttributeList attributeListUMInVisbile = MitarbeiterService.GetAttributeListUM(false);
            attributeListUMNeu.AddRange(attributeListUMInVisbile);

            Dictionary<UInt64, VacationYearStatistics> statistics = new Dictionary<UInt64, VacationYearStatistics>();
            Dictionary<Int32, Dictionary<UInt64, VacationYearStatistics>> userVacationYearStatisticsForEachYear = new Dictionary<Int32, Dictionary<UInt64, VacationYearStatistics>>();

            // Statistics are loaded per calendar year and employee before the month loop; a report
            // from 2023-11 to 2024-02 loads years 2023 and 2024. An employee listed twice in
            // bOpt.Mitarbeiter makes Add throw here, as it does for the other per-ID dictionaries
            // below.
            for (Int32 year = von.Year; year <= bis.Year; year++)
            {
                statistics = new Dictionary<UInt64, VacationYearStatistics>();
                foreach (Mitarbeiter m in bOpt.Mitarbeiter)
                {
                    VacationYearStatistics vys = MitarbeiterService.GetVacationYearStatisticsForUserWithID(m.ID,year);
                    statistics.Add(m.ID, vys);
                }
                userVacationYearStatisticsForEachYear.Add(year, statistics);
            }

            Dictionary<UInt64, List<CalendarEntry>> dictUser2Range = new Dictionary<ulong, List<CalendarEntry>>();

            List<AbsenceUser> currentUserList = new List<AbsenceUser>();

            foreach (Mitarbeiter m in bOpt.Mitarbeiter)
            {

                currentUserList.Clear();
                currentUserList.Add(m.AbsUser);
                // The one-element list is reused so entries are fetched per employee across the
                // whole widened period, and deleted entries are dropped here so no month counts
                // them.
                List<CalendarEntry> calendarEntriesRange = 
                        Facade.Instance.GetCalendarEntriesOfUsers(currentUserList, von, bis, false, // nur Resources
                                                                                true)
                                                                .Where(c => !c.IsDeleted)
                                                                .ToList();
               
                dictUser2Range.Add(m.ID, calendarEntriesRange);
            }

            Dictionary<UInt64, CalendarEntryList> overtimeEntriesOfUserLookUp = new Dictionary<ulong, CalendarEntryList>();

            foreach (Mitarbeiter m in bOpt.Mitarbeiter)
            {
                // Overtime entries are also fetched once for the whole period and then filtered
                // per month inside the loop.
                CalendarEntryList overtimeEntriesWithinPeriod = MitarbeiterService.GetOvertimeEntriesOfUser(m.AbsUser, von, bis ,true,true);
                overtimeEntriesOfUserLookUp.Add(m.ID, overtimeEntriesWithinPeriod);
            }

            // lastYear and lastUserId live outside the month loop, so the note statistics cached
            // in vacYearStat carry over from one month to the next.
            Int32 lastYear = 0;
            UInt64 lastUserId = 0;
            CalendarEntryList temp = new CalendarEntryList();

            // Only the first month row carries the column names and types, and its Values array is
            // left with null elements.
            Boolean addHeaders = true;
            while (AktuellBis.Ticks <= bis.Ticks)
            {
                // For a single-year report, statistics still holds that year's dictionary from the
                // loading loop. The lookup is therefore needed only when the period crosses a year
                // boundary, and it picks the year by the current month's end.
                if (von.Year != bis.Year)
                {
                    statistics = userVacationYearStatisticsForEachYear[AktuellBis.Year];
                }

                BerichtAnwesenheitAbwesenheitData month = new BerichtAnwesenheitAbwesenheitData();
                month.IsMonat = true;
                month.Monat = AktuellVon;

                if (addHeaders)
                {
                    Int32 pos = 0;
                    Int32 count = bOpt.AnAbwesenheiten.Count;

                    month.Names = new string[count];
                    month.Types = new string[count];
                    month.Values = new object[count];

                    foreach (EvrolorAnAbwesenheitPresentationElement item in bOpt.AnAbwesenheiten)
                    {
                        month.Names[pos] = item.Name;
                        month.Types[pos] = item.That.Type;

                        pos++;
                    }

                    addHeaders = false;
                }

                daten.Add(month);

                // These are the running column sums for the month, keyed by item name for every
                // non-standard item. They are recreated each month, so the sums restart at zero.
                Dictionary<String, decimal> summeTeilnehmerAbwesenheit = new Dictionary<String, decimal>();
                foreach (EvrolorAnAbwesenheitPresentationElement item in bOpt.AnAbwesenheiten)
                {
                    if (!item.IsStandardAttribute)
                    {
                        if (!summeTeilnehmerAbwesenheit.Keys.Contains(item.Name))
                        {
                            summeTeilnehmerAbwesenheit.Add(item.Name, 0.0m);
                        }
                        else
                        {
                            // Two non-standard items with one name would share a single running
                            // sum and sum-row total, so a duplicate name stops the report with an
                            // ApplicationException.
                            throw new ApplicationException("Ab-/Anwesenheit mit doppeltem Namen [" + item.Name + "] gefunden.");
                        }
                    }
                }

                foreach (Mitarbeiter m in bOpt.Mitarbeiter)
                {
                    // A minimal User is built only for its ID, org unit and formatted name.
                    User currentUser = new User();
                    currentUser.ID = m.ID;
                    currentUser.OrgUnit = new OrganisationalUnit();
                    currentUser.OrgUnit.ID = m.OrgUnit.ID;
                    currentUser.OrgUnit.Name = m.OrgUnit.Name;

                    // This permission is checked per employee and month. When it is false, the
                    // counts and leave figures become zero, custom attributes become empty, and
                    // the name gets a not-available suffix, while the personnel number and
                    // department are still shown.
                    Boolean darfEintraegeAnsehen = MitarbeiterService.MayViewEntriesOfUser(currentUser.ID);

                    AbsenceUser currentAbsUser = m.AbsUser;

                    // temp is shared across employees and months, so it is cleared before each
                    // employee's entries are added.
                    temp.Clear();
                    List<CalendarEntry> entriesOfUser = dictUser2Range[currentUser.ID];
                    // An entry is kept when it overlaps the month, edges included; an entry from
                    // Jan 30 to Feb 2 is kept in both January and February.
                    entriesOfUser = entriesOfUser.Where(c => (c.EntryStart <= AktuellBis)
                                                        && (c.EntryEnd >= AktuellVon)).ToList();

                    // The month bounds are written onto the cached entry objects themselves before
                    // CutEntryForCalculation produces the entries that are counted. Because the
                    // same objects come from dictUser2Range every month, each month overwrites the
                    // bounds set by the one before.
                    foreach (CalendarEntry e in entriesOfUser)
                    {
                        e.CutStart = AktuellVon;
                        e.CutEnd = AktuellBis;
                    }
                    temp.AddRange(entriesOfUser.Select(c => Facade.Instance.CutEntryForCalculation(c)));

                    List<CalendarEntry> overtimeEntries = overtimeEntriesOfUserLookUp[currentUser.ID];
                    overtimeEntries = overtimeEntries.Where(c => (c.EntryStart <= AktuellBis)
                                                        && (c.EntryEnd >= AktuellVon)).ToList();

                    VacationYearStatistics vys = statistics[m.ID];
                    BerichtAnwesenheitAbwesenheitData data = new BerichtAnwesenheitAbwesenheitData();
                    data.Mitarbeiter = currentUser.GetFormattedName(true);
                    data.IsMitarbeiter = true;

                    if (MitarbeiterSummen.ContainsKey(m.ID))
                    {
                        // CalendarDate is set to the month end here, under the same condition the
                        // Resturlaubsanspruch column checks. This makes the remaining leave read
                        // further down refer to the end of the current month, not an earlier one.
                        if (darfEintraegeAnsehen && vys != null)
                        {
                            vys.CalculationDate = AktuellBis;
                            MitarbeiterSummen[m.ID] = vys.LeaveRemainingOnDueDate;
                        }
                        else
                        {
                            MitarbeiterSummen[m.ID] = 0;
                        }
                    }
                    else
                    {
                        if (darfEintraegeAnsehen && vys != null)
                        {
                            vys.CalculationDate = AktuellBis;
                            MitarbeiterSummen.Add(m.ID, vys.LeaveRemainingOnDueDate);
                        }
                        else
                        {
                            MitarbeiterSummen.Add(m.ID, 0);
                        }
                    }

                    Int32 cnt = bOpt.AnAbwesenheiten.Count;

                    data.Names = new string[cnt];
                    data.Types = new string[cnt];
                    data.Values = new object[cnt];

                    // count is the next free slot in the row arrays, and it advances only when a
                    // branch writes a column.
                    Int32 count = 0;

                    // haveData starts true and switches to false at the first presence or absence
                    // column; it returns to true only when a visible count is non-zero. So a
                    // report without such columns lists every employee, while with them an
                    // employee whose counts are all zero, or whose entries may not be viewed, is
                    // left out.
                    Boolean haveData = true;
                    Boolean addedClacDataHeaders = false;
                    foreach (EvrolorAnAbwesenheitPresentationElement item in bOpt.AnAbwesenheiten)
                    {
                        if (item.IsStandardAttribute)
                        {
                            data.Names[count] = item.Name;
                            data.Types[count] = item.That.Type;

                            // Standard columns are recognised by fixed item names; a standard item
                            // with any other name still gets its name and type but keeps a null
                            // value.
                            if (item.Name.Equals("Mitarbeitername"))
                            {
                                if (darfEintraegeAnsehen)
                                    data.Values[count] = m.FullName;
                                else
                                    data.Values[count] = m.FullName + bOpt.Lang.Value(BerichtLang.Urlaub_UrlaubsmanagerLServiceBerichtBerichtService_DatenNichtVerfuegbar);
                            }
                            else if (item.Name.Equals("Personalnummer"))
                            {
                                data.Values[count] = m.PersonnelNumber;
                            }
                            else if (item.Name.Equals("Abteilung"))
                            {
                                data.Values[count] = currentUser.OrgUnit.Name;
                            }
                            else if (item.Name.Equals("Urlaubsabzuege"))
                            {
                                if (darfEintraegeAnsehen && vys != null)
                                {
                                    data.Values[count] = vys.LeaveSubtractionsApproved;
                                }
                                else
                                {
                                    data.Values[count] = 0;
                                }
                            }
                            else if (item.Name.Equals("Resturlaubsanspruch"))
                            {
                                // aktueller Resturlaubsanspruch
                                if (darfEintraegeAnsehen && vys != null)
                                {
                                    data.Values[count] =
                                        vys.LeaveRemainingOnDueDate;
                                }
                                else
                                {
                                    data.Values[count] = 0;
                                }
                            }
                       
                            count++;
                        }
                        else
                        {
                            // Anwesenheit und Abwesenheit
                            if (item.IsAnwAbwType)
                            {
                                // currantSum starts from the month's running sum for this item and
                                // is written back even when viewing is not allowed, so a hidden
                                // employee adds nothing to the sum row.
                                Decimal currantSum = 0.0m;
                                if (!addedClacDataHeaders)
                                {
                                    addedClacDataHeaders = true;
                                    haveData = false;

                                }

                                // Every calendar entry type whose AbsName equals the item name is
                                // counted, using GetAbsenceCountByUser on the month-cut entries in
                                // temp plus the month's overtime entries for that type ID.
                                foreach (CalendarEntryType at in anwAbwTypes.ToList())
                                {
                                    if (at.AbsName.Equals(item.Name))
                                    {
                                        Decimal countFullday = GetAbsenceCountByUser(temp, overtimeEntries, at.ID);

                                        Decimal bisherigeSumme; bisherigeSumme = 0.0m;
                                        // The running sum always exists for a non-standard item,
                                        // because it was seeded above; a previous sum of 3.5 and a
                                        // count of 1.0 leave 4.5 for the sum row.
                                        if (summeTeilnehmerAbwesenheit.TryGetValue(item.Name, out bisherigeSumme))
                                        {
                                            currantSum = bisherigeSumme;
                                            data.Names[count] = at.AbsName;
                                            data.Types[count] = "System.Decimal";
                                            if (darfEintraegeAnsehen)
                                            {
                                                data.Values[count] = countFullday;
                                                currantSum += countFullday;
                                                if (countFullday != 0)
                                                    haveData = true; // ein vorhanden MA den wir in die Liste aufnehmen
                                            }
                                            else
                                            {
                                                data.Values[count] = 0.0m;
                                            }
                                        }
                                        summeTeilnehmerAbwesenheit[item.Name] = currantSum;

                                        count++;
                                    }
                                }
                            }
                            else if (item.IsCustomAttribute)
                            {
                                // A custom column is filled from the first visible user attribute
                                // whose name matches both the item and a visible attribute of the
                                // same name on the employee, and done ends both loops after that
                                // match. If nothing matches, no column is written and count stays
                                // where it is.
                                Boolean done = false;
                                foreach (UserAttribute ua in attributeListUMNeu)
                                {
                                    if (ua.Visible)
                                    {
                                        foreach (UserAttribute cua in currentAbsUser.Attributes)
                                        {
                                            if (cua.Visible && cua.Name.Equals(ua.Name) && item.Name.Equals(ua.Name))
                                            {
                                                data.Names[count] = ua.Name;
                                                data.Types[count] = ua.DataType;

                                                String value = cua.Value;
                                                if (value != null)
                                                {
                                                    // A stored value that equals one of the predefined
                                                    // values is replaced by that value's translation
                                                    // when it has one; any other value is shown as
                                                    // stored.
                                                    UserAttributePredefinedValue val = cua.PossibleValues.FirstOrDefault(p => p.Value.Equals(value));
                                                    if (val != null && val.TranslatedValue != null)
                                                    {
                                                        value = val.TranslatedValue;
                                                    }
                                                }

                                                if (darfEintraegeAnsehen)
                                                    data.Values[count] = value;
                                                else
                                                    data.Values[count] = "";
                                                count++;
                                                done = true;
                                                break;
                                            }
                                        }
                                        if (done) break;
                                    }
                                }
                            }
                            else if (item.Name == "Urlaubsnotizen")
                            {
                                // The note column takes item.Type, where the standard columns take
                                // item.That.Type.
                                data.Names[count] = item.Name;
                                data.Types[count] = item.Type;
                                // The note is loaded only when the year or the employee changes,
                                // so employees in a row and months in one year reuse the cached
                                // statistics. The note column advances count like the other columns.
                                if (lastYear == 0 || lastYear != AktuellBis.Year || lastUserId != m.ID)
                                {
                                    lastYear = AktuellBis.Year;
                                    lastUserId = m.ID;
                                    vacYearStat = Facade.Instance.GetVacationYearStatisticsForUserWithIDAddMissing(m.ID, lastYear, DateTime.Today);
                                }
                                // When the statistics call returns null, the note value stays
                                // null.
                                if (vacYearStat != null)
                                {
                                    data.Values[count] = vacYearStat.VacationNote;
                                }
                                count++;
                            }
                        }
                    }

                   // Dropping a row here leaves the month sums unchanged, because that employee's
                   // counts were either zero or never added.
                   if (haveData == true)
                   {// es gibt mindesend eine anwesenheit im zeitraum
                        daten.Add(data);
                   }
                }

                {
                    // The bare block gives the sum row its own count variable. Only presence and
                    // absence columns get a name and the month total, and the other positions stay
                    // null. count still advances for every item, so each total sits at the same
                    // position as in the header row.
                    BerichtAnwesenheitAbwesenheitData datum = new BerichtAnwesenheitAbwesenheitData();
                    datum.IsMonatSumme = true;
                    datum.Monat = AktuellVon;

                    datum.Names = new String[bOpt.AnAbwesenheiten.Count];
                    datum.Values = new object[bOpt.AnAbwesenheiten.Count];
                    datum.Types = new String[bOpt.AnAbwesenheiten.Count];

                    Int32 count = 0;
                    foreach (EvrolorAnAbwesenheitPresentationElement item in bOpt.AnAbwesenheiten)
                    {
                        if (item.IsAnwAbwType)
                        {
                            datum.Names[count] = item.Name;
                            datum.Values[count] = summeTeilnehmerAbwesenheit[item.Name];
                            datum.Types[count] = "System.Decimal";
                        }

                        count++;
                    }

                    daten.Add(datum);

                    // AddMonths clamps to the target month's last valid day, so Jan 31 plus one
                    // month is Feb 29 in 2024. GetEndOfMonth then takes the end of that month, so
                    // an earlier clamp does not shift later months: Feb 29 plus one month is Mar
                    // 29, which becomes the end of March. The loop ends once the new month end
                    // passes bis.
                    AktuellVon = AktuellVon.AddMonths(1);
                    AktuellBis = DateTimeUtil.GetEndOfMonth(AktuellBis.AddMonths(1));
                }

            }
            return daten;
        }

        /// <summary>
        /// Fills a new row of tableDaten from one day's data but does not add it, so the caller
        /// must add it to tableDaten.Rows. Every column named here must exist in the table, because
        /// setting a missing column throws.
        /// </summary>
        private static DataRow NeueZeile(DataTable tableDaten, AuswertungMonatsberichtTagDto tag, Boolean abwesenheitenSehen, Boolean isIndustrieZeit)
        {
            DataRow zeile = tableDaten.NewRow();
            zeile["tag"] = tag.tagesdatum;
            zeile["tagessumme"] = tag.Tagesarbeitszeit;
            zeile["tagessoll"] = tag.SollTagesarbeitszeit;
            zeile["tagesdiff"] = tag.DiffTagesarbeitszeit;
            zeile["keineArbeitszeitGeplant"] = tag.keineArbeitszeitGeplant;
            zeile["feiertag"] = tag.IsFeiertag;
            zeile["anwesenheit"] = tag.anwesenheit;
            zeile["anwesenheitDetail"] = tag.AnwesenheitsEntryDetailsKumuliert(isIndustrieZeit);
            zeile["abwesenheit"] = tag.abwesenheit;
            zeile["abwesenheitDetail"] = tag.AbwesenheitsdetailsKummuliert(isIndustrieZeit);
            // dauer is always written as a zero TimeSpan here.
            zeile["dauer"] = new TimeSpan();

            // A null automatic break deduction is stored as a zero TimeSpan, not left empty.
            if (tag.DauerAutomatischerPausenabzug != null)
            {
                zeile["automPausenabzugDauer"] = tag.DauerAutomatischerPausenabzug;
            }
            else
            {
                zeile["automPausenabzugDauer"] = new TimeSpan();
            }

            return zeile;
        }

        /// <summary>
        /// Computes one employee's week day by day and returns the list of days plus the totals
        /// under MonatsberichtConst keys. The week runs from DateTimeUtil's first day to its last
        /// day of the week that contains bOpt.TagInDerWoche.
        /// </summary>
        private static StringHashMap getWochenberichtTageEinzeln(BerichtOptionenWochentlichKleinstarbeitnehmer bOpt)
        {
            MitarbeiterEinstellungen mitarbeiterEinstellungen = MitarbeiterService.GetMitarbeiterEinstellungen(bOpt.MaAusgewaehlt.ID, false);

            StringHashMap hashMap = new StringHashMap();

            AbsenceUser currentUser = MitarbeiterService.GetUser(bOpt.MaAusgewaehlt.ID, false, true, false, false, false);
            // The set-up time in minutes becomes a TimeSpan limit; 15 gives 00:15:00.
            Int32 ruezeitMinuten = MitarbeiterService.GetRuestzeitDesMitarbeiters(bOpt.MaAusgewaehlt.ID);

            TimeSpan GrenzeSummeregelmaessigeRuezeit = new TimeSpan(0, ruezeitMinuten, 0);

            List<CalendarDate> lhl = MitarbeiterService.GetHolidayListOfUser(currentUser.ID);


            List<AuswertungMonatsberichtTagDto> dtoListeTage = new List<AuswertungMonatsberichtTagDto>();

            TimeSpan sumArbeitsZeit = new TimeSpan();
            TimeSpan summeAbweichungArbeitszeitVonZeitsoll = new TimeSpan();
            TimeSpan sumAbwesenheit = new TimeSpan();

            TimeSpan sumAutomPausenabzugDauer = new TimeSpan();

            double sumTageMitPflichtstunden = 0;

            double sumUeberstundenAbbau = 0.0;

            // earlierstDate is the last millisecond of yesterday, taken from the local clock when
            // the report runs.
            DateTime gestern = DateTime.Now.AddDays(-1);
            DateTime earlierstDate = new DateTime(gestern.Year, gestern.Month, gestern.Day, 23, 59, 59, 999);

            DateTime von = DateTimeUtil.GetFirstDayOfWeek(bOpt.TagInDerWoche);
            DateTime bis = DateTimeUtil.GetLastDayOfWeek(bOpt.TagInDerWoche);

            DateTime beginnTagesberechnung = von;

            // The time-stamp list starts null and is passed by ref together with all the sums.
            // Whatever ErmittleTagesdaten stores in it or adds to the sums carries over from day
            // to day, so the totals are complete only after the last day.
            List<ZeiterfassungZeitstempel> zeistempelDesMitarbeiterImBerichtszeitraum = null;
            TimeSpan sumAbbau = new TimeSpan();
            while (beginnTagesberechnung <= bis)
            {
                // Each day is passed in at midnight, and the loop calls the day calculation for
                // every day from von through bis inclusive.
                DateTime dayStart = new DateTime(beginnTagesberechnung.Year, beginnTagesberechnung.Month, beginnTagesberechnung.Day, 0, 0, 0, 0);
                AuswertungMonatsberichtTagDto tagDto = MitarbeiterService.ErmittleTagesdaten(
                                                bOpt.MaAusgewaehlt,
                                                currentUser,
                                                dayStart,
                                                ref sumAutomPausenabzugDauer,
                                                ref sumAbbau,
                                                ref sumTageMitPflichtstunden,
                                                ref sumUeberstundenAbbau,
                                                ref summeAbweichungArbeitszeitVonZeitsoll,
                                                ref sumArbeitsZeit,
                                                ref sumAbwesenheit,
                                                ref zeistempelDesMitarbeiterImBerichtszeitraum,
                                                GrenzeSummeregelmaessigeRuezeit, lhl, mitarbeiterEinstellungen,
                                                earlierstDate,  // Parametrieren bis wann IST Zeiten berechnet werden dürfen - alles danach ist unmöglich da ja noch nicht passiert
                                                false,
                                                0);

                dtoListeTage.Add(tagDto);
                beginnTagesberechnung = beginnTagesberechnung.AddDays(1);
            }

            hashMap.Add(MonatsberichtConst.TAGE, dtoListeTage);
            hashMap.Add(MonatsberichtConst.ANZAHL_TAGE_MIT_PLICHTSTUNDEN, sumTageMitPflichtstunden);
            // SUMME_IST receives the summed deviation from the target time, while
            // SUMME_DURCHSCHNITTLICHE_ARBEITSZEIT receives the summed working time.
            hashMap.Add(MonatsberichtConst.SUMME_IST, summeAbweichungArbeitszeitVonZeitsoll);
            hashMap.Add(MonatsberichtConst.SUMME_DURCHSCHNITTLICHE_ARBEITSZEIT, sumArbeitsZeit);
            hashMap.Add(MonatsberichtConst.UEBERSTUNDENABBAU, sumUeberstundenAbbau);

            // The time actually worked is the working-time sum minus the deviation sum: 40:00
            // minus 02:00 gives 38:00, which is stored after TimeSpanUtil.RoundMinutes.
            TimeSpan summeGeleisteteArbeitszeit = (sumArbeitsZeit - summeAbweichungArbeitszeitVonZeitsoll);
            hashMap.Add(MonatsberichtConst.SUMME_GELEISTETE_ARBEITSZEIT, TimeSpanUtil.RoundMinutes(summeGeleisteteArbeitszeit));

            return hashMap;
        }

        #endregion

        #region public Methods
        #region Berichte verwalten

        /// <summary>
        /// The report-management methods from here pass straight through to BerichteDB and return
        /// its result unchanged.
        /// </summary>
        public static Boolean DeleteLargeDataOfTyp(BericteContextTyp contextId)
        {
            return BerichteDB.DeleteLargeDataOfTyp(contextId);
        }

        public static Boolean DeleteLargeData(UInt64 reportId)
        {
            return BerichteDB.DeleteLargeData(reportId);
        }

        public static byte[] GetLargeData(UInt64 reportId)
        {
            return BerichteDB.GetLargeData(reportId);
        }

        public static LargeData GetLogoLargeData()
        {
            return BerichteDB.GetLogoLargeData();
        }

        public static List<LargeData> GetLargeDataMetaDaten(UInt64 userId, BericteContextTyp contextTyp)
        {
            return BerichteDB.GetLargeDataMetaDaten(userId, contextTyp);
        }

        public static UInt64 LargeDataHinzufiagen(LargeData largeData)
        {
            return BerichteDB.LargeDataHinzufiagen(largeData);
        }

        public static List<LargeData> GetLargeDataOlderThan(Int32 days)
        {
            return BerichteDB.GetLargeDataOlderThan(days);
        }

        /// <summary>
        /// Looks among the server-wide entries (owner 0, TEMPLATE context) for the first
        /// DOWNLOAD_TEMPLATE record and loads its bytes as text through the Facade. When there is
        /// none, the default template is created and stored, so later calls find the stored copy.
        /// </summary>
        public static String GetSyncServceHTMPMailTemplate()
        {

            String template = null;

            List<LargeData> serverList = BerichteDB.GetLargeDataMetaDaten(0, BericteContextTyp.TEMPLATE);
            foreach (LargeData d in serverList)
            {
                if (d.BerichtTyp == (Int32)BerichteFileTyp.DOWNLOAD_TEMPLATE)
                {
                    template = FileUtil.BytesTostring(Facade.Instance.GetLargeData(d.dataId));
                    break;
                }
            }
            if (template == null)
            {
                template = AddSyncServceHTMPMailTemplate();
            }
            return template;
        }

        public static Byte[] GetMailLogo()
        {
            Byte[] logo = null;

            List<LargeData> serverList = BerichteDB.GetLargeDataMetaDaten(0, BericteContextTyp.MAIL_TEMPLATE);
            foreach (LargeData d in serverList)
            {
                // The logo is the first DOWNLOAD_TEMPLATE record in the MAIL_TEMPLATE context.
                // Unlike the HTML template, nothing is created when it is missing, and the method
                // then returns null.
                if (d.BerichtTyp == (Int32)BerichteFileTyp.DOWNLOAD_TEMPLATE
                    && d.ContextTyp == BericteContextTyp.MAIL_TEMPLATE)
                {
                    logo = Facade.Instance.GetLargeData(d.dataId);
                    break;
                }
            }
            return logo;
        }

        public static String AddSyncServceHTMPMailTemplate()
        {
            // Placeholders in braces, such as {COLOR}, {SUBJECT}, {TEXTBODY}, {LINKS} and {LOGO},
            // stay in the text as written.
            String template = "<html>" + System.Environment.NewLine +
            "<head>" + System.Environment.NewLine +
            "<meta HTTP - EQUIV=\"Content-Type\" CONTENT=\"text/html; charset=utf-8\">" + System.Environment.NewLine +
            "<meta name=\"Generator\" content=\"EvroLor Urlaubsmanager 4 SyncService\">" + System.Environment.NewLine +
            "</head>" + System.Environment.NewLine +
            "<body bgcolor={COLOR}>" + System.Environment.NewLine +
            "<font size=\"2\" face=\"Verdana, Arial, Helvetica, sans-serif\">" + System.Environment.NewLine +
            "<h2>{SUBJECT}</h2></font>" + System.Environment.NewLine +
            "<p><font size=\"2\" face=\"Verdana, Arial, Helvetica, sans-serif\">" + System.Environment.NewLine +
            "<strong>{TEXTBODY}</strong></font></p>" + System.Environment.NewLine +
            "{LINKS}" + System.Environment.NewLine +
            "<hr size=\"1\" noshade>" + System.Environment.NewLine +
            "<font size=\"2\" face=\"Verdana, Arial, Helvetica, sans-serif\">" + System.Environment.NewLine +
            "<strong>{APPNAME}</strong> &nbsp;" + System.Environment.NewLine +
            "{VERSION}</font ><br/>" + System.Environment.NewLine +
            "</body>" + System.Environment.NewLine +
            "{LOGO}" + System.Environment.NewLine +
            "</html> ";
            // The template is stored as an unnamed server-wide record in the TEMPLATE context,
            // which is where GetSyncServceHTMPMailTemplate looks for it. Each call stores another
            // record, and the text returned is the local string, not a reload of the stored one.
            LargeData ld = new LargeData();
            ld.BerichtTyp = (Int32)BerichteFileTyp.DOWNLOAD_TEMPLATE;
            ld.name = "";
            ld.data = FileUtil.StringToBytes(template);
            ld.OwnerId = 0;
            ld.ContextTyp = BericteContextTyp.TEMPLATE;
            ld.FileTyp = BerichteFileTyp.DOWNLOAD_TEMPLATE;
            ld.dataId = Facade.Instance.LargeDataHinzufiagen(ld);
            return template;
        }

        #endregion
        #endregion

    }
}
