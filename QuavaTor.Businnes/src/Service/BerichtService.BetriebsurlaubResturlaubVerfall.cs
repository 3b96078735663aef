/*
 * Builds two Stimulsoft vacation reports from a list of employees passed in a parameter map. Each
 * method loads an .mrt template and fills a "Daten" table with one row per included employee. It
 * also fills a one-row "Metadaten" table with localized labels, the print date, the organisation
 * name and the assembly version. It then registers the DataSet under "Data" and returns the report
 * under the key "report". The first method projects remaining leave after a period by charging
 * each working day in it, less holiday discounts and completed absences; the second compares the
 * previous year's remaining leave with leave used up to an expiry date or a fixed date.
 */
using EvroLor.AbsenceManagement;
using EvroLor.CommonDatabase;
using EvroLor.UserManagement;
using EvroLor.Utils;

using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Database;

using ClosedXML.Excel;

using Stimulsoft.Report;

using System;
using System.Collections.ObjectModel; 
using System.Data;
using System.Linq; 

namespace QuavaTor.Businnes.Service
{
    public partial class BerichtService
    {
        /// <summary>
        /// Returns an empty map when there is no "Mitarbeiter" parameter. Otherwise "Von", "Bis"
        /// and "MitarbeiterAusgeblendete" must be present with DateTime and bool values, because
        /// they are unboxed by direct cast.
        /// </summary>
        private static StringHashMap BerichtBetriebsurlaub(StringHashMap berichtParameter, StringHashMap I18N, string lang)
        {
            var result = new StringHashMap();
            if (!berichtParameter.ContainsKey("Mitarbeiter"))
                return result;
            var bericht = new Evrolor.Zeiterfassung.Data.Bericht();
            var path = GetBerichtePfad("BetriebsurlaubPlanung.mrt");
            bericht.Report.Load(path);
            var ds = new DataSet("Gesamt");
            var datenTable = new DataTable("Daten");
            var metadataTable = new DataTable("Metadaten");
            datenTable.Columns.Add("Mitarbeiter", typeof(string));
            datenTable.Columns.Add("Abzug", typeof(decimal));

            // Every I18N key becomes a string column, so a key equal to one of the fixed column
            // names added below makes Columns.Add throw a DuplicateNameException.
            foreach (var key in I18N.GetKeys())
            {
                metadataTable.Columns.Add(key, typeof(string));
            }
            metadataTable.Columns.Add("Druckdatum", typeof(DateTime));
            metadataTable.Columns.Add("Firma", typeof(string));
            metadataTable.Columns.Add("Version", typeof(string));
            metadataTable.Columns.Add("Produkt", typeof(string));
            metadataTable.Columns.Add("DocumentTitle", typeof(string));
            metadataTable.Columns.Add("Mitarbeiter", typeof(string));
            metadataTable.Columns.Add("Abzug", typeof(string));
            metadataTable.Columns.Add("PeriodeText", typeof(string));
            // Works on a sorted copy: first by organisation unit name, with employees without a
            // unit sorted under the empty string and so first, then by FullName2. Rows appear in
            // the report in this order.
            var mitarbeiterListe = new ObservableCollection<Mitarbeiter>((ObservableCollection<Mitarbeiter>)berichtParameter.Value("Mitarbeiter"))
                                .OrderBy(m => m.OrgUnit != null ? m.OrgUnit.Name : "").ThenBy(m => m.FullName2);
            // Only the date part is kept, so the day loop below steps from midnight to midnight
            // and includes both ends.
            var von = ((DateTime)berichtParameter.Value("Von")).Date;
            var bis = ((DateTime)berichtParameter.Value("Bis")).Date;
            var zeigeAusgeblendeteMitarbeiterAn = (bool)berichtParameter.Value("MitarbeiterAusgeblendete");
            //Zum Jahresende genommen
            var endDate = new DateTime(DateTime.Now.Year, 12, 31);

            foreach (var ma in mitarbeiterListe)
            {
                // Hidden employees are skipped unless the caller asked to show them.
                if (!zeigeAusgeblendeteMitarbeiterAn && ma.AbsUser.AppVisible == false)
                    continue;

                // A retirement date in year 1900 is not treated as a retirement; any other
                // retirement date before Von drops the employee.
                if (ma.RetirementDate != null && ma.RetirementDate.Value.Year != 1900 && ma.RetirementDate < von)
                    continue;

                // Statistics are read for the current calendar year as of its 31 December,
                // whatever Von and Bis are; an employee without statistics gets no row.
                var stats = Facade.Instance.GetVacationYearStatisticsForUserWithID(ma.ID, endDate.Year, endDate);
                if (stats == null) continue;

                // Deleted entries are removed here and only absence types are kept; entries that
                // are not completed are skipped later, per day.
                var ereignissesDerAbwesenheiten = Facade.Instance.GetCalendarEntriesOfUser(ma.ID, von, bis, true).Where(c=> !c.IsDeleted).ToList();
                //Nur Alwesenheiten suchen
                ereignissesDerAbwesenheiten = ereignissesDerAbwesenheiten.Where(c => c.Type.IsAbsence).ToList();
                // Starting balance; each working day in the period subtracts its charge from it,
                // so the result can go negative.
                var resturlaub = stats.LeaveRemaining;

                var userHollidayList = MitarbeiterService.GetHolidayListOfUser(ma.ID);

                var abzug = 1m;
                // Both ends are inclusive: a period from the 1st to the 3rd of a month visits
                // three days.
                for (var tag = von; tag <= bis; tag = tag.AddDays(1))
                {
                    // An unknown workday status (null) counts as a non-working day and charges
                    // nothing.
                    var isWorkDay = Facade.Instance.GetIsUserWorkDayNewMetod(ma.ID, tag) ?? false;
                    if (isWorkDay == false)
                        continue;

                    // The day's charge is the smallest subtraction value among the user's holidays
                    // that fall on this date, or 1 when none does. For example, holidays with 0.5
                    // and 0 on the same date give 0.
                    abzug = userHollidayList.Where(calDate => calDate.GetHolidayValue(tag.Year) == tag).Select(c => c.VacationSubtractionValue).DefaultIfEmpty(1m).Min();

                    // A full-day charge is reduced by completed absences on the day, and a
                    // half-day charge is handled in the branch below; any other value, such as 0,
                    // is charged unchanged.
                    if (abzug == 1)
                    {
                        // daycase follows the absences seen so far. A morning absence moves 3 to 2
                        // with charge 0.5, and an afternoon one then moves 2 to 0 with charge 0.
                        // The reverse order goes 3 to 1 to 0, so entry order does not change the
                        // final charge.
                        var daycase = 3; // 0 = kein urlaub, 1 = nachmittag , 2= Vormittag , 3= ganzerTag;
                        foreach (var ereignis in ereignissesDerAbwesenheiten)
                        {
                            if (ereignis.IsCompleted == false)
                                continue;

                            var allDayMorningAfternoon = ereignis.GetEntryDayTime(tag);

                            switch (allDayMorningAfternoon)
                            {
                                // An all-day absence clears the charge whatever was seen before.
                                case "ALL_DAY":
                                    abzug = 0m;
                                    daycase = 0;
                                    break;
                                // Two morning absences on the same day leave the charge at 0.5,
                                // because case 2 keeps it.
                                case "MORNING":
                                    switch (daycase)
                                    {
                                        case 0:
                                            break;
                                        case 1:
                                            abzug = 0m;
                                            daycase = 0;
                                            break;
                                        case 2:
                                            abzug = .5m;
                                            daycase = 2;
                                            break;
                                        case 3:
                                            abzug = .5m;
                                            daycase = 2;
                                            break;
                                    }
                                    break;
                                // Mirrors the morning case: an afternoon absence after a morning
                                // one (daycase 2) uses up the whole day.
                                case "AFTERNOON":
                                    switch (daycase)
                                    {
                                        case 0:
                                            break;
                                        case 1:
                                            abzug = .5m;
                                            daycase = 1;
                                            break;
                                        case 2:
                                            abzug = 0m;
                                            daycase = 0;
                                            break;
                                        case 3:
                                            abzug = .5m;
                                            daycase = 1;
                                            break;
                                    }
                                    break;
                                // Any other value from GetEntryDayTime leaves the charge as it is.
                                default:
                                    break;
                            }
                        }
                    }
                    else if (abzug == .5m)
                    {             
                        // Half-day holiday: the charge starts at 0.5 with daycase 1, and only a
                        // morning or all-day absence lowers it.
                        var daycase = 1; // 0 = kein Vormittag, 1 = nachmittag , 2= Vormittag

                        foreach (var ereignis in ereignissesDerAbwesenheiten)
                        {
                            if (ereignis.IsCompleted == false)
                                continue;
                            var allDayMorningAfternoon = ereignis.GetEntryDayTime(tag);

                            switch (allDayMorningAfternoon)
                            {
                                case "ALL_DAY":
                                    abzug = 0m;
                                    daycase = 0;
                                    break;
                                // A morning absence brings the charge to 0.
                                case "MORNING":
                                    switch (daycase)
                                    {
                                        case 0:
                                            break;
                                        case 1:
                                            abzug = 0m;
                                            daycase = 0;
                                            break;
                                        case 2:
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                                // An afternoon absence leaves the 0.5 charge unchanged.
                                case "AFTERNOON":
                                    switch (daycase)
                                    {
                                        case 0:
                                            break;
                                        case 1:
                                            abzug = .5m;
                                            daycase = 1;
                                            break;
                                        case 2:
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
  

                    // Example: five working days, three of them plain, one with a completed
                    // morning absence and one on a 0.5 holiday without absences, subtract
                    // 1+1+1+0.5+0.5 = 4 from LeaveRemaining.
                    resturlaub -= abzug;
                }

                var datenRow = datenTable.NewRow();
                datenRow["Mitarbeiter"] = ma.FullName2;
                // The "Abzug" column receives the resulting remaining leave, not the sum of the
                // charges.
                datenRow["Abzug"] = resturlaub;
                datenTable.Rows.Add(datenRow);
            }

            // The single metadata row carries the localized labels that the template prints.
            var metaRow = metadataTable.NewRow();
            foreach (var key in I18N.GetKeys())
                metaRow[key] = (string)I18N.Value(key);
            metaRow["Druckdatum"] = DateTime.Now;
            metaRow["Firma"] = AbteilungService.GetOrganisationName(0);
            // The executing assembly's version is reduced to major.minor.build.
            var reportVersion = Evrolor.Common.VersionUtil.GetVersionMajorMinorBuild(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
            metaRow["Version"] = reportVersion;
            metaRow["DocumentTitle"] = SuiteI18N.Res("ResturlaubZumVerfallsdatum.Resturlaub", lang);
            metaRow["Produkt"] = "Evrolor Suite";
            metaRow["Mitarbeiter"] = SuiteI18N.Res("DialogBerichteLblMitarbeiter", lang);
            metaRow["Abzug"] = SuiteI18N.Res("ResturlaubZumVerfallsdatum.Resturlaub", lang);
            // The format string receives Von and Bis, in short date form, as its first and second
            // arguments.
            metaRow["PeriodeText"] = string.Format(SuiteI18N.Res("BerichtBetriebsferien.PeriodText", lang), von.ToString("d"), bis.ToString("d"));
            metadataTable.Rows.Add(metaRow);
            ds.Tables.Add(datenTable);
            ds.Tables.Add(metadataTable);
            // The template binds to both tables through the name "Data", and the caller reads the
            // report back from the "report" key.
            bericht.Report.RegData("Data", ds);
            result.Add("report", bericht.Report);
            return result;
        }
        /// <summary>
        /// Returns an empty map without "Mitarbeiter". Otherwise "IstVerfallsDatum",
        /// "VerfallsYear", "VerfallsFixDatum", "MitarbeiterAusgeblendete" and "HideNegativeValues"
        /// must be present, because they are unboxed by direct cast. IstVerfallsDatum chooses
        /// between the following year's expiry date and the fixed date as the cut-off.
        /// </summary>
        private static StringHashMap BerichtResturlaubZumVerfallsdatum(StringHashMap berichtParameter, StringHashMap I18N, string lang)
        {
            var result = new StringHashMap();
            if (!berichtParameter.ContainsKey("Mitarbeiter"))
                return result;
            var bericht = new Evrolor.Zeiterfassung.Data.Bericht();
            var path = GetBerichtePfad("ResturlaubZumVerfallsdatum.mrt");
            bericht.Report.Load(path);
            var ds = new DataSet("Gesamt");
            var datenTable = new DataTable("Daten");
            var metadataTable = new DataTable("Metadaten");
            datenTable.Columns.Add("Mitarbeiter", typeof(string));
            datenTable.Columns.Add("Personalnummer", typeof(string));
            datenTable.Columns.Add("Verfalsdatum", typeof(string));
            datenTable.Columns.Add("ResturlaubAusVorjahr", typeof(decimal));
            // Typed object because a cell holds a decimal balance, a localized message string or
            // null when negative values are hidden.
            datenTable.Columns.Add("Resturlaub", typeof(object));
            foreach (var key in I18N.GetKeys())
            {
                metadataTable.Columns.Add(key, typeof(string));
            }
            metadataTable.Columns.Add("Druckdatum", typeof(DateTime));
            metadataTable.Columns.Add("Firma", typeof(string));
            metadataTable.Columns.Add("Version", typeof(string));
            metadataTable.Columns.Add("Produkt", typeof(string));
            metadataTable.Columns.Add("DocumentTitle", typeof(string));
            metadataTable.Columns.Add("Mitarbeiter", typeof(string));
            metadataTable.Columns.Add("Personalnummer", typeof(string));
            metadataTable.Columns.Add("Verfalsdatum", typeof(string));
            metadataTable.Columns.Add("ResturlaubAusVorjahr", typeof(string));
            metadataTable.Columns.Add("Resturlaub", typeof(string));

            var mitarbeiterListe = (ObservableCollection<Mitarbeiter>)berichtParameter.Value("Mitarbeiter");
            var istVerfallsdatum = (bool)berichtParameter.Value("IstVerfallsDatum");
            var VerfallsYear = (int)berichtParameter.Value("VerfallsYear");
            var VerfallsFixDatum = (DateTime)berichtParameter.Value("VerfallsFixDatum");
            var zeigeAusgeblendeteMitarbeiterAn = (bool)berichtParameter.Value("MitarbeiterAusgeblendete");
            var hideNegativeValues = (bool)berichtParameter.Value("HideNegativeValues");
            // Overwritten before use for every employee that has statistics for the following
            // year.
            DateTime datum = DateTime.Now;

            // Same ordering as the first report: organisation unit name, then FullName2.
            foreach (var ma in new ObservableCollection<Mitarbeiter>(mitarbeiterListe
                        .OrderBy(m => m.OrgUnit != null ? m.OrgUnit.Name : "").ThenBy(m => m.FullName2)))
            {
                if (!zeigeAusgeblendeteMitarbeiterAn && ma.AbsUser.AppVisible == false)
                    continue;
                // Retirement is compared by year only, so anyone retiring in VerfallsYear or later
                // is kept; year 1900 is ignored.
                if (ma.RetirementDate != null && ma.RetirementDate.Value.Year != 1900 && ma.RetirementDate.Value.Year < VerfallsYear)
                    continue;

                // The previous-year balance is taken at 31 December of VerfallsYear; an employee
                // without it gets no row.
                var statsPastYear = Facade.Instance.GetVacationYearStatisticsForUserWithID(ma.ID, VerfallsYear, new DateTime(VerfallsYear, 12, 31));
                if (statsPastYear == null) continue;

                var vorjahrResturlaub = statsPastYear.LeaveRemaining;
                // Used only to check that it exists and, in expiry mode, for its expiry month and
                // day.
                var statsNextYear = Facade.Instance.GetVacationYearStatisticsForUserWithID(ma.ID, VerfallsYear + 1);
                

                string verfalldatum = "";
                object resturlaub = 0m;

                // Without statistics for the following year a row is still written, with the
                // message in place of a balance and an empty expiry column.
                if (statsNextYear == null)
                {
                    resturlaub = SuiteI18N.Res("ResturlaubZumJahrNochNichtAngelegt", lang);
                }
                else
                {
                    if (istVerfallsdatum == true)
                    {
                        if (statsNextYear.ExpiryDate != null)
                        {
                            // Keeps the expiry's month and day but places them in the year after
                            // VerfallsYear; an expiry of 31 March becomes 31 March of that year.
                            datum = new DateTime(VerfallsYear + 1, statsNextYear.ExpiryDate.Value.Month, statsNextYear.ExpiryDate.Value.Day);
                            verfalldatum = datum.ToString("d");
                        }
                        else
                        {
                            // Without an expiry date the cut-off is the end of the following year,
                            // and the expiry column stays empty.
                            datum = new DateTime(VerfallsYear + 1, 12, 31);
                        }
                    }
                    else
                    {
                        // In fixed-date mode the expiry column stays empty, and the cut-off may
                        // lie in any year.
                        datum = VerfallsFixDatum;
                    }
                    // Statistics for the cut-off's year, counted up to the cut-off. If they are
                    // missing the employee is dropped entirely, unlike the missing next-year case
                    // above, which still writes a row.
                    var stats = Facade.Instance.GetVacationYearStatisticsForUserWithID(ma.ID, datum.Year, datum);
                    if (stats == null)
                        continue;

                    if (istVerfallsdatum == true)
                    {
                        // Expiry mode: previous-year balance minus approved subtractions up to the
                        // due date.
                        resturlaub = vorjahrResturlaub - stats.LeaveSubstractionsApprovedUptoDueDate;
                    }
                    else
                    {
                        // Only fixed-date mode checks whether the cut-off lies past the expiry
                        // date.
                        if (stats.ExpiryDate != null)
                        {
                            if (datum > stats.ExpiryDate)
                            {
                                // Example: balance 10, expired 3, requested 1, approved up to due
                                // date 5 and approved 4 gives 10 - (3 + 1) - (5 - 4) = 5.
                                resturlaub = vorjahrResturlaub - (stats.ExpiredLeave + stats.LeaveSubtractionsRequested) - (stats.LeaveSubstractionsApprovedUptoDueDate - stats.LeaveSubtractionsApproved); //Danach den verfallenen Resturlaub abziehen 
                            }
                            else
                            {
                                // On or before the expiry date, the same formula as expiry mode
                                // applies.
                                resturlaub = vorjahrResturlaub - stats.LeaveSubstractionsApprovedUptoDueDate;
                            }
                        }
                        else
                        {
                            resturlaub = vorjahrResturlaub - stats.LeaveSubstractionsApprovedUptoDueDate;
                        }
                    }

                    // The cast holds because in this branch resturlaub was set only to decimal
                    // values.
                    if (hideNegativeValues && (decimal)resturlaub < 0m)
                        resturlaub = null;
                }

                var datenRow = datenTable.NewRow();
                datenRow["Mitarbeiter"] = ma.FullName2;
                datenRow["Personalnummer"] = ma.PersonnelNumber;
                // Empty unless expiry mode found an expiry date.
                datenRow["Verfalsdatum"] = verfalldatum;
                datenRow["ResturlaubAusVorjahr"] = vorjahrResturlaub;
                datenRow["Resturlaub"] = resturlaub;
                datenTable.Rows.Add(datenRow);
            }



            var metaRow = metadataTable.NewRow();
            foreach (var key in I18N.GetKeys())
                metaRow[key] = (string)I18N.Value(key);
            metaRow["Druckdatum"] = DateTime.Now;
            metaRow["Firma"] = AbteilungService.GetOrganisationName(0);
            var reportVersion = Evrolor.Common.VersionUtil.GetVersionMajorMinorBuild(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
            metaRow["Version"] = reportVersion;
            // The title and the balance header depend on the mode; the expiry-mode title takes
            // VerfallsYear as its argument.
            if (istVerfallsdatum == true)
            {
                metaRow["DocumentTitle"] = string.Format(SuiteI18N.Res("BerichtTyp.ResturlaubZumVerfallsdatum1", lang), VerfallsYear);
                metaRow["Resturlaub"] = SuiteI18N.Res("ResturlaubZumVerfallsdatum.ResturlaubZumVerfallsdatum", lang);
            }
            else
            {
                // In fixed-date mode the title and the balance header get the same formatted text,
                // built with the fixed date.
                metaRow["DocumentTitle"] = string.Format(SuiteI18N.Res("BerichtTyp.ResturlaubZumVerfallsdatum2", lang), VerfallsFixDatum.ToString("d"));
                metaRow["Resturlaub"] = string.Format(SuiteI18N.Res("BerichtTyp.ResturlaubZumVerfallsdatum2", lang), VerfallsFixDatum.ToString("d"));
            }
            metaRow["Produkt"] = "Evrolor Suite";
            metaRow["Mitarbeiter"] = SuiteI18N.Res("DialogBerichteLblMitarbeiter", lang);
            metaRow["Personalnummer"] = SuiteI18N.Res("DialogBerichtePersonalnummer", lang);
            // The header of the previous-year column is the label followed by VerfallsYear.
            metaRow["ResturlaubAusVorjahr"] = SuiteI18N.Res("ResturlaubZumVerfallsdatum.Resturlaub", lang) + " " + VerfallsYear.ToString();
            metaRow["Verfalsdatum"]= SuiteI18N.Res("ResturlaubZumVerfallsdatum.Verfalsdatum", lang);
            metadataTable.Rows.Add(metaRow);
            ds.Tables.Add(datenTable);
            ds.Tables.Add(metadataTable);
            // Registers the data and returns the report in the same way as the first report.
            bericht.Report.RegData("Data", ds);
            result.Add("report", bericht.Report);
            return result;
        }
    }
}
