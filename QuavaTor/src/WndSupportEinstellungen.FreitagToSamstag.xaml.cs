/*
 * Changes Saturday working time for staff who work Monday to Friday but not at weekends, then
 * writes a report of the change to an Excel workbook. The chosen date sets the week that decides
 * who qualifies. Each qualifying employee's Friday time from that week becomes a new Saturday
 * time, valid from that date. For each employee the workdays are copied to history before the
 * Saturday definition is saved, then calendar data, carried leave and monthly interim values are
 * rebuilt through the Facade singleton. Finally the shadow table is refilled, the main grid
 * reloaded and a ClosedXML sheet lists each employee with the value taken over.
 */
using EvroLor.Utils;
using Evrolor.Common;
using Evrolor.Common.WPF;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using QuavaTor.Businnes;
using QuavaTor.Businnes.Service;
using QuavaTor.DataFlexGrid;
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndSupportEinstellungen.xaml
    /// </summary>
    public partial class WndSupportEinstellungen : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Returns the saved workbook path, or an empty string when no date is chosen. When
        /// ausgeblendete is true, only users whose AbsUser.AppVisible flag is set are kept. The
        /// database changes are saved before the workbook is built, so an exception while writing
        /// the report leaves them in place.
        /// </summary>
        public string FreitagToSamstagndBericht(string filename, bool ausgeblendete)
        {
            // Holds the qualifying users in sorted order; both the update loop and the two report
            // loops walk this same list.
            List<AnnualReductionItem> lstAR = new List<AnnualReductionItem>();

            List<Mitarbeiter> allUsers = Facade.Instance.GetAllMitarbeiters();
            // Entries with ID 0 are dropped before any check.
            allUsers = allUsers.FindAll(m => m.ID != 0); 

            if (ausgeblendete)
            {
                allUsers = allUsers.FindAll(m => m.AbsUser.AppVisible);
            }

            // Mitarbeiter itself serves as the comparer; the order set here is the row order of
            // the report.
            IComparer<Mitarbeiter> ic = new Mitarbeiter();
            allUsers.Sort(ic);

            DateTime selectedSamstagDatum;
            DateTime fridayDat;

            // The date check comes after the users are loaded but before any data is changed, so
            // an empty return means nothing was written.
            if (dtiSetSamstagJahr.SelectedDate == null)
            {
                MessageBox.Show("Von Datum ist leer", SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK,
                            MessageBoxImage.Asterisk);
                return "";
            }

            selectedSamstagDatum = (DateTime)dtiSetSamstagJahr.SelectedDate;
            int countUser = 0;

            foreach (Mitarbeiter mita in allUsers)
            {
                // für jeden Users
                bool isUser = true;
                // Checks the seven days after the chosen date, not the date itself: a chosen
                // Saturday the 6th covers Sunday the 7th to Saturday the 13th. All five weekdays
                // must be workdays and neither weekend day may be, and a single mismatch excludes
                // the user.
                for (int i = 1; i <= 7; i++)
                {
                    // Rebuilding from year, month and day drops any time of day, so every date
                    // checked is at midnight.
                    DateTime y1 = new DateTime(selectedSamstagDatum.Year, selectedSamstagDatum.Month, selectedSamstagDatum.Day);
                    fridayDat = y1.AddDays(i);
                    // DayOfWeek counts Sunday as 0 and Saturday as 6, so 1 to 5 are Monday to
                    // Friday.
                    if ((int)fridayDat.DayOfWeek >= 1 && (int)fridayDat.DayOfWeek <= 5) // montag bis freitag
                    {
                        if (Facade.Instance.GetIsUserWorkDay(mita.ID, fridayDat) == false) // wenn er nicht wochentags arbeitet 
                            isUser = false;
                    }
                    else // ist samstag, sonntag das bleibt so wie schon vorhanden
                    {
                        if (Facade.Instance.GetIsUserWorkDay(mita.ID, fridayDat) == true) // wenn er am wochenende arbeitet 
                            isUser = false;
                    }
                }

                if (isUser) // ist User
                {
                    // dann freitag auswählen 
                    decimal freitagAbsenceTime = 0;

                    // Any seven consecutive days hold exactly one Friday, so the value is always
                    // set before the break; in the example above it is the 12th, at i = 6.
                    for (int i = 1; i <= 7; i++)
                    {
                        DateTime y1 = new DateTime(selectedSamstagDatum.Year, selectedSamstagDatum.Month, selectedSamstagDatum.Day);
                        fridayDat = y1.AddDays(i);
                        if (fridayDat.DayOfWeek == DayOfWeek.Friday)
                        {
                            // The result of GetWorkTimeFuerAllDaten is divided by 60; this scaled
                            // value is both saved as the Saturday time and printed in the report.
                            freitagAbsenceTime = WorkDaysService.GetWorkTimeFuerAllDaten(mita.ID, fridayDat) / 60;                          
                            break;
                        }
                    }


                    // daten merken
                    AnnualReductionItem annualReductionItem = new AnnualReductionItem();
                    annualReductionItem.UserId = mita.ID;
                    annualReductionItem.UserFullName = mita.FullName;
                    annualReductionItem.workTimeVonFreiteag = freitagAbsenceTime;
                    lstAR.Add(annualReductionItem);
                    countUser++;
                }
            }

            // Becomes the ValidFrom of each new Saturday definition and the default start of the
            // recalculation.
            DateTime startDateValid = new DateTime(selectedSamstagDatum.Year, selectedSamstagDatum.Month, selectedSamstagDatum.Day);

            // The wait cursor stays for all per-user updates, the shadow table rebuild and the
            // grid reload.
            using (new WaitCursor())
            {
                countUser = 0;
                foreach (AnnualReductionItem arItem in lstAR)
                {
                    // clone sysppartworkdays in histpartorkdays
                    Facade.Instance.CloneWorkDaysToHistArbeitszeitDef(arItem.UserId);

                    // hardcodierte aktiewierung von Settings , wenn nicht aktrt
                    Facade.Instance.SetUserSettings(arItem.UserId, UserSettingsEnum.FixForSamstagWorkTime.ToString(), "1");

                    // The existing Saturday definitions are loaded and the new one appended, so
                    // the save receives the full list for that weekday.
                    var workTimesNeu = Facade.Instance.GetPartTimesForOneDay(arItem.UserId, WorkWeekDay.Saturday, false);
                    // The int cast drops any fraction of the decimal value: 7.5 is saved as 7.
                    workTimesNeu.Add(new ArbeitszeitDefinition() { WeekDay = WorkWeekDay.Saturday, WorkTime = (int)arItem.workTimeVonFreiteag, ValidFrom = startDateValid });

                    // Save and reload cache
                    Facade.Instance.SaveUserPartWorkDays(workTimesNeu, arItem.UserId, WorkWeekDay.Saturday);

                    // Reloads the employee after the save so that the calendar steps below work
                    // with the new definitions.
                    Facade.Instance.GetMitarbeiter(arItem.UserId, true, false); // muss leider extra reloaded werden, ist nicht so elegant

                    // die Jahre von Locks holen
                    DateTime localDateTime = startDateValid;
                    List<int> unlockedYearsList = new List<int>();

                    // Collects the years that have calendar entries and are not locked.
                    foreach (int year in Facade.Instance.GetCalendarEntriesYearsList())
                    {
                        if (!Facade.Instance.IsLockedYear(year))
                        {
                            unlockedYearsList.Add(year);
                        }
                    }

                    // If the chosen year is locked and an unlocked year exists, the recalculation
                    // starts on 1 January of the earliest one. With 2023 chosen and 2025 and 2024
                    // unlocked, it starts on 1 January 2024. Otherwise the chosen date is kept.
                    if (unlockedYearsList.Count > 0 && unlockedYearsList.Contains(localDateTime.Year) == false)
                    {
                        unlockedYearsList.Sort();
                        localDateTime = new DateTime(unlockedYearsList[0], 1, 1);
                    }

                    // The cache is cleared first so that entries from localDateTime up to 1
                    // January 2200 are loaded again instead of being served from the cache.
                    Facade.Instance.ResetAMEntryCache(arItem.UserId);
                    Facade.Instance.GetCalendarEntriesOfUser(arItem.UserId, localDateTime, new DateTime(2200, 1, 1), true, true, false);

                    // Carried leave is recalculated starting with the year the recalculation
                    // starts in.
                    Facade.Instance.UpdateCarriedLeaveForUser(arItem.UserId, localDateTime.Year);

                    // Werteberechnungszwischenstaende
                    Facade.Instance.AktualisierungMonatzwischenstaendeAlleNichtAbgeschlMonate((long)arItem.UserId, null);

                    countUser++;
                }

                // Runs once after all users; b is passed by reference and its value is not read
                // afterwards.
                Facade.Instance.DeleteAllRecord();
                bool b = false;
                Facade.Instance.FillWorkDaysShadowTable(ref b);
 
                // und refresh aufrufen
                List<ExterneChangedVariant> extChanges = new List<ExterneChangedVariant>();
                extChanges.Add(ExterneChangedVariant.All);
                // Reloads the main window's grid with the All change type so it shows the new
                // Saturday times.
                GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.ExterneEventRefresh, extChanges, null);
            }

            // prepare Excel Output ( der Anwender wird es brauchen und freuen :-)


            uint startRow = 6;
            // Row 6 is the table header, rows 1 to 4 hold titles and row 5 is a spacer.
            // numberColumns is the user count, so it gives the number of data rows. With
            // numberRows at 1 there is one value column.
            uint mergeCol = 1;
            int numberColumns = lstAR.Count;
            int numberRows = 1;


            if (filename == null)
            {
                // GetTempFileName creates an empty file at the path it returns; the workbook goes
                // to that path plus ".xlsx", which is a separate file.
                filename = System.IO.Path.GetTempFileName() + ".xlsx";
            }


            string sheetString = "Bericht";
            var workbook = new XLWorkbook();
            var worksheet = workbook.Worksheets.Add(sheetString);
            worksheet.Column(1).Width = 30;
            // With mergeCol and numberRows both 1, only column 2 gets width 7.
            worksheet.Columns(2, ((int)mergeCol * numberRows) + 1).Width = 7;
            worksheet.Rows(1, (int)startRow - 2).Height = 20;
            worksheet.Row((int)startRow - 1).Height = 8;
            // With three users this sets rows 6 to 8 to height 18.
            worksheet.Rows((int)startRow, numberColumns + (int)startRow - 1).Height = 18;
            worksheet.PageSetup.PageOrientation = XLPageOrientation.Landscape;
            worksheet.PageSetup.PaperSize = XLPaperSize.A4Paper;
            worksheet.PageSetup.Margins.Top = 0.6;
            worksheet.PageSetup.Margins.Bottom = 0.25;
            worksheet.PageSetup.Margins.Left = 0.1;
            worksheet.PageSetup.Margins.Right = 0.1;
            worksheet.PageSetup.Margins.Footer = 0;
            worksheet.PageSetup.Margins.Header = 0;
            worksheet.PageSetup.CenterHorizontally = false;
            worksheet.PageSetup.CenterVertically = false;

            // Styles the title cells A1 to A4.
            for (int i = 1; i < startRow - 1; i++)
            {
                var rng = worksheet.Range(worksheet.Cell(i, 1).Address,
                                            worksheet.Cell(i, 1).Address);
                rng.Style.Font.FontSize = 11;
                rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                rng.Style.Font.SetBold(false);
            }

            // WPF's Color.ToString gives a hex string with alpha, which XLColor.FromHtml parses;
            // FindResource throws if the resource is missing.
            var calendarBorderXLColor = XLColor.FromHtml(((Color)this.FindResource("DataGridCellBorderBrush")).ToString());
            // With three users this is A6:B9, the header row plus every data row.
            var rngTable = worksheet.Range(worksheet.Cell((int)startRow, 1).Address,
                                           worksheet.Cell(numberColumns + (int)startRow,
                                                          (int)mergeCol * numberRows + 1).Address);

            rngTable.Style.Font.FontSize = 10;
            rngTable.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

            rngTable.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
            rngTable.Style.Border.LeftBorderColor = calendarBorderXLColor;

            rngTable.Style.Border.RightBorder = XLBorderStyleValues.Thin;
            rngTable.Style.Border.RightBorderColor = calendarBorderXLColor;

            rngTable.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
            rngTable.Style.Border.InsideBorderColor = calendarBorderXLColor;

            rngTable.Style.Border.TopBorder = XLBorderStyleValues.Thin;
            rngTable.Style.Border.TopBorderColor = calendarBorderXLColor;

            rngTable.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
            rngTable.Style.Border.BottomBorderColor = calendarBorderXLColor;

            // Covers B6:C6, which centres the header text in column B.
            var rngTableHeader = worksheet.Range(worksheet.Cell((int)startRow, 2).Address,
                                         worksheet.Cell((int)startRow,
                                                        (int)mergeCol * numberRows + 2).Address);

            rngTableHeader.Style.Font.FontSize = 10;
            rngTableHeader.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
            rngTableHeader.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);


            // Column A from the header down to the last user, left aligned for names.
            var rng1 = worksheet.Range(worksheet.Cell((int)startRow, 1).Address,
                                 worksheet.Cell(numberColumns + (int)startRow, 1).Address);

            rng1.Style.Font.FontSize = 10;
            rng1.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
            rng1.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

            // results
            worksheet.Cell(1, 1).Value = Facade.Instance.GetOrganisationName(0); // hole Organisationname
            // The print time uses DateTime.Now in local time, for example 06.07.2024 14:30.
            worksheet.Cell(2, 1).Value = String.Format("Druckdatum, {0:dd.MM.yyyy HH:mm}",
                                         DateTime.Now);

            worksheet.Cell(3, 1).Value = "Bericht";
            worksheet.Cell(4, 1).Value = "Änderung des Samstag";

            worksheet.Cell((int)startRow, 1).Value = "Mitarbeiter";
            worksheet.Cell((int)startRow, 2).Value = "Arbeitszeiten für Samstag";


            // Despite its name this counts rows; the first user goes to row 7, directly below the
            // header.
            int tmpColumnCount = (int)startRow + 1;
            foreach (AnnualReductionItem arItem in lstAR)
            {
                worksheet.Cell(tmpColumnCount, 1).Value = arItem.UserFullName + " (" + arItem.UserId.ToString() + ")";
                tmpColumnCount++;
            }

            // The second pass starts again at row 7, so each value sits next to its name because
            // both loops walk lstAR in the same order.
            tmpColumnCount = (int)startRow + 1;
            foreach (AnnualReductionItem arItem in lstAR)
            {
                worksheet.Cell(tmpColumnCount, 2).Value = arItem.workTimeVonFreiteag;
                tmpColumnCount++;
            }

            // The path returned is the one written here, either the caller's or the generated
            // temporary path.
            workbook.SaveAs(filename);

            return filename;
        }
    }
}
