/*
 * Runs the login tab: it fills the user list, starts a login in one of three ways and then drives
 * the main window through its post-login setup. A user picked from the combo logs in by ID, a
 * typed name logs in by name, and the Windows button logs in with the current account's SID. Each
 * path passes the resulting LoginInfo to ExecuteLogin, which adds the real org unit and client
 * details and stores the info on the main window. It then calls the main window's initialization,
 * shadow-table, theme and background-folder steps in a fixed order. State is shared through the
 * static UserSettings and the MainWindow instance read at construction.
 */
namespace QuavaTor.MWTabs {
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using EvroLor.Common.Core;
    using EvroLor.Common.Exceptions;
    using EvroLor.UserManagement;
    using EvroLor.Utils;
    using EvroLor.Utils.Data.BL;
    using QuavaTor.Businnes;
    using QuavaTor.Themes;
    using Evrolor.Common;
    using Evrolor.Common.Core;
    using Evrolor.Common.Core.Zeiterfassung;
    using Evrolor.Common.WPF;
    using Evrolor.Suite.Core.Services;
    using Evrolor.Zeiterfassung;
    using Evrolor.Zeiterfassung.Data;
    using OrganisationalUnit = Evrolor.Zeiterfassung.Data.OrganisationalUnit;
    using User = Evrolor.Zeiterfassung.Data.User;

    /// <summary>
    /// Interaction logic for TabAnmeldung.xaml
    /// </summary>
    public partial class TabAnmeldung : UserControl {
        /// <summary>
        /// Set by an `as` cast, so it is null when the application's main window is not a
        /// MainWindow. Handlers that use it assume it is set; only DBKonfigurieren_CanExecute tests
        /// it for null.
        /// </summary>
        private MainWindow mainWindow;

        public TabAnmeldung() {
            this.InitializeComponent();
            // Read only once, here. If Application.Current.MainWindow is not yet a MainWindow when
            // this control is constructed, the field stays null for the control's lifetime.
            this.mainWindow = Application.Current.MainWindow as MainWindow;
        }


        /// <summary>
        /// Loads the login users into the combo, sorted by full name. It does nothing in the
        /// designer or while the main window is not connected. DBKonfigurieren_Executed calls it
        /// again after it sets connected to true, so a newly configured database refreshes the
        /// list. Any failure is only written to the console, and the combo keeps its previous
        /// items.
        /// </summary>
        public void NewDBStart_Loaded() {
            if (DesignerProperties.GetIsInDesignMode(this)) {
                return;
            }

            if (!this.mainWindow.connected) {
                return;
            }

            try {
                if (Facade.Instance != null) {
                    var lst = Facade.Instance.GetLoginUsers();
                    // string.Compare with two strings uses the current culture and orders a null
                    // name before any other name, so users without a full name appear first.
                    lst.Sort((u1, u2) => string.Compare(u1.FullName, u2.FullName));
                    this.comboUser.ItemsSource = lst;

                }
            } catch (Exception) {
                Console.WriteLine("ERROR: InitLogin from MainWindow");
            }
        }

        /// <summary>
        /// Enter in the user combo starts a login only when a password has been typed. Nulls are
        /// passed because the click handler never reads sender or e.
        /// </summary>
        private void comboUser_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Enter && pwdPasswordUser.Password.Length > 0) {
                btnUserLogin_Click(null, null);
            }
        }

        /// <summary>
        /// Selecting the whole password on focus lets new typing replace it instead of being
        /// appended. The mouse-capture handler below does the same for clicks.
        /// </summary>
        private void pwdPasswordUser_GotFocus(object sender, RoutedEventArgs e) {
            try {
                pwdPasswordUser.SelectAll();
            } catch (Exception ex) {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Unlike the combo's Enter handler, this one also submits an empty password.
        /// </summary>
        private void pwdPasswordUser_KeyDown(object sender, KeyEventArgs e) {
            try {
                if (e.Key == Key.Enter) {
                    btnUserLogin_Click(null, null);
                }
            } catch (Exception ex) {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Keeps UserSettings.LoginPassword in step with every change to the password box.
        /// </summary>
        private void PwdPasswordUser_PasswordChanged(object sender, RoutedEventArgs e) {
            try {
                UserSettings.LoginPassword = pwdPasswordUser.Password;
            } catch (Exception ex) {
                AppLogManager.Error(ex);
            }
        }

        private void pwdPasswordUser_GotMouseCapture(object sender, MouseEventArgs e) {
            try {
                pwdPasswordUser.SelectAll();
            } catch (Exception ex) {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Press-and-hold reveal: while the button is held, a plain text box showing a copy of the
        /// password takes the password box's place.
        /// </summary>
        private void btnShowPW_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            this.txtPassword.Text = this.pwdPasswordUser.Password;
            this.txtPassword.Visibility = Visibility.Visible;
            this.pwdPasswordUser.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Releasing the button only swaps the visibility back; the password box was never changed,
        /// so it still holds the password.
        /// </summary>
        private void btnShowPW_PreviewMouseUp(object sender, MouseButtonEventArgs e) {
            this.txtPassword.Visibility = Visibility.Collapsed;
            this.pwdPasswordUser.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Logs in with the combo's contents and the password, then hands the result to
        /// ExecuteLogin. Known login failures get their own message, and every failure clears the
        /// password box. The finally block turns off the Windows-login preference and saves
        /// settings after both success and failure. It does not run when Facade.Instance is null,
        /// because that return comes before the try.
        /// </summary>
        public void btnUserLogin_Click(object sender, RoutedEventArgs e) {
            Console.WriteLine("btnUserLogin_Click - START");

            StopUhrStatic.Start();

            if (Facade.Instance == null) {
                MessageBox.Show(SuiteI18N.Res("MsgConnectionFail"));
                return;
            }

            try {
                using (new WaitCursor()) {
                    // No selected item means the text does not match a listed user, so the typed
                    // text is sent as a name for a manual login. Otherwise the selected user's ID
                    // is used for a direct login.
                    if (comboUser.SelectedItem == null) {
                        var akkreditiv = new ManuellLoginAkkreditiv {
                            Name = comboUser.Text,
                            Passwort = pwdPasswordUser.Password
                        };
                        var loginInfo = Facade.Instance.LoginManual(akkreditiv);
                        this.mainWindow.txtStatusMessage.Text = SuiteI18N.Res("LblLoginTextDuringLoad");
                    
                        this.ExecuteLogin(loginInfo);
                    } else {
                        var akkreditiv = new DirektLoginAkkreditiv {
                            ID = ((User)comboUser.SelectedItem).ID,
                            Passwort = pwdPasswordUser.Password
                        };
                        var loginInfo = Facade.Instance.LoginDirect(akkreditiv);
                        this.mainWindow.txtStatusMessage.Text = SuiteI18N.Res("LblLoginTextDuringLoad");
                        
                        this.ExecuteLogin(loginInfo);
                    }
                }
            } catch (UnknownUserException ex) {
                try {
                    // The exception message itself is looked up as a resource key. The inner try
                    // keeps a failing dialog from skipping the password reset and the logging.
                    MessageBox.Show(SuiteI18N.Res(ex.Message), SuiteI18N.Res("MsgFehler"), MessageBoxButton.OK, MessageBoxImage.Warning);
                } catch { }

                this.PassReset();
                AppLogManager.Important(ex.Message);
            } catch (WrongPasswordException ex) {
                try {
                    MessageBox.Show(
                        SuiteI18N.Res("MsgLoginFailPassword"),
                        SuiteI18N.Res("MsgFehler"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                } catch { }

                this.PassReset();
                AppLogManager.Important(ex.Message);
            } catch (Exception ex) {
                try {
                    // Any other failure shows the raw exception message rather than a resource
                    // text.
                    MessageBox.Show(ex.Message, SuiteI18N.Res("MsgFehler"), MessageBoxButton.OK, MessageBoxImage.Warning);
                } catch { }

                this.PassReset();
                AppLogManager.Error(ex);
            } finally {
                using (new WaitCursor()) {
                    UserSettings.LoginAsWindowsUser = false;
                    this.mainWindow.SaveSettings();
                }
            }
        }

        /// <summary>
        /// Logs in with the current Windows account's SID, so no password is sent. The null check
        /// sits inside the try, so the finally block runs even on that early return. It sets
        /// LoginAsWindowsUser to true and saves settings whether the login succeeded or not.
        /// </summary>
        public void btnWindowsLogin_Click(object sender, RoutedEventArgs e) {
            try {
                if (Facade.Instance == null) {
                    MessageBox.Show(SuiteI18N.Res("MsgConnectionFail"));
                    return;
                }

                using (new WaitCursor()) {
                    var ntSid = System.Security.Principal.WindowsIdentity.GetCurrent().User.Value.ToString();
                    var li = Facade.Instance.LoginWithNTSID(ntSid);
                    this.mainWindow.txtStatusMessage.Text = SuiteI18N.Res("LblLoginTextDuringLoad");
                    this.ExecuteLogin(li);
                }
            } catch (UnknownUserException ex) {
                // Each known failure type maps to a fixed resource message here, while the name
                // login shows the exception's own message for an unknown user.
                MessageBox.Show(SuiteI18N.Res("MsgLoginFailUser"));

                this.PassReset();
                AppLogManager.Important(ex.Message);
            } catch (WrongPasswordException ex) {
                MessageBox.Show(SuiteI18N.Res("MsgLoginFailPassword"));

                this.PassReset();
                AppLogManager.Important(ex.Message);
            } catch (UnknownNtsidException ex) {
                MessageBox.Show(SuiteI18N.Res("MsgLoginFail"));

                this.PassReset();
                AppLogManager.Important(ex.Message);
            } catch (Exception ex) {
                MessageBox.Show(SuiteI18N.Res("MsgLoginFail"));

                this.PassReset();
                AppLogManager.Error(ex);
            } finally {
                UserSettings.LoginAsWindowsUser = true;
                this.mainWindow.SaveSettings();
            }
        }

        /// <summary>
        /// Clears only the password. The combo selection or typed name stays, so the user can retry
        /// at once.
        /// </summary>
        private void PassReset() {
            this.pwdPasswordUser.Password = "";
        }

        /// <summary>
        /// Adds details about this machine to the login info: its name, its first IPv4 address, a
        /// three-part client version such as 5.3.12, and fixed device and software types. If the
        /// host has no IPv4 address, ipAddress is null and ToString throws before the version and
        /// type fields are set. ExecuteLogin logs that and continues.
        /// </summary>
        private static void AddClientInfo(LoginInfo li) {
            var ipHostEntry = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
            var ipAddress = ipHostEntry.AddressList.FirstOrDefault(ip => ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
            li.SourceDeviceName = System.Environment.MachineName;
            li.SourceIpaddress = ipAddress.ToString();
            li.ServerVersion = ClientInfo.ClientVersion.ToString(3);
            li.SourceGeretTyp = AppGeretTyp.PC;
            li.SoftwareTyp = AppSoftwareTyp.ZE;
        }

        /// <summary>
        /// Stores version and last-login details through SetUserSettings without a user ID. Only
        /// the first character of the version string is replaced by "5", so "4.7.2" is stored as
        /// "5.7.2". The time uses the sortable "s" format, and the IP comes from AddClientInfo, so
        /// it is missing if that step failed early.
        /// </summary>
        private void SaveLoginInfoToSQL(LoginInfo li) {
            var tmp = VersionUtil.GetVersionMajorMinorBuild(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
            tmp = "5" + tmp.Substring(1);
            Facade.Instance.SetUserSettings(UserSettingsEnum.Version.ToString(), tmp);
            Facade.Instance.SetUserSettings(UserSettingsEnum.LastLoginTime.ToString(), System.DateTime.Now.ToString("s"));
            Facade.Instance.SetUserSettings(UserSettingsEnum.LastLoginIp.ToString(), li.SourceIpaddress);
            Facade.Instance.SetUserSettings(UserSettingsEnum.LastLoginDesk.ToString(), System.Net.Dns.GetHostName());
        }

        /// <summary>
        /// Completes a login after authentication, in an order later steps rely on. It checks the
        /// user, fixes the org unit, adds client info and stores li on the main window. Then it
        /// runs RunAfterLogin, the initial UI setup, the global cache, the shadow-table checks, the
        /// theme, the tabs and the background folder load. A failure in the org-unit step,
        /// RunAfterLogin, fillGlobalCache or the shadow-table block ends the method early. Failures
        /// in the other guarded steps are only logged.
        /// </summary>
        private void ExecuteLogin(LoginInfo li) {
            // The log identity is reset to a placeholder first, so entries from a failed attempt
            // are not tagged with a previous user.
            AppLogManager.UserName = "Vor der Anmeldung ";
            AppLogManager.LoggedId = 0;
            AppLogManager.Info("ExecuteLogin IN");
            // A missing result or a result without a user stops the login here, before
            // mainWindow.li is replaced.
            if (li?.LoggedUser == null) {
                MessageBox.Show(SuiteI18N.Res("MsgLoginFail"));
                return;
            }

            try {
                AppLogManager.UserName = li.LoggedUser.FullName;
                AppLogManager.LoggedId = li.LoggedUser.ID;
                // A user ID of 0 skips the per-user version and timestamp settings and keeps the
                // org unit that came with the login info.
                if (li.LoggedUser.ID != 0) {
                    using (new Evrolor.Common.WPF.WaitCursor()) {
                        Facade.Instance.SetUserSettings(li.LoggedUser.ID, "QuavaTor_Version",
                          System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
                        Facade.Instance.SetUserSettings(li.LoggedUser.ID, "QuavaTor_LastLogIn", System.DateTime.Now.ToString("s"));

                        // Loads the full user record with all five flags false and converts its
                        // OrgUnit into the type used by the login info.
                        var orgUnit = EvroLor.Common.ObjektKonverter.OrganisationalUnit2ZEOrgUnit(((EvroLor.UserManagement.User)Facade.Instance.GetUser(li.LoggedUser.ID, false, false, false, false, false))
                          .OrgUnit);
                        //Fake-OrgUnit durch korrekten OrgUnit ersetzen
                        li.LoggedUser.OrgUnit = orgUnit;
                    }
                }
            } catch (Exception ex) {
                AppLogManager.Error(ex);
                return;
            }

            try {
                AddClientInfo(li);
            } catch (Exception ex) {
                AppLogManager.Error(ex);
            }

            // The login info must be on the main window before RunAfterLogin and the setup calls
            // below, which run on the main window.
            this.mainWindow.li = li;

            try {
                this.SaveLoginInfoToSQL(li);
            } catch (Exception ex) {
                AppLogManager.Error(ex);
            }

            try {
                this.mainWindow.IDInformation.ToolTip = li.LoggedUser.ID;
            } catch (Exception ex) {
                AppLogManager.Error(ex);
            }

            try {
                // If RunAfterLogin returns false or throws, the remaining setup is skipped, but
                // mainWindow.li stays set.
                if (!this.mainWindow.RunAfterLogin()) {
                    return;
                }
            } catch (Exception ex) {
                AppLogManager.Error(ex);
                return;
            }


            // The shadow-table flags default to false and null. If the checks below fail or the
            // table is switched off, the later block neither fills nor asks.
            var bIsShadowTabelleLeer = false;
            var bIsShadowTabelleNichtVoll = false;
            int? iAnzahlMonateAufStatusist0 = null;
            try {
                // An advanced login marks the session as a Windows user and clears the typed
                // credentials, so the next start does not use a user ID.
                if (li.Method == LoginMethod.ADVANCED_LOGIN) {
                    this.mainWindow.bWindowsUser = true;
                    UserSettings.LoginAsWindowsUser = true;
                    this.pwdPasswordUser.Password = "";
                    comboUser.Text = "";
                    UserSettings.LoginWithUserID = false;
                }

                AppLogManager.Info("InitialeSichtbarkeit");
                this.mainWindow.InitialeSichtbarkeit();
                AppLogManager.Info("SetGlobalParameters");
                this.mainWindow.SetGlobalParameters();

                AppLogManager.Info("UserIsLogged");
                this.mainWindow.UserIsLogged();
                this.mainWindow.MenuLogout.IsEnabled = true;
                if (this.mainWindow.loggedUser != null) {
                    this.mainWindow.txtStatusMessage.Text = this.mainWindow.loggedUser.UserFullName;
                } else {
                    this.mainWindow.txtStatusMessage.Text = string.Empty;
                }

                // The DATACACHE value is only logged here; nothing below reads it.
                var globalCaching = Facade.Instance.GetGlobalParameter("DATACACHE", true) == "1";
                AppLogManager.Info("GlobalCache: " + globalCaching.ToString());
                AppLogManager.Info("ShadowTabelle: " + !GlobalCache.Instance.ShadowTabelleIsOFF);
                if (!GlobalCache.Instance.ShadowTabelleIsOFF) {
                    AppLogManager.Info("IsShadowTabelleLeer...");
                    bIsShadowTabelleLeer = Facade.Instance.IsShadowTabelleLeer();
                    AppLogManager.Info(bIsShadowTabelleLeer.ToString());

                    AppLogManager.Info("IsShadowTabelleNichtVoll...");
                    bIsShadowTabelleNichtVoll = Facade.Instance.IsShadowTabelleNichtVoll();
                    AppLogManager.Info(bIsShadowTabelleNichtVoll.ToString());
                    iAnzahlMonateAufStatusist0 = Facade.Instance.ShadowTabelleAnzahlMonateIstLeer();
                }
            } catch (Exception ex) {
                AppLogManager.Error(ex);
            }

            var sText = "";

            // A cache failure ends the login here, so the tabs, theme and background load below
            // never run.
            try {
                this.mainWindow.fillGlobalCache();
            } catch (Exception ex) {
                AppLogManager.Error(ex);
                return;
            }


            this.mainWindow.tabAbteilungenRessourcen.UeberpruefeBearbeitenRecht_Unit();

            this.mainWindow.NeueJahrPruefen(0);

            try {
                // The decision needs the edit right in both branches. A partly filled table with
                // exactly one month at status 0 is filled without asking. Otherwise an empty or
                // partly filled table prompts first, and the empty-table text wins when both flags
                // are true. `==` binds tighter than `&`, so the test is NichtVoll & (count == 1),
                // and a null count compares false. For example, partly filled with count 1 fills
                // silently, while count 3 asks with the partly-filled text.
                if (!GlobalCache.Instance.ShadowTabelleIsOFF) {
                    if (Facade.Instance.GetLoggedUser().HasAuthorisation(UM4Right.ShadowTabelle_Edit.Description())
                        && bIsShadowTabelleNichtVoll & iAnzahlMonateAufStatusist0 == 1) {
                        using (new Evrolor.Common.WPF.WaitCursor()) {
                            AppLogManager.Info("FillLeerShadowMonate START");
                            this.mainWindow.FillLeerShadowMonate();
                        }
                    } else if (Facade.Instance.GetLoggedUser().HasAuthorisation(UM4Right.ShadowTabelle_Edit.Description())
                               && (bIsShadowTabelleLeer | bIsShadowTabelleNichtVoll)) {
                        AppLogManager.Info("HasAuthorisation IN");
                        if (bIsShadowTabelleLeer) {
                            sText = SuiteI18N.Res("DialogGlobaleEinstellungenTab2MsgShadowTabeleIsEmpty");
                        } else if (bIsShadowTabelleNichtVoll) {
                            sText = SuiteI18N.Res("DialogGlobaleEinstellungenTab2MsgForShadowTabele");
                        }

                        if (MessageBox.Show(sText, "Shadow Tabelle", MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                            MessageBoxResult.Yes) {
                            using (new Evrolor.Common.WPF.WaitCursor()) {
                                AppLogManager.Info("FillLeerShadowMonate START");
                                this.mainWindow.FillLeerShadowMonate();
                            }
                        }

                        AppLogManager.Info("HasAuthorisation OUT");
                    }
                }
            } catch (Exception ex) {
                // A shadow-table failure also ends the login, before the theme and the tabs are
                // loaded.
                AppLogManager.Error(ex);
                return;
            }

            try {
                ThemeManager.LoadThemeSQLTabele();
            } catch (Exception ex) {
                AppLogManager.Error(ex);
            }

            AppLogManager.Info("LoadThemeSQLTabele");
            // The theme is read from the user settings. A missing or non-numeric value falls back
            // to Default, and LoadTheme runs only when the value differs from the current theme.
            ThemesEnum theme;
            if (int.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.ThemesEnum), out int themeInt)) {
                theme = (ThemesEnum) themeInt;
            } else {
                theme = ThemesEnum.Default;
            }

            AppLogManager.Info("GetUserSettings");

            if (this.mainWindow.actualTheme != theme) {
                mainWindow.actualTheme = theme;
                mainWindow.LoadTheme();
            }

            // The final main-window steps run only after the cache and the theme are in place.
            mainWindow.SetAllTabs(1);
            mainWindow.CheckSyncService();
            mainWindow.ZEAktivierungInit();

            // A new worker is created on every login, with its handlers attached before
            // RunWorkerAsync. WorkerReportsProgress must be true, or a ReportProgress call from
            // the DoWork handler throws InvalidOperationException.
            mainWindow.bgGetPublicFolders = new BackgroundWorker();
            mainWindow.bgGetPublicFolders.DoWork += mainWindow.bgGetPublicFolders_DoWork;
            mainWindow.bgGetPublicFolders.WorkerReportsProgress = true;
            mainWindow.bgGetPublicFolders.ProgressChanged += mainWindow.bgGetPublicFolders_ProgressChanged;
            mainWindow.bgGetPublicFolders.RunWorkerCompleted += mainWindow.bgGetPublicFolders_RunWorkerCompleted;
            mainWindow.bgGetPublicFolders.RunWorkerAsync();

            // Extended logging counts as enabled only when the EXTENDED_LOG parameter is exactly
            // "1". The result is written through the Extended channel.
            var extendedLog = GlobalParameterManager.GetItem("EXTENDED_LOG", false).value == "1";
            var extendedText = extendedLog ? "Extended log: enabled" : "Extended log: disabled";
            AppLogManager.Extended(extendedText);

            AppLogManager.Info("ExecuteLogin OUT");
        }


        /// <summary>
        /// Maps an aggregate login failure to a message by checking the inner exceptions in a fixed
        /// order, so the first matching type wins. An unknown NT user and any other error show the
        /// same text. Unlike the click handlers, it also switches off auto login and saves
        /// settings.
        /// </summary>
        private void HandleLoginErrors(AggregateException ex) {
            if (ex.InnerExceptions.OfType<UnknownUserException>().Any()) {
                // Unknown user error was one of the inner exceptions
                MessageBox.Show(SuiteI18N.Res("MsgLoginFailUser"));
            } else if (ex.InnerExceptions.OfType<WrongPasswordException>().Any()) {
                // Wrong password error was one of the inner exceptions
                MessageBox.Show(SuiteI18N.Res("MsgLoginFailPassword"));
            } else if (ex.InnerExceptions.OfType<UnknownNtsidException>().Any()) {
                // Unknown NT user error was one of the inner exceptions
                MessageBox.Show(SuiteI18N.Res("MsgLoginFail"));
            } else {
                MessageBox.Show(SuiteI18N.Res("MsgLoginFail"));
            }

            this.pwdPasswordUser.Password = "";
            this.checkAutoLogin.IsChecked = false;
            UserSettings.AutoLogin = false;
            this.mainWindow.SaveSettings();
        }

        #region Control Event Handlers

        /// <summary>
        /// Each time the tab becomes visible, the main window's controls are refreshed. Hiding the
        /// tab changes nothing.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if (DesignerProperties.GetIsInDesignMode(this)) {
                return;
            }

            if ((bool)e.NewValue) {
                this.mainWindow.SetVisualControls();
            }
        }
        private void btnBeenden_Click(object sender, RoutedEventArgs e) {
            this.mainWindow.Close();
        }

        /// <summary>
        /// The configure-database command is available only when the main window and its
        /// masterTabUM exist. If the check throws, CanExecute keeps its default value of false.
        /// </summary>
        private void DBKonfigurieren_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            try {
                e.CanExecute = this.mainWindow != null && this.mainWindow.masterTabUM != null;
            } catch (Exception ex) {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Shows the connection dialog. When it returns true, the new server and database are shown
        /// on both this tab and the main window. The main window is marked connected before
        /// ResetToNewDB and NewDBStart_Loaded, because the latter returns at once when not
        /// connected. The login and license controls are then enabled.
        /// </summary>
        internal void DBKonfigurieren_Executed(object sender, ExecutedRoutedEventArgs e) {
            try {
                var wndConnection = new WndConnection { Owner = Window.GetWindow(this) };
                var result = wndConnection.ShowDialog();
                // ShowDialog returns a nullable bool; both null and false count as cancelled.
                if (result != null && (bool)result) {
                    this.lblNichtKonfiguriert.Visibility = Visibility.Hidden;
                    this.lblKonfiguriert.Visibility = Visibility.Visible;
                    this.lblServer.Text = Facade.Instance.server;
                    this.lblDatenbank.Text = Facade.Instance.datenbank;
                    this.lblVersion.Text = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    this.mainWindow.lblServer.Text = Facade.Instance.server;
                    this.mainWindow.lblDatenbank.Text = Facade.Instance.datenbank;
                    this.mainWindow.tabAbteilungenRessourcen.CurrentStateIsOk = false;

                    this.mainWindow.connected = true;
                    this.mainWindow.ResetToNewDB();
                    this.NewDBStart_Loaded();

                    this.btnUserLogin.IsEnabled = true;
                    this.btnWindowsLogin.IsEnabled = true;
                    this.checkAutoLogin.IsEnabled = true;
                    this.mainWindow.SetVisualControls();

                    this.btnLizenzenHinzufugen.IsEnabled = true;
                } else {
                    // After a cancel, the login controls are disabled only when no server or
                    // database is configured at all. The license button is disabled after every
                    // cancel.
                    if (Facade.Instance.server == null || Facade.Instance.datenbank == null) {
                        this.lblNichtKonfiguriert.Visibility = Visibility.Visible;
                        this.lblKonfiguriert.Visibility = Visibility.Hidden;
                        this.lblServer.Text = "-";
                        this.lblDatenbank.Text = "-";
                        this.mainWindow.lblServer.Text = "-";
                        this.mainWindow.lblDatenbank.Text = "-";
                        this.btnUserLogin.IsEnabled = false;
                        this.btnWindowsLogin.IsEnabled = false;
                        this.checkAutoLogin.IsEnabled = false;
                    }

                    this.btnLizenzenHinzufugen.IsEnabled = false;
                }
            } catch (Exception ex) {
                AppLogManager.Error(ex);
            }
        }

        private void checkAutoLogin_Click(object sender, RoutedEventArgs e) {
            try {
                // IsChecked is a nullable bool, so a null state makes this cast throw, and the
                // exception is only logged.
                UserSettings.AutoLogin = (bool)this.checkAutoLogin.IsChecked;
            } catch (Exception ex) {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Changing the selection clears the password. A selected user's ID is saved for the next
        /// start and turns off the Windows-login preference. When the selection is cleared and auto
        /// login is on, the combo text is filled with the auto-login user's login name instead.
        /// </summary>
        public void ComboUser_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            try {
                this.pwdPasswordUser.Password = "";
                if (this.comboUser.SelectedItem != null) {
                    UserSettings.LoginUserID = (long)((User)this.comboUser.SelectedItem).ID;
                    UserSettings.LoginWithUserID = true;
                    UserSettings.LoginAsWindowsUser = false;
                    this.mainWindow.SaveSettings();
                } else if (UserSettings.AutoLogin) {
                    if (this.mainWindow.autoLoginUser != null) {
                        this.comboUser.Text = this.mainWindow.autoLoginUser.LoginName;
                    }
                }
            } catch (Exception ex) {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Opens the licence window modally, owned by the window that contains this tab, and passes
        /// true to its constructor.
        /// </summary>
        private void btnLizenzenHinzufugen_Click(object sender, RoutedEventArgs e) {
            try {
                var wndLizenzen = new WndLizenzen(true) { Owner = Window.GetWindow(this) };
                wndLizenzen.ShowDialog();
            } catch (Exception ex) {
                AppLogManager.Error(ex);
            }
        }

        #endregion
    }
}
