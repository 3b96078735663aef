/*
 * Builds a monthly calendar report as an Excel workbook with ClosedXML and returns the path of the
 * saved file under the key "excel". Rows 1 to 4 carry a title block. Below it, each employee gets
 * one row, and each selected month becomes a block of day columns, two cells per day for the
 * morning and afternoon halves, styled from CellForBericht grids supplied by
 * GetHeaderDataForMontatsBericht and GetDataForMonatsBericht. The column headers are written while
 * the first employee is processed, using a header column cursor; every employee row then walks its
 * own cursor through the same sequence of columns, so the two must advance identically for the
 * cells to line up under their headers. After the table an optional legend is added, and then the
 * workbook is saved to a temporary file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Evrolor.Zeiterfassung.Data;
using EvroLor.Utils;
using System.IO;
using Evrolor.Common;
using System.Globalization;
using QuavaTor.Common;
using System.Drawing;
using Evrolor.Suite.Core.Services;
using ClosedXML.Excel;

namespace QuavaTor.Businnes.Service
{
    public partial class BerichtService
    {


        /// <summary>
        /// Calender Report 
        /// </summary>
        /// <param name="berichtParameter"></param>
        /// <returns></returns>
        static StringHashMap BerichtMonatsKalendar_xls(StringHashMap berichtParameter, StringHashMap i18N, CultureInfo culture)
        {
            // Each option is unboxed directly to bool, so the caller must store real boolean
            // values under these keys; a value of another type makes the cast throw.
            bool printLegend = (bool)berichtParameter.Value("chkPrintLegend");
            bool ignoreAppentries = (bool)berichtParameter.Value("chkIgnoreApplicationEntries");
            bool displayOrgUnits = (bool)berichtParameter.Value("chkDisplayOrgUnits");
            bool displayHolidays = (bool)berichtParameter.Value("chkShowHolidays");
            bool printProjects = (bool)berichtParameter.Value("chkPrintProjects");
            // leaveCol adds one column before the first month that shows the number held in slot 0
            // of the employee's data. remLeaveCol adds one column after every month that shows the
            // number held in slot 3.
            bool leaveCol = (bool)berichtParameter.Value("chkLeaveColumn");
            bool remLeaveCol = (bool)berichtParameter.Value("chkRemLeaveColumn");
            bool skipUserWithoutData = (bool)berichtParameter.Value("chkSkipUserWithoutData");
            bool printSubstitutes = (bool)berichtParameter.Value("chkPrintSubstitutes");
            // plain leaves the end-of-month value cells empty and suppresses the substitute entry
            // of the legend; it does not affect the day cells.
            bool plain = (bool)berichtParameter.Value("chkPlain");
            bool displayPersonalNumber = (bool)berichtParameter.Value("chkDisplayPersonalNumber");
            int year = (int)berichtParameter.Value("SelectYear");
            // The month count is stored as a boxed double, and unboxing in C# needs the exact
            // stored type, so it is first unboxed as double and then truncated to int; a direct
            // (int) cast would throw InvalidCastException.
            int numberOfMonths = (int)(double)berichtParameter.Value("MonatAnzahl");
            int month = (int)berichtParameter.Value("SelectMonth");
            // The order of this list sets the order of the report rows, and its index is used as
            // the employee index (mapti) into the data grid, so both must describe the same
            // employees in the same order.
            ObservableCollection<Mitarbeiter> mitarbeiterList = (ObservableCollection<Mitarbeiter>)berichtParameter.Value("Mitarbeiter");
            // The custom title is placed in front of the reporting period in cell A2, for example
            // "Title: March 2024".
            string customTitle = (string)berichtParameter.Value("CustomTitle");



            // Every month of the report is derived from this first day of the start month through
            // AddMonths, so year boundaries are handled by DateTime, for example December 2024
            // plus 1 gives January 2025.
            DateTime monthDate = new DateTime(year, month, 1);
            StringHashMap ret = new StringHashMap();


            // Without a "Mitarbeiter" entry the method returns an empty map without creating a
            // workbook, so callers must check for the "excel" key before they use the result.
            if (!berichtParameter.ContainsKey("Mitarbeiter"))
                return ret;



            // One border colour is used for every bordered cell in the table, including headers,
            // day cells and spacers.
            var borderColor = XLColor.FromColor(System.Drawing.Color.Blue);


            // Table text uses 8 pt and the day cells and legend use 7 pt; the title rows use these
            // sizes plus 4 and plus 2.
            float tableFontSize = 8;
            float memberFontSize = 7;

            // ".xlsx" is appended to the unique name returned by GetTempFileName, so the saved
            // workbook carries the Excel extension, and its path is returned to the caller.
            string tmpFileName = System.IO.Path.GetTempFileName() + ".xlsx";

            // The report consists of a single worksheet named "Bericht".
            var workbook = new XLWorkbook();
            var worksheet = workbook.Worksheets.Add("Bericht");

            // The page is A4 landscape with narrow side margins, so that the wide day grid fits
            // horizontally; the top margin comes from the zellenHoehe field of this class.
            worksheet.PageSetup.PageOrientation = XLPageOrientation.Landscape;
            worksheet.PageSetup.PaperSize = XLPaperSize.A4Paper;
            worksheet.PageSetup.Margins.Top = zellenHoehe;
            worksheet.PageSetup.Margins.Bottom = 0.25;
            worksheet.PageSetup.Margins.Left = 0.1;
            worksheet.PageSetup.Margins.Right = 0.1;
            worksheet.PageSetup.Margins.Footer = 0;
            worksheet.PageSetup.Margins.Header = 0;
            worksheet.PageSetup.CenterHorizontally = false;
            worksheet.PageSetup.CenterVertically = false;

            // Rows 1 to 4 hold the title block, and row 5 is a 6-high spacer that separates it
            // from the table, which starts at row 6 or 7.
            worksheet.Row(1).Height = 22;
            worksheet.Row(2).Height = 22;
            worksheet.Row(3).Height = 18;
            worksheet.Row(4).Height = 18;
            worksheet.Row(5).Height = 6;

            // Organisation name and report title in A1:A2 are bold at 12 pt and left aligned.
            var range1 = worksheet.Range("A1:A2");

            range1.Style.Font.FontSize = tableFontSize + 4;
            range1.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
            range1.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
            range1.Style.Font.Bold = true;

            string monthYearValue;

            // For one month the period is that month alone; for several months it reads from the
            // first to the last month, with the labels taken from the i18N map.
            if (numberOfMonths == 1)
                monthYearValue = monthDate.ToString("MMMM yyy", culture);
            else
            {
                string von = (string)i18N.Value("I18N.Von") + ": ";
                string Bis = (string)i18N.Value("I18N.Bis") + ": ";
                // The end month is the start month plus numberOfMonths minus 1, for example a
                // start in March 2024 with 3 months gives "Von: March 2024    Bis: May 2024" in an
                // English culture.
                monthYearValue = von + monthDate.ToString("MMMM yyy", culture) + "    " + Bis + monthDate.AddMonths(numberOfMonths - 1).ToString("MMMM yyy", culture);
            }

            // Cell A1 receives the organisation name returned by the facade for argument 0.
            worksheet.Cell(1, 1).Value = Facade.Instance.GetOrganisationName(0);
           worksheet.Cell(2, 1).Value = customTitle + ": " + monthYearValue;

            var range2 = worksheet.Range("A3:A4");

            range2.Style.Font.FontSize = tableFontSize + 2;
            range2.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
            range2.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);

            // Row 3 names the currently logged-in employee as the report's creator, and row 4
            // records the local print date and time.
            worksheet.Cell(3, 1).Value = (string)i18N.Value("I18N.LblBerichtErstellerDP") + " " + MitarbeiterService.ErmittleAktuellEingeloggtenMitarbeiter().FullName;
            worksheet.Cell(4, 1).Value = (string)i18N.Value("I18N.Druckdatum") + ": " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString();

            // The printed footer repeats the program title together with the creation time in
            // dd.MM.yyyy HH:mm format.
            worksheet.PageSetup.Footer.Center.AddText(string.Format("{0} [{1:dd.MM.yyyy HH:mm}]", Evrolor.Suite.Core.Services.SuiteI18N.Res("Programtitle"), DateTime.Now));
            // Header grid indexed as [month, day]; each entry supplies the day-column title TextL
            // and its background BackgroundL.
            CellForBericht[,] ae = GetHeaderDataForMontatsBericht(berichtParameter);

            // Data grid indexed as [month, employee, slot]: slot 0 holds the start-of-month value,
            // slot 1 the personal number, slot 2 the name together with orgUnitId and the unit
            // name in TextR, slot 3 the end-of-month value, and slots 4 onward one cell per day.
            CellForBericht[,,] tabelleMitarbeiterReport = GetDataForMonatsBericht(ref berichtParameter);


            // Ids of the organisation units whose heading row has already been written, so each
            // unit id gets only one heading.
            List<int> organisationUnits = new List<int>();
            // col is a row number: it is the row that holds the column headers. row is advanced
            // before each employee, so the first employee lands on row 7 for a single month, or on
            // row 8 when several months push the headers down one row to make room for the month
            // names.
            int row = 6;
            int col = 6;
            if (numberOfMonths > 1)
            {
                col = 7;
                row = 7;
            }
            // Header column cursor. It is advanced only while the first employee is processed and
            // keeps its value from one month to the next, so each month's header block continues
            // to the right of the previous one.
            int merkeFixedWidthCols = 1;
            for (int mapti = 0; mapti < mitarbeiterList.Count; mapti++)
            {
                // Each employee starts on a new row; the organisation unit heading can move the
                // employee one further row down.
                row = row + 1;

                // Per-employee column cursor; it restarts at column 1 for every employee and must
                // pass through the same columns, in the same order, as the header cursor.
                int tabelleInnenMerker = 1;
                worksheet.Row(row).Height = 20;
                for (int ti = 0; ti < numberOfMonths; ti++)
                {
                    // A month whose slot 0 is null for this employee is skipped entirely, with no
                    // header, no cells and no cursor movement.
                    if (tabelleMitarbeiterReport[ti, mapti, 0] != null)
                    {
                        var thismonthDate = monthDate.AddMonths(ti);
                        int numberOfDaysInMonth = DateTime.DaysInMonth(thismonthDate.Year, thismonthDate.Month);
                        // The header row is written only while the first employee is processed,
                        // using the header cursor, one month at a time.
                        if (mapti == 0)
                        {
                            // Only the first month writes the fixed header columns: optional
                            // personal number, the name column, and the optional start-of-month
                            // column.
                            worksheet.Row(col).Height = 21;
                            if (ti == 0)
                            {
                                // The personal number column is 15 wide and is added only when the
                                // option is set, which moves every following column one to the
                                // right.
                                if (displayPersonalNumber)
                                {
                                    worksheet.Column(merkeFixedWidthCols).Width = 15;
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Border.LeftBorderColor = borderColor;
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Border.RightBorder = XLBorderStyleValues.Thin;
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Border.RightBorderColor = borderColor;
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Border.InsideBorder = XLBorderStyleValues.None;
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Border.TopBorderColor = borderColor;
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Border.BottomBorderColor = borderColor;
                                    worksheet.Cell(col, merkeFixedWidthCols).Value = (string)i18N.Value("I18N.LblPersonalnummer");
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Font.FontSize = tableFontSize;
                                    merkeFixedWidthCols++;
                                }
                                // The employee name column is always present, is 16 wide, and
                                // takes column 1 or column 2 depending on the personal number
                                // option.
                                worksheet.Column(merkeFixedWidthCols).Width = 16;
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Border.LeftBorderColor = borderColor;
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Border.RightBorder = XLBorderStyleValues.Thin;
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Border.RightBorderColor = borderColor;
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Border.InsideBorder = XLBorderStyleValues.None;
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Border.TopBorderColor = borderColor;
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Border.BottomBorderColor = borderColor;
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Font.FontSize = tableFontSize;
                                worksheet.Cell(col, merkeFixedWidthCols).Value = (string)i18N.Value("I18N.DialogBerichteMitarbeiter");
                                merkeFixedWidthCols++;

                                // The start-of-month column is 6 wide and wraps its header text,
                                // so the localized label fits in two lines.
                                if (leaveCol)
                                {
                                    worksheet.Column(merkeFixedWidthCols).Width = 6;

                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Border.LeftBorderColor = borderColor;
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Border.RightBorder = XLBorderStyleValues.Thin;
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Border.RightBorderColor = borderColor;
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Border.InsideBorder = XLBorderStyleValues.None;
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Border.TopBorderColor = borderColor;
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Border.BottomBorderColor = borderColor;
                                    worksheet.Cell(col, merkeFixedWidthCols).Value = (string)i18N.Value("I18N.DialogBerichteMonatsAngang");
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Alignment.WrapText = true;

                                    
                                    worksheet.Cell(col, merkeFixedWidthCols).Style.Font.FontSize = tableFontSize;
                                    merkeFixedWidthCols++;
                                }
                            }
                            // With several months, the month name is written in the row above the
                            // day headers, at the first day column of that month's block.
                            if (numberOfMonths > 1)
                            {
                                worksheet.Cell(col - 1, merkeFixedWidthCols).DataType = XLDataType.Text;
                                worksheet.Cell(col - 1, merkeFixedWidthCols).SetValue(thismonthDate.ToString("MMMM yyyy", culture));
                                worksheet.Cell(col - 1, merkeFixedWidthCols).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                                worksheet.Cell(col - 1, merkeFixedWidthCols).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                worksheet.Cell(col - 1, merkeFixedWidthCols).Style.Font.FontSize = tableFontSize;
                                worksheet.Cell(col - 1, merkeFixedWidthCols).Style.Font.Bold = true;


                            }

                            // Each day takes two 1.5-wide columns whose header cells are merged
                            // into one. Example: with personal number and start-of-month columns,
                            // January occupies columns 4 to 65, the end-of-month column is 66, and
                            // the spacer is 67, so February starts at column 68.
                            for (int ki = 0; ki < numberOfDaysInMonth; ki++)
                            {
                                worksheet.Column(merkeFixedWidthCols).Width = 1.5;
                                worksheet.Column(merkeFixedWidthCols + 1).Width = 1.5;


                                // The header entry for this month and day supplies the title text
                                // and the background colour, so the day titles and colours are
                                // computed by GetHeaderDataForMontatsBericht and not here.
                                CellForBericht ca = ae[ti, ki];
                                var rangeTitelCell = worksheet.Range(worksheet.Cell(col, merkeFixedWidthCols).Address, worksheet.Cell(col, merkeFixedWidthCols + 1).Address);
                                rangeTitelCell.Merge();
                                rangeTitelCell.Value = ca.TextL;
                                rangeTitelCell.Style.Fill.BackgroundColor = XLColor.FromColor(ca.BackgroundL);
                                rangeTitelCell.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                                rangeTitelCell.Style.Border.LeftBorderColor = borderColor;
                                rangeTitelCell.Style.Border.RightBorder = XLBorderStyleValues.Thin;
                                rangeTitelCell.Style.Border.RightBorderColor = borderColor;
                                rangeTitelCell.Style.Border.InsideBorder = XLBorderStyleValues.None;
                                rangeTitelCell.Style.Border.TopBorder = XLBorderStyleValues.Thin;
                                rangeTitelCell.Style.Border.TopBorderColor = borderColor;
                                rangeTitelCell.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                                rangeTitelCell.Style.Border.BottomBorderColor = borderColor;
                                rangeTitelCell.Style.Font.FontSize = memberFontSize;
                                rangeTitelCell.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                rangeTitelCell.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                                // The cursor moves by two because every day consists of a morning
                                // and an afternoon cell.
                                merkeFixedWidthCols = merkeFixedWidthCols + 2;
                            }

                            // The end-of-month header is 5 wide and follows each month's day
                            // block, not only the last month's.
                            if (remLeaveCol)
                            {
                                worksheet.Column(merkeFixedWidthCols).Width = 5;

                                worksheet.Cell(col, merkeFixedWidthCols).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Border.LeftBorderColor = borderColor;
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Border.RightBorder = XLBorderStyleValues.Thin;
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Border.RightBorderColor = borderColor;
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Border.InsideBorder = XLBorderStyleValues.None;
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Border.TopBorderColor = borderColor;
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Border.BottomBorderColor = borderColor;
                                worksheet.Cell(col, merkeFixedWidthCols).Value = (string)i18N.Value("I18N.DialogBerichteMonatsEnd");
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Alignment.WrapText = true;
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                worksheet.Cell(col, merkeFixedWidthCols).Style.Font.FontSize = tableFontSize;
                               
                                merkeFixedWidthCols++;
                            }

                            // A 3-wide spacer column closes each month block; it has only left and
                            // right borders, so the month blocks appear separated.
                            worksheet.Column(merkeFixedWidthCols).Width = 3;

                            worksheet.Cell(col, merkeFixedWidthCols).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                            worksheet.Cell(col, merkeFixedWidthCols).Style.Border.LeftBorderColor = borderColor;
                            worksheet.Cell(col, merkeFixedWidthCols).Style.Border.RightBorder = XLBorderStyleValues.Thin;
                            worksheet.Cell(col, merkeFixedWidthCols).Style.Border.RightBorderColor = borderColor;
                            worksheet.Cell(col, merkeFixedWidthCols).Style.Border.InsideBorder = XLBorderStyleValues.None;
                            worksheet.Cell(col, merkeFixedWidthCols).Style.Border.TopBorder = XLBorderStyleValues.None;
                            worksheet.Cell(col, merkeFixedWidthCols).Style.Border.BottomBorder = XLBorderStyleValues.None;
                            merkeFixedWidthCols++;

                        }
                        // The fixed columns of the employee rows are written only in the first
                        // month, matching the header, which has them only before the first month.
                        if (ti == 0)
                        {
                            if (displayOrgUnits)
                            {
                                // The heading of a unit is written only before the first employee
                                // seen with that orgUnitId, so units appear grouped only if the
                                // employee list arrives ordered by unit.
                                if (!organisationUnits.Contains(tabelleMitarbeiterReport[ti, mapti, 2].orgUnitId))
                                {
                                    worksheet.Row(row).Height = 20; 
                                    worksheet.Cell(row, 1).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                                    worksheet.Cell(row, 1).Style.Border.LeftBorderColor = borderColor;

                                    worksheet.Cell(row, 1).Style.Border.InsideBorder = XLBorderStyleValues.None;
                                    worksheet.Cell(row, 1).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                                    worksheet.Cell(row, 1).Style.Border.TopBorderColor = borderColor;
                                    worksheet.Cell(row, 1).Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                                    worksheet.Cell(row, 1).Style.Border.BottomBorderColor = borderColor;
                                    worksheet.Cell(row, 1).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                                    worksheet.Cell(row, 1).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Bottom);
                                    worksheet.Cell(row, 1).Style.Font.FontSize = tableFontSize;
                                    // The unit heading uses TextR of slot 2, bold in column 1,
                                    // while the employee name in the same slot is taken from
                                    // TextL.
                                    worksheet.Cell(row, 1).Value = tabelleMitarbeiterReport[ti, mapti, 2].TextR;
                                    worksheet.Cell(row, 1).Style.Font.Bold = true;
                                    // After the heading the employee moves to the next row, which
                                    // receives the same height of 20.
                                    row++;
                             
                                    worksheet.Row(row).Height = 20; //setze zeilenhöhe
                                
                                    // The id is recorded so that later employees of the same unit
                                    // do not repeat the heading.
                                    organisationUnits.Add(tabelleMitarbeiterReport[ti, mapti, 2].orgUnitId);

                                }
                            }
                            // The personal number comes from TextL of slot 1 and wraps inside its
                            // 15-wide column.
                            if (displayPersonalNumber)
                            {
                                worksheet.Cell(row, tabelleInnenMerker).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                                worksheet.Cell(row, tabelleInnenMerker).Style.Border.LeftBorderColor = borderColor;
                                worksheet.Cell(row, tabelleInnenMerker).Style.Border.RightBorder = XLBorderStyleValues.Thin;
                                worksheet.Cell(row, tabelleInnenMerker).Style.Border.RightBorderColor = borderColor;
                                worksheet.Cell(row, tabelleInnenMerker).Style.Border.InsideBorder = XLBorderStyleValues.None;
                                worksheet.Cell(row, tabelleInnenMerker).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                                worksheet.Cell(row, tabelleInnenMerker).Style.Border.TopBorderColor = borderColor;
                                worksheet.Cell(row, tabelleInnenMerker).Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                                worksheet.Cell(row, tabelleInnenMerker).Style.Border.BottomBorderColor = borderColor;
                                worksheet.Cell(row, tabelleInnenMerker).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                                worksheet.Cell(row, tabelleInnenMerker).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                worksheet.Cell(row, tabelleInnenMerker).Style.Font.FontSize = tableFontSize;
                                worksheet.Cell(row, tabelleInnenMerker).Value = tabelleMitarbeiterReport[ti, mapti, 1].TextL;
                                worksheet.Cell(row, tabelleInnenMerker).Style.Alignment.WrapText = true;

                                tabelleInnenMerker++;
                            }
                            // The employee name comes from TextL of slot 2 and wraps, since the
                            // column is only 16 wide.
                            worksheet.Cell(row, tabelleInnenMerker).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                            worksheet.Cell(row, tabelleInnenMerker).Style.Border.LeftBorderColor = borderColor;
                            worksheet.Cell(row, tabelleInnenMerker).Style.Border.RightBorder = XLBorderStyleValues.Thin;
                            worksheet.Cell(row, tabelleInnenMerker).Style.Border.RightBorderColor = borderColor;
                            worksheet.Cell(row, tabelleInnenMerker).Style.Border.InsideBorder = XLBorderStyleValues.None;
                            worksheet.Cell(row, tabelleInnenMerker).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                            worksheet.Cell(row, tabelleInnenMerker).Style.Border.TopBorderColor = borderColor;
                            worksheet.Cell(row, tabelleInnenMerker).Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                            worksheet.Cell(row, tabelleInnenMerker).Style.Border.BottomBorderColor = borderColor;
                            worksheet.Cell(row, tabelleInnenMerker).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                            worksheet.Cell(row, tabelleInnenMerker).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                            worksheet.Cell(row, tabelleInnenMerker).Style.Font.FontSize = tableFontSize;
                            worksheet.Cell(row, tabelleInnenMerker).Style.Alignment.WrapText = true;
                            worksheet.Cell(row, tabelleInnenMerker).Value = tabelleMitarbeiterReport[ti, mapti, 2].TextL;
                            tabelleInnenMerker++;
                            // The start-of-month value is written as a number, so Excel can
                            // calculate with it; it comes from slot 0.
                            if (leaveCol)
                            {
                                worksheet.Cell(row, tabelleInnenMerker).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                                worksheet.Cell(row, tabelleInnenMerker).Style.Border.LeftBorderColor = borderColor;
                                worksheet.Cell(row, tabelleInnenMerker).Style.Border.RightBorder = XLBorderStyleValues.Thin;
                                worksheet.Cell(row, tabelleInnenMerker).Style.Border.RightBorderColor = borderColor;
                                worksheet.Cell(row, tabelleInnenMerker).Style.Border.InsideBorder = XLBorderStyleValues.None;
                                worksheet.Cell(row, tabelleInnenMerker).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                                worksheet.Cell(row, tabelleInnenMerker).Style.Border.TopBorderColor = borderColor;
                                worksheet.Cell(row, tabelleInnenMerker).Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                                worksheet.Cell(row, tabelleInnenMerker).Style.Border.BottomBorderColor = borderColor;
                                worksheet.Cell(row, tabelleInnenMerker).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                                worksheet.Cell(row, tabelleInnenMerker).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                worksheet.Cell(row, tabelleInnenMerker).Style.Font.FontSize = tableFontSize;
                                worksheet.Cell(row, tabelleInnenMerker).Style.Alignment.WrapText = true;
 
                                worksheet.Cell(row, tabelleInnenMerker).DataType = XLDataType.Number;
                                double valueCell = Convert.ToDouble(tabelleMitarbeiterReport[ti, mapti, 0].TextL.Replace(",","."), CultureInfo.InvariantCulture);
                                worksheet.Cell(row, tabelleInnenMerker).SetValue(valueCell);
                                tabelleInnenMerker++;
                            }
                        }
                        // One pair of cells per day of this month, in the same columns as the
                        // merged day header above.
                        for (int kii = 0; kii < numberOfDaysInMonth; kii++)
                        {
                            // Day cells begin at slot 4 of the data grid, so day 1 is slot 4 and
                            // day 31 is slot 34.
                            int ki = kii + 4;
                            CellForBericht ca = tabelleMitarbeiterReport[ti, mapti, ki];

                            // Every day pair gets a full border first, so days without data (a
                            // null cell) still show as an empty bordered box.
                            var rangeCellInner = worksheet.Range(worksheet.Cell(row, tabelleInnenMerker).Address, worksheet.Cell(row, tabelleInnenMerker + 1).Address);
                            rangeCellInner.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                            rangeCellInner.Style.Border.LeftBorderColor = borderColor;
                            rangeCellInner.Style.Border.RightBorder = XLBorderStyleValues.Thin;
                            rangeCellInner.Style.Border.RightBorderColor = borderColor;
                            rangeCellInner.Style.Border.InsideBorder = XLBorderStyleValues.None;
                            rangeCellInner.Style.Border.TopBorder = XLBorderStyleValues.Thin;
                            rangeCellInner.Style.Border.TopBorderColor = borderColor;
                            rangeCellInner.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                            rangeCellInner.Style.Border.BottomBorderColor = borderColor;
                            if (ca != null)
                            {
                                // Inactive days are shaded light gray with a horizontal line
                                // pattern and show no text.
                                if (!ca.IsActiv)
                                {
                                    var rangeCell2Inner = worksheet.Range(worksheet.Cell(row, tabelleInnenMerker).Address, worksheet.Cell(row, tabelleInnenMerker + 1).Address);
                                    rangeCell2Inner.Style.Fill.BackgroundColor = XLColor.FromColor(System.Drawing.Color.LightGray);
                                    rangeCell2Inner.Style.Fill.SetPatternType(XLFillPatternValues.LightHorizontal);
                                }
                                else
                                {
                                    // For a whole day, the text goes into the left cell with font
                                    // colour ForegroundL; the later per-cell fills override the
                                    // range fill, so the left cell ends with BackgroundL and the
                                    // right cell with BackgroundR.
                                    if (ca.isGanzday)
                                    {
                                        var rcellr2left = worksheet.Range(worksheet.Cell(row, tabelleInnenMerker).Address, worksheet.Cell(row, tabelleInnenMerker + 1).Address);
                                        rcellr2left.Style.Fill.BackgroundColor = XLColor.FromColor(ca.ForegroundL);
                                        worksheet.Cell(row, tabelleInnenMerker).Value = ca.TextL;
                                        worksheet.Cell(row, tabelleInnenMerker).Style.Font.FontSize = memberFontSize;
                                        worksheet.Cell(row, tabelleInnenMerker).Style.Font.FontColor = XLColor.FromColor(ca.ForegroundL);
                                        worksheet.Cell(row, tabelleInnenMerker).Style.Font.Bold = true;                                        
                                        worksheet.Cell(row, tabelleInnenMerker).Style.Fill.BackgroundColor =  XLColor.FromColor(ca.BackgroundL);
                                        worksheet.Cell(row, tabelleInnenMerker).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                                        worksheet.Cell(row, tabelleInnenMerker).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                                        worksheet.Cell(row, tabelleInnenMerker + 1).Style.Fill.BackgroundColor = XLColor.FromColor(ca.BackgroundR);

                                    }

                                    else
                                    {
                                        // A morning entry puts TextL into the left cell with its
                                        // own colours and colours the right cell with BackgroundR.
                                        if (ca.IsMorning)
                                        {
                                            worksheet.Cell(row, tabelleInnenMerker).Value = ca.TextL;
                                            worksheet.Cell(row, tabelleInnenMerker).Style.Font.FontSize = memberFontSize;
                                            worksheet.Cell(row, tabelleInnenMerker).Style.Font.FontColor = XLColor.FromColor(ca.ForegroundL);
                                            worksheet.Cell(row, tabelleInnenMerker).Style.Font.Bold = true;
                                            worksheet.Cell(row, tabelleInnenMerker).Style.Fill.BackgroundColor = XLColor.FromColor(ca.BackgroundL);
                                            worksheet.Cell(row, tabelleInnenMerker).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                                            worksheet.Cell(row, tabelleInnenMerker).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                                            worksheet.Cell(row, tabelleInnenMerker + 1).Style.Fill.BackgroundColor = XLColor.FromColor(ca.BackgroundR);
                                        }
                                        // An afternoon entry puts TextR into the right cell and
                                        // gives that cell a right border. When both IsMorning and
                                        // IsAfternoon are set, both halves get text; when neither
                                        // is set, the pair keeps only its border.
                                        if (ca.IsAfternoon)
                                        {                                            
                                            worksheet.Cell(row, tabelleInnenMerker).Style.Fill.BackgroundColor = XLColor.FromColor(ca.BackgroundL);
                                            worksheet.Cell(row, tabelleInnenMerker + 1).Value = ca.TextR;
                                            worksheet.Cell(row, tabelleInnenMerker + 1).Style.Font.FontSize = memberFontSize;
                                            worksheet.Cell(row, tabelleInnenMerker + 1).Style.Font.FontColor = XLColor.FromColor(ca.ForegroundR);
                                            worksheet.Cell(row, tabelleInnenMerker + 1).Style.Font.Bold = true;
                                            worksheet.Cell(row, tabelleInnenMerker + 1).Style.Fill.BackgroundColor = XLColor.FromColor(ca.BackgroundR);
                                            worksheet.Cell(row, tabelleInnenMerker + 1).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                                            worksheet.Cell(row, tabelleInnenMerker + 1).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                            //zelleRechtsRechtsBorder
                                            worksheet.Cell(row, tabelleInnenMerker + 1).Style.Border.RightBorder = XLBorderStyleValues.Thin;
                                            worksheet.Cell(row, tabelleInnenMerker + 1).Style.Border.RightBorderColor = borderColor;
                                        }
                                    }
                                    // Each half marked IsStellvertreterL or IsStellvertreterR gets
                                    // the DarkUp pattern on top of its colour; the legend shows
                                    // the same pattern as a sample.
                                    if (ca.IsStellvertreterL)
                                    {
                                        worksheet.Cell(row, tabelleInnenMerker).Style.Fill.SetPatternType(XLFillPatternValues.DarkUp);
                                    }
                                    if (ca.IsStellvertreterR)
                                    {
                                        worksheet.Cell(row, tabelleInnenMerker + 1).Style.Fill.SetPatternType(XLFillPatternValues.DarkUp);
                                    }
                                }
                            }

                            // The cursor moves by two per day, just like the header cursor, so day
                            // cells stay aligned with their headers.
                            tabelleInnenMerker = tabelleInnenMerker + 2;
                        }
                        // The end-of-month cell mirrors the header column added after each month's
                        // day block.
                        if (remLeaveCol)
                        {
                            worksheet.Cell(row, tabelleInnenMerker).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                            worksheet.Cell(row, tabelleInnenMerker).Style.Border.LeftBorderColor = borderColor;
                            worksheet.Cell(row, tabelleInnenMerker).Style.Border.RightBorder = XLBorderStyleValues.Thin;
                            worksheet.Cell(row, tabelleInnenMerker).Style.Border.RightBorderColor = borderColor;
                            worksheet.Cell(row, tabelleInnenMerker).Style.Border.InsideBorder = XLBorderStyleValues.None;
                            worksheet.Cell(row, tabelleInnenMerker).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                            worksheet.Cell(row, tabelleInnenMerker).Style.Border.TopBorderColor = borderColor;
                            worksheet.Cell(row, tabelleInnenMerker).Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                            worksheet.Cell(row, tabelleInnenMerker).Style.Border.BottomBorderColor = borderColor;
                            worksheet.Cell(row, tabelleInnenMerker).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                            worksheet.Cell(row, tabelleInnenMerker).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                            worksheet.Cell(row, tabelleInnenMerker).Style.Font.FontSize = memberFontSize;

                            worksheet.Cell(row, tabelleInnenMerker).DataType = XLDataType.Number;


                            // In plain mode the cell is left empty, although its data type was set
                            // to number just before.
                            if (plain)
                            {
                                worksheet.Cell(row, tabelleInnenMerker).Value = "";
                            }
                            else
                            {
                                // The end-of-month value comes from slot 3 and is parsed the same
                                // way as the start-of-month value: a comma decimal separator
                                // becomes a dot before invariant parsing.
                                double valueCell = Convert.ToDouble(tabelleMitarbeiterReport[ti, mapti, 3].TextL.Replace(",","."), CultureInfo.InvariantCulture);
                                worksheet.Cell(row, tabelleInnenMerker).SetValue(valueCell);
                            }
                            tabelleInnenMerker++;
                        }
                        // The spacer cell after each month matches the spacer header, with left
                        // and right borders only, and moves the cursor to the next month's block.
                        worksheet.Cell(row, tabelleInnenMerker).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                        worksheet.Cell(row, tabelleInnenMerker).Style.Border.LeftBorderColor = borderColor;
                        worksheet.Cell(row, tabelleInnenMerker).Style.Border.RightBorder = XLBorderStyleValues.Thin;
                        worksheet.Cell(row, tabelleInnenMerker).Style.Border.RightBorderColor = borderColor;
                        worksheet.Cell(row, tabelleInnenMerker).Style.Border.InsideBorder = XLBorderStyleValues.None;
                        worksheet.Cell(row, tabelleInnenMerker).Style.Border.TopBorder = XLBorderStyleValues.None;
                        worksheet.Cell(row, tabelleInnenMerker).Style.Border.BottomBorder = XLBorderStyleValues.None;
                        tabelleInnenMerker++;





                    }
                }


            }
            // Two rows of space separate the table from the legend.
            row = row + 2;
            // The legend heading and entries are written in column 1 at 7.25 pt, using the
            // fontName field of this class.
            if (printLegend)
            {
                worksheet.Cell(row, 1).Value = (string)i18N.Value("I18N.DialogJahresBerichteLegende");
                worksheet.Cell(row, 1).Style.Font.FontSize = memberFontSize + 0.25f;
                worksheet.Cell(row, 1).Style.Font.FontName = fontName;
                worksheet.Cell(row, 1).Style.Font.Bold = true;
                worksheet.Cell(row, 1).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                worksheet.Cell(row, 1).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                worksheet.Cell(row, 1).Style.Font.FontColor = XLColor.FromColor(System.Drawing.Color.Black);




                // The "Legends" parameter must hold a List<CellForBericht>; each entry becomes one
                // row showing its TextL on its BackgroundL colour.
                foreach (var c in (List<CellForBericht>)berichtParameter.Value("Legends"))
                {
                    row++;
                    worksheet.Cell(row, 1).Value = c.TextL;
                    worksheet.Cell(row, 1).Style.Font.FontSize = memberFontSize + 0.25f;
                    worksheet.Cell(row, 1).Style.Font.FontName = fontName;
                    worksheet.Cell(row, 1).Style.Font.Bold = true;
                    worksheet.Cell(row, 1).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                    worksheet.Cell(row, 1).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                    worksheet.Cell(row, 1).Style.Fill.BackgroundColor = XLColor.FromColor(c.BackgroundL);
                    worksheet.Cell(row, 1).Style.Font.FontColor = XLColor.FromColor(System.Drawing.Color.Black);

                }


                #region Stellvertretung
                // The substitute entry lies inside the legend block, so it appears only when the
                // legend is printed, substitutes are requested, and plain mode is off.
                if (printSubstitutes && !plain)
                {
                    row++;
                    worksheet.Cell(row, 2).Value = SuiteI18N.Res("DialogMitarbeiterTab1BoxStellvertretungen");
                    worksheet.Cell(row, 2).Style.Font.FontSize = memberFontSize + 0.25f;
                    worksheet.Cell(row, 2).Style.Font.FontName = fontName;
                    worksheet.Cell(row, 2).Style.Font.Bold = true;
                    worksheet.Cell(row, 2).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                    worksheet.Cell(row, 2).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                    // Column 1 becomes a white cell with the DarkUp pattern, the same pattern used
                    // on substitute half-days, as a sample next to the label in column 2.
                    worksheet.Cell(row, 1).Style.Fill.BackgroundColor = XLColor.FromColor(System.Drawing.Color.White);
                    worksheet.Cell(row, 1).Style.Fill.SetPatternType(XLFillPatternValues.DarkUp);


                }
                #endregion
            }
            // The workbook is written to the temporary path; the file stays on disk after the
            // method returns, and the caller receives only its path.
            workbook.SaveAs(tmpFileName);

            // The caller finds the saved file under the key "excel".
            ret.Add("excel", tmpFileName);

            return ret;
        }
    }
}
