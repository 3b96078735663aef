/*
 * Provides support actions on the settings window: filling blank user e-mails with the text
 * "null", flagging a recalculation, and a two-step fix for payout and credit calendar entries with
 * negative minutes. The export step writes those entries to an Excel sheet. Column A of that sheet
 * holds "Begin" and "End" markers around the entry IDs. The user deletes the rows that must stay
 * unchanged. The import step reads that sheet back and makes the remaining entries' minutes
 * positive. Two handlers pass a timestamped AppData path to UMUberstundenMigrationUndBericht with
 * a different flag.
 */
using Evrolor.Common.WPF;
using Evrolor.WPF.Controls;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.IO;
using System.Windows.Media;
using Evrolor.Common;
using System.Windows.Controls;

namespace QuavaTor
{
    /// <summary>
    /// Interaction logic for WndSupportEinstellungen.xaml
    /// </summary>
    public partial class WndSupportEinstellungen : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// When set, this path preselects the folder and file name in the import dialog.
        /// </summary>
        string fileFullName = null;

        /// <summary>
        /// Loads users from GetUserList(2) plus the deleted users and skips ID 0. Each user with a
        /// blank e-mail who is not marked EmailIstLeer gets the literal text "null" stored in the
        /// mail attribute. All exceptions are swallowed, so a failure midway leaves earlier users
        /// updated with no message.
        /// </summary>
        private void btnIsLeerEmail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WaitCursor())
                {
                    List<AbsenceUser> lstUsers = Facade.Instance.GetUserList(2);
                    lstUsers.AddRange(Facade.Instance.GetDeletedUserList());
                    List<AbsenceUser> listUsers = lstUsers.FindAll(m => m.ID != 0);
                    foreach (AbsenceUser item in listUsers)
                    {
                        if (string.IsNullOrWhiteSpace(item.Email) && !item.EmailIstLeer)
                        {
                            Facade.Instance.SetUserAttributeByName(
                                item.ID,
                                EnumUtil.Description(PredefinedUserAttribute.mail),
                                "null");
                            // Keeps the in-memory user in step with the stored attribute, though
                            // the list lives only inside this handler.
                            item.Email = "null";
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs SetNeedRecalculation under the wait cursor; any exception is silently ignored.
        /// </summary>
        private void bbtnNeedRecalculation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WaitCursor())
                {
                    Facade.Instance.SetNeedRecalculation();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Collects the entries of every type whose CalClass is ZE_MOD_AUSZAHLUNG or ZE_GUT_SCHRIFT
        /// and whose OverTimeMinutes is below zero. It adds one sheet listing them to wb and
        /// returns their count.
        /// </summary>
        public int AuszahlungMinusWerteExport(ref XLWorkbook wb)
        {
            List<CalendarEntry> lstCalendarEntrys = new List<CalendarEntry>();

            List<CalendarEntry> listCalendarEntrys;
            foreach (CalendarEntryType typ in Facade.Instance.GetCalendarEntryTypes())
            {
                if (typ.CalClass == "ZE_MOD_AUSZAHLUNG" || typ.CalClass == "ZE_GUT_SCHRIFT")
                {
                    listCalendarEntrys = Facade.Instance.GetCalendarEntrysOfTyp(typ.ID);
                    lstCalendarEntrys.AddRange(listCalendarEntrys.Where(e => e.OverTimeMinutes < 0));
                }
            }
            if (lstCalendarEntrys.Count == 0)
            {
                // Returning before Worksheets.Add leaves the workbook without a sheet; the caller
                // then shows a message and saves nothing.
                return 0;
            }

            // Sorting by UserFullName2 puts each employee's entries on adjacent rows.
            lstCalendarEntrys = lstCalendarEntrys.OrderBy(z => z.User.UserFullName2).ToList();

            // Row 6 is the header row and data starts at row 7. With LocalSpalteCount 1 and
            // firstSpaltenMonthNumer 5, the bordered block ends at column 1*5+1 = 6 and the
            // centred header range at column 7.
            int firstDataRow = 6;
            int firstSpaltenMonthNumer = 5;
            int sheetRowCount = lstCalendarEntrys.Count;
            int LocalSpalteCount = 1;
            string sheetName = "ZE Entrys";

            IXLWorksheet sheet;
            sheet = wb.Worksheets.Add(sheetName);

            //setup Column width
            sheet.Column(1).Width = 7.0;
            sheet.Column(2).Width = 20.0;
            sheet.Column(3).Width = 20.0;
            sheet.Column(4).Width = 10.0;
            sheet.Column(5).Width = 10.0;
            sheet.Column(6).Width = 20.0;

            //setup row height
            sheet.Rows(1, firstDataRow - 2).Height = 20.0;
            sheet.Row(firstDataRow - 1).Height = 18.0;
            sheet.Rows(firstDataRow, sheetRowCount + firstDataRow - 1).Height = 18.0;

            //setup page setup landscape dinA4
            sheet.PageSetup.PageOrientation = XLPageOrientation.Landscape;
            sheet.PageSetup.PaperSize = XLPaperSize.A4Paper;
            sheet.PageSetup.Margins.Top = 0.6;
            sheet.PageSetup.Margins.Bottom = 0.25;
            sheet.PageSetup.Margins.Left = 0.1;
            sheet.PageSetup.Margins.Right = 0.1;
            sheet.PageSetup.Margins.Footer = 0;
            sheet.PageSetup.Margins.Header = 0;
            sheet.PageSetup.CenterHorizontally = false;
            sheet.PageSetup.CenterVertically = false;

            //reports-text formatieren
            for (int row = 1; row < firstDataRow - 1; row++)
            {
                IXLRange range = sheet.Range(sheet.Cell(row, 1).Address, sheet.Cell(row, 1).Address);
                range.Style.Font.FontSize = 11;
                range.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                range.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                range.Style.Font.Bold = false;
            }

            // The resource must be a WPF Color, or the cast throws. Its ToString gives a #AARRGGBB
            // hex string, which XLColor.FromHtml turns into the border colour.
            var BackColor =
                XLColor.FromHtml(((Color)FindResource("DataGridCellBorderBrush")).ToString());

            // Covers the header row plus one row per entry across columns 1 to 6; for 3 entries
            // that is A6:F9.
            var range1 = sheet.Range(sheet.Cell(firstDataRow, 1).Address, sheet.Cell(sheetRowCount + firstDataRow, LocalSpalteCount * firstSpaltenMonthNumer + 1).Address);
            range1.Style.Font.FontSize = 10;
            range1.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
            range1.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
            range1.Style.Border.LeftBorderColor = BackColor;
            range1.Style.Border.RightBorder = XLBorderStyleValues.Thin;
            range1.Style.Border.RightBorderColor = BackColor;
            range1.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
            range1.Style.Border.InsideBorderColor = BackColor;
            range1.Style.Border.TopBorder = XLBorderStyleValues.Thin;
            range1.Style.Border.TopBorderColor = BackColor;
            range1.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
            range1.Style.Border.BottomBorderColor = BackColor;

            var range2 = sheet.Range(sheet.Cell(firstDataRow, 2).Address, sheet.Cell(firstDataRow, LocalSpalteCount * firstSpaltenMonthNumer + 2).Address);
            range2.Style.Font.FontSize = 10;
            range2.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
            range2.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

            var range3 = sheet.Range(sheet.Cell(firstDataRow, 1).Address, sheet.Cell(sheetRowCount + firstDataRow, 1).Address);
            range3.Style.Font.FontSize = 10;
            range3.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
            range3.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

            sheet.Cell(1, 1).Value = Facade.Instance.GetOrganisationName(0);
            sheet.Cell(2, 1).Value = string.Format("Druckdatum, {0:dd.MM.yyyy HH:mm}", DateTime.Now);
            sheet.Cell(3, 1).Value = "Auszahlungen und Gutschriften mit minus Werte";

            sheet.Cell(firstDataRow, 1).Value = "Entry ID";
            sheet.Cell(firstDataRow, 2).Value = "Mitarbeiter";
            sheet.Cell(firstDataRow, 3).Value = "Entry Type Name";
            sheet.Cell(firstDataRow, 4).Value = "Tag";
            sheet.Cell(firstDataRow, 5).Value = "Stunden";
            sheet.Cell(firstDataRow, 6).Value = "Kommentar";

            // rows
            int rowIndex = firstDataRow + 1;
            // This overwrites the "Entry ID" header in A6 with "Begin", the start marker the
            // import scans for.
            sheet.Cell(rowIndex - 1, 1).Value = "Begin";

            // Formats the hours column E as text so that Excel keeps the formatted time strings as
            // written.
            var range4 = sheet.Range(sheet.Cell(rowIndex, 5).Address, sheet.Cell(rowIndex + lstCalendarEntrys.Count, 5).Address);
            range4.Style.Font.FontSize = 10;
            range4.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
            range4.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
            range4.Style.NumberFormat.Format = "@";
            range4.SetDataType(XLDataType.Text);

            CalendarEntry calendarEntry;
            foreach (CalendarEntry entry in lstCalendarEntrys)
            {
                // Each entry is loaded again by ID, one Facade call per row, before its values are
                // written.
                calendarEntry = Facade.Instance.GetCalendarEntryByID(entry.ID);
                sheet.Cell(rowIndex, 1).Value = calendarEntry.ID;
                sheet.Cell(rowIndex, 2).Value = calendarEntry.User.UserFullName2;
                sheet.Cell(rowIndex, 3).Value = calendarEntry.Type.AbsName;
                sheet.Cell(rowIndex, 4).Value = calendarEntry.EntryStart.ToShortDateString();
                // The stored minutes are negative here; for example -90 minutes becomes
                // TimeSpan.FromMinutes(-90) before formatting.
                sheet.Cell(rowIndex, 5).Value = TimeSpanUtil.getTimespanFormatted(TimeSpan.FromMinutes(calendarEntry.OverTimeMinutes), false);
                sheet.Cell(rowIndex, 6).Value = calendarEntry.Comment;
                rowIndex++;
            }

            // The "End" marker sits in column A just below the last entry and tells the import
            // where to stop.
            sheet.Cell(rowIndex, 1).Value = "End";
            return lstCalendarEntrys.Count;
        }

        /// <summary>
        /// Reads column A of the first worksheet in three passes: find the start marker, skip to
        /// the first ID, then process IDs until "End". Exceptions are shown in a message box rather
        /// than passed on to the caller.
        /// </summary>
        private void MinusAuszahlungImportUndAusfuren(string fileName)
        {
            string errormessage;
            IXLRow row;
            UInt64 id = 0;

            try
            {

                // Only the worksheet message is ever displayed, in the null branch below; other
                // failures show the exception's own text.
                errormessage = "Die Datei ist vom falschen Typ";
                XLWorkbook wb = new XLWorkbook(fileName);

                errormessage = "Entsprechende Worksheet existiert nicht.";
                IXLWorksheet ws = wb.Worksheet(1);

                if (ws == null)
                {
                    MessageBox.Show(errormessage, "Fehler", MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                    return;
                }

                int startRow = 1;
                row = ws.Row(startRow);

                bool bFirstCellString = false;
                bool bEndeGefunden = false;
                string text;
                // Pass 1 advances until a trimmed, case-insensitive "BEGIN" or "ENTRY ID" in
                // column A. It leaves row on the line after that marker.
                while (!bFirstCellString)
                {
                    text = row.Cell(1).GetValue<string>();

                    if (text.Trim().ToUpper() == "BEGIN" ||
                        text.Trim().ToUpper() == "ENTRY ID")
                    {
                        bFirstCellString = true;
                    }
                    startRow++;  // next row
                    row = ws.Row(startRow);  // next row
                }

                // Pass 2 moves past rows whose column A does not parse as an unsigned number. It
                // stops on the first parsed ID, leaving row there, or on an "END" cell, which also
                // makes pass 3 skip.
                while (id <= 0 && !bEndeGefunden)
                {
                    text = row.Cell(1).GetValue<string>();

                    if (text.Trim().ToUpper() == "END")
                    {
                        bEndeGefunden = true;
                    }
                    if (!UInt64.TryParse(text, out id))
                    {
                        startRow++;  // next row
                        row = ws.Row(startRow);  // next row
                    }
                }

                // Pass 3 handles one row per iteration and ends on "END" or once ungultig exceeds
                // 10. A zero or non-numeric cell increments ungultig, and valid rows never reset
                // it, so the limit counts all invalid rows in total. The row that trips the limit
                // is still processed before the loop exits.
                int ungultig = 0;
                while (!bEndeGefunden)
                {
                    text = row.Cell(1).GetValue<string>();
                    if (text.Trim().ToUpper() == "END" || ungultig > 10)
                    {
                        bEndeGefunden = true;
                    }

                    if (UInt64.TryParse(text, out id))
                    {
                        if (id > 0)
                        {
                            CalendarEntry calendarEntry = Facade.Instance.GetCalendarEntryByID(id);
                            // Math.Abs turns -90 into 90 and leaves 90 as 90, so importing the
                            // same file twice gives the same stored value.
                            Facade.Instance.SetOverTimeMinutes(id, Math.Abs(calendarEntry.OverTimeMinutes));
                        }
                        else
                        {
                            ungultig++;
                        }
                    }
                    else
                    {
                        ungultig++;
                    }
                    startRow++;  // next row
                    row = ws.Row(startRow);  // next row
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Fehler", MessageBoxButton.OK,
                        MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Builds a timestamped default path under AppData\EvroLor Solutions\QuavaTor; only its
        /// folder is used, as the dialog's start directory. It shows the result count, then offers
        /// a save dialog only when entries were found. Cancelling returns without closing the
        /// window.
        /// </summary>
        private void btnAuszahlungMinusWerteExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ZEEntry_Minus_Werte_2014_03_22_07_34_16.xlsx
                string filename = "ZEEntry_Minus_Werte_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".xlsx";
                filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "EvroLor Solutions", "QuavaTor", filename);
                string fileLocation1 = Path.GetDirectoryName(filename);

                int count;
                XLWorkbook wb = new XLWorkbook();
                using (new WaitCursor())
                {
                    count = AuszahlungMinusWerteExport(ref wb);
                }

                string message;
                if (count > 0)
                {
                    message = "{0} Einträge mit einem negativen Wert gefunden.{1}"
                        + "Bitte überprüfen Sie die Exceldatei, ob negative Einträge als Stundengutschrift angewandt wurden.{1}"
                        + "Nur diejenigen Einträge, die in der Exceldatei übrig bleiben werden bearbeitet.{1}{1}Excel - Datei Speichern unter...";
                    // {0} receives the entry count and {1} a newline; for example 4 gives "4
                    // Einträge mit einem negativen Wert gefunden." followed by the instructions.
                    message = string.Format(message, count, Environment.NewLine);
                }
                else
                {
                    message = "Einträge mit einem negativen Wert nicht gefunden.";
                }

                MessageBox.Show(message, "Info", MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                if (count > 0)
                {
                    System.Windows.Forms.SaveFileDialog save = new System.Windows.Forms.SaveFileDialog();
                    save.InitialDirectory = fileLocation1;
                    save.Title = "Save excel file";
                    save.DefaultExt = "xlsx";
                    save.Filter = "Excel (*.xlsx)|*.xlsx";
                    save.RestoreDirectory = true;
                    if (save.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                    filename = save.FileName;
                    // Creates the default folder before saving, even though the chosen file may be
                    // in another folder.
                    if (!Directory.Exists(fileLocation1))
                        Directory.CreateDirectory(fileLocation1);
                    wb.SaveAs(filename);
                }
                // Reached both after saving and when no entries were found, so the window closes
                // in either case.
                Close();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK,
                        MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Closes the window before the import runs, so the wait cursor and any import message
        /// appear without it. Errors inside the import show as message boxes; errors here are only
        /// logged.
        /// </summary>
        private void btnAuszahlungMinusWerteAusfuren_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog openFile = new System.Windows.Forms.OpenFileDialog();
                openFile.Filter = "*.xlsx|*.xlsx;";
                if (!string.IsNullOrEmpty(fileFullName))
                {
                    FileInfo fileInfo = new FileInfo(fileFullName);
                    openFile.InitialDirectory = fileInfo.DirectoryName;
                    openFile.FileName = fileInfo.Name;
                }

                if (openFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Close();
                    using (new WaitCursor())
                    {
                        MinusAuszahlungImportUndAusfuren(openFile.FileName);
                    }
                }

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Administration);
            }
        }

        /// <summary>
        /// Shows TxtAdminNameErledigt as confirmation only when AdminLoginNameAktivieren returns
        /// without throwing; otherwise the error is logged and the label stays hidden.
        /// </summary>
        private void btnAdminNameAktivieren_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Facade.Instance.AdminLoginNameAktivieren();
                TxtAdminNameErledigt.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Administration);
            }
        }

        /// <summary>
        /// Creates the AppData folder if needed and passes the timestamped path, the value of
        /// sbtUMUberstundenMigation and false to UMUberstundenMigrationUndBericht. The window
        /// closes afterwards; errors are only logged.
        /// </summary>
        private void UMUberstundenMigation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // UberstundenMigration_2014_03_22_07_34_16.xlsx
                string filename = "UberstundenMigration_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".xlsx";
                filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "EvroLor Solutions", "QuavaTor", filename);
                string fileLocation1 = Path.GetDirectoryName(filename);
                if (!Directory.Exists(fileLocation1))
                    Directory.CreateDirectory(fileLocation1);

                using (new WaitCursor())
                {
                    // The boolean argument is the only difference from the report handler below,
                    // which passes true.
                    filename = UMUberstundenMigrationUndBericht(filename, sbtUMUberstundenMigation.Value, false);
                }
                Close();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Administration);
            }
        }

        /// <summary>
        /// Same steps as the migration handler, with a different file prefix and the flag set to
        /// true.
        /// </summary>
        private void btnUMUberstundenMigationBericht_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // UberstundenAusUM_2014_03_22_07_34_16.xlsx
                string filename = "UberstundenAusUM_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".xlsx";
                filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "EvroLor Solutions", "QuavaTor", filename);
                string fileLocation1 = Path.GetDirectoryName(filename);
                if (!Directory.Exists(fileLocation1))
                    Directory.CreateDirectory(fileLocation1);

                using (new WaitCursor())
                {
                    filename = UMUberstundenMigrationUndBericht(filename, sbtUMUberstundenMigation.Value, true);
                }
                Close();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.Administration);
            }
        }

    }
}
