/*
 * Supports a WPF settings window with maintenance tools. It exports a per-user permission matrix
 * as an Excel workbook built with ClosedXML, and it runs a database backup followed by an index
 * rebuild. It also switches the domain-migration controls on or off by license, fills the source
 * and target domain combo boxes, and writes directory users matched by security identifier to a
 * JSON-lines file. Each handler pulls its data from the Facade singleton or from the directory,
 * then writes a file or updates controls. The fields listFromDomains and listToDomains are the
 * lists bound to the two domain combo boxes.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
//Business
using EvroLor.UserManagement;
using Evrolor.Zeiterfassung.Data;
using QuavaTor.Businnes;
using EvroLor.CommonDatabase;
using System.Data;
using System.Data.Sql;

namespace QuavaTor
{
    public partial class WndSupportEinstellungen : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Builds a file name stamped to the second in the per-user application data folder, under
        /// "EvroLor Solutions\QuavaTor", and creates that folder if it is missing. It closes the
        /// window and then generates the workbook under a wait cursor. Any exception, from folder
        /// creation or from the export itself, is shown in a message box instead of propagating.
        /// </summary>
        private void btnExportUserBerechtigungen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The stamp pattern yields names like "Berechtigungen_yyyy_MM_dd_HH_mm_ss.xlsx",
                // so two exports get different names only when they start at least one second
                // apart.
                string dtimVar = "Berechtigungen_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".xlsx";
                string stdirVar = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor", dtimVar);
                // Strips the file name from the combined path, leaving the folder that must exist
                // before the workbook can be saved into it.
                string directory = System.IO.Path.GetDirectoryName(stdirVar);
                if (!System.IO.Directory.Exists(directory))
                {
                    System.IO.Directory.CreateDirectory(directory);
                }
                // The window is closed before the export runs, so the workbook is produced after
                // the dialog has disappeared.
                this.Close();
                using (new Evrolor.Common.WPF.WaitCursor())
                {
                    // The switch value decides whether users hidden from the application are left
                    // out of the export.
                    stdirVar = UserBerechtingungen_InExcelFormat(stdirVar, this.sbtnUserBerechtigungenAusgeblendete.Value);

                }
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Fehler", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Writes one sheet. Rows 1 to 3 hold the title lines, row 4 is a narrow spacer and rows 5
        /// to 6 hold a two-row header. Each user gets one data row from row 7 onward. Column 1 is
        /// the name, 2 the department, 3 to 6 the visibility flags, 7 and 8 the leader and
        /// assistant units, and each column from 9 is one right. A null filename is replaced by a
        /// temp-file name, and the path actually written is returned.
        /// </summary>
        public string UserBerechtingungen_InExcelFormat(string filename, bool ausgeblendete)
        {
            System.Collections.Generic.List<Mitarbeiter> mitarbeiters;
            System.Collections.ObjectModel.ObservableCollection<Evrolor.Common.AuthorisationVM> rights;
            mitarbeiters = QuavaTor.Businnes.Facade.Instance.GetAllMitarbeiters();
            // The logged-in user's rights list fixes both the number and the order of the right
            // columns; every later row is written by position against this layout.
            rights = QuavaTor.Businnes.Facade.Instance.GetRightsListUser(QuavaTor.Businnes.Facade.Instance.GetLoggedUser().ID);

            // Only rights of type 1 get their description from a resource key built from the ID.
            // For example, ID 12 looks up "AuthorisationsExtra_12". Other rights keep the
            // description they came with.
            foreach (Evrolor.Common.AuthorisationVM rt in rights.Where(a => a.RightTyp == 1))
            {
                string tKey = "AuthorisationsExtra_" + rt.ID;
                rt.setDescription(Evrolor.Suite.Core.Services.SuiteI18N.Res(tKey, null));
            }
            // Entries with ID 0 are never exported.
            System.Collections.Generic.List<Evrolor.Zeiterfassung.Data.Mitarbeiter> myUsers = mitarbeiters.FindAll(m => m.ID != 0);

            if (ausgeblendete)
            {
                // When the flag is set, only users whose AbsUser is visible to the application
                // remain. The cast requires every AbsUser to be a User, otherwise it throws.
                myUsers = myUsers.FindAll(m => ((EvroLor.UserManagement.User)m.AbsUser).AppVisible)        ;
            }

            // A Mitarbeiter instance serves as the comparer, so the row order is whatever its
            // Compare method defines.
            System.Collections.Generic.IComparer<Evrolor.Zeiterfassung.Data.Mitarbeiter> sort = new Evrolor.Zeiterfassung.Data.Mitarbeiter();
            myUsers.Sort(sort);
            // lastRow is the number of users, not a row index. With 3 rights and 10 users, lastCol
            // is 11 and the data rows run from firstRow+2 = 7 to lastRow+firstRow+1 = 16.
            int firstRow = 5, lastCol = 8 + rights.Count, lastRow = myUsers.Count;

            if (filename == null)
            {
                // GetTempFileName creates an empty .tmp file; appending ".xlsx" yields a separate
                // name, and that is the path the workbook is saved to.
                filename = System.IO.Path.GetTempFileName() + ".xlsx";
            }
            string worksat = "Berechtigungen";
            var workbook = new ClosedXML.Excel.XLWorkbook();
            ClosedXML.Excel.IXLWorksheet worksheet = workbook.Worksheets.Add(worksat);
            worksheet.Column(1).Width = 25;
            worksheet.Column(2).Width = 25;
            worksheet.Columns(3, 6).Width = 11;
            worksheet.Column(7).Width = 40;
            worksheet.Column(8).Width = 40;
            // One uniform width for every right column, with wrapping so long right descriptions
            // break inside the header cells.
            worksheet.Columns(9, 8 + rights.Count).Width = 26;
            worksheet.Columns(9, 8 + rights.Count).Style.Alignment.WrapText = true;
            // Rows 1 to 3 hold the title lines, row 4 is the 8-point spacer, and the 18-point
            // height covers the header rows and every data row.
            worksheet.Rows(1, firstRow - 2).Height = 20;
            worksheet.Row(firstRow - 1).Height = 8;
            worksheet.Rows(firstRow, lastRow + firstRow + 1).Height = 18;
            worksheet.PageSetup.PageOrientation = ClosedXML.Excel.XLPageOrientation.Landscape;
            worksheet.PageSetup.PaperSize = ClosedXML.Excel.XLPaperSize.A4Paper;

            // Landscape A4 with narrow side margins and no header or footer space, so that the
            // wide right columns fit across the page.
            worksheet.PageSetup.Margins.Top = 0.6;
            worksheet.PageSetup.Margins.Bottom = 0.25;
            worksheet.PageSetup.Margins.Left = 0.1;
            worksheet.PageSetup.Margins.Right = 0.1;
            worksheet.PageSetup.Margins.Footer = 0;
            worksheet.PageSetup.Margins.Header = 0;
            worksheet.PageSetup.CenterHorizontally = false;
            worksheet.PageSetup.CenterVertically = false;

            // Styles only column 1 of the title rows 1 to 3, where the organisation name, print
            // date and heading are written further down.
            for (int i = 1; i < firstRow - 1; i++)
            {
                ClosedXML.Excel.IXLRange rc = worksheet.Range(worksheet.Cell(i, 1).Address, worksheet.Cell(i, 1).Address);
                rc.Style.Font.FontSize = 11;
                rc.Style.Alignment.SetVertical(ClosedXML.Excel.XLAlignmentVerticalValues.Center);
                rc.Style.Alignment.SetHorizontal(ClosedXML.Excel.XLAlignmentHorizontalValues.Left);
                rc.Style.Font.Bold = false;
            }
            // The grid line color is taken from the window's DataGridCellBorderBrush resource,
            // which must exist and must hold a Color; its string form is handed to ClosedXML.
            ClosedXML.Excel.XLColor separatorLineColor = ClosedXML.Excel.XLColor.FromHtml(((Color)FindResource("DataGridCellBorderBrush")).ToString());
            // The bordered block spans both header rows and all data rows across every column
            // through the last right column.
            ClosedXML.Excel.IXLRange rcont = worksheet.Range(worksheet.Cell(firstRow, 1).Address, worksheet.Cell(lastRow + firstRow + 1, lastCol).Address);
            rcont.Style.Font.FontSize = 10;
            rcont.Style.Alignment.SetVertical(ClosedXML.Excel.XLAlignmentVerticalValues.Center);
            rcont.Style.Border.LeftBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
            rcont.Style.Border.LeftBorderColor = separatorLineColor;
            rcont.Style.Border.RightBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
            rcont.Style.Border.RightBorderColor = separatorLineColor;
            rcont.Style.Border.InsideBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
            rcont.Style.Border.InsideBorderColor = separatorLineColor;
            rcont.Style.Border.TopBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
            rcont.Style.Border.TopBorderColor = separatorLineColor;
            rcont.Style.Border.BottomBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
            rcont.Style.Border.BottomBorderColor = separatorLineColor;
            // Wrapping in the leader and assistant columns keeps long comma-separated unit lists
            // readable; the range reaches one row past the last data row.
            worksheet.Range(worksheet.Cell(firstRow + 2, 7).Address, worksheet.Cell(lastRow + firstRow + 2, 8).Address).Style.Alignment.WrapText = true;
            // The flag columns are centered from the first data row down, so the "1" and "2" marks
            // line up under their headers.
            worksheet.Range(worksheet.Cell(firstRow + 2, 3).Address, worksheet.Cell(lastRow + firstRow + 2, 6).Address).Style.Alignment.SetHorizontal(ClosedXML.Excel.XLAlignmentHorizontalValues.Center);
            worksheet.Range(worksheet.Cell(firstRow + 2, 9).Address, worksheet.Cell(lastRow + firstRow + 2, 8 + rights.Count).Address).Style.Alignment.SetHorizontal(ClosedXML.Excel.XLAlignmentHorizontalValues.Center);

            // Name + Abteilung
            ClosedXML.Excel.IXLRange rImg = worksheet.Range(worksheet.Cell(firstRow, 1).Address, worksheet.Cell(firstRow + 1, 1).Address);
            // Each single-label column merges header rows 5 and 6 into one cell, whereas the
            // visibility group below splits its header over both rows.
            rImg.Merge();
            rImg.Value = "Name";

            ClosedXML.Excel.IXLRange rHead = worksheet.Range(worksheet.Cell(firstRow, 2).Address, worksheet.Cell(firstRow + 1, 2).Address);
            rHead.Merge();
            rHead.Value = "Abteilung";

            ClosedXML.Excel.IXLRange rLead = worksheet.Range(worksheet.Cell(firstRow, 7).Address, worksheet.Cell(firstRow + 1, 7).Address);
            rLead.Merge();
            rLead.Value = "Leiter bei:";

            ClosedXML.Excel.IXLRange rAss = worksheet.Range(worksheet.Cell(firstRow, 8).Address, worksheet.Cell(firstRow + 1, 8).Address);
            rAss.Merge();
            rAss.Value = "Assistent bei:";

            // "Sichtberechtigung" spans columns 3 to 6 in row 5, and row 6 carries the four
            // sub-labels, one per visibility flag.
            ClosedXML.Excel.IXLRange rAccess = worksheet.Range(worksheet.Cell(firstRow, 3).Address, worksheet.Cell(firstRow, 6).Address);
            rAccess.Merge();
            rAccess.Style.Alignment.SetHorizontal(ClosedXML.Excel.XLAlignmentHorizontalValues.Center);
            rAccess.Value = "Sichtberechtigung";
            worksheet.Range(worksheet.Cell(firstRow + 1, 3).Address, worksheet.Cell(firstRow + 1, 6).Address).Style.Alignment.SetHorizontal(ClosedXML.Excel.XLAlignmentHorizontalValues.Center);
            worksheet.Cell(firstRow + 1, 3).Value = "Eigene";
            worksheet.Cell(firstRow + 1, 4).Value = "Fremden";
            worksheet.Cell(firstRow + 1, 5).Value = "Untergeordnet";
            worksheet.Cell(firstRow + 1, 6).Value = "Elterneinheit";

            // The counter is 1-based so that the nth right lands in column 8+n, right after the
            // eight fixed columns.
            int iMport = 1;
            foreach (Evrolor.Common.AuthorisationVM tRight in rights)
            {
                ClosedXML.Excel.IXLRange cTitle = worksheet.Range(worksheet.Cell(firstRow, 8 + iMport).Address, worksheet.Cell(firstRow + 1, 8 + iMport).Address);
                cTitle.Merge();
                cTitle.Value = tRight.Description;
                iMport++;
            }

            // The first title line shows the organisation name returned for argument 0.
            worksheet.Cell(1, 1).Value = QuavaTor.Businnes.Facade.Instance.GetOrganisationName(0);
            worksheet.Cell(2, 1).Value = string.Format("Druckdatum, {0:dd.MM.yyyy HH:mm}", DateTime.Now);
            worksheet.Cell(3, 1).Value = "Mitarbeiter Berechtigungen";
            ClosedXML.Excel.XLColor backColor = ClosedXML.Excel.XLColor.LightGray;
            // Shades every second data row, starting at row 8 (the second user) and stepping by
            // two through the last data row.
            for (int i = firstRow + 3; i <= lastRow + firstRow + 1; i += 2)
            {
                worksheet.Range(worksheet.Cell(i, 1).Address, worksheet.Cell(i, 8 + rights.Count).Address).Style.Fill.BackgroundColor = backColor;
            }
            ClosedXML.Excel.IXLRange range = worksheet.Range(worksheet.Cell(firstRow, 2).Address, worksheet.Cell(firstRow, 2).Address);
            // Current output row; it starts at row 7, just below the two header rows, and advances
            // once per user.
            int eksportIt = firstRow + 2;
            // One AbsenceUser is reused for all users; its Authorisations are replaced for each
            // user before any HasAuthorisation check, so no flags carry over between rows.
            EvroLor.Utils.AbsenceUser itLoggedUser = new EvroLor.Utils.AbsenceUser();
            foreach (Evrolor.Zeiterfassung.Data.Mitarbeiter currUser in myUsers)
            {
                worksheet.Cell(eksportIt, 1).Value = currUser.FullName + " (" + currUser.ID.ToString() + ")";
                worksheet.Cell(eksportIt, 2).Value = currUser.OrgUnit.Name;
                itLoggedUser.Authorisations = QuavaTor.Businnes.Facade.Instance.GetUserAuthorisation(currUser.ID);
                // Each of the four visibility flags writes "1" when the user holds the matching
                // authorisation; cells for missing flags stay empty.
                if (itLoggedUser.HasAuthorisation("UM_OWN_ORGUNIT_VISIBLE"))
                {
                    worksheet.Cell(eksportIt, 3).Value = "1";
                }

                if (itLoggedUser.HasAuthorisation("UM_ORG_SHOW_ALL_ORG_ON"))
                {
                    worksheet.Cell(eksportIt, 4).Value = "1";
                }
                if (itLoggedUser.HasAuthorisation("UM_CAN_VIEW_SUB_GROUPS"))
                {
                    worksheet.Cell(eksportIt, 5).Value = "1";
                }

                if (itLoggedUser.HasAuthorisation("UM_ORG_VIEWING_TO_ROOT_FOLDER_ALLOWED"))
                {
                    worksheet.Cell(eksportIt, 6).Value = "1";
                }


                // In der Liste feststellen ob der Benutzer in mindestens 1 Abteilung Leiter oder Assistent ist
                string subItLeaders = "";
                string staffItLeaders = "";
                // The units of the current user fill the leader and assistant columns.
                System.Collections.Generic.List<EvroLor.UserManagement.OrganisationalUnit>  Orgs = QuavaTor.Businnes.Facade.Instance.GetOrganisationalUnitListOfUser(currUser.ID);
                
                // foreach casts each OrganisationalUnit to AbsenceOrganisationalUnit and throws if
                // an element is not of that type. Level 2 goes to the leader list, level 1 to the
                // assistant list, and all other levels are ignored.
                foreach (EvroLor.Utils.AbsenceOrganisationalUnit myGroup in Orgs)
                {
                    switch (myGroup.OrgUnitLevelOfLoggedUser)
                    {
                        case 2:
                            subItLeaders += myGroup.Name + ", ";
                            break;
                        case 1:
                            staffItLeaders += myGroup.Name + ", ";
                            break;
                    }
                }
                // Drops the trailing ", ". For example, "Sales, IT, " becomes "Sales, IT", while
                // an empty list stays empty.
                if (subItLeaders.Length > 2)
                {
                    subItLeaders = subItLeaders.Substring(0, subItLeaders.Length - 2);
                }
                if (staffItLeaders.Length > 2)
                {
                    staffItLeaders = staffItLeaders.Substring(0, staffItLeaders.Length - 2);
                }
                worksheet.Cell(eksportIt, 7).Value = subItLeaders;
                worksheet.Cell(eksportIt, 8).Value = staffItLeaders;

                // The user's own rights list replaces the header list. Values are written by
                // position, so column 8+n matches its header only when this list has the same
                // order and length as the logged-in user's list.
                rights = QuavaTor.Businnes.Facade.Instance.GetRightsListUser(currUser.ID);

                // Vererbung von Rechten
                foreach (Evrolor.Common.AuthorisationVM authVMInherited in QuavaTor.Businnes.Facade.Instance.GetAuthorisationWithInheritance(currUser.OrgUnit.ID))
                {
                    // For each inherited authorisation, the first right with the same ID is marked
                    // as inherited and takes over the source; break stops after that match.
                    foreach (Evrolor.Common.AuthorisationVM auth in rights)
                    {
                        if (authVMInherited.ID == auth.ID)
                        {
                            auth.ThroughInheritance = true;
                            auth.SourceOfInheritance = authVMInherited.SourceOfInheritance;
                            break;
                        }
                    }
                }
                iMport = 1;
                foreach (Evrolor.Common.AuthorisationVM rght in rights)
                {
                    // AllowedVM is a nullable bool: true writes "1", null writes "2", and false
                    // leaves the cell empty.
                    if (rght.AllowedVM == true)
                    {
                        // Erlaubt
                        worksheet.Cell(eksportIt, 8 + iMport).Value = "1";
                    }
                    else
                    {
                        if (rght.AllowedVM == null)
                        {
                            //vererbt
                            worksheet.Cell(eksportIt, 8 + iMport).Value = "2";
                        }
                    }
                    iMport++;
                }
                // Moves to the next data row, which keeps each user on exactly one row.
                eksportIt++;
            }
            // The workbook is written only after all rows are filled, so a failure in any step
            // before this leaves no file at the target path.
            workbook.SaveAs(filename);
            return filename;
        }

        /// <summary>
        /// The backup runs before the rebuild. If the backup throws, the rebuild is skipped and the
        /// error text is shown. The success message appears only when both calls return.
        /// </summary>
        private void btnIndexesRebuid_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new Evrolor.Common.WPF.WaitCursor())
                {
                    QuavaTor.Businnes.Facade.Instance.DBSichern();

                    QuavaTor.Businnes.Facade.Instance.IndexesRebuild();
                }
                System.Windows.MessageBox.Show("All fragmented indexes have been reorganized/rebuilt", Evrolor.Suite.Core.Services.SuiteI18N.Res("MsgAktionErfolgreich"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, Evrolor.Suite.Core.Services.SuiteI18N.Res("MsgFehler"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }


        /// <summary>
        /// Without the domain-migration license, the checkbox is cleared and disabled and the help
        /// icon shows the license text as its tooltip. With the license, the checkbox state
        /// decides. The resulting value then enables or disables all six domain controls together.
        /// </summary>
        private void DomeinToolEnableChanged()
        {
            bool Selected = false;

            if (QuavaTor.Businnes.Facade.Instance.IsDomainMigrationAktiviert())
            {
                this.chcDomeinToolEnabled.IsEnabled = true;
                // The cast requires IsChecked to be non-null, which holds only while the checkbox
                // is not left in its indeterminate state.
                Selected = (bool)this.chcDomeinToolEnabled.IsChecked;
                this.HelpDomeinToolEnabled.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.chcDomeinToolEnabled.IsChecked = false;
                Selected = false;
                this.chcDomeinToolEnabled.IsEnabled = false;
                // The tooltip text is padded with line breaks and spaces so it stands apart from
                // the icon.
                this.HelpDomeinToolEnabled.ToolTip = System.Environment.NewLine + "  " + Evrolor.Suite.Core.Services.SuiteI18N.Res("TxtLizenzerforderlich") + "  " + System.Environment.NewLine;
                this.HelpDomeinToolEnabled.Visibility = Visibility.Visible;
            }

            this.cboFromDomains.IsEnabled = Selected;
            this.btnFindFrom.IsEnabled = Selected;
            this.btnExportADUsers.IsEnabled = Selected;
            this.cboToDomains.IsEnabled = Selected;
            this.btnFindTo.IsEnabled = Selected;
            this.btnImportADUsers.IsEnabled = Selected;
        }
        /// <summary>
        /// The dialog is prefilled with the selected source domain, or with a new empty entry when
        /// nothing is selected. Only when the dialog ends with OK are the entered account and
        /// password used to query the domains again, and the first result is preselected.
        /// </summary>
        private void btnFindFrom_Click(object sender, RoutedEventArgs e)
        {
            UMLib.ADDomainEntry d;

            if (this.cboFromDomains.SelectedItem == null)
            {
                d = new UMLib.ADDomainEntry();
            }
            else
            {
                d = (UMLib.ADDomainEntry)this.cboFromDomains.SelectedItem;
            }

            QuavaTor.WndDomainBearbeiten dlg = new QuavaTor.WndDomainBearbeiten(d);
            dlg.Owner = System.Windows.Window.GetWindow(this);
            dlg.ShowDialog();

            if (dlg.isResultOk)
            {
                // Detaches the old list before binding the newly fetched one, so the combo box
                // rebuilds its items from the new list.
                this.cboFromDomains.ItemsSource = null;
                string UserDomain = dlg.TextBox1.Text;
                string Password = dlg.pwdPasswordUser.Password;
                listFromDomains = UMLib.ADTool.GetDomains(UserDomain, Password);
                cboFromDomains.ItemsSource = listFromDomains;
                if (listFromDomains.Count > 0)
                {
                    this.cboFromDomains.SelectedIndex = 0;
                }
            }
        }


        /// <summary>
        /// Loads the domains without credentials into the source combo box and preselects the first
        /// entry. When the current domain is known, its position in the list is selected instead,
        /// and then the current domain entry itself is added to the list and made the selected
        /// item.
        /// </summary>
        private void SetFromDomain()
        {
            using (new Evrolor.Common.WPF.WaitCursor())
            {
                this.cboFromDomains.ItemsSource = null;
                listFromDomains = UMLib.ADTool.GetDomains(null);
                cboFromDomains.ItemsSource = listFromDomains;
                if (listFromDomains.Count > 0)
                {
                    this.cboFromDomains.SelectedIndex = 0;
                }

                // The current domain counts only when it exists and its Domain is not an empty
                // string; otherwise the first entry stays selected.
                if (UMLib.ADTool.CurrentDomain != null && UMLib.ADTool.CurrentDomain.Domain != string.Empty)
                {
                    for (int i = 0; i < listFromDomains.Count; i++)
                    {
                        if (listFromDomains[i].Domain == UMLib.ADTool.CurrentDomain.Domain)
                        {
                            this.cboFromDomains.SelectedIndex = i;
                            break;
                        }
                    }
                    listFromDomains.Add(UMLib.ADTool.CurrentDomain);
                    this.cboFromDomains.SelectedItem = UMLib.ADTool.CurrentDomain;
                }
            }
        }
        /// <summary>
        /// Same steps as the source loader, applied to the target combo box and listToDomains.
        /// </summary>
        private void SetToDomain()
        {
            using (new Evrolor.Common.WPF.WaitCursor())
            {
                this.cboToDomains.ItemsSource = null;
                listToDomains = UMLib.ADTool.GetDomains(null);
                cboToDomains.ItemsSource = listToDomains;
                if (listToDomains.Count > 0)
                {
                    this.cboToDomains.SelectedIndex = 0;
                }

                if (UMLib.ADTool.CurrentDomain != null && UMLib.ADTool.CurrentDomain.Domain != string.Empty)
                {
                    for (int i = 0; i < listToDomains.Count; i++)
                    {
                        if (listToDomains[i].Domain == UMLib.ADTool.CurrentDomain.Domain)
                        {
                            this.cboToDomains.SelectedIndex = i;
                            break;
                        }
                    }
                    listToDomains.Add(UMLib.ADTool.CurrentDomain);
                    this.cboToDomains.SelectedItem = UMLib.ADTool.CurrentDomain;
                }
            }
        }


        /// <summary>
        /// Returns null when no domain is selected; the caller reports that as a directory error.
        /// It builds a list of stored users, both active and deleted, that have a non-blank NT SID.
        /// It then searches every person user object under the selected domain and keeps only
        /// directory entries whose SID matches a stored user. Each match becomes a record carrying
        /// the stored ID and name plus the account name.
        /// </summary>
        private List<DomainUser> GetDomainUsers_Export(System.Windows.Controls.ComboBox cboFrom)
        {
            List<DomainUser> myUsers = new List<DomainUser>(); ;

            if (cboFrom.SelectedItem == null)
            {
                return null;
            }

            // Active users are added before deleted ones, so a later Find by SID returns the
            // active user when both hold the same SID.
            List<EvroLor.Utils.AbsenceUser> allUsers = new List<EvroLor.Utils.AbsenceUser>();
            System.Collections.Generic.List<Evrolor.Zeiterfassung.Data.Mitarbeiter> mitarbeiters;
            System.Collections.ObjectModel.ObservableCollection<EvroLor.Utils.AbsenceUser> deletedUserList;
            string userSid;

            mitarbeiters = QuavaTor.Businnes.Facade.Instance.GetAllMitarbeiters();
            foreach (Evrolor.Zeiterfassung.Data.Mitarbeiter user in mitarbeiters)
            {
                userSid = QuavaTor.Businnes.Facade.Instance.GetUserNTSID(user.ID);
                if (!string.IsNullOrWhiteSpace(userSid))
                {
                    EvroLor.Utils.AbsenceUser thisUser = new EvroLor.Utils.AbsenceUser(user.ID, user.SurName, user.FirstName);
                    thisUser.NTSID = userSid;
                    allUsers.Add(thisUser);

                }
            }
            deletedUserList = QuavaTor.Businnes.Facade.Instance.GetDeletedUserList();
            foreach (EvroLor.Utils.AbsenceUser user in deletedUserList)
            {
                userSid = QuavaTor.Businnes.Facade.Instance.GetUserNTSID(user.ID);
                if (!string.IsNullOrWhiteSpace(userSid))
                {
                    EvroLor.Utils.AbsenceUser thisUser = new EvroLor.Utils.AbsenceUser(user.ID, user.SurName, user.FirstName);
                    thisUser.NTSID = userSid;
                    allUsers.Add(thisUser);
                }
            }

            string strLDAPRootPath = string.Empty;
            // Turns the dotted domain name into an LDAP root path. For example,
            // "sales.example.com" becomes "DC=sales,DC=example,DC=com", with a comma after every
            // part except the last.
            string[] DomainGroup = ((UMLib.ADDomainEntry)cboFrom.SelectedItem).Domain.Split('.');
            for (int i = 0; i <= DomainGroup.GetUpperBound(0); i++)
            {
                strLDAPRootPath = strLDAPRootPath + "DC=" + DomainGroup[i];
                if (i != DomainGroup.GetUpperBound(0))
                    strLDAPRootPath = strLDAPRootPath + ",";
            }

            System.DirectoryServices.DirectoryEntry myDirEntry = new System.DirectoryServices.DirectoryEntry("LDAP://" + strLDAPRootPath);

            System.DirectoryServices.DirectorySearcher mySearcher = new System.DirectoryServices.DirectorySearcher("(&(objectCategory=Person)(objectClass=user))");
            mySearcher.SearchRoot = myDirEntry;
            mySearcher.SearchScope = System.DirectoryServices.SearchScope.Subtree;
            // A page size above zero makes DirectorySearcher use paged results, so domains with
            // more users than the server's per-query limit are still read completely.
            mySearcher.PageSize = 1000;
            // Of the properties loaded, only objectSid and samaccountname are read below.
            mySearcher.PropertiesToLoad.Add("Name");
            mySearcher.PropertiesToLoad.Add("samaccountname");
            mySearcher.PropertiesToLoad.Add("description");
            mySearcher.PropertiesToLoad.Add("objectSid");
            mySearcher.PropertiesToLoad.Add("useraccountcontrol");
            mySearcher.PropertiesToLoad.Add("Mail");

            foreach (System.DirectoryServices.SearchResult searchResult in mySearcher.FindAll())
            {

                System.DirectoryServices.ResultPropertyValueCollection domainUser = searchResult.Properties["objectSid"];
                if (domainUser.Count > 0)
                {
                    Object ObjthisUser = domainUser[0];
                    if (ObjthisUser != null)
                    {
                        // Converts the binary objectSid into its "S-1-..." string form. Stored NT
                        // SIDs must be kept in that same form for the comparison to match.
                        System.Security.Principal.SecurityIdentifier securityID = new System.Security.Principal.SecurityIdentifier((byte[])ObjthisUser, 0);

                        userSid = securityID.ToString();

                        // Any and Find each scan the stored list; Find returns the first user with
                        // that SID.
                        if (allUsers.Any(m => m.NTSID == userSid))
                        {
                            EvroLor.Utils.AbsenceUser currUser = allUsers.Find(m => m.NTSID == userSid);

                            DomainUser ADUser = new DomainUser();
                            ADUser.UserId = currUser.ID;
                            ADUser.UserName = currUser.UserFullName;
                            ADUser.Samname = GetProperty(searchResult, "samaccountname");
                            // Export records carry a single space in SID and identify the user by
                            // the stored ID and name instead.
                            ADUser.SID = " ";
                            myUsers.Add(ADUser);
                        }
                    }
                }
            }
            return myUsers;
        }
        /// <summary>
        /// Returns null when no domain is selected. It runs the same directory search as the
        /// export, but every user object with an objectSid becomes a record. Each record has UserId
        /// 0, a single-space name, the account name and the SID string, with no match against
        /// stored users.
        /// </summary>
        private List<DomainUser> GetDomainUsers_Import(System.Windows.Controls.ComboBox cboFrom)
        {
            List<DomainUser> myUsers = new List<DomainUser>();

            if (cboFrom.SelectedItem == null)
            {
                return null;
            }

            List<EvroLor.Utils.AbsenceUser> allUsers = new List<EvroLor.Utils.AbsenceUser>();
            System.Collections.Generic.List<Evrolor.Zeiterfassung.Data.Mitarbeiter> mitarbeiters;
            System.Collections.ObjectModel.ObservableCollection<EvroLor.Utils.AbsenceUser> deletedUserList;
            string userSid;
            mitarbeiters = QuavaTor.Businnes.Facade.Instance.GetAllMitarbeiters();
            foreach (Evrolor.Zeiterfassung.Data.Mitarbeiter user in mitarbeiters)
            {
                userSid = QuavaTor.Businnes.Facade.Instance.GetUserNTSID(user.ID);
                if (!string.IsNullOrWhiteSpace(userSid))
                {
                    EvroLor.Utils.AbsenceUser thisUser = new EvroLor.Utils.AbsenceUser(user.ID, user.SurName, user.FirstName);
                    thisUser.NTSID = userSid;
                    allUsers.Add(thisUser);

                }

            }
            deletedUserList = QuavaTor.Businnes.Facade.Instance.GetDeletedUserList();
            foreach (EvroLor.Utils.AbsenceUser user in deletedUserList)
            {
                userSid = QuavaTor.Businnes.Facade.Instance.GetUserNTSID(user.ID);
                if (!string.IsNullOrWhiteSpace(userSid))
                {
                    EvroLor.Utils.AbsenceUser thisUser = new EvroLor.Utils.AbsenceUser(user.ID, user.SurName, user.FirstName);
                    thisUser.NTSID = userSid;
                    allUsers.Add(thisUser);
                }

            }

            string strLDAPRootPath = string.Empty;
            // Builds the same "DC=..." root path from the selected domain name as the export
            // search does.
            string[] DomainGroup = ((UMLib.ADDomainEntry)cboFrom.SelectedItem).Domain.Split('.');
            for (int i = 0; i <= DomainGroup.GetUpperBound(0); i++)
            {
                strLDAPRootPath = strLDAPRootPath + "DC=" + DomainGroup[i];
                if (i != DomainGroup.GetUpperBound(0))
                    strLDAPRootPath = strLDAPRootPath + ",";
            }


            System.DirectoryServices.DirectoryEntry myDirEntry = new System.DirectoryServices.DirectoryEntry("LDAP://" + strLDAPRootPath);

            System.DirectoryServices.DirectorySearcher mySearcher = new System.DirectoryServices.DirectorySearcher("(&(objectCategory=Person)(objectClass=user))");
            mySearcher.SearchRoot = myDirEntry;
            mySearcher.SearchScope = System.DirectoryServices.SearchScope.Subtree;
            mySearcher.PageSize = 1000;
            mySearcher.PropertiesToLoad.Add("Name");
            mySearcher.PropertiesToLoad.Add("samaccountname");
            mySearcher.PropertiesToLoad.Add("description");
            mySearcher.PropertiesToLoad.Add("objectSid");
            mySearcher.PropertiesToLoad.Add("useraccountcontrol");
            mySearcher.PropertiesToLoad.Add("Mail");

            foreach (System.DirectoryServices.SearchResult searchResult in mySearcher.FindAll())
            {

                System.DirectoryServices.ResultPropertyValueCollection domainUser = searchResult.Properties["objectSid"];
                if (domainUser.Count > 0)
                {
                    Object ObjthisUser = domainUser[0];
                    if (ObjthisUser != null)
                    {
                        // The SID string produced here is the value stored in each import record.
                        System.Security.Principal.SecurityIdentifier securityID = new System.Security.Principal.SecurityIdentifier((byte[])ObjthisUser, 0);

                        userSid = securityID.ToString();

                        DomainUser ADUser = new DomainUser();
                        ADUser.UserId = 0;
                        ADUser.UserName = " ";
                        ADUser.Samname = GetProperty(searchResult, "samaccountname");
                        ADUser.SID = userSid;
                        myUsers.Add(ADUser);
                    }
                }
            }
            return myUsers;
        }

        /// <summary>
        /// Disables its button while running, lets the user pick a folder, and collects the matched
        /// directory users. It writes them to "DomainUsers.csi" in that folder, one JSON object per
        /// line. Cancelling the picker or an empty user list source returns early, so the window
        /// stays open. After a finished export or a caught exception, it closes.
        /// </summary>
        private void btnExportADUsers_Click(object sender, RoutedEventArgs e)
        {
            using (new Evrolor.Common.WPF.WaitCursor())
            {
                try
                {
                    this.btnExportADUsers.IsEnabled = false;
                    string FullFileName = null;

                    // This folder picker comes from Windows Forms, as WPF has no built-in folder
                    // dialog.
                    System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
                    if (folderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(folderBrowserDialog1.SelectedPath))
                    {
                        FullFileName = folderBrowserDialog1.SelectedPath;
                    }
                    else { return; }

                    System.Collections.Generic.List<DomainUser> AllUsers = null;
                    using (new Evrolor.Common.WPF.WaitCursor())
                    {
                        AllUsers = GetDomainUsers_Export(this.cboFromDomains);
                    }
                    // A null list means no source domain was selected.
                    if (AllUsers == null)
                    {
                        System.Windows.MessageBox.Show("Active Directory Fehler.", "Fehler", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                        return;
                    }

                    if (!System.IO.Directory.Exists(FullFileName))
                    {
                        System.IO.Directory.CreateDirectory(FullFileName);
                    }

                    // An existing file is truncated to zero length and a missing one is created,
                    // so the append-mode writer below always starts from an empty file.
                    string FullFileNameEX = System.IO.Path.Combine(FullFileName, "DomainUsers.csi");
                    if (!System.IO.File.Exists(FullFileNameEX))
                    {
                        System.IO.File.Create(FullFileNameEX).Close();
                    }
                    else
                    {
                        System.IO.FileStream fileStream = System.IO.File.Open(FullFileNameEX, System.IO.FileMode.Open);
                        fileStream.SetLength(0);
                        fileStream.Close();
                    }

                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter((FullFileNameEX), true))
                    {

                        foreach (DomainUser userItem in AllUsers)
                        {
                            // Each DomainUser is serialized on its own line, so the file holds one
                            // JSON record per user rather than a single array.
                            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(userItem);
                            sw.WriteLine(jsonString);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message, "Fehler", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                }
                finally
                {
                    // Runs on every path out of the try, including both early returns, so the
                    // button is always enabled again.
                    this.btnExportADUsers.IsEnabled = true;
                }
            }
            // Reached only when the try block finishes or an exception was caught; the early
            // returns above exit before this line.
            this.Close();
        }
    }
}
