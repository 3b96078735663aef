/*
 * Builds three Excel reports with ClosedXML for the support settings window and saves each to a
 * given path or, when the path is null, to a new temp-file path ending in .xlsx. One report lists
 * users that have no entry in the user-to-unit pairs and asks the facade to repair each of them.
 * Another lays out remaining leave per user and calendar year. The third walks each active user's
 * unlocked years and lists the years whose carried-over leave differs from the previous year's
 * remaining leave. All three share one sheet layout: organisation name, print time and title in
 * column 1 of rows 1 to 4, a narrow spacer in row 5, the header in row 6 and data below it, with
 * borders coloured from the window's DataGridCellBorderBrush resource; the button handler closes
 * the window, runs the remaining-leave export into a timestamped file and logs any exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ClosedXML.Excel;
using Evrolor.Common;
using Evrolor.Common.WPF;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;

namespace QuavaTor
{
    public partial class WndSupportEinstellungen
    {
        /// <summary>
        /// Returns the path written. Collects each user with a nonzero ID whose ID is the key of no
        /// user-unit pair, records the name with the ID and a deleted marker, and calls the facade
        /// repair for that user inside the same loop, so the sheet shows the state read before the
        /// repairs ran.
        /// </summary>
        public string FehlerInOrganisationalUnit_has_User_InExcelFormat(string filename)
        {

            List<User> alluser = QuavaTor.Businnes.Facade.Instance.GetAllUsersFromSQL();
            List<KeyValuePair<long, int>> userHasUnit = QuavaTor.Businnes.Facade.Instance.GetAllUserHasUnitFromSQL();
            // ID 0 is left out of the check, so it never appears in the report and is never passed
            // to the repair call.
            List<User> users = alluser.FindAll(m => m.ID != 0);
            // Header is the 1-based row of the column titles; count * c = 3 gives the last data
            // column, and d counts the users reported.
            int Header = 6;
            int c = 3;
            int d = 0;
            int count = 1;

            if (filename == null)
                filename = Path.GetTempFileName() + ".xlsx";

            string worksheetname = "Fehler";
            var errorList = new List<KeyValuePair<string, string>>();
            foreach (User user in users)
            {
                // The pair key holds the user ID as a long; this scans the whole pair list once
                // per user.
                if (!userHasUnit.Any(h => h.Key == (long)user.ID))
                {
                    // Deleted users get the text gelöscht in column 2; the others get null, which
                    // leaves that cell empty.
                    if (user.IsDeleted)
                        errorList.Add(new KeyValuePair<string, string>(string.Format("{0}", user.FullName + " (" + user.ID.ToString()+")"), "gelöscht"));
                    else
                        errorList.Add(new KeyValuePair<string, string>(string.Format("{0}", user.FullName + " (" + user.ID.ToString() + ")"), null));
                    // The repair runs while the report is still being collected, so an exception
                    // here ends the method before any workbook is saved.
                    QuavaTor.Businnes.Facade.Instance.FixErrorInOrganisationalUnit_has_User((long)user.ID);
                    d++;
                }
            }


            var wb = new XLWorkbook();
            var ws = wb.Worksheets.Add(worksheetname);
            ws.Column(1).Width = 30;
            ws.Columns(2, count * c).Width = 24;
            ws.Column(c).Width = 20;

            // Rows 1 to 4 hold the title lines at height 20, and row 5 is an 8-point spacer
            // between them and the header in row 6.
            ws.Rows(1, Header - 2).Height = 20;
            ws.Row(Header - 1).Height = 8;
            ws.Rows(Header, d + Header - 1).Height = 18;

            ws.PageSetup.PageOrientation = XLPageOrientation.Portrait;
            ws.PageSetup.PaperSize = XLPaperSize.A4Paper;

            ws.PageSetup.Margins.Top = 0.6;
            ws.PageSetup.Margins.Bottom = 0.25;
            ws.PageSetup.Margins.Left = 0.1;
            ws.PageSetup.Margins.Right = 0.1;
            ws.PageSetup.Margins.Footer = 0;
            ws.PageSetup.Margins.Header = 0;
            ws.PageSetup.CenterHorizontally = false;
            ws.PageSetup.CenterVertically = false;

            // Styles column 1 of rows 1 to 4, the cells that receive the title lines further down.
            for (int row = 1; row < (Header - 1); row++)
            {
                IXLRange r5 = ws.Range(ws.Cell(row, 1).Address, ws.Cell(row, 1).Address);
                r5.Style.Font.SetFontSize(11);
                r5.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                r5.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                r5.Style.Font.Bold = false;
            }

            //data export rows
            var borderColor = ((Color)this.FindResource("DataGridCellBorderBrush")).ToString();
            // FindResource throws when the key is not found; the Color's ToString gives a
            // #AARRGGBB string, which XLColor.FromHtml parses back for the borders.
            var borderXlColor = XLColor.FromHtml(borderColor);

            // Borders the header row plus d data rows across columns 1 to 3; with d = 2 that is
            // rows 6 to 8.
            var range1 = ws.Range(ws.Cell(Header, 1).Address, ws.Cell(d + Header, count * c).Address);
            range1.Style.Font.SetFontSize(10);
            range1.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
            //data grid border
            range1.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
            range1.Style.Border.LeftBorderColor = borderXlColor;
            range1.Style.Border.RightBorder = XLBorderStyleValues.Thin;
            range1.Style.Border.RightBorderColor = borderXlColor;
            range1.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
            range1.Style.Border.InsideBorderColor = borderXlColor;
            range1.Style.Border.TopBorder = XLBorderStyleValues.Thin;
            range1.Style.Border.TopBorderColor = borderXlColor;
            range1.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
            range1.Style.Border.BottomBorderColor = borderXlColor;

            var range3 = ws.Range(ws.Cell(Header, 2).Address, ws.Cell(Header, count * c).Address);
            range3.Style.Font.SetFontSize(10);
            range3.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);


            var range2 = ws.Range(ws.Cell(Header, 1).Address, ws.Cell(d + Header , 1).Address);
            range2.Style.Font.SetFontSize(10);
            range2.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
            range2.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

            //header export row
            ws.Cell(1, 1).Value = QuavaTor.Businnes.Facade.Instance.GetOrganisationName();
            ws.Cell(2, 1).Value = String.Format("Druckdatum, {0:dd.MM.yyyy HH:mm}", DateTime.Now);
            ws.Cell(3, 1).Value = "Fehler OrganisationalUnit_has_User Tabelle";

            // Headers
            ws.Cell(Header, 1).Value = SuiteI18N.Res("DialogMitarbeiterInformationenBoxMitarbeiter");
            // Column 2 flags deleted users; column 3 has no title and receives the fixed word
            // Fehler on every data row.
            ws.Cell(Header, 2).Value = "Hat es gelöscht?";
            ws.Cell(Header, 3).Value = null;
            // Data starts one row below the header, in the same order in which errorList was
            // filled.
            int dataRow = Header + 1;
            foreach (var error in errorList)
            {
                ws.Cell(dataRow, 1).Value = error.Key;
                ws.Cell(dataRow, 2).Value = error.Value;
                ws.Cell(dataRow, 3).Value = "Fehler";
                dataRow++;
            }
            // With nothing found, the message lands in row 7, just below the bordered header row.
            if (d == 0)
            {
                ws.Cell(dataRow, 1).Value = "Es gibt keine Fehler";
            }

            // Save
            wb.SaveAs(filename);

            // Returns the path actually written, which differs from the argument when the argument
            // was null.
            return filename;
        }

        /// <summary>
        /// Writes one row per employee with a nonzero ID, sorted by the Mitarbeiter comparer: the
        /// name with ID in column 1, the leave rule value from GetUrlaubsDaten in column 2, and the
        /// remaining leave of each year in the columns after it. Returns the saved path.
        /// </summary>
        public string GeRestUrlaubt_InExcelFormat(string filename)
        {

            List<Mitarbeiter> users = QuavaTor.Businnes.Facade.Instance.GetAllMitarbeiters();
            users = users.FindAll(m => m.ID != 0);
            // A fresh Mitarbeiter instance serves as the IComparer, so the sort order is whatever
            // its Compare method defines.
            IComparer<Mitarbeiter> comparer = new Mitarbeiter();
            users.Sort(comparer);

            var years = QuavaTor.Businnes.Facade.Instance.GetCalendarEntriesYearsList();
            // Maps each calendar year to its zero-based position in years. A year's column is that
            // position + c + 2, so years 2022, 2023 and 2024 land in columns 3, 4 and 5. Add
            // throws on a repeated year.
            Dictionary<int, int> yearsHtable = new Dictionary<int, int>();
            int tempYear = 0;
            foreach (int y in years)
            {
                yearsHtable.Add(y, tempYear);
                tempYear++;
            }

            int Header = 6;
            // count covers the year columns plus the rule column, and (count * c) + 1 is the last
            // year column; for example, 3 years give column 5.
            int count = years.Count + 1;
            int numberOfUsers = users.Count;
            int c = 1;

            if (filename == null)
                filename = Path.GetTempFileName() + ".xlsx";

            string worksheetname = "RestUrlaub";

            var wb = new XLWorkbook();
            var ws = wb.Worksheets.Add(worksheetname);
            ws.Column(1).Width = 30;
            ws.Columns(2, (count * c) + 1).Width = 7;

            ws.Rows(1, Header - 2).Height = 20;
            ws.Row(Header - 1).Height = 8;
            ws.Rows(Header, numberOfUsers + Header - 1).Height = 18;

            ws.PageSetup.PageOrientation = XLPageOrientation.Landscape;
            ws.PageSetup.PaperSize = XLPaperSize.A4Paper;

            ws.PageSetup.Margins.Top = 0.6;
            ws.PageSetup.Margins.Bottom = 0.25;
            ws.PageSetup.Margins.Left = 0.1;
            ws.PageSetup.Margins.Right = 0.1;
            ws.PageSetup.Margins.Footer = 0;
            ws.PageSetup.Margins.Header = 0;
            ws.PageSetup.CenterHorizontally = false;
            ws.PageSetup.CenterVertically = false;

            for (int row = 1; row < (Header - 1); row++)
            {
                IXLRange r5 = ws.Range(ws.Cell(row, 1).Address, ws.Cell(row, 1).Address);
                r5.Style.Font.SetFontSize(11);
                r5.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                r5.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                r5.Style.Font.Bold = false;
            }

            //data export rows
            var borderColor = ((Color)this.FindResource("DataGridCellBorderBrush")).ToString();
            var borderXlColor = XLColor.FromHtml(borderColor);

            // Borders the header row and one row per user, from column 1 through the last year
            // column.
            var range1 = ws.Range(ws.Cell(Header, 1).Address, ws.Cell(numberOfUsers + Header, (count * c) + 1).Address);
            range1.Style.Font.SetFontSize(10);
            range1.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
            //data grid border
            range1.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
            range1.Style.Border.LeftBorderColor = borderXlColor;
            range1.Style.Border.RightBorder = XLBorderStyleValues.Thin;
            range1.Style.Border.RightBorderColor = borderXlColor;
            range1.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
            range1.Style.Border.InsideBorderColor = borderXlColor;
            range1.Style.Border.TopBorder = XLBorderStyleValues.Thin;
            range1.Style.Border.TopBorderColor = borderXlColor;
            range1.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
            range1.Style.Border.BottomBorderColor = borderXlColor;

            var range2 = ws.Range(ws.Cell(Header, c * 2).Address, ws.Cell(Header, (c * count) + 2).Address);
            range2.Style.Font.SetFontSize(10);
            range2.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
            range2.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

            var range3 = ws.Range(ws.Cell(Header, 1).Address, ws.Cell(numberOfUsers + Header, 1).Address);
            range3.Style.Font.SetFontSize(10);
            range3.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
            range3.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

            //header export row
            ws.Cell(1, 1).Value = QuavaTor.Businnes.Facade.Instance.GetOrganisationName();
            ws.Cell(2, 1).Value = String.Format("Druckdatum, {0:dd.MM.yyyy HH:mm}", DateTime.Now);
            ws.Cell(3, 1).Value = "Urlaubsdaten, Resturlaub";
            // The global annual-leave rule setting picks the label: 1 means working days per week,
            // 2 means working hours per week, and any other value, including null, means a fixed
            // number of days. GetUrlaubsDaten reads the same setting for each user.
            string globalDefaultRule = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.RULE_DEFAULT_ANNUAL_LEAVE.Description());
            string globalDefaultRuleLabel;
            if (globalDefaultRule == "1")
            {
                globalDefaultRuleLabel = "Anzahl der Arbeitstage pro Woche";
            }
            else if (globalDefaultRule == "2")
            {
                globalDefaultRuleLabel = "Anzahl der Arbeitsstunden pro Woche";
            }
            else
            {
                globalDefaultRuleLabel = "Feste Anzahl von Tagen";
            }
            ws.Cell(4, 1).Value = "Jahresurlaub Berechnung, " + globalDefaultRuleLabel;
            // Column 2 of the header row takes the value of defaultValue as the title of the rule
            // column.
            ws.Range(ws.Cell(Header, 2).Address, ws.Cell(Header, 2).Address).Value = defaultValue;

            // yearFromCounter starts at 2, so the first year's title goes to column ((2 - 1) * c)
            // + 2 = 3, matching the data column for position 0, which is 0 + c + 2.
            int yearFromCounter = 2;
            // Urlaub
            foreach (int y in years)
            {
                int start1 = ((yearFromCounter - 1) * c) + 2;
                int stop1 = ((yearFromCounter - 1) * c) + c + 1;
                var mearged = ws.Range(ws.Cell(Header, start1).Address, ws.Cell(Header, stop1).Address);
                // Locked years are written as text in parentheses, such as (2022); open years are
                // written as numbers.
                if (QuavaTor.Businnes.Facade.Instance.IsLockedYear(y))
                {
                    mearged.Value = "(" + y.ToString() + ")";

                }
                else
                {
                    mearged.Value = y;
                }

                // With c = 1, start and stop are the same column, so each merge spans a single
                // cell.
                mearged.Merge();
                yearFromCounter++;
            }
            // Headers
            int nameRow = Header + 1;
            // Names are written in a separate pass over the same sorted list, so row n belongs to
            // the same user in both passes.
            foreach (var user in users)
            {
                ws.Cell(nameRow, 1).Value = ((User)user).FullName + " (" + user.ID.ToString() + ")";
                nameRow++;
            }

            // Data
            int exportRow = Header + 1;
            foreach (var user in users)
            {
                // Only the years the user has entries for are filled; the row's other year cells
                // stay empty.
                var yearLisr = QuavaTor.Businnes.Facade.Instance.GetUsersYearsList(user.ID);
                var valueRule = GetUrlaubsDaten(user.ID);
                ws.Range(ws.Cell(exportRow, 2).Address, ws.Cell(exportRow, 2).Address).Value = valueRule;
                foreach (int i in yearLisr)
                {
                    int days;
                    // TryGetValue sets days to the year's column position taken from yearsHtable.
                    yearsHtable.TryGetValue(i, out days);
                    var vys = QuavaTor.Businnes.Facade.Instance.GetVacationYearStatisticsForUserWithID(user.ID, i);
                    // The statistics object is cast to VacationYearStatistics to read
                    // LeaveRemaining, which costs one facade call per user and year.
                    ws.Cell(exportRow, days + c + 2).Value = ((EvroLor.AbsenceManagement.VacationYearStatistics)vys).LeaveRemaining;
                }
                exportRow++;
            }

            // Save
            wb.SaveAs(filename);

            return filename;
        }
        /// <summary>
        /// Checks carry-over consistency. For each active employee, it compares each unlocked
        /// year's CarriedLeave with the LeaveRemaining of the unlocked year handled just before it,
        /// and writes one bordered row per mismatch with the name, the year, the earlier remaining
        /// value (Berechent) and the stored carry (Gespeichert). A last line gives the number of
        /// mismatches. This export reads through MitarbeiterService rather than the facade.
        /// </summary>
        public string RestUrlaubPruefung(string filename)
        {
            var users = QuavaTor.Businnes.Facade.Instance.GetAllMitarbeiters();
            users = users.FindAll(m => m.ID != 0);
            IComparer<Mitarbeiter> comparer = new Mitarbeiter();
            users.Sort(comparer);

            int Header = 6;
            // count = 4 columns: name, year, calculated value and stored value.
            int count = 4;
            int c = 1;

            if (filename == null)
                filename = Path.GetTempFileName() + ".xlsx";

            string worksheetname = "RestUrlaub";

            var wb = new XLWorkbook();
            var ws = wb.Worksheets.Add(worksheetname);
            ws.Column(1).Width = 30;
            ws.Columns(2, (count * c) + 1).Width = 10;

            ws.Rows(1, Header - 2).Height = 20;
            ws.Row(Header - 1).Height = 8;
            // Only the title rows get heights here; each mismatch row is sized when it is written.
            ws.PageSetup.PageOrientation = XLPageOrientation.Portrait;
            ws.PageSetup.PaperSize = XLPaperSize.A4Paper;

            ws.PageSetup.Margins.Top = 0.6;
            ws.PageSetup.Margins.Bottom = 0.25;
            ws.PageSetup.Margins.Left = 0.1;
            ws.PageSetup.Margins.Right = 0.1;
            ws.PageSetup.Margins.Footer = 0;
            ws.PageSetup.Margins.Header = 0;
            ws.PageSetup.CenterHorizontally = false;
            ws.PageSetup.CenterVertically = false;

            for (int row = 1; row < (Header - 1); row++)
            {
                IXLRange r5 = ws.Range(ws.Cell(row, 1).Address, ws.Cell(row, 1).Address);
                r5.Style.Font.SetFontSize(11);
                r5.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                r5.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                r5.Style.Font.Bold = false;
            }

            //data export rows
            var borderColor = ((Color)this.FindResource("DataGridCellBorderBrush")).ToString();
            var borderXlColor = XLColor.FromHtml(borderColor);


            var range2 = ws.Range(ws.Cell(Header, c * 2).Address, ws.Cell(Header, (c * count) + 2).Address);
            range2.Style.Font.SetFontSize(10);
            range2.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
            range2.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

            // Only the header row, columns 1 to 4, is bordered up front; data rows get their
            // borders one at a time as they are written.
            var range3 = ws.Range(ws.Cell(Header, 1).Address, ws.Cell(Header, 4).Address);
            range3.Style.Font.SetFontSize(10);
            range3.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
            //data grid border
            range3.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
            range3.Style.Border.LeftBorderColor = borderXlColor;
            range3.Style.Border.RightBorder = XLBorderStyleValues.Thin;
            range3.Style.Border.RightBorderColor = borderXlColor;
            range3.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
            range3.Style.Border.InsideBorderColor = borderXlColor;
            range3.Style.Border.TopBorder = XLBorderStyleValues.Thin;
            range3.Style.Border.TopBorderColor = borderXlColor;
            range3.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
            range3.Style.Border.BottomBorderColor = borderXlColor;



            //header export row
            ws.Cell(1, 1).Value = QuavaTor.Businnes.Facade.Instance.GetOrganisationName();
            ws.Cell(2, 1).Value = String.Format("Druckdatum, {0:dd.MM.yyyy HH:mm}", DateTime.Now);
            ws.Cell(3, 1).Value = "Urlaubsdaten, Resturlaub";
            string globalDefaultRule = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.RULE_DEFAULT_ANNUAL_LEAVE.Description());
            string globalDefaultRuleLabel;
            if (globalDefaultRule == "1")
            {
                globalDefaultRuleLabel = "Anzahl der Arbeitstage pro Woche";
            }
            else if (globalDefaultRule == "2")
            {
                globalDefaultRuleLabel = "Anzahl der Arbeitsstunden pro Woche";
            }
            else
            {
                globalDefaultRuleLabel = "Feste Anzahl von Tagen";
            }
            ws.Cell(4, 1).Value = "Jahresurlaub Berechnung, " + globalDefaultRuleLabel;

            ws.Cell(Header, 1).Value = "MitarbeiterName (Id)";
            ws.Cell(Header, 2).Value = "Jahr";
            ws.Cell(Header, 3).Value = "Berechent";
            ws.Cell(Header, 4).Value = "Gespeichert";
            VacationYearStatisticsVM vac = null;
            decimal leftovervision = 0;
            // tmpForNonCouse stays 0 until the user's first unlocked year is seen and then holds
            // that year. leftovervision carries the LeaveRemaining of the previous unlocked year.
            // erroNumbbers counts mismatch rows and sets the position of the next one.
            int tmpForNonCouse = 0;
            int erroNumbbers = 0;
            foreach (var user in users)
            {
                // Inactive users are skipped entirely.
                if (((User)user).IsActive)
                {
                    var yearLisr = QuavaTor.Businnes.Service.MitarbeiterService.GetUsersYearsList(user.ID);
                    // Reset for each user, so the first unlocked year of each user only seeds
                    // leftovervision and is never compared.
                    tmpForNonCouse = 0;
                    foreach (int year in yearLisr)
                    {
                        // Locked years are neither compared nor used to update leftovervision, so
                        // the comparison bridges over them to the last unlocked year.
                        if (!QuavaTor.Businnes.Service.MitarbeiterService.IsLockedYear(year))
                        {
                            if (tmpForNonCouse == 0)
                            {
                                leftovervision = ((EvroLor.AbsenceManagement.VacationYearStatistics)QuavaTor.Businnes.Service.MitarbeiterService.GetVacationYearStatisticsForUserWithID(user.ID, year)).LeaveRemaining;
                                tmpForNonCouse = year;
                            }
                            else
                            {

                                vac = QuavaTor.Businnes.Service.MitarbeiterService.GetVacationYearStatisticsForUserWithID(user.ID, year);
                                // A year is compared only when year - 1 is also in the user's
                                // list. Example: 2022 with 5 remaining and 2023 with 4 carried
                                // gives a row reading 2023, 5, 4. If 2022 is absent from the list,
                                // 2023 is not checked but still updates leftovervision.
                                if (yearLisr.Exists(y => y == (year - 1)) && vac.CarriedLeave != leftovervision)
                                {
                                    // Mismatch rows follow the header directly: the first goes in
                                    // row 7, the next in row 8.
                                    int currentrow = Header + erroNumbbers + 1;
                                    ws.Row(Header + erroNumbbers + 1).Height = 18;
                                    var r1 = ws.Range(ws.Cell(currentrow, 1).Address, ws.Cell(currentrow, 4).Address);
                                    r1.Style.Font.SetFontSize(10);
                                    r1.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                    //data grid border
                                    r1.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                                    r1.Style.Border.LeftBorderColor = borderXlColor;
                                    r1.Style.Border.RightBorder = XLBorderStyleValues.Thin;
                                    r1.Style.Border.RightBorderColor = borderXlColor;
                                    r1.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                                    r1.Style.Border.InsideBorderColor = borderXlColor;
                                    r1.Style.Border.TopBorder = XLBorderStyleValues.Thin;
                                    r1.Style.Border.TopBorderColor = borderXlColor;
                                    r1.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                                    r1.Style.Border.BottomBorderColor = borderXlColor;

                                    ws.Cell(currentrow, 1).Value = ((User)user).FullName + "(" + user.ID.ToString() + ")";
                                    ws.Cell(currentrow, 2).Value = year;
                                    ws.Cell(currentrow, 3).Value = leftovervision;
                                    ws.Cell(currentrow, 4).Value = vac.CarriedLeave;
                                    erroNumbbers++;
                                }
                                // Updated whether or not the year matched, so each comparison uses
                                // the year handled just before it.
                                leftovervision = ((EvroLor.AbsenceManagement.VacationYearStatistics)vac).LeaveRemaining;
                            }
                        }
                    }
                }
            }
            // Written in the row after the last mismatch, which is row 7 when there are none.
            ws.Cell(Header + erroNumbbers + 1, 1).Value = "Anzahl der Unregelmäßigkeiten:" + erroNumbbers.ToString();
            wb.SaveAs(filename);

            return filename;
        }

        /// <summary>
        /// Returns the per-user leave rule value shown in column 2 of the remaining-leave sheet,
        /// chosen by the same global rule as that sheet's title: a string for rules 1 and 2, and a
        /// decimal otherwise.
        /// </summary>
        private object GetUrlaubsDaten(UInt64 userId)
        {
            object result;
            decimal annual;
            int anual;

            decimal annual2;
            int anual2;

            decimal annual3;

            string globalDefaultRule = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.RULE_DEFAULT_ANNUAL_LEAVE.Description());
            int anual1;
            // Using en-US after commas are swapped for dots lets settings such as 24,5 and 24.5
            // both parse as 24.5.
            CultureInfo culture = new CultureInfo("en-US");


            if (globalDefaultRule == "1")
            {
                // If the setting is missing, Replace on null throws; that exception or a format
                // error falls back to the facade's default annual leave for the user.
                try
                {
                    annual = Convert.ToDecimal(QuavaTor.Businnes.Facade.Instance.GetUserSettings(userId, UserSettingsEnum.WEEKLY_DAYS).Replace(",", "."), culture);

                }
                catch
                {
                    annual = QuavaTor.Businnes.Facade.Instance.GetDefaultAnnualLeave(userId);
                }

                // Working days per week default to 5 when the setting is not an integer.
                if (Int32.TryParse(QuavaTor.Businnes.Facade.Instance.GetUserSettings(userId, UserSettingsEnum.WORK_DAYS), out anual1))
                {
                    anual = anual1;
                }
                else
                {
                    anual = 5;
                }
                // decimal.ToString uses the current culture, so with WEEKLY_DAYS 24.5 and
                // WORK_DAYS 5, a German culture gives 24,5; 5.
                result = annual.ToString() +"; "+ anual.ToString();
            }

            else if (globalDefaultRule == "2")
            {
                try
                {
                    annual2 = Convert.ToDecimal(QuavaTor.Businnes.Facade.Instance.GetUserSettings(userId, UserSettingsEnum.WEEKLY_DAYS).Replace(",", "."), culture);
                }
                catch
                {
                    annual2 = QuavaTor.Businnes.Facade.Instance.GetDefaultAnnualLeave(userId);
                }

                // The hours setting falls back to 40 when it is not an integer.
                if (Int32.TryParse(QuavaTor.Businnes.Facade.Instance.GetUserSettings(userId, UserSettingsEnum.WORK_HOURS), out anual1))
                {
                    anual2 = anual1;
                }
                else
                {
                    anual2 = 40;
                }
                result = annual2.ToString() + "; " + anual2.ToString();
            }
            else
            {
                try
                {
                    annual3 = Convert.ToDecimal(QuavaTor.Businnes.Facade.Instance.GetUserSettings(userId, UserSettingsEnum.WEEKLY_DAYS).Replace(",", "."), culture);
                }
                catch
                {
                    annual3 = QuavaTor.Businnes.Facade.Instance.GetDefaultAnnualLeave(userId);
                }

                // For the fixed-days rule, the decimal is returned as it is rather than as text.
                result = annual3;
            }
            return result;
        }
        private void btnExportRestUrlaubToExcel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The name is RestUrlaub_ followed by the current year, month, day, hour, minute
                // and second, separated by underscores.
                string filename = string.Format("RestUrlaub_{0:yyyy}_{0:MM}_{0:dd}_{0:HH}_{0:mm}_{0:ss}.xlsx", DateTime.Now);
                // The file goes into a vendor and product subfolder of the roaming ApplicationData
                // folder; CreateDirectory also creates any missing parent folders.
                string dir = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor", filename);
                string directory = Path.GetDirectoryName(dir);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // The window closes before the export runs under a wait cursor. The user sees no
                // message afterwards, and an error from any step is only logged.
                Close();
                using (new WaitCursor())
                {
                    dir = GeRestUrlaubt_InExcelFormat(dir);
                }

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
    }
}
