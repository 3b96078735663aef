/*
 * Support actions for a settings window, all built on the Facade.Instance singleton. The first
 * action merges duplicate holiday date lists: it moves users off the duplicates, deletes their
 * calendar dates, deletes calendar dates whose top ancestor is not among the allowed top lists,
 * deletes the duplicate lists, and then clears the global holiday cache. Two further actions move
 * carried-over leave between data sources through xlsx files. The export writes one row per
 * employee with the value from an old database reached by a chosen connection string and the
 * current value. The import reads user ID, year and value rows, stores each value and notes the
 * outcome in column 5 of the same file. The remaining handlers open a calendar entry from the
 * error list and remove time table error items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using Evrolor.Common;
using Evrolor.Common.WPF;
using Evrolor.WPF.Controls;
using Evrolor.Zeiterfassung.Data;
using EvroLor.AbsenceManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.Common;

namespace QuavaTor {
    public partial class WndSupportEinstellungen : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Keeps, for each name, the top-level holiday list that the most users' region parents
        /// point to, and removes the other top-level lists with the same trimmed name. Their
        /// descendant lists and calendar dates are removed too. Any exception is logged and stops
        /// the run, and steps already done stay done.
        /// </summary>
        private void btnDeleteDuplicateDolidays_Click( object sender, RoutedEventArgs e )
        {
            try
            {
                var users = Facade.Instance.GetAllMitarbeiters();
                // Maps a date list id (the parent of a user's region) to the number of users under
                // it; users whose region has no parent are not counted.
                var dictionDateListID = new Dictionary<int, int>();

                foreach ( var user in users )
                {
                    var region = Facade.Instance.GetRegionOfUser( user.ID );
                    if ( region.Parent != null )
                    {
                        var id = region.Parent.DateListID;
                        if ( dictionDateListID.ContainsKey( id ) )
                        {
                            dictionDateListID[id] = dictionDateListID[id] + 1;
                        }
                        else
                        {
                            dictionDateListID.Add( id, 1 );
                        }
                    }
                }

                var dateListCollection = GlobalCache.Instance.HolidaysCache.GetAllDateListsRecursive();
                var allTopItems = dateListCollection;
                // Top-level lists are those with a nonzero id whose parent has id 0.
                allTopItems = allTopItems.FindAll( d => d.DateListID != 0 && d.Parent.DateListID == 0 );
                var tmpIds = new List<int>();

                // The first key seeds the running maximum. If no user was counted, First throws
                // and the catch logs it before anything is changed.
                var hauptId = dictionDateListID.Keys.First();
                var hauptIdCount = dictionDateListID[dictionDateListID.Keys.First()];

                // x only skips the seed key. Because the test is strictly greater, ties keep the
                // earlier key: counts {5:3, 7:8, 9:8} give hauptId 7.
                var x = 0;
                foreach ( var dateListId in dictionDateListID.Keys )
                {
                    if ( x > 0 )
                    {
                        if ( dictionDateListID[dateListId] > hauptIdCount )
                        {
                            hauptId = dateListId;
                            hauptIdCount = dictionDateListID[dateListId];
                        }
                    }

                    x++;
                }

                // If hauptId is not a top-level list, datalist is null and the name comparison
                // below throws before any data is changed.
                var datalist = allTopItems.Find( d => d.DateListID == hauptId );

                var Nicht_leistend_IDs = new List<int>();
                var not_to_delete_calendarEntry_ids = new List<int>();

                foreach ( var topItem in allTopItems )
                {
                    // Top lists sharing the kept list's trimmed name but with another id are
                    // duplicates. With kept list 3 "Nord" and top lists 8 "Nord " and 11 "Süd",
                    // only 8 is added.
                    if ( topItem.DateListName.Trim() == datalist.DateListName.Trim() && topItem.DateListID != datalist.DateListID )
                    {
                        Nicht_leistend_IDs.Add( topItem.DateListID );
                    }
                    else
                    {
                        tmpIds.Add( topItem.DateListID );
                    }
                }

                //Mit Hilfe der Parend figuriert diese Kalenderitem.
                foreach ( var dl in dateListCollection )
                {
                    // Collects the id of every list whose topmost ancestor is a duplicate, once
                    // each. These lists lose their calendar dates and are deleted at the end.
                    var topParent = GetTopParent( dl.DateListID, ref dateListCollection );

                    if ( Nicht_leistend_IDs.Exists( d => d == topParent ) && !not_to_delete_calendarEntry_ids.Exists( f => f == dl.DateListID ) )
                    {
                        not_to_delete_calendarEntry_ids.Add( dl.DateListID );
                    }
                }

                // Makes sure each duplicate top list itself is in the set, even if it was not
                // found in the collection above.
                foreach ( var id in Nicht_leistend_IDs )
                {
                    if ( !not_to_delete_calendarEntry_ids.Exists( f => f == id ) )
                    {
                        not_to_delete_calendarEntry_ids.Add( id );
                    }
                }

                not_to_delete_calendarEntry_ids.AddRange( Nicht_leistend_IDs );

                var allCalendarDates = Facade.Instance.ErmittleAlleCalendarDate();

                var all_to_delete_calendar_entries = new List<CalendarDate>();

                // Gathers every calendar date attached to any list in the set, before users are
                // moved and anything is deleted.
                foreach ( var calDate in allCalendarDates )
                {
                    if ( not_to_delete_calendarEntry_ids.Exists( d => d == calDate.DateListID ) )
                    {
                        all_to_delete_calendar_entries.Add( calDate );
                    }
                }

                // Users are moved off doomed lists before any entry or list is deleted. Find
                // returns the first list in the collection whose trimmed name matches and that is
                // not itself being deleted.
                var dict = Facade.Instance.GetUser_has_DateList( ref dateListCollection );
                // Counts the users who were moved, for the log line below.
                var counter = 0;
                foreach ( var userId in dict.Keys )
                {
                    var datelisId = dict[userId];
                    if ( not_to_delete_calendarEntry_ids.Exists( d => d == datelisId ) )
                    {
                        var alteDateList = dateListCollection.Find( h => h.DateListID == datelisId );
                        if ( alteDateList != null )
                        {
                            var gewählteTaB = dateListCollection.Find( h => h.DateListName.Trim() == alteDateList.DateListName.Trim() && !not_to_delete_calendarEntry_ids.Exists( f => f == h.DateListID ) );
                            // Users with no surviving list of the same name keep their old
                            // assignment.
                            if ( gewählteTaB != null )
                            {
                                Facade.Instance.SetUserHolidayList( userId, gewählteTaB );
                                counter = counter + 1;
                            }
                        }
                    }
                }

                AppLogManager.Info( "Für " + counter + " Mitarbeiter wurde die Ferientage geändert" );

                // Each deleted date is also dropped from allCalendarDates, so the second cleanup
                // pass does not delete it again.
                foreach ( var calendar_entry in all_to_delete_calendar_entries )
                {
                    Facade.Instance.DeleteRegionHoliday( calendar_entry.ID );
                    allCalendarDates.Remove( calendar_entry );
                }

                var anzahl_geloeschter_calendar = all_to_delete_calendar_entries.Count;

                AppLogManager.Info( anzahl_geloeschter_calendar + " doppelte CalendarDate gelöscht" );

                all_to_delete_calendar_entries.Clear();

                var idListOmParent = new List<int>();

                // The lists returned for argument 1 form the set of allowed top ancestors. Any
                // remaining calendar date whose top ancestor is outside this set is deleted.
                foreach ( var dl in Facade.Instance.ErmittleDatelistOhneId( 1 ) )
                {
                    idListOmParent.Add( dl.DateListID );
                }


                foreach ( var calDate in allCalendarDates )
                {
                    // A date whose list is not in the collection resolves to its own DateListID,
                    // so it survives only if that id is in the allowed set.
                    var topParent = GetTopParent( calDate.DateListID, ref dateListCollection );

                    if ( !idListOmParent.Exists( d => d == topParent ) )
                    {
                        all_to_delete_calendar_entries.Add( calDate );
                    }
                }

                foreach ( var calendar_entry in all_to_delete_calendar_entries )
                {
                    Facade.Instance.DeleteRegionHoliday( calendar_entry.ID );
                }

                anzahl_geloeschter_calendar = all_to_delete_calendar_entries.Count;
                AppLogManager.Info( anzahl_geloeschter_calendar + " nicht verwandte CalendarDate gelöscht" );

                // Lists are deleted last, after their calendar dates are gone and their users have
                // been moved.
                foreach ( var dlId in not_to_delete_calendarEntry_ids )
                {
                    var dl = dateListCollection.Find( d => d.DateListID == dlId );
                    Facade.Instance.DeleteDateList( dl );
                }

                anzahl_geloeschter_calendar = not_to_delete_calendarEntry_ids.Count;
                AppLogManager.Info( anzahl_geloeschter_calendar + " doppelte Datelist gelöscht" );
            }
            catch ( Exception ex )
            {
                AppLogManager.Error( ex );
            }

            // Runs after the try block, so the holiday cache is cleared even when the run stopped
            // part-way.
            GlobalCache.Instance.HolidaysCache = null;
        }

        /// <summary>
        /// Walks up the Parent chain and returns the id of the highest list whose parent id is
        /// still positive. For example, 12 with parent 4, and 4 with parent 0, returns 4. An id not
        /// found in the collection is returned unchanged.
        /// </summary>
        private int GetTopParent( int id, ref DateListCollection dateListCollection )
        {
            var returnValue = id;

            var dl = dateListCollection.Find( d => d.DateListID == id );
            // Recursion stops when the list is unknown, has no parent, or its parent id is zero or
            // negative.
            if ( dl != null && dl.Parent != null && dl.Parent.DateListID > 0 )
            {
                returnValue = GetTopParent( dl.Parent.DateListID, ref dateListCollection );
            }
            else
            {
                returnValue = id;
            }

            return returnValue;
        }

        private void errorsList_MouseDoubleClick( object sender, MouseButtonEventArgs e )
        {
            // A double click with no selected row does nothing.
            if ( errorsList.SelectedItem == null )
                return;

            // The entry dialog is modal and owned by the window that hosts this one.
            var window = new WndCalendarEntry(((CalendarEntryLight)errorsList.SelectedItem).Id, EdityTyp.Entry)
            {
                Owner = Window.GetWindow(this)
            };
            window.ShowDialog();

            // The flag is only ever raised here, never reset, so one save anywhere keeps it true.
            if ( window.IsSavedSomething )
                isCalendarEntryChanged = true;
        }

        /// <summary>
        /// Asks for a connection to the old database and writes a time-stamped workbook under
        /// ApplicationData\EvroLor Solutions\QuavaTor. Nothing is written if the dialog is
        /// cancelled.
        /// </summary>
        private void btnExportResturlaub2019VonAlte_Click( object sender, RoutedEventArgs e )
        {
            try
            {
                // The name is stamped to the second, so repeated exports produce separate files.
                string filename = "AlteRestUrlaubVon2018_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".xlsx";
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor", filename);
                var pathFolder = Path.GetDirectoryName(path);

                // Creates the target folder so that the SaveAs at the end of the export has a
                // place to write.
                if ( !Directory.Exists(pathFolder) )
                    Directory.CreateDirectory(pathFolder);

                var window = new WndConnection(true);
                window.Owner = Window.GetWindow( this );

                // The connection string entered in the dialog is used only to read the old values;
                // the current values come from the Facade.
                if (window.ShowDialog() == true)
                {
                    using ( new WaitCursor() )
                    {
                        path = ExportResturlaub2019VonAlte(path, window.LocalConnectionString);
                    }
                }
            }
            catch ( Exception ex )
            {
                AppLogManager.Error( ex );
            }
        }

        private void btnImportResturlaub2019InNEue_Click( object sender, RoutedEventArgs e )
        {
            try
            {
                // This is the WinForms file dialog, so its result is compared with the WinForms
                // DialogResult.
                var selFile = new OpenFileDialog();
                selFile.Filter = "*.xlsx|*.xlsx;";
                var sourcePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor");
                if (Directory.Exists(sourcePath))
                    selFile.InitialDirectory = sourcePath;
                var result = selFile.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    // The settings window closes before the import runs. The import then reports
                    // problems in its own message boxes.
                    this.Close();
                    using ( new WaitCursor() )
                    {
                        ImportResturlaubZuNeueDB( selFile.FileName );
                    }
                }

            }
            catch ( Exception ex )
            {
                AppLogManager.Error( ex );
            }
        }


        /// <summary>
        /// Builds a one-sheet workbook with a title block in rows 1 to 3, a header in row 6 and one
        /// row per employee from row 7. Each row holds the old-database carried leave, the current
        /// carried leave, an "m" mark when the current value was modified, and an empty "Neuer
        /// Wert" column. The workbook is saved to filename, which is returned.
        /// </summary>
        public string ExportResturlaub2019VonAlte(string filename, string localConnectionString)
        {
            var users = Facade.Instance.GetAllMitarbeiters();
            users = users.FindAll(m => m.ID != 0);
            IComparer<Mitarbeiter> mi = new Mitarbeiter();
            users.Sort(mi);
            // The year is the numeric box value plus one. A box value of 2018 reads carried leave
            // for 2019, and the first header becomes "2019 von Alt DB".
            int restToLoad2018 = (int)numUvonAlteJahr.Value.Value + 1;
            SortedSet<int> yearsList = Facade.Instance.GetCalendarEntriesYearsList();

            // The header sits in row 6 and the data uses columns 1 to 5.
            int row = 6;
            int column = 5;
            int numberUsers = users.Count;


            var sheetname = "RestUrlaub";
            var wb = new ClosedXML.Excel.XLWorkbook();
            var sheet = wb.Worksheets.Add(sheetname);
            sheet.Column(1).Width = 30;
            sheet.Columns(2,column).Width = 15;
            // Rows 1 to 4 hold the title block, row 5 is a thin spacer, and the employee rows get
            // a fixed height.
            sheet.Rows(1, row-2).Height = 20;
            sheet.Row(row - 1).Height = 8;
            sheet.Rows(row, numberUsers+row-1).Height = 18;

            sheet.PageSetup.PageOrientation = ClosedXML.Excel.XLPageOrientation.Landscape;
            sheet.PageSetup.PaperSize = ClosedXML.Excel.XLPaperSize.A4Paper;
            sheet.PageSetup.Margins.Top = 0.6;
            sheet.PageSetup.Margins.Bottom = 0.25;
            sheet.PageSetup.Margins.Left = 0.1;
            sheet.PageSetup.Margins.Right = 0.1;
            sheet.PageSetup.Margins.Footer = 0;
            sheet.PageSetup.Margins.Header = 0;

            sheet.PageSetup.CenterHorizontally = false;
            sheet.PageSetup.CenterVertically = false;


            for (int i = 1; i < row-1; i++)
            {
                var rngHeadings = sheet.Range(sheet.Cell(i, 1).Address, sheet.Cell(i, 1).Address);
                rngHeadings.Style.Font.FontSize = 11;
                rngHeadings.Style.Alignment.Vertical = ClosedXML.Excel.XLAlignmentVerticalValues.Center;
                rngHeadings.Style.Alignment.Horizontal = ClosedXML.Excel.XLAlignmentHorizontalValues.Left;
                rngHeadings.Style.Font.Bold = false;
            }
            // The grid border color comes from the window's theme resource. Color.ToString yields
            // a hex string that ClosedXML parses.
            var color = (System.Windows.Media.Color) this.FindResource("DataGridCellBorderBrush");
            var borderClosedXmlColor = ClosedXML.Excel.XLColor.FromHtml(color.ToString());
            // The bordered table runs from the header row through numberUsers rows below it, so it
            // covers exactly the header and all users.
            var rngTable = sheet.Range(sheet.Cell(row, 1).Address, sheet.Cell(numberUsers+row, column).Address);
            rngTable.Style.Font.FontSize = 10;
            rngTable.Style.Alignment.Vertical = ClosedXML.Excel.XLAlignmentVerticalValues.Center;
            rngTable.Style.Alignment.Horizontal = ClosedXML.Excel.XLAlignmentHorizontalValues.Right;
            rngTable.Style.Border.LeftBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
            rngTable.Style.Border.LeftBorderColor = borderClosedXmlColor;
            rngTable.Style.Border.RightBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
            rngTable.Style.Border.RightBorderColor = borderClosedXmlColor;
            rngTable.Style.Border.InsideBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
            rngTable.Style.Border.InsideBorderColor = borderClosedXmlColor;
            rngTable.Style.Border.TopBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
            rngTable.Style.Border.TopBorderColor = borderClosedXmlColor;
            rngTable.Style.Border.BottomBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
            rngTable.Style.Border.BottomBorderColor = borderClosedXmlColor;

            //Spaltebeschriftungen
            var rngHeadersCalendarselektion = sheet.Range(sheet.Cell(row, 2).Address, sheet.Cell(row, column+2).Address);
            rngHeadersCalendarselektion.Style.Font.FontSize = 10;
            rngHeadersCalendarselektion.Style.Alignment.Horizontal = ClosedXML.Excel.XLAlignmentHorizontalValues.Center;
            rngHeadersCalendarselektion.Style.Alignment.Vertical = ClosedXML.Excel.XLAlignmentVerticalValues.Center;
            //Zeilenübrschriften
            var rngUsernames = sheet.Range(sheet.Cell(row, 1).Address, sheet.Cell(numberUsers + row, 1).Address);
            rngUsernames.Style.Font.FontSize = 10;
            rngUsernames.Style.Alignment.Horizontal = ClosedXML.Excel.XLAlignmentHorizontalValues.Left;
            rngUsernames.Style.Alignment.Vertical = ClosedXML.Excel.XLAlignmentVerticalValues.Center;


            //Titel vorbereiten
            sheet.Cell(1, 1).Value = Facade.Instance.GetOrganisationName(0);
            sheet.Cell(2, 1).Value = String.Format("Druckdatum, {0:dd.MM.yyyy HH:mm}", DateTime.Now);
            sheet.Cell(3, 1).Value = "Urlaubsdaten, Resturlaub von " + restToLoad2018;
            sheet.Range( sheet.Cell( row, 2 ).Address, sheet.Cell( row, 2 ).Address ).Value = defaultValue;


            int i2 = 2;
            sheet.Range(sheet.Cell(row, i2).Address, sheet.Cell(row, i2).Address).Value = restToLoad2018 + " von Alt DB";
            sheet.Range(sheet.Cell(row, i2+1).Address, sheet.Cell(row, i2+1).Address).Value = "Aktueller Wert";
            sheet.Range(sheet.Cell(row, i2+2).Address, sheet.Cell(row, i2+2).Address).Value = "Manueller Wert";
            sheet.Range(sheet.Cell(row, i2+3).Address, sheet.Cell(row, i2+3).Address).Value = "Neuer Wert";

            // Employee rows follow the header. With 3 users they fill rows 7, 8 and 9, in the
            // sorted order.
            var rowIndex = row+1;
            foreach (var user in users)
            {
                sheet.Cell(rowIndex, 1).Value = user.FullName + " (" + user.ID + ")";
                rowIndex++;
            }

            rowIndex = row + 1;

            // The second pass walks the same sorted list from the same start row, so the values
            // line up with the names written above.
            foreach (var user in users)
            {
                // The old database value goes in column 2, or the text "null" when no statistic
                // exists for that user and year.
                var yearstatistik = Facade.Instance.GetResturlaubForUser_LocalDB(user.ID, restToLoad2018, localConnectionString);
                if (yearstatistik == null)
                {
                    sheet.Cell(rowIndex, i2).Value = "null";
                }
                else
                {
                    sheet.Cell(rowIndex, i2).Value = yearstatistik.CarriedLeave;
                }

                // The current value goes in column 3. Column 4 gets "m" only when the current
                // carried leave is flagged as modified.
                yearstatistik = Facade.Instance.GetVacationYearStatisticsForUserWithID(user.ID, restToLoad2018, DateTime.Now, false);
                if (yearstatistik == null)
                {
                    sheet.Cell(rowIndex, i2 + 1).Value = "null";
                }
                else
                {
                    sheet.Cell(rowIndex, i2 + 1).Value = yearstatistik.CarriedLeave;
                    if (yearstatistik.CarriedLeaveIsModified)
                        sheet.Cell(rowIndex, i2 + 2).Value = "m";
                }

                rowIndex++;
            }


            wb.SaveAs(filename);
            return filename;
        }

        /// <summary>
        /// Reads rows from the first worksheet, starting at row 2 and stopping at the first empty
        /// row. Column 1 must hold a numeric user ID, column 2 the year and column 3 the carried
        /// leave. Each value is stored at once, and column 5 of each row is annotated. The file is
        /// saved back only if every row succeeds.
        /// </summary>
        private void ImportResturlaubZuNeueDB(string fileName)
        {
            string fehlerAusgabe = string.Empty;
            int row = 1;
            decimal restToLoad;
            bool teilweiseGespeichert = false;
            int i = 1;

            try
            {
                // fehlerAusgabe is set before each risky step so that it names the step in
                // progress.
                fehlerAusgabe = "Die Datei ist vom falschen Typ";

                var wb = new ClosedXML.Excel.XLWorkbook(fileName);

                fehlerAusgabe = "Entsprechende Worksheet existiert nicht.";
                var sheet1 = wb.Worksheet(1);
                if (sheet1 == null)
                {
                    System.Windows.MessageBox.Show(fehlerAusgabe, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                int loadYear = 2019;
                // row + i starts at 2, so row 1 is treated as a header.
                var row2 = sheet1.Row(row + i);

                while (!row2.IsEmpty())
                {
                    var row2Cell5 = row2.Cell(5); //Spalte um die Ergebnissfelder  zu reinigen
                    var strCellValue = row2.Cell(1).GetValue<string>();
                    // A cell that does not parse throws and ends the loop. Rows already handled
                    // remain stored in the database, but their column 5 notes are lost because the
                    // save is skipped.
                    ulong userId = ulong.Parse(strCellValue);
                    strCellValue = row2.Cell(2).GetValue<string>();
                    loadYear = int.Parse(strCellValue);
                    strCellValue = row2.Cell(3).GetValue<string>();
                    // A blank value cell skips the row without touching the database.
                    if (string.IsNullOrWhiteSpace(strCellValue))
                    {
                        i += 1;
                        row2 = sheet1.Row( row + i );
                        continue;
                    }

                    restToLoad = decimal.Parse(strCellValue);


                    // The statistic is read before the new value is stored, so the comparisons
                    // below use the value from before the import.
                    var yearStatistik = Facade.Instance.GetVacationYearStatisticsForUserWithID(userId, loadYear, DateTime.Now, false);
                    if (yearStatistik != null)
                    {

                        Facade.Instance.SetRemainingLeaveOfPrevYear( userId, loadYear, restToLoad, true );
                        // If the stored value differed and was not marked modified, column 5 gets
                        // the previous value: old 4.5 and file 6 give 4.5. If they were equal, it
                        // gets "m". If they differed and the value was already modified, column 5
                        // stays unchanged.
                        if ( yearStatistik.CarriedLeave != restToLoad && !yearStatistik.CarriedLeaveIsModified )
                        {
                            row2Cell5.Value = yearStatistik.CarriedLeave;
                        }
                        else if (yearStatistik.CarriedLeave == restToLoad)
                        {
                            row2Cell5.Value = "m";
                        }
                    }

                    // Set after every row that gets this far, including rows where no statistic
                    // was found.
                    teilweiseGespeichert = true;
                    i += 1;
                    row2 = sheet1.Row(row + i);
                }

                // Writes the column 5 notes back into the imported file itself.
                wb.SaveAs(fileName);
            }
            catch (Exception ex)
            {
                if (teilweiseGespeichert)
                    fehlerAusgabe = "Die Daten sind falsch. Daten haben teilweise gespeichert.";
                
                // The dialog shows the exception's own message.
                System.Windows.MessageBox.Show(ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnZEFehlerCacheDelete_Click( object sender, RoutedEventArgs e )
        {
            // Delegates entirely to the static removal routine, with no confirmation, logging or
            // error handling here.
            EvroLor.Utils.Data.DBUpdate.Version1300.RemoveTimeTableErrorItems();
        }
    }
}
