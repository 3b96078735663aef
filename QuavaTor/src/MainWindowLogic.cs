/*
 * Runs the main window's work after a login: it applies the user's rights and saved view settings
 * and checks licences and the installed version. It also handles the yearly rollover, detects the
 * companion executables and fills the information tab. RunAfterLogin is the central sequence and
 * calls LizenzenPruefen, InformationenZeigen, IsZeiterfassungReady, IsInfoBoardReady and the
 * one-time overtime recalculation in that order. Most state is read and written through the Facade
 * singleton as global parameters or per-user settings. Fields such as zePath, infoBoardPath and
 * the ready flags are shared between these methods and cleared again by the reset methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls.Ribbon;
using System.Windows.Documents;
using System.Windows.Forms;
using EvroLor.UserManagement;
using Evrolor.Common;
using Evrolor.Common.Core;
using EvroLor.Utils.ChangeLog;
using EvroLor.Utils;
using IO = System.IO;
using QuavaTor.Businnes;
using DataAccess = System.Data;
using EvroLor.Utils.Data.BL;
using Evrolor.Common.PersonalAkte;
using EvroLor.Utils.Licence;
using QuavaTor.MWTabs.Tools;
using QuavaTor.Core;
using QuavaTor.Progress.Enums;
using QuavaTor.Progress;
using Evrolor.Common.WPF;
using System.Xml;
using System.Windows.Threading;
using System.Security.Principal;
using Evrolor.Suite.Core.Services;
using EvroLor.Utils.Data;
using System.IO.Pipes;

namespace QuavaTor
{
    public partial class MainWindow : RibbonWindow
    {
        /// <summary>
        /// Must run after the login is known, because every later step reads loggedUser or the
        /// rights that setLoggedUserRights derives from it. It then restores the first dialog and
        /// the hidden-employee toggle from the stored user settings.
        /// </summary>
        public void UserIsLogged()
        {
            this.loggedUser = QuavaTor.Businnes.Facade.Instance.GetLoggedUser();

            setLoggedUserRights();

            // A fresh ErsteDialoge is created on each login so a previous user's choice does not
            // carry over.
            ersteDialog = new ErsteDialoge();
            // erste dialog einstellen
            string s = Facade.Instance.GetUserSettings(loggedUser.ID, UserSettingsEnum.ErsteDialog);

            int erstDialogIndex = 0;
            // The stored setting is an index; if it is missing or not an integer, the UM dialog is
            // used as the default instead.
            if (int.TryParse(s, out erstDialogIndex))
            {
                ersteDialog.SelectedErsteDialog = ersteDialog.GetErsteDialog(erstDialogIndex);
            }
            else
            {
                erstDialogIndex = 0;
                ersteDialog.SelectedErsteDialog = Core.ErsteDialog.UM;
            }

            SetRibbonButtondependsOnMasetUMISVisible(masterTabUMIsVisible);

            // Lokalization
            ManualLocalization();

            // Zeige deaktivierten Mitarbeiter
            sbtnAusgeblendete.ValueChanged -= SbtnAusgeblendete_ValueChanged;

            // ist User berechtigt ausgeblendete Ma sehen zu können
            if (Facade.Instance.GetLoggedUser().HasAuthorisation(UM4Right.AusgeblendeteMitarbeiterAnzeigen.Description()))
            {
                // Only users with the AusgeblendeteMitarbeiterAnzeigen right may change the
                // toggle, so the button is enabled just in this branch.
                sbtnAusgeblendete.IsEnabled = true;
                // gespeicherte Anzeige aktivieren oder deativieren
                if (bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.ShowHideEmpolee), out var IsActive))
                {
                    // The stored ShowHideEmpolee value is the inverse of the button value, which
                    // matches SaveSettingsAfterLogout writing !Value; stored "True" therefore
                    // gives Value false.
                    sbtnAusgeblendete.Value = !IsActive;
                }
                else
                {
                    // With no readable setting, user ID 0 gets Value false, so deactivated
                    // employees are shown; other users keep the button's current value.
                    if (this.loggedUser.ID == 0)
                    {
                        sbtnAusgeblendete.Value = false;
                    }
                }
            }
            else
            {
                // Without the right the button is forced on and locked, which makes
                // showDeactivated false below.
                this.sbtnAusgeblendete.Value = true;
                sbtnAusgeblendete.IsEnabled = false;
            }

            // showDeactivated is always the inverse of the button, whichever branch set it.
            this.showDeactivated = !this.sbtnAusgeblendete.Value;

            // The handler was detached before the programmatic Value changes above, so it only
            // reacts to changes made by the user from here on.
            sbtnAusgeblendete.ValueChanged += SbtnAusgeblendete_ValueChanged;
            
        }

        /// <summary>
        /// Opens a non-modal help window with the given title and text, allowing at most one such
        /// window at a time through the IsHilfeFensterGeoeffnet flag.
        /// </summary>
        public void Hilfe(string title, string text)
        {
            try
            {
                // If a help window is already open, the user is warned and no second window is
                // created.
                if (IsHilfeFensterGeoeffnet)
                {
                    System.Windows.MessageBox.Show(string.Format(SuiteI18N.Res("MsgHilfefensterBereitsGeoeffnet"),
                        Environment.NewLine, Environment.NewLine), SuiteI18N.Res("MsgFehler"), MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }

                hilfeFenster = new WndHilfe();
                hilfeFenster.txtTitle.Text = title;
                hilfeFenster.txtText.Text = text;
                // The flag becomes true only once the window has rendered its content, and the
                // Closed handler resets it so the next call may open a new window.
                hilfeFenster.ContentRendered += (a, b) => { IsHilfeFensterGeoeffnet = true; };
                hilfeFenster.Closed += (a, b) => { IsHilfeFensterGeoeffnet = false; };
                hilfeFenster.Show();
            }
            catch (Exception ex)
            {
                // Any exception while building or showing the window is logged and not rethrown,
                // so the caller continues.
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Runs the new-year creation when the stored year is behind the current year, or always
        /// when needStart is true. newJahr 0 means the current calendar year.
        /// </summary>
        public void NeueJahrPruefen(int newJahr=0,bool needStart=false)
        {
            try
            {
                // An empty or non-numeric stored year counts as 0, which is always behind the
                // current year and so triggers the automatic run.
                if (!int.TryParse(QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.GS_ErstellungNeuesJahr.Description(), true), out int AlteJahr))
                {
                    AlteJahr = 0;
                }

                if (newJahr == 0)
                {
                    newJahr = DateTime.Now.Year;
                }
                // Example: a stored year equal to the current year returns here on automatic
                // calls, while a manual call with needStart true continues.
                if (AlteJahr >= DateTime.Now.Year && !needStart)
                {
                    return;
                }

                // Only users with the GSSchreiben right may run the rollover; others return
                // silently.
                if (!QuavaTor.Businnes.Facade.Instance.HatRecht(UM4Right.GSSchreiben))
                {
                    return;
                }

                // erstelle Aktuelle Backup

                if (!CreateBackup(newJahr)) return;

                int res = 0;
                // The progress window receives its job as nested maps: the work type, plus a
                // parameter map that carries the facade, localized titles and the old and new
                // year.
                StringHashMap object_map = new StringHashMap();
                object_map.Add(ProgressUnit.Worktype, ProgressWorktype.NeuesJahrErstellen);
                StringHashMap parameter_map = new StringHashMap();
                parameter_map.Add(ProgressUnit.Facade, Facade.Instance);
                parameter_map.Add("ProgressCalendarEntryTitle", SuiteI18N.Res("ProgressNeueJahrBerechnungTitle"));
                parameter_map.Add("ProgressValendarEntryNeuberechnung", SuiteI18N.Res("ProgressMsgMitarbeiterAktualisieren"));
                parameter_map.Add("ProgressMsgMitarbeiterAktualisieren", SuiteI18N.Res("ProgressMsgMitarbeiterAktualisieren"));
                parameter_map.Add("AltJahr", AlteJahr);
                parameter_map.Add("NewJahr", newJahr);
                object_map.Add(ProgressUnit.Parameter, parameter_map);
                WndProgress progress_neue_jahr = new WndProgress(object_map);
                progress_neue_jahr.Owner = this;
                // ShowDialog blocks until the progress window closes, so the global year below is
                // only written after the work has finished.
                progress_neue_jahr.ShowDialog();
                int changed_counter = progress_neue_jahr.isChangedCount;



                // Storing newJahr stops the automatic check from running again until the next
                // calendar year.
                QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.GS_ErstellungNeuesJahr.Description(), newJahr.ToString());

                string _text;
                // The change-log text records whether the run was manual (needStart) or automatic,
                // together with the logged user's full name.
                if (needStart)
                {
                    _text = $"Manuelle Erstellung des neuen Jahres {newJahr} durch {QuavaTor.Businnes.Facade.Instance.GetLoggedUser().UserFullName}";
                }
                else
                {
                    _text = $"Automatische Erstellung des neuen Jahres {newJahr} durch {QuavaTor.Businnes.Facade.Instance.GetLoggedUser().UserFullName}";
                }
                // The year itself is passed as the change-log object value, tagged as an
                // informational system-setting entry.
                ChangeLog _changeLog = new ChangeLog(
                    ChangeLogTyp.User,
                    ChangeLogProperty.SystemSetting,
                    newJahr,
                    QuavaTor.Businnes.Facade.Instance.GetLoggedUser().ID,
                    System.Environment.MachineName,
                    "",
                    ChangeLogSubTyp.Info,
                    null,
                    ChangeLogApp.QuavaTor,
                    _text);
                QuavaTor.Businnes.Facade.Instance.SaveChangeLog(_changeLog);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
       

        /// <summary>
        /// Creates the annual-leave backup before the rollover, labelling it with the target year.
        /// NeueJahrPruefen aborts when this returns false.
        /// </summary>
        private bool CreateBackup(int newJahr)
        {
            bool result;
            string reason = "Backup vor der Erstellung des neuen Jahres (" + newJahr.ToString() + ")";
            
            // The wait cursor is shown only for the duration of the backup call and is restored by
            // the using block.
            using (new WaitCursor())
            {
                result = Facade.Instance.CreateAnnualLeaveBackup(reason);
            }

            if (!result)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fires once the grace timer started in RunAfterLogin elapses and ends the whole
        /// application.
        /// </summary>
        private void autoShutdown_Tick(object sender, EventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Post-login sequence. It returns false only when the licence grace period has run out and
        /// the application is being shut down. In all other cases it continues with theme,
        /// information tab, companion detection, sync timers and data loading, and returns true.
        /// </summary>
        public bool RunAfterLogin()
        {

            AppLogManager.Info($"RunAfterLogin IN");

            // Lizenzen prfen
            if (!LizenzenPruefen())
            {
                // A failed licence check starts a 30-day grace period whose start date is kept in
                // the Gs_Min_Date global parameter.
                string caption = SuiteI18N.Res("Programtitle");
                string MinDate = Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.Gs_Min_Date.Description(), true);
                // A missing or unparseable start date is replaced by today's date in sortable "s"
                // format, which opens a new grace period.
                if (string.IsNullOrWhiteSpace(MinDate) || !DateTime.TryParse(MinDate, out var dateMin))
                {
                    Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.Gs_Min_Date.Description(), DateTime.Now.Date.ToString("s"));
                }
                else
                {
                    // Example: if the stored start lies 31 days before today, the user is told and
                    // the application shuts down at once.
                    if (DateTime.Now.Date > dateMin.AddDays(30))
                    {
                        System.Windows.MessageBox.Show(SuiteI18N.Res("MsgUMAutoShutdownSofort"), caption, MessageBoxButton.OK, MessageBoxImage.Information);
                        System.Windows.Application.Current.Shutdown();
                        return false;
                    }
                }
                
                // Within the grace period the user is warned and the session ends automatically
                // after five minutes.
                System.Windows.MessageBox.Show(SuiteI18N.Res("MsgUMAutoShutdown"), caption, MessageBoxButton.OK, MessageBoxImage.Information);
                autoShutdown = new DispatcherTimer();
                autoShutdown.Interval = new TimeSpan(0, 5, 0);
                autoShutdown.Tick += autoShutdown_Tick;
                autoShutdown.Start();
            }
            else
            {
                // A passing licence check clears any stored grace start, so a later failure starts
                // a fresh 30-day period.
                if (!string.IsNullOrWhiteSpace(Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.Gs_Min_Date.Description(), true)))
                {
                    // Min Date Parameter Lschen
                    Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.Gs_Min_Date.Description(), "");
                }
            }

            // Globale Sortierung laden
            QuavaTor.Businnes.Facade.Instance.SetGlobalSortBy();

            // The theme is reset to the default before LoadTheme applies it.
            actualTheme = QuavaTor.Themes.ThemesEnum.Default;
            LoadTheme();

            // The ZE version shown here depends on zePath, which stays null unless
            // IsZeiterfassungReady has found an executable.
            InformationenZeigen();

            // wenn die Parameter vorhander wann ist ZE einsatzbereit
            isZeiterfassungReady = IsZeiterfassungReady();
            isInfoBoardReady = IsInfoBoardReady();
            SetInfoBoardVisible();
            // The tooltip explains why the InfoBoard button is unusable: first a missing licence,
            // then a missing installation; it is cleared when both are fine.
            if (!Facade.Instance.IsInfoBoardAktiviert())
            {
                BtnRunInfoBoard.ToolTip = SuiteI18N.Res("TxtLizenzerforderlich");
            }
            else if (!isInfoBoardReady)
            {
                BtnRunInfoBoard.ToolTip = SuiteI18N.Res("TxtNotInstalled");
            }
            else
            {
                BtnRunInfoBoard.ToolTip = null;
            }

            // Timer handlers for syncing entries and calculation work are registered only after
            // the licence and readiness checks above.
            SetEntriesSyncTimerHabdler();
            SetCalculationWorksSyncTimerHabdler();
            LoadPropertyFilterForMainWnd();

            // Runs the one-time overtime recalculation, which is guarded by its own global
            // parameter.
            FreizeitausgleichBugFix();

            LoadPersolanAkta();

            AppLogManager.Info($"RunAfterLogin OUT");
            return true;
        }

        /// <summary>
        /// Loads the personnel file data only when that module is activated, in the fixed order
        /// security, properties, all security groups, the logged user's groups, then the individual
        /// folder tree.
        /// </summary>
        private void LoadPersolanAkta()
        {
            if (Facade.Instance.IsPersonalAktaAktiviert())
            {
                Facade.Instance.LoadSicherheit();
                Facade.Instance.LoadProperties();
                Facade.Instance.LoadSicherGruppenAll();
                Facade.Instance.LoadGruppenForLoggedUser();

                Facade.Instance.LoadTreeFolder(FolderTyp.Individual, 0);
            }
        }

        /// <summary>
        /// Looks for the time-recording client in two registry-provided install paths and stores
        /// the first existing executable in zePath. The second location is checked only if the
        /// first yields nothing.
        /// </summary>
        private bool IsZeiterfassungReady()
        {
            var temp_path = RegistryService.GetZE_2_InstallPath();
            if (!string.IsNullOrWhiteSpace(temp_path))
            {
                var path = IO.Path.Combine(temp_path, "EvroLorZeiterfassung.exe");
                if (IO.File.Exists(path))
                {
                    this.zePath = path;
                    return true;
                }
            }

            // Fallback to the other install path and its differently named desktop client
            // executable.
            temp_path = RegistryService.GetZEInstallPath();
            if (!string.IsNullOrWhiteSpace(temp_path))
            {
                var path = IO.Path.Combine(temp_path, "Zeiterfassung.DesktopClient.exe");
                if (IO.File.Exists(path))
                {
                    this.zePath = path;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sets infoBoardPath and returns true only when the registry install path exists and
        /// contains InfoBoard.exe.
        /// </summary>
        private bool IsInfoBoardReady()
        {
            var temp_path = RegistryService.GetInfoBoard_InstallPath();
            if (!string.IsNullOrWhiteSpace(temp_path))
            {
                var path = IO.Path.Combine(temp_path, "InfoBoard.exe");
                if (IO.File.Exists(path))
                {
                    this.infoBoardPath = path;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The InfoBoard button is shown only when the InfoBoard_ShowInMenu parameter is exactly
        /// "1"; any other value, including an empty one, hides it.
        /// </summary>
        public void SetInfoBoardVisible()
        {
            var param =
                QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.InfoBoard_ShowInMenu.Description(), true);
            if (param != "1")
            {
                BtnRunInfoBoard.Visibility = Visibility.Collapsed;
                return;
            }
            BtnRunInfoBoard.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// FreizeitausgleichBugFix fr Freizeitausgleich am 2023-01-01 geht es vorher wird nicht aktiviert.
        /// </summary>
        private void FreizeitausgleichBugFix()
        {
            // A stored "1" means the recalculation has already run once, so it is skipped.
            if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.FreizeitausgleichBugFix.Description(), true) == "1")
            {
                return;
            }

            DateTime start = new DateTime(2023, 1, 1);
            double OTAnzahl;
            // Wenn feiertage am wochenende dann FZA wird als Arbeitstag gerechnet
            bool wochenendEnthalten = true;

            // Entries are recalculated only when ZE is active; otherwise the loop is skipped but
            // the guard parameter is still set below.
            if (GlobalCache.Instance.zeAktiv)
            {
                foreach (AbsenceUser user in QuavaTor.Businnes.Facade.Instance.GetUserList())
                {
                    // wen user nicht in Datumbereich
                    if (user.RetirementDate <= start)
                    {
                        continue;
                    }

                    // Recalculation starts at the user's first month not yet closed on the
                    // standard account, after the offset correction.
                    DateTimeOffset StartZeit = Facade.Instance.FindeErstenNichtAbgeschlossenenMonatStandardkonto(user.ID);
                    StartZeit = DateTimeUtil.OffsetKCorrection(StartZeit);
                    // Months before the fixed start date are never touched; an earlier open month
                    // is moved up to the start.
                    if (StartZeit < start)
                    {
                        StartZeit = start;
                    }

                    // Filtern auf typ für 2023 und user daten
                    List<EvroLor.Utils.CalendarEntry> entries =
                        QuavaTor.Businnes.Facade.Instance.GetCalendarEntriesOfUser(user.ID, StartZeit.DateTime, new DateTime(2200, 1, 1), true, true, false);
                    ;
                    // All entries from the start to a far-future end date are read, and only
                    // non-deleted entries whose type counts as a ZE absence day are rewritten.
                    foreach (EvroLor.Utils.CalendarEntry entry in entries)
                    {
                        if ((entry.Type.IsZeAbsenceDays) && (!entry.IsDeleted))
                        {
                            // The overtime for an absence day equals the user's target working
                            // time for that date, counted with weekends included.
                            OTAnzahl = QuavaTor.Businnes.Facade.Instance.GetSollArbeitsZeit(user.ID, entry.EntryStart, wochenendEnthalten).TotalMinutes;
                            if (entry.EntryDayTime.ID != "ALL_DAY")
                            {
                                // A half-day entry (anything but ALL_DAY) counts half: 465 target
                                // minutes become 232.5, and the int cast below stores 232.
                                OTAnzahl = OTAnzahl / 2;
                            }
                            QuavaTor.Businnes.Facade.Instance.SetOverTimeMinutes(entry.ID, ((int)OTAnzahl));
                        }
                    }
                }
            }
            // Setting the guard to "1" here makes the method run at most once per database, even
            // when ZE was inactive.
            QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.FreizeitausgleichBugFix.Description(), "1");
        }

        public void CheckSyncService()
        {
        }

        /// <summary>
        /// Fills the information tab with version and licence texts. Any failure, such as reading
        /// an executable's version, is logged and leaves the remaining labels as they were.
        /// </summary>
        private void InformationenZeigen()
        {
            try
            {
                var zuVersion = VersionUtil.GetVersionMajorMinorBuild(Assembly.GetExecutingAssembly().GetName().Version);
                tabInformationen.lblSuiteVersion.Text = zuVersion;
                tabInformationen.lblSuiteLizenz.Text =
                    QuavaTor.Businnes.Facade.Instance.GetLicensTyp(QuavaTor.Businnes.Facade.Instance.GetActiveAplication());

                // The UM version replaces the first character of the suite version with "5":
                // "4.2.1" becomes "5.2.1".
                tabInformationen.lblUMVersion.Text = "5" + zuVersion.Substring(1);
                tabInformationen.lblUMLizenz.Text = QuavaTor.Businnes.Facade.Instance.GetLicensTyp(ProduktList.UM4);

                tabInformationen.lblZEVersion.Text = @"not installed";
                if (zePath != null)
                {
                    var exePath = zePath;
                    if (IO.File.Exists(exePath))
                    {
                        // The version is read by loading the ZE executable as an assembly into the
                        // current process.
                        string zeVersion = Assembly.LoadFile(exePath).GetName().Version.ToString();
                        tabInformationen.lblZEVersion.Text = zeVersion;
                    }
                }

                tabInformationen.lblPPVersion.Text = zuVersion;
                tabInformationen.lblPPLizenz.Text = tabInformationen.lblUMLizenz.Text;

                tabInformationen.lblPMVersion.Text = "not installed";

                var install_path = RegistryService.GetWawiInstallPath();
                // A null install path shows "not installed"; a path without the executable leaves
                // the label empty.
                if (install_path != null)
                {
                    var exePath = install_path + @"\Evrolor.WaWi.Application.exe";
                    if (IO.File.Exists(exePath))
                    {
                        string TimeController_version = Assembly.LoadFile(exePath).GetName().Version.ToString();
                        tabInformationen.lblWarenwirtschaftVersion.Text = TimeController_version;
                    }
                    else
                    {
                        tabInformationen.lblWarenwirtschaftVersion.Text = "";
                    }
                }
                else
                {
                    tabInformationen.lblWarenwirtschaftVersion.Text = @"not installed";
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Compares the running assembly with the version and minimum version stored as global
        /// parameters. It returns false only when the running version is below the required
        /// minimum, and true otherwise, including when there is no connection.
        /// </summary>
        private bool UpdateVersionPruefen()
        {
            // MinVersion prfen
            bool toolclose = true;
            // With an empty connection no parameters can be read, so the check passes.
            if (SuiteInstanceManager.IsConnEmpty())
            {
                return toolclose;
            }

            string minVersion = Facade.Instance.GetGlobalParameter((UM4GlobaleEinstellung.GS_GlobaleVersion).Description(), true);
            string actualProdVersion = Facade.Instance.GetGlobalParameter((UM4GlobaleEinstellung.GS_ProduktVersion).Description(), true);
            string updateWithChoice = Facade.Instance.GetGlobalParameter((UM4GlobaleEinstellung.GS_ProduktUpdateWithChoice).Description(), true);
            Version version = Assembly.GetExecutingAssembly().GetName().Version;

            // Nothing is reported unless the stored product version is newer than the running one.
            if (actualProdVersion.IsVersionLarger(version) == true)
            {
                // Below the minimum version the user is always informed and the result becomes
                // false.
                if (minVersion.IsVersionLarger(version) == true)
                {
                    string caption = SuiteI18N.Res("Programtitle");
                    System.Windows.MessageBox.Show(string.Format(SuiteI18N.Res("MsgVersionPruefenMinVersionIsOut"),
                        Environment.NewLine, version.GetVersionMajorMinorBuild(), actualProdVersion, minVersion), caption,
                        MessageBoxButton.OK, MessageBoxImage.Information);
                    AppLogManager.Info($"Überprüfung der Version - Aktuelle Version:{version.GetVersionMajorMinorBuild()}; neue Unternehmen Version:{actualProdVersion}; erforderliche Mindestversion:{minVersion}");
                    toolclose = false;
                }
                else if (updateWithChoice != "0")
                {
                    // An optional newer version is announced only to user ID 0 or to users with
                    // mayAdmGS, but it is logged for everyone.
                    if (Facade.Instance.GetLoggedUser().ID == 0 || mayAdmGS)
                    {
                        string caption = SuiteI18N.Res("Programtitle");
                        System.Windows.MessageBox.Show(string.Format(SuiteI18N.Res("MsgVersionPruefenNewVersion"),
                            Environment.NewLine, version.GetVersionMajorMinorBuild(), actualProdVersion), caption, MessageBoxButton.OK,
                            MessageBoxImage.Information);
                    }
                    AppLogManager.Info($"Überprüfung der Version - Aktuelle Version:{version.GetVersionMajorMinorBuild()}; neue Unternehmen Version:{actualProdVersion}");
                }
            }
            else
            {
                AppLogManager.Info("Überprüfung der Version - OK");
            }

            return toolclose;
        }

        /// <summary>
        /// Checks the validity date and the active and passive user counts against the licence. It
        /// builds one message text, shows it only to users with mayAdmGS, and returns false only
        /// when the licence has expired or is overused after the demo period.
        /// </summary>
        public bool LizenzenPruefen()
        {
            AppLogManager.Info($"Lizenzen werden geprüft ...");

            // Wenn User Ttig sind Lizenz PrfName
            string strResult = string.Empty;
            int maxActiveLicense = Facade.Instance.GetActiveUserCount(Businnes.Facade.Instance.GetActiveAplication());
            int maxPassiveLicense = Facade.Instance.GetPassiveUserCount(Businnes.Facade.Instance.GetActiveAplication());
            int activeUsser = Facade.Instance.GetUsedActiveUserCount();
            int passiveUsser = Facade.Instance.GetUsedPassiveUserCount();
            // Unused active licences each allow two extra passive users: with 10 active licences,
            // 7 used and 5 passive licences, maxPassive is 3*2+5 = 11.
            int freePassiv = maxActiveLicense - activeUsser;
            int maxPassive = (freePassiv * 2) + maxPassiveLicense;
            if (maxPassive < 0)
            {
                maxPassive = 0;
            }
            DateTime dtEndDate = QuavaTor.Businnes.Facade.Instance.GetValidityLimit(QuavaTor.Businnes.Facade.Instance.GetActiveAplication());
            bool demoLic = QuavaTor.Businnes.Facade.Instance.IsDemoLicens(QuavaTor.Businnes.Facade.Instance.GetActiveAplication());
            bool shutDown = false;
            bool success = true;
            // An expired, not unlimited licence forces shutdown; the message differs for demo and
            // full licences.
            if (!QuavaTor.Businnes.Facade.Instance.GetValidityAlways(QuavaTor.Businnes.Facade.Instance.GetActiveAplication()) && DateTime.Now > dtEndDate)
            {
                shutDown = true;
                success = false;
                if (demoLic)
                {
                    // For demo licences the message shows the demo end taken from the full-suite
                    // demo start setting, not dtEndDate.
                    DateTime demoUntil = QuavaTor.Businnes.Facade.Instance.GetDemoValidityLimit(UM4GlobaleEinstellung.Licens_FullSuiteDemoStartDate);
                    strResult = string.Format(SuiteI18N.Res("MsgUMBetaExpired"), demoUntil.ToShortDateString());
                }
                else
                {
                    strResult = string.Format(SuiteI18N.Res("MsgLicensExpired"), dtEndDate.ToShortDateString());
                }
            }
            else if (!QuavaTor.Businnes.Facade.Instance.GetValidityAlways(QuavaTor.Businnes.Facade.Instance.GetActiveAplication()) &&
                     DateTime.Now.AddDays(30) > dtEndDate)
            {
                // Within 30 days of the end date a warning is built, but shutDown stays false.
                if (demoLic)
                {
                    // Remaining days are rounded up, so 2.3 days are shown as 3; at zero or less
                    // the one-day text is used.
                    if ((dtEndDate - DateTime.Now).TotalDays > 0)
                    {
                        strResult = string.Format(SuiteI18N.Res("MsgDemoLicensLaeuft"), Math.Ceiling((dtEndDate - DateTime.Now).TotalDays));
                    }
                    else
                    {
                        strResult = string.Format(SuiteI18N.Res("MsgDemoLicensLaeuftEinTag"));
                    }
                }
                else
                {
                    if ((dtEndDate - DateTime.Now).TotalDays > 0)
                    {
                        strResult = string.Format(SuiteI18N.Res("MsgLicensLaeuft"), Math.Ceiling((dtEndDate - DateTime.Now).TotalDays));
                    }
                    else
                    {
                        strResult = string.Format(SuiteI18N.Res("MsgLicensLaeuftEinTag"));
                    }
                }

                success = false;
            }

            if (activeUsser > maxActiveLicense)
            {
                // The overuse header is written only if no expiry text exists yet; after the demo
                // period it forces shutdown.
                if (string.IsNullOrEmpty(strResult))
                {
                    DateTime demoUntil = QuavaTor.Businnes.Facade.Instance.GetDemoValidityLimit(UM4GlobaleEinstellung.Licens_FullSuiteDemoStartDate);
                    if (DateTime.Now > demoUntil)
                    {
                        strResult = SuiteI18N.Res("MsgLicensIncompleteSofort");
                        shutDown = true;
                    }
                    else
                    {
                        strResult = string.Format(SuiteI18N.Res("MsgLicensIncomplete"), Math.Ceiling((demoUntil - DateTime.Now).TotalDays));
                    }
                }

                // The active-user details are appended to whatever text already exists.
                strResult += string.Format(SuiteI18N.Res("MsgLicensAktiveOut"), Environment.NewLine, maxActiveLicense, activeUsser);
                success = false;
            }

            // Same handling as for active users, but against the computed maxPassive limit.
            if (passiveUsser > maxPassive)
            {
                if (string.IsNullOrEmpty(strResult))
                {
                    DateTime demoUntil = QuavaTor.Businnes.Facade.Instance.GetDemoValidityLimit(UM4GlobaleEinstellung.Licens_FullSuiteDemoStartDate);
                    if (DateTime.Now > demoUntil)
                    {
                        strResult = SuiteI18N.Res("MsgLicensIncompleteSofort");
                        shutDown = true;
                    }
                    else
                    {
                        strResult = string.Format(SuiteI18N.Res("MsgLicensIncomplete"), Math.Ceiling((demoUntil - DateTime.Now).TotalDays));
                    }
                }

                strResult += string.Format(SuiteI18N.Res("MsgLicensPassiveOut"), Environment.NewLine, maxPassive, passiveUsser);
                success = false;
            }


            // Failures are shown only to users with mayAdmGS; any exception from showing the
            // message box is swallowed.
            if (!success && mayAdmGS)
            {
                string caption = Evrolor.Suite.Core.Services.SuiteI18N.Res("Programtitle");
                try
                {
                    System.Windows.MessageBox.Show(strResult, caption, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch
                {
                }
            }

            AppLogManager.Info($"... Lizenzen wurden geprüft");
            // close
            if (shutDown)
            {
                // Warnings and overuse within the demo period set success to false but still
                // return true here.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the current user's UI state back to the user settings before logout, using
        /// loggedUser.ID as the key owner.
        /// </summary>
        public void SaveSettingsAfterLogout()
        {
            foreach (AbteilungenTreeControl tree in AbteilungenTreeControl.AllInstances)
            {
                if (tree.TreeViewControlTyp != TreeViewControlTypEnum.NONE)
                {
                    Facade.Instance.SaveTreeViewSetting(tree._authOrgUnitsVM, tree.TreeViewControlTyp, this.loggedUser.ID);
                    // The hierarchical-selection flag gets one key per tree type, for example
                    // "TreeAuswahlHierarchisch_3" for type value 3.
                    string property = (UserSettingsEnum.TreeAuswahlHierarchisch).ToString() + "_" + ((int)tree.TreeViewControlTyp);
                    Facade.Instance.SetUserSettings(this.loggedUser.ID, property, ((int)tree.abtAuswahlHierarchish).ToString());
                }
            }
            // IsChecked is a nullable bool, so "True", "False" or an empty string is stored.
            Facade.Instance.SetUserSettings(this.loggedUser.ID, UserSettingsEnum.TimelineMode.ToString(), masterTabUM.chkOnlyShowTimeline.IsChecked.ToString());
            Facade.Instance.SetUserSettings(this.loggedUser.ID, UserSettingsEnum.TimelineModeLimited.ToString(), masterTabUM.chkOnlySelectedYear.IsChecked.ToString());
            // Stored inverted, matching how UserIsLogged reads ShowHideEmpolee back.
            Facade.Instance.SetUserSettings(this.loggedUser.ID, UserSettingsEnum.ShowHideEmpolee.ToString(), (!masterTabUM.mainWindow.sbtnAusgeblendete.Value).ToString());
            
        }

        /// <summary>
        /// Marks the settings tabs, the readiness flags and the resources tab as stale so that they
        /// reload for the next user.
        /// </summary>
        public void ResetToNewLoginUser()
        {
            tabUcZeGlobaleEinstellungen.isNewUser = true;
            tabUcSettingsUpdate.isNewUser = true;
            tabUcSettingsMy.isNewUser = true;
            isZeiterfassungReady = false;
            isInfoBoardReady = false;
            tabAbteilungenRessourcen.isLoaded = false;
            tabAbteilungenRessourcen.txtSearch.Text = string.Empty;
            IsLoggedPersonalAkteLoaded = false;
        }

        public void ResetToNewDB()
        {
            // Current settings are saved before the flags are reset, while the old database
            // context is still in effect.
            SaveSettings();
            isZeiterfassungReady = false;
            isInfoBoardReady = false;
            tabAbteilungenRessourcen.isLoaded = false;
            tabSyncServicesEinstellungen.TabReset();
        }

        /// <summary>
        /// Reads the encrypted connection string from the QuavaTor settings file under roaming
        /// AppData and falls back to the Zeiterfassung folder. It returns null when no file exists,
        /// the XML cannot be loaded or reading the element throws.
        /// </summary>
        public string LoadSqlConnection()
        {
            string originalPath = IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor", "SqlConnection.xml");
            bool moveFile = false;

            // ist file nicht in QuavaTor vorhanden dann prfe in Zeiterfassung
            if (!IO.File.Exists(originalPath))
            {
                originalPath = IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "Zeiterfassung", "SqlConnection.xml");

                // istr auch hier nicht da raus,
                if (!IO.File.Exists(originalPath))
                {
                    return null;
                }
                // moveFile records that the connection came from the fallback location.
                moveFile = true;
            }

            XmlElement rootElement = null;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(originalPath);
                rootElement = doc.DocumentElement;
            }
            catch (Exception)
            {
                return null;
            }

            var crypt = new Cryptor();
            string connectionString = null;
            try
            {
                // If no ConnectionString element exists, indexing yields null and InnerText
                // throws, which the catch turns into a null result.
                string tmpConnectionString = rootElement.GetElementsByTagName("ConnectionString")[0].InnerText;
                if (tmpConnectionString != null && tmpConnectionString.Length > 0)
                {
                    // An empty element leaves connectionString null without calling Decrypt.
                    connectionString = crypt.Decrypt(tmpConnectionString);
                }
            }
            catch (Exception)
            {
                System.Console.WriteLine("ERROR: load ConnectionString");
                return null;
            }

            // Speichern in AdwareSuite wenn datei vom ZE genommen wird zb.
            if (moveFile)
            {
                // A connection taken from the fallback file is handed to SaveSqlConnection.
                SaveSqlConnection(connectionString);
            }

            return connectionString;
        }

    }
}
