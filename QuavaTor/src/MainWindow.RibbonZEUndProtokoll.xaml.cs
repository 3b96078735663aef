/*
 * Ribbon command handlers and helpers for the main window: CanExecute handlers derive enablement
 * from readiness and permission flags (isZeiterfassungReady, mayAdmZEGS, mayAdmGS, mayAdmProjects,
 * CanAdministrate, zeAktiv) and from whether the logged-in user has ID 0. Executed handlers open
 * dialogs, switch tabs through TabSelect, or launch external programs. Most handlers catch
 * exceptions and pass them to AppLogManager.Error, so a failing command is logged and not
 * rethrown. Timer ticks stop their timer before reloading masterTabUM through GridReloadDispatcher
 * or refreshing caches. The log section zips JSON log entries into an .eml message under AppData,
 * shrinking it by recursion while it exceeds 20 MB, and then opens it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using ClosedXML.Excel;
using Microsoft.Exchange.WebServices.Data;
using Stimulsoft.Base;
using EvroLor.Utils;
using EvroLor.UserManagement;
using EvroLor.Utils.Data;
using QuavaTor.DataFlexGrid;
using QuavaTor.Businnes;
using QuavaTor.MWTabs;
using QuavaTor.ZEDialoge;
using QuavaTor.Schichten;
using EvroLor.Common;
using System.Windows.Controls.Ribbon;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using System.ComponentModel;
using Evrolor.Common.WPF;
using System.Windows.Threading;
using EvroLor.Utils.Data.BL;
using QuavaTor.Progress;
using QuavaTor.Progress.Enums;
using System.Windows.Controls.Primitives;
using QuavaTor.Interface;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Dynamic;
using System.DirectoryServices.AccountManagement;
using System.Collections.Concurrent;
using System.IO.Compression;
using Evrolor.Suite.Core;
using System.Data;
using System.Text.Json;

namespace QuavaTor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow
    {
        /// <summary>
        /// Opens the admin password dialog modally, owned by the window that hosts this control; a
        /// failure is only logged.
        /// </summary>
        private void AdminPasswortRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                WndAdminPasswort passwort = new WndAdminPasswort();
                passwort.Owner = Window.GetWindow(this);
                passwort.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Keeps a tooltip on the sync-services tab button only while it is disabled, explaining
        /// why it cannot be used; re-enabling clears it.
        /// </summary>
        private void BtnTabQuavaTorSyncDienste_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (BtnTabQuavaTorSyncDienste.IsEnabled)
            {
                BtnTabQuavaTorSyncDienste.ToolTip = null;
                return;
            }

            BtnTabQuavaTorSyncDienste.ToolTip = SuiteI18N.Res("TxtAdministratorToolTipSyncIsLocal");
        }

        /// <summary>
        /// Time recording can be launched only after isZeiterfassungReady is set and the global
        /// cache reports the module active; if an exception is thrown, CanExecute keeps its default
        /// of false.
        /// </summary>
        private void ZeiterfassungRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = isZeiterfassungReady && GlobalCache.Instance.zeAktiv;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void ZeiterfassungRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                RunZE();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// All three conditions must hold; short-circuiting means the facade and the user role are
        /// not queried until the InfoBoard is ready.
        /// </summary>
        private void InfoBoardRibbonCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = isInfoBoardReady && Facade.Instance.IsInfoBoardAktiviert() && GlobalCache.Instance.IsLoggedUserLeaderOrAsistent();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void InfoBoardRibbonCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                RunInfoBoard();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Launches the time recording program with no arguments, and does nothing when the path is
        /// unset or the file is missing.
        /// </summary>
        private void RunZE()
        {
            if (zePath != null && File.Exists(zePath)) FileUtil.DefaultLaunch(zePath, "");
        }

        /// <summary>
        /// Passes the logged-in user's ID as the start argument, e.g. user ID 42 gives "START=42";
        /// nothing happens if the path is unset or the file is missing.
        /// </summary>
        private void RunInfoBoard()
        {
            if (infoBoardPath != null && File.Exists(infoBoardPath))
            {
                string arg = string.Format("START={0}", Facade.Instance.GetLoggedUser().ID);
                FileUtil.DefaultLaunch(infoBoardPath, arg);
            }
        }

        /// <summary>
        /// Database connection details become available as soon as any user is logged in.
        /// </summary>
        private void DatenbankverbindungSehen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = loggedUser != null;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void DatenbankverbindungSehen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var wndDatenbankinformationen = new WndDatenbankinformationen
                {
                    Owner = Window.GetWindow(this)
                };
                wndDatenbankinformationen.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// The shift overview needs both the time recording admin right and an active shift module.
        /// </summary>
        private void SchichtenuebersichtRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = mayAdmZEGS && ModulSchichtenAktiv;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void SchichtenuebersichtRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                WndSchichtenUebersicht wndSchichtenUebersicht = new WndSchichtenUebersicht();
                wndSchichtenUebersicht.Owner = Window.GetWindow(this);
                wndSchichtenUebersicht.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Backup is allowed for the user with ID 0 or for holders of mayAdmGS; the null check
        /// keeps this false before anyone is logged in.
        /// </summary>
        private void DatenbankSichern_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = (loggedUser != null && loggedUser.ID == 0) || mayAdmGS;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Creates a database backup only after the user answers Yes; any other answer leaves the
        /// method without action.
        /// </summary>
        private void DatenbankSichern_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (MessageBox.Show(
                        SuiteI18N.Res("MsgDatenbankSichernConfirm"),
                        SuiteI18N.Res("MsgDatenbankSichernConfirmTitle"),
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // DBSichern returns the backup location, which is appended to the success
                    // message so the user knows where to find it.
                    var backupFolder = Facade.Instance.DBSichern();
                    // The localized message receives a newline as its {0} argument, so line breaks
                    // can sit inside the resource text.
                    string msg = string.Format(SuiteI18N.Res("MsgDatenbanksicherungWurdeErstellt"), System.Environment.NewLine);
                    msg += System.Environment.NewLine + System.Environment.NewLine + "Backup Folder: " + backupFolder + System.Environment.NewLine;
                    MessageBox.Show(msg,
                        SuiteI18N.Res("MsgAktionErfolgreich"),
                        MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // On failure the exception text is shown to the user and the same resource text is
                // written as an Important log entry.
                MessageBox.Show(ex.Message, SuiteI18N.Res("MsgAktionErfolgreich"), MessageBoxButton.OK, MessageBoxImage.Error);
                AppLogManager.Important(SuiteI18N.Res("MsgAktionErfolgreich"));
            }
        }

        // Einstellgung Tab
        private void SbtnAusgeblendete_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Inverted mapping: switch value true means deactivated entries are hidden.
                showDeactivated = !sbtnAusgeblendete.Value;

                this.tabAbteilungenRessourcen.MitarbeiterListeFilter();

                // The change list tells the reload which external change happened, here only the
                // hidden-entries setting.
                List<ExterneChangedVariant> CH_LIST = new System.Collections.Generic.List<ExterneChangedVariant>();
                CH_LIST.Add(ExterneChangedVariant.Ausgeblendete);

                DataFlexGrid.GridReloadDispatcher.ReloadFlexGridControl(masterTabUM, ReloadTyp.ExterneEventRefresh, CH_LIST);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Escape clears the entry area of the selected manager, but only while the master tab is
        /// visible.
        /// </summary>
        private void RibbonWindow_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Escape && this.masterTabUM.IsVisible)
                {
                    masterTabUM.dataGridPanel.selectedManager.SetEntryArea(null);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Periodic sync of new entries into the master grid.
        /// </summary>
        private void EntriesSyncTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // das volle Datenbank ist manchmal noch nicht gezogen, könnte immer noch ein NullReferenceException passieren
                if (loggedUser == null) return; 

                // Stopping here makes each start of the timer produce one sync; the early return
                // above skips the stop, so the timer keeps ticking and retries until a user is
                // logged in.
                if (entriesSyncTimer.IsEnabled)
                    entriesSyncTimer.Stop();

                GridReloadDispatcher.ReloadFlexGridControl(masterTabUM, ReloadTyp.SynchronizeNew);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// One-shot refresh of the employee cache with work data; the timer is stopped first and
        /// any exception is swallowed without logging.
        /// </summary>
        private void SetCalculationWorksSyncTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                calculationWorksSyncTimer.Stop();
                Facade.Instance.UpdateMitarbeiterCacheMitWorks();
            }
            catch
            { }
        }

        #region ZE-Konfiguration

        /// <summary>
        /// Personal time recording settings are open to every user whenever time recording is
        /// active, without any admin right.
        /// </summary>
        private void ZEMeineEinstellungenRibbonCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = GlobalCache.Instance.zeAktiv; //  wenn Zeiterfassung aktiv  
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Loads the personal settings into the tab before selecting it, so the tab shows current
        /// values when it appears.
        /// </summary>
        private void ZEMeineEinstellungenRibbonCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                tabUcSettingsMy.UcSettingsMyLoaded();

                TabSelect(TabZEMeineEinstelung);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// General time recording settings need the time recording admin right and an active
        /// module.
        /// </summary>
        private void ZEGeneralEinstellungenRibbonCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = mayAdmZEGS && GlobalCache.Instance.zeAktiv;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Refreshes the general settings control before switching to its tab.
        /// </summary>
        private void ZEGeneralEinstellungenRibbonCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                tabUcSettingsUpdate.UcSettingsUpdateLoaded();

                TabSelect(TabZEAllgemeinEinstellungen);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Project and activity assignment requires both the time recording admin right and the
        /// project admin right.
        /// </summary>
        private void ZEProjektAndTatigkeit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = mayAdmZEGS && mayAdmProjects && GlobalCache.Instance.zeAktiv;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Loads the assignment control, then selects its tab.
        /// </summary>
        private void ZEProjektAndTatigkeit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                tabUcSettingsZuweisung.UcSettingsZuweisungLoaded();

                TabSelect(TabZEProjectsTypes);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }


        /// <summary>
        /// Lets the user pick a customer logo image and stores it either in the database or in a
        /// local file, depending on global parameters.
        /// </summary>
        private void pbPhotoContext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Target folder under the roaming AppData directory; it is used only for
                // file-system storage.
                string photoDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\EvroLor Solutions\UrlaubsManager 4\Photo";
                // Fixed file name, so each newly chosen logo replaces the previous one.
                string filePath = photoDirectory + "\\MyPhoto.jpg";
                string newPathPhoto = string.Empty;

                System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
                openFileDialog1.Filter = "*.jpg, *.png, *.bmp|*.jpg;*.png;*.bmp;";
                openFileDialog1.RestoreDirectory = true;
                if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var oldPathPhoto = openFileDialog1.FileName;
                    var nameDatei = System.IO.Path.GetFileName(openFileDialog1.FileName);

                    // PNG files are used as they are and all other formats go through
                    // ResizePhotoToTemp; the check is case-sensitive, so a ".PNG" extension takes
                    // the resize path.
                    if (System.IO.Path.GetExtension(oldPathPhoto).Contains("png") == true)
                    {
                        newPathPhoto = oldPathPhoto;
                    }
                    else
                    {
                        newPathPhoto = FileUtil.ResizePhotoToTemp(oldPathPhoto);
                    }

                    // The parameter value "1" selects database storage; otherwise the file-system
                    // parameter is checked, and if neither is "1" the chosen image is not stored.
                    string kundenlogoSource = Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.KundenlogoSource), true);
                    if (kundenlogoSource == "1") // mit der Datenbank
                    {
                        // merken in datenbank den binnary Data
                        LargeData photoData = new LargeData();
                        // The image at the chosen or resized path is converted to bytes for the
                        // LargeData record.
                        photoData.data = newPathPhoto.ImageToBytes();

                        Facade.Instance.KundenLogoSpeichern(photoData);

                        // Refreshes the displayed logo from the newly saved data.
                        SetCommonLogo();

                        // Records a settings sync entry (type Einstellungen, SubTyp 1, UserId 0),
                        // attributed to the logged-in user's ID.
                        EvroLor.Utils.Data.BL.SyncManager.UpdateSyncObject(new EvroLor.Utils.SyncObject()
                        {
                            SyncTyp = SyncTypEnum.Einstellungen,
                            SubTyp = 1,
                            UserId = 0
                        }, Facade.Instance.GetLoggedUser().ID);
                    }
                    else if (Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.KundenlogoDateisystem), true) == "1") // von Dateisystem
                    {
                        // Check whether the directory exists
                        if (!System.IO.File.Exists(photoDirectory))
                        {
                            // Create the directory if it does not exist
                            System.IO.Directory.CreateDirectory(photoDirectory);

                        }
                        // Overwrite is enabled, so an existing MyPhoto.jpg is replaced.
                        System.IO.File.Copy(newPathPhoto, filePath, true);

                        // Shows the logo from the local file just written.
                        SetLocalFileLogo();
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Debounces resizing: every SizeChanged event restarts the timer, so its tick fires only
        /// once the size has stayed unchanged for a full interval.
        /// </summary>
        private void RibbonWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Stop followed by Start resets the elapsed interval, which pushes the tick back
                // on every resize event.
                resizeTimer.IsEnabled = true;
                resizeTimer.Stop();
                resizeTimer.Start();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Runs once per resize burst and disables the timer first so it does not tick again.
        /// </summary>
        private void ResizeTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                resizeTimer.IsEnabled = false;

                // SetNumberOfMonthsForDisplay may change numberOfMonthsForDisplay; comparing
                // against this saved copy limits the reload to real changes, e.g. widening from 3
                // to 4 months sets the spinner to 4, reloads the period and saves "4".
                int tempNumberOfMonthsForDisplay = numberOfMonthsForDisplay;
                masterTabUM.dataGridPanel.SetNumberOfMonthsForDisplay();

                if (tempNumberOfMonthsForDisplay != numberOfMonthsForDisplay) //reload months
                {
                    masterTabUM.dataGridPanel.numMonthCount.Value = numberOfMonthsForDisplay;

                    List<ExterneChangedVariant> CH_LIST = new System.Collections.Generic.List<ExterneChangedVariant>();
                    CH_LIST.Add(ExterneChangedVariant.PeriodChanged);
                    GridReloadDispatcher.ReloadFlexGridControl(masterTabUM, ReloadTyp.ExterneEventRefresh, CH_LIST);

                    // Persists the new month count as a string in the logged-in user's
                    // NumberOfDisplayedMonths setting.
                    Facade.Instance.SetUserSettings(Facade.Instance.GetLoggedUser().ID, UserSettingsEnum.NumberOfDisplayedMonths.ToString(), numberOfMonthsForDisplay.ToString());
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        #endregion

        /// <summary>
        /// On close, hides the property filter canvas and shuts down NFC handling.
        /// </summary>
        private void RibbonWindow_Closed(object sender, EventArgs e)
        {
            try
            {
                canvasPropertyFilter.Visibility = Visibility.Collapsed;
                CloseNFC();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        #region Hilfsroutinen

        /// <summary>
        /// Hidden shortcuts: Shift+F5 opens support settings, Shift+F8 copies annual vacation data
        /// to text, Shift+F9 restores it from text, each only for CanEditGS or the user with ID 0.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.F5 && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    if (tabAbteilungenRessourcen.CanEditGS || (loggedUser != null && loggedUser.ID == 0))
                    {
                        var wndDlg = new WndSupportEinstellungen { Owner = Window.GetWindow(this) };
                        wndDlg.ShowDialog();
                    }
                }
                if (e.Key == Key.F8 && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    if (tabAbteilungenRessourcen.CanEditGS || loggedUser.ID == 0)
                    {
                        // WaitCursor shows the busy cursor for the duration of the copy and
                        // restores it when disposed.
                        using (var wCursor = new WaitCursor())
                        {
                            Facade.Instance.CopyJahresUrlaubDatenToTxt();
                        }
                    }
                }
                if (e.Key == Key.F9 && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    if (tabAbteilungenRessourcen.CanEditGS || loggedUser.ID == 0)
                    {
                        // The restore also runs under a wait cursor until it finishes.
                        using (var wCursor = new WaitCursor())
                        {
                            Facade.Instance.RestoreyJahresUrlaubDatenFromTxt();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        #endregion Hilfsroutinen

        #region Protokoll Window 

        /// <summary>
        /// The log viewer is enabled for the user with ID 0, checked through li with null guards,
        /// or when CanAdministrate is true.
        /// </summary>
        private void DialogLogsShow_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                bool canAdmin = li != null && li.LoggedUser != null && li.LoggedUser.ID == 0;
                
                e.CanExecute = canAdmin || CanAdministrate;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Keeps a single log window in dialogProtokoll: the first call creates and shows it
        /// modelessly, and later calls reuse it through MyShowDialog(false).
        /// </summary>
        private void DialogLogsShow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (dialogProtokoll == null)
                {
                    dialogProtokoll = new WndProtokoll();
                    dialogProtokoll.Show();
                }
                else
                {
                    dialogProtokoll.MyShowDialog(false);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Expanding the property view shows the filter canvas; collapsing hides it again.
        /// </summary>
        private void expandePropertyView_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                canvasPropertyFilter.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void expandePropertyView_Collapsed(object sender, RoutedEventArgs e)
        {
            try
            {
                canvasPropertyFilter.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Same rule as the log viewer: user ID 0 or CanAdministrate.
        /// </summary>
        private void Send10DaysOfLogs_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                bool canAdmin = li != null && li.LoggedUser != null && li.LoggedUser.ID == 0;
                
                e.CanExecute = canAdmin || CanAdministrate;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Mail type 1 builds a message with the last 10 days of logs.
        /// </summary>
        private void Send10DaysOfLogs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                StartEmailClient(1);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Same enablement rule as the other log commands.
        /// </summary>
        private void SendAllLogs_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                bool canAdmin = li != null && li.LoggedUser != null && li.LoggedUser.ID == 0;
                
                e.CanExecute = canAdmin || CanAdministrate;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Mail type 2 is the "all logs" variant, which StartEmailClient limits to the last 31
        /// days.
        /// </summary>
        private void SendAllLogs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                StartEmailClient(2);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Builds a support mail containing a zipped JSON of the given logs, saves it as an .eml
        /// file and returns its path, or returns "" when no sender address exists.
        /// </summary>
        string LogsessageEmlSave(int emalTyp, List<LogData> logs)
        {
            string filePath;
            MailMessage msg = new MailMessage();
            // The sender is taken from the current account's directory entry first, with the
            // application's user email as the fallback.
            var adUserName = UserPrincipal.Current.EmailAddress;
            var adUserDisplayName = UserPrincipal.Current.DisplayName;
            string filePatternForLogs = "";

            if (string.IsNullOrWhiteSpace(adUserName))
            {
                if (string.IsNullOrWhiteSpace(li.LoggedUser.Email))
                {
                    MessageBox.Show(SuiteI18N.Res("TabEinstellungeNoFromEmailAdress"), SuiteI18N.Res("Programtitle"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    // The empty return value tells StartEmailClient to stop without opening
                    // anything.
                    return "";
                }
                msg.From = new MailAddress(li.LoggedUser.Email);
            }
            else
            {
                msg.From = new MailAddress(adUserName);
            }
            // If the directory entry has no display name, the application user's full name signs
            // the body.
            if (string.IsNullOrWhiteSpace(adUserDisplayName))
            {
                adUserDisplayName = li.LoggedUser.FullName;
            }

            msg.To.Add(new MailAddress("support@vendor-helpdesk.example"));
            // The body is HTML, so umlauts are written as HTML entities.
            msg.IsBodyHtml = true;

            // Types 1 and 2 set subject, body and the file name pattern; any other value leaves
            // subject and body empty and the pattern "".
            if (emalTyp == 1)
            {
                msg.Subject = Facade.Instance.GetOrganisationName() + ", Protokolle für 10 Tage";
                msg.Body = "<p>Sehr geehrte Support,</p> <p>Ich sende Ihnen Protokolle für 10 Tage von 'Suite' im Anhang.</p> <p>Mit freundlichen Gr&uuml;&szlig;en,</p> <p>" + adUserDisplayName + "</p>";
                filePatternForLogs = "10Tage";
            }
            else if (emalTyp == 2)
            {
                msg.Subject = Facade.Instance.GetOrganisationName() + ", alle Protokolle";
                msg.Body = "<p>Sehr geehrte Support,</p> <p>Ich sende Ihnen alle Protokolle von 'Suite' im Anhang.</p> <p>Mit freundlichen Gr&uuml;&szlig;en,</p> <p>" + adUserDisplayName + "</p>";
                filePatternForLogs = "Alle";
            }

            string json_String = JsonSerializer.Serialize(logs);
            System.Net.Mail.Attachment attachment_File;
            // JsonSerializer's default encoder escapes non-ASCII characters, so the ASCII bytes
            // and the later Encoding.Default decoding keep the JSON text intact.
            byte[] zippedBytes = Encoding.ASCII.GetBytes(json_String);
            // File name fields are not zero-padded, e.g. month 3 appears as "3", giving
            // "<organisation>_10Tage_<year>_3_<day>_<hour>_<minute>.json".
            String name_File = string.Format("{0}_{1}_{2}_{3}_{4}_{5}_{6}.json", Facade.Instance.GetOrganisationName(), filePatternForLogs, DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute);
            using (var compressedFileStream = new MemoryStream())
            {
                // The archive is built in memory; its central directory is written only when the
                // archive is disposed.
                using (var zipArchive = new ZipArchive(compressedFileStream, ZipArchiveMode.Update, false))
                {
                    var zipEntry = zipArchive.CreateEntry(name_File);
                    using (var sw = new StreamWriter(zipEntry.Open()))
                    {
                        sw.Write(Encoding.Default.GetString(zippedBytes));
                    }
                }
                // ToArray runs after the archive's using block so the zip is complete; the
                // attachment gets its own stream and is named "<json name>.zip".
                attachment_File = new System.Net.Mail.Attachment(new MemoryStream(compressedFileStream.ToArray()), name_File + ".zip", "application/zip");
            }
            msg.Attachments.Add(attachment_File);

            // The .eml file is saved under the roaming AppData folder, and the folder is created
            // if it is missing.
            string appdataFolder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor");
            // Fixed file name, so each run overwrites the previous message.
            filePath = System.IO.Path.Combine(appdataFolder, "logsessage.eml");
            string directoryPath = System.IO.Path.GetDirectoryName(filePath);
            if (!System.IO.Directory.Exists(directoryPath))
                System.IO.Directory.CreateDirectory(directoryPath);

            QuavaTor.Common.MailUtility.Save(msg, filePath, true);
            FileInfo fileInfo = new FileInfo(filePath);
            
            // Above 20 MB (20,971,520 bytes) the first 90% of the entries, truncated, are kept and
            // the whole message is rebuilt, e.g. 1000 entries become 900, then 810, until the file
            // fits.
            if (fileInfo.Length > 20 * 1024 * 1024)
            {
                logs = logs.Take((int)(logs.Count * 0.9)).ToList();
                filePath = LogsessageEmlSave(emalTyp, logs);
            }

            return filePath;
        }

        /// <summary>
        /// Picks the log start date from the mail type, loads the logs, saves the message and opens
        /// it.
        /// </summary>
        private void StartEmailClient(int emalTyp)
        {
            DateTime datum;

            // Type 1 starts at midnight 10 days ago; type 2 and any other value start at midnight
            // 31 days ago.
            if (emalTyp == 1)
                datum = DateTime.Now.AddDays(-10).Date;
            else if (emalTyp == 2)
                datum = DateTime.Now.AddDays(-31).Date;
            else
                datum = DateTime.Now.AddDays(-31).Date;

            List<LogData> logs = Facade.Instance.GetLogs(datum, true, true, true);

            string filePath = LogsessageEmlSave(emalTyp, logs);

            // An empty path means no sender address was found, and the warning has already been
            // shown.
            if (string.IsNullOrEmpty(filePath))
                return;

            // Opens the saved .eml file by passing its path to Process.Start.
            Process.Start(filePath);
        }

        #endregion

        #region Import ADM-Einträge

        /// <summary>
        /// Import is enabled for mayAdmGS or mayAdmProjects; otherwise CanExecute is left at its
        /// default false.
        /// </summary>
        private void ImporteAURibbonCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (mayAdmGS || mayAdmProjects)
                    e.CanExecute = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void ImporteAURibbonCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ImporteAU();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Completion handler of the public-folder wait worker; it does nothing.
        /// </summary>
        public void bgWaitForNextPublicFolders_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        /// <summary>
        /// Runs on the worker thread and only sets the shared cancel flag for the public-folder
        /// fetch.
        /// </summary>
        public void bgWaitForNextPublicFolders_DoWork(object sender, DoWorkEventArgs e)
        {
            isBgGetPublicFoldersCancel = true;
        }

        /// <summary>
        /// The update tab needs the time recording admin right and an active module.
        /// </summary>
        private void UpdateZERibbonCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = mayAdmZEGS && GlobalCache.Instance.zeAktiv;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Selects the update tab first, then loads its settings through the static reference to
        /// the update control.
        /// </summary>
        private void UpdateZERibbonCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                TabSelect(TabZEUpdate);

                TabZeiterfassungUpdateStatic.tabZeiterfassungUpdate.LoadZEUpdateSettings();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        #endregion

        #region Historiche Datan auffüllen

        /// <summary>
        /// Starts the recalculation of historical shadow-table months in a modal progress window;
        /// the call blocks until that window closes.
        /// </summary>
        public void FillLeerShadowMonate()
        {
            // Worktype tells the progress window which job to run, here the update of all shadow
            // tables.
            StringHashMap map = new StringHashMap()
            {
                {
                    ProgressUnit.Worktype,
                    ProgressWorktype.All_ShadowTableUpdate
                }
            };

            // Job parameters: the facade that does the work, the success message and title, and
            // two localized texts keyed by their resource names.
            StringHashMap shadowTableMap = new StringHashMap()
            {
                {
                    ProgressUnit.Facade,
                    Facade.Instance
                },
                {
                    ProgressUnit.MsgErfolgreich,
                    SuiteI18N.Res("ProgressHistorischeArbeitszeitAktualisiert")
                },
                {
                    ProgressUnit.TitleErfolgreich,
                    SuiteI18N.Res("TxtHint")
                },
                {
                    "DialogTimeLineSpinningProgressFillHistorische",
                    SuiteI18N.Res("DialogTimeLineSpinningProgressFillHistorische")
                },
                {
                    "ProgressMsgHistorischeArbeitMitarbeiterWerdenBerechnet",
                    SuiteI18N.Res("ProgressMsgHistorischeArbeitMitarbeiterWerdenBerechnet")
                }
            };

            // The parameter map is nested under ProgressUnit.Parameter of the outer map passed to
            // WndProgress.
            map.Add(ProgressUnit.Parameter, shadowTableMap);

            var wndProgress = new WndProgress(map);
            wndProgress.Owner = this;
            wndProgress.ShowDialog();
        }
        #endregion

        #region Nachrichten in Tab Administrator 

        /// <summary>
        /// The messages command is always enabled.
        /// </summary>
        private void RibbonBtnMessages_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }


        /// <summary>
        /// Opens the messages window modally, owned by the main window.
        /// </summary>
        private void RibbonBtnMessages_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var wndMessages = new WndMessages();
            wndMessages.Owner = this;
            wndMessages.ShowDialog();
        }

        #endregion Nachrichten in Tab Administrator

    }
}
