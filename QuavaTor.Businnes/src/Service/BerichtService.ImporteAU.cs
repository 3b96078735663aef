/*
 * Builds a landscape A4 Excel report of eAU import results with ClosedXML and saves it to a
 * temporary file. Rows 1–2 hold the organisation name and the report title, rows 3–4 hold the
 * creator and the print time, and row 5 is a thin spacer. Row 6 holds the column headings, and
 * each entry of `reports` then fills one bordered row from row 7 down. The only output is the path
 * of the saved file, which is returned in a `StringHashMap` under the key "excel".
 */
using Evrolor.Common.Core;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data;
using EvroLor.Utils.Data.BL;
using QuavaTor.Common;
using Stimulsoft.Base;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Windows;
using ClosedXML.Excel;
using System.Drawing;


namespace QuavaTor.Businnes.Service
{
    /// <summary>
    /// Summary description for BerichtService
    /// </summary>
    public partial class BerichtService
    {
        public static string fontName = "Arial";

        /// <summary>
        /// Takes the import rows in the order given and writes them in that order. An empty list
        /// still produces a valid file that has only the heading block and the column headings.
        /// </summary>
        public static StringHashMap GetImporteAUReport(List<Import_eAU_Details> reports)
        {
            StringHashMap ret = new StringHashMap();

            float headingFontSize = 11.0f;
            float footerFontSize = 9.0f;
            // A light grey for all cell borders, and a steel blue with white text for the header
            // row.
            XLColor lineColor = XLColor.FromArgb(180, 180, 180);
            XLColor backGroundColor = XLColor.FromArgb(70, 130, 180);
            XLColor fontColor = XLColor.FromArgb(255, 255, 255);

            // Only the `SuiteI18N.Res` label lookups use this culture. Date and time values go
            // through `ToShortDateString` and `ToLongTimeString`, which follow the thread's
            // current culture.
            string culture = "de-DE";

            //Pfade zu den Excel Dateien.
            string Excel = Path.GetTempFileName() + ".xlsx";


            #region Init

            // The workbook is built in memory and written to disk only by `SaveAs` at the end.
            XLWorkbook wb = new XLWorkbook();
            IXLWorksheet WS = wb.Worksheets.Add("Bericht");
            WS.PageSetup.PageOrientation = XLPageOrientation.Landscape;
            WS.PageSetup.PaperSize = XLPaperSize.A4Paper;
            // The top margin comes from the class member `zellenHoehe`, while the other margins
            // are fixed values here. Header and footer margins are zero.
            WS.PageSetup.Margins.Top = zellenHoehe;
            WS.PageSetup.Margins.Bottom = 0.25;
            WS.PageSetup.Margins.Left = 0.1;
            WS.PageSetup.Margins.Right = 0.1;
            WS.PageSetup.Margins.Footer = 0;
            WS.PageSetup.Margins.Header = 0;
            WS.PageSetup.CenterHorizontally = false;
            WS.PageSetup.CenterVertically = false;


            //Zeilenhöhen
            WS.Row(1).Height = 22;
            WS.Row(2).Height = 22;
            WS.Row(3).Height = 18;
            WS.Row(4).Height = 18;
            // Row 5 is only 6 points high, so it acts as a visual gap between the heading block
            // and the table.
            WS.Row(5).Height = 6;

            //Spaltenbreite
            WS.Column(1).Width = 8;
            WS.Column(2).Width = 12;
            WS.Column(3).Width = 20;
            WS.Column(4).Width = 12;
            WS.Column(5).Width = 12;
            WS.Column(6).Width = 16;
            // Column G is by far the widest because it takes the free-text details, which wrap
            // inside the cell.
            WS.Column(7).Width = 60;

            #region  Ersten und/oder Zeiten Kopfzeilen mit firmen Angaben

            // Only column A of rows 1–2 is styled; the long texts there spill over into the empty
            // neighbouring cells.
            var heading = WS.Range("A1:A2");
            heading.Style.Font.FontSize = headingFontSize;
            heading.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
            heading.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
            heading.Style.Font.Bold = true;
            heading.Style.Font.FontName = "Arial";

            // Kopfzeile 
            WS.Cell(1, 1).Value = Facade.Instance.GetOrganisationName();
            WS.Cell(2, 1).Value = "Import eAU Bericht";


            #endregion

            // The range reaches row 5, but only rows 3 and 4 receive text.
            var footing = WS.Range("A3:A5");
            footing.Style.Font.FontSize = footerFontSize;
            footing.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
            footing.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
            footing.Style.Font.FontName = "Arial";

            // The creator line names the employee who is currently logged in, not the person the
            // report is about.
            WS.Cell(3, 1).Value = SuiteI18N.Res("LblBerichtErstellerDP", culture) + " " + MitarbeiterService.ErmittleAktuellEingeloggtenMitarbeiter().FullName;
            WS.Cell(4, 1).Value = SuiteI18N.Res("DialogBerichteDruckdatum", culture) + ": " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString();
            // This centred page footer appears on every printed page. It is separate from the
            // cell-based footing in rows 3–4.
            WS.PageSetup.Footer.Center.AddText($"{SuiteI18N.Res("Programtitle", culture)}");

            //Überschriften
            var rowNumber = 6;

            #region Überschriften
            // The header band is row 6 across columns A to G, matching the seven data columns
            // filled in the loop.
            var top = WS.Range(WS.Cell(rowNumber, 1).Address, WS.Cell(rowNumber, 7).Address);
            top.Style.Font.FontSize = 10;
            top.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
            top.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
            top.Style.Border.LeftBorderColor = lineColor;
            top.Style.Border.RightBorder = XLBorderStyleValues.Thin;
            top.Style.Border.RightBorderColor = lineColor;
            top.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
            top.Style.Border.InsideBorderColor = lineColor;
            top.Style.Border.TopBorder = XLBorderStyleValues.Thin;
            top.Style.Border.TopBorderColor = lineColor;
            top.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
            top.Style.Border.BottomBorderColor = lineColor;
            top.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
            top.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

            top.Style.Alignment.SetWrapText(true);
            // This overrides the font size 10 set above, so header cells end up at 11 points; the
            // later assignment wins.
            top.Style.Font.FontSize = headingFontSize;
            top.Style.Fill.BackgroundColor = backGroundColor;
            top.Style.Font.FontColor = fontColor;
            top.Style.Font.FontName = "Arial";
            top.DataType = XLDataType.Text;

            // Two headings are fixed German literals, while the others come from resources in the
            // `de-DE` culture.
            WS.Cell(rowNumber, 1).Value = "Reihe";
            WS.Cell(rowNumber, 2).Value = SuiteI18N.Res("DialogBerichtePersonalnummer", culture);
            WS.Cell(rowNumber, 3).Value = SuiteI18N.Res("DialogBerichteMitarbeitername", culture);
            WS.Cell(rowNumber, 4).Value = SuiteI18N.Res("DialogBerichteLblVon", culture);
            WS.Cell(rowNumber, 5).Value = SuiteI18N.Res("DialogBerichteLblBis", culture);
            WS.Cell(rowNumber, 6).Value = "Aktionsergebnis";
            WS.Cell(rowNumber, 7).Value = SuiteI18N.Res("DialogLizenzenBtnDetails", culture);


            // Data rows start at row 7, directly below the headings.
            rowNumber += 1;

            #endregion

            #endregion
            
            #region  Abwesenheiten

            foreach (var r in reports)
            {
                // Styling is applied row by row, so each data row gets its own full border box.
                var bottom = WS.Range(WS.Cell(rowNumber, 1).Address, WS.Cell(rowNumber, 7).Address);
                bottom.Style.Font.FontSize = 10;
                bottom.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Top);
                bottom.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                bottom.Style.Border.LeftBorderColor = lineColor;
                bottom.Style.Border.RightBorder = XLBorderStyleValues.Thin;
                bottom.Style.Border.RightBorderColor = lineColor;
                bottom.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                bottom.Style.Border.InsideBorderColor = lineColor;
                bottom.Style.Border.TopBorder = XLBorderStyleValues.Thin;
                bottom.Style.Border.TopBorderColor = lineColor;
                bottom.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                bottom.Style.Border.BottomBorderColor = lineColor;

                bottom.Style.Alignment.SetWrapText(true);
                // This replaces the size 10 set a few lines above, so data cells print at the
                // footer size of 9 points.
                bottom.Style.Font.FontSize = footerFontSize;
                bottom.Style.Font.FontName = "Arial";
                bottom.DataType = XLDataType.Text;

                // The two identifying columns, row number and personnel number, are right-aligned.
                // The text columns are left-aligned.
                WS.Cell(rowNumber, 1).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
                WS.Cell(rowNumber, 2).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
                WS.Cell(rowNumber, 3).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                WS.Cell(rowNumber, 4).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                WS.Cell(rowNumber, 5).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                WS.Cell(rowNumber, 6).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                WS.Cell(rowNumber, 7).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);


                // Column A is typed as a number so the import row index sorts numerically,
                // although the range above was set to text.
                WS.Cell(rowNumber, 1).DataType = XLDataType.Number;
                WS.Cell(rowNumber, 1).SetValue(r.row);
                WS.Cell(rowNumber, 2).Value = r.personalnummer;
                WS.Cell(rowNumber, 3).Value = r.fullName;
                // A missing start or end date gives an empty cell rather than a default date.
                if (r.von.HasValue)
                {
                    WS.Cell(rowNumber, 4).Value = r.von.Value.ToShortDateString();
                }
                else
                {
                    WS.Cell(rowNumber, 4).Value = "";
                }
                if (r.bis.HasValue)
                {
                    WS.Cell(rowNumber, 5).Value = r.bis.Value.ToShortDateString();
                }
                else
                {
                    WS.Cell(rowNumber, 5).Value = "";
                }
                WS.Cell(rowNumber, 6).Value = r.actionResult;
                WS.Cell(rowNumber, 7).Value = r.details;


                rowNumber += 1;
            }
            #endregion

            // Writes the file at the temp name with ".xlsx" appended. The caller must read this
            // path from the returned map.
            wb.SaveAs(Excel);

            ret.Add("excel", Excel);

            return ret;
        }
    }
}
