/*
 * Handles events of the global settings window and saves some of its values through the Facade
 * singleton. Each event handler here wraps its work in try/catch and passes exceptions to
 * AppLogManager.Error, so a failure is logged instead of reaching the dispatcher. Logo handling
 * runs in a set order. The picture button or a radio click sets tempOutpath and
 * IsChanged_KundenLogop, and SetPhoto previews the result in pbPhoto. SavePhoto later stores the
 * bytes, the logo parameters and a sync object, then clears the flag. Annual leave recalculation
 * always makes a backup through CreateBackup first, and a backup restore offers one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using QuavaTor.Businnes;
using QuavaTor.Core;
using Evrolor.Common;
using Evrolor.Common.WPF;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;

using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.UserManagement;

namespace QuavaTor
{
    public partial class WndGlobaleEinstellungenPP : Window
    {
        /// <summary>
        /// After a Yes confirmation, writes leave expiry dates for every user returned by
        /// GetUserListLight(-1, 2). Each user first gets a year-1900 entry, then one entry for each
        /// of their years from the current year on. All the dates are built by MakeExDate from the
        /// year passed in.
        /// </summary>
        private void btnOverwriteExpiryDates_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string sCaption = SuiteI18N.Res("UMTitleSuite");
                if (MessageBox.Show(SuiteI18N.Res("DialogGlobaleEinstellungenTab1MsgBoxApplyingExpiryDates"), sCaption, MessageBoxButton.YesNo,
                    MessageBoxImage.Information) == MessageBoxResult.Yes)
                {
                    using (new WaitCursor())
                    {
                        foreach (AbsenceUser user in Facade.Instance.GetUserListLight(-1, 2))
                        {
                            // SelectedIndex is zero-based, so month index + 1 == 2 and day index +
                            // 1 == 29 means February 29. The day selection is stepped back to 28
                            // before MakeExDate is called, and the combo box keeps that change
                            // after the loop.
                            if (cboExpirationMonth.SelectedIndex + 1 == 2 && cboExpirationDay.SelectedIndex + 1 == 29)
                            {
                                cboExpirationDay.SelectedIndex -= 1;
                            }

                            DateTime? tmpExDate19 = MakeExDate(1900);

                            Facade.Instance.SetAnnualLeaveExpiration(user.ID, 1900, tmpExDate19);
                            // The current vacation year is ensured before the user's year list is
                            // read, so anything that call adds for the current year is part of the
                            // loop below.
                            Facade.Instance.EnsureVacationYearForUser(user.ID, DateTime.Now.Year);
                            List<int> years = Facade.Instance.GetUsersYearsList(user.ID);
                            foreach (int year in years)
                            {
                                // Only years from the current one on get new expiry dates; earlier
                                // years keep what is stored. With current year Y and a list of
                                // Y-2, Y and Y+1, only Y and Y+1 are updated.
                                if (year >= DateTime.Now.Year)
                                {
                                    DateTime? tmpExDate = MakeExDate(year);
                                    Facade.Instance.SetAnnualLeaveExpiration(user.ID , year, tmpExDate);
                                }
                            }
                        }
                    }
                    sCaption = SuiteI18N.Res("UMTitleSuite");
                    MessageBox.Show(SuiteI18N.Res("DialogNeuberechnungBoxUbertragNeuBerechnungMsgBox"), sCaption, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }


        /// <summary>
        /// Only raises _rootUnitRenamed, and nothing here clears it, so any edit counts as a
        /// rename, even one that types the old name back.
        /// </summary>
        private void txtOrgName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                _rootUnitRenamed = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Builds the preview for pbPhoto from the logo radio buttons. With the common picture
        /// option, a file chosen this session (tempOutpath) takes precedence over the stored
        /// customer logo, and the stored logo over the bundled default image. With the no-picture
        /// option only the panel background becomes transparent and the preview stays empty.
        /// </summary>
        private void SetPhoto()
        {
            BitmapImage source = null;

            try
            {
                // Cleared first, so if neither radio button is checked the preview ends up empty
                // when source is assigned at the end.
                pbPhoto.Source = null;

                if (rcbGSCommonPicture.IsChecked == true)    // Common picture
                {
                    var myPhoto = Facade.Instance.ErmittleKundenLogo();               

                    if (!String.IsNullOrWhiteSpace(tempOutpath))
                    {
                        source = new BitmapImage();

                        source.BeginInit();
                        // OnLoad reads the whole file during EndInit and then releases it, so the
                        // image does not keep tempOutpath open while SavePhoto later reads the
                        // same file.
                        source.CacheOption = BitmapCacheOption.OnLoad;
                        source.UriSource = new Uri(tempOutpath, UriKind.Absolute);
                        source.EndInit();
                    }
                    else
                    {
                        if (myPhoto?.data != null)
                        {

                            // A stored logo is turned into an image by FileUtil.BytesToImage. A
                            // null myPhoto or null data falls through to the default image.
                            source = FileUtil.BytesToImage(myPhoto.data);


                        }
                        else
                        {
                            source = new BitmapImage();
                            source.BeginInit();
                            // Relative URI to the bundled default logo, with the file name taken
                            // from the ImageNames enum description.
                            source.UriSource = new Uri("Images/" + ImageNames.EvroLor_Default_Logo.Description(), UriKind.Relative);
                            source.EndInit();
                        }
                    }
                }
                else
                {
                    if (rcbGSNoPicture.IsChecked == true) 
                    {
                        PanelForLogo.Background = Brushes.Transparent;
                    }
                }
            }
            catch
            {
                // Any failure while building the preview falls back to the default logo, including
                // a failure in ErmittleKundenLogo. If even that fails, the preview is set to null
                // instead of throwing.
                try
                {
                    source = new BitmapImage();
                    source.BeginInit();
                    source.UriSource = new Uri("Images/" + ImageNames.EvroLor_Default_Logo.Description(), UriKind.Relative);
                    source.EndInit();
                }
                catch
                {
                    source = null;
                }
            }
            // Assigned once, after the try, so every path ends with the preview updated, both
            // fallbacks included.
            pbPhoto.Source = source;

        }

        /// <summary>
        /// Does nothing unless IsChanged_KundenLogop is set. Image bytes are saved only when a file
        /// was picked (tempOutpath) and the common picture option is on. Stretch mode, background
        /// colour and width are written on every call that gets past the flag check. The main
        /// window then reloads its logo, and the flag is reset.
        /// </summary>
        public void SavePhoto()
        {
            if (IsChanged_KundenLogop == false)
            {
                return; 
            }

            if (!String.IsNullOrWhiteSpace(tempOutpath))
            {
                if (rcbGSCommonPicture.IsChecked == true)    // Common picture
                {
                    LargeData newPhoto = new LargeData();
                    // The bytes come from tempOutpath. For non-PNG files this is the resized temp
                    // copy made in btnGSSelectPicture_Click.
                    newPhoto.data = FileUtil.ImageToBytes(tempOutpath);
                    Facade.Instance.KundenLogoSpeichern(newPhoto);
                }
                
            }

            // Stores the stretch mode as the combo box index in text form, for example "2" for the
            // third entry.
            Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.LogoStretch.Description(), this.cboLogoStretch.SelectedIndex.ToString());

            System.Windows.Media.Color color;
            if (chcTransparent.IsChecked == true)
            {
                color = Colors.Transparent;
            }
            else
            {
                color = colorLogoBackground.CurrentColor.Color;
            }
            // The WPF colour is repacked as a System.Drawing colour to get a single ARGB int, with
            // alpha in the top byte. Opaque white becomes -1, and Colors.Transparent (alpha 0,
            // white RGB) becomes 16777215.
            System.Drawing.Color c = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
            int colorarg = c.ToArgb();

            Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.LogoBackground.Description(), colorarg.ToString());


            Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.LogoBreit.Description(), (this.numPictureLength.Value).ToString());

            // The logo change is announced through SyncManager. It uses a user-type sync object
            // with the ALAdded subtype and UserId 0, recorded under the logged-in user's ID.
            SyncObject so = new SyncObject();
            // Welches Objekt?
            so.SyncTyp = SyncTypEnum.UserSyncTyp;
            // Was ist passiert?
            so.SubTyp = (int)MitarbeiterSyncSubTypEnum.ALAdded;
            // Welchen Mitarbeiter (legacy!!) hat es getroffen?
            so.UserId = 0;

            SyncManager.UpdateSyncObject(so, Facade.Instance.GetLoggedUser().ID);

            // The main window reloads the logo only after all the parameters above are stored.
            mainWindow.SetKundenLogo();

            // The flag is cleared last. A call that throws before this point leaves the change
            // pending, so the next save tries again.
            IsChanged_KundenLogop = false;
        }

        /// <summary>
        /// Writes back only the calendar entry types whose isChanged flag is set. Each flag is
        /// cleared right after its own write, so if one write throws, that entry and the ones after
        /// it stay marked.
        /// </summary>
        private void SavePrioritaet()
        {
            foreach (var cal in calendarEntryTypeList)
            {
                if (cal.isChanged)
                {
                    Facade.Instance.SetCalendarEntryType(cal);
                    cal.isChanged = false;
                }
            }

        }

        /// <summary>
        /// A positive ID is stored as its number and null is stored as the text "null". Zero or a
        /// negative ID leaves the stored parameter untouched.
        /// </summary>
        private void SaveNoALMitarbeiterId()
        {
            if (noALMitarbeiterId != null)
            {
                if (noALMitarbeiterId > 0)
                {
                    Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.NoAbsenceEmployee.Description(), noALMitarbeiterId.Value.ToString());
                }
            }
            else {
                Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.NoAbsenceEmployee.Description(), "null");
            }
        }

        private void btnGSSelectPicture_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This is the WinForms dialog, so its result is checked against
                // System.Windows.Forms.DialogResult, and the filter offers jpg, png and bmp.
                var fileDialog = new System.Windows.Forms.OpenFileDialog
                {
                    Filter = "*.jpg, *.png, *.bmp|*.jpg;*.png;*.bmp;",
                    RestoreDirectory = true,
                };

                if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    GSSPictureName = fileDialog.FileName;

                    // Files whose extension contains "png" are used at their chosen path. Other
                    // formats go through FileUtil.ResizePhotoToTemp, and the preview and save then
                    // use the returned temp path.
                    if (Path.GetExtension(fileDialog.FileName).Contains("png"))
                    {
                        tempOutpath = GSSPictureName;
                    }
                    else
                    {
                        tempOutpath = FileUtil.ResizePhotoToTemp(GSSPictureName);
                    }
                    // The preview is refreshed before the change flag is set, and SavePhoto later
                    // reads both tempOutpath and the flag.
                    SetPhoto();
                    IsChanged_KundenLogop = true;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Any click on a picture option counts as a change, even clicking the option that is
        /// already selected, so the next SavePhoto writes the logo parameters.
        /// </summary>
        private void rcbGSPicture_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SetPhoto();
                IsChanged_KundenLogop = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnFilterReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The message text uses "@" as a line-break marker, and each one is replaced by
                // Environment.NewLine before the message is shown.
                Facade.Instance.SetzenFilterAnfangswerteZurueck();
                MessageBox.Show(SuiteI18N.Res("DialogGlobaleEinstellungenTab2TeilArbeitZeitBtnFilterZuruecksetzenMessageBoxText").Replace("@", Environment.NewLine));
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnFillShadowTable_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The steps run in a fixed order: all records are deleted through the Facade, the
                // work-day shadow table is refilled, then the panel is refreshed. If deleting
                // throws, nothing is refilled and only the log shows it.
                Facade.Instance.DeleteAllRecord();
                FillWorkDaysShadowTable();
                SetShadowTablePanel();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void SbtnShiftModule_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // When the shift module is not activated, the switch is forced back to true. The
                // handler is detached during that assignment so setting Value does not run this
                // method again.
                if (!Facade.Instance.IsSchichtenModulAktiviert())
                {
                    string sCaption = SuiteI18N.Res("Programtitle");
                    MessageBox.Show("TODO", sCaption, MessageBoxButton.OK, MessageBoxImage.Information);
                    sbtnShiftModule.ValueChanged -= SbtnShiftModule_ValueChanged;
                    sbtnShiftModule.Value = true;
                    sbtnShiftModule.ValueChanged += SbtnShiftModule_ValueChanged;
                }
                else
                {
                    // A shadow table update is marked as needed only while the switch differs from
                    // sbtnShiftModuleOldInformation. Toggling back to that value clears the need
                    // again.
                    if (sbtnShiftModuleOldInformation != sbtnShiftModule.Value)
                    {
                        isNeedUpdateShadowTable = true;
                    }
                    else
                    {
                        isNeedUpdateShadowTable = false;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Copies report files from the source folder found by GetBerichtePfad into a "Berichte"
        /// subfolder of the stored report server path. The subfolder is created if missing, and if
        /// it already holds files the user must confirm overwriting. Each file copy has its own
        /// try/catch, so one failed file shows an error while the rest are still copied. The
        /// success message appears afterwards in either case.
        /// </summary>
        private void BtnReportUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string copyFrom = String.Empty;
                string copyTo = Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.ReportServerPath.Description(), true);
                bool emptyFolder = true;
                if (Directory.Exists(copyTo))
                {
                    copyTo = Path.Combine(copyTo, "Berichte");
                    if (!Directory.Exists(copyTo))
                    {
                        Directory.CreateDirectory(copyTo);
                    }
                    else
                    {
                        // Only top-level files are counted. A folder holding nothing but
                        // subfolders counts as empty, and no confirmation is asked.
                        int count = Directory.GetFiles(copyTo, "*.*", SearchOption.TopDirectoryOnly).Count();
                        emptyFolder = (count == 0);
                    }

                    if (!emptyFolder)
                    {
                        if (MessageBox.Show(SuiteI18N.Res("DialogGlobaleEinstellungenTab1MsgReplaceExistingFiles"),
                            SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                        {
                            return;
                        }
                    }

                    copyFrom = GetBerichtePfad();

                    if (string.IsNullOrWhiteSpace(copyFrom))
                    {
                        MessageBox.Show(SuiteI18N.Res("DialogUeberstundenErfassenBeantragtNichtErfolgreich"),
                            SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    
                    string[] fileList = Directory.GetFiles(copyFrom, "*.*", SearchOption.TopDirectoryOnly);

                    foreach (string file in fileList)
                    {
                        try
                        {
                            // The target name is made by replacing the source folder text in the
                            // full path with the target folder. With copyFrom C:\Src, C:\Src\a.rpt
                            // becomes <copyTo>\a.rpt. The true argument overwrites existing files.
                            File.Copy(file, file.Replace(copyFrom, copyTo), true);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Error);
                            AppLogManager.Error(ex);
                        }
                    }
                    MessageBox.Show(SuiteI18N.Res("DialogUeberstundenErfassenBeantragtErfolgreich"),
                            SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(SuiteI18N.Res("TxtNoFolderFound"),
                            SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                // Any exception outside the per-file copies sets the report path box to "-" before
                // it is logged.
                txtReportPath.Text = @"-";
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Finds the folder to copy reports from under the common application data folder. If the
        /// base folder has top-level files, it is used. Otherwise its direct subfolders are tried,
        /// newest created first, and the first whose full path contains "Suite" and holds files is
        /// returned. An empty string means nothing was found, and BtnReportUpdate_Click turns that
        /// into an error message.
        /// </summary>
        private static string GetBerichtePfad()
        {
            string myCopyLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "EvroLor Solutions", "Berichte");

            if (Directory.Exists(myCopyLocation))
            {
                string[] tempFiles = Directory.GetFiles(myCopyLocation, "*.*", SearchOption.TopDirectoryOnly);
                if (tempFiles.Count() > 0)
                {
                    return myCopyLocation;
                }

                DirectoryInfo di = new DirectoryInfo(myCopyLocation);
                List<DirectoryInfo> dipath = di.GetDirectories("*.*", SearchOption.TopDirectoryOnly).ToList();
                // Sorting by CreationTime descending means that of two matching subfolders, the
                // one created later is chosen.
                List<DirectoryInfo> dipathSorted =
                    dipath.OrderByDescending(x => x.CreationTime).ToList();
                foreach (var d in dipathSorted)
                {
                    if (d.FullName.Contains("Suite"))
                    {
                        tempFiles = Directory.GetFiles(d.FullName, "*.*", SearchOption.TopDirectoryOnly);
                        if (tempFiles.Count() > 0)
                        {
                            return d.FullName;                            
                        }
                    }
                }
            }


            return "";
        }

        /// <summary>
        /// Sorts the list by the clicked header's Tag. A first click, or a click on another column,
        /// sorts ascending. Clicking the same column while it is ascending switches it to
        /// descending, and clicking it again returns it to ascending. The old arrow adorner is
        /// removed before the new one is added, so only one column shows a sort arrow.
        /// </summary>
        private void lstvAbwesenheit_Header_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GridViewColumnHeader column = (sender as GridViewColumnHeader);
                // A header without a Tag throws here, and the click is only logged.
                sortBy = column.Tag.ToString();

                if (listViewSortCol != null)
                {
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

                // Called after sortBy, sortDir and the adorner fields are all set for this click.
                SortingCurrentEntriesList();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Lets the user pick a report folder and shows it as a UNC path through GetUNCPath. After
        /// a new choice the text turns gray and btnReportUpdate is disabled. BtnReportUpdate_Click
        /// reads the stored global parameter, not this text box.
        /// </summary>
        private void BtnReportFind_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string folderPath = null;

                using (System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog())
                {

                    if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        folderPath = fbd.SelectedPath;
                    }
                    else
                    {
                        // Cancelling leaves the text box and the button unchanged.
                        return;
                    }
                }

                if (!String.IsNullOrEmpty(folderPath))
                {
                    txtReportPath.Text = folderPath.GetUNCPath();
                    txtReportPath.Foreground = Brushes.Gray;
                    btnReportUpdate.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Keeps the global start date on day 1 of the business-year start month. The selected year
        /// is kept, and the month comes from cboStartOfBusinessYear, where index 0 is January. For
        /// example, day 17 of month 5 with index 3 selected becomes day 1 of month 4. The handler
        /// is unhooked during the reassignment so it does not call itself.
        /// </summary>
        private void dateGlobalStartDatum_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (dateGlobalStartDatum.SelectedDate != null)
                {
                    sbtnFrueherPeriodAnzeigen.IsEnabled = true;

                    dateGlobalStartDatum.SelectedDateChanged -= dateGlobalStartDatum_SelectedDateChanged;
                    dateGlobalStartDatum.SelectedDate = new DateTime(dateGlobalStartDatum.SelectedDate.Value.Year, cboStartOfBusinessYear.SelectedIndex + 1, 1);
                    dateGlobalStartDatum.SelectedDateChanged += dateGlobalStartDatum_SelectedDateChanged;
                }
                else
                {
                    // Clearing the date also disables sbtnFrueherPeriodAnzeigen and switches it
                    // off.
                    sbtnFrueherPeriodAnzeigen.IsEnabled = false;
                    sbtnFrueherPeriodAnzeigen.Value = false;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Changing the start month applies the same day-1 rule to an already chosen date. The date
        /// handler is detached meanwhile, so its enable logic does not run again.
        /// </summary>
        private void cboStartOfBusinessYear_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (dateGlobalStartDatum.SelectedDate != null)
                {
                    dateGlobalStartDatum.SelectedDateChanged -= dateGlobalStartDatum_SelectedDateChanged;
                    dateGlobalStartDatum.SelectedDate = new DateTime(dateGlobalStartDatum.SelectedDate.Value.Year, cboStartOfBusinessYear.SelectedIndex + 1, 1);

                    dateGlobalStartDatum.SelectedDateChanged += dateGlobalStartDatum_SelectedDateChanged;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Asks for a backup comment in a modal dialog owned by this window, then creates the
        /// annual leave backup under a wait cursor. It returns false if the dialog is not applied,
        /// or if the backup fails after the failure message is shown. On success it shows a
        /// message, reloads the backup combo box and returns true. Both callers stop their own work
        /// when it returns false.
        /// </summary>
        private bool CreateBackup()
        {
            CommentInputDialog cmt = new CommentInputDialog();
            cmt.Owner = GetWindow(this);
            cmt.ShowDialog();
            if (!cmt.IsApplied)
                return false;

            bool ok;

            using (new WaitCursor())
            {
                ok = Facade.Instance.CreateAnnualLeaveBackup(cmt.Comment);
            }

            if (ok)
            {
                MessageBox.Show(SuiteI18N.Res("DialogNeuberechnungBoxUrlaubsdatenMsgAnnualLeaveBackupIsCompleted")
                    , SuiteI18N.Res("UMTitleSuite")
                    , MessageBoxButton.OK
                    , MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(SuiteI18N.Res("DialogNeuberechnungBoxUrlaubsdatenMsgAnnualLeaveBackupIsNotCompleted")
                    , SuiteI18N.Res("UMTitleSuite")
                    , MessageBoxButton.OK
                    , MessageBoxImage.Error);
                return false;
            }

            FillBackupComboBox();
            return true;
        }

        /// <summary>
        /// After confirmation, a backup is made first. Cancelling the comment dialog or a failed
        /// backup stops everything before any data is written. Then SaveUrlaubsDaten runs, and each
        /// employee whose AbsUser.AppVisible is true has their annual leave recalculated per year,
        /// followed by an update of carried leave.
        /// </summary>
        private void JahresUrlaubBerechnen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MessageBox.Show(string.Format(SuiteI18N.Res("DialogNeuberechnungBoxUrlaubsdatenMsgBoxApplyingNeueBerechnen"),
                    Environment.NewLine), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    if (!CreateBackup()) return;

                    using (new WaitCursor())
                    {
                        SaveUrlaubsDaten();
                        foreach (var user in Facade.Instance.GetAllMitarbeiters())
                        {
                            if (!user.AbsUser.AppVisible)
                                continue;

                            // The current year's calculated value is also stored under year 0
                            // before the per-year loop runs.
                            decimal calcAnnualLeave = Facade.Instance.GetCalculatedAnnualLeave(user.ID, DateTime.Now.Year);
                            Facade.Instance.SetAnnualLeave(user.ID, 0, calcAnnualLeave, false);

                            foreach (int i in Facade.Instance.GetUsersYearsList(user.ID))
                            {

                                // Years before the global start date's year, and locked years, are
                                // skipped, so their stored annual leave is kept as it is.
                                if (GlobalCache.Instance.GlobalStartDatum != null)
                                    if (i < GlobalCache.Instance.GlobalStartDatum.Value.Year)
                                        continue;

                                if (Facade.Instance.IsLockedYear(i))
                                    continue;

                                calcAnnualLeave = Facade.Instance.GetCalculatedAnnualLeave(user.ID, i);
                                Facade.Instance.SetAnnualLeave(user.ID, i, calcAnnualLeave, false);
                            }

                            // Carried leave is rebuilt from the user's earliest year, moved up to
                            // the global start year when that is later. With an earliest year of
                            // Y-3 and a start year of Y-1, the update starts at Y-1.
                            int minYear = Facade.Instance.GetUsersYearsList(user.ID).Min();

                            if (GlobalCache.Instance.GlobalStartDatum != null)
                                if (minYear < GlobalCache.Instance.GlobalStartDatum.Value.Year)
                                    minYear = GlobalCache.Instance.GlobalStartDatum.Value.Year;

                            Facade.Instance.UpdateCarriedLeaveForUser(user.ID, minYear);
                        }
                    }

                    MessageBox.Show(SuiteI18N.Res("DialogNeuberechnungBoxUrlaubsdatenMsgNewCalculationCompleted"),
                        SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void chcErweiterteJahresUrlaub_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SetErweiterteJahresUrlaub();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void optJahresUrlaubStand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SetBtnJahresUrlaubBerechnenVisible();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Shift+F5 toggles whether the extended annual leave checkbox can be used, but only while
        /// extended mode is not activated in the Facade. Disabling it also unchecks it, hides both
        /// relative options, selects the fixed option and refreshes the visibility of the calculate
        /// button.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // The bitwise test only requires that Shift is among the pressed modifiers, so
                // Ctrl+Shift+F5 also matches.
                if (e.Key == System.Windows.Input.Key.F5 &&
                    (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) == System.Windows.Input.ModifierKeys.Shift &&
                    !Facade.Instance.IsErweiterteJahresUrlaubAktiviert())
                {
                    chcErweiterteJahresUrlaub.IsEnabled = !chcErweiterteJahresUrlaub.IsEnabled;
                    if (!chcErweiterteJahresUrlaub.IsEnabled)
                    {
                        chcErweiterteJahresUrlaub.IsChecked = false;
                        rcbRelativTagen.Visibility = Visibility.Collapsed;
                        rcbRelativStunden.Visibility = Visibility.Collapsed;
                        rcbFixed.IsChecked = true;
                        SetBtnJahresUrlaubBerechnenVisible();
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Restores annual leave data from the backup chosen in cboBackups. The item's Tag holds
        /// the backup key, and its Uid is the text shown in the confirmation. The user can make a
        /// fresh backup first; if they agree but that backup is cancelled or fails, the restore
        /// does not run.
        /// </summary>
        private void btnBackupSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ComboBoxItem cbi = (ComboBoxItem)cboBackups.SelectedItem;

                if (MessageBox.Show(string.Format(SuiteI18N.Res("DialogNeuberechnungBoxUrlaubsdatenMsgBoxApplyWiederhergestellt"), cbi.Uid, Environment.NewLine),
                    SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // Aktuelle Zeiten sichern
                    if (MessageBox.Show(SuiteI18N.Res("DialogNeuberechnungBoxUrlaubsdatenMsgFrageFuerNeueSicherung"),
                    SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        if (!CreateBackup()) return;
                    }

                    int backupKey = (int)cbi.Tag;
                    bool ok;

                    using (new WaitCursor())
                    {
                        ok = Facade.Instance.AnnualLeaveRestorFromBackup(backupKey);
                    }

                    if (ok)
                    {
                        MessageBox.Show(SuiteI18N.Res("DialogNeuberechnungBoxUrlaubsdatenMsgdatenzuruckgegeben"),
                            SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Information);
                        // Runs only when the tooltip contains both parentheses and the fixed
                        // marker text checked below. The four characters after the first "(" are
                        // then parsed as a year, and one less than that is stored as
                        // YearOfRolloverInProggress, but never less than the current year. With
                        // current year Y, "(Y+1)" and "(Y)" both store Y; text that does not parse
                        // stores nothing.
                        if (cbi.ToolTip != null)
                        {
                            string comment = ((string)cbi.ToolTip);

                            if (comment.Contains("(") && comment.Contains(")") && comment.Contains("Backup vor der Erstellung des neuen Jahres"))
                            {
                                int pos1 = comment.IndexOf("(") + 1;
                                int y = 0;

                                if (int.TryParse((comment.Substring(pos1, 4)), out y))
                                {
                                    y -= 1;
                                    if (y < DateTime.Now.Year)
                                    {
                                        y = DateTime.Now.Year;
                                    }
                                    Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.YearOfRolloverInProggress.Description(), y.ToString());
                                }
                            }
                        }
                    }
                    else
                        MessageBox.Show(SuiteI18N.Res("DialogNeuberechnungBoxUrlaubsdatenMsgdatenNichtZuruckgegeben"),
                            SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
    }
}
