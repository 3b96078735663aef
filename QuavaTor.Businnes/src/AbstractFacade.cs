using System;

using System.Collections.Generic;
using System.Collections.ObjectModel;               // ObservableCollection<T>
using System.Diagnostics;
using System.Security.Principal;

using EvroLor.AbsenceManagement;
using EvroLor.CommonDatabase;
using EvroLor.Common.Exceptions;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;

using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Zeiterfassung.Data;

using QuavaTor.Businnes.Service;

using QuavaTor.Common;
using OrganisationalUnit = EvroLor.UserManagement.OrganisationalUnit;
using QuavaTor.Common.Interface;

namespace QuavaTor.Businnes
{
    public abstract class AbstractFacade : IFacade
    {

        #region GlobalService
        public void CacheUpdate_Mitarbeiter(ulong userId)
        {
            GlobalService.CacheUpdate_Mitarbeiter(userId);
        }
        public void CacheUpdate_Unit(int unitId)
        {
            GlobalService.CacheUpdate_Unit(unitId);
        }
        public void CacheUpdate_Globale()
        {
            GlobalService.CacheUpdate_Globale();
        }
        #endregion GlobalService
        #region EinstellungenServices
        public void SetAMLanguage(int lcid)
        {
            EinstellungenService.SetAMLanguage(lcid);
        }
        #endregion EinstellungenService
        #region LoginService
        /// <summary>
        /// Method is invoked when 'Standard' Login is performed.
        /// </summary>
        /// <param name="loginData">Passing in the ManuellLoginAkkreditiv with login name and password</param>
        /// <returns>Returns a new LoginInfo object with all needed data or null if login was not succesful.</returns>
        /// <exception cref="WrongPasswordException">Bei Passwortfehler wird eine WrongPasswordException geworfen.</exception>
        /// <exception cref="UnknownUserException">Bei falschem Login wird eine UnknownUserException geworfen.</exception>
        public LoginInfo LoginManual(EvroLor.Common.Core.ManuellLoginAkkreditiv loginData)
        {
            AppLogManager.Info("LoginManual IN", LogAppModul.SERVERFACADE);

            System.Security.Principal.WindowsIdentity adAccount = null;
            LoginInfo returnInfo = null;
            try
            {
                

                ulong id = MitarbeiterService.GetUserIDByLoginName(loginData.Name);

                string extendMess = string.Empty;
                if (!LoginService.AuthenticateUser(id, loginData.Passwort, ref extendMess))
                {
                    throw new WrongPasswordException("", null);
                }

                // Logininformationen an den Client
                // zurückliefern
                // --------------------------------------------------------
                returnInfo = new LoginInfo();
                returnInfo.Method = LoginMethod.STANDARD_LOGIN;
                returnInfo.LoggedUser = new Evrolor.Zeiterfassung.Data.User(
                    SingletoneUM.Instance.am.LoggedUser.ID,
                    SingletoneUM.Instance.am.LoggedUser.SurName,
                    SingletoneUM.Instance.am.LoggedUser.FirstName);

                SuiteInstanceManager.NewLogin();
            }
            catch (UnknownUserException e)
            {
                // Ist der Benutzer ein AD-Nutzer?
                adAccount = ActiveDirectoryUtil.PerformAdLogin(loginData.Name, loginData.Passwort);

                if (adAccount != null)
                {
                    // Das AD-Login hat geklappt.
                    // Anmeldung über die SID des AD-Kontos durchführen.
                    string textSID = adAccount.User.Value.ToString();
                    return Facade.Instance.LoginWithNTSID(textSID);
                }
                else
                {
                    throw e;
                }


            }
            catch (WrongPasswordException e)
            {
                throw e;
            }
            catch
            {
                throw;
            }

            AppLogManager.Info("LoginManual OUT", LogAppModul.SERVERFACADE);

            return returnInfo;
        }

        /// <summary>
        /// Direct Login with ID and Password
        /// </summary>
        /// <param name="idPassword"></param>
        /// <returns>Returns a new LoginInfo object with all needed data or null if login was not succesful.</returns>
        /// <exception cref="WrongPasswordException">Bei Passwortfehler wird eine WrongPasswordException geworfen.</exception>
        public LoginInfo LoginDirect(EvroLor.Common.Core.DirektLoginAkkreditiv idPassword)
        {
            ulong id = idPassword.ID;

            // Versuch den Zeiterfassungsbenutzer anzumelden
            // -----------------------------------------------
            string extendMess = string.Empty;
            if (!LoginService.AuthenticateUser(id, idPassword.Passwort, ref extendMess))
            {
                throw new WrongPasswordException("", null);
            }

            // Logininformationen an den Client
            // zurückliefern
            // --------------------------------------------------------
            LoginInfo returnInfo = new Evrolor.Zeiterfassung.Data.LoginInfo();
            returnInfo.Method = LoginMethod.STANDARD_LOGIN;
            returnInfo.LoggedUser = new Evrolor.Zeiterfassung.Data.User(
                SingletoneUM.Instance.am.LoggedUser.ID,
                SingletoneUM.Instance.am.LoggedUser.SurName,
                SingletoneUM.Instance.am.LoggedUser.FirstName);

            SuiteInstanceManager.NewLogin();

            return returnInfo;

        }

        /// <summary>
        /// Direct Login with NTSID
        /// </summary>
        /// <param name="ntsid"></param>
        /// <returns>Returns a new LoginInfo object with all needed data or null if login was not succesful.</returns>
        /// <exception cref="UnknownNtsidException">Bei falschem Login wird eine UnknownNtsidException geworfen.</exception>
        public LoginInfo LoginWithNTSID(string ntsid)
        {
            LoginInfo returnInfo = null;
            string extendMess = string.Empty;

            SecurityIdentifier sid;
            try
            {
                sid = new SecurityIdentifier(ntsid);
            }
            catch (Exception e)
            {
                throw new UnknownNtsidException("Invalid NTSID (" + ntsid + ")", e);
            }
            if (!SingletoneUM.Instance.am.AuthenticateUserOverWinID(sid, ref extendMess, false))
            {
                throw new UnknownNtsidException(extendMess);
            }

            returnInfo = new LoginInfo();
            returnInfo.Method = LoginMethod.ADVANCED_LOGIN;
            returnInfo.LoggedUser = MitarbeiterService.GetEingeloggtenUser();

            SuiteInstanceManager.NewLogin();
            return returnInfo;
        }
        public void AdminLoginNameAktivieren()
        {
            LoginService.AdminLoginNameAktivieren();
        }
        public string GetUM4Password(long userID)
        {
            return SingletoneUM.Instance.am.GetUserPassword(new EvroLor.UserManagement.User { ID = (ulong)userID });
        }

        #endregion LoginService
        // #######################################################################
        #region MitarbeiterService
        public void SetUserSettings(ulong id, string key, string value)
        {
            MitarbeiterService.SetUserSettings(id, key, value);
        }
        public void SetUserSettings(string key, string value)
        {
            MitarbeiterService.SetUserSettings(MitarbeiterService.GetLoggedUser().ID, key, value);
        }

        /// <summary>
        /// Benutzer für Login ermitteln
        /// </summary>
        /// <returns></returns>
        public List<global::Evrolor.Zeiterfassung.Data.User> GetLoginUsers()
        {
            return MitarbeiterService.GetLoginUsers();
        }

        /// <summary>
        /// Alias des Mitarbeiter mit der ID suchen
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public Mitarbeiter GetAlias(ulong userId, int unitId)
        {
            return MitarbeiterService.GetAlias(userId, unitId);
        }


        /// <summary>
        /// Mitarbeiter mit der ID suchen
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Mitarbeiter GetMitarbeiter(ulong id, bool refresh = false, bool withoutCache = false, bool isNullOk = false)
        {
            return MitarbeiterService.GetMitarbeiter(id, refresh, withoutCache, isNullOk);
        }
        public void RefreshCacheForMitarbeiterInAbteilung(int unitId)
        {
            MitarbeiterService.RefreshCacheForMitarbeiterInAbteilung(unitId);
        }

        public bool TestConnection(string connection)
        {
            return DatabaseService.TestConnection(connection);
        }

        /// <summary>
        /// erstellt eine neue Datenbank für die Suite.
        /// </summary>
        /// <param name="sqlServer">Name des SQLServers (kann auch eine IP sein)</param>
        /// <param name="datenbank">Name des Datenbank</param>
        /// <param name="userName">Name des Benutzer</param>
        /// <param name="userPasswort">Passwort des Benutzers</param>
        /// <param name="demodatenInstallieren">Wenn bereits Datenbank Name existiert: true - lösche alte Datenbank und installiere neu, false - ja, wenn keine Datenbank existiert</param>
        /// <returns></returns>
        public bool NeueDatenbankErstellen(string sqlServer, string datenbank, string userName, string userPasswort, bool demodatenInstallieren)
        {
            return DatabaseService.NeueDatenbankErstellen(sqlServer, datenbank, userName, userPasswort, demodatenInstallieren);
        }

        public string BuildConnectionString(string server, string database, string user, string password, bool checkAuthentication = false)
        {
            return DatabaseService.BuildConnectionString(server, database, user, password, checkAuthentication);
        }

        public bool TestConnectionOnlyServer(string server, string user, string password)
        {
            return DatabaseService.TestConnectionOnlyServer(server, user, password);
        }
        // prueft ob User db_owner-Datenbankrechte hat.
        public bool IsUserDbOwner(string connection)
        {
            return DatabaseService.IsUserDbOwner(connection);
        }
        // Setzt User das db_owner für die DB
        public void SetDbOwnerSA(string connection)
        {
            DatabaseService.SetDbOwnerSA(connection);
        }

        public bool? TestStoredProc(string connection)
        {
            return DatabaseService.TestStoredProc(connection);
        }
        #endregion MitarbeiterService
        // #######################################################################
        #region AbteilungService

        /// <summary>
        /// Organisationseinheit mit der ID suchen
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public AbsenceOrganisationalUnit GetAbteilung(int id)
        {
            return AbteilungService.GetAbteilung(id);
        }
        public OrganisationalUnit GetUnitsWithCache(int userId)
        {
            return AbteilungService.GetOrhUnitWithCache(userId);
        }

        /// <summary>
        /// Gibt die Pflege-ID des Benutzers zurück
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public int GetMaintUnitIdOfUser(ulong userId)
        {
            return AbteilungService.GetMaintUnitIdOfUser(userId);
        }

        /// <summary>
        /// ändert den Text des angegebenen Schlüssels in der ausgewählten Sprache
        /// </summary>
        /// <param name="key">Schlüssel der zu ändernden Zeile</param>
        /// <param name="language">Sprache (wie zlUserInterfaceText, begin Bezeichnung der Spalte muss vorangestellt ist (zz. nur dt, pl, en, fr))</param>
        /// <param name="newLabel">Neuer Wert</param>
        public void setChangesLabel(string key, string language, string newLabel)
        {
            DatabaseService.setChangesLabel(key, language, newLabel);
        }

        /// <summary>
        /// Die Methode liefert die vom Benutzer einer Orgeinheit zugewiesenen Rechte zurückliefert.
        /// Wurde ihm in der aktiven Einheit nichts zugewiesen, so wird hoch vererbt.
        /// Diese Methode wird nur beim Start benutzt für TreeDaten
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public List<AuthorisationVM> GetAuthorisationWithInheritance(int unitId)
        {
            return AbteilungService.GetAuthorisationWithInheritance(unitId);
        }

        /// <summary>
        /// Liste mit Rechten der Org. unitId zurückliefern
        /// Wird für die Anzeige verwendet
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public ObservableCollection<global::Evrolor.Common.AuthorisationVM> GetRightsList(int unitId)
        {
            return AbteilungService.GetRightsList(unitId);
        }

        /// <summary>
        /// Liste mit Rechten des Benutzers userId zurückliefern
        /// Wird für die Anzeige verwendet
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public ObservableCollection<AuthorisationVM> GetRightsListUser(ulong userId)
        {
            return MitarbeiterService.GetRightsListUser(userId);
        }




        public OrganisationalUnitList GetAuthOrgUnits(bool fromCache = true)
        {
            return AbteilungService.GetAuthOrgUnits(fromCache);
        }



        public List<AbsenceUser> GetUserListOnlyInOrgUnitWithAlias(OrganisationalUnit orgUnit)
        {
            return AbteilungService.GetUserListOnlyInOrgUnitWithAlias(orgUnit);
        }

        public List<AbsenceUser> GetUserListOnlyInOrgUnit(OrganisationalUnit orgUnit)
        {
            return AbteilungService.GetUserListOnlyInOrgUnit(orgUnit);
        }

        public void LoadAuthOrgUnits()
        {
            AbteilungService.LoadAbteilungsBaum();
        }

        public int GetParentOrganisationalUnitID(int OrgUnitId)
        {
            return AbteilungService.GetParentOrganisationalUnitID(OrgUnitId);
        }

        /// <summary>
        /// Gibt eine Liste von Mitarbeitern inkl. Einstellungen eine Abteilung zurück.
        /// </summary>
        /// <param name="abteilungId"></param>
        /// <returns></returns>
        public List<Evrolor.Zeiterfassung.Data.Mitarbeiter> GetMitarbeiterListeMitEinstelungen(int abteilungId, bool fromCache = true)
        {
            return MitarbeiterService.GetMitarbeiterListeMitEinstelungen(abteilungId, fromCache);
        }

        /// <summary>
        /// Gibt eine Liste von Mitarbeitern einer Abteilung zurück.
        /// </summary>
        /// <param name="abteilungId"></param>
        /// <returns></returns>
        public List<Evrolor.Zeiterfassung.Data.Mitarbeiter> GetMitarbeiterListe(int abteilungId, bool fromCache = true)
        {
            return MitarbeiterService.GetMitarbeiterListe(abteilungId, fromCache);
        }

        public ObservableCollection<UserLevelAssignmentVM> GetLeadersUserForOrgUnit(int orgUnitId, bool withUnitNames = true)
        {
            return AbteilungService.GetLeadersUserForOrgUnit(orgUnitId, withUnitNames);

        }

        public ObservableCollection<UserLevelAssignmentVM> GetAssistantsUserForOrgUnit(int orgUnitId, bool withUnitNames = true)
        {
            return AbteilungService.GetAssistantsUserForOrgUnit(orgUnitId, withUnitNames);
        }

        public ObservableCollection<ExtendedNotificationRuleVM> GetExtendedNotificationList(int unitID)
        {
            return AbteilungService.GetExtendedNotificationList(unitID);
        }

        public GlobalCache GetGlobalCache()
        {
            return GlobalCache.Instance;
        }

        public void ResetAMEntryCache(ulong userId)
        {
            MitarbeiterService.ResetAMEntryCache(userId);
        }

        public void FillGlobalCache()
        {
            GlobalCache.Instance.FillGlobalCache();
        }
        #endregion AbteilungService
        // #######################################################################
        #region MitarbeiterService

        /// <summary>
        /// Mitarbeiter mit der ID suchen
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public AbsenceUser GetUser(ulong userId, bool getExclusion = false, bool getRegion = false, bool getDeputy = false, bool getNTSID = false, bool isWithoutCache = false)
        {
            return MitarbeiterService.GetUser(userId, getExclusion, getRegion, getDeputy, getNTSID, isWithoutCache);
        }
        /// <summary>
        /// Saves the employee (new one: ID 0) with the password; returns the employee's ID.
        /// </summary>
        public ulong SetUser(AbsenceUser user, string password)
        {
            return MitarbeiterService.SetUser(user, password);
        }
        /// <summary>
        /// wird von anderen Funktionen (GetUser, GetAbsenceUser) aufgerufen
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public bool GetUserProperty1(ulong userId)
        {
            return MitarbeiterService.GetUserProperty1(userId);
        }

        /// <summary>
        /// Diese Methode ist für die Abrechnung notwendig.
        /// Es wird ein Benutzer zurückgeliefert der für den gegebenen Zeitraum sämtliche Abrechungsdetails beinhaltet.
        /// Diese Methode kann aufgrund der Datenkonsistenz nicht voll gecached werden (z.B. wurde der Benutzer bereits gecached und danach erst Abrechnungsdetails dafür in den gewünschten Zeitraum angelegt, würden diese im cached Benutzerobject nicht bekannt sein)
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public AbsenceUser GetUserWithFullCalculationDetailsEx(ulong userId, DateTime startDate, DateTime endDate, bool fillCalculationHolidays)
        {
            return MitarbeiterService.GetUserWithFullCalculationDetailsEx(userId, startDate, endDate, fillCalculationHolidays, true);
        }

        /// <summary>
        /// Benutzer mit der ID in den AbsenceUser Typ umwandeln
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public AbsenceUser GetAbsenceUser(ulong userId, bool fromCache = true)
        {
            return MitarbeiterService.GetAbsenceUser(userId, fromCache);
        }

        public List<EvroLor.UserManagement.User> GetUsersForLicenseStatistics()
        {
            return MitarbeiterService.GetUsersForLicenseStatistics();
        }

        public DateListCollection GetHolidays()
        {
            return MitarbeiterService.GetHolidays();
        }

        public List<TimeTableHoliday> GetHolidaysOfUser(ulong userId, DateTimeOffset dt)
        {
            return MitarbeiterService.GetHolidaysOfUser(userId, dt);
        }

        public bool UserHasPersonalcalendarSync(ulong userID)
        {
            return MitarbeiterService.UserHasPersonalcalendarSync(userID);
        }

        public bool ExchangeSyncOwnInPublic(ulong userID)
        {
            return MitarbeiterService.ExchangeSyncOwnInPublic(userID);
        }

        public bool HatEsPassword(ulong userID)
        {
            return MitarbeiterService.HatEsPassword(userID);
        }

        public bool UserHasMembersInPersonalcalendarSync(ulong userID)
        {
            return MitarbeiterService.UserHasMembersInPersonalcalendarSync(userID);
        }

        /// <summary>
        /// Passwort des Benutzers ermitteln.
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public string GetUserPassword(ulong userID)
        {
            return MitarbeiterService.GetUserPassword(userID);
        }
        /// <summary>
        /// NTSID des Benutzers ermitteln.
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public string GetUserNTSID(ulong userID)
        {
            return MitarbeiterService.GetUserNTSID(userID);
        }
        
        public ObservableCollection<AbsenceUser> GetResponsibleUsersForUser(ulong userID)
        {
            return MitarbeiterService.GetResponsibleUsersForUser(userID);
        }
        /// <summary>
        /// Liefert die Liste aller Personen, welche für die Abtelungen eine Funktion haben zurück.
        /// Jede Person kommt nur einmal vor, ein Stellvertreter wird dabei ignoriert.
        /// Personen die den User persönlich vetreten können, stehen immer an erster Stelle.
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public List<AbsenceUser> GetResponsibleUsersForUser_2(ulong userID)
        {
            return MitarbeiterService.GetResponsibleUsersForUser_2(userID);
        }

        public SkillVM GetUserSkillsVM(ulong userID)
        {
            return MitarbeiterService.GetUserSkillsVM(userID);
        }

        public OrganisationalUnitList GetOrganisationalUnitListOfUser(ulong userID)
        {
            return MitarbeiterService.GetOrganisationalUnitListOfUser(userID);
        }

        public OrganisationalUnitList GetLeaderOrgUnitOfUser(ulong userID, int whatNeed)
        {
            return MitarbeiterService.GetLeaderOrgUnitOfUser(userID, whatNeed);
        }

        /// <summary>
        /// Liefert eine Liste der Jahre zurück, in denen der Mitarbeiter noch Urlaub hat. Sofern er im aktuellen Jahr noch Urlaub hat.
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public List<int> GetUsersYearsList(ulong userID)
        {
            return MitarbeiterService.GetUsersYearsList(userID);
        }

        public VacationYearStatistics GetVacationYearStatisticsForUserWithID(ulong userID, int year, DateTime calcDate, bool doAsSpan = false, DateTime? startDate = null, DateTime? endDate = null)
        {
            return MitarbeiterService.GetVacationYearStatisticsForUserWithID(userID, year, calcDate, doAsSpan, startDate, endDate);
        }

        public VacationYearStatisticsVM GetVacationYearStatisticsForUserWithIDVM(ulong userID, int year, DateTime calcDate, bool doAsSpan = false, DateTime? startDate = null, DateTime? endDate = null)
        {
            return MitarbeiterService.GetVacationYearStatisticsForUserWithIDVM(userID, year, calcDate, doAsSpan, startDate, endDate);
        }

        public VacationYearStatisticsVM GetVacationYearStatisticsForUserWithID(ulong userID, int year)
        {
            return MitarbeiterService.GetVacationYearStatisticsForUserWithID(userID, year);
        }

        public VacationYearStatistics GetVacationYearStatisticsForUserWithIDAddMissing(ulong userID, int year, DateTime? calcDate = null)
        {
            return MitarbeiterService.GetVacationYearStatisticsForUserWithIDAddMissing(userID, year, calcDate);
        }
        /// <summary>
        /// Die Methode liefert die Restutlaubstatistik für einen Benutzer ausschließlich anhand einer lokalen Datenbank (connStr) zurück, um es zu ermöglichen beliebige Kalktime Datenbanken zu vergleichen.
        /// </summary>
        /// <param name="userID">ID des Benutzer</param>
        /// <param name="year">Jahr für welches die Statistik ermittelt werden soll</param>
        /// <param name="connStr">lokale Datenbank</param>
        /// <returns></returns>
        public VacationYearStatistics GetResturlaubForUser_LocalDB(ulong userID, int year, string connStr)
        {
            return MitarbeiterService.GetResturlaubForUser_LocalDB(userID, year, connStr);
        }

        /// <summary>
        /// Setzen des übertragenen Urlaubs eines Benutzers für das Jahr + 1.
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="year">Geplantes Jahr, nächstes Jahr wird habe ich noch Urlaub aus dem vorigen Jahr ermittelt</param>
        /// <returns></returns>
        public void SetRemainingLeaveOfPrevYear(ulong userID, int year, decimal remainingLeave, bool manuallySet)
        {
            MitarbeiterService.SetRemainingLeaveOfPrevYear(userID, year, remainingLeave, manuallySet);
        }

        public string GetVLVacationNote(ulong userID, int year)
        {
            return MitarbeiterService.GetVLVacationNote(userID, year);
        }
        public bool IsManualVacationExpiryDate(ulong userID, int year)
        {
            return MitarbeiterService.IsManualVacationExpiryDate(userID, year);
        }

        /// <summary>
        /// Gibt den berechneten Urlaub zurück, der in einem bestimmten Jahr gefüllt wurde
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        public decimal GetCalculatedCarriedLeaveIntoYear(ulong userID, int year)
        {
            return MitarbeiterService.GetCalculatedCarriedLeaveIntoYear(userID, year);
        }

        public List<UserAttributeVM> GetUserAttributes(ulong userID, bool locked, bool refresh = false, bool needAll = false)
        {
            return MitarbeiterService.GetUserAttributes(userID, locked, refresh, needAll);
        }

        public List<UserAttributeVM> GetUserProperties(ulong userID)
        {
            return PropertyService.GetPropertysForTemplate(userID);
        }

        public UserAttributeList GetAttributeListUM(bool locked)
        {
            return MitarbeiterService.GetAttributeListUM(locked);
        }

        public ObservableCollection<UserAttributeVM> GetAttributeList(bool locked)
        {
            return MitarbeiterService.GetAttributeList(locked);
        }

        public ObservableCollection<SkillVM> GetListOfSkillVM()
        {
            return MitarbeiterService.GetListOfSkillVM();
        }

        public string GetUserMemo(ulong userID)
        {
            return MitarbeiterService.GetUserMemo(userID);
        }

        /// <summary>
        /// Ändert den Urlaub, wird ein Jahr gezeigt und dessen Daten geschrieben.
        /// </summary>
        /// <param name="year"></param>
        /// <param name="leave"></param>
        public bool SetAnnualLeave(ulong userID, int year, decimal leave, bool manuallySet = false)
        {
            return MitarbeiterService.SetAnnualLeave(userID, year, leave, manuallySet);
        }

        /// <summary>
        /// Gibt an ob bereits Überstunden für das gegebene Jahr existieren oder nicht
        /// </summary>
        /// <param name="year">Gegebenes Jahr in welchem Überstunden bereits definiert sein können oder nicht</param>
        /// <returns>true - bereits Überstunden dafür, false - noch keine</returns>
        public bool IsYearExist(ulong userID, int year)
        {
            return MitarbeiterService.IsYearExist(userID, year);
        }

        public bool RemoveFalshDaten(int year)
        {
            return MitarbeiterService.RemoveFalshDaten(year);
        }

        /// <summary>
        /// Setzt die Überstunden für das angegebene Jahr
        /// </summary>
        /// <param name="specialLeave">Überstunden für das angegebene Jahr</param>
        /// <param name="year"></param>
        /// <returns>true - alles ok, false - Fehler</returns>
        public bool SetAnnualSpecialLeave(ulong userID, int year, decimal specialLeave, string comment)
        {
            return MitarbeiterService.SetAnnualSpecialLeave(userID, year, specialLeave, comment);
        }


        public bool SetZusatzurlaub(ulong userId, int year, decimal zusatzurlaub)
        {
            return MitarbeiterService.SetZusatzurlaub(userId, year, zusatzurlaub);
        }

        /// <summary>
        /// Sicherstellen, dass Jahrgänge vorhanden sind, falls diese von gewissen Stellen aus aufgerufen werden.
        /// </summary>
        /// <param name="userID">Benutzerkennung</param>
        /// <param name="firstYear">Gibt an wie weit in den älteren Jahren das resultierende Jahr geprüft werden muss.</param>
        /// <param name="lastYear">Kein Aufruf an die Datenbank, es wird aber überprüft ob lastYear noch dazu gehört</param>
        public void EnsureVacationYearsForUser(ulong userID, int firstYear, int lastYear)
        {
            MitarbeiterService.EnsureVacationYearsForUser(userID, firstYear, lastYear);
        }
        public void UpdateCarriedLeaveForUser(ulong userID, int firstYear)
        {
            MitarbeiterService.UpdateCarriedLeaveForUser(userID, firstYear);
        }
        /// <summary>
        /// Setzt das Verfallsdatum für ein Jahr. Wenn das Feld null ist, dann gilt es für das Jahr auch nicht. Der Resturlaub muss also in das nächste Kalenderjahr mitgenommen werden.
        /// </summary>
        /// <param name="userID">Benutzer</param>
        /// <param name="year"></param>
        /// <param name="vacationExpiryDate"></param>
        /// <returns></returns>
        public bool SetAnnualLeaveExpiration(ulong userID, int year, DateTime? vacationExpiryDate)
        {
            return MitarbeiterService.SetAnnualLeaveExpiration(userID, year, vacationExpiryDate);
        }


        #region Mitarbeiter löschen/wiederherstellen

        public ObservableCollection<AbsenceUser> GetDeletedUserList()
        {
            return MitarbeiterService.GetDeletedUserList();
        }

        public void RestorDeletedUser(ulong userId)
        {
            MitarbeiterService.RestorDeletedUser(userId);
        }
        /// <summary>
        /// Benutzer oder Benutzeralias löschen
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="isAlias"></param>
        /// <returns></returns>
        public bool DeleteUserOrUserAlias(ulong userID, int unitID, bool isAlias)
        {
            return MitarbeiterService.DeleteUserOrUserAlias(userID, unitID, isAlias);
        }
        #endregion Mitarbeiter löschen/wiederherstellen

        /// <summary>
        /// Setzt/Updatet eine Benutzergruppen
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="unitID"></param>
        /// <param name="orgUnitLevel"></param>
        /// <param name="priority"></param>
        /// <returns></returns>
        public bool SetUserOrganisationalUnit(ulong userID, int unitID, UnitUserType userType, int orgUnitLevel, int priority, bool fromCache = true)
        {
            return MitarbeiterService.SetUserOrganisationalUnit(userID, unitID, userType, orgUnitLevel, priority, fromCache);
        }

        /// <summary>
        /// Setzen bzw. Erstellen der Default-Orgeinheit fuer einen Benutzer.
        /// Diese Organisationseinheit wird fest verknuepft und kann nicht mehr geloescht werden.
        /// Sollte eine Default-Orgeinheit bereits fuer den Benutzer verfuegbar sein, so wird diese zurueckgeliefert ohne die Orgeinheit zu erstellen/anzupassen
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public bool SetDefaultUserOrganisationalUnit(ulong userID)
        {
            return MitarbeiterService.SetDefaultUserOrganisationalUnit(userID);
        }

        /// <summary>
        /// Aktualisiert die Prioritat von Mitarbeiter/Leaders/Assistent zu 0 wenn die orgUnit gelöscht ist.
        /// </summary>
        /// <param name="unitID"></param>
        /// <returns></returns>
        public void UpdateOnlyPriority(int unitID)
        {
            MitarbeiterService.UpdateOnlyPriority(unitID);
        }
        public void FillLeaderAndAsistentUnitIds()
        {
            MitarbeiterService.FillLeaderAndAsistentUnitIds();
        }
        public void DeleteOnlyPriority(int unitID)
        {
            MitarbeiterService.DeleteOnlyPriority(unitID);
        }

        public List<UserLevelAssignmentBasic> GetUserIDListFromAllOrgUnits(UnitUserType userType)
        {
            return MitarbeiterService.GetUserIDListFromAllOrgUnits(userType);
        }

        public List<AbsenceUser> GetUserList(int appVisible = 1)
        {
            return AbteilungService.GetUserList(appVisible);
        }

        public List<AbsenceUser> GetAllAccessibleUsersLight()
        {
            return MitarbeiterService.GetAllAccessibleUsersLight();
        }

        public List<AbsenceUser> GetUserListLight(int unitId, int appVisible = 1, bool showOwnOrgunit = false, bool fromCacheForLight = false, MitarbeiterSortEnum sortBy = MitarbeiterSortEnum.BY_NO)
        {
            return AbteilungService.GetUserListLight(unitId, appVisible, showOwnOrgunit, fromCacheForLight, sortBy);
        }

        /// <summary>
        /// Löschen einer Organisationseinheit
        /// </summary>
        /// <param name="unitID"></param>
        /// <returns></returns>
        public bool DeleteOrganisationalUnit(int unitID)
        {
            return AbteilungService.DeleteOrganisationalUnit(unitID);
        }

        public string GetUserDefinedFieldValue(int calendarEntryUserFieldID, ulong calendarEntryId)
        {
            return MitarbeiterService.GetUserDefinedFieldValue(calendarEntryUserFieldID, calendarEntryId);
        }

        public ObservableCollection<global::Evrolor.Common.FeldBenutzerdefiniert> GetUserDefinedFields(int typeID, ulong calEntryId = 0)
        {
            return MitarbeiterService.GetUserDefinedFields(typeID, calEntryId);
        }
        public CustomFieldList GetUserDefinedFields_V2(int typeID)
        {
            return MitarbeiterService.GetUserDefinedFields_V2(typeID);
        }


        /// <summary>
        /// Setzt oder ändert eine existierende Zusatzinformation.
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public bool SetCustomField(FeldBenutzerdefiniert field)
        {
            return MitarbeiterService.SetCustomField(field);
        }

        /// <summary>
        /// Löscht eine Zusatzinformation.
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public bool DeleteCustomFields(FeldBenutzerdefiniert field)
        {
            return MitarbeiterService.DeleteCustomFields(field);
        }


        /// <summary>
        /// Die Methode liefert die benutzerspezifische Einstellung zurück. Ist der Wert nicht gesetzt, so wird der globale gleichnamige Einstellung zurückgegeben. 
        /// Konnte auch die globale Einstellung nicht gefunden werden, so werden die "hardgecodeten" Standardwerte dieser Methode geliefert. 
        /// Sollte eine Einstellung noch nicht in der Datenbank verfügbar sein, so wird sie erstellt.
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="setting"></param>
        /// <returns></returns>
        public string GetUserSettings(ulong userID, UserSettingsEnum setting)
        {
            return MitarbeiterService.GetUserSettings(userID, setting);
        }

        public string GetUserSettings(UserSettingsEnum setting)
        {
            return MitarbeiterService.GetUserSettings(setting);
        }

        public double? GetUserSettings_Double(UserSettingsEnum setting)
        {
            return MitarbeiterService.GetUserSettings_Double(setting);
        }

        /// <summary>
        /// Liefert die benutzerspezifische Einstellung zum angegebenen Schlüssel.
        /// </summary>
        /// <param name="userSettingsKey"></param>
        /// <param name="userID"></param>
        /// <returns></returns>
        public string GetUserSettings(string userSettingsKey, ulong? userID = null)
        {
            return MitarbeiterService.GetUserSettings(userSettingsKey, userID);
        }

        #endregion MitarbeiterService
        #region AbteilungService

        /// <summary>
        /// Gibt den Namen der Suite-Organisation (ohne ID) zurück, im Bedarfsfall wird der Name anhand der Organisation-ID ermittelt.
        /// </summary>
        /// <param name="OrgUnitId">ID der Organisationseinheit</param>
        /// <returns></returns>
        public string GetOrganisationName(int OrgUnitId = 0)
        {
            return AbteilungService.GetOrganisationName(OrgUnitId);
        }

        /// <summary>
        /// Ermitteln aller Jahrgänge die Feiertage haben.
        /// </summary>
        /// <returns></returns>
        public SortedSet<int> GetCalendarEntriesYearsList()
        {
            return MitarbeiterService.GetCalendarEntriesYearsList();
        }
        /// <summary>
        /// Prüft ob das angegebene Jahr gesperrt ist.
        /// </summary>
        /// <param name="year">Jahr dessen Status geprüft werden soll.</param>
        /// <returns>true - ist gesperrt, false - wenn ein anderer Wert zugewiesen wurde.</returns>
        public bool IsLockedYear(int year)
        {
            return MitarbeiterService.IsLockedYear(year);
        }
        /// <summary>
        /// Setzen den Sperre für ein bestimmtes Jahr 
        /// </summary>
        /// <param name="year">Jahr dessen Status gesetzt werden soll</param>
        /// <param name="isLock">true- Sperre setzen, false - Sperre aufheben</param>
        /// <returns>true - alles ok, false - ein Fehler ist aufgetreten</returns>
        public bool SetYearLock(int year, bool isLock)
        {
            return MitarbeiterService.SetYearLock(year, isLock);
        }



        public void RecalculateAllCarriedLeaveAndCreateYears(int? startYear, bool forceManualOverwrite)
        {
            MitarbeiterService.RecalculateAllCarriedLeaveAndCreateYears(startYear, forceManualOverwrite);
        }
        public void RecalculateAllCarriedLeave(int? startYear, bool forceManualOverwrite)
        {
            MitarbeiterService.RecalculateAllCarriedLeave(startYear, forceManualOverwrite);
        }


        public DateTime? GetDefaultVacationExpiryDate(ulong userID)
        {
            return MitarbeiterService.GetDefaultVacationExpiryDate(userID);
        }

        /// <summary>
        /// Sofern targetYear nicht vorhanden ist, wird es erstellt.
        /// </summary>
        /// <param name="userID">Benutzer</param>
        /// <param name="targetYear">zu ueberpruefendes Jahr</param>
        public void EnsureVacationYearForUser(ulong userID, int targetYear)
        {
            MitarbeiterService.EnsureVacationYearForUser(userID, targetYear);
        }
        public void EnsureVacationYearForUser(AbsenceUser usr, int targetYear)
        {
            MitarbeiterService.EnsureVacationYearForUser(usr, targetYear);
        }
        /// <summary>
        /// Funktion löscht daten aus der MA_VacationYears für UserID & Year 
        /// </summary>
        /// <param name="userID">UserID</param>
        /// <param name="year">Jahr</param>
        /// <returns></returns>
        public bool DeleteVacationYear(ulong userID, int year)
        {
            return MitarbeiterService.DeleteVacationYear(userID, year);
        }

        // #####################################

        #region OrganisationalUnit

        /// <summary>
        /// Neue Organisationseinheit setzen bzw. die bestehende hier ändern
        /// </summary>
        /// <param name="orgUnit"></param>
        /// <returns></returns>
        public int SetOrganisationalUnit(AbsenceOrganisationalUnit orgUnit)
        {
            return AbteilungService.SetOrganisationalUnit(orgUnit);
        }
        #endregion

        #endregion AbteilungService
        // #######################################################################
        #region MitarbeiterService

        /// <summary>
        /// Den Namen der Organisation (Abteilung) setzen
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool SetOrganisationName(string name)
        {
            return AbteilungService.SetOrganisationName(name);
        }

        /// <summary>
        /// Gibt die OrgUnitId für den Namen zurück.
        /// </summary>
        /// <param name="orgUnitName"></param>
        /// <returns></returns>
        public int? GetOrganisationIDWithName(String orgUnitName)
        {
            return AbteilungService.GetOrganisationIDWithName(orgUnitName);
        }
        
        public void DeleteSkillVM(ObservableCollection<SkillVM> deletedSkills)
        {
            MitarbeiterService.DeleteSkillVM(deletedSkills);
        }

        public void SetSkillVM(ObservableCollection<SkillVM> deletedSkills)
        {
            MitarbeiterService.SetSkillVM(deletedSkills);
        }

        public void SetLockedAttributeVM(ObservableCollection<UserAttributeVM> listInternalAttributeVM)
        {
            MitarbeiterService.SetLockedAttributeVM(listInternalAttributeVM);
        }

        public void SetCustomAttribute(ObservableCollection<UserAttributeVM> listCustomAttributeVM)
        {
            MitarbeiterService.SetCustomAttribute(listCustomAttributeVM);
        }

        public void DeleteCustomAttributeVM(ObservableCollection<UserAttributeVM> listDeletedCustomAttributeVM)
        {
            MitarbeiterService.DeleteCustomAttributeVM(listDeletedCustomAttributeVM);
        }

        public bool SetUserAttribute(ulong userID, UserAttribute attribute)
        {
            return MitarbeiterService.SetUserAttribute(userID, attribute);
        }

        public bool SetUserAttributeByName(ulong userID, string attributeName, string value)
        {
            return MitarbeiterService.SetUserAttributeByName(userID, attributeName, value);
        }

        public bool SetUserAuthorisation(ulong userID, Authorisation auth, bool allowed)
        {
            return MitarbeiterService.SetUserAuthorisation(userID, auth, allowed);
        }

        public bool SetUserHolidayList(ulong userID, Datelist dl)
        {
            return MitarbeiterService.SetUserHolidayList(userID, dl);
        }

        public Datelist GetRegionOfUser(ulong userID)
        {
            return MitarbeiterService.GetRegionOfUser(userID);
        }

        public bool SetUserSkill(ulong userID, Skill sk)
        {
            return MitarbeiterService.SetUserSkill(userID, sk);
        }

        public bool SetUserPersonalCalendarSync(ulong uid, bool active)
        {
            return MitarbeiterService.SetUserPersonalCalendarSync(uid, active);
        }

        public bool SetExchangeSyncOwnInPublic(ulong uid, bool active)
        {
            return MitarbeiterService.SetExchangeSyncOwnInPublic(uid, active);
        }

        public bool SetUserMembersInPersonalCalendarSync(ulong uid, bool active)
        {
            return MitarbeiterService.SetUserMembersInPersonalCalendarSync(uid, active);
        }

        public bool SetUserLoginName(ulong userID, string loginName = "")
        {
            return MitarbeiterService.SetUserLoginName(userID, loginName);
        }

        /// <summary>
        /// Gibt an ob der Benutzer in diesem Jahr etwas eingetragen hat, ansonsten bedeutet dies das er hier noch alle seine Urlaubstage hat.
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        public bool YearHasEntriesForUser(ulong userID, int year)
        {
            return MitarbeiterService.YearHasEntriesForUser(userID, year);
        }

        /// <summary>
        /// Gibt die Überstunden des Benutzers aus dem Vorjahr, sofern vorhanden zurück, ansonsten 0.
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        public decimal GetOverTimeLeaveOfPrevYearInHours(ulong userID, int year)
        {
            return MitarbeiterService.GetOverTimeLeaveOfPrevYearInHours(userID, year);
        }

        /// <summary>
        /// Speichern einer Urlaubsstatistik.
        /// </summary>
        /// <param name="stats"></param>
        public void SaveVacationYearStatistics(VacationYearStatistics stats, bool recalculateCarriedLeave)
        {
            MitarbeiterService.SaveVacationYearStatistics(stats, recalculateCarriedLeave);
        }

        #endregion MitarbeiterService
        // #######################################################################
        #region AbteilungService

        /// <summary>
        /// Organisationseinheit, gewünschter Eintrag ohne ExStoreID (Intranetadresse) gibt es keinen Eintrag, id=0,
        /// name = "", orgLevel=1, parentOrgUnitId=0
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public string GetOrgUnitExStoreID(int unitId)
        {
            return AbteilungService.GetOrgUnitExStoreID(unitId);
        }

        #region KalkTime Administration

        /// <summary>
        /// Einer Organisationseinheit eine externe ID zuordnen bzw überschreiben.
        /// </summary>
        /// <param name="unitId"></param>
        /// <param name="EXSID"></param>
        /// <returns></returns>
        public bool SetOrgUnitExStoreID(int unitId, string EXSID)
        {
            return AbteilungService.SetOrgUnitExStoreID(unitId, EXSID);
        }

        /// <summary>
        /// Löschen des zugewiesenen Mitarbeiters zu einer Gruppe.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="unitId"></param>
        /// <param name="orgUnitLevel"></param>
        /// <param name="userType"></param>
        /// <returns></returns>
        public bool DeleteUserFromOrganisationalUnit(ulong userId, int unitId, int orgUnitLevel, UnitUserType userType)
        {
            return AbteilungService.DeleteUserFromOrganisationalUnit(userId, unitId, orgUnitLevel, userType);
        }

        public bool SetOrgUnitAuthorisation(int unitId, Authorisation auth, int level, bool allowed)
        {
            return AbteilungService.SetOrgUnitAuthorisation(unitId, auth, level, allowed);
        }

        /// <summary>
        /// Zusätzliche Benachrichtigung in einer Gruppe für einen Mitarbeiter setzen/rücksetzen bzw. löschen
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="unitId"></param>
        /// <param name="calType"></param>
        /// <param name="change"></param>
        /// <param name="sendMail"></param>
        /// <returns></returns>
        public bool SetExtendedNotification(ulong userId, int unitId, CalendarEntryType calType, string change, bool sendMail)
        {
            return AbteilungService.SetExtendedNotification(userId, unitId, calType, change, sendMail);
        }
        #endregion Kalktime Administration

        // #######################################

        #region TreeView Checkbox Calendar

        public void FillTreeViewSettingList(EvroLor.Common.OrgUnitVM orgUnitVM, ulong userId, TreeViewControlTypEnum treeViewTyp)
        {
            MitarbeiterService.FillTreeViewSettingList(orgUnitVM, userId, treeViewTyp);
        }


        /// <summary>
        /// Speichert die Sehen - Werte in der treeViewSetting.
        /// </summary>
        /// <param name="orgUnitVM"></param>
        /// <param name="treeViewTyp"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public bool SaveTreeViewSetting(EvroLor.Common.OrgUnitVM orgUnitVM, TreeViewControlTypEnum treeViewTyp, ulong userId)
        {
            return MitarbeiterService.SaveTreeViewSetting(orgUnitVM, treeViewTyp, userId);
        }

        /// <summary>
        /// Die Methode liefert alle Utenzer der ausgewählten Abteilungen zurück in welche Benutzer verfügt. Das entspricht der bequemlichkeit des alten Frameworks
        /// wo alle Benutzer in den Zugri0ffslisten standen.
        /// </summary>
        /// <param name="LoggedUserId"></param>
        /// <param name="treeViewTyp"></param>
        /// <returns></returns>
        public List<ulong> GetUsersInCheckedAbteilung(ulong LoggedUserId, TreeViewControlTypEnum treeViewTyp)
        {
            return MitarbeiterService.GetUsersInCheckedAbteilung(LoggedUserId, treeViewTyp);
        }

        #endregion

        #region OrganisationalUnit

        public string GetFullOrgUnitPath(int unitId)
        {
            return AbteilungService.GetFullOrgUnitPath(unitId);
        }

        #endregion
        #region Old GetOrganisationalUnitData
        /// <summary>
        /// (Abteilungen - Details) macht eine Liste aller Abteilungen von Mitarbeiter.
        /// </summary>
        /// <returns></returns>
        public List<Abteilung> ErmittleAlleAbteilungenUndAlleMitarbeiter()
        {
            return AbteilungService.ErmittleAlleAbteilungenUndAlleMitarbeiter();
        }

        #endregion Old GetOrganisationalUnitData
        #region WorktimeService

        /// <summary>
        /// (WorkHourTimeVerwaltung - Details) mache ein WorktimeInfo - Object aus Schicht  für die übergeben Mitarbeiter
        /// </summary>
        /// <param name="mitarbeiter"></param>
        /// <returns></returns>
        public WorktimeInfo GetWorktime(DateTime tagesdatum, Mitarbeiter mitarbeiter)
        {
            return MitarbeiterService.GetWorktime(tagesdatum, mitarbeiter);
        }


        /// <summary>
        /// Liefert eine Liste von Uhrzeiten und Worktimes in alphabetischer Reihenfolge. Jeder der möchte, kann sich auf dem Server seine eigene Liste zusammenstellen und wieder zusammenbauen..
        /// </summary>
        /// <param name="tagesdatum"></param>
        /// <param name="mitarbeiter"></param>
        /// <returns></returns>
        public List<KeyValuePair<Evrolor.Common.Core.UhrzeitPaar, Evrolor.Common.Core.Schicht>> GetWorkHoursTime(DateTime tagesdatum, Evrolor.Zeiterfassung.Data.Mitarbeiter mitarbeiter)
        {
            return MitarbeiterService.GetWorkHoursTime(tagesdatum, mitarbeiter);
        }

        public List<KeyValuePair<UhrzeitPaar, Schicht>> GetWorkWeeksTime(DateTime tagesdatum, Mitarbeiter mitarbeiter)
        {
            return MitarbeiterService.GetWorkWeeksTime(tagesdatum, mitarbeiter);
        }

        #region StellvertreterGruppe

        /// <summary>
        /// Gibt die StellvertreterGruppe zurk, wenn nicht vorhanden wird als Absence_Stellvertretung angelegt, muss nochmals gelesen werden nach Anlage
        /// </summary>
        /// <returns></returns>
        public StellvertreterGruppe GetStellvertreterGruppe(ulong userId)
        {
            return MitarbeiterService.GetStellvertreterGruppe(userId);
        }

        /// <summary>
        /// Setzt einen neue Benutzer in der StellvertreterGruppe
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="stell"></param>
        /// <returns></returns>
        public bool UpdateStellvertreterGruppe(ulong userId, StellvertreterGruppe stell)
        {
            return MitarbeiterService.UpdateStellvertreterGruppe(userId, stell);
        }

        #endregion

        #endregion WorktimeService

        /// <summary>
        /// prüft ob der eingeloggte Benutzer die Daten bearbeiten darf. Identisch mir CanIEditUser nur Unit.
        /// </summary>
        /// <param name="selectedUnitId"></param>
        public bool UeberpruefeBearbeitenRecht_Unit(int selectedUnitId)
        {
            return AbteilungService.UeberpruefeBearbeitenRecht_Unit(selectedUnitId);
        }

        public bool MayViewEntriesOfUser(ulong userId)
        {
            return MitarbeiterService.MayViewEntriesOfUser(userId);
        }

        public DateTime? GetLeaveExpiration(ulong userId, int year)
        {
            return MitarbeiterService.GetLeaveExpiration(userId, year);
        }

        public AbsenceUser GetFirstAvailableLeaderForUserEntryMail(ulong userId, ulong calEntryId, bool excludeDeputy)
        {
            return MitarbeiterService.GetFirstAvailableLeaderForUserEntryMail(userId, calEntryId, excludeDeputy);
        }

        #region CalendarService

        /// <summary>
        /// user oder null bei nicht vorhanden
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public AbsenceUser GetUserOrDefault(ulong userId, bool minimizeData = false)
        {
            return MitarbeiterService.GetUserOrDefault(userId, minimizeData);
        }

        /// <summary>
        /// Gibt die Liste der Feiertage (Protestanten) von einem Mitarbeiter zurück (Feiertage + Regional)
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public List<CalendarDate> GetHolidayListOfUser(ulong userId)
        {
            return MitarbeiterService.GetHolidayListOfUser(userId);
        }

        /// <summary>
        /// UserDataService - Liste der Feiertage (Protestanten) von einem Mitarbeiter zurück (Feiertage + Regional)
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public List<CalendarDate> GetAllHolidaysOfUser(ulong userId, DateTime startDate, DateTime endDate)
        {
            return MitarbeiterService.GetAllHolidaysOfUser(userId, startDate, endDate);
        }

        /// <summary>
        /// Gibt die Liste der Feiertage (Protestanten) von einem Mitarbeiter zurück (Feiertage + Regional)
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public List<CalendarDate> GetNationalOfUser(ulong userId, DateTime startDate, DateTime endDate)
        {
            return MitarbeiterService.GetNationalOfUser(userId, startDate, endDate);
        }

        /// <summary>
        /// Gibt die Liste der Feiertage (Protestanten) von einem Mitarbeiter zurück (Feiertage + Regional)
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public List<CalendarDate> GetRegionOfUser(ulong userId, DateTime startDate, DateTime endDate)
        {
            return MitarbeiterService.GetRegionOfUser(userId, startDate, endDate);
        }

        #endregion CalendarService

        public void SetUserEntryDate(ulong userId, DateTime EntryDate)
        {
            MitarbeiterService.SetUserEntryDate(userId, EntryDate);
        }
        public void SetUserRetirementDate(ulong userId, DateTime retirementDate)
        {
            MitarbeiterService.SetUserRetirementDate(userId, retirementDate);
        }

        #region Lizenzstatistik und die Berichterherstellung

        /// <summary>
        /// Gibt ein Benutzerobjekt mit Kontext-Name zurück, für die Berichterherstellung.
        /// </summary>
        /// <param name="kontext"></param>
        /// <returns></returns>
        public string GetKontextObjectFullName(Kontext kontext)
        {
            return AbteilungService.GetKontextObjectFullName(kontext);
        }


        #region Zeiterfassung Datenbank
        /// <summary>
        /// sichert die aktuelle CalxTime Datenbank, diese wird automatisch um das Datum des Zeitpunkts erweitert. Ordner wird von Server vorgegeben.
        /// </summary>
        /// <returns></returns>
        public string DBSichern()
        {
            return DatabaseService.DBSichern();
        }
        #endregion Zeiterfassung Datenbank

        #endregion Lizenzstatistik und die Berichterherstellung

        /// <summary>
        /// Alle Einträge in MA_CAL neu Berechnen.
        /// </summary>
        public void AlleEintraegeNeuberechnen()
        {
            DatabaseService.AlleEintraegeNeuberechnen();
        }

        /// <summary>
        /// Ermittelt die Version der Datenbank aus der Tabelle DataBaseID (für Testzwecke verfügbar ab 1.0 Version)
        /// </summary>
        /// <returns></returns>
        public int GetDBVersion()
        {
            return DatabaseService.GetDBVersion();
        }
        public bool SetDBVersion(int dbVersion)
        {
            return DatabaseService.SetDBVersion(dbVersion);
        }
        #region Datenbankupdate

        /// <summary>
        /// Automatisches Datenbankupdate für Kalktime.
        /// </summary>
        public void SuiteDBUpdate()
        {
            DatabaseService.SuiteDBUpdate();
        }

        #endregion Datenbankupdate


        #endregion MitarbeiterService

    }
}
