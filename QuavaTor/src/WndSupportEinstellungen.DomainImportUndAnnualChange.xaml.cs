/*
 * Handles migrating employee accounts to a new Active Directory domain and changing annual leave
 * in bulk, as part of the support settings window. The import reads a .csi file with one JSON
 * DomainUser per line and looks up users in the domain selected in cboToDomains. It matches them
 * by Samname, stores each match's encrypted SID as a user property and logs both lists to
 * DomainUsersNew.csi beside the input file. btnFindTo_Click fills cboToDomains, which the import
 * depends on. AnnualChangeAndBericht moves every employee with a given old annual leave to a new
 * value across unlocked years, recalculates their balances, reloads the main grids and writes an
 * Excel report.
 */
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.Common;
using QuavaTor.DataFlexGrid;
using Evrolor.Common;
using Evrolor.Common.WPF;
using Evrolor.Zeiterfassung.Data;
using ClosedXML.Excel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Windows;
using UMLib;

namespace QuavaTor
{
    /// <summary>
    /// Interaction logic for WndSupportEinstellungen.xaml
    /// </summary>
    public partial class WndSupportEinstellungen : Window
    {
        /// <summary>
        /// Runs the whole import under a wait cursor and closes the window at the end, including
        /// after a caught exception. A cancelled file dialog and a null domain lookup return early
        /// and leave the window open.
        /// </summary>
        private void btnImportADUsers_Click(object sender, RoutedEventArgs e)
        {
            using (new WaitCursor())
            {
                try
                {
                    string? fileName = "";
                    string? folder;
                    System.Windows.Forms.OpenFileDialog openFileDialog = new();
                    openFileDialog.Filter = "*.csi|*.csi;";
                    //load Folder
                    string folderName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions");
                    // The dialog only starts in the application-data folder when that folder
                    // already exists; otherwise it uses its default location.
                    if (System.IO.Directory.Exists(folderName))
                    {
                        openFileDialog.InitialDirectory = folderName;
                    }
                    if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        using (new WaitCursor())
                        {
                            fileName = openFileDialog.FileName;
                        }
                    }
                    else
                    {
                        return;
                    }
                    // A missing file closes the window, unlike a cancelled dialog.
                    if (!File.Exists(fileName))
                    {
                        MessageBox.Show("Datai 'DomainUsers.csi' existiert nicht.", "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                        Close();
                        return;
                    }
                    FileInfo info = new(fileName);
                    // The output log is written into the same directory as the chosen input file.
                    folder = info.DirectoryName;
                    List<DomainUser> users = [];
                    // The lookup uses the domain currently selected in cboToDomains, and a null
                    // result is treated as a directory failure.
                    List<DomainUser>? ADDomainUsers = GetDomainUsers_Import(cboToDomains);
                    if (ADDomainUsers == null)
                    {
                        MessageBox.Show("Active Directory Fehler.", "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    // Each line of the file must be a complete JSON DomainUser; a malformed line
                    // throws and ends in the catch below.
                    string[] lines = File.ReadLines(fileName).ToArray();
                    JsonSerializer jsonSerializer = new();
                    foreach (string? line in lines)
                    {
                        DomainUser? domainUser = JsonConvert.DeserializeObject<DomainUser>(line);
                        users.Add(domainUser);
                    }
                    if (users == null)
                    {
                        MessageBox.Show("Deserialize ist fehlgeschlagen.", "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                        Close();
                        return;
                    }
                    string noFoundUserText = "";
                    List<DomainUser> foundUsers = [];
                    // The output file is created or truncated to zero length here, so the two
                    // append-mode writers below start from an empty file on every run.
                    string fileNameNew = Path.Combine(folder, "DomainUsersNew.csi");
                    if (!File.Exists(fileNameNew))
                    {
                        File.Create(fileNameNew).Close();
                    }
                    else
                    {
                        FileStream stream = File.Open(fileNameNew, FileMode.Open);
                        stream.SetLength(0);
                        stream.Close();
                    }
                    using (StreamWriter writer = new(fileNameNew, true))
                    {
                        // The first section lists every user found in the target domain,
                        // regardless of whether they match an imported user.
                        writer.WriteLine("Diese Mitarbeiter wurden in der neuen Domain gefunden:");
                        foreach (DomainUser? u in ADDomainUsers)
                        {
                            string serializedContent = JsonConvert.SerializeObject(u);
                            writer.WriteLine(serializedContent);
                        }
                        writer.WriteLine(" ");
                    }

                    var cryptor = new EvroLor.Utils.Cryptor();
                    {
                        //Daten zuordnen;
                        foreach (DomainUser user in users)
                        {
                            // Users are matched only on Samname. If the domain list holds two
                            // entries with the same Samname, Single throws and the whole import
                            // stops in the catch block.
                            if (ADDomainUsers.Any(m => m.Samname == user.Samname))
                            {
                                DomainUser domain = ADDomainUsers.Single(m => m.Samname == user.Samname);
                                // The SID is stored encrypted in the user property, while the
                                // in-memory copy keeps the plain SID. The plain form is what the
                                // second log section writes out.
                                string sIDEncrypted = cryptor.Encrypt(domain.SID);
                                Facade.Instance.UpdateUserProperty(user.UserId, DataTyp.String, UserPropertyEnum.SID, sIDEncrypted);
                                user.SID = domain.SID;
                                foundUsers.Add(user);

                            }
                            else
                            {
                                // Unmatched users are collected as "Name(Id); ", for example
                                // "Meier(12); Kurz(15); ", and are skipped without any change.
                                noFoundUserText += user.UserName + "(" + user.UserId.ToString() + "); ";
                                continue;
                            }
                        }
                        // A non-empty text means at least one imported user had no match in the
                        // target domain.
                        if (noFoundUserText.Length > 1)
                        {
                            AppLogManager.Info("Fehler bei 'Basierend auf neuen Domain':" + noFoundUserText, LogAppModul.SystemModule);
                        }
                        // Appends the second section with the matched users and their new SIDs
                        // after the domain listing written earlier.
                        using (StreamWriter writer = new(fileNameNew, true))
                        {
                            writer.WriteLine("Neue Daten wurden gespeichert:");
                            foreach (DomainUser u in foundUsers)
                            {
                                string serializedContent = JsonConvert.SerializeObject(u);
                                writer.WriteLine(serializedContent);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is shown to the user, and the window is still closed after the
                    // using block.
                    MessageBox.Show(ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            Close();

        }

        /// <summary>
        /// Returns the first value of the named property as text, or an empty string when the
        /// search result does not contain that property.
        /// </summary>
        public static string GetProperty(SearchResult searchResult, string PropertyName)
        {
            if (searchResult.Properties.Contains(PropertyName))
                return searchResult.Properties[PropertyName][0].ToString();

            return string.Empty;
        }

        /// <summary>
        /// Opens the domain editor for the selected entry, or for a blank one when nothing is
        /// selected. After an OK result it reloads the target domain list from the path and
        /// password typed into the editor.
        /// </summary>
        private void btnFindTo_Click(object sender, RoutedEventArgs e)
        {
            ADDomainEntry? data;
            if (cboToDomains.SelectedItem == null)
            {
                data = new();

            }
            else
            {
                data = (ADDomainEntry)cboToDomains.SelectedItem;
            }
            WndDomainBearbeiten fDetail = new(data);
            fDetail.Owner = Window.GetWindow(this);
            fDetail.ShowDialog();

            if (fDetail.isResultOk)
            {
                // Clearing ItemsSource before assigning the new list makes the combo box rebind
                // even if the same list instance is returned.
                cboToDomains.ItemsSource = null;
                string? path = fDetail.TextBox1.Text;
                string? pwd = fDetail.pwdPasswordUser.Password;
                listToDomains = ADTool.GetDomains(path, pwd);
                cboToDomains.ItemsSource = listToDomains;
                if (listToDomains.Count > 0)
                {
                    // Preselecting the first domain gives the import a target without further user
                    // action.
                    cboToDomains.SelectedIndex = 0;
                }

            }

        }

        /// <summary>
        /// The enable-state handler runs on every click, but both domain sides are filled only when
        /// the box ends up checked.
        /// </summary>
        private void chcDomeinToolEnabled_Click(object sender, RoutedEventArgs e)
        {
            DomeinToolEnableChanged();
            if (chcDomeinToolEnabled.IsChecked == true)
            {
                SetFromDomain();
                SetToDomain();
            }


        }

        /// <summary>
        /// Works in two phases: it first collects matching employees, then updates and recalculates
        /// each one, and finally builds the report. The report path is returned; a null filename
        /// produces a temporary .xlsx path.
        /// </summary>
        public string AnnualChangeAndBericht(string filename, bool ausgeblendete)
        {
            List<AnnualReductionItem> annualReductionItems = [];
            List<Mitarbeiter>? allUsers = Facade.Instance.GetAllMitarbeiters();
            // The entry with ID 0 is excluded from both the changes and the report.
            allUsers = allUsers.FindAll(m => m.ID != 0);
            // When the flag is true, only users whose AppVisible is set are kept.
            if (ausgeblendete)
            {
                allUsers = allUsers.FindAll(m => m.AbsUser.AppVisible);
            }
            // A Mitarbeiter instance serves as the comparer that decides the report order.
            IComparer<Mitarbeiter>? comperer = new Mitarbeiter();
            allUsers.Sort(comperer);
            // The numeric fields must hold values, because reading Value of an empty one throws.
            int year = (int)numAnnualReductionJahr.Value.Value;
            decimal oldAnnualLeave = (decimal)numAnnualReductionAltUrlaub.Value.Value;
            decimal neueAnnualLeave = (decimal)numAnnualReductionNeuUrlaub.Value.Value;
            int amountUser = 0;
            {
                foreach (Mitarbeiter? user in allUsers)
                {
                    VacationYearStatisticsVM? vacationDatas = Facade.Instance.GetVacationYearStatisticsForUserWithID(user.ID, year);
                    // Only an exact match on the old value qualifies. With old 30 and new 28, a
                    // user whose leave in the selected year is 30 is changed, while one with 29 is
                    // left untouched.
                    if (vacationDatas != null && vacationDatas.AnnualLeave == oldAnnualLeave)
                    {
                        AnnualReductionItem item = new();
                        item.UserId = user.ID;
                        item.UserFullName = user.FullName;
                        item.AltJahresurlaub = vacationDatas.AnnualLeave;
                        item.NeuJahresurlaub = neueAnnualLeave;
                        annualReductionItems.Add(item);
                        amountUser++;
                    }
                }
            }
            DateTime yearStartDateTime = new(year, 1, 1);
            using (new WaitCursor())
            {
                amountUser = 0;
                foreach (AnnualReductionItem? item in annualReductionItems)
                {

                    // Current work-day definitions are copied into history before any leave value
                    // changes.
                    Facade.Instance.CloneWorkDaysToHistArbeitszeitDef(item.UserId);
                    foreach (int yearHowRecordUp in Facade.Instance.GetCalendarEntriesYearsList())
                    {
                        // Only years from the selected year onward that are not locked are
                        // updated. With selected year Y, entry years Y-1 to Y+2 and Y+1 locked,
                        // only Y and Y+2 change.
                        if (yearHowRecordUp >= year && !Facade.Instance.IsLockedYear(yearHowRecordUp))
                        {
                            Facade.Instance.SetAnnualLeave(item.UserId, yearHowRecordUp, neueAnnualLeave, false);
                        }
                    }

                    // The new value is also written under year 0, in addition to the per-year
                    // entries.
                    Facade.Instance.SetAnnualLeave(item.UserId, 0, neueAnnualLeave, false);
                    SaveUrlaubsDaten(item.UserId, (double)neueAnnualLeave);
                    Facade.Instance.GetMitarbeiter(item.UserId);
                    //neu berechnen
                    DateTime lowestYear = yearStartDateTime;
                    List<int> otherYears = [];
                    foreach (int yearHowRecordUp in Facade.Instance.GetCalendarEntriesYearsList())
                    {
                        if (!Facade.Instance.IsLockedYear(yearHowRecordUp))
                        {
                            otherYears.Add(yearHowRecordUp);
                        }
                    }
                    if (otherYears.Count > 0 && !otherYears.Contains(lowestYear.Year))
                    {
                        otherYears.Sort();
                        lowestYear = new(otherYears[0], 1, 1); ;
                    }
                    // The cache is reset before the entries are reloaded, so the carried-leave and
                    // monthly interim updates that follow work on fresh data up to the far upper
                    // bound.
                    Facade.Instance.ResetAMEntryCache(item.UserId);
                    Facade.Instance.GetCalendarEntriesOfUser(item.UserId, lowestYear, new(2200, 1, 1));
                    Facade.Instance.UpdateCarriedLeaveForUser(item.UserId, lowestYear.Year);
                    Facade.Instance.AktualisierungMonatzwischenstaendeAlleNichtAbgeschlMonate((long)item.UserId);
                    amountUser++;
                }
                // Grids in the main window are reloaded once, after all users have been processed.
                List<ExterneChangedVariant> variants = [ExterneChangedVariant.All];
                GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.ExterneEventRefresh, variants);
            }
            // Layout: rows 1–4 hold header text, row 5 is a thin spacer and row 6 holds the column
            // titles, so data starts at row 7. Columns 1 to 3 hold the name, the old leave and the
            // new leave; groupsCount * firstDataCol + 1 evaluates to 3.
            int firstDataRow = 6;
            int firstDataCol = 2;
            int countDataRows = annualReductionItems.Count;
            int groupsCount = 1;




            if (filename == null)
            {
                filename = Path.GetTempFileName() + ".xlsx";
            }

            string worksheetName = "Bericht";
            var wb = new XLWorkbook();
            var wsAll = wb.Worksheets.Add(worksheetName);
            wsAll.Column(1).Width = 30;
            // Columns 2 to 3 are narrow value columns, and column 1 is wide enough for names.
            wsAll.Columns(2, firstDataCol * groupsCount + 1).Width = 7;
            wsAll.Rows(1, firstDataRow - 2).Height = 20;
            wsAll.Row(firstDataRow - 1).Height = 8;
            wsAll.Rows(firstDataRow, countDataRows + firstDataRow - 1).Height = 18;
            wsAll.PageSetup.PageOrientation = XLPageOrientation.Landscape;
            wsAll.PageSetup.PaperSize = XLPaperSize.A4Paper;
            wsAll.PageSetup.Margins.Top = 0.6;
            wsAll.PageSetup.Margins.Bottom = 0.25;
            wsAll.PageSetup.Margins.Left = 0.1;
            wsAll.PageSetup.Margins.Right = 0.1;
            wsAll.PageSetup.Margins.Footer = 0;
            wsAll.PageSetup.Margins.Header = 0;
            wsAll.PageSetup.CenterHorizontally = false;
            wsAll.PageSetup.CenterVertically = false;
            // Styles column 1 of the four header-text rows.
            for (int row = 1; row < firstDataRow - 1; row++)
            {
                var range = wsAll.Range(wsAll.Cell(row, 1).Address,
                                    wsAll.Cell(row, 1).Address);
                range.Style.Font.FontSize = 11;
                range.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                range.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
                range.Style.Font.Bold = false;
            }

            // The WPF resource colour is turned into "#AARRGGBB" text by ToString and then parsed
            // by FromHtml, so the Excel grid lines match the application's grid.
            var gridLineColor = XLColor.FromHtml(((System.Windows.Media.Color)FindResource("DataGridCellBorderBrush")).ToString());
            // The bordered block covers the title row plus one row per item, from row 6 down to
            // row countDataRows + 6, across columns 1 to 3.
            var r = wsAll.Range(wsAll.Cell(firstDataRow, 1).Address,
                                wsAll.Cell(countDataRows + firstDataRow, groupsCount * firstDataCol + 1).Address);
            r.Style.Font.FontSize = 10;
            r.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
            r.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
            r.Style.Border.LeftBorderColor = gridLineColor;
            r.Style.Border.RightBorder = XLBorderStyleValues.Thin;
            r.Style.Border.RightBorderColor = gridLineColor;
            r.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
            r.Style.Border.InsideBorderColor = gridLineColor;
            r.Style.Border.TopBorder = XLBorderStyleValues.Thin;
            r.Style.Border.TopBorderColor = gridLineColor;
            r.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
            r.Style.Border.BottomBorderColor = gridLineColor;

            // Centres the column titles on the title row.
            var line2 = wsAll.Range(wsAll.Cell(firstDataRow, 2).Address,
                                    wsAll.Cell(firstDataRow, groupsCount * firstDataCol + 2).Address);
            line2.Style.Font.FontSize = 10;
            line2.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            line2.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
            // Column 1 is left-aligned from the title row down to the last data row.
            var col1 = wsAll.Range(wsAll.Cell(firstDataRow, 1).Address,
                                    wsAll.Cell(countDataRows + firstDataRow, 1).Address);
            col1.Style.Font.FontSize = 10;
            col1.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
            col1.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;

            wsAll.Cell(1, 1).Value = Facade.Instance.GetOrganisationName(0);
            wsAll.Cell(2, 1).Value = $"Druckdatum, {DateTime.Now:dd.MM.yyyy HH:mm}";
            wsAll.Cell(3, 1).Value = "Bericht";
            wsAll.Cell(4, 1).Value = "Änderung des Jahresurlaubs";
            wsAll.Cell(firstDataRow, 1).Value = "Mitarbeiter"; ;
            wsAll.Cell(firstDataRow, 2).Value = "Alter Jahresurlaubs";
            wsAll.Cell(firstDataRow, 3).Value = "Neuer Jahresurlaubs";
            // Names are written first and the values in a second pass. Both passes start at row 7
            // and walk the same list in the same order, so each name lines up with its values.
            int currentRow = firstDataRow + 1;
            foreach (AnnualReductionItem? item in annualReductionItems)
            {
                wsAll.Cell(currentRow, 1).Value = item.UserFullName + " (" + item.UserId.ToString() + ")";
                currentRow++;
            }
            currentRow = firstDataRow + 1;
            foreach (AnnualReductionItem? item in annualReductionItems)
            {
                wsAll.Cell(currentRow, 2).Value = item.AltJahresurlaub;
                wsAll.Cell(currentRow, 3).Value = item.NeuJahresurlaub;
                currentRow++;
            }
            // The workbook is saved to the given or generated path, and that path is returned to
            // the caller.
            wb.SaveAs(filename);
            return filename;
        }


    }
}
