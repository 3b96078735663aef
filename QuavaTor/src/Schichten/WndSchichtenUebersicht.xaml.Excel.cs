/*
 * Writes the department-and-employee shift overview to a one-sheet Excel workbook with ClosedXML
 * and returns the path it saved to. The sheet follows the window's grids. A1 and A2 hold a title
 * and the organisation name. Rows 3 and 4 hold the time scale: merged month cells above day
 * numbers. Column A, from row 5 down, holds the row texts from AbtMitarbeiter. The columns from B
 * on hold the cell texts and colours from Zeilen. The method reads Tage, AbtMitarbeiter, Zeilen
 * and rowsDataGrid, so it must run after ArbeitenMitAbteilungen has filled them. Fill and border
 * colours come from the window's WPF resources.
 */
using Evrolor.Suite.Core.Services;
using QuavaTor.Businnes;
using ClosedXML.Excel;
using System;
using MediaColor = System.Windows.Media.Color;

namespace QuavaTor.Schichten
{
    /// <summary>
    /// Logik für WndSchichtenUebersicht
    /// </summary>  
    public partial class WndSchichtenUebersicht
    {
        /// <summary>
        /// Exportiert die Schichtenübersicht mit ClosedXML in eine Excel-Datei.
        /// </summary>
        public string ExcelExportMitClosedXML(string filename = null)
        {
            //Header rows Weeks
            int rowDataGridTimeScaleWeeks = 3;
            // colsDataGrid is set only here. Each loaded day gets one sheet column, from column 2
            // to Tage.Count + 1, because column 1 holds the row texts. A three-month period of 31,
            // 30 and 31 days gives 92 day columns, from B to column 93.
            colsDataGrid = Tage.Count;
            if (filename == null)
            {
                // Without a name, the workbook goes to a new temporary file name with .xlsx
                // appended. The returned string tells the caller where the file was written.
                filename = System.IO.Path.GetTempFileName() + ".xlsx";
            }

            XLWorkbook workbook = new XLWorkbook();

            var worksheet = workbook.Worksheets.Add("Schichtplan");


            worksheet.Column(1).Width = 30;
            // The day columns are only 2.8 characters wide because they hold short shift codes, so
            // a long period still fits across the landscape page.
            worksheet.Columns(2, (colsDataGrid + 1)).Width = 2.8;
            worksheet.Rows(1, 2).Height = 18;
            // Row heights are in points. The two title rows get 18, and the rows from the time
            // scale at row 3 down to row rowsDataGrid + 2 get 16.
            worksheet.Rows(rowDataGridTimeScaleWeeks, rowsDataGrid + 2).Height = 16;


            //Page Layout
            worksheet.PageSetup.PageOrientation = XLPageOrientation.Landscape;
            worksheet.PageSetup.PaperSize = XLPaperSize.A4Paper;

            // ClosedXML page margins are given in inches. The header margin is zero because the
            // sheet only sets a footer.
            worksheet.PageSetup.Margins.Top = 0.7;
            worksheet.PageSetup.Margins.Bottom = 0.45;
            worksheet.PageSetup.Margins.Left = 0.2;
            worksheet.PageSetup.Margins.Right = 0.2;
            worksheet.PageSetup.Margins.Footer = 0.2;
            worksheet.PageSetup.Margins.Header = 0;

            worksheet.PageSetup.CenterHorizontally = true;
            worksheet.PageSetup.CenterVertically = true;


            //"A1:A1"
            IXLRange w2Ao1 = worksheet.Range("A1:A1");
            w2Ao1.Style.Font.FontSize = 14;
            w2Ao1.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
            w2Ao1.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
            w2Ao1.Style.Font.SetBold();
            //"A2:A2"
            IXLRange w2Ao2 = worksheet.Range("A2:A2");
            w2Ao2.Style.Font.FontSize = 12;
            w2Ao2.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
            w2Ao2.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
            w2Ao2.Style.Font.SetBold();
            // This is the data area: rows 5 to rowsDataGrid + 4 and every day column, directly
            // below the two time-scale rows. With 20 rows and 92 days it runs from B5 to column 93
            // of row 24.
            IXLRange t = worksheet.Range(worksheet.Cell(rowDataGridTimeScaleWeeks + 2, 2).Address,
            worksheet.Cell(rowsDataGrid + rowDataGridTimeScaleWeeks + 1, colsDataGrid + 1).Address);
            t.Style.Font.FontSize = 10;
            t.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
            t.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);


            // Each resource is read as a System.Windows.Media.Color and passed to ClosedXML
            // through its hex string form, so the sheet uses the same colours as the on-screen
            // grids. FindResource throws when a key is missing, which stops the export before
            // anything is saved.
            var borderColor = XLColor.FromHtml
                (((System.Windows.Media.Color)(FindResource("DataGridCellBorderBrush"))).ToString());
            t.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
            t.Style.Border.LeftBorderColor = borderColor;
            t.Style.Border.TopBorder = XLBorderStyleValues.Thin;
            t.Style.Border.TopBorderColor = borderColor;
            t.Style.Border.RightBorder = XLBorderStyleValues.Thin;
            t.Style.Border.RightBorderColor = borderColor;
            t.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
            t.Style.Border.BottomBorderColor = borderColor;

            //"B3:G3"
            IXLRange woche_w3o = worksheet.Range(worksheet.Cell(rowDataGridTimeScaleWeeks, 2).Address,
                worksheet.Cell(rowDataGridTimeScaleWeeks + 1, colsDataGrid + 1).Address);

            // Row 3 will receive the month values written by the merge loop below. The date format
            // shows them as month name and year only. Row 4 receives day numbers, and the format
            // "00" pads them to two digits, so 7 appears as 07.
            IXLRange tag_woche_w = worksheet.Range(worksheet.Cell(rowDataGridTimeScaleWeeks, 2).Address,
                worksheet.Cell(rowDataGridTimeScaleWeeks, colsDataGrid + 1).Address);

            IXLRange monat_woche_w = worksheet.Range(worksheet.Cell(
                rowDataGridTimeScaleWeeks + 1, 2).Address,
                worksheet.Cell(rowDataGridTimeScaleWeeks + 1, colsDataGrid + 1).Address);

            tag_woche_w.Style.DateFormat.Format = "MMMM yyyy";
            monat_woche_w.Style.NumberFormat.Format = "00";
            woche_w3o.Style.Font.FontSize = 10;
            woche_w3o.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
            woche_w3o.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

            // The top header band (rows 3 and 4 of the day columns) uses the same background and
            // border colours as the on-screen top header.
            var BackgroundColor = XLColor.FromHtml
                (((System.Windows.Media.Color)(FindResource("DataGridTopHederdBackground"))).ToString());
            var TopHederdBorderBrush = XLColor.FromHtml
                (((System.Windows.Media.Color)(FindResource("DataGridTopHederdBorderBrush"))).ToString());

            woche_w3o.Style.Fill.BackgroundColor = BackgroundColor;
            woche_w3o.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
            woche_w3o.Style.Border.LeftBorderColor = TopHederdBorderBrush;
            woche_w3o.Style.Border.TopBorder = XLBorderStyleValues.Thin;
            woche_w3o.Style.Border.TopBorderColor = TopHederdBorderBrush;
            woche_w3o.Style.Border.RightBorder = XLBorderStyleValues.Thin;
            woche_w3o.Style.Border.RightBorderColor = TopHederdBorderBrush;
            woche_w3o.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
            woche_w3o.Style.Border.BottomBorderColor = TopHederdBorderBrush;


            //"A6:A18"
            IXLRange mit_a = worksheet.Range(worksheet.Cell(rowDataGridTimeScaleWeeks + 2, 1).Address,
                worksheet.Cell(rowsDataGrid + rowDataGridTimeScaleWeeks + 1, 1).Address);
            // Column A from row 5 down is styled like the left header of the window and holds one
            // text per row of AbtMitarbeiter.
            mit_a.Style.Font.FontSize = 10;
            mit_a.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
            mit_a.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

            var LeftHederdBackground = XLColor.FromHtml
                (((System.Windows.Media.Color)(FindResource("DataGridLeftHederdBackground"))).ToString());
            var LeftHederdBorderBrush = XLColor.FromHtml(
                ((System.Windows.Media.Color)(FindResource("DataGridLeftHederdBorderBrush"))).ToString());
            mit_a.Style.Fill.BackgroundColor = LeftHederdBackground;
            mit_a.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
            mit_a.Style.Border.LeftBorderColor = LeftHederdBorderBrush;
            mit_a.Style.Border.TopBorder = XLBorderStyleValues.Thin;
            mit_a.Style.Border.TopBorderColor = LeftHederdBorderBrush;
            mit_a.Style.Border.RightBorder = XLBorderStyleValues.Thin;
            mit_a.Style.Border.RightBorderColor = LeftHederdBorderBrush;
            mit_a.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
            mit_a.Style.Border.BottomBorderColor = LeftHederdBorderBrush;



            //"A3:A4"
            IXLRange Mit_ao = worksheet.Range("A3:A4");
            // A3:A4 is the corner cell pair left of the time scale. It gets the row labels written
            // at the end of this method, aligned right towards the day columns.
            Mit_ao.Style.Font.FontSize = 11;
            Mit_ao.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
            Mit_ao.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

            Mit_ao.Style.Fill.BackgroundColor =
            XLColor.FromHtml(((System.Windows.Media.Color)(
                FindResource("DataGridCornerTopHederdBackground"))).ToString());
            Mit_ao.Style.Border.TopBorder = XLBorderStyleValues.Thin;
            Mit_ao.Style.Border.TopBorderColor = LeftHederdBorderBrush;
            Mit_ao.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
            Mit_ao.Style.Border.LeftBorderColor = LeftHederdBorderBrush;
            Mit_ao.Style.Border.TopBorder = XLBorderStyleValues.Thin;
            Mit_ao.Style.Border.TopBorderColor = LeftHederdBorderBrush;



            // The title shows the loaded period as first and last month with year. Month names
            // follow the current culture.
            worksheet.Cell(1, 1).Value = string.Format("Schichtplan {0:MMMM yyyy} - {1:MMMM yyyy}",
                LadezeitraumVon, LadezeitraumBis);
            worksheet.Cell(2, 1).Value = Facade.Instance.GetOrganisationName(0);


            // The footer prints the program title and the moment of export as day.month.year
            // hours:minutes.
            worksheet.PageSetup.Footer.Center.AddText(
                string.Format("{0} [{1:dd.MM.yyyy HH:mm}]", SuiteI18N.Res("Programtitle"), DateTime.Now));

            //B3:G3
            int wochencolmn = 2;
            // zusgm is one past the last day column. The loop writes the day number of Tage[i - 2]
            // into row 4 of column i, so column B holds the first loaded day.
            int zusgm = (int)(wochencolmn + colsDataGrid);
            for (int i = 2; i < zusgm; i++)
            {

                worksheet.Cell(rowDataGridTimeScaleWeeks + 1, i).Value = Tage[i - 2].Day;

            }

            // Row 3 gets one merged cell per month. wochencolmnMerge holds the first column of the
            // month in progress. When the month changes at index columnE, the previous month ends
            // at column columnE + 1, which is where day columnE - 1 sits. At the last index the
            // run ends at that day's own column, columnE + 2. For a first month of 31 days, the
            // change comes at columnE = 31, so B3 through column 32 are merged, and the next month
            // starts in column 33.
            int wochencolmnMerge = 2, columnE = 0;
            int columnMergeEnd = 0;

            var monatVergleich = Tage[0].Month;
            for (columnE = 0; columnE < Tage.Count; columnE++)
            {
                if ((Tage[columnE].Month != monatVergleich) || (columnE == Tage.Count - 1))
                {

                    if (columnE != Tage.Count - 1)
                    {
                        columnMergeEnd = columnE + 1;
                    }
                    else
                    {
                        columnMergeEnd = columnE + 2;
                    }
                    //Monat/Jahr merge
                    IXLRange mergeRange = worksheet.Range(worksheet.Cell(rowDataGridTimeScaleWeeks,
                        wochencolmnMerge).Address, worksheet.Cell(rowDataGridTimeScaleWeeks,
                        columnMergeEnd).Address);
                    // The value written is a full DateTime from the month just closed. The "MMMM
                    // yyyy" format on row 3 hides its day part. The loaded period is whole months
                    // (see BuildZeitskala), so the last index always closes the last month.
                    worksheet.Cell(rowDataGridTimeScaleWeeks, wochencolmnMerge).Value = Tage[columnE - 1];
                    mergeRange.Merge();
                    // The next month's run starts at the column of the day whose month differed,
                    // that is, the day at index columnE.
                    wochencolmnMerge = columnE + 2;
                    monatVergleich = Tage[columnE].Month;
                }
            }

            // Row texts start in row 5, in the order of AbtMitarbeiter. Department rows are set in
            // bold, as in the window.
            var zusgmr = rowDataGridTimeScaleWeeks + 2;

            foreach (AbtMitarbeiter tmpa in AbtMitarbeiter)
            {

                //A21:A34
                worksheet.Cell(zusgmr, 1).Value = tmpa.Bezeichnung;
                if (tmpa.IsAbteilung)
                {
                    worksheet.Cell(zusgmr, 1).Style.Font.SetBold();
                }

                zusgmr++;
            }

            // Weekend days get one fill over their whole data column and another on their
            // day-number cell in row 4. The cell loop below runs afterwards, so a cell with its
            // own background overwrites the weekend fill.
            for (int i = 0; i < Tage.Count; i++)
            {
                if (Tage[i].DayOfWeek != DayOfWeek.Saturday && Tage[i].DayOfWeek != DayOfWeek.Sunday)
                {
                    continue;
                }
                IXLRange we_tag = worksheet.Range(worksheet.Cell
                    (rowDataGridTimeScaleWeeks + 2, i + 2).Address, worksheet.Cell
                    (rowsDataGrid + rowDataGridTimeScaleWeeks + 1, i + 2).Address);
                we_tag.Style.Fill.BackgroundColor = XLColor.FromHtml(
                    ((MediaColor)FindResource("DataGridGridWeekDaysColorAllCells")).ToString());

                IXLRange we_tag_1 = worksheet.Range(worksheet.Cell(
                    rowDataGridTimeScaleWeeks + 1, i + 2).Address, worksheet.Cell(
                    rowDataGridTimeScaleWeeks + 1, i + 2).Address);
                we_tag_1.Style.Fill.BackgroundColor = XLColor.FromHtml(
                    ((MediaColor)FindResource("DataGridGridWeekDaysColorNurSpalte")).ToString());


            }

            // FuelleAbteilungen always adds a row to AbtMitarbeiter and Zeilen together, so row r
            // of Zeilen lands next to its text in column A. Cell k of a row goes to column k + 2,
            // the column of Tage[k].
            int coldataTimerScaleEnd = 2;
            var rowdataTimerScaleEnd = rowDataGridTimeScaleWeeks + 2;
            foreach (UebersichtZeile tmpdataTimerScaleEnd in Zeilen)
            {

                coldataTimerScaleEnd = 2;
                //B6:Tage.Count+1D18
                foreach (UebersichtZelle cell1 in
                    tmpdataTimerScaleEnd.Zellen)
                {


                    worksheet.Cell(rowdataTimerScaleEnd,
                        coldataTimerScaleEnd).Value = cell1.Text.Trim();


                    // A cell without its own background keeps the weekend or default fill.
                    // Otherwise the brush's string form is converted into a ClosedXML colour.
                    if (cell1.Background != null)
                    {

                        worksheet.Cell(rowdataTimerScaleEnd, coldataTimerScaleEnd).Style.Fill
                            .BackgroundColor = XLColor.FromHtml(
                            cell1.Background.ToString());
                    }
                    coldataTimerScaleEnd++;
                }
                rowdataTimerScaleEnd++;
            }
            //statisch
            worksheet.Cell(rowDataGridTimeScaleWeeks, 1).Value = SuiteI18N.Res("DialogSchichtenuebersichtMonatJahr");
            worksheet.Cell(rowDataGridTimeScaleWeeks + 1, 1).Value = SuiteI18N.Res("DialogSchichtenuebersichtDatumTag");

            // Errors while saving are not caught here. They reach the caller, and Excel_Click logs
            // them.
            workbook.SaveAs(filename);
            return filename;
        }
    }
}
