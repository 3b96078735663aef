/*
 * Builds three printable reports: a leave overview per employee, an overtime summary and an
 * employee list. Each one loads a report template and fills a DataSet named "Gesamt" with a
 * "Daten" table of employee rows and a "Metadaten" table of exactly one row. It registers that set
 * under "Data" on the template. All three read the same parameter map, return an empty map when it
 * has no "Mitarbeiter" entry, sort employees by department name and then by name, and return the
 * report under the key "report". The two absence reports ask the shared Facade instance, per
 * employee, whether entries may be viewed, and fetch statistics or overtime entries from it.
 */
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using EvroLor.AbsenceManagement;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Reflection;

namespace QuavaTor.Businnes.Service
{
    public partial class BerichtService
    {
        #region berichtUrlaubsuebersicht

        /// <summary>
        /// Reads "Von" and "Bis" as DateTime, "UrlaubsuebersichtDreiSpaltenAnzeigen" as bool and
        /// "Mitarbeiter" as an ObservableCollection of Mitarbeiter; each cast throws if a present
        /// key holds another type, and the result map holds "report" except on the early return
        /// below.
        /// </summary>
        private static StringHashMap
            BerichtUrlaubsuebersicht(StringHashMap berichtParameter,
                StringHashMap I18N, string lang)
        {

            StringHashMap report = new StringHashMap();
            // Checked before any template is loaded, so a call without employees does no work and
            // hands back a map without a "report" key.
            if (!berichtParameter.ContainsKey("Mitarbeiter"))
            {
                return report;
            }

            // True selects the three-column template, false the standard one; both layouts receive
            // exactly the same tables and columns built below.
            bool dreiSpaltenAnzeigen =
                (bool)berichtParameter.Value("UrlaubsuebersichtDreiSpaltenAnzeigen");

            //Bericht zusammenstellen
            Bericht b = new Bericht();
            String reportPfad;
            if (dreiSpaltenAnzeigen)
            {
                reportPfad = GetBerichtePfad("UrlaubsuebersichtMitDreiSpalten.mrt");
            }
            else
            {
                reportPfad = GetBerichtePfad("Urlaubsuebersicht.mrt");
            }

            b.Report.Load(reportPfad);


            // The set, table and column names are the names the templates read, including the ones
            // with spaces and dots, so renaming any of them changes what the layout can find.
            DataSet dataSet = new DataSet("Gesamt");
            DataTable dt = new DataTable("Daten");
            DataTable dMeta = new DataTable("Metadaten");

            // Rows come in two shapes told apart by ShowMessage: true rows carry only identity
            // fields and InfoMessage, false rows carry the leave figures and the entry, exit and
            // weekly hours columns.
            dt.Columns.Add("Personalnummer", typeof(string));
            dt.Columns.Add("Mitarbeiter", typeof(string));
            dt.Columns.Add("InfoMessage", typeof(string));
            dt.Columns.Add("ShowMessage", typeof(bool));
            dt.Columns.Add("Abteilung", typeof(string));
            dt.Columns.Add("BeforeStartYear", typeof(decimal));
            dt.Columns.Add("StartYear", typeof(decimal));
            dt.Columns.Add("Sonderurlaub", typeof(decimal));
            dt.Columns.Add("Ausgezahlt v.V.", typeof(decimal));
            dt.Columns.Add("Ausgezahlt n.V.", typeof(decimal));
            dt.Columns.Add("Anspruch", typeof(decimal));
            dt.Columns.Add("Krank", typeof(decimal));
            dt.Columns.Add("Genommen", typeof(decimal));
            dt.Columns.Add("Beantragt", typeof(decimal));
            dt.Columns.Add("Verfallen", typeof(decimal));
            dt.Columns.Add("Resturlaub", typeof(decimal));
            dt.Columns.Add("Eintrittsdatum", typeof(string));
            dt.Columns.Add("Austrittsdatum", typeof(string));
            dt.Columns.Add("Wochenarbeitsstunden", typeof(decimal));

            // Every translation key becomes a string column here and is filled from the same map
            // at the end; a key equal to one of the fixed column names added next makes
            // Columns.Add throw DuplicateNameException.
            foreach (String strI18n in I18N.GetKeys())
            {
                dMeta.Columns.Add(strI18n, typeof(string));
            }

            dMeta.Columns.Add("Druckdatum", typeof(DateTime));
            dMeta.Columns.Add("Firma", typeof(String));
            dMeta.Columns.Add("Version", typeof(String));
            dMeta.Columns.Add("Produkt", typeof(String));

            dMeta.Columns.Add("BerichtVon", typeof(DateTime));
            dMeta.Columns.Add("BerichtBis", typeof(DateTime));
            // The numeric columns repeat the row columns and hold totals over all figures rows;
            // the Mittelwert and Prozent columns after them are derived from those totals.
            dMeta.Columns.Add("BeforeStartYear", typeof(decimal));
            dMeta.Columns.Add("StartYear", typeof(decimal));
            dMeta.Columns.Add("Sonderurlaub", typeof(decimal));
            dMeta.Columns.Add("Ausgezahlt v.V.", typeof(decimal));
            dMeta.Columns.Add("Ausgezahlt n.V.", typeof(decimal));
            dMeta.Columns.Add("Anspruch", typeof(decimal));
            dMeta.Columns.Add("Krank", typeof(decimal));
            dMeta.Columns.Add("Genommen", typeof(decimal));
            dMeta.Columns.Add("Beantragt", typeof(decimal));
            dMeta.Columns.Add("Verfallen", typeof(decimal));
            dMeta.Columns.Add("Resturlaub", typeof(decimal));
            dMeta.Columns.Add("MittelwertKrank", typeof(decimal));
            dMeta.Columns.Add("MittelwertGenommen", typeof(decimal));
            dMeta.Columns.Add("Mittelwerturlaub", typeof(decimal));
            dMeta.Columns.Add("ProzentKrank", typeof(decimal));
            dMeta.Columns.Add("ProzentUrlaubGenommen", typeof(decimal));
            dMeta.Columns.Add("ProzentUrlaubResturlaub", typeof(decimal));
            dMeta.Columns.Add("LegendLine1", typeof(string));

            // Running totals, each increased once per employee that got statistics; message rows
            // and skipped employees add nothing to them.
            decimal summeBeforeStartYear = 0;
            decimal summeStartYear = 0;
            decimal summeSonderurlaub = 0;
            decimal summeLeavePaidBeforeExpiry = 0;
            decimal summeLeavePaidAfterExpiry = 0;
            decimal summeLeaveEntitlement = 0;
            decimal summeIllness = 0;
            decimal summeLeaveSubstractionsApproved = 0;
            decimal summeLeaveSubstractionsRequested = 0;
            decimal summeExpiredLeave = 0;
            decimal summeLeaveRemainingOnDueDate = 0;
            // Counts the rows that carry figures, one per employee with statistics; it is the
            // divisor of every average and of one percentage below.
            decimal countIllness = 0;

            // Pooled over all viewable employees, not kept per employee: three employees with 20
            // working days each in the range give 60. It grows before the statistics are fetched,
            // so employees who later get a message row or are skipped still add their days.
            int countArbeitstage = 0;

            //Daten holen
            DateTime startDate = (DateTime)berichtParameter.Value("Von");
            DateTime endDate = (DateTime)berichtParameter.Value("Bis");

            // The sort treats a missing OrgUnit as an empty department name, as the rows below do.
            var mList = new ObservableCollection<Mitarbeiter>(((ObservableCollection<Mitarbeiter>)berichtParameter.Value("Mitarbeiter"))
                .OrderBy(m => m.OrgUnit != null ? m.OrgUnit.Name : "")
                .ThenBy(m => m.FullName2));

            // Turns true as soon as any row, message or figures, gets a starred name; it decides
            // the legend line in the metadata row.
            bool showMessage = false;
            foreach (Mitarbeiter m in mList)
            {
                String infoMessage = "";
                // Employees whose entries may not be viewed are left out completely: no row, no
                // working days, no totals.
                if (Facade.Instance.MayViewEntriesOfUser(m.ID))
                {
                    // Walks Von to Bis inclusively one day at a time; GetIsUserWorkDay returns
                    // bool?, and only an explicit true counts, so null and false are both skipped.
                    // A Monday-to-Sunday range with a five-day schedule adds 5.
                    for (DateTime d = startDate; d <= endDate; d = d.AddDays(1))
                    {
                        bool? isUserWorkday = Facade.Instance.GetIsUserWorkDay(m.ID, d);
                        if (isUserWorkday == true) countArbeitstage += 1;
                    }

                    // Summendaten lassen sich über diese Methode rechnen
                    VacationYearStatistics vys = Facade.Instance.GetVacationYearStatisticsForUserWithID(m.ID, endDate.Year, endDate, true, startDate, endDate);

                    // Without statistics the employee either disappears or gets a message row with
                    // ShowMessage true and no figures; the retirement date and the year list
                    // decide which.
                    if (vys == null)
                    {
                        // Retirement dates in year 1900 are exempt from this rule; any other
                        // retirement year before the year of Bis drops the employee. With Bis in
                        // 2024, retirement in 2023 skips and retirement in 2024 keeps.
                        if (m.RetirementDate != null &&
                            m.RetirementDate.Value.Year != 1900 &&
                            m.RetirementDate.Value.Year < endDate.Year)
                        {
                            // User ist vor dem aktuellen Jahr ausgetreten werden in Statistik nicht angezeigt
                            continue;
                        }

                        // Wenn kein Eentrag in VacationYearStatistics vorhanden ist, ist 
                        // wahrscheinlich auch in den UsersYears kein Eintrag vorhandfen
                        List<int> years = Facade.Instance.GetUsersYearsList(m.ID);
                        // An employee without any year records still gets a row, together with a
                        // fixed message and a log entry carrying the user id.
                        if (years.Count == 0)
                        {
                            AppLogManager.Info("INFO: UserId(" + m.ID.ToString() + ")  UsersYearsList ist leer");
                            infoMessage = "Jahresdaten ist leer";
                        }
                        else
                        {
                            // Every recorded year lies after the report year, so the employee gets
                            // no row at all.
                            if (years.Min() > endDate.Year)
                            {
                                // User ist in den ausgewerteten Jahren noch nicht eingetreten. 
                                continue;
                            }

                            // Lists each year after the newest recorded one up to the year of Bis.
                            // With years 2021 and 2022 and Bis in 2024, the text reads "Fehlt in
                            // Jahresdaten: 2023  2024  ". If the newest year is the report year or
                            // later, the message stays empty.
                            int previousYear = years.Max() + 1;
                            if (previousYear <= endDate.Year)
                            {
                                infoMessage = "Fehlt in Jahresdaten: ";
                                for (int i = previousYear; i <= endDate.Year; i++)
                                {
                                    infoMessage = infoMessage + i.ToString() + "  ";
                                }
                            }
                        }

                        // The message row applies the same starring rule as the figures row and
                        // leaves every decimal column and both date columns unset, so they stay
                        // DBNull.
                        DataRow nR = dt.NewRow();
                        nR["Personalnummer"] = m.PersonnelNumber;
                        if (m.RetirementDate != null &&
                            m.RetirementDate.Value.Year != 2200)
                        {
                            // Mitarbeiter ist nicht mehr im Unternehmen
                            showMessage = true;
                            nR["Mitarbeiter"] = m.FullName2 + "*";
                        }
                        else
                        {
                            nR["Mitarbeiter"] = m.FullName2;
                        }

                        nR["Abteilung"] = m.OrgUnit != null ? m.OrgUnit.Name : "";
                        nR["InfoMessage"] = infoMessage;
                        nR["ShowMessage"] = true;
                        dt.Rows.Add(nR);
                        // Leaves before the figures block, so the totals, countIllness and the
                        // averages are untouched by message rows.
                        continue;
                    }
                    
                    // Adds TotalLengthInWorkDays of the completed sickness entries among the
                    // statistics' user entries; other entry types and incomplete sickness entries
                    // add nothing.
                    decimal vacationMadeSickDay = 0;
                    if (vys != null)
                        foreach (CalendarEntry record in vys.UserEntries)
                        {
                            if (record.Type.IsSickness && record.IsCompleted)
                            {
                                vacationMadeSickDay = vacationMadeSickDay + record.TotalLengthInWorkDays;
                            }
                        }

                    // Each decimal column is written from the statistics and added to its total in
                    // the same step, so every metadata total equals the sum of that column over
                    // the figures rows.
                    DataRow row = dt.NewRow();
                    row["Personalnummer"] = m.PersonnelNumber;
                    if (m.RetirementDate != null &&
                        m.RetirementDate.Value.Year != 2200)
                    {
                        // Mitarbeiter ist nicht mehr im Unternehmen
                        showMessage = true;
                        row["Mitarbeiter"] = m.FullName2 + "*";
                    }
                    else
                    {
                        row["Mitarbeiter"] = m.FullName2;
                    }
                    row["Abteilung"] = m.OrgUnit != null ? m.OrgUnit.Name : "";
                    // ShowMessage false marks a figures row; InfoMessage is still empty here
                    // because only the message path above fills it.
                    row["ShowMessage"] = false;
                    row["InfoMessage"] = infoMessage;
                    row["BeforeStartYear"] = vys.CarriedLeave;
                    summeBeforeStartYear += vys.CarriedLeave;
                    row["StartYear"] = vys.AnnualLeave;
                    summeStartYear += vys.AnnualLeave;
                    row["Sonderurlaub"] = vys.SpecialLeave;
                    summeSonderurlaub += vys.SpecialLeave;
                    row["Ausgezahlt v.V."] = vys.LeavePaidBeforeExpiry;
                    summeLeavePaidBeforeExpiry += vys.LeavePaidBeforeExpiry;
                    row["Ausgezahlt n.V."] = vys.LeavePaidAfterExpiry;
                    summeLeavePaidAfterExpiry += vys.LeavePaidAfterExpiry;
                    row["Anspruch"] = vys.LeaveEntitlement;
                    summeLeaveEntitlement += vys.LeaveEntitlement;
                    // Math.Abs is applied to the summed lengths, so a negative sum is shown and
                    // totalled as a positive number.
                    row["Krank"] = Math.Abs(vacationMadeSickDay);
                    summeIllness += Math.Abs(vacationMadeSickDay);
                    row["Genommen"] = vys.LeaveSubstractionsApprovedUptoDueDate;
                    summeLeaveSubstractionsApproved += vys.LeaveSubstractionsApprovedUptoDueDate;
                    row["Beantragt"] = vys.LeaveSubstractionsRequestedUptoDueDate;
                    summeLeaveSubstractionsRequested += vys.LeaveSubstractionsRequestedUptoDueDate;

                    // Expired leave counts only when an expiry date exists and Bis lies after it,
                    // otherwise 0. With Bis one day after the expiry date ExpiredLeave is shown;
                    // with Bis on the expiry date itself the cell is 0.
                    decimal expiredLeave = (!vys.ExpiryDate.HasValue || endDate <= vys.ExpiryDate) ? 0 : vys.ExpiredLeave;
                    row["Verfallen"] = expiredLeave;
                    summeExpiredLeave += expiredLeave;
                    row["Resturlaub"] = vys.LeaveRemainingOnDueDate;
                    summeLeaveRemainingOnDueDate += vys.LeaveRemainingOnDueDate;

                    // Entry dates in year 1900 or earlier print as empty text; other dates use the
                    // current culture's short date pattern.
                    if (m.EntryDate != null && m.EntryDate.Value.Year > 1900)
                    {
                        row["Eintrittsdatum"] = m.EntryDate.Value.ToShortDateString();
                    }
                    else
                    {
                        row["Eintrittsdatum"] = "";
                    }

                    // The starring rule above tests year != 2200, while here only years below 2200
                    // print an exit date.
                    if (m.RetirementDate != null && m.RetirementDate.Value.Year < 2200)
                    {
                        row["Austrittsdatum"] = m.RetirementDate.Value.ToShortDateString();
                    }
                    else
                    {
                        row["Austrittsdatum"] = "";
                    }

                    // The weekly work time is read for the date Von only and divided by 60 before
                    // it is stored.
                    row["Wochenarbeitsstunden"] =
                        (Facade.Instance.GetWeekWorkTime(m.ID, startDate) / 60).ToString();
                    // Increased only here, after a figures row is complete, so it matches the
                    // number of rows with ShowMessage false.
                    countIllness += 1;
                    dt.Rows.Add(row);
                }
            }


            DataRow dR2 = dMeta.NewRow();
            dR2["BeforeStartYear"] = summeBeforeStartYear;
            dR2["StartYear"] = summeStartYear;
            dR2["Sonderurlaub"] = summeSonderurlaub;
            dR2["Ausgezahlt v.V."] = summeLeavePaidBeforeExpiry;
            dR2["Ausgezahlt n.V."] = summeLeavePaidAfterExpiry;
            dR2["Anspruch"] = summeLeaveEntitlement;
            dR2["Krank"] = summeIllness;
            dR2["Genommen"] = summeLeaveSubstractionsApproved;
            dR2["Beantragt"] = summeLeaveSubstractionsRequested;
            dR2["Verfallen"] = summeExpiredLeave;
            dR2["Resturlaub"] = summeLeaveRemainingOnDueDate;
            // The averages divide by the number of figures rows, and with none all three are 0,
            // which avoids a DivideByZeroException from decimal division. Sick totals of 12 over 4
            // rows give MittelwertKrank 3.
            if (countIllness == 0)
            {
                dR2["MittelwertKrank"] = 0;
                dR2["MittelwertGenommen"] = 0;
                dR2["Mittelwerturlaub"] = 0;
            }
            else
            {
                dR2["MittelwertKrank"] = summeIllness / countIllness;
                dR2["MittelwertGenommen"] = summeLeaveSubstractionsApproved / countIllness;
                dR2["Mittelwerturlaub"] = summeLeaveRemainingOnDueDate / countIllness;
            }
            // Average sick days per figures row, set against the pooled working days of all viewed
            // employees and multiplied by 100. With 12 sick days over 4 rows and 60 working days
            // this gives 3 / 60 * 100 = 5.
            if (countArbeitstage == 0 || countIllness == 0)
                dR2["ProzentKrank"] = 0;
            else
                dR2["ProzentKrank"] = (summeIllness / countIllness) / countArbeitstage * 100;
            // Both percentages divide by the entitlement total and fall back to 0 when it is zero;
            // 15 days taken of 100 entitled gives ProzentUrlaubGenommen 15.
            if (summeLeaveEntitlement == 0.0M)
            {
                dR2["ProzentUrlaubGenommen"] = 0;
                dR2["ProzentUrlaubResturlaub"] = 0;
            }
            else
            {
                dR2["ProzentUrlaubGenommen"] = summeLeaveSubstractionsApproved / summeLeaveEntitlement * 100;
                dR2["ProzentUrlaubResturlaub"] = summeLeaveRemainingOnDueDate / countIllness / summeLeaveEntitlement * 100;
            }

            // The legend text is set when any row, message or figures, carried a star, and is
            // otherwise empty text rather than DBNull.
            if (showMessage)
            {
                dR2["LegendLine1"] = "* Mitarbeiter ist nicht mehr im Unternehmen";
            }
            else
            {
                dR2["LegendLine1"] = "";
            }

            // Fills the translation columns created at the start from the same map, so its key set
            // must stay unchanged between the two loops.
            foreach (String key in I18N.GetKeys())
            {
                dR2[key] =
                    (string)I18N.Value(key);
            }

            dR2["Druckdatum"] =
                DateTime.Now;

            dR2["Firma"] =
                AbteilungService.GetOrganisationName(0);
            // The version comes from the assembly that contains this code, not from the calling
            // application.
            String strVersion =
                VersionUtil.GetVersionMajorMinorBuild
                    (Assembly.GetExecutingAssembly().GetName().Version);
            dR2["Version"] = strVersion;
            dR2["Produkt"] = "Evrolor Suite";

            // Von and Bis are read again from the parameters; they hold the same values as
            // startDate and endDate.
            dR2["BerichtVon"] =
                (DateTime)berichtParameter.Value("Von");

            dR2["BerichtBis"] =
                (DateTime)berichtParameter.Value("Bis");

            dMeta.Rows.Add(dR2);

            dataSet.Tables.Add(dt);
            dataSet.Tables.Add(dMeta);

            // Registration happens after every row is added, so the loaded template receives the
            // complete tables.
            b.Report.RegData("Data", dataSet);

            // The early return is the only path that leaves this key out.
            report.Add("report", b.Report);
            return report;
        }

        #endregion

        #region BerichtUberstunden


        /// <summary>
        /// Gives one row per viewable, not excluded employee with carried, made, taken and
        /// available overtime hours, each rounded to two places. The metadata row holds no totals.
        /// </summary>
        private static StringHashMap BerichtUberstunden(
            StringHashMap berichtParameter,
            StringHashMap I18N, string lang)
        {


            StringHashMap report = new StringHashMap();
            if (!berichtParameter.ContainsKey("Mitarbeiter"))
            {
                return report;
            }

            // When true, employees whose AbsUser.AppVisible is false are left out before any
            // overtime is fetched.
            bool mitarbeiterAusgeblendete =
                (bool)berichtParameter.Value("MitarbeiterAusgeblendete");

            Bericht b = new Bericht();
            // A single template serves this report, fed the same two-table layout as the leave
            // overview.
            String reportPfad = GetBerichtePfad("UberstundenUM.mrt");

            b.Report.Load(reportPfad);

            DataSet dataSet = new DataSet("Gesamt");
            DataTable dt = new DataTable("Daten");
            DataTable dMeta = new DataTable("Metadaten");

            dt.Columns.Add("Personalnummer", typeof(string));
            dt.Columns.Add("Mitarbeiter", typeof(string));
            dt.Columns.Add("Abteilung", typeof(string));
            dt.Columns.Add("UbertragAus", typeof(decimal));
            dt.Columns.Add("Geleistet", typeof(decimal));
            dt.Columns.Add("Genommen", typeof(decimal));
            dt.Columns.Add("Ferfugbar", typeof(decimal));

            // Like the leave overview, a translation key equal to a fixed column name below makes
            // Columns.Add throw.
            foreach (String strI18n in I18N.GetKeys())
            {
                dMeta.Columns.Add(strI18n, typeof(string));
            }

            dMeta.Columns.Add("Druckdatum", typeof(DateTime));
            dMeta.Columns.Add("Firma", typeof(String));
            dMeta.Columns.Add("Version", typeof(String));
            dMeta.Columns.Add("Produkt", typeof(String));

            dMeta.Columns.Add("BerichtVon", typeof(DateTime));
            dMeta.Columns.Add("BerichtBis", typeof(DateTime));

            DateTime startDate =
                (DateTime)berichtParameter.Value("Von");

            DateTime endDate =
                (DateTime)berichtParameter.Value("Bis");

            // Same ordering as the leave overview: department name, with a missing OrgUnit as
            // empty text, then FullName2.
            var mList =
                new ObservableCollection<Mitarbeiter>(((ObservableCollection<Mitarbeiter>)berichtParameter
                        .Value("Mitarbeiter"))
                    .OrderBy(m => m.OrgUnit != null ? m.OrgUnit.Name : "").ThenBy(m => m.FullName2));

            foreach (Mitarbeiter m in mList)
            {
                // Employees whose entries may not be viewed produce no row.
                if (Facade.Instance.MayViewEntriesOfUser(m.ID))
                {
                    if (mitarbeiterAusgeblendete && !m.AbsUser.AppVisible)
                    {
                        continue;
                    }

                    // A retirement before Von drops the employee, except for dates in year 1900. A
                    // retirement on or after Von, even after Bis, keeps the row.
                    if (m.RetirementDate != null)
                    {
                        if (m.RetirementDate.Value.Year != 1900)
                        {
                            //Do not show user retried lastyear or even before,
                            //which not retired in this year
                            if (m.RetirementDate.Value < startDate) continue;
                        }
                    }

                    // Made, taken and total hours below all come from this one list for the range
                    // Von to Bis.
                    CalendarEntryList overtimeEntryList = Facade.Instance
                        .GetOvertimeEntriesOfUser(m.ID, startDate, endDate,
                            false, false, true);

                    
                    DataRow row = dt.NewRow();
                    row["Personalnummer"] = m.PersonnelNumber;
                    // Same starring rule as the leave overview, but this report builds no legend
                    // line for the star.
                    if (m.RetirementDate != null &&
                        m.RetirementDate.Value.Year != 2200)
                    {
                        row["Mitarbeiter"] = m.FullName2 + "*";
                    }
                    else
                    {
                        row["Mitarbeiter"] = m.FullName2;
                    }

                    row["Abteilung"] = m.OrgUnit != null ? m.OrgUnit.Name : "";

                    // The carried value is requested for the year of Bis, not of Von, so a range
                    // spanning two years uses Bis's year.
                    decimal remainingOvertimeOfLastYear =
                        Math.Round(Facade.Instance
                            .GetOverTimeLeaveOfPrevYearInHours(
                                m.ID, endDate.Year), 2);

                    decimal overtimeInHoursMade = 
                        Math.Round(overtimeEntryList.OvertimeMadeInHours, 2);
                    decimal overtimeInHoursTaken = 
                        Math.Round(overtimeEntryList.OvertimeTakenInHours, 2);

                    // Adds the list's unrounded TotalOvertimeInHours to the already rounded
                    // carry-over and rounds the sum once. A carry-over of 10.004 becomes 10.00,
                    // and a total of 5.126 then gives 15.126, shown as 15.13. Made and taken hours
                    // are not used in this sum.
                    decimal remainingOvertime = Math.Round(remainingOvertimeOfLastYear +
                                                     overtimeEntryList.TotalOvertimeInHours, 2);
                    
                    row["UbertragAus"] = remainingOvertimeOfLastYear;
                    row["Geleistet"] = overtimeInHoursMade;
                    row["Genommen"] = overtimeInHoursTaken;
                    row["Ferfugbar"] = remainingOvertime;
                    dt.Rows.Add(row);
                }
            }

            // The metadata row here holds only the labels, print time, organisation name, version
            // and the range.
            DataRow dR2 = dMeta.NewRow();

            foreach (String key in I18N.GetKeys())
            {
                dR2[key] =
                    (string)I18N.Value(key);
            }

            dR2["Druckdatum"] =
                DateTime.Now;

            dR2["Firma"] =
                AbteilungService.GetOrganisationName(0);
            String strVersion =
                VersionUtil.GetVersionMajorMinorBuild
                    (Assembly.GetExecutingAssembly().GetName().Version);
            dR2["Version"] = strVersion;
            dR2["Produkt"] = "Evrolor Suite";

            dR2["BerichtVon"] =
                (DateTime)berichtParameter.Value("Von");

            dR2["BerichtBis"] =
                (DateTime)berichtParameter.Value("Bis");

            dMeta.Rows.Add(dR2);

            dataSet.Tables.Add(dt);
            dataSet.Tables.Add(dMeta);

            b.Report.RegData("Data", dataSet);

            report.Add("report", b.Report);
            return report;
        }

        #endregion


        #region berichtMiterbeiterListe

        /// <summary>
        /// Lists every employee passed in, without the view permission check or retirement filter
        /// of the other two reports. It sorts by department and then by FullName rather than
        /// FullName2.
        /// </summary>
        private static StringHashMap BerichtMiterbeiterListe(StringHashMap berichtParameter,
            StringHashMap I18N, string lang)
        {

            StringHashMap report = new StringHashMap();
            if (!berichtParameter.ContainsKey("Mitarbeiter"))
            {
                return report;
            }

            //Bericht zusammenstellen
            Bericht b = new Bericht();
            String reportPfad = GetBerichtePfad("reportMitarbeiterliste.mrt");

            b.Report.Load(reportPfad);
            DataSet dataSet = new DataSet("Gesamt");
            DataTable dt = new DataTable("Daten");
            DataTable dMeta = new DataTable("Metadaten");

            // Achtung, Spaltennamen bitte grossschreiben, da in den RPT-Vorlagen in Grossschreibung gezeigt wird.
            dt.Columns.Add("Abteilung", typeof(string));
            dt.Columns.Add("Vorname", typeof(string));
            dt.Columns.Add("Nachname", typeof(string));
            // Typed as DateTime, so birthdays in year 1900 are stored as DBNull rather than as a
            // date.
            dt.Columns.Add("Geburtstag", typeof(DateTime));
            dt.Columns.Add("Geschlecht", typeof(string));
            dt.Columns.Add("E-Mail", typeof(string));

            foreach (String strI18n in I18N.GetKeys())
            {
                dMeta.Columns.Add(strI18n, typeof(string));
            }

            dMeta.Columns.Add("Druckdatum", typeof(DateTime));
            dMeta.Columns.Add("Firma", typeof(String));
            dMeta.Columns.Add("Version", typeof(String));
            dMeta.Columns.Add("Produkt", typeof(String));
            dMeta.Columns.Add("SubTitle", typeof(String));

            // Gender labels are resolved once in the language lang; of the three reports, only
            // this one uses lang.
            var male = SuiteI18N.Res("EnumGender_male", lang);
            var female = SuiteI18N.Res("EnumGender_female", lang);
            var gender = String.Empty;

            var mList = new ObservableCollection<Mitarbeiter>(((ObservableCollection<Mitarbeiter>)berichtParameter
                    .Value("Mitarbeiter"))
                .OrderBy(m => m.OrgUnit != null ? m.OrgUnit.Name : "").ThenBy(m => m.FullName));

            foreach (Mitarbeiter m in mList)
            {
                DataRow row = dt.NewRow();
                row["Abteilung"] = m.OrgUnit != null ? m.OrgUnit.Name : "";
                row["Vorname"] = m.FirstName;
                row["Nachname"] = m.SurName;
                if (m.AbsUser.Birthday.Year == 1900)
                    row["Geburtstag"] = DBNull.Value;
                else
                    row["Geburtstag"] = m.AbsUser.Birthday;
                // NONE prints "-", while MALE and FEMALE print the translated labels.
                if (m.AbsUser.Gender != Gender.NONE)
                {
                    if (m.AbsUser.Gender == Gender.MALE)
                    {
                        gender = male;
                    }
                    else if (m.AbsUser.Gender == Gender.FEMALE)
                    {
                        gender = female;
                    }
                }
                else
                {
                    gender = "-";
                }
                row["Geschlecht"] = gender;
                row["E-Mail"] = m.AbsUser.Email;
                dt.Rows.Add(row);
            }

            DataRow dR2 = dMeta.NewRow();

            foreach (String key in I18N.GetKeys())
            {
                dR2[key] =
                    (string)I18N.Value(key);
            }

            dR2["Druckdatum"] =
                DateTime.Now;

            dR2["Firma"] =
                AbteilungService.GetOrganisationName(0);
            String strVersion =
                VersionUtil.GetVersionMajorMinorBuild
                    (Assembly.GetExecutingAssembly().GetName().Version);
            dR2["Version"] = strVersion;
            dR2["Produkt"] = "Evrolor Suite";

            // SubTitle is set to empty text here rather than left as DBNull.
            dR2["SubTitle"] = "";

            dMeta.Rows.Add(dR2);

            dataSet.Tables.Add(dt);
            dataSet.Tables.Add(dMeta);

            b.Report.RegData("Data", dataSet);

            report.Add("report", b.Report);
            return report;
        }

        #endregion


    }
}
