/*
 * Builds and reads Excel workbooks with ClosedXML for the support settings window.
 * GeVacationLimit_InExcelFormat writes a "JahresUrlaub" sheet with one row per employee and one
 * column per calendar year. ImportJahresUralub reads a sheet in that layout back and stores each
 * filled cell through Facade.Instance.SetAnnualLeave. Export and import depend on the same layout:
 * the defaultValue marker in column 2 of the header row, year headers from column 3 onward, locked
 * years in parentheses, and the employee ID in parentheses after the name.
 * UberstundenkontoMaximal_InExcelFormat writes a separate "Einstellungen" sheet of per-employee
 * overtime settings, and this file only writes that sheet.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using QuavaTor.Businnes;
using Evrolor.WPF.Controls;
using QuavaTor.Common;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using ClosedXML.Excel;
using EvroLor.Utils;

namespace QuavaTor
{
    public partial class WndSupportEinstellungen : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Exports the annual-leave table to filename and returns the same path. Rows 1 to 4 hold
        /// title lines, row 5 is a thin spacer, row 6 (x0) is the header, and each employee gets
        /// one row from row 7 down. Column 1 holds the name, column 2 the value from
        /// GetUrlaubsDaten, and columns 3 onward one calendar year each.
        /// </summary>
        public string GeVacationLimit_InExcelFormat(string filename)
        {
            var usersListOriginaly = Facade.Instance.GetAllMitarbeiters();

            // Employees with ID 0 are left out of the sheet.
            var usersList = usersListOriginaly.FindAll(m => m.ID != 0);

            // A Mitarbeiter instance serves as the comparer that orders the rows. The import reads
            // the ID from each row, so it does not depend on this order.
            var comparer = new Mitarbeiter();
            usersList.Sort(comparer);


            // Maps each year to its 0-based position in the list, and a year at position p goes
            // into column p + 3. For years 2022 and 2023 the map is {2022:0, 2023:1}, so 2023
            // lands in column 4. A year repeated in the list would make Add throw.
            var vacationYearsList = Facade.Instance.GetCalendarEntriesYearsList();
            var yearCoordinateDictionary = new Dictionary<int, int>();

            int j = 0;
            foreach (var year in vacationYearsList)
            {
                yearCoordinateDictionary.Add(year, j);
                j++;
            }



            // x0 is the header row. x counts the value columns, one per year plus column 2, and y
            // counts the employees. With multiplicator 1 every year takes exactly one column.
            int x0 = 6;

            int x = vacationYearsList.Count + 1;
            int y = usersList.Count;
            int multiplicator = 1;


            var sheetName = "JahresUrlaub";
            var workbook = new XLWorkbook();
            var worksheet = workbook.Worksheets.Add(sheetName);

            worksheet.Column(1).Width = 30;// name
            // With 3 years, x = 4, so columns 2 to 5 get width 7.
            worksheet.Columns(2, x * multiplicator + 1).Width = 7;// Годи вакаційних списків
            // Rows 1 to 4 carry the title lines, and row 5 is a narrow gap before the header.
            worksheet.Rows(1, x0 - 2).Height = 20;
            worksheet.Row(x0 - 1).Height = 8;
            worksheet.Rows(x0, y + x0 - 1).Height = 18;

            worksheet.PageSetup.PageOrientation = XLPageOrientation.Portrait;
            worksheet.PageSetup.PaperSize = XLPaperSize.A4Paper;
            worksheet.PageSetup.Margins.Top = 0.6;
            worksheet.PageSetup.Margins.Bottom = 0.25;
            worksheet.PageSetup.Margins.Left = 0.1;
            worksheet.PageSetup.Margins.Right = 0.1;
            worksheet.PageSetup.Margins.Footer = 0.0;
            worksheet.PageSetup.Margins.Header = 0.0;
            worksheet.PageSetup.CenterHorizontally = false;
            worksheet.PageSetup.CenterVertically = false;

            // Styles the four title cells A1 to A4 that are filled further down.
            for (int i = 1; i < x0 - 1; i++)
            {
                var range = worksheet.Range(worksheet.Cell(i, 1).Address, worksheet.Cell(i, 1).Address);
                range.Style.Font.FontSize = 11;
                range.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                range.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                range.Style.Font.Bold = false;
            }

            // The border colour comes from the window's WPF resource, so FindResource throws if
            // the key is missing. Color.ToString yields a #AARRGGBB string, which XLColor.FromHtml
            // converts.
            var resourceColor = (System.Windows.Media.Color)FindResource("DataGridCellBorderBrush");
            var releaseExportColor = XLColor.FromHtml(resourceColor.ToString());

            // Frames the whole table from the header row to the last employee row (y + x0), across
            // columns 1 to x + 1.
            var range0 = worksheet.Range(worksheet.Cell(x0, 1).Address, worksheet.Cell(y + x0, multiplicator * x + 1).Address);
            range0.Style.Font.FontSize = 10;
            range0.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

            range0.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
            range0.Style.Border.LeftBorderColor = (releaseExportColor);
            range0.Style.Border.RightBorder = XLBorderStyleValues.Thin;
            range0.Style.Border.RightBorderColor = (releaseExportColor);
            range0.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
            range0.Style.Border.InsideBorderColor = releaseExportColor;
            range0.Style.Border.TopBorder = XLBorderStyleValues.Thin;
            range0.Style.Border.TopBorderColor = releaseExportColor;
            range0.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
            range0.Style.Border.BottomBorderColor = releaseExportColor;

            // Centres the header cells from column 2 to one column past the last year.
            var range1 = worksheet.Range(worksheet.Cell(x0, 2).Address, worksheet.Cell(x0, x * multiplicator + 2).Address);
            range1.Style.Font.FontSize = 10;
            range1.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
            range1.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

            var range2 = worksheet.Range(worksheet.Cell(x0, 1).Address, worksheet.Cell(y + x0, 1).Address);
            range2.Style.Font.FontSize = 10;
            range2.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
            range2.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

            worksheet.Cell(1, 1).Value = Facade.Instance.GetOrganisationName();
            worksheet.Cell(2, 1).Value = "Druckdatum, " + string.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now);
            worksheet.Cell(3, 1).Value = "Urlaubsdaten, Jahresurlaub";



            // The global calculation mode is printed in row 4. "1" means working days per week,
            // "2" means working hours per week, and any other value falls to a fixed number of
            // days.
            var berechnungParameter = Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.JahresUrlaubBerechnungParameter.Description(), true);
            var name = "";
            if (berechnungParameter == "1")
            {
                name = "Anzahl der Arbeitstage pro Woche";
            }
            else if (berechnungParameter == "2")
            {
                name = "Anzahl der Arbeitsstunden pro Woche";
            }
            else
            {
                name = "Feste Anzahl von Tagen";
            }

            worksheet.Cell(4, 1).Value = "Jahresurlaub Berechnung, " + name;

            // ImportJahresUralub looks for the defaultValue marker in column 2 of rows 1 to 9 to
            // find the header row. The marker must therefore stay in column 2 and within those
            // rows.
            worksheet.Range(worksheet.Cell(x0, 2).Address, worksheet.Cell(x0, 2).Address).Value = defaultValue;


            // colCoord starts at 2, so the first year gets startCol = (2 - 1) * 1 + 2 = 3, which
            // matches the p + 3 columns of the data rows.
            var colCoord = 2;
            foreach (var year in vacationYearsList)
            {
                var startCol = (colCoord - 1) * multiplicator + 2;
                var endCol = (colCoord - 1) * multiplicator + multiplicator + 1;
                var range = worksheet.Range(worksheet.Cell(x0, startCol).Address, worksheet.Cell(x0, endCol).Address);
                // Locked years are written as text in parentheses, such as "(2021)". The import
                // strips the parentheses before parsing, so both forms read back as a year.
                if (Facade.Instance.IsLockedYear(year))
                {
                    range.Value = "(" + year.ToString() + ")";
                }
                else
                {
                    range.Value = year;
                }

                // With multiplicator 1 the merged range is a single cell.
                range.Merge();
                colCoord++;
            }


            // Each name is written with the ID in parentheses, such as "Name (42)". The import
            // takes the ID from between the first '(' and the first ')' of this cell.
            int a = x0 + 1;
            foreach (var user in usersList)
            {
                worksheet.Cell(a, 1).Value = user.FullName + " (" + user.ID + ")";
                a++;
            }

            // Makes a second pass over the same sorted list, so row k lines up with the name
            // written in row a above.
            int k = x0 + 1;

            foreach (var user in usersList)
            {
                // Only years the employee has entries for get a cell. Other year columns in the
                // row stay empty, and the import skips empty cells.
                var yearsList = Facade.Instance.GetUsersYearsList(user.ID);

                // The import never reads this column 2 value.
                var annualLeaveForDefaultContract = GetUrlaubsDaten(user.ID);

                worksheet.Range(worksheet.Cell(k, 2).Address, worksheet.Cell(k, 2).Address).Value = annualLeaveForDefaultContract;


                foreach (var year in yearsList)
                {
                    int yCoord;
                    // The column is the year's position plus 3, which matches the header written
                    // above.
                    yearCoordinateDictionary.TryGetValue(year, out yCoord);

                    VacationYearStatisticsVM statistics = Facade.Instance.GetVacationYearStatisticsForUserWithID(user.ID, year);
                    worksheet.Cell(k, yCoord + 3).Value = statistics.AnnualLeave;
                    yCoord++;
                }

                k++;
            }

            workbook.SaveAs(filename);

            return filename;
        }

        /// <summary>
        /// Reads a sheet in the layout written by GeVacationLimit_InExcelFormat and stores each
        /// non-empty year cell as that employee's annual leave for that year. A check that fails
        /// before any write shows a message box and returns. Any exception is caught at the end and
        /// its message shown, and values stored before it stay stored, because each cell is saved
        /// in its own call.
        /// </summary>
        private void ImportJahresUralub(string fileName)
        {
            bool everythingIsOk;
            string errorMessage = string.Empty;

            int row1 = 1;

            decimal annualLeaveValue;

            // Maps column offset k (0 for column 3) to the year read from that header cell.
            var yearCoordinateDictionary = new Dictionary<int, int>();

            var wasSomethingSucceed = false;


            try
            {

                // Opening a file that is not a valid workbook throws, which lands in the catch
                // block.
                errorMessage = "Die Datei ist vom falschen Typ";
                var workbook = new XLWorkbook(fileName);


                errorMessage = "Entsprechende Worksheet existiert nicht.";
                var worksheet = workbook.Worksheet("JahresUrlaub");

                if (worksheet is null)
                {
                    MessageBox.Show(errorMessage, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                everythingIsOk = false;

                IXLRow row;
                IXLCell cell;
                string text;

                // Searches rows 1 to 9 for the marker in column 2. The export places it in row 6,
                // and the first match is taken as the header row.
                for (int i = 1; i < 10; i++)
                {
                    row = worksheet.Row(i);
                    if(!row.IsEmpty())
                    {
                        cell = row.Cell(2);
                        text = cell.GetValue<string>();
                        if (text == defaultValue)
                        {
                            row1 = i;
                            everythingIsOk = true;
                            break;
                        }
                    }
                }


                if (!everythingIsOk)
                {
                    errorMessage = "Die Datei ist falsch.";
                    MessageBox.Show(errorMessage, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }



                // Checks only the first year header in column 3. After any surrounding parentheses
                // are removed, it must parse as an integer from 1 to 3000. If the cell is empty,
                // Substring(0, 1) throws into the catch block.
                row = worksheet.Row(row1);
                if (!row.IsEmpty())
                {
                    cell = row.Cell(3);
                    text = cell.GetValue<string>();

                    if (text.Substring(0, 1) == "(")
                    {
                        // Drops the first and last characters, so "(2021)" becomes "2021".
                        text = text.Substring(1, text.Length - 2);
                    }

                    int year;
                    bool isYear = int.TryParse(text, out year);
                    if (!isYear)
                    {
                        errorMessage = "Die Daten sind falsch.";
                        MessageBox.Show(errorMessage, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }


                    if (year < 1 || year > 3000)
                    {
                        errorMessage = "Die Daten sind falsch.";
                        MessageBox.Show(errorMessage, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                }
                else
                {
                    errorMessage = "Die Datei ist leer.";
                    MessageBox.Show(errorMessage, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                }


                // Collects year headers from column 3 rightward until the first empty cell. For
                // example, "2022" in column C and "(2023)" in column D give {0:2022, 1:2023}. A
                // non-numeric header stops the import before anything is saved.
                int k = 0;
                row = worksheet.Row(row1);
                cell = row.Cell(k + 3);

                do
                {
                    text = cell.GetValue<string>();

                    if (text.Substring(0, 1) == "(")
                    {
                        text = text.Substring(1, text.Length - 2);
                    }

                    int year;
                    bool isYear = int.TryParse(text, out year);
                    if (!isYear)
                    {
                        errorMessage = "Die Daten sind falsch.";
                        MessageBox.Show(errorMessage, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }


                    yearCoordinateDictionary.Add(k, year);

                    k++;
                    cell = row.Cell(k + 3);
                }
                while (!cell.IsEmpty());



                // Data rows follow directly under the header. Reading stops at the first fully
                // empty row, so a blank row inside the table ends the import there.
                k = 1;
                row = worksheet.Row(row1 + k);
                while (!row.IsEmpty())
                {
                    var column = 2;
                    cell = row.Cell(1);
                    text = cell.GetValue<string>();
                    // The ID is the text between the first '(' and the first ')' in column 1. If
                    // there are no parentheses, or the text is not a number, Substring or
                    // ulong.Parse throws into the catch block.
                    var i = text.IndexOf('(');
                    var j = text.IndexOf(')');
                    text = text.Substring(i + 1, j - i - 1);
                    ulong userID = ulong.Parse(text);

                    // column starts at 2 and is raised before each use. The first year is
                    // therefore read from column 3, and column 2 is never read.
                    foreach (var y in yearCoordinateDictionary.Keys)
                    {
                        column++;
                        int year;
                        yearCoordinateDictionary.TryGetValue(y, out year);

                        cell = row.Cell(column);

                        // An empty cell leaves that year unchanged. A filled cell must convert to
                        // decimal, or GetValue throws.
                        if (!cell.IsEmpty())
                        {
                            annualLeaveValue = cell.GetValue<decimal>();
                            Facade.Instance.SetAnnualLeave(userID, year, annualLeaveValue, false);
                            wasSomethingSucceed = true;
                        }
                       
                    }
                    k++;
                    row = worksheet.Row(row1 + k);
                }


            }
            catch (Exception ex)
            {
                // wasSomethingSucceed records that at least one value was saved before the
                // failure.
                if (wasSomethingSucceed)
                {
                    errorMessage = "Die Daten sind falsch. Daten haben teilweise gespeichert.";
                }

                MessageBox.Show(ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// Exports per-employee overtime settings to an "Einstellungen" sheet and returns the path
        /// actually written. If filename is null, a new temporary name with ".xlsx" appended is
        /// used, so callers must take the returned path.
        /// </summary>
        public string UberstundenkontoMaximal_InExcelFormat(string filename)
        {
            var usersListOriginaly = Facade.Instance.GetAllMitarbeiters();

            var usersList = usersListOriginaly.FindAll(m => m.ID != 0);

            // When the sbtUberstundenMaximalAusgeblendete switch is on, only employees whose
            // AbsUser.AppVisible is true are listed.
            if (sbtUberstundenMaximalAusgeblendete.Value)
            {
                usersList = usersList.FindAll(m => m.AbsUser.AppVisible);
            }

            var comparer = new Mitarbeiter();
            usersList.Sort(comparer);



            // There are six fixed columns (d): name, account maximum, monthly maximum, expiry,
            // minus-hours offsetting and the inactive-since note. x is the number of employee
            // rows.
            int x0 = 6;
            int d = 6;
            int x = usersList.Count;

            int multiplicator = 1;

            // Path.GetTempFileName creates an empty file under the name it returns. The workbook
            // is saved to that name plus ".xlsx", which is a separate file.
            if (filename == null) filename = Path.GetTempFileName() + ".xlsx";

            var sheetName = "Einstellungen";
            var workbook = new XLWorkbook();
            var worksheet = workbook.Worksheets.Add(sheetName);

            worksheet.Column(1).Width = 30;
            // Columns 2 to 6 get width 24, and the next line narrows column 6 to 20.
            worksheet.Columns(2, d * multiplicator).Width = 24;
            worksheet.Column(d).Width = 20;// мітка aktiv S.. aus
            worksheet.Rows(1, x0 - 2).Height = 20;
            worksheet.Row(x0 - 1).Height = 8;
            worksheet.Rows(x0, x + x0 - 1).Height = 18;

            worksheet.PageSetup.PageOrientation = XLPageOrientation.Portrait;
            worksheet.PageSetup.PaperSize = XLPaperSize.A4Paper;
            worksheet.PageSetup.Margins.Top = 0.6;
            worksheet.PageSetup.Margins.Bottom = 0.25;
            worksheet.PageSetup.Margins.Left = 0.1;
            worksheet.PageSetup.Margins.Right = 0.1;
            worksheet.PageSetup.Margins.Footer = 0.0;
            worksheet.PageSetup.Margins.Header = 0.0;
            worksheet.PageSetup.CenterHorizontally = false;
            worksheet.PageSetup.CenterVertically = false;

            for (int i = 1; i < x0 - 1; i++)
            {
                var range = worksheet.Range(worksheet.Cell(i, 1).Address, worksheet.Cell(i, 1).Address);
                range.Style.Font.FontSize = 11;
                range.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                range.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                range.Style.Font.Bold = false;
            }

            var resourceColor = (System.Windows.Media.Color)FindResource("DataGridCellBorderBrush");
            var releaseExportColor = XLColor.FromHtml(resourceColor.ToString());

            // The frame covers header row 6 through row x + 6, across columns 1 to 6.
            var range0 = worksheet.Range(worksheet.Cell(x0, 1).Address, worksheet.Cell(x + x0, multiplicator * d).Address);
            range0.Style.Font.FontSize = 10;
            range0.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
            

            range0.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
            range0.Style.Border.LeftBorderColor = (releaseExportColor);
            range0.Style.Border.RightBorder = XLBorderStyleValues.Thin;
            range0.Style.Border.RightBorderColor = (releaseExportColor);
            range0.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
            range0.Style.Border.InsideBorderColor = releaseExportColor;
            range0.Style.Border.TopBorder = XLBorderStyleValues.Thin;
            range0.Style.Border.TopBorderColor = releaseExportColor;
            range0.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
            range0.Style.Border.BottomBorderColor = releaseExportColor;

            var range1 = worksheet.Range(worksheet.Cell(x0, 2).Address, worksheet.Cell(x0, multiplicator * d).Address);
            range1.Style.Font.FontSize = 10;
            range1.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

            var range2 = worksheet.Range(worksheet.Cell(x0, 1).Address, worksheet.Cell(x + x0, 1).Address);
            range2.Style.Font.FontSize = 10;
            range2.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
            range2.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

            worksheet.Cell(1, 1).Value = Facade.Instance.GetOrganisationName();
            worksheet.Cell(2, 1).Value = "Druckdatum, " + string.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now);
            worksheet.Cell(3, 1).Value = "Überstunden Einstellungen";



            // Header captions come from SuiteI18N resources, so their language follows the suite's
            // localisation.
            worksheet.Cell(x0, 1).Value = SuiteI18N.Res("DialogMitarbeiterInformationenBoxMitarbeiter");
            worksheet.Cell(x0, 2).Value = SuiteI18N.Res("DialogEinstellungenPromptUeberstundenKontoMax");
            worksheet.Cell(x0, 3).Value = SuiteI18N.Res("DialogEinstellungenPromptUeberstundenMonatMax");
            worksheet.Cell(x0, 4).Value = SuiteI18N.Res("DialogEinstellungenPromptUeberstundenVerfall");
            worksheet.Cell(x0, 5).Value = SuiteI18N.Res("DialogEinstellungenPromptMinusstundenVerrechnen");
            worksheet.Cell(x0, 6).Value = SuiteI18N.Res("DialogEinstellungenGlobalPromptErmitteltAktivSeitAus");

            int k = x0 + 1;
            foreach (var user in usersList)
            {
                // The two maxima stay null when the employee's settings have no value. Expiry
                // falls back to 0 through GetValueOrDefault.
                double? ueberstundenkontoMax = null;
                double? ueberstundenMonatMax = null;
                double ueberstundenVerfall = 0;
                bool minusstundenVerrechnen = false;

                var einstellungen = Facade.Instance.ErmittleMitarbeiterEinstellungen(user.ID);

                if (einstellungen.UeberstundenkontoMax.HasValue)
                {
                    ueberstundenkontoMax = einstellungen.UeberstundenkontoMax.Value;
                }
                if (einstellungen.UeberstundenMonatMax.HasValue)
                {
                    ueberstundenMonatMax = einstellungen.UeberstundenMonatMax.Value;
                }
                ueberstundenVerfall = einstellungen.UeberstundenVerfall.GetValueOrDefault();
                minusstundenVerrechnen = einstellungen.MinusstundenVerrechnen;


                string text = "";
                // The status note uses the hierarchically resolved settings, not the per-employee
                // ones read above. It reads "Aus seit dd.MM.yyyy" only when recording is off for
                // the employee, a since-date is set and GlobalCache.Instance.zeAktiv is true.
                // Otherwise the cell gets an empty string.
                var einstellungenEx = Facade.Instance.ErmittleMitarbeiterEinstellungenHierarchisch(user.ID);
                if (!einstellungenEx.ZeiterfassungAktiv && einstellungenEx.ZeiterfassungAktivSeit.HasValue && GlobalCache.Instance.zeAktiv)
                {
                    text = "Aus seit " + string.Format("{0:dd.MM.yyyy}", einstellungenEx.ZeiterfassungAktivSeit.Value);
                }


                // The name carries the ID in parentheses, the same pattern as the annual-leave
                // export.
                worksheet.Cell(k, 1).Value = (user.FullName + " (" + user.ID + ")");
                worksheet.Cell(k, 2).Value = ueberstundenkontoMax;
                worksheet.Cell(k, 3).Value = ueberstundenMonatMax;
                worksheet.Cell(k, 4).Value = ueberstundenVerfall;
                worksheet.Cell(k, 5).Value = minusstundenVerrechnen;
                worksheet.Cell(k, 6).Value = text;

                k++;
            }

            workbook.SaveAs(filename);

            return filename;
        }


    }
}
