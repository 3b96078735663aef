/*
 * Produces reports from the options the user set in this window and handles the window's list,
 * filter and command events. The output handlers build a parameter map and a translation map, call
 * Facade.Instance.GenerateBericht and act on the key it returns: a "report" entry holds a
 * Stimulsoft StiReport, which is synchronized, compiled and rendered before it is exported,
 * previewed or designed, and an "excel" entry holds the path of a file that already exists. In
 * template mode (IsSyncTemplate), the PDF and Excel handlers store a sync job template, its
 * recipients and a send setting instead of generating a report, and then close the window. Reports
 * generated for PDF or Excel are also saved to the database as LargeData, and
 * mainWindow.isBerichListeChanged is set afterwards. The remaining handlers sort the employee
 * list, enable and run the selection and removal commands, toggle the absence and status check
 * lists, and clear date filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using EvroLor.UserManagement;
using Evrolor.Common.Core;
using EvroLor.Utils;
using EvroLor.Utils.SyncService;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Logic;
using Evrolor.Common.WPF;
using Evrolor.Common;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using QuavaTor.Businnes;

using System.IO;

using Evrolor.Suite.Core.Services;
using EvroLor.Utils.Data.BL;
using OrganisationalUnit = EvroLor.UserManagement.OrganisationalUnit;
using User = EvroLor.UserManagement.User;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für BerichtOptionen.xaml
    /// </summary>
    public partial class BerichtOptionen : Window
    {
        /// <summary>
        /// Shows only the year of the picked date, in both the picker text and dpJahrText. For
        /// example, any day in 2023 shows as "2023". SetJahr runs even when the picker is cleared
        /// and has no date.
        /// </summary>
        private void dpJahr_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
           if (dpJahr.SelectedDate.HasValue) 
            {
                var date = dpJahr.SelectedDate.Value;
                dpJahr.Text = date.ToString("yyyy");
                dpJahrText.Text = date.ToString("yyyy");
            }
           
            SetJahr();
        }

        /// <summary>
        /// Passing null clears the upper bound of the date filter.
        /// </summary>
        private void btnResetBis_Click(object sender, RoutedEventArgs e)
        {
            this.SetBisFilter(null);
        }

        /// <summary>
        /// Passing null clears the lower bound of the date filter.
        /// </summary>
        private void btnResetVon_Click(object sender, RoutedEventArgs e)
        {
            this.SetVonFilter(null);
        }

        /// <summary>
        /// Passing null clears the year filter on dpJahr.
        /// </summary>
        private void btnResetJahr_Click(object sender, RoutedEventArgs e)
        {
            this.SetJahrFilter(dpJahr, null);
        }



        #region Report output





        /// <summary>
        /// Saves the report settings as a sync job template through the facade and returns the job
        /// id the facade gives back. When an existing job is being edited (IsBerictEdit), its
        /// SyncJobId is passed so that the facade gets the id of that job; otherwise the id is
        /// null. Any exception is logged and shown in a message box, and 0 is returned in that
        /// case. Both callers write the returned value into syncServiceJob.SyncJobId.
        /// </summary>
        int AddTemplateReportInSql(BerichteFileTyp format, StringHashMap BerichtParameter, StringHashMap I18N, IntervalObject interval, int emailTemplateId, string lang)
        {
            try
            {
                int? id = null;
                if (IsBerictEdit)
                {
                    id = syncServiceJob.SyncJobId;
                }
               return Facade.Instance.AddTemplateOfReportInSql(syncServiceJobTyp, format,BerichtParameter, I18N, interval, emailTemplateId, id,lang);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.QuavaTorWpf);
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return 0;
            
        }
        
        /// <summary>
        /// Builds a file name from a prefix chosen by job and report type, followed by a timestamp.
        /// Characters outside a small set are then dropped, and an extension that matches
        /// job.FileTyp is appended.
        /// </summary>
        static string GetJobFileName(SyncServiceJob job)
        {
            string name;
            const string common_name = "evrolorfilename";
            string name2;

            // The timestamp parts are not zero-padded. Month 3 and hour 9 therefore appear as "_3"
            // and "_9", and names with the same prefix do not sort by time when sorted as text.
            string other_name2 = string.Format("_{0}_{1}_{2}_{3}_{4}_{5}" ,
            DateTime.Now.Year,
            DateTime.Now.Month,
            DateTime.Now.Day,
            DateTime.Now.Hour,
            DateTime.Now.Minute,
            DateTime.Now.Second);

            // UMBericht jobs use the localized description of the BerichtTyp held in ContextTyp.
            // ZEBericht jobs use fixed prefixes for three report types, and every other case falls
            // back to common_name.
            if (job.JobTyp == SyncServiceJobs.UMBericht)
            {
                name2 = (SuiteI18N.Res( EnumUtil.Description((BerichtTyp)job.ContextTyp)) + other_name2);
            }
            else if (job.JobTyp == SyncServiceJobs.ZEBericht)
            {
                if (job.ContextTyp == (int)BerichtTyp.MonatsBericht)
                {
                    name2 = ("ZEMonatsbericht"  + other_name2);
                }
                else if (job.ContextTyp == (int)BerichtTyp.MonatsBerichtAbteilungenZE)
                {
                    name2 = ("ZEMonatsberichtAbteilungen"+ other_name2);
                }
                else if (job.ContextTyp == (int)BerichtTyp.Zeitzuschlag)
                {
                    name2 = ("ZEZuschlage"+ other_name2);
                }
                else
                {
                    name2 = (common_name + other_name2);
                }
            }
            else
            {
                name2 = (common_name + other_name2);
            }

            // Keeps digits, '.', '_' and every character from 'A' to 'z'. That range also contains
            // the six characters between 'Z' and 'a'. Spaces, hyphens and letters outside ASCII
            // are dropped, so a localized title such as "Soll-Stunden Übersicht" becomes
            // "SollStundenbersicht".
            StringBuilder sb = new StringBuilder();
            for (int i = 0 ; i  <name2.Length ; i++)
            {
                if ((name2[i] >= '0' && name2[i] <= '9') ||
                    (name2[i] >= 'A' && name2[i] <= 'z') ||
                    name2[i] == '.' || name2[i] == '_')
                {
                    sb.Append(name2[i]);
                }


            }

            name = sb.ToString();

            // PDF gets ".pdf", while EXCEL and EXCELXML both get ".xls". Any other file type
            // leaves the name without an extension.
            switch (job.FileTyp)
            {
                case BerichteFileTyp.PDF:
                    name += ".pdf";
                    break;
                case BerichteFileTyp.EXCEL:
                case BerichteFileTyp.EXCELXML:
                    name += ".xls";
                    break;
            }

            return name;

        }
        /// <summary>
        /// Stores an already rendered report in the database. The SyncServiceJob here only feeds
        /// GetJobFileName, and because JobTyp is always UMBericht, the name always comes from the
        /// localized report description. The cast of BerichtParameter "BerichtTyp" to int throws if
        /// that entry is missing or not an int, and the caller's catch then logs the error.
        /// </summary>
        void SaveReportToSQL(StiReport report, BerichteFileTyp fileTyp, StringHashMap BerichtParameter)
        {
            SyncServiceJob job = new SyncServiceJob();
            job.ContextTyp = (int)BerichtParameter.Value("BerichtTyp");
            job.JobTyp = SyncServiceJobs.UMBericht;
            job.FileTyp = fileTyp;

            LargeData data = new LargeData();
            data.BerichtTyp = job.ContextTyp;
            data.name = GetJobFileName(job);

            MemoryStream streamMemory = new MemoryStream();
            // Uses the same export settings as the file export in the click handlers: PDF/A-3 for
            // PDF, and Excel with a single page header and footer for both Excel types. For any
            // other file type nothing is written, and data.data becomes an empty array.
            switch (fileTyp)
            {
                case BerichteFileTyp.PDF:
                    StiPdfExportSettings pdfSettings = new StiPdfExportSettings();
                    pdfSettings.PdfComplianceMode = StiPdfComplianceMode.A3;
                    report.ExportDocument(StiExportFormat.Pdf, streamMemory,pdfSettings);
                    break;
                case BerichteFileTyp.EXCEL:
                case BerichteFileTyp.EXCELXML:
                    StiExcelExportSettings excelFileSettings = new StiExcelExportSettings();
                    excelFileSettings.UseOnePageHeaderAndFooter = true;
                    report.ExportDocument(StiExportFormat.Excel, streamMemory, excelFileSettings);
                    break;
            }
            data.data = streamMemory.ToArray();


            data.OwnerId = Facade.Instance.GetLoggedUser().ID;
            data.ContextTyp = BericteContextTyp.UmB;
            data.FileTyp = fileTyp;

            // The id that LargeDataHinzufiagen returns is written back into data.dataId. The main
            // window is then flagged so that it can reload its list of reports.
            data.dataId = Facade.Instance.LargeDataHinzufiagen(data);
            mainWindow.isBerichListeChanged = true;
        }
        /// <summary>
        /// Used when GenerateBericht returns the path of a finished Excel file instead of a
        /// StiReport. The file's bytes are read as they are, and the entry gets the same name,
        /// owner and context as in SaveReportToSQL.
        /// </summary>
        void SaveExcelReportToSQL(string excelTmpPath, BerichteFileTyp fileTyp, StringHashMap BerichtParameter)
        {
            SyncServiceJob job = new SyncServiceJob();
            job.ContextTyp = (int)BerichtParameter.Value("BerichtTyp"); ;
            job.JobTyp = SyncServiceJobs.UMBericht;
            job.FileTyp = fileTyp;

            LargeData data = new LargeData();
            data.BerichtTyp = job.ContextTyp;
            data.name = GetJobFileName(job);

            data.data = File.ReadAllBytes(excelTmpPath);

            data.OwnerId = Facade.Instance.GetLoggedUser().ID;
            data.ContextTyp = BericteContextTyp.UmB;
            data.FileTyp = job.FileTyp;
            data.dataId = Facade.Instance.LargeDataHinzufiagen(data);

            mainWindow.isBerichListeChanged = true;
        }

        /// <summary>
        /// Runs in one of two modes. In template mode it stores a PDF sync job and closes the
        /// window. Otherwise it generates the report, stores it in the database, writes it to a
        /// temporary PDF file and opens that file.
        /// </summary>
        private void Pdf_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WaitCursor())
                {
                    StringHashMap BerichtParameter = GetBerichtsparameter();
                    BerichtParameter.Add("BerichteFileTyp", BerichteFileTyp.PDF);
                    StringHashMap I18N = GetI18N4Bericht(bericht);
                    // Template branch: no report is rendered here, because only the parameters,
                    // the translations, the interval and the chosen email template are saved.
                    if (IsSyncTemplate)
                    {
                        // The template stores the culture name that belongs to the main window's
                        // LCID. For example, LCID 1031 gives "de-DE". No email template selected
                        // means id 0.
                        CultureInfo ci = new CultureInfo(mainWindow.LCID);
                        int emailTemplateId = 0;
                        if (cboEmailTemplate.SelectedItem != null)
                        {
                            emailTemplateId = ((EmailTemplate)cboEmailTemplate.SelectedItem).ID;
                        }
                        
                        syncServiceJob.SyncJobId = AddTemplateReportInSql(BerichteFileTyp.PDF, BerichtParameter, I18N, syncServiceJob.IntervalDaten, emailTemplateId, ci.Name);


                        // Recipients are saved only while the send-to panel is visible. The direct
                        // option stores the IDs of every entry in Mitarbeiter, and the manual
                        // option stores manualToSendList. HasObjectsList is then reloaded from the
                        // stored job, so it reflects what was actually saved.
                        if (spSendTo.Visibility == Visibility.Visible)
                        {
                            if (rcbDirectoBerichtUser.IsChecked == true)
                            {
                                List<ulong> employeeList = new List<ulong>();
                                foreach (Mitarbeiter item in Mitarbeiter)
                                {
                                    employeeList.Add(item.ID);
                                }

                                Facade.Instance.SaveBerichtSentList(employeeList, syncServiceJob.SyncJobId);

                            }
                            else if (rcbManualSelect.IsChecked == true)
                            {
                                Facade.Instance.SaveBerichtSentList(manualToSendList, syncServiceJob.SyncJobId);
                            }
                            syncServiceJob.HasObjectsList = Facade.Instance.GetSyncJobHasObjectList(syncServiceJob.SyncJobId);
                        }

                        if (bericht != BerichtTyp.MonatsBerichtAbteilungen)//MonatsBerichtAbteilungen hat kein erlaubte werte
                        {
                            // If neither radio button is checked, the value falls back to
                            // AllUsers, the same as the direct option. The setting stores the
                            // enum's integer value as text.
                            ToSentTyp toSentTyp;
                            if (rcbDirectoBerichtUser.IsChecked == true)
                            {
                                toSentTyp = ToSentTyp.AllUsers;
                            }
                            else if (rcbManualSelect.IsChecked == true)
                            {
                                toSentTyp = ToSentTyp.MitarbeiterAus;
                            }
                            else
                            {
                                toSentTyp = ToSentTyp.AllUsers;
                            }
                            SyncSetting setting = new SyncSetting(SyncSettingsTyp.ZeitErfassung, 1, SyncSettingsEnum.ZEReportToSendErlaubteSendeListe.ToString(),
                                                                                                 ((int)toSentTyp).ToString());
                            Facade.Instance.SaveSyncServiceSetting(setting);
                        }
                        Close();
                        return;
                    }
                    // LCID is added only on the generate path. The template branch above has
                    // already returned and passes the language separately as the culture name.
                    BerichtParameter.Add("LCID", mainWindow.LCID);
                    StringHashMap result = Facade.Instance.GenerateBericht(BerichtParameter, I18N);
                    // Only a "report" entry is handled here. A result that carries only "excel",
                    // or nothing, shows the failure message.
                    if (result.ContainsKey("report"))
                    {
                        StiReport report = result.Value("report") as StiReport;
                        // Same sequence as in the other handlers: synchronize the dictionary,
                        // compile, then render. The database copy and the file export below both
                        // use the rendered pages.
                        report.Dictionary.Synchronize();
                        report.Compile();
                        report.Render();

                        // The database copy is written before the temporary file. If saving fails,
                        // the exception jumps to the catch and no file is opened.
                        SaveReportToSQL(report, BerichteFileTyp.PDF, BerichtParameter);


                        string fileName;
                        // GetTempFileName gives a unique name, and the added ".pdf" suffix gives
                        // the exported file a PDF extension before it is launched.
                        fileName = Path.GetTempFileName() +  ".pdf";

                        StiPdfExportSettings pdfSettings = new StiPdfExportSettings();
                        pdfSettings.PdfComplianceMode = StiPdfComplianceMode.A3;
                        report.ExportDocument(StiExportFormat.Pdf, fileName, pdfSettings);
                        FileUtil.DefaultLaunch(fileName);
                    }
                    else
                    {
                        MessageBox.Show(SuiteI18N.Res("MsgBerichtFail"), SuiteI18N.Res("MsgTitleError"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here are only logged, and unlike in AddTemplateReportInSql the user sees
                // no message box.
                AppLogManager.Error(ex, LogAppModul.QuavaTorWpf);
            }
        }

        /// <summary>
        /// A save-as variant: it has no template mode and no database copy. It accepts either a
        /// StiReport or a ready Excel file and writes the result to a path the user picks.
        /// </summary>
        private void ExcelFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WaitCursor())
                {
                    StringHashMap BerichtParameter = GetBerichtsparameter();
                    // The type is always EXCEL here, and the rcbExcelWerte check box is not
                    // consulted.
                    BerichtParameter.Add("BerichteFileTyp", BerichteFileTyp.EXCEL);
                    StringHashMap I18N = GetI18N4Bericht(bericht);
                    BerichtParameter.Add("LCID", mainWindow.LCID);
                    StringHashMap result = Facade.Instance.GenerateBericht(BerichtParameter, I18N);
                    if (result.ContainsKey("report"))
                    {
                        StiReport report = result.Value("report") as StiReport;
                        report.Dictionary.Synchronize();
                        report.Compile();
                        report.Render();

                        // A Windows Forms save dialog is used. If the user cancels, nothing is
                        // written.
                        System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                        saveFileDialog.DefaultExt = "xls";
                        saveFileDialog.Filter = "*.xls|*.xls";
                        saveFileDialog.RestoreDirectory = true;

                        if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            string fileName = saveFileDialog.FileName;
                            StiExcelExportSettings excelFileSettings = new StiExcelExportSettings();
                            excelFileSettings.UseOnePageHeaderAndFooter = true;
                            report.ExportDocument(StiExportFormat.Excel, fileName, excelFileSettings);
                        }
                    }
                    else if (result.ContainsKey("excel"))
                    {
                        var temp = (string)result.Value("excel");
                        System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                        saveFileDialog.DefaultExt = "xls";
                        saveFileDialog.Filter = "*.xls|*.xls";
                        saveFileDialog.RestoreDirectory = true;

                        if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            string fileName = saveFileDialog.FileName;
                            // Overwrite is true, so an existing file that the user chose in the
                            // dialog is replaced.
                            File.Copy(temp, fileName, true);

                        }
                    }
                    else
                    {
                        MessageBox.Show(SuiteI18N.Res("MsgBerichtFail"), SuiteI18N.Res("MsgTitleError"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.QuavaTorWpf);
            }
        }

        /// <summary>
        /// Works like Pdf_Click, but the Excel type depends on rcbExcelWerte: checked means
        /// EXCELXML, unchecked means EXCEL. The chosen type is used for the template, the database
        /// copy and the file name.
        /// </summary>
        private void Excel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WaitCursor())
                {
                    StringHashMap BerichtParameter = GetBerichtsparameter();
                    var ExcelTyp = BerichteFileTyp.EXCEL;
                    if (rcbExcelWerte.IsChecked == true)
                    {
                        ExcelTyp = BerichteFileTyp.EXCELXML;
                    }
                    BerichtParameter.Add("BerichteFileTyp", ExcelTyp);
                    StringHashMap I18N = GetI18N4Bericht(bericht);
                    if (IsSyncTemplate)
                    {
                        CultureInfo ci = new CultureInfo(mainWindow.LCID);
                        int emailTemplateId = 0;
                        if (cboEmailTemplate.SelectedItem != null)
                        {
                            emailTemplateId = ((EmailTemplate)cboEmailTemplate.SelectedItem).ID;
                        }

                        // In template mode the chosen Excel type is stored with the job. The
                        // recipients and the send setting follow the same rules as in the PDF
                        // handler.
                        syncServiceJob.SyncJobId = AddTemplateReportInSql(ExcelTyp, BerichtParameter, I18N, syncServiceJob.IntervalDaten, emailTemplateId, ci.Name);



                        if (spSendTo.Visibility == Visibility.Visible)
                        {
                            if (rcbDirectoBerichtUser.IsChecked == true)
                            {

                                List<ulong> employeeList = new List<ulong>();
                                foreach (Mitarbeiter item in Mitarbeiter)
                                {
                                    employeeList.Add(item.ID);
                                }

                                Facade.Instance.SaveBerichtSentList(employeeList, syncServiceJob.SyncJobId);
                            }
                            else if (rcbManualSelect.IsChecked == true)
                            {
                                Facade.Instance.SaveBerichtSentList(manualToSendList, syncServiceJob.SyncJobId);
                            }
                            syncServiceJob.HasObjectsList = Facade.Instance.GetSyncJobHasObjectList(syncServiceJob.SyncJobId);
                        }

                        if (bericht != BerichtTyp.MonatsBerichtAbteilungen)//MonatsBerichtAbteilungen hat kein erlaubte werte
                        {
                            ToSentTyp toSentTyp;
                            if (rcbDirectoBerichtUser.IsChecked == true)
                            {
                                toSentTyp = ToSentTyp.AllUsers;
                            }
                            else if (rcbManualSelect.IsChecked == true)
                            {
                                toSentTyp = ToSentTyp.MitarbeiterAus;
                            }
                            else
                            {
                                toSentTyp = ToSentTyp.AllUsers;
                            }
                            SyncSetting setting = new SyncSetting(SyncSettingsTyp.ZeitErfassung, 1, SyncSettingsEnum.ZEReportToSendErlaubteSendeListe.ToString(),
                                                                                                 ((int)toSentTyp).ToString());
                            Facade.Instance.SaveSyncServiceSetting(setting);
                        }


                        Close();
                        return;
                    }
                    BerichtParameter.Add("LCID", mainWindow.LCID);
                    StringHashMap result = Facade.Instance.GenerateBericht(BerichtParameter, I18N);
                    if (result.ContainsKey("report"))
                    {
                        StiReport report = result.Value("report") as StiReport;
                        report.Dictionary.Synchronize();
                        report.Compile();
                        report.Render();

                        // Both Excel types are exported with StiExportFormat.Excel in
                        // SaveReportToSQL and below, and both get the ".xls" extension.
                        SaveReportToSQL(report, ExcelTyp, BerichtParameter);


                        string fileName;
                        fileName = Path.GetTempFileName() + ".xls";

                        StiExcelExportSettings excelFileSettings = new StiExcelExportSettings();
                        excelFileSettings.UseOnePageHeaderAndFooter = true;
                        report.ExportDocument(StiExportFormat.Excel, fileName, excelFileSettings);


                        FileUtil.DefaultLaunch(fileName);
                    }
                    else if (result.ContainsKey("excel"))
                    {
                        string fileName;
                        fileName = (string)result.Value("excel");

                        SaveExcelReportToSQL(fileName, ExcelTyp, BerichtParameter);

                        FileUtil.DefaultLaunch(fileName);
                    }
                    else
                    {
                        MessageBox.Show(SuiteI18N.Res("MsgBerichtFail"), SuiteI18N.Res("MsgTitleError"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.QuavaTorWpf);
            }
        }



        /// <summary>
        /// Renders the report and shows it in the Stimulsoft viewer without storing or exporting
        /// anything.
        /// </summary>
        private void Vorschau_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WaitCursor())
                {
                    StringHashMap BerichtParameter = GetBerichtsparameter();
                    StringHashMap I18N = GetI18N4Bericht(bericht);
                    BerichtParameter.Add("LCID", mainWindow.LCID);
                    StringHashMap result = Facade.Instance.GenerateBericht(BerichtParameter, I18N);
                    if (result.ContainsKey("report"))
                    {
                        StiReport report = result.Value("report") as StiReport;
                        report.Dictionary.Synchronize();
                        report.Compile();
                        report.Render();



                        // Show opens the viewer on the report that was rendered just above.
                        report.Show();
                    }
                    else
                    {
                        MessageBox.Show(SuiteI18N.Res("MsgBerichtFail"), SuiteI18N.Res("MsgTitleError"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.QuavaTorWpf);
            }
        }

        /// <summary>
        /// Generates and renders the report like the preview does, then opens it in the Stimulsoft
        /// designer instead of the viewer.
        /// </summary>
        private void Designer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WaitCursor())
                {
                    StringHashMap BerichtParameter = GetBerichtsparameter();
                    StringHashMap I18N = GetI18N4Bericht(bericht);
                    BerichtParameter.Add("LCID", mainWindow.LCID);
                    StringHashMap result = Facade.Instance.GenerateBericht(BerichtParameter, I18N);
                    if (result.ContainsKey("report"))
                    {
                        StiReport report = result.Value("report") as StiReport;
                        report.Dictionary.Synchronize();
                        report.Compile();
                        report.Render();

                        report.Design();
                    }
                    else
                    {
                        MessageBox.Show(SuiteI18N.Res("MsgBerichtFail"), SuiteI18N.Res("MsgTitleError"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.QuavaTorWpf);
            }
        }

        #endregion

        #region ListView

        /// <summary>
        /// Sorts the employee list by the field named in the clicked header's Tag. A second click
        /// on the same column while it is ascending switches to descending. Any other click starts
        /// ascending, including a click on a column that is already descending. If the sender is
        /// not a header with a Tag, the exception is logged.
        /// </summary>
        private void MitarbeiterListHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GridViewColumnHeader column = sender as GridViewColumnHeader;
                sortBy = column.Tag.ToString();
                if (listViewSortCol != null)
                {
                    // The arrow adorner of the previously sorted column is removed before a new
                    // one is added, so at most one column shows a sort arrow.
                    AdornerLayer.GetAdornerLayer(listViewSortCol).Remove(listViewSortAdorner);
                }

                sortDir = ListSortDirection.Ascending;
                if (listViewSortCol == column && listViewSortAdorner.Direction == sortDir)
                {
                    sortDir = ListSortDirection.Descending;
                }
                listViewSortCol = column;
                listViewSortAdorner = new SortAdorner(listViewSortCol, sortDir);
                AdornerLayer.GetAdornerLayer(listViewSortCol).Add(listViewSortAdorner);

                SortingMitarbeiter();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.QuavaTorWpf);
            }
        }

        #endregion

        #region Commands and Triggers

        // Events
        private void BerichtOptionenBtnMitarbeiterAuswaehlen_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                // For MonatsBerichtMitarbeiter, selecting is disabled once the list holds one or
                // more employees. For every other report type it stays enabled.
                Boolean tmpStatus = (this.bericht != BerichtTyp.MonatsBerichtMitarbeiter) || (Mitarbeiter.Count <= 0);
                e.CanExecute = tmpStatus;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.QuavaTorWpf);
            }
        }

        private void BerichtOptionenBtnMitarbeiterAuswaehlen_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                Mitarbeitersuche();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.QuavaTorWpf);
            }
        }

        private void BerichtOptionenBtnAbteilungAuswaehlen_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Starts from the employee rule, then disables department selection for the report
                // types listed here. Template mode overrides all of this, so for example
                // MonatsBericht in template mode still allows department selection.
                Boolean tmpStatus = (this.bericht != BerichtTyp.MonatsBerichtMitarbeiter) || (Mitarbeiter.Count <= 0);
                tmpStatus = tmpStatus && (this.bericht != BerichtTyp.MonatsBerichtSollStunden) && (this.bericht != BerichtTyp.Zeitjournal) && (bericht != BerichtTyp.BerichtMitarbeiterRaus);
                tmpStatus = tmpStatus && !(bericht == BerichtTyp.MonatsBericht);
                tmpStatus = tmpStatus || IsSyncTemplate;
                e.CanExecute = tmpStatus;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.QuavaTorWpf);
            }
        }

        private void BerichtOptionenBtnAbteilungAuswaehlen_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                this.AbteilungenSuche();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.QuavaTorWpf);
            }
        }

        private void BerichtOptionenBtnMitarbeiterEntfernen_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                Boolean tmpStatus = false;
                // IAbteilungenSelected decides which list the remove button acts on. The command
                // is enabled only when that list has a selected row.
                if (IAbteilungenSelected)
                {
                    tmpStatus = (lstvAbteilungen.SelectedItem != null);
                }
                else
                {
                    tmpStatus = (lstvMitarbeiter.SelectedItem != null);
                }

                e.CanExecute = tmpStatus;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.QuavaTorWpf);
            }
        }

        private void BerichtOptionenBtnMitarbeiterEntfernen_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                if (IAbteilungenSelected)
                {
                    if (lstvAbteilungen.SelectedItem != null)
                    {
                        // Removing a department does not run the employee filtering. Only the
                        // counters and the date range are refreshed below.
                        Abteilungen.Remove((OrganisationalUnit)lstvAbteilungen.SelectedItem);
                    }
                }
                else
                {
                    if (lstvMitarbeiter.SelectedItem != null)
                    {
                        // After an employee is removed, the filtering is applied again, so the
                        // visible list matches the reduced set.
                        Mitarbeiter.Remove((Mitarbeiter)lstvMitarbeiter.SelectedItem);
                        MitarbeiterFiltering();
                    }
                }

                // Runs after either removal, so the counts and the von/bis range follow the
                // current selection.
                AnzahlMitarbeiterAktualisieren();
                SetVonBis();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.QuavaTorWpf);
            }
        }

        #endregion

        #region CheckListView
        private void lstvAbsences_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Clears every row selection at once, so the list never keeps a selected row. The
                // select-all and deselect-all commands work on each item's IstSelected instead.
                lstvAbsences.SelectedItem = null;
            }
            catch(Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.QuavaTorWpf);
            }
        }

        private void BerichtOptionenBtnAbsencesSelectAll_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                // The absence commands are always available, whatever the report type.
                e.CanExecute =true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.QuavaTorWpf);
            }
        }

        private void BerichtOptionenBtnAbsencesSelectAll_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                // Marks every absence type, updates the absence counter and returns focus to the
                // list.
                foreach (CalendarEntryType item in listCalendarEntryTypes)
                {
                    item.IstSelected = true;
                }
                AnzahlAn_AbwesenheitenAktualisieren();
                lstvAbsences.Focus();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.QuavaTorWpf);
            }
        }

        private void BerichtOptionenBtnAbsencesDeselectAll_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                
                e.CanExecute =true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.QuavaTorWpf);
            }
        }

        private void BerichtOptionenBtnAbsencesDeselectAll_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                // Unmarks every absence type, then updates the counter and the focus in the same
                // way as select-all.
                foreach (CalendarEntryType item in listCalendarEntryTypes)
                {
                    item.IstSelected = false;
                }
                AnzahlAn_AbwesenheitenAktualisieren();
                lstvAbsences.Focus();
            }
            catch(Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.QuavaTorWpf);
            }
           
        }

        private void BerichtOptionenBtnStatuseSelectAll_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                // The status commands follow the enabled state of lstvStatus, so they are disabled
                // together with the list.
                e.CanExecute = lstvStatus.IsEnabled;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.QuavaTorWpf);
            }
        }

        private void BerichtOptionenBtnStatuseSelectAll_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                // Marks every status entry, updates the status counter and returns focus to the
                // status list.
                foreach (CalendarEntryChange item in listStatuses)
                {
                    item.IstSelected = true;
                }
                AnzahlAn_Status();
                lstvStatus.Focus();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.QuavaTorWpf);
            }
        }

        private void BerichtOptionenBtnStatuseDeselectAll_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = lstvStatus.IsEnabled;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.QuavaTorWpf);
            }
        }

        private void BerichtOptionenBtnStatuseDeselectAll_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                // Unmarks every status entry and then refreshes the counter and the focus.
                foreach (CalendarEntryChange item in listStatuses)
                {
                    item.IstSelected = false;
                }
                AnzahlAn_Status();
                lstvStatus.Focus();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.QuavaTorWpf);
            }
        }
        #endregion

    }
}
