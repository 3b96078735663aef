/*
 * Replays the program's start against the database fixture by calling the facade methods of each
 * start-up step in their order and asserting on the results. Tests that need an empty database go
 * through OnNewDatabase, which creates it, switches the shared connection to it, runs the steps,
 * then switches back and logs the administrator in again. Other tests work on the shared database
 * and restore, in finally blocks, the login or global parameters they change. F is a short name
 * for the facade singleton. LoginAdmin logs in user 0 with an empty password, which is the session
 * the collection's tests expect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using EvroLor.Common;
using EvroLor.Common.Core;
using EvroLor.Common.Exceptions;
using EvroLor.Utils;
using EvroLor.Utils.ChangeLog;
using EvroLor.Utils.Data;
using EvroLor.Utils.Licence;
using EvroLor.Utils.Property;
using QuavaTor.Businnes;
using QuavaTor.Tests.UserManagement;
using Xunit;
using User = Evrolor.Zeiterfassung.Data.User;

namespace QuavaTor.Tests.Business
{
    /// <summary>
    /// The WPF program's start, from App.OnStartup to the logged-in main window, one test per step:
    /// each makes the Facade calls of that step's handlers in their order (MainWindow.Window_Loaded,
    /// WndConnection/WndNeueDatenbank, TabAnmeldung.btnUserLogin_Click/ExecuteLogin,
    /// MainWindow.RunAfterLogin/UserIsLogged/NeueJahrPruefen/SetAllTabs(1)/ZEAktivierungInit).
    /// </summary>
    [Collection("Database")]
    public class StartPathTests
    {
        /// <summary>
        /// Supplies the server, credentials, database name and connection string of the shared test
        /// database.
        /// </summary>
        private readonly DatabaseFixture db;

        public StartPathTests(DatabaseFixture db)
        {
            this.db = db;
        }

        private static Facade F
        {
            get { return Facade.Instance; }
        }

        /// <summary>
        /// Used in finally blocks after steps that log in someone else, so the collection keeps an
        /// administrator session.
        /// </summary>
        private static void LoginAdmin()
        {
            F.LoginDirect(new DirektLoginAkkreditiv { ID = 0, Passwort = "" });
        }

        /// <summary>
        /// WndConnection.DatenbankErstellen_Executed and WndNeueDatenbank.BtnDBErstellen_Click, then
        /// WndConnection.btnUebernehmen_Click on the new database; the action runs on it, logged in as
        /// the administrator. Back on the test database afterwards.
        /// </summary>
        private void OnNewDatabase(string name, bool demodaten, Action<string> action)
        {
            // Connects to the server alone, because the new database does not exist yet. The
            // demodaten flag chooses a database with or without demo employees.
            Assert.True(F.TestConnectionOnlyServer(db.Server, DatabaseFixture.User, DatabaseFixture.Password));
            Assert.True(F.NeueDatenbankErstellen(db.Server, name, DatabaseFixture.User, DatabaseFixture.Password, demodaten));
            string conn = F.BuildConnectionString(db.Server, name, DatabaseFixture.User, DatabaseFixture.Password, false);
            try
            {
                // The connection is set before the three checks, so they run on the new database,
                // and set again before the action, repeating the windows' order.
                SuiteInstanceManager.NewConnectionString(conn);
                Assert.True(F.TestConnection(conn));
                Assert.True(F.IsUserDbOwner(conn));
                Assert.True(F.TestStoredProc(conn));
                SuiteInstanceManager.NewConnectionString(conn);
                action(conn);
            }
            finally
            {
                // Runs even when the action fails, so the remaining tests are back on the shared
                // database with the administrator logged in.
                SuiteInstanceManager.NewConnectionString(db.ConnectionString);
                LoginAdmin();
            }
        }

        [Fact]
        public void TheConnectionWindowSwitchesToANewDatabaseWhoseLoginListHoldsTheAdministrator()
        {
            // true: the new database gets demo data.
            OnNewDatabase("QuavaTorStart", true, conn =>
            {
                // TabAnmeldung.DBKonfigurieren_Executed and NewDBStart_Loaded.
                Assert.Equal(db.Server, F.server);
                Assert.Equal("QuavaTorStart", F.datenbank);
                Assert.False(SuiteInstanceManager.IsConnEmpty());
                Assert.False(F.um.am.IsNeedShutdownApplication);
                // The demo employees have no password, so only the administrator can log in.
                List<User> combo = F.GetLoginUsers();
                // Exactly one login user, ID 0; comparing arrays checks both the count and the
                // order.
                Assert.Equal(new ulong[] { 0 }, combo.Select(u => u.ID).ToArray());
                Assert.True(F.IsDemoLicens(F.GetActiveAplication()));

                // Window_Loaded and Window_ContentRendered (UpdateCheck, UpdateVersionPruefen):
                // no network update and no newer company version on a new database.
                Assert.False(F.GetGlobalParameter("SUITE_NETWORK_UPDATE").ToBoolOrDefault());
                Assert.False(F.GetGlobalParameter("SUITE_AUTO_UPDATE").ToBoolOrDefault());
                Assert.False(F.GetGlobalParameter(UM4GlobaleEinstellung.GS_ProduktVersion.Description(), true).IsVersionLarger(new Version(1, 0, 0)));

                LoginAdmin();
                // After login, the user list holds three users above ID 0, which are the demo
                // employees.
                Assert.Equal(3, F.GetUserList().Count(u => u.ID > 0));
            });
            // Checked after the helper returns, whose finally block has switched back to the
            // shared database.
            Assert.Equal(db.DatabaseName, F.datenbank);
        }

        [Fact]
        public void TheLoginComboListsTheUsersWithAPasswordWhoLogInByNameOrSelection()
        {
            // One user with a password and one without; only the first may appear in the login
            // combo.
            ulong id = Employees.Create("Anmeldung", "Winter2025");
            ulong ohne = Employees.Create("OhneKennwort");

            // NewDBStart_Loaded
            List<User> combo = F.GetLoginUsers();
            Assert.Contains(combo, u => u.ID == id);
            Assert.Contains(combo, u => u.ID == 0);
            Assert.DoesNotContain(combo, u => u.ID == ohne);
            try
            {
                // btnUserLogin_Click: a typed name, or the selected user.
                Assert.Throws<UnknownUserException>(() => F.LoginManual(new ManuellLoginAkkreditiv { Name = "niemand", Passwort = "x" }));
                // The password check is case-sensitive: the password with a lowercase first letter
                // is refused.
                Assert.Throws<WrongPasswordException>(() => F.LoginDirect(new DirektLoginAkkreditiv { ID = id, Passwort = "winter2025" }));
                // The name lookup, by contrast, accepts the name in lowercase.
                Assert.Equal(id, F.LoginManual(new ManuellLoginAkkreditiv { Name = "anmeldung", Passwort = "Winter2025" }).LoggedUser.ID);
                LoginInfo li = F.LoginDirect(new DirektLoginAkkreditiv { ID = id, Passwort = "Winter2025" });
                Assert.Equal(id, li.LoggedUser.ID);

                // ExecuteLogin and SaveLoginInfoToSQL
                string now = DateTime.Now.ToString("s");
                // These are the values the login stores: program version and last login time in
                // sortable form, read back below for the same ID.
                F.SetUserSettings(li.LoggedUser.ID, "QuavaTor_Version", "5.0.0.0");
                F.SetUserSettings(li.LoggedUser.ID, "QuavaTor_LastLogIn", now);
                // The user's unit is converted to the time-tracking type; the newly created
                // employee sits in unit 0.
                Evrolor.Zeiterfassung.Data.OrganisationalUnit orgUnit = ObjektKonverter.OrganisationalUnit2ZEOrgUnit(((EvroLor.UserManagement.User)F.GetUser(li.LoggedUser.ID, false, false, false, false, false)).OrgUnit);
                Assert.Equal(0, orgUnit.ID);
                // This overload has no user ID, so it writes for the logged-in user, which the
                // read-back without an ID confirms.
                F.SetUserSettings(UserSettingsEnum.LastLoginIp.ToString(), "127.0.0.1");
                Assert.Equal("127.0.0.1", F.GetUserSettings(UserSettingsEnum.LastLoginIp));
                Assert.Equal(now, F.GetUserSettings("QuavaTor_LastLogIn", id));
                Assert.Equal(id, F.GetLoggedUser().ID);

                // btnWindowsLogin_Click
                ulong konto = Employees.Create("Domaene", null, "S-1-5-21-7000-8000-9000-1111");
                // A SID that no account carries throws. The account's own SID logs it in with the
                // ADVANCED_LOGIN method.
                Assert.Throws<UnknownNtsidException>(() => F.LoginWithNTSID("S-1-5-21-7000-8000-9000-2222"));
                li = F.LoginWithNTSID("S-1-5-21-7000-8000-9000-1111");
                Assert.Equal(konto, li.LoggedUser.ID);
                Assert.Equal(LoginMethod.ADVANCED_LOGIN, li.Method);
            }
            finally
            {
                LoginAdmin();
            }
        }

        [Fact]
        public void TheLicenceCheckAfterLoginCountsTheUsersWithCredentialsAndLetsTheDemoRun()
        {
            // LizenzenPruefen
            ProduktList app = F.GetActiveAplication();
            // Counts are taken before and compared after, so the users already on the shared
            // database do not matter.
            int aktiv = F.GetUsedActiveUserCount();
            int passiv = F.GetUsedPassiveUserCount();
            Employees.Create("MitKennwort", "pw");
            Employees.Create("MitKonto", null, "S-1-5-21-7000-8000-9000-4321");
            Employees.Create("Passiv");
            Employees.Create("Ausgeblendet", "pw", null, false);
            // Users with a password or a Windows account count as active, which is 2 of the 4 new
            // ones. The user with neither counts as passive. The fourth, created with false as its
            // last argument, is in neither count.
            Assert.Equal(aktiv + 2, F.GetUsedActiveUserCount());
            Assert.Equal(passiv + 1, F.GetUsedPassiveUserCount());

            // A new database runs in the demo: no licensed users, expiring within 30 days, so the
            // check warns but does not close the program.
            Assert.Equal(0, F.GetActiveUserCount(app));
            Assert.Equal(0, F.GetPassiveUserCount(app));
            DateTime ende = F.GetValidityLimit(app);
            Assert.True(F.IsDemoLicens(app));
            Assert.False(F.GetValidityAlways(app));
            // The demo started before now, so its end lies less than 30 days ahead: start + 30 <
            // now + 30.
            Assert.True(DateTime.Now < ende && DateTime.Now.AddDays(30) > ende);
            Assert.True(DateTime.Now < F.GetDemoValidityLimit(UM4GlobaleEinstellung.Licens_FullSuiteDemoStartDate));

            // RunAfterLogin after a passing check
            string minDate = UM4GlobaleEinstellung.Gs_Min_Date.Description();
            // No minimum date is set on this database.
            Assert.True(string.IsNullOrWhiteSpace(F.GetGlobalParameter(minDate, true)));
            F.SetGlobalSortBy();
            Assert.Equal(LicenseTypes.Demo.Description(), F.GetLicensTyp(app));
            Assert.Equal(LicenseTypes.Demo.Description(), F.GetLicensTyp(ProduktList.UM4));
            Assert.True(F.IsInfoBoardAktiviert());
            Assert.Null(F.GetUserSettings(UserSettingsEnum.IsEntrySuncActivated));
            Assert.Null(F.GetUserSettings(UserSettingsEnum.SynchronizingEntriesInterval));
            Assert.NotNull(F.GetPropertys(PropertyAppType.QuavaTorMainWnd));
            Assert.False(F.IsPersonalAktaAktiviert());
        }

        [Fact]
        public void TheAdministratorHoldsEveryRightTheMainWindowAsksForAndTheCachesFill()
        {
            // SetGlobalParameters, UserIsLogged/setLoggedUserRights/CheckLoggedUserUIRights
            Assert.Null(F.GetGlobalParameter(UM4GlobaleEinstellung.GlobalSchichtenAktiv.Description(), true));
            AbsenceUser logged = F.GetLoggedUser();
            Assert.Equal(0UL, logged.ID);
            // The failure message is the right's name, so a failing loop says which right is
            // missing.
            foreach (UM4Right recht in new[] { UM4Right.ADMINISTRATE_USERS, UM4Right.ADMINISTRATE_ENTRYTYPES, UM4Right.ADMINISTRATE_PROJECTS,
                UM4Right.ADMINISTRATE_DATE_LISTS, UM4Right.ADMINISTRATE_GLOBALLOGICALUNIT, UM4Right.ZE_VIEW_ALLSTAFF_ADMINISTRATE_ORGUNIT,
                UM4Right.PRINT_REPORTS, UM4Right.PLANUNG_REPORTS, UM4Right.ADMINISTRATE_LICENCES, UM4Right.FILTER_USING, UM4Right.CARDID_ADD,
                UM4Right.GSSchreiben })
            {
                Assert.True(F.HatRecht(recht), recht.ToString());
            }
            Assert.True(F.Hat_ZE_Recht("ZE_MONATABSCHLUSS_CANN"));
            Assert.Null(F.GetUserSettings(logged.ID, UserSettingsEnum.ErsteDialog));
            Assert.True(logged.HasAuthorisation(UM4Right.AusgeblendeteMitarbeiterAnzeigen.Description()));

            // ExecuteLogin: fillGlobalCache
            Assert.Null(F.GetGlobalParameter("DATACACHE", true));
            ulong id = Employees.Create("ImCache", "pw");
            // GetGlobalCache and then FillGlobalCache, in the login's order, so the new employee
            // appears in the cached employee list.
            F.GetGlobalCache();
            F.FillGlobalCache();
            Assert.Contains(GlobalCache.Instance.mitarbeiter, m => m.ID == id);
            // The administrator leads no unit, so the cached list holds no ID other than 0.
            Assert.DoesNotContain(GlobalCache.Instance.LoggedUserIsLeaderInUnitIds, u => u != 0);

            // A user without rights gets none of them.
            ulong ohne = Employees.Create("OhneRechte", "pw");
            try
            {
                // Logs in the user without rights; the finally block restores the administrator.
                F.LoginDirect(new DirektLoginAkkreditiv { ID = ohne, Passwort = "pw" });
                Assert.False(F.HatRecht(UM4Right.ADMINISTRATE_USERS));
                Assert.False(F.HatRecht(UM4Right.GSSchreiben));
                Assert.False(F.GetLoggedUser().HasAuthorisation(UM4Right.AusgeblendeteMitarbeiterAnzeigen.Description()));
            }
            finally
            {
                LoginAdmin();
            }
        }

        [Fact]
        public void OnANewDatabaseTheAdministratorIsOfferedTheEmptyShadowTableAndItFills()
        {
            // false: this database is created without demo data.
            OnNewDatabase("QuavaTorStartSchatten", false, conn =>
            {
                LoginAdmin();
                Employees.Create("Schatten", "pw");

                // ExecuteLogin
                Assert.False(GlobalCache.Instance.ShadowTabelleIsOFF);
                // The shadow table is not switched off but is empty, which is the state in which
                // the administrator is offered to fill it.
                Assert.True(F.IsShadowTabelleLeer());
                Assert.False(F.IsShadowTabelleNichtVoll());
                Assert.Null(F.ShadowTabelleAnzahlMonateIstLeer());
                F.GetGlobalCache();
                F.FillGlobalCache();
                Assert.True(F.GetLoggedUser().HasAuthorisation(UM4Right.ShadowTabelle_Edit.Description()));

                // Answered Yes: FillLeerShadowMonate, WndProgress All_ShadowTableUpdate; the
                // progress window closed at once leaves the table empty and unfilled.
                var worker = new System.ComponentModel.BackgroundWorker { WorkerReportsProgress = true };
                // The worker reports progress, and the text map holds the progress message key
                // with a plain {0} format.
                StringHashMap texte = new StringHashMap();
                texte.Add("ProgressMsgHistorischeArbeitMitarbeiterWerdenBerechnet", "{0}");
                // The cancel flag is passed by reference already set, so the fill stops before
                // writing anything.
                bool abbrechen = true;
                F.FillWorkDaysShadowTable(ref abbrechen, worker, texte);
                Assert.False(GlobalCache.Instance.IsShadowTabelleAktiviert);
                Assert.True(F.IsShadowTabelleLeer());

                // With the flag cleared, the overload without worker and texts fills the table
                // completely and switches it on.
                abbrechen = false;
                F.FillWorkDaysShadowTable(ref abbrechen);
                Assert.True(GlobalCache.Instance.IsShadowTabelleAktiviert);
                Assert.False(F.IsShadowTabelleLeer());
                Assert.False(F.IsShadowTabelleNichtVoll());
            });
        }

        [Fact]
        public void TheNewYearCheckBacksUpTheLeaveAndCreatesTheVacationYear()
        {
            // A new visible employee who has no vacation year for the current year yet.
            ulong id = Employees.Create("NeuesJahr", "pw");
            string key = UM4GlobaleEinstellung.GS_ErstellungNeuesJahr.Description();
            // The current year is used, so the creation year stored on the shared database must be
            // below it for the check to go ahead.
            int jahr = DateTime.Now.Year;
            // The old value is restored in finally; null is written back as an empty string.
            string vorher = F.GetGlobalParameter(key, true);
            try
            {
                // NeueJahrPruefen(0)
                int alteJahr;
                if (!int.TryParse(F.GetGlobalParameter(key, true), out alteJahr))
                {
                    alteJahr = 0;
                }
                // The check proceeds only for a year after the last created one; a missing
                // parameter parses to 0 and passes.
                Assert.True(alteJahr < jahr);
                // Writing global settings needs GSSchreiben, which the administrator holds.
                Assert.True(F.HatRecht(UM4Right.GSSchreiben));
                string reason = "Backup vor der Erstellung des neuen Jahres (" + jahr + ")";
                Assert.True(F.CreateAnnualLeaveBackup(reason));
                // The backup list must hold an entry with this comment created by user 0.
                Assert.Contains(F.GetAllAnnualLeaveBackupItems(), b => b.comment == reason && b.createdUserID == 0);

                // WndProgress, NeuesJahrErstellen
                List<Mitarbeiter> mitarbeiter = F.GetAllMitarbeiters().FindAll(m => m.AbsUser.AppVisible);
                Assert.Contains(mitarbeiter, m => m.ID == id);
                Assert.False(F.IsYearExist(id, jahr));
                foreach (Mitarbeiter user in mitarbeiter)
                {
                    // With no year ever created, each user's calculated leave is also stored as
                    // the year-0 value.
                    if (alteJahr == 0)
                    {
                        F.SetAnnualLeave(user.ID, 0, F.GetCalculatedAnnualLeave(user.ID, jahr), false);
                    }
                    // Users who enter after the year or retire before it are skipped, for example
                    // someone whose entry date lies in the following year.
                    if ((user.EntryDate.HasValue && user.EntryDate.Value.Year > jahr) || (user.RetirementDate.HasValue && user.RetirementDate.Value.Year < jahr))
                    {
                        continue;
                    }
                    // Only missing years are created, so other employees' existing years keep
                    // their values.
                    if (!F.IsYearExist(user.ID, jahr))
                    {
                        F.SetAnnualLeave(user.ID, jahr, F.GetCalculatedAnnualLeave(user.ID, jahr), false);
                        F.UpdateCarriedLeaveForUser(user.ID, jahr);
                    }
                }
                Assert.True(F.IsYearExist(id, jahr));

                // The year is recorded after the loop; a later check for the same year then fails
                // the alteJahr < jahr condition and creates nothing.
                F.SetGlobalParameter(key, jahr.ToString());
                string text = "Automatische Erstellung des neuen Jahres " + jahr + " durch " + F.GetLoggedUser().UserFullName;
                // The change log entry carries the logged user's ID and the machine name, and it
                // is found again below by its comment text.
                F.SaveChangeLog(new ChangeLog(ChangeLogTyp.User, ChangeLogProperty.SystemSetting, jahr, F.GetLoggedUser().ID, Environment.MachineName, "",
                    ChangeLogSubTyp.Info, null, ChangeLogApp.QuavaTor, text));
                Assert.Equal(jahr.ToString(), F.GetGlobalParameter(key, true));
                Assert.Contains(F.GetChangeLogs(ChangeLogTyp.User, ChangeLogSubTyp.Info, ChangeLogProperty.SystemSetting), l => l.Comment == text);
            }
            finally
            {
                F.SetGlobalParameter(key, vorher ?? "");
            }
        }

        [Fact]
        public void TheThemeTableIsRebuiltAndItsColoursReadBack()
        {
            // ThemeManager.LoadThemeSQLTabele, then GetTheme for a stored theme (Green = 1).
            if (F.NummberOfRecords() > 0)
            {
                F.ClearAll();
            }
            Assert.Equal(0, F.NummberOfRecords());
            // Each call adds one record: two rows for theme 1 and one for theme 2, so the count is
            // 3.
            Assert.True(F.SetThemeColor(1, "AllPanelsTop", "#FF7FB069"));
            Assert.True(F.SetThemeColor(1, "AllPanelsBottom", "#FF2E5E1E"));
            Assert.True(F.SetThemeColor(2, "AllPanelsTop", "#FFE0A0C0"));
            Assert.Equal(3, F.NummberOfRecords());

            // No theme has been chosen in the user settings.
            Assert.Null(F.GetUserSettings(UserSettingsEnum.ThemesEnum));
            Assert.Equal("#FF7FB069", F.GetThemeColor(1, "AllPanelsTop"));
            Assert.Equal("#FFE0A0C0", F.GetThemeColor(2, "AllPanelsTop"));
            // A key not stored for this theme gives an empty result, not the colour another theme
            // holds under that key.
            Assert.True(string.IsNullOrWhiteSpace(F.GetThemeColor(2, "AllPanelsBottom")));
            Assert.Null(F.GetUserSettings("ColorFlexGridPanels_Green"));

            // Cleared again, so the shared database keeps no theme rows.
            F.ClearAll();
            Assert.Equal(0, F.NummberOfRecords());
        }

        [Fact]
        public void TheCustomerLogoFileIsTakenIntoTheDatabaseAndShownFromThere()
        {
            // The file gets a .png extension; its bytes are compared byte for byte with the logo
            // read from the database.
            byte[] bild = { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
            string datei = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(datei, bild);
            string pfad = UM4GlobaleEinstellung.Kundenlogo_Pfad.Description();
            try
            {
                F.SetGlobalParameter(pfad, datei);

                // SetAllTabs(1): TransitionToKundenLogo (a png is taken as it is) ...
                Assert.False(ulong.TryParse(F.GetGlobalParameter(UM4GlobaleEinstellung.APPLICATION_CUSTOMERLOGO_CONVERTET_VERSION.Description(), true), out ulong _));
                Assert.NotEqual("0", F.GetGlobalParameter(UM4GlobaleEinstellung.Kundenlogo.Description(), true));
                string logoPath = F.GetGlobalParameter(pfad, true);
                Assert.True(File.Exists(logoPath));
                // The logo bytes are read from the configured path and saved into the database.
                F.KundenLogoSpeichern(new LargeData { data = FileUtil.ImageToBytes(logoPath) });

                // ... and SetKundenLogo, SetCommonLogo
                Assert.NotEqual("1", F.GetGlobalParameter(UM4GlobaleEinstellung.KundenlogoDateisystem.Description(), true));
                // The logo comes back from the database with exactly the file's bytes.
                Assert.Equal(bild, F.ErmittleKundenLogo().data);
            }
            finally
            {
                // The path setting is cleared and the temp file removed; the logo stored in the
                // database stays.
                F.SetGlobalParameter(pfad, "");
                File.Delete(datei);
            }
        }

        /// <summary>
        /// Own time-tracking settings of a login user (not inherited from its unit).
        /// </summary>
        private static ulong LoginUserMitEigenenEinstellungen(string name, bool zeAktiv, DateTimeOffset? seit)
        {
            ulong id = Employees.Create(name, "pw");
            // Time tracking on or off and its start date are stored as the user's own settings; an
            // off flag or a missing date is what the activation below replaces.
            MitarbeiterEinstellungen me = new MitarbeiterEinstellungen
            {
                SwitchAlgemeinEinstellungen = false,
                ZeiterfassungAktiv = zeAktiv,
                ZeiterfassungAktivSeit = seit
            };
            Assert.True(F.MitarbeiterEinstellungenSpeichern(me, F.GetMitarbeiter(id, true)));
            return id;
        }

        [Fact]
        public void TimeTrackingSwitchedOnForTheCompanyReachesTheLoginUsersWithOwnSettingsOnce()
        {
            // true: the new database gets demo data.
            OnNewDatabase("QuavaTorStartZE", true, conn =>
            {
                // ExecuteLogin
                LoginAdmin();
                F.FillGlobalCache();
                // The user's own start date, a year before the company's, must survive the
                // activation below.
                DateTimeOffset eigenesDatum = new DateTimeOffset(new DateTime(2023, 1, 1));
                ulong aus = LoginUserMitEigenenEinstellungen("Ohne", false, null);
                ulong eigen = LoginUserMitEigenenEinstellungen("Eigen", true, eigenesDatum);
                AbsenceUser eigenUser = F.GetUser(eigen, false, false, false, false, true);
                // One 480-minute Monday, which is the target time the fix below writes onto the
                // absence entry.
                eigenUser.WorkDays = new WorkDayList { new WorkDay(WorkWeekDay.Monday, 480) };
                EvroLor.CommonDatabase.WorkDaysDB.SetUserWorkDays(eigenUser);
                // An approved time-off-days absence on a Monday, still with 0 overtime minutes.
                ulong abbau = QuavaTor.Tests.Absences.Staff.Book(eigen, "ZE_MOD_ABSENCE_DAYS", new DateTime(2024, 3, 4), new DateTime(2024, 3, 4), "APPROVAL");

                // The global settings window switches time tracking on for the company.
                DateTimeOffset seit = new DateTimeOffset(new DateTime(2024, 1, 1));
                GlobaleEinstellungen global = (GlobaleEinstellungen)F.ErmittleStandardEinstellungen(KontextTyp.Global);
                global.ZeiterfassungAktiv = true;
                global.ZeiterfassungAktivSeit = seit;
                Assert.True(F.GlobaleEinstellungenSpeichern(global));
                // The cache is reset so it reads the saved settings and reports time tracking as
                // active.
                SuiteInstanceManager.ResetGlobalCache();
                Assert.True(GlobalCache.Instance.zeAktiv);

                // RunAfterLogin: FreizeitausgleichBugFix, once per database.
                string bugFix = UM4GlobaleEinstellung.FreizeitausgleichBugFix.Description();
                Assert.Equal(0, F.GetCalendarEntryByID(abbau).OverTimeMinutes);
                Assert.NotEqual("1", F.GetGlobalParameter(bugFix, true));
                DateTime start = new DateTime(2023, 1, 1);
                foreach (AbsenceUser user in F.GetUserList())
                {
                    // Users retired on or before the start date of the fix are left out.
                    if (user.RetirementDate <= start)
                    {
                        continue;
                    }
                    // The range begins at the user's first month that is not yet closed, but never
                    // before the fix's start: an earlier open month is raised to that start.
                    DateTimeOffset startZeit = DateTimeUtil.OffsetKCorrection(F.FindeErstenNichtAbgeschlossenenMonatStandardkonto(user.ID));
                    if (startZeit < start)
                    {
                        startZeit = start;
                    }
                    foreach (CalendarEntry entry in F.GetCalendarEntriesOfUser(user.ID, startZeit.DateTime, new DateTime(2200, 1, 1), true, true, false))
                    {
                        if (entry.Type.IsZeAbsenceDays && !entry.IsDeleted)
                        {
                            // Each non-deleted time-off-days entry gets the user's target time for
                            // its day as overtime minutes, which is 480 for the Monday entry
                            // booked above.
                            F.SetOverTimeMinutes(entry.ID, (int)F.GetSollArbeitsZeit(user.ID, entry.EntryStart, true).TotalMinutes);
                        }
                    }
                }
                // Marks the fix as done, so it runs once per database.
                F.SetGlobalParameter(bugFix, "1");
                Assert.Equal(480, F.GetCalendarEntryByID(abbau).OverTimeMinutes);

                // ZEAktivierungInit: users whose own settings have no active time tracking get the
                // company's; the others keep theirs.
                Assert.True(F.IsZeiterfassungAktiviert());
                string key = UM4GlobaleEinstellung.ZEAktivierung_ausgeführt.Description();
                // The activation has not yet run on this new database.
                Assert.NotEqual("1", F.GetGlobalParameter(key, true));
                List<User> loginUsers = F.GetLoginUsers();
                Assert.Contains(loginUsers, u => u.ID == aus);
                foreach (User x in loginUsers)
                {
                    Mitarbeiter ma = new Mitarbeiter(x);
                    MitarbeiterEinstellungen einstellungen = F.ErmittleMitarbeiterEinstellungen(ma.ID);
                    // Only users whose own settings are off or have no start date take the
                    // company's values; the user with its own start date keeps it.
                    if (!einstellungen.ZeiterfassungAktiv || !einstellungen.ZeiterfassungAktivSeit.HasValue)
                    {
                        einstellungen.ZeiterfassungAktiv = GlobalCache.Instance.GlobaleEinstellungen.ZeiterfassungAktiv;
                        einstellungen.ZeiterfassungAktivSeit = GlobalCache.Instance.GlobaleEinstellungen.ZeiterfassungAktivSeit;
                    }
                    // Every login user is saved, whether its settings changed or not.
                    Assert.True(F.MitarbeiterEinstellungenSpeichern(einstellungen, ma));
                }
                // Marks the activation as done.
                F.SetGlobalParameter(key, "1");

                Assert.True(F.ErmittleMitarbeiterEinstellungen(aus).ZeiterfassungAktiv);
                Assert.Equal(seit, F.ErmittleMitarbeiterEinstellungen(aus).ZeiterfassungAktivSeit);
                Assert.Equal(eigenesDatum, F.ErmittleMitarbeiterEinstellungen(eigen).ZeiterfassungAktivSeit);
                Assert.Equal("1", F.GetGlobalParameter(key, true));
            });
        }
    }
}
