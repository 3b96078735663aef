/*
 * Turns a list of report rows into an Excel workbook with ClosedXML and saves it to a temporary
 * .xlsx file. GetAnwesenheitAbwesenheitData supplies the rows. The sheet first gets a page setup
 * and a five-line report head, then a table that starts at row 7. The table has one column-title
 * row, built from the first row's Names, followed by one sheet row per data row, styled as a month
 * title, an employee line or a month sum. The file path comes back in a StringHashMap.
 */
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.Common.Core.Zeiterfassung.Berichte;
using Evrolor.Zeiterfassung.Data;
using EvroLor.Utils;
using ClosedXML.Excel;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using Stimulsoft.Report.Engine;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Drawing;

namespace QuavaTor.Businnes.Service
{
    public partial class BerichtService
    {
        /// <summary>
        /// Builds and saves the workbook in one pass, so all cell styling is set row by row while
        /// the loop walks the data. The lang argument is not read here. Texts come from I18N
        /// through MonatsberichtConst keys or literal keys.
        /// </summary>
        private static StringHashMap GetBerichtMonatlichAnwesenheitAbwesenheit_xls(BerichtOptionenMonatlichAnwesenheitAbwesenheit bOpt, StringHashMap I18N, string lang)
        {
            // Every row carries a Names array of column titles, parallel Values and Types arrays,
            // and the flags IsMonat, IsMitarbeiter and IsMonatSumme that pick how it is drawn. If
            // the list is empty, the loop below never runs and the sheet holds only the report
            // head.
            var rows = GetAnwesenheitAbwesenheitData(bOpt);

            // The single sheet is named "Bericht", and all cell addresses below refer to it.
            var workbook = new XLWorkbook();
            var worksheet = workbook.Worksheets.Add("Bericht");
            #region layout
            // The 12-point size is used for the two title lines. The 9-point size is used for the
            // info lines and every table cell. rowHeight applies to the three info rows.
            var defaultFontSizeText = 12f;
            var defaultFontSizeCells = 9f;
            var rowHeight = 18;
            var headerText = (string)I18N.Value(MonatsberichtConst.Monatsbericht);

            // The light grey border marks only the column-title row. The blue shade serves as
            // border colour on data rows and as fill of the column titles. The grey fill marks
            // month titles and month sums.
            XLColor cFilterBorder = XLColor.FromColor(Color.FromArgb(180, 180, 180));
            XLColor cHeaderBorder = XLColor.FromColor(Color.FromArgb(70, 130, 180));
            XLColor cHeaderBackground = XLColor.FromColor(Color.FromArgb(70, 130, 180));
            XLColor cHeaderColor = XLColor.FromColor(Color.White);
            XLColor cSummeBackground = XLColor.FromColor(Color.FromArgb(230, 230, 230));

            // Sets landscape A4 with narrow side margins and no header or footer margin, so the
            // wide table uses most of the page.
            worksheet.PageSetup.PageOrientation = XLPageOrientation.Landscape;
            worksheet.PageSetup.PaperSize = XLPaperSize.A4Paper;
            worksheet.PageSetup.Margins.Top = zellenHoehe;
            worksheet.PageSetup.Margins.Bottom = 0.25;
            worksheet.PageSetup.Margins.Left = 0.10;
            worksheet.PageSetup.Margins.Right = 0.10;
            worksheet.PageSetup.Margins.Footer = 0;
            worksheet.PageSetup.Margins.Header = 0;
            worksheet.PageSetup.CenterHorizontally = false;
            worksheet.PageSetup.CenterVertically = false;
            // Rows 1–2 hold the organisation name and report title. Rows 3–5 hold range, creator
            // and print time. The 6-point row 6 is a spacer before the table at row 7.
            worksheet.Row(1).Height = 22;
            worksheet.Row(2).Height = 22;
            worksheet.Row(3).Height = rowHeight;
            worksheet.Row(4).Height = rowHeight;
            worksheet.Row(5).Height = rowHeight;
            worksheet.Row(6).Height = 6;
            // Only the first two columns get a fixed width. Any further data columns keep the
            // sheet default.
            worksheet.Column(1).Width = 16;
            worksheet.Column(2).Width = 16;

            // The style is applied to the range A1:A2 before values are written, so both title
            // cells share bold 12-point Arial, left-aligned.
            var headerStyle = worksheet.Range("A1:A2");
            headerStyle.Style.Font.FontSize = defaultFontSizeText;
            headerStyle.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
            headerStyle.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
            headerStyle.Style.Font.Bold = true;
            headerStyle.Style.Font.FontName = "Arial";
            // Row 1 shows the organisation name returned by the facade for argument 0.
            worksheet.Cell(1, 1).Value = Facade.Instance.GetOrganisationName(0);
            // The cast yields null when the I18N lookup gives nothing, and the ?? then writes an
            // empty string instead.
            worksheet.Cell(2, 1).Value = headerText ?? "";

            var reportinfoStyle = worksheet.Range("A3:A5");
            reportinfoStyle.Style.Font.FontSize = defaultFontSizeCells;
            reportinfoStyle.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
            reportinfoStyle.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
            reportinfoStyle.Style.Font.FontName = "Arial";
            // The range text is "<Von label> <from date>      <Bis label> <to date>". The six
            // spaces separate the two halves. Both dates use the current culture's short date
            // format, so the text differs per locale.
            worksheet.Cell(3, 1).Value =
                (string)I18N.Value(MonatsberichtConst.Von) +
                " " +
                bOpt.Von.ToShortDateString() +
                "      " +
                (string)I18N.Value(MonatsberichtConst.Bis) +
                " " +
                bOpt.Bis.ToShortDateString()
                ;
            // Shows who created the report, taken from the employee currently logged in. FullName
            // is read directly, so a missing logged-in employee would throw here.
            worksheet.Cell(4, 1).Value =
                (string)I18N.Value("I18N.LblBerichtErstellerDP") +
                " " +
                MitarbeiterService.ErmittleAktuellEingeloggtenMitarbeiter().FullName;
            // The print timestamp uses local time. DateTime.Now is read twice, once for the date
            // and once for the time.
            worksheet.Cell(5, 1).Value =
                (string)I18N.Value("I18N.Druckdatum") +
                ": " +
                DateTime.Now.ToShortDateString() +
                " " +
                DateTime.Now.ToLongTimeString();

            // The centred footer on each printed page carries the program title from the suite's
            // resources.
            worksheet.PageSetup.Footer.Center.AddText(
                string.Format("{0}",
                Evrolor.Suite.Core.Services.SuiteI18N.Res("Programtitle", null))
            );
            #endregion

            #region Inhalt

            // column is the running 1-based column index. It is reset to 1 or 2 for each data row,
            // so it only carries over inside the column-title block.
            var column = 1;
            // Guards the column-title row so it is written exactly once, during the first loop
            // pass. That same pass then draws the first data row one line lower.
            bool columnSetted = false;
            // Row 7 is the first table row, directly after the head rows 1–5 and the spacer row 6.
            int rowOffset = 7; //Kopfzeile beachten
            // Each item is written to one sheet row. Items with none of the three flags still use
            // up a row, which stays empty because no branch touches its cells.
            foreach (var item in rows)
            {
                // Example: if rows[0].Names has 3 entries, titles go to A7 ("Beschaeftigter"
                // label) and B7–D7. rowOffset then becomes 8, where the first item is written.
                if (!columnSetted)
                {
                    worksheet.Cell(rowOffset, column).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                    worksheet.Cell(rowOffset, column).Style.Border.LeftBorderColor = cFilterBorder;
                    worksheet.Cell(rowOffset, column).Style.Border.RightBorder = XLBorderStyleValues.Thin;
                    worksheet.Cell(rowOffset, column).Style.Border.RightBorderColor = cFilterBorder;

                    worksheet.Cell(rowOffset, column).Style.Border.InsideBorder = XLBorderStyleValues.None;

                    worksheet.Cell(rowOffset, column).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                    worksheet.Cell(rowOffset, column).Style.Border.TopBorderColor = cFilterBorder;
                    worksheet.Cell(rowOffset, column).Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                    worksheet.Cell(rowOffset, column).Style.Border.BottomBorderColor = cFilterBorder;
                    worksheet.Cell(rowOffset, column).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                    worksheet.Cell(rowOffset, column).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                    worksheet.Cell(rowOffset, column).Style.Alignment.SetWrapText(true);
                    worksheet.Cell(rowOffset, column).Style.Font.FontSize = defaultFontSizeCells;
                    worksheet.Cell(rowOffset, column).Style.Fill.BackgroundColor = cHeaderBackground;
                    worksheet.Cell(rowOffset, column).Style.Font.FontColor = cHeaderColor;
                    worksheet.Cell(rowOffset, column).Style.Font.FontName = "Arial";
                    worksheet.Cell(rowOffset, column).DataType = XLDataType.Text;
                    // Column A's title is the employee label. The data titles follow from column B
                    // onward.
                    worksheet.Cell(rowOffset, column).SetValue(
                        (string)I18N.Value(MonatsberichtConst.Beschaeftigter));
                    column++;

                    // The titles come from the first row only, so every row is expected to share
                    // the same Names layout.
                    for (int i = 0; i < rows[0].Names.Length; i++)
                    {
                        worksheet.Cell(rowOffset, column).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                        worksheet.Cell(rowOffset, column).Style.Border.LeftBorderColor = cFilterBorder;
                        worksheet.Cell(rowOffset, column).Style.Border.RightBorder = XLBorderStyleValues.Thin;
                        worksheet.Cell(rowOffset, column).Style.Border.RightBorderColor = cFilterBorder;

                        worksheet.Cell(rowOffset, column).Style.Border.InsideBorder = XLBorderStyleValues.None;

                        worksheet.Cell(rowOffset, column).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                        worksheet.Cell(rowOffset, column).Style.Border.TopBorderColor = cFilterBorder;
                        worksheet.Cell(rowOffset, column).Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                        worksheet.Cell(rowOffset, column).Style.Border.BottomBorderColor = cFilterBorder;
                        worksheet.Cell(rowOffset, column).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                        worksheet.Cell(rowOffset, column).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                        worksheet.Cell(rowOffset, column).Style.Alignment.SetWrapText(true);
                        worksheet.Cell(rowOffset, column).Style.Font.FontSize = defaultFontSizeCells;
                        worksheet.Cell(rowOffset, column).Style.Fill.BackgroundColor = cHeaderBackground;
                        worksheet.Cell(rowOffset, column).Style.Font.FontColor = cHeaderColor;
                        worksheet.Cell(rowOffset, column).Style.Font.FontName = "Arial";
                        worksheet.Cell(rowOffset, column).DataType = XLDataType.Text;
                        worksheet.Cell(rowOffset, column).SetValue(rows[0].Names[i]);
                        column++;
                    }
                    // Marking the flag and moving rowOffset down here makes the current item land
                    // below the title row instead of overwriting it.
                    columnSetted = true;
                    rowOffset++;
                }
                // A month title row puts the full month name and four-digit year in column A on
                // grey fill. The later column loop gives its remaining cells the same fill and
                // borders, but no values.
                if (item.IsMonat) //Monatsbetitel
                {
                    column = 1;
                    worksheet.Cell(rowOffset, column).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                    worksheet.Cell(rowOffset, column).Style.Border.LeftBorderColor = cHeaderBorder;
                    worksheet.Cell(rowOffset, column).Style.Border.RightBorder = XLBorderStyleValues.Thin;
                    worksheet.Cell(rowOffset, column).Style.Border.RightBorderColor = cHeaderBorder;

                    worksheet.Cell(rowOffset, column).Style.Border.InsideBorder = XLBorderStyleValues.None;

                    worksheet.Cell(rowOffset, column).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                    worksheet.Cell(rowOffset, column).Style.Border.TopBorderColor = cHeaderBorder;
                    worksheet.Cell(rowOffset, column).Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                    worksheet.Cell(rowOffset, column).Style.Border.BottomBorderColor = cHeaderBorder;
                    worksheet.Cell(rowOffset, column).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                    worksheet.Cell(rowOffset, column).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                    worksheet.Cell(rowOffset, column).Style.Font.FontSize = defaultFontSizeCells;
                    worksheet.Cell(rowOffset, column).Style.Fill.BackgroundColor = cSummeBackground;
                    worksheet.Cell(rowOffset, column).Style.Font.FontName = "Arial";
                    worksheet.Cell(rowOffset, column).DataType = XLDataType.Text;
                    // "MMMM yyyy" is formatted with the current culture, so the month name follows
                    // the locale.
                    worksheet.Cell(rowOffset, column).SetValue(item.Monat.ToString("MMMM yyyy"));
                }
                else if (item.IsMitarbeiter)
                {
                    // An employee row gets border, alignment and font styling in column A. No
                    // value is written to column A in this branch.
                    column = 1;
                    worksheet.Cell(rowOffset, column).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                    worksheet.Cell(rowOffset, column).Style.Border.LeftBorderColor = cHeaderBorder;
                    worksheet.Cell(rowOffset, column).Style.Border.RightBorder = XLBorderStyleValues.Thin;
                    worksheet.Cell(rowOffset, column).Style.Border.RightBorderColor = cHeaderBorder;

                    worksheet.Cell(rowOffset, column).Style.Border.InsideBorder = XLBorderStyleValues.None;

                    worksheet.Cell(rowOffset, column).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                    worksheet.Cell(rowOffset, column).Style.Border.TopBorderColor = cHeaderBorder;
                    worksheet.Cell(rowOffset, column).Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                    worksheet.Cell(rowOffset, column).Style.Border.BottomBorderColor = cHeaderBorder;
                    worksheet.Cell(rowOffset, column).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                    worksheet.Cell(rowOffset, column).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                    worksheet.Cell(rowOffset, column).Style.Font.FontSize = defaultFontSizeCells;
                    worksheet.Cell(rowOffset, column).Style.Font.FontName = "Arial";
                    worksheet.Cell(rowOffset, column).DataType = XLDataType.Text;
                }
                else if (item.IsMonatSumme)
                {
                    // A month sum row shows the bold, right-aligned "Ergebnis" label in column A
                    // on grey fill, which sets it apart from employee rows.
                    column = 1;
                    worksheet.Cell(rowOffset, column).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                    worksheet.Cell(rowOffset, column).Style.Border.LeftBorderColor = cHeaderBorder;
                    worksheet.Cell(rowOffset, column).Style.Border.RightBorder = XLBorderStyleValues.Thin;
                    worksheet.Cell(rowOffset, column).Style.Border.RightBorderColor = cHeaderBorder;

                    worksheet.Cell(rowOffset, column).Style.Border.InsideBorder = XLBorderStyleValues.None;

                    worksheet.Cell(rowOffset, column).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                    worksheet.Cell(rowOffset, column).Style.Border.TopBorderColor = cHeaderBorder;
                    worksheet.Cell(rowOffset, column).Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                    worksheet.Cell(rowOffset, column).Style.Border.BottomBorderColor = cHeaderBorder;
                    worksheet.Cell(rowOffset, column).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
                    worksheet.Cell(rowOffset, column).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                    worksheet.Cell(rowOffset, column).Style.Font.FontSize = defaultFontSizeCells;
                    worksheet.Cell(rowOffset, column).Style.Fill.BackgroundColor = cSummeBackground;
                    worksheet.Cell(rowOffset, column).Style.Font.FontName = "Arial";
                    worksheet.Cell(rowOffset, column).Style.Font.Bold = true;
                    worksheet.Cell(rowOffset, column).DataType = XLDataType.Text;
                    worksheet.Cell(rowOffset, column).SetValue((string)I18N.Value(MonatsberichtConst.Ergebnis));
                }

                // Data cells always start in column B, matching the column titles written after
                // the employee column.
                column = 2;//2. Spalte
                // The column count is taken from rows[1].Names, not from the current item. So as
                // soon as the loop runs, the list needs at least two entries, and every item's
                // Values and Types must be at least that long.
                for (int i = 0; i < rows[1].Names.Length; i++)
                {
                    // Month title rows only get grey fill and borders here, so the title band runs
                    // across the whole table width.
                    if (item.IsMonat)
                    {
                        worksheet.Cell(rowOffset, column).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                        worksheet.Cell(rowOffset, column).Style.Border.LeftBorderColor = cHeaderBorder;
                        worksheet.Cell(rowOffset, column).Style.Border.RightBorder = XLBorderStyleValues.Thin;
                        worksheet.Cell(rowOffset, column).Style.Border.RightBorderColor = cHeaderBorder;

                        worksheet.Cell(rowOffset, column).Style.Border.InsideBorder = XLBorderStyleValues.None;

                        worksheet.Cell(rowOffset, column).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                        worksheet.Cell(rowOffset, column).Style.Border.TopBorderColor = cHeaderBorder;
                        worksheet.Cell(rowOffset, column).Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                        worksheet.Cell(rowOffset, column).Style.Border.BottomBorderColor = cHeaderBorder;
                        worksheet.Cell(rowOffset, column).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                        worksheet.Cell(rowOffset, column).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                        worksheet.Cell(rowOffset, column).Style.Font.FontSize = defaultFontSizeCells;
                        worksheet.Cell(rowOffset, column).Style.Fill.BackgroundColor = cSummeBackground;
                        worksheet.Cell(rowOffset, column).Style.Font.FontName = "Arial";
                    }
                    else if (item.IsMitarbeiter)
                    {
                        worksheet.Cell(rowOffset, column).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                        worksheet.Cell(rowOffset, column).Style.Border.LeftBorderColor = cHeaderBorder;
                        worksheet.Cell(rowOffset, column).Style.Border.RightBorder = XLBorderStyleValues.Thin;
                        worksheet.Cell(rowOffset, column).Style.Border.RightBorderColor = cHeaderBorder;

                        worksheet.Cell(rowOffset, column).Style.Border.InsideBorder = XLBorderStyleValues.None;

                        worksheet.Cell(rowOffset, column).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                        worksheet.Cell(rowOffset, column).Style.Border.TopBorderColor = cHeaderBorder;
                        worksheet.Cell(rowOffset, column).Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                        worksheet.Cell(rowOffset, column).Style.Border.BottomBorderColor = cHeaderBorder;
                        worksheet.Cell(rowOffset, column).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                        worksheet.Cell(rowOffset, column).Style.Font.FontSize = defaultFontSizeCells;
                        worksheet.Cell(rowOffset, column).Style.Font.FontName = "Arial";

                        // FormatValue turns the raw value into display text. The result "0" is
                        // treated as "nothing to show", and the cell keeps its borders but stays
                        // blank.
                        string value = FormatValue(item.Values[i]);

                        if (value != "0")
                        {
                            // A non-null type accepted by IsNummer marks a count-like value. It is
                            // stored as a real number so Excel can calculate with it. Every other
                            // value, including ones with a null type, is written as formatted
                            // text.
                            if (item.Types[i] != null && IsNummer(item.Types[i]))
                            {
                                worksheet.Cell(rowOffset, column).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                worksheet.Cell(rowOffset, column).DataType = XLDataType.Number;
                                // Writes the raw value, not the formatted text, and casts it to
                                // decimal. The value's runtime type must therefore allow that
                                // cast.
                                worksheet.Cell(rowOffset, column).SetValue((decimal)item.Values[i]);
                            }
                            else //Format to TimeFormat
                            {
                                // Text values are left-aligned and typed as text, so Excel keeps
                                // the formatted time string as written and does not reinterpret
                                // it.
                                worksheet.Cell(rowOffset, column).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                                worksheet.Cell(rowOffset, column).DataType = XLDataType.Text;
                                worksheet.Cell(rowOffset, column).SetValue(value);
                            }
                        }
                    }
                    else if (item.IsMonatSumme)
                    {
                        worksheet.Cell(rowOffset, column).Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                        worksheet.Cell(rowOffset, column).Style.Border.LeftBorderColor = cHeaderBorder;
                        worksheet.Cell(rowOffset, column).Style.Border.RightBorder = XLBorderStyleValues.Thin;
                        worksheet.Cell(rowOffset, column).Style.Border.RightBorderColor = cHeaderBorder;

                        worksheet.Cell(rowOffset, column).Style.Border.InsideBorder = XLBorderStyleValues.None;

                        worksheet.Cell(rowOffset, column).Style.Border.TopBorder = XLBorderStyleValues.Thin;
                        worksheet.Cell(rowOffset, column).Style.Border.TopBorderColor = cHeaderBorder;
                        worksheet.Cell(rowOffset, column).Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                        worksheet.Cell(rowOffset, column).Style.Border.BottomBorderColor = cHeaderBorder;
                        worksheet.Cell(rowOffset, column).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                        worksheet.Cell(rowOffset, column).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                        worksheet.Cell(rowOffset, column).Style.Font.FontSize = defaultFontSizeCells;
                        worksheet.Cell(rowOffset, column).Style.Fill.BackgroundColor = cSummeBackground;
                        worksheet.Cell(rowOffset, column).Style.Font.Bold = true;
                        worksheet.Cell(rowOffset, column).Style.Font.FontName = "Arial";

                        // Sum cells show only numeric columns, and only when the raw value's
                        // string form is not "0". Text-type columns in a sum row stay empty but
                        // get the grey, bold styling. Unlike employee rows, FormatValue is not
                        // used here.
                        if (item.Types[i] != null && IsNummer(item.Types[i]) && item.Values[i].ToString() != "0")
                        {
                            worksheet.Cell(rowOffset, column).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                            worksheet.Cell(rowOffset, column).DataType = XLDataType.Number;
                            worksheet.Cell(rowOffset, column).SetValue((decimal)item.Values[i]);
                        }
                    }
                    // Moves to the next data column. This runs for every Names index, even for
                    // rows where no branch wrote anything.
                    column += 1;
                }
                // Each item uses up exactly one sheet row, whichever branch ran.
                rowOffset += 1;
            }
            #endregion
            #region SaveReport
            // The result map carries only the file location. The workbook itself is not returned.
            StringHashMap ret = new StringHashMap();
            // The path is a unique temp file name with ".xlsx" appended, so SaveAs writes to that
            // new suffixed path.
            string excelTempFile = Path.GetTempFileName() + ".xlsx";
            workbook.SaveAs(excelTempFile);
            // Callers look up the saved file under the key "excel".
            ret.Add("excel", excelTempFile);
            #endregion
            // The file stays on disk after return. Nothing in this method deletes it.
            return ret;
        }
    }
}
