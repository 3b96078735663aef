using EvroLor.Common;
using EvroLor.CommonDatabase;
using EvroLor.UserManagement;
using EvroLor.Utils;
using QuavaTor.Common;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Logic;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using UserManagementAuthorisation = EvroLor.UserManagement.Authorisation;

namespace QuavaTor.Businnes.Service
{
    public class AbteilungService
    {
        #region AbteilungEditDaten
        /// <summary>
        /// Liefert die Abteilung mit der ID
        /// </summary>
        /// <param name="userId">ID der Abteilung</param>
        /// <returns>Abteilung</returns>
        public static AbsenceOrganisationalUnit GetAbteilung(int userId)
        {
            return AbteilungDB.GetAbteilung(userId);
        }

        /// <summary>
        /// Ermittelt die OrganisationalUnit aus der durchsuchten Hierarchie
        /// </summary>
        /// <param name="userId">ID der Abteilung</param>
        /// <returns>Die gesuchte OrganisationalUnit</returns>
        public static OrganisationalUnit GetOrhUnitWithCache(int userId)
        {
            // On a cache miss, the unit and its whole chain of ancestors are loaded and cached
            // recursively. Every parent is therefore cached before its child and shared through
            // Parent.
            if (!GlobalCache.Instance.OrgUnitsCache.Any(o => o.ID == userId))
            {
                // Die Organisationseinheit ist nicht im Cache und wird geladen
                OrganisationalUnit orgUnit = GetAbteilung(userId);

                // OrganisationalUnit der übergeordneten Einheit
                int parentId = GetParentOrganisationalUnitID(userId);
                // A negative parent ID marks the top of the hierarchy, so no Parent is assigned.
                if (parentId >= 0)
                {
                    OrganisationalUnit parentUnit = GetOrhUnitWithCache(parentId);

                    orgUnit.Parent = parentUnit;
                }

                // Die Organisationseinheit mit dem Parent in den Cache laden
                GlobalCache.Instance.OrgUnitsCache.Add(orgUnit);
            }
            // The unit is found again in the cache so that an entry already present is returned in
            // place of a fresh instance.
            return GlobalCache.Instance.OrgUnitsCache.Find(o => o.ID == userId);
        }

        #endregion AbteilungEditDaten

        /// <summary>
        /// Retrieves the maintUnitId of a user
        /// </summary>
        /// <remarks>
        /// The root orgunit is not considered in this method. e.g. The maintUnitId is Company, but the orgunit is Global -> maintUnitId = -1
        /// </remarks>
        /// <param name="userId">user id</param>
        /// <returns>Returns the maintUnitId for the user. Returns -1 if no rows found or exceptioin during processing</returns>
        public static int GetMaintUnitIdOfUser(ulong userId)
        {
            return AbteilungDB.GetMaintUnitIdOfUser(userId);
        }

        /// <summary>
        /// Methode, mit der alle Abteilungen angezeigt werden können, in welchen die aktuell eingeloggte Person Mitarbeiter ist.
        /// </summary>
        /// <returns>Ombservablecollection mit allen autorisierten Abteilungen.</returns>
        public static OrganisationalUnitList GetAuthOrgUnits(bool fromCache = true)
        {
            return AbteilungDB.GetAuthOrgUnits(fromCache);
        }

        #region Methoden zur Verarbeitung von User-Organisationseinheiten

        /// <summary>
        /// Liefert alle User, die zur Organisations-Einheit im Archiv gehören und bildet eine Abteilung aus den Journaleinträgen der User zur selben Division,
        /// die im Journal gespeichert sind.
        /// </summary>
        /// <param name="orgUnit">Divisions-Einheit von der die User verlangt werden</param>
        /// <returns>Liste von Usern, die der Organisations-Einheit im Archiv zugeordnet sind</returns>
        public static List<AbsenceUser> GetUserListOnlyInOrgUnitWithAlias(OrganisationalUnit orgUnit)
        {
            return AbteilungDB.GetUserListOnlyInOrgUnitWithAlias(orgUnit);
        }

        /// <summary>
        /// Liefert alle User, die zur Organisations-Einheit im Archiv gehören und bildet eine Abteilung aus den Journaleinträgen der User zur selben Division,
        /// die im Journal gespeichert sind.
        /// </summary>
        /// <param name="orgUnit">Divisions-Einheit von der die User verlangt werden</param>
        /// <returns>Liste von Usern, die der Organisations-Einheit im Archiv zugeordnet sind</returns>
        public static List<AbsenceUser> GetUserListOnlyInOrgUnit(OrganisationalUnit orgUnit)
        {
            return AbteilungDB.GetUserListOnlyInOrgUnit(orgUnit);
        }

        /// <summary>
        /// Bäume mit Abteilungen laden
        /// </summary>
        public static void LoadAbteilungsBaum()
        {
            AbteilungDB.LoadAbteilungsBaum();
        }

        /// <summary>
        /// Liefert zur übergebenen OrgUnitId, die übergeordnete OrgUnitId zurück.
        /// </summary>
        /// <param name="OrgUnitId">OrgUnitId deren übergeordnete OrgUnitId zurückgeliefert werden soll.</param>
        /// <returns>Übergeordnete OrganisationalUnitId</returns>
        public static int GetParentOrganisationalUnitID(int OrgUnitId)
        {
            return AbteilungDB.GetParentOrganisationalUnitID(OrgUnitId);
        }

        /// <summary>
        /// Liefert alle User aus einer bestimmten Organisation bzw. OrgUnitId und die ihnen zugeordneten Abteilungslevel
        /// </summary>
        /// <param name="OrgUnitId">Die Eindeutige OrgUnitId der Organisation</param>
        /// <returns>Eine Liste mit allen User und ihren zugeordneteten Organisationslevel</returns>
        public static Dictionary<ulong, int> GetUserIDListFromOrgUnit(int OrgUnitId, int unitUserLevelID, UnitUserType userType = UnitUserType.None)
        {
            return AbteilungDB.GetUserIDListFromOrgUnit(OrgUnitId, unitUserLevelID, userType);
        }
        
        /// <summary>
        /// Ermittelt die Leiter einer Organisationseinheit - die User und Benennt welche von denen der Vetreter sind
        /// </summary>
        /// <returns></returns>
        public static System.Collections.ObjectModel.ObservableCollection<Evrolor.Common.UserLevelAssignmentVM> GetLeadersUserForOrgUnit(int orgUnitId, bool withUnitNames = true)
        {
            // Level 2 selects leaders. The same level value controls the priority handling in
            // GetUserLevelAssignmenList.
            int unitUserLevelID = 2;
            return GetUserLevelAssignmenList(orgUnitId, unitUserLevelID, withUnitNames);
        }

        /// <summary>
        /// Ermittelt die Assistenten einer Organisationseinheit - die User
        /// </summary>
        /// <returns></returns>
        public static System.Collections.ObjectModel.ObservableCollection<Evrolor.Common.UserLevelAssignmentVM> GetAssistantsUserForOrgUnit(int orgUnitId, bool withUnitNames = true)
        {
            // Level 1 selects assistants.
            int unitUserLevelID = 1;
            return GetUserLevelAssignmenList(orgUnitId, unitUserLevelID, withUnitNames);
        }

        /// <summary>
        /// Ermittelt die User einer Organisationseinheit - zB Leiter oder Assistenten - die User und Benennt welche von denen der Vetreter sind
        /// </summary>
        /// <returns></returns>
        public static System.Collections.ObjectModel.ObservableCollection<UserLevelAssignmentVM> GetUserLevelAssignmenList(int orgUnitId, int unitUserLevelID, bool withUnitNames = true)
        {
            int currOrgUnitId = orgUnitId;
            // Inheritance is on only when the global parameter reads exactly "1"; any other value
            // limits the walk to the start unit alone.
            bool getFromParentUnits = (EinstellungenService.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.UM4_PERMISSION_INHERITANCE), true) == "1");
            ObservableCollection<UserLevelAssignmentVM> userLevelAssignmentList = new ObservableCollection<UserLevelAssignmentVM>();

            // Keep track of users that have appeared so that user below do not win over higher level organisational units.
            MultiDictionary localUserValues = new MultiDictionary();

            // Get all users which are explicitly keyed to certain organisational units - we do this outside because it does not depend on the hierarchy. perfom single sql select
            List<UserLevelAssignmentBasic> currOrgUnitUsersList = AbteilungDB.GetUserIDListFromAllOrgUnits(UnitUserType.All);

            // go through oganisational unit hierarchy upwards until no parent is found
            while (currOrgUnitId >= 0)
            {
                // Leader or Assistant
                foreach (KeyValuePair<ulong, int> user in GetUserIDListFromOrgUnit(currOrgUnitId, unitUserLevelID).OrderBy(x => x.Value).ToDictionary(x => x.Key, x => x.Value))
                {
                    // A user ID of 0 in an assignment is removed from the unit here and is never
                    // added to the result.
                    if (user.Key == 0)
                    {
                        DeleteUserFromOrganisationalUnit(user.Key, currOrgUnitId, unitUserLevelID, UnitUserType.None);
                    }
                    else if (!localUserValues.Contains(user.Key))
                    {   
                        int priority;

                        // The priority is looked up for the start unit (orgUnitId), not for
                        // currOrgUnitId, so an inherited user keeps a stored priority only when
                        // that user is also assigned directly to the requested unit.
                        if (currOrgUnitUsersList.Any(p => (p.OrgUnitId == orgUnitId && p.UserId == user.Key)))
                        {
                            priority = currOrgUnitUsersList.Find(p => (p.OrgUnitId == orgUnitId && p.UserId == user.Key)).Priority;
                        }
                        else
                        {
                            // Without a stored priority, the running count of collected users
                            // becomes the priority. For example, a third user found without an
                            // entry gets 2.
                            priority = localUserValues.Count;
                        }

                        KeyValueValue newUser = new KeyValueValue(user.Key, currOrgUnitId, priority);
                        localUserValues.Add(newUser);
                    }
                }

                // Vertreter
                foreach (KeyValuePair<ulong, int> user in GetUserIDListFromOrgUnit(currOrgUnitId, unitUserLevelID, UnitUserType.Representative).OrderBy(x => x.Value).ToDictionary(x => x.Key, x => x.Value))
                {
                    if (user.Key == 0)
                    {
                        DeleteUserFromOrganisationalUnit(user.Key, currOrgUnitId, unitUserLevelID, UnitUserType.Representative);
                    }
                    else if (!localUserValues.Contains(user.Key))
                    {
                        int priority;

                        if (currOrgUnitUsersList.Any(p => (p.OrgUnitId == orgUnitId && p.UserId == user.Key)))
                        {
                            priority = currOrgUnitUsersList.Find(p => (p.OrgUnitId == orgUnitId && p.UserId == user.Key)).Priority;
                        }
                        else
                        {
                            priority = localUserValues.Count;
                        }

                        KeyValueValue newUser = new KeyValueValue(user.Key, currOrgUnitId, priority);
                        localUserValues.Add(newUser);
                    }
                }

                // With inheritance off, the loop runs exactly once, for the start unit.
                if (!getFromParentUnits)
                    // only get direct parent
                    break;

                // get parent, to go upwards in hierarchy
                currOrgUnitId = GetParentOrganisationalUnitID(currOrgUnitId);
            }

            // The result is ordered by the unit level stored with each user before the view models
            // are built.
            localUserValues.Sort(MultiDictionaryPropertys.OrgUnitLevel, ListSortDirection.Ascending);

            foreach (KeyValueValue userAssignment in localUserValues)
            {
                AbsenceUser userDetails = MitarbeiterService.GetUser(userAssignment.Key, false, false, false, false, false);

                // nur User zurückgeben, die nicht der DB-Admin (UserId = 0) sind, ein Leeridentifier, und bei denen für
                // das Feld Visible nicht eine 0 eingetragen ist.
                if (userDetails.ID != 0 && userDetails.Visible)
                {
                    // Level 2 is the value GetLeadersUserForOrgUnit passes, so only that list gets
                    // the priority copied onto the user.
                    if (unitUserLevelID == 2)
                    {
                        // backupPriority
                        userDetails.Priority = userAssignment.Value2;
                    }

                    UserLevelAssignmentVM userAssignmentVM = new UserLevelAssignmentVM(userDetails, userAssignment.Value1, GetOrganisationName(userAssignment.Value1), orgUnitId);
                    
                    // Entries that have no explicit row for the unit they came from (that is,
                    // inherited ones) are flagged as changed.
                    if (!(currOrgUnitUsersList.Any(p => (p.OrgUnitId == userAssignment.Value1 && p.UserId == userDetails.ID))))
                    {
                        userAssignmentVM.IsChanged = true;
                    }

                    userLevelAssignmentList.Add(userAssignmentVM);
                }
            }

            return userLevelAssignmentList;
        }

        /// <summary>
        /// Liefert alle User aus der Archiv-Datenbank. Anhand des Parameters AppVisible kann gesteuert wer Alles in der Liste aufgenommen werden soll
        /// </summary>
        /// <param name="appVisible">Kann um alle User wiederzugeben (0), alle User die im Journal zu finden sind (1) Alle User aus der Journal, die im Vorhaltezeitraum tätig waren (2)</param>
        /// <returns>Eine Liste von Benutzern</returns>
        public static List<AbsenceUser> GetUserList(int appVisible = 1)
        {
            return AbteilungDB.GetUserList(appVisible);
        }

        /// <summary>
        /// Holt die zugeordneten User in einer bestimmten Organisation
        /// </summary>
        /// <param name="unitId">Eindeutige ID der Organisation</param>
        /// <param name="appVisible">Im Parameter AppVisible kann angeben werden, welche User geladen werden sollen. Standard ist 1</param>
        /// <param name="showOwnOrgunit">Im Parameter ShowOwnOrgUnit kann auch übergeben werden, ob auch User aus der Organisation mitgeliefert werden, wenn sie noch in
        /// Unteraufgaben aktiv ist</param>       
        /// <returns>Liste an Benutzern</returns>
        public static List<AbsenceUser> GetUserListLight(int unitId, int appVisible = 1, bool showOwnOrgunit = false, bool fromCacheForLight = false, MitarbeiterSortEnum sortBy = MitarbeiterSortEnum.Surname)
        {
            // The cache path matches only on the user's current OrgUnit.ID, so appVisible and
            // showOwnOrgunit have no effect there.
            List<AbsenceUser> returnUserList = null;
            if (fromCacheForLight)
            {
                returnUserList = new List<AbsenceUser>();
                foreach (var item in GlobalCache.Instance.mitarbeiter)
                {
                    if (unitId == item.OrgUnit.ID)
                    {
                        returnUserList.Add(ObjektKonverter.LightAbsenceUserAusMitarbeiter(item));
                    }
                }
            }
            else
            {
                OrganisationalUnit orgUnit;
                // -1 means no specific unit, and an empty OrganisationalUnit is passed to the
                // database query.
                if (unitId != -1)
                {
                    orgUnit = AbteilungService.GetAbteilung(unitId);
                }
                else
                {
                    orgUnit = new OrganisationalUnit();
                }
                returnUserList = AbteilungDB.GetUserListLight(orgUnit, appVisible, showOwnOrgunit);
            }
            // Any sort value not listed here leaves the list in the order the source returned it.
            switch (sortBy)
            {
                case MitarbeiterSortEnum.Firstname:
                    returnUserList = returnUserList.OrderBy(p => p.FirstName).ThenBy(p => p.SurName).ToList();
                    break;
                case MitarbeiterSortEnum.Surname:
                    returnUserList = returnUserList.OrderBy(p => p.SurName).ThenBy(p => p.FirstName).ToList();
                    break;
                case MitarbeiterSortEnum.PersonalNumber:
                    returnUserList = returnUserList.OrderBy(p => p.PersonalNumber).ToList();
                    break;
                case MitarbeiterSortEnum.Hierarchy:
                    returnUserList = returnUserList.OrderBy(p => p.OrgUnitLevel).ThenBy(p => p.SurName).ToList();
                    break;
            }
            return returnUserList;
        }

        #endregion Methoden zur Verarbeitung von User-Organisationseinheiten

        #region ObservableCollection Generationsmethoden
        #region ExtendedNotificationList

        /// <summary>
        /// Methode, mit der die Liste der ExtendedNotificationRules erzeugt wird
        /// Ienumerable (von Benachrichtigungsregeln) in eine Collection umwandeln, die eine Gruppisierung nach Benutzern und NotificationList (Untereinstellung) vornimmt.
        /// </summary>
        /// <param name="unitID"></param>
        /// <returns></returns>
        public static ObservableCollection<Evrolor.Common.ExtendedNotificationRuleVM> GetExtendedNotificationList(int unitID)
        {
            AbsenceUser tmpUser = null;

            AbsenceOrganisationalUnit org = GetAbteilung(unitID);
            ObservableCollection<Evrolor.Common.ExtendedNotificationRuleVM> tmpList = new ObservableCollection<Evrolor.Common.ExtendedNotificationRuleVM>();
            ExtendedNotificationRuleList notRuleList = AbteilungDB.GetExtendedNotificationList_MitInheritance(org);
            CalendarEntryTypeList tmpTypes = EvroLor.CommonDatabase.CalendarEntryDB.GetCalendarEntryTypes();

            // Rules are grouped into one view model per user. A rule is kept only if its absence
            // type still exists among the current calendar entry types.
            bool first = true;
            foreach (ExtendedNotificationRule notItem in notRuleList)
            {
                bool curTyp = false;
                foreach (CalendarEntryType calType in tmpTypes)
                {
                    if (calType.ID == notItem.Type.ID)
                    {
                        curTyp = true;
                        break;
                    }
                }
                if (curTyp)
                {
                    if (first)
                    {
                        Evrolor.Common.ExtendedNotificationRuleVM tmpContainer = new Evrolor.Common.ExtendedNotificationRuleVM(notItem);
                        tmpList.Add(tmpContainer);
                        first = false;
                    }
                    else
                    {
                        bool found = false;
                        foreach (Evrolor.Common.ExtendedNotificationRuleVM curRule in tmpList)
                        {
                            if (curRule.userID == notItem.User.ID)
                            {
                                curRule.AddNotificationsRuleIntoExistingItem(notItem);
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            Evrolor.Common.ExtendedNotificationRuleVM tmpContainer = new Evrolor.Common.ExtendedNotificationRuleVM(notItem);
                            tmpList.Add(tmpContainer);
                        }
                    }
                }
            }

            // Each user gets a rule for every combination of calendar entry type and status.
            // Missing combinations are filled with SendMail false, so the list is complete. For
            // example, 5 types times 4 statuses gives 20 rules per user.
            string[] Types = { "APPLICATION", "APPROVAL", "DISAPPROVAL", "CANCELATION" };
            string curType = string.Empty;
            foreach (Evrolor.Common.ExtendedNotificationRuleVM curItem in tmpList)
            {
                // The user is loaded once per group and reused for every filler rule.
                tmpUser = MitarbeiterService.GetMitarbeiter(curItem.userID, false, false, false).AbsUser;
                foreach (CalendarEntryType tType in tmpTypes)
                {
                    foreach (string curInt in Types)
                    {
                        curType = curInt;
                        bool found = false;
                        foreach (ExtendedNotificationRule tmpItem in curItem.notifications)
                        {
                            if (tmpItem.Type.ID == tType.ID && tmpItem.Status == curType)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            ExtendedNotificationRule newRule = new ExtendedNotificationRule();
                            newRule.User = tmpUser;
                            newRule.OrgUnit = org;
                            newRule.Type = tType;
                            newRule.SendMail = false;
                            newRule.Status = curType;
                            curItem.notifications.Add(newRule);
                        }
                    }
                }
            }
            return tmpList;
        }
        #endregion ExtendedNotificationList

        #region Berechtigungen
        /// <summary>
        /// Liefert alle Berechtigungen im Vergleich zu einer Organisationseinheit, auch zu dererben
        /// </summary>
        /// <param name="unitId">ID der Organisationseinheit deren Berechtigungen geladen werden soll</param>
        /// <returns>Liste aller Berechtigungen</returns>
        public static List<Evrolor.Common.AuthorisationVM> GetAuthorisationWithInheritance(int unitId)
        {
            // Hole die Berechtigungen für die untergeordneten Organisationseinheiten aus den übergeordneten
            // Organisationseinheiten
            return GetAuthorisationRecursive(AbteilungService.GetAuthOrgUnits(true).GetOrganisationalUnitByIDInTrees(unitId));
        }

        /// <summary>
        /// Rekursive Methode um vererbte Berechtigungen zu bekommen
        /// </summary>
        /// <param name="unit">Organisationseinheit deren übergeordnete Organisationseinheiten um deren Berechtigungen abzufragen</param>
        /// <returns>Liste an Berechtigungen</returns>
        public static List<Evrolor.Common.AuthorisationVM> GetAuthorisationRecursive(OrganisationalUnit unit)
        {
            // The unit's own authorisations are marked as inherited with the unit as their source.
            // The caller passes a parent unit, so from its point of view they are inherited.
            List<Evrolor.Common.AuthorisationVM> recAuths = new List<Evrolor.Common.AuthorisationVM>();

            foreach (UserManagementAuthorisation auth in EvroLor.CommonDatabase.AuthorisationDB.GetOrgUnitAuthorisation(unit, 0, false))
            {
                Evrolor.Common.AuthorisationVM tempAuth = new Evrolor.Common.AuthorisationVM(auth.ID, auth.Description, true);
                tempAuth.ThroughInheritance = true;
                tempAuth.SourceOfInheritance = unit.Name;
                recAuths.Add(tempAuth);
            }

            if (unit.Parent != null)
            {
                foreach (Evrolor.Common.AuthorisationVM auth in GetAuthorisationRecursive(unit.Parent))
                {
                    // When an ID is present at both levels, the source is overwritten with the
                    // higher unit's name. The topmost granting unit is therefore reported as the
                    // source.
                    if (recAuths.Exists(r => r.ID == auth.ID))
                    {
                        recAuths.Find(r => r.ID == auth.ID).SourceOfInheritance = auth.SourceOfInheritance;
                    }
                    else
                    {
                        recAuths.Add(auth);
                    }
                }
            }

            return recAuths;
        }

        /// <summary>
        /// Methode, mit der die ObservableCollection der Rechte, welche einer Abteilung zugewiesen sind erzeugt wird.
        /// </summary>
        /// <param name="unitId">ID der Abteilung, deren Rechte bearbeitet werden sollen.</param>
        /// <returns>ObservableCollection mit der Liste der Rechte einer Abteilung.</returns>
        public static ObservableCollection<Evrolor.Common.AuthorisationVM> GetRightsList(int unitId)
        {
            // Ermittlung der Abteilung mit der zugehörigen OrgUnitId
             OrganisationalUnit orgunitToEdit = AbteilungService.GetAuthOrgUnits(true).GetOrganisationalUnitByIDInTrees(unitId);

            // Erzeugung des neuen Collection-Objektes
            ObservableCollection<Evrolor.Common.AuthorisationVM> tmpList = new ObservableCollection<Evrolor.Common.AuthorisationVM>();

            // Liste aller Rechte ohne die eingeschränkten Rechte
            AuthorisationList tmpAuths = AuthorisationBusinnes.RemoveResricted(EvroLor.CommonDatabase.AuthorisationDB.GetRightsList());

            List<Evrolor.Common.AuthorisationVM> tmpRecAuths = null;

            // PERMISSION_INHERITANCE holen, um zu prüfen ob die Übergeordneten Organisationseinheiten berücksichtigt werden sollen
            // Ermittlung eines eventuellen Parents
            bool withParentOrgUnits = (EvroLor.CommonDatabase.SQLResourcesDB.GetGlobalParameter("PERMISSION_INHERITANCE", true) == "1");

            AuthorisationList tmpList2 = EvroLor.CommonDatabase.AuthorisationDB.GetOrgUnitAuthorisation(orgunitToEdit, 0, false);
            // Non-short-circuit & evaluates both operands, which here is only a bool check.
            // Inherited rights are collected only when a parent exists and inheritance is enabled.
            if (orgunitToEdit.Parent != null & withParentOrgUnits)
            {
                // Abfrage der vererbten Berechtigungen
                tmpRecAuths = AbteilungService.GetAuthorisationRecursive(orgunitToEdit.Parent);
            }

            // Durchlaufen alle Rechte der Gesamtübersicht
            foreach (UserManagementAuthorisation auth in tmpAuths)
            {
                // Durchlaufen aller Rechte der zuvor erzeugen Liste
                foreach (UserManagementAuthorisation au in tmpList2)
                {
                    // Wenn die ID der Berechtigungen der zuvor erzeugten Liste identisch sind dann wurde die Berechtigung
                    // explizit der Abteilung zugewiesen. Es wird das allowed Property gesetzt.
                    if (auth.ID == au.ID)
                    {
                        // Allowed is set on the item from the full rights list itself, and that
                        // state is then copied into the view model.
                        auth.Allowed = true;
                    }
                }
                // Erzeugung eines neuen Elementes mit den Daten der Gesamtübersicht der Rechte.
                Evrolor.Common.AuthorisationVM tmpAuthor = new Evrolor.Common.AuthorisationVM(auth.ID, auth.Description, auth.Allowed);
                // Zuweisung des neuen Elementes zur Liste vom Typ ObservableCollection<AuthorisationVM>
                tmpList.Add(tmpAuthor);
            }

            // Prüfung ob es vererbte Berechtigungen gibt
            if (tmpRecAuths != null)
            {
                // Durchlaufen aller Elemente der zuvor ermittelten Liste der vererbten Berechtigungen
                foreach (Evrolor.Common.AuthorisationVM tmpau in tmpRecAuths)
                {
                    // Durchlaufen aller Elemente der zuvor erzeugen Liste vom Typ ObservableCollection<AuthorisationVM>
                    foreach (Evrolor.Common.AuthorisationVM authVm in tmpList)
                    {
                        // Prüfung ob die ID der Berechtigung aus der vererbten Liste mit der ID der Berechtigung der aktuell
                        // bearbeiteten Abteilung übereinstimmt.
                        if (tmpau.ID == authVm.ID)
                        {
                            // Wenn die IDs der Berechtigungen übereinstimmen wird das allowed Property gesetzt.
                            authVm.Allowed = true;
                            // Das Property IsChanged des Object authVm wird auf false gesetzt, damit im Falle einer
                            // unterschiedlichen Abteilung, welche ebenfalls dieselbe Berechtigung vergeben hat, die
                            // Zeilenfarbe der DataGridRow nicht angepasst wird.
                            authVm.IsChanged = false;

                            // Die Information, dass die Berechtigung vererbt wird muss für die Selektion gesetzt werden.
                            authVm.ThroughInheritance = true;

                            // Zusätzlich wird die Information hinzugefügt, welche Organisationseinheit die Berechtigung vererbt
                            authVm.SourceOfInheritance = tmpau.SourceOfInheritance;

                            // Each ID occurs only once in tmpList, so the search stops at the
                            // first match.
                            break;
                        }
                    }
                }
            }

            // Rückgabe des ObservableCollection Objecktes
            return tmpList;
        }

        #endregion Berechtigungen

        #region Alle Abteilungen und alle Mitarbeiter
        /// <summary>
        /// Mit dieser Methode werden alle Abteilungen mit ihren Mitarbeitern, welche im Archiv vorgehalten werden geladen.
        /// </summary>
        /// <returns>Liste aller Abteilungen mit ihren Mitarbeitern welche im Archiv vorgehalten werden.</returns>
        public static List<Evrolor.Zeiterfassung.Data.Abteilung> ErmittleAlleAbteilungen()
        {
            List<Evrolor.Zeiterfassung.Data.Abteilung> abList = new List<Evrolor.Zeiterfassung.Data.Abteilung>();
            // Each tree node is converted with a database call, and employees are then loaded per
            // department.
            List<Evrolor.Zeiterfassung.Data.OrganisationalUnit> lst = GetAuthOrgUnits(true).FlattenTree().ConvertAll(ou => AbteilungDB.GetZeiterfassungAbteilung(ou));
            foreach (var ab in lst)
            {
                Evrolor.Zeiterfassung.Data.Abteilung abteilung = new Evrolor.Zeiterfassung.Data.Abteilung(ab);
                MitarbeiterService.MitarbeiterNachladen(ref abteilung, false);

                abList.Add(abteilung);
            }
            return abList;
        }

        #endregion Alle Abteilungen und alle Mitarbeiter
        #endregion ObservableCollection Generationsmethoden


        /// <summary>
        /// Liefert das übergeordnete Kontext-Objekt passend zum Kontext-Typ zurück
        /// </summary>
        /// <param name="kontextId">ID des Kontextes dessen übergeordnetes Element gesucht ist</param>
        /// <returns>Das übergeordnete Element des aktuellen Kontextes</returns>
        public static Evrolor.Zeiterfassung.Data.Kontext GetUebergeordnetesKontext(ulong kontextId, Evrolor.Zeiterfassung.Data.KontextTyp kontextTyp)
        {
            Evrolor.Zeiterfassung.Data.Kontext kontext = new Evrolor.Zeiterfassung.Data.Kontext();

            // Bei Abteilung wird Parent gesetzt
            if (kontextTyp.IsAbteilung())
            {
                // Department ID 0 has the global context as its parent.
                if (kontextId == 0)
                {
                    kontext.Typ = Evrolor.Zeiterfassung.Data.KontextTyp.Global;
                    kontext.Id = 0;
                }
                else
                {
                    int parentId = AbteilungService.GetParentOrganisationalUnitID((int)kontextId);
                    // A parent ID of 0 or below is treated as having no department parent, so the
                    // global context is used.
                    if (parentId > 0)
                    {
                        kontext.Id = (ulong)parentId;
                        kontext.Typ = Evrolor.Zeiterfassung.Data.KontextTyp.Abteilung;
                    }
                    else
                    {
                        kontext.Typ = Evrolor.Zeiterfassung.Data.KontextTyp.Global;
                        kontext.Id = 0;
                    }
                }
            }
            // Bei Mitarbeiter wird hier Parent gesetzt
            else if (kontextTyp.IsMitarbeiter())
            {
                // -1 is returned when the user has no maintenance unit, or the unit is the root;
                // the Null context type then applies.
                int abtId = AbteilungService.GetMaintUnitIdOfUser(kontextId);
                // -1 bedeutet no rows found, do nothing
                if (abtId > -1)
                {
                    kontext.Id = (ulong)abtId;
                    kontext.Typ = Evrolor.Zeiterfassung.Data.KontextTyp.Abteilung;
                }
                else
                {
                    kontext.Typ = Evrolor.Zeiterfassung.Data.KontextTyp.Null;
                }
            }
            else if (kontextTyp.IsGlobal())
            {
                // The global context has no parent.
                kontext.Typ = Evrolor.Zeiterfassung.Data.KontextTyp.Null;
            }

            return kontext;
        }
        #region Unterfunktionen abrechnung

        /// <summary>
        /// Removes the organisational unit identified by unitID from the database
        /// </summary>
        /// <param name="unitID">ID of the organisational unit to be removed</param>
        /// <returns>True if successful, False with error</returns>
        public static bool DeleteOrganisationalUnit(int unitID)
        {
            return AbteilungDB.DeleteOrganisationalUnit(GetAbteilung(unitID));
        }

        /// <summary>
        /// Liefert den aktuellen Namen der Organisation im Rechenzentrum von einer bestimmten Organisation
        /// </summary>
        /// <param name="OrgUnitId">OrgUnitId die abgefragt werden soll</param>
        /// <returns>Der Name der OrganisatioEinheit</returns>
        public static string GetOrganisationName(int OrgUnitId = 0)
        {
            return AbteilungDB.GetOrganisationName(OrgUnitId);
        }

        /// <summary>
        /// Sucht nach einem orgUnitName
        /// </summary>
        /// <param name="orgUnitName"></param>
        /// <returns></returns>
        public static int? GetOrganisationIDWithName(string orgUnitName)
        {
            return AbteilungDB.GetOrganisationIDWithName(orgUnitName);
        }

        /// <summary>
        /// Ändert den Organisations-Namen, der den Standardnamen "Extr-Org-Name-1" auf einen anderen frei wählbaren Namen.
        /// </summary>
        /// <param name="name">Der neue frei wählbare Name der Oberorganisation</param>
        /// <returns>True bei Erfolg</returns>
        public static bool SetOrganisationName(string name)
        {
            return AbteilungDB.SetOrganisationName(name);
        }

        /// <summary>
        /// Liefert die Externe Storage ID einer bestimmten Organisationseinheit
        /// </summary>
        /// <param name="unitId">ID der Organisationseinheit</param>
        /// <returns>Zugehörige externe Storage ID</returns>
        public static string GetOrgUnitExStoreID(int unitId)
        {
            return AbteilungDB.GetOrgUnitExStoreID(GetAbteilung(unitId));
        }

        /// <summary>
        /// Schreibt einen neu erstellten Organisationseinheit in die Datenbank.
        /// </summary>
        /// <param name="orgUnit">Organisationseinheit die hinzugefügt werden soll</param>
        /// <returns>ID von der neuen Orgunit</returns>
        public static int SetOrganisationalUnit(AbsenceOrganisationalUnit orgUnit)
        {
            return AbteilungDB.SetOrganisationalUnit(orgUnit);
        }

        /// <summary>
        /// Setzt die externe Storage ID einer bestimmten Organisationseinheit
        /// </summary>
        /// <param name="unitId">ID der Organisationseinheit</param>
        /// <param name="EXSID">Neue externe Storage ID</param>
        /// <returns>True wenn erfolgreich</returns>
        public static bool SetOrgUnitExStoreID(int unitId, string EXSID)
        {
            return AbteilungDB.SetOrgUnitExStoreID(GetAbteilung(unitId), EXSID);
        }

        /// <summary>
        /// Löscht einen User aus einer Organisationseinheit
        /// </summary>
        /// <param name="userId">ID des Users</param>
        /// <param name="unitId">ID der OrganisationalUnit</param>
        /// <returns>Wenn erfolgreich True, ansonsten False</returns>
        public static bool DeleteUserFromOrganisationalUnit(ulong userId, int unitId, int orgUnitLevel, UnitUserType userType)
        {
            // Only the IDs, level and user type are filled in, which is all the delete call is
            // given to work with.
            User user = new User();
            user.ID = userId;
            OrganisationalUnit unit = new OrganisationalUnit();
            unit.ID = unitId;
            user.OrgUnitLevel = orgUnitLevel;
            user.UserType = userType;
            return AbteilungDB.DeleteUserFromOrganisationalUnit(user, unit);
        }

        /// <summary>
        /// Setzt eine Berechtigung für eine Orgunit
        /// </summary>
        /// <param name="unitId">ID der OrganisationalUnit</param>
        /// <param name="auth">Berechtigung die gesetzt werden soll</param>
        /// <param name="level">Level der Berechtigungssetzung</param>
        /// <param name="allowed">Berechtigung die gesetzt werden soll falls True dann auch auf False</param>
        /// <returns>True wenn erfolgreich, False bei Fehlern</returns>
        public static bool SetOrgUnitAuthorisation(int unitId, UserManagementAuthorisation auth, int level, bool allowed)
        {
            return AbteilungDB.SetOrgUnitAuthorisation(GetAbteilung(unitId), auth, level, allowed);
        }

        /// <summary>
        /// Setzt für die angegebene OrganisationalUnit einen Eintrag in der Tabelle ExtendedNotification für die angegebene Person
        /// </summary>
        /// <param name="userId">User für den ein Eintrag gesetzt werden soll</param>
        /// <param name="unitId">Organisationseinheit für die ein Eintrag gesetzt werden soll</param>
        /// <param name="calType">CalendarEntryType für den die ExtendNotification gesetzt werden soll</param>
        /// <param name="change">ExtendNotification auf die gesetzt werden soll</param>
        /// <param name="sendMail">Bool ob eine Mail versendet werden soll</param>
        /// <returns></returns>
        public static bool SetExtendedNotification(ulong userId, int unitId, CalendarEntryType calType, string change, bool sendMail)
        {
            AbsenceUser user = MitarbeiterService.GetUser(userId, false, false, false, false, false);
            OrganisationalUnit unit = GetAbteilung(unitId);
            return AbteilungDB.SetExtendedNotification(user, unit, calType, change, sendMail);
        }

        /// <summary>
        /// Liefer die Volle Organisationsebene von durch alle Oberebenen durch
        /// </summary>
        /// <param name="unitId">ID der gewünschten Organisationseinheit</param>
        /// <returns>Die Volle Pfadangabe der OrganisationsEbene</returns>
        public static string GetFullOrgUnitPath(int unitId)
        {
            return GetAuthOrgUnits(true).GetOrganisationalUnitByIDInTrees(unitId).GetFullOrgUnitPath();
        }

        #endregion

        /// <summary>
        /// Mit dieser Methode werden alle Abteilungen mit ihren Mitarbeitern aus dem Cache geladen.
        /// </summary>
        /// <returns>Liste aller Abteilungen mit ihren Mitarbeitern.</returns> 
        public static List<Evrolor.Zeiterfassung.Data.Abteilung> ErmittleAlleAbteilungenUndAlleMitarbeiter()
        {
            List<Evrolor.Zeiterfassung.Data.Abteilung> abList = new List<Evrolor.Zeiterfassung.Data.Abteilung>();

            List<Evrolor.Zeiterfassung.Data.OrganisationalUnit> listOfOrgUnits = new List<Evrolor.Zeiterfassung.Data.OrganisationalUnit>();
            foreach (OrganisationalUnit ou in GetAuthOrgUnits(true).FlattenTree())
            {
                Evrolor.Zeiterfassung.Data.OrganisationalUnit tmpOrg = AbteilungDB.GetZeiterfassungAbteilung(ou);
                listOfOrgUnits.Add(tmpOrg);
            }
            foreach (var ab in listOfOrgUnits)
            {
                Evrolor.Zeiterfassung.Data.Abteilung abteilung = new Evrolor.Zeiterfassung.Data.Abteilung(ab);

                // Employees come from the in-memory cache, not the database, and are assigned by
                // their current OrgUnit.ID.
                foreach (var m in GlobalCache.Instance.mitarbeiter)
                {
                    if (ab.ID == m.OrgUnit.ID)
                    {
                        abteilung.Mitarbeiter.Add(m);
                    }
                }

                // A Mitarbeiter instance serves as the comparer for the sort.
                var mitarbeiterComparer = new Evrolor.Zeiterfassung.Data.Mitarbeiter();
                abteilung.Mitarbeiter.Sort(mitarbeiterComparer);

                abList.Add(abteilung);
            }
            return abList;
        }

        /// <summary>
        /// Editing is allowed for the DB-Admin (ID 0), for the ADMIN right, or for a leader (level
        /// 2) when the leader-edit global parameter is "1".
        /// </summary>
        public static bool UeberpruefeBearbeitenRecht_Unit(int selectedUnitId)
        {
            AbsenceUser currentUser = SingletoneUM.Instance.am.LoggedUser;

            // loggt in DB-Admin
            if (currentUser.ID == 0)
            {
                return true;
            }

            // eingeschränkter Admin
            if (RechteService.HatRecht(UM4Right.ADMIN, null))
            {
                return true;
            }

            // aktuelle User-OrgUnit des eingeloggten Users (am.LoggedUser) == ausgewählter Kontext (selectedUnitId = Id zB im TreeView ausgewählt)
            // und aktuelle User-OrgUnit des eingeloggten Users ist Leiter 
            if (selectedUnitId == currentUser.OrgUnit.ID && MitarbeiterService.GetMitarbeiter(currentUser.ID, false, false, false).AbsUser.OrgUnitLevel == 2 && Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.UM4_UNITEDIT_LEADERPERMITTED), true) == "1")
            {
                return true;
            }

            // der aktuelle Eintrag ist eine Abteilung
            AbsenceOrganisationalUnit unit = (AbsenceOrganisationalUnit)GetAuthOrgUnits(true).GetOrganisationalUnitByIDInTrees(selectedUnitId);
            // The second check uses the logged user's level stored on the selected unit. It
            // returns null-safe false when the unit is not among the authorised trees.
            if (unit != null && unit.OrgUnitLevelOfLoggedUser == 2 && Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.UM4_UNITEDIT_LEADERPERMITTED), true) == "1")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Any context type other than Abteilung, Mitarbeiter or Global yields an empty string.
        /// </summary>
        public static string GetKontextObjectFullName(Evrolor.Zeiterfassung.Data.Kontext kontext)
        {
            string tmpName = string.Empty;
            Evrolor.Zeiterfassung.Data.Kontext objectKontext = kontext;

            if (objectKontext.Typ == Evrolor.Zeiterfassung.Data.KontextTyp.Abteilung)
            {
                tmpName = GetAbteilung((int)objectKontext.Id).Name;
            }
            else if (objectKontext.Typ == Evrolor.Zeiterfassung.Data.KontextTyp.Mitarbeiter)
            {
                tmpName = MitarbeiterService.GetMitarbeiter(objectKontext.Id, false, false, false).FullName;
            }
            else if (objectKontext.Typ == Evrolor.Zeiterfassung.Data.KontextTyp.Global)
            {
                // Global has no stored name, so the enum member's name is used.
                tmpName = Evrolor.Zeiterfassung.Data.KontextTyp.Global.ToString();
            }

            return tmpName;
        }
    }
}
