/*
 * Builds the data behind two staff reports: a month-by-month absence calendar grid, and a
 * one-employee weekly time report. GetDataForMonatsBericht reads its settings from the parameter
 * map and queries leave statistics, work-day rules, holidays, absence entries and deputy entries
 * for each employee and day. It returns a month × employee × column cell array and stores the
 * collected legend cells back into the map under "Legends". The monthly and weekly entry points
 * first turn the loose parameter map into typed option objects, each with a translation map. The
 * weekly path then fills a DataSet with "I18N", "Data" and "Meta" tables, registers it with a
 * loaded report template, and returns the report in a new map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Data;
using System.Drawing;
using System.Collections.ObjectModel;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using Evrolor.Zeiterfassung.Logic;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Common.Core.Zeiterfassung.Berichte;
using EvroLor.Common;
using EvroLor.UserManagement;
using EvroLor.AbsenceManagement;
using DateTimeUtil = Evrolor.Common.DateTimeUtil;
using OrganisationalUnit = EvroLor.UserManagement.OrganisationalUnit;

namespace QuavaTor.Businnes.Service
{
    public partial class BerichtService
    {
        /// <summary>
        /// Each cell row uses fixed columns 0 (leave at month start), 1 (personnel number), 2 (name
        /// with org unit) and 3 (leave at month end), followed by one column per day of the month
        /// from column 4. Every value read from the map is cast directly, so a missing key or a
        /// differently typed value fails at the cast.
        /// </summary>
        private static CellForBericht[,,] GetDataForMonatsBericht(ref StringHashMap berichtParameter)
        {
            // Legend cells are collected once across all months and employees, so each absence
            // type appears at most once in the legend list.
            List<CellForBericht> legends = new List<CellForBericht>();
            bool chkLetzteSeite = (bool)berichtParameter.Value("chkPrintLegend");
            CalendarEntryList stellvertreterEntries;

            bool chkIgnoreApplications = (bool)berichtParameter.Value("chkIgnoreApplicationEntries");
            bool chkDisplayOrgUnits = (bool)berichtParameter.Value("chkDisplayOrgUnits");
            bool chkShowHoliydays = (bool)berichtParameter.Value("chkShowHolidays");
            bool chkShowPlannedvalue = (bool)berichtParameter.Value("chkPrintProjects");
            bool chkShowLeave = (bool)berichtParameter.Value("chkLeaveColumn");
            bool chkShowRemLeave = (bool)berichtParameter.Value("chkRemLeaveColumn");
            bool chkUserWithoutData = (bool)berichtParameter.Value("chkSkipUserWithoutData");
            bool chkShowStellerterreter = (bool)berichtParameter.Value("chkPrintSubstitutes");
            bool plainMode = (bool)berichtParameter.Value("chkPlain");
            bool chkDisplayPersonalNumbers = (bool)berichtParameter.Value("chkDisplayPersonalNumber");
            int minPrio = (int)berichtParameter.Value("PrioritaatVon");
            int selectYear = (int)berichtParameter.Value("SelectYear");
            int selectMonth = (int)berichtParameter.Value("SelectMonth");
            // The month count is stored as a boxed double, so it must be unboxed as double before
            // it is truncated to int; unboxing straight to int would throw.
            int anzahlMonate = (int)(double)berichtParameter.Value("MonatAnzahl");
            System.Windows.Media.Color arbeitstagColor = (System.Windows.Media.Color)berichtParameter.Value("ArbeitsTageColor");
            System.Windows.Media.Color freieTageColor = (System.Windows.Media.Color)berichtParameter.Value("FreieTageColor");
            // The report cells use System.Drawing colours, so the WPF colours from the settings
            // are copied channel by channel, alpha included.
            System.Drawing.Color arbeitstagSystemColor = System.Drawing.Color.FromArgb(arbeitstagColor.A, arbeitstagColor.R, arbeitstagColor.G, arbeitstagColor.B);
            System.Drawing.Color freieTageSystemColor = System.Drawing.Color.FromArgb(freieTageColor.A, freieTageColor.R, freieTageColor.G, freieTageColor.B);
            ObservableCollection<Mitarbeiter> mitarbeiterListe = (ObservableCollection<Mitarbeiter>)berichtParameter.Value("Mitarbeiter");
            List<EvrolorAnAbwesenheitPresentationElement> anAbwesenheiten = (List<EvrolorAnAbwesenheitPresentationElement>)berichtParameter.Value("AnAbwesenheiten");

            // The 4 fixed columns plus at most 31 day columns give 35; shorter months leave their
            // trailing day columns null.
            int columnCount = 35;

            // The first index is the month offset from the start month, the second is the
            // employee's position in mitarbeiterListe, the third is the column.
            Evrolor.Common.CellForBericht[,,] dataSets = new Evrolor.Common.CellForBericht[anzahlMonate, mitarbeiterListe.Count, columnCount];
            int j;
            VacationYearStatistics yearStatistics = null;

            DateTime start = new DateTime(selectYear, selectMonth, 1);

            bool userWithoutData = true;

            // Each month is computed independently, so every employee is queried once per month
            // for entries, work-day data and, if requested, deputies and leave statistics.
            for (int z = 0; z < anzahlMonate; z++)
            {
                DateTime checkDate = start.AddMonths(z);
                // Adding one month and stepping back one day gives the last day of month z. For
                // example, with a start of January 2024 and z = 1, checkDate is 1 Feb and lastDay
                // is 1 Mar minus one day, which is 29 Feb.
                DateTime lastDay = start.AddMonths(z + 1).AddDays(-1);

                // Restarting the row counter each month keeps an employee on the same row index in
                // every month slice.
                int rowCounter = 0;

                foreach (Evrolor.Zeiterfassung.Data.Mitarbeiter mitarbeiter in mitarbeiterListe)
                {
                    List<CalendarEntryLight> calendarEntries = Facade.Instance.GetCalendarEntrieLightFromUser(mitarbeiter.ID, checkDate, lastDay);

                    List<WorkDayShadow> workdayShadows = Facade.Instance.ErmittleIsWorkDayData(mitarbeiter.ID, checkDate, lastDay);

                    if (chkShowStellerterreter)
                    {
                        // Deputy entries are loaded only when the substitutes option is set;
                        // otherwise an empty list keeps the later loop code uniform.
                        stellvertreterEntries = CalendarEntryService.GetCalendarEntriesOfDeputies(mitarbeiter.ID, checkDate, lastDay, true, false, false);
                    }
                    else
                    {
                        stellvertreterEntries = new CalendarEntryList();
                    }
                    #region Urlaub

                    CellForBericht urlaubAntrag = new CellForBericht();

                    urlaubAntrag.TextL = "";
                    if (chkShowLeave)
                    {
                        // Passing the day before the month start as the due date makes column 0
                        // show the leave remaining as the month begins. The "0.#" format prints
                        // 12.0 as "12" and 7.5 as "7.5".
                        yearStatistics = Facade.Instance.GetVacationYearStatisticsForUserWithID(mitarbeiter.ID, checkDate.Year, checkDate.AddDays(-1), false, checkDate, lastDay);

                        if (yearStatistics != null)
                        {
                            urlaubAntrag.TextL = yearStatistics.LeaveRemainingOnDueDate.ToString("0.#");

                        }
                        else
                        {
                            urlaubAntrag.TextL = "0";
                        }
                    }
                    // The cell is stored even when the leave option is off, with empty text, so
                    // column 0 is never null at this point.
                    dataSets[z, rowCounter, 0] = urlaubAntrag;
                    #endregion

                    #region Resturlaub

                    CellForBericht remainingAntrag = new CellForBericht();

                    remainingAntrag.TextL = "";
                    if (chkShowRemLeave)
                    {
                        // Here the due date is the month's last day, so column 3 shows the leave
                        // left at the end of the month, after that month's bookings.
                        yearStatistics = Facade.Instance.GetVacationYearStatisticsForUserWithID(mitarbeiter.ID, checkDate.Year, lastDay, false, checkDate, lastDay);

                        if (yearStatistics != null)
                        {
                            remainingAntrag.TextL = yearStatistics.LeaveRemainingOnDueDate.ToString("0.#");

                        }
                        else
                        {
                            remainingAntrag.TextL = "0";
                        }
                    }
                    dataSets[z, rowCounter, 3] = remainingAntrag;
                    #endregion

                    #region Personalnummer

                    CellForBericht persNr = new CellForBericht();
                    persNr.TextL = mitarbeiter.PersonnelNumber;
                    dataSets[z, rowCounter, 1] = persNr;

                    #endregion

                    #region Name
                    CellForBericht name = new CellForBericht();
                    name.TextL = mitarbeiter.FullName2;
                    name.TextR = mitarbeiter.OrgUnitName;
                    name.orgUnitId = mitarbeiter.OrgUnit.ID;
                    dataSets[z, rowCounter, 2] = name;

                    #endregion

                    // The flag starts true for every employee and month, and it is cleared by any
                    // absence or deputy entry shown on any day of that month.
                    userWithoutData = true;
                    // j is the column index and j - 3 is the day of the month. For February 2024,
                    // j runs from 4 to 32, which covers days 1 to 29.
                    for (j = 4; j < DateTime.DaysInMonth(checkDate.Year, checkDate.Month) + 4; j++)
                    {
                        DateTime dayDate = new DateTime(checkDate.Year, checkDate.Month, j - 3);
                        CellForBericht day = new CellForBericht();
                        day.TextL = "";
                        // Days before the entry date or after the retirement date are marked
                        // inactive and get no work-day or entry processing. Only weekends among
                        // them are given the free-day background; weekdays keep the cell's
                        // default.
                        if (dayDate < mitarbeiter.EntryDate || dayDate > mitarbeiter.RetirementDate)
                        {
                            day.IsActiv = false;
                            if (dayDate.DayOfWeek == DayOfWeek.Saturday || dayDate.DayOfWeek == DayOfWeek.Sunday)
                            {
                                day.BackgroundL = freieTageSystemColor;
                            }

                            dataSets[z, rowCounter, j] = day;
                            continue;
                        }

                        // Work-day status has three sources. With the shadow table active and not
                        // switched off, it uses shadow rows inside the shadow period and a per-day
                        // lookup outside it. With the shift module, it uses the shift working
                        // time. Otherwise it uses the per-day shadow service.
                        if (GlobalCache.Instance.IsShadowTabelleAktiviert && !GlobalCache.Instance.ShadowTabelleIsOFF)
                        {
                            if (workdayShadows != null)
                            {
                                // The shadow period includes its start date and excludes its end
                                // date. Inside it, a stored shadow row wins, and days without a
                                // row fall back to the employee's weekly work-day pattern.
                                if (dayDate >= GlobalCache.Instance.ShadowTabelleStartDate && dayDate < GlobalCache.Instance.ShadowTabelleEndDate)
                                {
                                    // Exists and Find each scan the list, so the shadow list is
                                    // searched twice for every matched day.
                                    if (workdayShadows.Exists(h => h.Date == dayDate))
                                    {
                                        WorkDayShadow shadow = workdayShadows.Find(h => h.Date == dayDate);
                                        day.IsWorkDay = shadow.IsWorkDay;
                                    }
                                    else
                                    {
                                        day.IsWorkDay = mitarbeiter.AbsUser.IsWorkDay(dayDate.DayOfWeek);
                                    }
                                }
                                else 
                                {
                                    // Outside the shadow period the status is looked up per day,
                                    // and a null answer counts as a non-working day.
                                    bool? isworkDay = Facade.Instance.GetIsUserWorkDayNewMetod(mitarbeiter.ID,dayDate);

                                    if(isworkDay != null)
                                    {
                                        day.IsWorkDay = isworkDay.Value;
                                    }
                                    else
                                    {
                                        day.IsWorkDay = false;
                                    }
                                }
                            }
                            else
                            {
                                // If no shadow data could be loaded for the month, the weekly
                                // work-day pattern is used for every day.
                                day.IsWorkDay = mitarbeiter.AbsUser.IsWorkDay(dayDate.DayOfWeek);
                            }

                            

                        }

                        else if (GlobalCache.Instance.IsSchichtenModulAktiv)
                        {
                            // The flag starts false, so the weekly pattern is used unless a shift
                            // with positive working time is found for the day.
                            bool? workdayWorldshifts = false;
                            // When shifts exist, the name of the group behind the first shift is
                            // written onto that shift object as a side effect.
                            WorktimeInfo worktimeInfo = MitarbeiterService.GetWorktime(dayDate, mitarbeiter);

                            if (worktimeInfo.Worktime != null && worktimeInfo.Schichten.Count > 0)
                            {
                                (worktimeInfo.Schichten[0] as GruppenZeitprofil).GruppeName = GruppenService.GetGruppe(((GruppenZeitprofil)worktimeInfo.Schichten[0]).GruppeId).Bezeichnung;
                                if (worktimeInfo.Worktime != null)
                                {
                                    workdayWorldshifts = ((decimal)worktimeInfo.Worktime > 0);
                                }
                            }
                            if (workdayWorldshifts == false)
                            {
                                day.IsWorkDay = mitarbeiter.AbsUser.IsWorkDay(dayDate.DayOfWeek);
                            }
                        }
                        else
                        {
                            // A null answer from the shadow service is treated as a non-working
                            // day, the same as the per-day lookup above.
                            bool? isworkDay = WorkDaysShadowService.GetIsUserWorkDay(mitarbeiter.ID, dayDate);

                            if (isworkDay != null)
                            {
                                day.IsWorkDay = isworkDay.Value;
                            }
                            else
                            {
                                day.IsWorkDay = false;
                            }
                        }




                        // Holidays are queried per employee and day, which adds one call for every
                        // active day in the grid.
                        List<TimeTableHoliday> holidaysResult = MitarbeiterService.GetHolidaysOfUser(mitarbeiter.ID, dayDate);
                        // Weekends are shown in bold whether or not they are working days for this
                        // employee.
                        if (dayDate.DayOfWeek == DayOfWeek.Saturday || dayDate.DayOfWeek == DayOfWeek.Sunday)
                        {
                            day.fontStyle = System.Drawing.FontStyle.Bold;
                        }

                        // Region holidays and the employee's own non-working holidays turn the day
                        // red and non-working, but only when the show-holidays option is on. When
                        // it is off, a holiday keeps the work-day status found above.
                        if (DateListService.GetIsRegionHoliday(mitarbeiter.AbsUser, dayDate) && chkShowHoliydays)
                        {
                            day.ForegroundL = System.Drawing.Color.Red;
                            day.IsWorkDay = false;
                        }

                        // Only the first returned holiday is checked, and a holiday flagged as a
                        // working day leaves the day unchanged.
                        if (holidaysResult.Count > 0 && !holidaysResult[0].IsWorkDay && chkShowHoliydays)
                        {
                            day.ForegroundL = System.Drawing.Color.Red;
                            day.IsWorkDay = false;
                        }

                        // Both halves get the base colour first, so a later half-day entry
                        // overwrites only its own half and the other half keeps this colour.
                        if (day.IsWorkDay)
                        {
                            day.BackgroundL = arbeitstagSystemColor;
                            day.BackgroundR = arbeitstagSystemColor;
                        }
                        else
                        {
                            day.BackgroundL = freieTageSystemColor;
                            day.BackgroundR = freieTageSystemColor;
                        }

                        // Matching entries are applied in list order, and each one overwrites the
                        // colours and texts it sets. When several entries share a day, the last
                        // one wins for the halves it covers.
                        foreach (CalendarEntryLight entry in calendarEntries)
                        {
                            if (dayDate < entry.EntryStart || dayDate > entry.EntryEnd || entry.IsDeleted)
                                continue;
                            // These four statuses are treated as not yet final. They are skipped
                            // when applications are ignored and greyed out when shown.
                            if (chkIgnoreApplications && (entry.ActualStatus.StringId == "APPLICATION"
                                || entry.ActualStatus.StringId == "DEPUTYAPPROVAL"
                                || entry.ActualStatus.StringId == "PARTIALAPPROVAL"
                                || entry.ActualStatus.StringId == "PLAN"))
                                continue;
                            // Entries are dropped if their type is not in the selected absence
                            // list or their priority is below the minimum. In plain mode every
                            // entry is dropped, so the grid shows only work-day colours.
                            if (!anAbwesenheiten.Any(a => a.Name == entry.LightType.AbsName) || entry.LightType.prioritaet < minPrio || plainMode)
                                continue;


                            // The legend always uses the type's own colour, even when the cell
                            // itself is greyed out for a pending entry.
                            System.Drawing.Color typeColor = System.Drawing.Color.FromArgb(entry.LightType.BackColor.A, entry.LightType.BackColor.R, entry.LightType.BackColor.G, entry.LightType.BackColor.B);

                            ///Farbe ist die Abwesenheitsfarbe oder die Applikationsfarbe
                            System.Drawing.Color backgroundColor;

                            ///Abweichende Farbgebung
                            System.Drawing.Color foregroundColor;

                            ///Wenn die Anwesenheit eine Applikation oder Genemigung ist wird die Farbe Grau gesetzt.
                            if (entry.ActualStatus.StringId == "APPLICATION"
                                || entry.ActualStatus.StringId == "DEPUTYAPPROVAL"
                                || entry.ActualStatus.StringId == "PARTIALAPPROVAL"
                                || entry.ActualStatus.StringId == "PLAN")
                            {
                                backgroundColor = System.Drawing.Color.Gray;
                                // The grey is given an alpha of 80, so pending entries show as a
                                // translucent grey with white text.
                                backgroundColor = System.Drawing.Color.FromArgb(80, backgroundColor);
                                foregroundColor = System.Drawing.Color.White;
                            }

                            ///Sonst erhalte die Abwesenheitsfarbe
                            else
                            {
                                backgroundColor = System.Drawing.Color.FromArgb(entry.LightType.BackColor.A, entry.LightType.BackColor.R, entry.LightType.BackColor.G, entry.LightType.BackColor.B);
                                foregroundColor = System.Drawing.Color.Black;
                            }

                            ///Eintragsdauer ist 1 Tag. ---- BEGINN
                            if (entry.EntryDaysCount == 1)
                            {
                                if (entry.EntryDayTime.ID == "MORNING" && entry.EntryEnd == dayDate)
                                {
                                    day.BackgroundL = backgroundColor;
                                    day.ForegroundL = foregroundColor;
                                    day.TextL = entry.LightType.ShortName;
                                    day.IsMorning = true;
                                    day.isGanzday = false;
                                    userWithoutData = false;
                                }
                                else if (entry.EntryDayTime.ID == "AFTERNOON" && entry.EntryStart == dayDate)
                                {
                                    day.BackgroundR = backgroundColor;
                                    day.ForegroundR = foregroundColor;
                                    day.TextR = entry.LightType.ShortName;
                                    day.IsAfternoon = true;
                                    day.isGanzday = false;
                                    userWithoutData = false;
                                }
                                else
                                {
                                    day.BackgroundL = backgroundColor;
                                    day.BackgroundR = backgroundColor;
                                    day.ForegroundL = foregroundColor;
                                    day.ForegroundR = foregroundColor;
                                    day.TextL = entry.LightType.ShortName;
                                    day.isGanzday = true;
                                    userWithoutData = false;
                                }


                            }
                            ///Eintragsdauer ist 1 Tag. ---- ENDE
                            else if (entry.EndVormittag && entry.EntryEnd == dayDate)
                            {
                                day.BackgroundL = backgroundColor;
                                day.ForegroundL = foregroundColor;
                                day.IsMorning = true;
                                day.isGanzday = false;
                                if (dayDate.Day == 1)
                                {
                                day.TextL = entry.LightType.ShortName;
                                }
                                userWithoutData = false;
                            }
                            else if (entry.StartNachmittag && entry.EntryStart == dayDate)
                            {
                                day.BackgroundR = backgroundColor;
                                day.ForegroundR = foregroundColor;
                                day.TextR = entry.LightType.ShortName;
                                day.IsAfternoon = true;
                                day.isGanzday = false;
                                userWithoutData = false;
                            }
                            else if (entry.EntryStart == dayDate)
                            {
                                day.BackgroundL = backgroundColor;
                                day.BackgroundR = backgroundColor;
                                day.ForegroundL = foregroundColor;
                                day.ForegroundR = foregroundColor;
                                day.TextL = entry.LightType.ShortName;
                                day.isGanzday = true;
                                userWithoutData = false;
                            }
                            else
                            {
                                day.BackgroundL = backgroundColor;
                                day.BackgroundR = backgroundColor;
                                day.ForegroundL = foregroundColor;
                                day.ForegroundR = foregroundColor;
                                if (dayDate.Day == 1)
                                {
                                    day.TextL = entry.LightType.ShortName;
                                }
                                day.isGanzday = true;
                                userWithoutData = false;
                            }

                            // Legend entries are deduplicated by their "short name - name" text,
                            // so two types with the same short name and name share one legend
                            // cell.
                            string newItem = entry.LightType.ShortName + " - " + entry.LightType.AbsName;
                            if (!legends.Exists(l => l.TextL == newItem))
                            {
                                CellForBericht legende = new CellForBericht();
                                legende.BackgroundL = typeColor;
                                legende.TextL = newItem;
                                legends.Add(legende);
                            }
                        }
                        // Deputy entries only set the deputy flags on the cell halves; they do not
                        // change colours or text. Unlike own entries, they are not filtered by
                        // priority or deletion, only by date range, application status and
                        // selected type.
                        if (chkShowStellerterreter && !plainMode)
                        {
                            foreach (CalendarEntry entry in stellvertreterEntries)
                            {
                                if (dayDate < entry.EntryStart || dayDate > entry.EntryEnd)
                                    continue;
                                if (entry.IsApplication && chkIgnoreApplications)
                                    continue;
                                if (!anAbwesenheiten.Any(a => a.Name == entry.Type.AbsName))
                                    continue;
                                // The half-day rules mirror the ones for own entries. A one-day
                                // morning or afternoon entry flags one half, the last day of a
                                // midday-ending entry flags the left half, and the first day of an
                                // afternoon-starting entry flags the right half. Every other
                                // covered day flags both halves.
                                if (entry.TotalLengthInDays == 1)
                                {

                                    if (entry.EntryDayTime.ID == "MORNING" && entry.EntryEnd == dayDate)
                                    {
                                        day.IsStellvertreterL = true;
                                        userWithoutData = false;
                                    }
                                    else if (entry.EntryDayTime.ID == "AFTERNOON" && entry.EntryStart == dayDate)
                                    {
                                        day.IsStellvertreterR = true;
                                        userWithoutData = false;
                                    }
                                    else
                                    {
                                        day.IsStellvertreterL = true;
                                        day.IsStellvertreterR = true;
                                        userWithoutData = false;
                                    }
                                }
                                else if (entry.EndVormittag && entry.EntryEnd == dayDate)
                                {
                                    day.IsStellvertreterL = true;
                                    userWithoutData = false;
                                }
                                else if (entry.StartNachmittag && entry.EntryStart == dayDate)
                                {
                                    day.IsStellvertreterR = true;
                                    userWithoutData = false;
                                }
                                else if (entry.EntryStart == dayDate)
                                {
                                    day.IsStellvertreterL = true;
                                    day.IsStellvertreterR = true;
                                    userWithoutData = false;
                                }
                                else
                                {
                                    day.IsStellvertreterL = true;
                                    day.IsStellvertreterR = true;
                                    userWithoutData = false;
                                }

                            }
                        }

                        dataSets[z, rowCounter, j] = day;
                    }
                    // When users without data are to be skipped and nothing was shown this month,
                    // only column 0 of the row is set to null; the other cells of the row stay
                    // filled.
                    if (chkUserWithoutData && userWithoutData)
                    {
                        dataSets[z, rowCounter, 0] = null;
                    }
                    rowCounter++;

                }
            }

            // The legend list is passed back through the parameter map rather than the return
            // value, so callers must read "Legends" after this call.
            berichtParameter.Add("Legends", legends);
            return dataSets;
        }

        /// <summary>
        /// Copies the employee list, date range and selected absence types from the map into typed
        /// monthly options, with their translation map.
        /// </summary>
        private static Evrolor.Common.Core.Zeiterfassung.Berichte.BasisBerichtOptionen NewFormatBerichtParameterFuerMonatlich(EvroLor.Utils.StringHashMap berichtParameter)
        {
            BerichtOptionenMonatlichAnwesenheitAbwesenheit result = new BerichtOptionenMonatlichAnwesenheitAbwesenheit();
            result.Typ = Evrolor.Common.Core.BerichtTyp.AufstellungMonatAnwesenheit;

            result.Lang = GetUebersetzungen4Berichte();

            result.Mitarbeiter = (System.Collections.ObjectModel.ObservableCollection<Evrolor.Zeiterfassung.Data.Mitarbeiter>)berichtParameter.Value("Mitarbeiter");
            result.Von = (System.DateTime)berichtParameter.Value("Von");
            result.Bis = (System.DateTime)berichtParameter.Value("Bis");
            result.AnAbwesenheiten = (List<Evrolor.Common.Core.EvrolorAnAbwesenheitPresentationElement>)berichtParameter.Value("AnAbwesenheiten");
            return result;
        }

        /// <summary>
        /// The selected employee is always the first entry of the employee list, so the list must
        /// not be empty. "dpKW" holds any day within the week to report.
        /// </summary>
        private static Evrolor.Common.Core.Zeiterfassung.Berichte.BasisBerichtOptionen NewFormatBerichtParameterFuerWochentlich(EvroLor.Utils.StringHashMap berichtParameter)
        {
            BerichtOptionenWochentlichKleinstarbeitnehmer result = new BerichtOptionenWochentlichKleinstarbeitnehmer();
            result.Typ = Evrolor.Common.Core.BerichtTyp.WochenberichtKleinstarbeitnehmer;

            result.Lang = GetUebersetzungen4Berichte();

            result.Mitarbeiter = (System.Collections.ObjectModel.ObservableCollection<Evrolor.Zeiterfassung.Data.Mitarbeiter>)berichtParameter.Value("Mitarbeiter");
            result.MaAusgewaehlt = result.Mitarbeiter[0];
            result.TagInDerWoche = (System.DateTime)berichtParameter.Value("dpKW") ;
            return result;
        }

        /// <summary>
        /// The translation map holds a single entry, the text for the present/absent-only
        /// visibility note.
        /// </summary>
        private static EvroLor.Utils.StringHashMap GetUebersetzungen4Berichte()
        {
            EvroLor.Utils.StringHashMap uebers = new EvroLor.Utils.StringHashMap();
            uebers.Add(Evrolor.Common.Core.BerichtLang.MA0020_NurAnwesendAbwesendSichtbar, Evrolor.Suite.Core.Services.SuiteI18N.Res("TxtNurAnwesendAbwesendSichtbar", null));
            return uebers;
        }

        /// <summary>
        /// Excel output and all other file types take separate report builders, and both receive
        /// the same typed options.
        /// </summary>
        private static EvroLor.Utils.StringHashMap BerichtMonatlichAnwesenheitAbwesenheit(EvroLor.Utils.StringHashMap berichtParameter, EvroLor.Utils.StringHashMap I18N, string lang)
        {
            BerichtOptionenMonatlichAnwesenheitAbwesenheit antragBeObj = (BerichtOptionenMonatlichAnwesenheitAbwesenheit)NewFormatBerichtParameterFuerMonatlich(berichtParameter);

            if ((BerichteFileTyp)berichtParameter.Value("BerichteFileTyp") == BerichteFileTyp.xls)
            {
                return GetBerichtMonatlichAnwesenheitAbwesenheit_xls(antragBeObj, I18N, lang);
            }
            else
            {
                return GetBerichtMonatlichAnwesenheitAbwesenheit(antragBeObj, I18N, lang);
            }
        }


        /// <summary>
        /// Loads the per-day data for the selected week, then fills a DataSet with translations,
        /// one row per booking, and one summary row. It loads the report template and registers the
        /// data under "ZEData". The returned map holds the report object under "report".
        /// </summary>
        private static EvroLor.Utils.StringHashMap BerichtWochentlichKleinstarbeitnehmer(EvroLor.Utils.StringHashMap berichtParameter, EvroLor.Utils.StringHashMap i18N, string lang)
        {
            BerichtOptionenWochentlichKleinstarbeitnehmer parameter = (BerichtOptionenWochentlichKleinstarbeitnehmer)NewFormatBerichtParameterFuerWochentlich(berichtParameter);
            StringHashMap map = getWochenberichtTageEinzeln(parameter);
            // The day list and the totals read further down both come from the same map returned
            // by getWochenberichtTageEinzeln.
            List<AuswertungMonatsberichtTagDto> wTage = (List<AuswertungMonatsberichtTagDto>)map.Value(MonatsberichtConst.Tag);

            EvroLor.UserManagement.User user = new EvroLor.UserManagement.User();
            user.ID = parameter.MaAusgewaehlt.ID;
            OrganisationalUnit abt = new OrganisationalUnit();
            abt.ID = parameter.MaAusgewaehlt.OrgUnit.ID;
            abt.Name = parameter.MaAusgewaehlt.OrgUnit.Name;
            user.OrgUnit = abt;
            // The permission result is passed to every data row through NeueZeile.
            bool darfAbteilung = MitarbeiterService.MayViewEntriesOfUser(user.ID);

            Bericht bericht = new Bericht();
            string vorlagePfad = GetBerichtePfad("WochentlichKleinstarbeitnehmer.mrt");
            bericht.Report.Load(vorlagePfad);
            // This flag is fixed to true and is handed to NeueZeile for every row.
            bool industrieZeit = true;

            System.Data.DataSet dataSet = new System.Data.DataSet("ZEData");

            System.Data.DataTable i18nTable = new System.Data.DataTable("I18N");
            System.Data.DataRow i18nRow = i18nTable.NewRow();
            // Each translation key becomes a string column, and the table holds exactly one row
            // with all the texts.
            foreach (string key in i18N.GetKeys())
            {
                i18nTable.Columns.Add(key, typeof(string));
                i18nRow[key] = i18N.Value(key);
            }
            i18nTable.Rows.Add(i18nRow);
            dataSet.Tables.Add(i18nTable);

            System.Data.DataTable dataTable = new System.Data.DataTable("Data");
            dataTable.Columns.Add("tag", typeof(DateTime));
            dataTable.Columns.Add("tagessumme", typeof(TimeSpan));
            dataTable.Columns.Add("tagessoll", typeof(TimeSpan));
            dataTable.Columns.Add("tagesdiff", typeof(TimeSpan));
            dataTable.Columns.Add("keineArbeitszeitGeplant", typeof(bool));
            dataTable.Columns.Add("feiertag", typeof(bool));
            dataTable.Columns.Add("anwesenheit", typeof(bool));
            dataTable.Columns.Add("anwesenheitDetail", typeof(string));
            dataTable.Columns.Add("abwesenheit", typeof(bool));
            dataTable.Columns.Add("abwesenheitDetail", typeof(string));
            dataTable.Columns.Add("von", typeof(DateTime));
            dataTable.Columns.Add("bis", typeof(DateTime));
            dataTable.Columns.Add("dauer", typeof(TimeSpan));
            dataTable.Columns.Add("zeittyp", typeof(int));
            dataTable.Columns.Add("zeittypText", typeof(String));
            dataTable.Columns.Add("korrektur", typeof(bool));
            dataTable.Columns.Add("automPausenabzugDauer", typeof(TimeSpan));

            // A day with bookings gives one row per booking. A day without bookings still gives
            // one row, so every day of the week appears in the report.
            foreach (AuswertungMonatsberichtTagDto tag in wTage)
            {
                if (tag.zeitbuchungen.Count > 0)
                {
                    foreach (Zeitbuchung buchung in tag.zeitbuchungen)
                    {
                        DataRow row = NeueZeile(dataTable, tag, darfAbteilung, industrieZeit);
                        row["von"] = buchung.von.DateTime;
                        row["bis"] = buchung.bis.DateTime;
                        row["dauer"] = buchung.dauer;
                        row["zeittyp"] = buchung.zeittyp.Id;
                        row["zeittypText"] = buchung.zeittyp.Bezeichnung;
                        row["korrektur"] = buchung.korrekturbuchung;
                        dataTable.Rows.Add(row);
                    }
                }
                else
                {
                    DataRow row = NeueZeile(dataTable, tag, darfAbteilung, industrieZeit);
                    // For days without bookings, "von" is filled with the current time and "bis"
                    // is left empty.
                    row["von"] = DateTime.Now;
                    row["bis"] = DBNull.Value;
                    dataTable.Rows.Add(row);
                }
            }
            dataSet.Tables.Add(dataTable);

            DataTable head = new DataTable("Meta");
            head.Columns.Add("mitarbeiterId", typeof(int));
            head.Columns.Add("name", typeof(string));
            head.Columns.Add("personalnummer", typeof(string));
            head.Columns.Add("abteilung", typeof(string));
            head.Columns.Add("kw", typeof(int));
            head.Columns.Add("jahr", typeof(int));
            head.Columns.Add("istArbeitszeit", typeof(TimeSpan));
            head.Columns.Add("sollArbeitszeit", typeof(TimeSpan));
            head.Columns.Add("diffArbeitszeit", typeof(TimeSpan));
            head.Columns.Add("feiertage", typeof(double));
            head.Columns.Add("automPausenabzuege", typeof(double));
            head.Columns.Add("Firma", typeof(string));
            head.Columns.Add("Ersteller", typeof(string));
            head.Columns.Add("abgeschlossen", typeof(Boolean));
            head.Columns.Add("abgeschlossenAm", typeof(string));
            head.Columns.Add("ersterTag", typeof(DateTime));

            // The week is counted as closed only if the months of both its first and last day are
            // closed. For example, a week from 29 Jan to 4 Feb needs both January and February
            // closed.
            DateTime firstWeekday = DateTimeUtil.GetFirstDayOfWeek(parameter.TagInDerWoche);
            bool abgeschlossenErster = UeberstundenService.IsMonatAbgeschlossen(parameter.MaAusgewaehlt.ID, firstWeekday);
            DateTime lastWeekday = DateTimeUtil.GetLastDayOfWeek(parameter.TagInDerWoche);
            bool abgeschlossenLetzter = UeberstundenService.IsMonatAbgeschlossen(parameter.MaAusgewaehlt.ID, lastWeekday);

            DataRow headRow = head.NewRow();
            headRow["abgeschlossen"] = (abgeschlossenErster && abgeschlossenLetzter);
            // The closing date shown comes only from the month that contains the week's first day.
            DateTime? datum = SingletonBusinessFacade.Instance.GetData4Monatsbericht(user.ID, firstWeekday).AbgeschlossenAm;
            headRow["abgeschlossenAm"] = datum.HasValue ? datum.Value.ToShortDateString() : "";
            headRow["Firma"] = AbteilungService.GetOrganisationName(0);
            headRow["Ersteller"] = MitarbeiterService.GetLoggedUser().UserFullName;
            headRow["mitarbeiterId"] = parameter.MaAusgewaehlt.ID;
            headRow["name"] = parameter.MaAusgewaehlt.FullName;
            headRow["ersterTag"] = firstWeekday;
            headRow["kw"] = DateTimeUtil.GetCalendarWeek(parameter.TagInDerWoche);
            headRow["personalnummer"] = parameter.MaAusgewaehlt.PersonnelNumber;
            headRow["abteilung"] = parameter.MaAusgewaehlt.OrgUnitName;
            // For a week starting on Monday, three days later is Thursday, whose year is used as
            // the week's year. For example, the week starting 30 Dec 2024 is reported under 2025.
            headRow["jahr"] = firstWeekday.AddDays(3).Year;
            TimeSpan istArbeitszeit = (TimeSpan)map.Value(MonatsberichtConst.Gearbeitet);
            headRow["istArbeitszeit"] = istArbeitszeit;
            TimeSpan sollArbeitszeit = (TimeSpan)map.Value(MonatsberichtConst.Soll);
            headRow["sollArbeitszeit"] = sollArbeitszeit;
            TimeSpan diffArbeitszeit = (TimeSpan)map.Value(MonatsberichtConst.Saldo);
            headRow["diffArbeitszeit"] = diffArbeitszeit;
            // Both counts are unboxed as double, so the map must store them as double values.
            headRow["feiertage"] = (double)map.Value(MonatsberichtConst.AnzahlFeiertage);
            headRow["automPausenabzuege"] = (double)map.Value(MonatsberichtConst.AnzahlAutomatischeBuchungen);
            head.Rows.Add(headRow);

            dataSet.Tables.Add(head);
            // The data is registered under "ZEData", the same name used for the DataSet.
            bericht.Report.RegData("ZEData", dataSet);

            StringHashMap para = new StringHashMap();
            para.Add("report", bericht.Report);

            return para;
        }
    }
}
