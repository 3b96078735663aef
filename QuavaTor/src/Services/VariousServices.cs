/*
 * Static helpers for the WPF client. They build an OrgUnitVM tree of organisational units, sorted
 * by name and given a made-up root when the user cannot see unit 0, and walk it recursively to
 * collapse, expand, check, fill with employees, disable busy employees or flatten into Abteilung
 * records. Most walks descend only into Abteilung nodes; SetDisableForBusyUser follows any node
 * with children. Other helpers grant groups of AuthorisationVM rights by ID prefix, connect to
 * Exchange Web Services from global settings, list public calendar folders, build localized
 * calendar tooltips and reload style dictionaries. Lookups and settings go through
 * Facade.Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Common;
using Evrolor.Common;

using Evrolor.Zeiterfassung.Data;
using OrganisationalUnit = EvroLor.UserManagement.OrganisationalUnit;
using QuavaTor.Businnes;

using Evrolor.Suite.Core;
using Evrolor.Suite.Core.Services;
using QuavaTor.Core;

using EvroLor.CommonDatabase;

using Microsoft.Exchange.WebServices.Data;
using System.Windows;
using System.Net;
using System.Net.Security;
using System.Collections.ObjectModel;


namespace QuavaTor.Services
{
    public static class VariousServices
    {
        /// <summary>
        /// The root from GetRootUnitWithRights becomes a parentless OrgUnitVM, and each child
        /// subtree is added in Name order, so siblings at every level appear alphabetically.
        /// </summary>
        public static OrgUnitVM GetTreeOrgUnitVM(OrganisationalUnitList children)
        {
            OrganisationalUnit rootUnit = GetRootUnitWithRights(children);

            OrgUnitVM unit = new OrgUnitVM(rootUnit, null);
            if (rootUnit.OrganisationalUnits.Count > 0)
            {
                foreach (OrganisationalUnit u in rootUnit.OrganisationalUnits.OrderBy(p => p.Name).ToList())
                {
                    GetTreeOrgUnitVMRecursive(ref unit, u);
                }
            }
            return unit;
        }

        /// <summary>
        /// Depth first: the VM for orgUnit gets all its sorted descendants before it is appended to
        /// parent.vmOrgUnits. The ref is never reassigned, so it acts like a plain reference.
        /// </summary>
        private static void GetTreeOrgUnitVMRecursive(ref OrgUnitVM parent, OrganisationalUnit orgUnit)
        {
            OrgUnitVM unit = new OrgUnitVM(orgUnit, parent);
            foreach (OrganisationalUnit u in orgUnit.OrganisationalUnits.OrderBy(p => p.Name).ToList())
            {
                GetTreeOrgUnitVMRecursive(ref unit, u);
            }
            parent.vmOrgUnits.Add(unit);
        }

        /// <summary>
        /// Yields (value, EnumUtil.Description text) pairs in Enum.GetValues order. A non-enum T
        /// makes Enum.GetValues throw, and an underlying type other than int makes the unboxing
        /// cast fail.
        /// </summary>
        public static List<KeyValuePair<int, string>> GetEnumKeyValueList<T>()
        {
            List<KeyValuePair<int, string>> result = new List<KeyValuePair<int, string>>();

            foreach (var enumValue in Enum.GetValues(typeof(T)))
            {
                int key = (int)enumValue;
                string value = EnumUtil.Description((Enum)enumValue);
                result.Add(new KeyValuePair<int, string>(key, value));
            }

            return result;
        }
        /// <summary>
        /// Looks for unit 0 anywhere in the given trees. If the user's units lack it, a new unit 0
        /// is built with the facade's name for 0, and every top-level entry of children is hung
        /// under it in Name order.
        /// </summary>
        public static OrganisationalUnit GetRootUnitWithRights(OrganisationalUnitList children)
        {
            OrganisationalUnit rootUnit = children.GetOrganisationalUnitByIDInTrees(0);
            if (rootUnit == null)
            {
                // der User hat keine Berechtigung auf das Root, man muss das Root ergänzen

                rootUnit = new OrganisationalUnit();
                rootUnit.ID = 0;
                rootUnit.Name = Facade.Instance.GetOrganisationName(0);
                foreach (OrganisationalUnit u in children.OrderBy(p => p.Name).ToList())
                    rootUnit.OrganisationalUnits.Add(u);
            }
            return rootUnit;

        }

        /// <summary>
        /// Inserts unit directly when tree is its parent; otherwise CreateAndAdd climbs unit's
        /// ancestry until some ancestor fits below tree. A unit without Parent is only logged, not
        /// inserted.
        /// </summary>
        private static bool AddInTree(ref OrganisationalUnit tree, OrganisationalUnit unit)
        {
            bool isFound = false;
            if (tree != null)
            {
                // Nachbar, oder nicht?
                if (unit.Parent != null && tree.ID == unit.Parent.ID)
                {
                    tree.OrganisationalUnits.Add(unit);
                }
                else if (unit.Parent == null)
                {
                    AppLogManager.Info("VariousServices.AddInTree; unit.Parent is null", LogAppModul.LOG_APP_WPF);
                }
                else
                {
                    CreateAndAdd(ref tree, unit);
                }
            }
            int itest = 0;
            int ite = 10 / itest;

            return isFound;
        }
        /// <summary>
        /// Retries one ancestor level at a time. Example: tree has a parent and a child 5, and unit
        /// 12 sits under 7, which sits under 5. The first try fails, 12 is wrapped in a built node
        /// 7, and node 7 then attaches under 5, carrying 12 with it. A null result ends the climb
        /// with a log entry.
        /// </summary>
        private static void CreateAndAdd(ref OrganisationalUnit tree, OrganisationalUnit unit)
        {
            // test, irgendwo hin muss man einfügen, irgendwo passt
            bool? isFound = AddInTreeIfExist(ref tree, unit);
            if (isFound.HasValue && isFound == false)
            {
                unit = GoToUpOneStep(unit);
                CreateAndAdd(ref tree, unit);
            }
            else if (isFound == null)
            {
                string log = "VariousServices.CreateAndAdd; isFound is null";
                AppLogManager.Info(log, LogAppModul.LOG_APP_WPF);
                Console.WriteLine(log);
            }
        }
        /// <summary>
        /// wird der Eintrag erfolgreich im nachfolger der tree eingetragen wird true sonst false zurüch gegeben
        /// </summary>
        /// <param name="tree"></param>
        /// <param name="unit"></param>
        /// <returns>true wenn erfoglreich</returns>
        private static bool? AddInTreeIfExist(ref OrganisationalUnit tree, OrganisationalUnit unit)
        {
            // Returns true when a direct child of tree is unit's parent and unit was added there.
            // It returns null when tree has no parent (or parent ID -1) and nothing matched, and
            // false otherwise. Only direct children are searched.
            bool? isFound = false;
            if (tree.Parent == null || tree.Parent.ID == -1)
                isFound = null;

            foreach (OrganisationalUnit item in tree.OrganisationalUnits)
            {
                if (item.ID == unit.Parent.ID)
                {
                    item.OrganisationalUnits.Add(unit);
                    isFound = true;
                    break;
                }
            }
            return isFound;
        }
        /// <summary>
        /// Builds a detached copy of unit's parent: ID and Name come from GetAbteilung, Parent
        /// holds only the grandparent ID, and unit is its single child. The facade's own object is
        /// never put into a tree.
        /// </summary>
        private static OrganisationalUnit GoToUpOneStep(OrganisationalUnit unit)
        {
            OrganisationalUnit parent = new OrganisationalUnit();
            OrganisationalUnit parentOfUnit = Facade.Instance.GetAbteilung(unit.Parent.ID);
            parent.ID = parentOfUnit.ID;
            parent.Name = parentOfUnit.Name;
            parent.Parent = new OrganisationalUnit();
            parent.Parent.ID = Facade.Instance.GetParentOrganisationalUnitID(parentOfUnit.ID);
            parent.OrganisationalUnits.Add(unit);
            return parent;
        }
        /// <summary>
        /// Wraps unit in freshly built ancestors until the facade reports a negative parent ID,
        /// then returns the top node. Example: 12 → 4 → 0 → -1 yields node 0 containing 4
        /// containing 12, and node 0's Parent keeps ID -1.
        /// </summary>
        private static OrganisationalUnit GoToRoot(OrganisationalUnit unit)
        {
            unit.Parent = new OrganisationalUnit();
            unit.Parent.ID = Facade.Instance.GetParentOrganisationalUnitID(unit.ID);
            if (unit.Parent.ID >= 0)
            {
                OrganisationalUnit parent = new OrganisationalUnit();
                parent.ID = unit.Parent.ID;
                parent.Name = Facade.Instance.GetOrganisationName(unit.Parent.ID);
                parent.OrganisationalUnits.Add(unit);
                return GoToRoot(parent);
            }
            else
                return unit;


        }

        /// <summary>
        /// Collapses unit and every Abteilung descendant. Employee nodes are neither changed nor
        /// descended into.
        /// </summary>
        public static OrgUnitVM SetAllFalseExpanded(OrgUnitVM unit)
        {
            unit.IsExpanded = false;
            foreach (OrgUnitVM child in unit.vmOrgUnits)
            {
                if (child.TypeNode == NodeType.Abteilung)
                    SetAllFalseExpanded(child);
            }
            return unit;
        }

        /// <summary>
        /// Children are scanned in order, recursing into departments, until a direct child has
        /// UnitID unitId; later siblings are then skipped. Each node the method is called on ends
        /// expanded, whether or not unitId was found below it.
        /// </summary>
        public static OrgUnitVM SetExpandedOneUnit(OrgUnitVM unit, int unitId)
        {

            foreach (OrgUnitVM child in unit.vmOrgUnits)
            {
                if (child.UnitID == unitId)
                {
                    unit.IsExpanded = true;
                    break;
                }
                else if (child.TypeNode == NodeType.Abteilung)
                    SetExpandedOneUnit(child, unitId);
            }
            unit.IsExpanded = true;
            return unit;
        }

        /// <summary>
        /// Makes one GetMitarbeiterListe call per department node; FillUsers applies the
        /// deactivated and ZE filters. The recursion then skips non-department children.
        /// </summary>
        public static void FillWithUsers(OrgUnitVM authOrgUnitsVM, bool showDeactivated, bool nurZeUser = false, bool nurOhneZeUser = false)
        {

            List<Evrolor.Zeiterfassung.Data.Mitarbeiter> _list = Facade.Instance.GetMitarbeiterListe(authOrgUnitsVM.UnitID, true);

            authOrgUnitsVM.FillUsers(_list, showDeactivated, nurZeUser, nurOhneZeUser);
            foreach (OrgUnitVM vmOrgUnit in authOrgUnitsVM.vmOrgUnits)
            {
                if (vmOrgUnit.TypeNode == NodeType.Abteilung)
                    FillWithUsers(vmOrgUnit, showDeactivated, nurZeUser, nurOhneZeUser);
            }
        }

        /// <summary>
        /// An index loop is used because a ref argument needs a variable, which a foreach iteration
        /// variable cannot supply. Employee nodes keep their isChecked.
        /// </summary>
        public static void SetAllisChecked(ref OrgUnitVM unit, bool ischecked)
        {
            unit.isChecked = ischecked;
            for (int i = 0; i < unit.vmOrgUnits.Count; i++)
            {
                OrgUnitVM vmOrgUnit = unit.vmOrgUnits[i];
                if (vmOrgUnit.TypeNode == NodeType.Abteilung)
                    SetAllisChecked(ref vmOrgUnit, ischecked);
            }
        }

        /// <summary>
        /// Pre-order flattening: unit itself first, whatever its type, then each department subtree
        /// in vmOrgUnits order. Entries are only appended, with no duplicate check.
        /// </summary>
        public static void FillAbteilungenList(ref List<Abteilung> list, OrgUnitVM unit)
        {
            Abteilung a = new Abteilung(unit.UnitID, unit.UnitName);
            list.Add(a);
            foreach (OrgUnitVM u in unit.vmOrgUnits)
            {
                if (u.TypeNode == NodeType.Abteilung)
                    FillAbteilungenList(ref list, u);
            }
        }

        /// <summary>
        /// Every employee node below the root is enabled unless its UserID is in BusyUserIDList, so
        /// an earlier disabled state is reset. Example: list {7} with employees 7 and 9 disables 7
        /// and enables 9. Recursion follows any node with children.
        /// </summary>
        public static OrgUnitVM SetDisableForBusyUser(OrgUnitVM authOrgUnitsVM, List<ulong> BusyUserIDList)
        {
            foreach (OrgUnitVM vmOrgUnit in authOrgUnitsVM.vmOrgUnits)
            {
                if (vmOrgUnit.vmOrgUnits.Count > 0)
                    SetDisableForBusyUser(vmOrgUnit, BusyUserIDList);
                if (vmOrgUnit.TypeNode == NodeType.Mitarbeiter)
                {
                    vmOrgUnit.IsEnabled = true;
                    foreach (ulong user in BusyUserIDList)
                    {
                        if (vmOrgUnit.UserID == user)
                            vmOrgUnit.IsEnabled = false;
                    }
                }
            }
            return authOrgUnitsVM;
        }

        /// <summary>
        /// Extension on the search term: true when itemForProbe contains word, ignoring case under
        /// the current culture. For example, "abt".ContainsAny("Abteilung") is true, and an empty
        /// word matches anything.
        /// </summary>
        public static bool ContainsAny(this string word, string itemForProbe)
        {
            if (itemForProbe.IndexOf(word, StringComparison.CurrentCultureIgnoreCase) == -1)
                return false;

            return true;
        }

        /// <summary>
        /// UM_ADM rights come first through SetAdministrationAccess. Each later match is flagged
        /// changed even if it was already allowed.
        /// </summary>
        public static void SetFullAccessForUser(ObservableCollection<AuthorisationVM> listAuthorisations)
        {
            SetAdministrationAccess(listAuthorisations);
            foreach (AuthorisationVM auth in listAuthorisations)
            {
                if (auth.ID.StartsWith("UM_ORG"))
                {
                    auth.Allowed = true;
                    auth.IsChanged = true;
                }
                if (auth.ID.StartsWith("UM_REPORT"))
                {
                    auth.Allowed = true;
                    auth.IsChanged = true;
                }
                if (auth.ID.StartsWith("UM_ENTRY"))
                {
                    auth.Allowed = true;
                    auth.IsChanged = true;
                }
                if (auth.ID.StartsWith("UM_TA"))
                {
                    auth.Allowed = true;
                    auth.IsChanged = true;
                }
                if (auth.ID.StartsWith("UM_USR"))
                {
                    auth.Allowed = true;
                    auth.IsChanged = true;
                }
                if (auth.ID == "UM_WEB_MODUL_AVALIABLE")
                {
                    auth.Allowed = true;
                    auth.IsChanged = true;
                }
                if (auth.ID == "UM_ALLOWED_TO_EDIT_YEAR_DATA")
                {
                    auth.Allowed = true;
                    auth.IsChanged = true;
                }
                if (auth.ID == "UM_DATEBARS_ADMINISTRATION")
                {
                    auth.Allowed = true;
                    auth.IsChanged = true;
                }

                // Order matters: both IDs below start with UM_USR, so the prefix rule above allows
                // them first, and they are switched back to not allowed here in the same pass.
                if (auth.ID == "UM_USR_ALLOW_PRINT")
                {
                    auth.Allowed = false;
                    auth.IsChanged = true;
                }

                if (auth.ID == "UM_USR_RESTRICTED_TIMELINE") // der Admin darf nicht eingeschränkt sein!
                {
                    auth.Allowed = false;
                    auth.IsChanged = true;
                }
            }
        }
        /// <summary>
        /// Grants rights by prefix, touching only entries not yet allowed, so IsChanged marks real
        /// changes. Unlike SetFullAccessForUser, it leaves UM_ADM alone, matches UM_REPORTS, and
        /// keeps the UM_USR grant for UM_USR_ALLOW_PRINT and UM_USR_RESTRICTED_TIMELINE.
        /// </summary>
        public static void SetFullAccessForUnit(ObservableCollection<AuthorisationVM> listAuthorisations)
        {
            ArrayList startIDs = new ArrayList();
            startIDs.Add("UM_ORG");
            startIDs.Add("UM_ENTRY");
            startIDs.Add("UM_TA");
            startIDs.Add("UM_USR");
            startIDs.Add("UM_REPORTS");
            // Full IDs here are still matched with StartsWith, so longer IDs beginning with them
            // are granted too.
            startIDs.Add("UM_WEB_MODUL_AVALIABLE");
            startIDs.Add("UM_ALLOWED_TO_EDIT_YEAR_DATA");
            startIDs.Add("UM_DATEBARS_ADMINISTRATION");

            foreach (AuthorisationVM auth in listAuthorisations)
            {
                foreach (string startID in startIDs)
                {
                    if (auth.ID.StartsWith(startID) && (!auth.Allowed))
                    {
                        auth.Allowed = true;
                        auth.IsChanged = true;
                    }
                }
            }
        }
        public static void SetAdministrationAccess(ObservableCollection<AuthorisationVM> listAuthorisations)
        {
            foreach (AuthorisationVM auth in listAuthorisations)
            {
                if (auth.ID.StartsWith("UM_ADM") && (!auth.Allowed))
                {
                    auth.Allowed = true;
                    auth.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Keeps only folders of class IPF.Appointment, the Exchange calendar folder class, from
        /// all folders under the public root. Any exception in the top-level search or filtering
        /// returns an empty list, not a partial one.
        /// </summary>
        public static ExchangeFolderList GetPublicFolders(ExchangeService service)
        {
            ExchangeFolderList publicFolders = new ExchangeFolderList();
            try
            {

                ExchangeFolderList allFolders = new ExchangeFolderList();
                // A page size of int.MaxValue requests all children in one call.
                FolderView searchFolderView = new FolderView(int.MaxValue);
                foreach (Folder folder in service.FindFolders(WellKnownFolderName.PublicFoldersRoot, searchFolderView))
                {
                    allFolders.AddRange(GetPublicSubFolders(service, folder));
                }

                foreach (Folder folder in allFolders)
                {
                    if (folder.FolderClass == "IPF.Appointment")
                    {
                        publicFolders.Add(folder);
                    }
                }
            }
            catch
            {
                publicFolders.Clear();
            }
            return publicFolders;
        }
        /// <summary>
        /// Returns folder followed by its subtree, depth first. A failed child lookup is swallowed,
        /// and the folders gathered so far are kept.
        /// </summary>
        public static List<Folder> GetPublicSubFolders(ExchangeService service, Folder folder)
        {
            List<Folder> publicFolders = new List<Folder>();
            try
            {
                publicFolders.Add(folder);
                foreach (Folder f in service.FindFolders(folder.Id, new FolderView(int.MaxValue)))
                {
                    publicFolders.AddRange(GetPublicSubFolders(service, f));
                }
            }
            catch { }

            return publicFolders;

        }

        /// <summary>
        /// gibt den EXHandler (bestehend aus Exchange Verbindung inkl Exchange Admin)
        /// </summary>
        /// <returns></returns>
        public static ExchangeService InitEWSServiceWithGlobalParameter()
        {
            Cryptor crypt = new Cryptor();
            // ExchangeServer
            string srv = Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.CFG_EWS_SRV), true);
            //ExchangeServer Version
            string serverVersion = Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.CFG_EWS_VERSION), true);
            // Domäne
            string ewsProxyDomain = Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.CFG_EWS_PROXYDOMAIN), true);
            // Admin
            string ewsProxyUserName = Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.CFG_EWS_PROXYUSERNAME), true);
            // Passwort
            string ewsProxyPasswordVerschluesselt = Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.CFG_EWS_PROXYPASSWORD), true);
            string ewsProxyPassword = crypt.Decrypt(ewsProxyPasswordVerschluesselt);
            // When Decrypt returns its input unchanged, the stored password is taken to be plain
            // text and its encrypted form is written back. This call still connects with the plain
            // value.
            if (ewsProxyPasswordVerschluesselt == ewsProxyPassword)
            {
                // wenn das Kennwort noch nicht verschlüsselt gewesen ist dann wird es einmail verschlüsselt
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.CFG_EWS_PROXYPASSWORD), crypt.Encrypt(ewsProxyPasswordVerschluesselt));
            }

            return VariousServices.InitEWSService(srv, serverVersion, ewsProxyDomain, ewsProxyUserName, ewsProxyPassword);
        }

        /// <summary>
        /// gibt den EXHandler (bestehend aus Exchange Verbindung inkl Exchange Admin)
        /// </summary>
        /// <returns></returns>
        public static ExchangeService InitEWSService(string srv, string serverVersion, string domain, string userName, string password)
        {
            // Any failure yields null instead of an exception, so callers must check the result.
            ExchangeService exchService;
            string url_stand_ews_service = "/ews/Exchange.asmx";
            string transport_protokoll = "https";

            try
            {
                // Exchange2010_SP1 is used unless serverVersion equals, case-sensitively, an
                // ExchangeVersion member name such as "Exchange2013".
                ExchangeVersion exchangeVersion = ExchangeVersion.Exchange2010_SP1;
                foreach (ExchangeVersion version in System.Enum.GetValues(typeof(ExchangeVersion)))
                {
                    if (string.Compare(version.ToString(), serverVersion) == 0)
                    {
                        exchangeVersion = version;
                        break;
                    }
                }

                exchService = new ExchangeService(exchangeVersion);

                // This setting is process-wide and applies to every later ServicePointManager
                // connection, not only EWS.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                if (System.String.IsNullOrWhiteSpace(domain))
                    exchService.Credentials = new WebCredentials(userName, password);
                else
                    exchService.Credentials = new WebCredentials(userName, password, domain);

                // An empty server name means autodiscover with userName as the mail address.
                // Otherwise the URL is https, then srv, then /ews/Exchange.asmx.
                if (srv == String.Empty)
                    exchService.AutodiscoverUrl(userName, RedirectionUrlValidationCallback);
                else
                    exchService.Url = new Uri(string.Format("{0}://{1}{2}", transport_protokoll, srv, url_stand_ews_service));

            }
            catch (System.Exception)
            {
                exchService = null;
            }
            return exchService;
        }
        /// <summary>
        /// Passed to AutodiscoverUrl. A redirection string that is not an absolute URI makes the
        /// Uri constructor throw, which InitEWSService turns into a null service.
        /// </summary>
        private static bool RedirectionUrlValidationCallback(string redirectionUrl)
        {
            // The default for the validation callback is to reject the URL.
            bool isTrue = false;

            Uri redirectionUri = new Uri(redirectionUrl);

            // Validate the contents of the redirection URL. In this simple validation
            // callback, the redirection URL is considered valid if it is using HTTPS
            // to encrypt the authentication credentials.
            if (redirectionUri.Scheme == "https")
            {
                isTrue = true;
            }
            return isTrue;
        }

        /// <summary>
        /// The tooltip is the absence type name, an optional localized status in parentheses and
        /// the date or range, plus a deputy line when a first deputy exists. Other statuses, such
        /// as APPROVAL, add no status text.
        /// </summary>
        public static string GetEntryToolTipp(CalendarEntryLight entry)
        {
            string abst = String.Empty;
            if (entry.ActualStatus.StringId == "APPLICATION")
            {
                // With a deputy set, APPLICATION uses the
                // DialogTimeLineLabelStellvertretungBeantragt text instead of the general
                // application text.
                if (entry.DeputyId != null && entry.DeputyId > 0)
                    abst = " (" + SuiteI18N.Res("DialogTimeLineLabelStellvertretungBeantragt", null) + ")";
                else
                    abst = " (" + SuiteI18N.Res("CalendarEntryChangeTypeAPPLICATION", null) + ")";
            }
            else if (entry.ActualStatus.StringId == "DEPUTYAPPROVAL")
                abst = " (" + SuiteI18N.Res("CalendarEntryChangeTypeDEPUTYAPPROVAL", null) + ")";
            else if (entry.ActualStatus.StringId == "CANCELAPPLICATION")
                abst = " (" + SuiteI18N.Res("CalendarEntryChangeTypeCANCELAPPLICATION", null) + ")";
            else if (entry.ActualStatus.StringId == "PLAN")
                abst = " (" + SuiteI18N.Res("CalendarEntryChangeTypePLAN2", null) + ")";
            else if (entry.ActualStatus.StringId == "DISAPPROVAL")
                abst = " (" + SuiteI18N.Res("CalendarEntryChangeTypeDISAPPROVAL", null) + ")";
            else if (entry.ActualStatus.StringId == "CANCELATION" || entry.ActualStatus.StringId == "CANCELAPPROVAL")
                abst = " (" + SuiteI18N.Res("CalendarEntryChangeTypeCANCELATION", null) + ")";
            else if (entry.ActualStatus.StringId == "DEPUTYDISAPPROVAL")
                abst = " (" + SuiteI18N.Res("CalendarEntryChangeTypeDEPUTYDISAPPROVAL", null) + ")";
            else if (entry.ActualStatus.StringId == "PARTIALAPPROVAL")
                abst = " (" + SuiteI18N.Res("CalendarEntryChangeTypePARTIALAPPROVAL", null) + ")";

            // Example: a PLAN entry spanning several days gives AbsName, " (plan text)" and "
            // (start - end)" in short date format. A one-day entry shows a single date.
            if (entry.EntryStart == entry.EntryEnd)
                abst = entry.LightType.AbsName + abst + " (" + entry.EntryStart.ToShortDateString() + ")";
            else
                abst = entry.LightType.AbsName + abst + " (" + entry.EntryStart.ToShortDateString() + " - " + entry.EntryEnd.ToShortDateString() + ")";

            // Deputies 1 to 5 are appended in order, each only if the previous one was found, so
            // the chain stops at the first missing ID or unknown employee. If deputy 1 is not
            // found, no line is added.
            if (entry.DeputyId != null && entry.DeputyId > 0)
            {
                bool foundOne = false;
                bool deputyFound = false;
                string stell = Environment.NewLine + "     " + SuiteI18N.Res("DialogBerichteStellvertreter", null) + ": ";
                stell = stell + GetDeputyStatusString(entry.DeputyId, entry.deputyStatus1, entry.ActualStatus.StringId, ref deputyFound);
                if (deputyFound)
                {
                    foundOne = true;
                    stell = stell + GetDeputyStatusString(entry.Deputy2Id, entry.deputyStatus2, entry.ActualStatus.StringId, ref deputyFound);
                    if (deputyFound)
                    {
                        stell = stell + GetDeputyStatusString(entry.Deputy3Id, entry.deputyStatus3, entry.ActualStatus.StringId, ref deputyFound);
                        if (deputyFound)
                        {
                            stell = stell + GetDeputyStatusString(entry.Deputy4Id, entry.deputyStatus4, entry.ActualStatus.StringId, ref deputyFound);
                            if (deputyFound)
                            {
                                stell = stell + GetDeputyStatusString(entry.Deputy5Id, entry.deputyStatus5, entry.ActualStatus.StringId, ref deputyFound);
                            }
                        }
                    }
                }
                if (foundOne)
                    abst = abst + stell;

            }


            return abst;

        }

        /// <summary>
        /// Returns the text with the found flag as a pair, for callers that cannot use ref.
        /// </summary>
        public static KeyValuePair<string, bool> GetDeputyStatusString(ulong? deputyId, DeputyStatus status, string actualStatus)
        {
            bool found = false;
            string deputyStr = GetDeputyStatusString(deputyId, status, actualStatus, ref found);
            return new KeyValuePair<string, bool>(deputyStr, found);
        }
        /// <summary>
        /// Returns " FullName" and, for the five listed entry states, a parenthesised deputy
        /// status, then two spaces. A null ID or unknown employee gives an empty string and isFound
        /// false. NONE and REQUEST share one text, and other DeputyStatus values add none.
        /// </summary>
        public static string GetDeputyStatusString(ulong? deputyId, DeputyStatus status, string actualStatus, ref bool isFound)
        {
            isFound = false;
            if (!deputyId.HasValue)
                return string.Empty;

            bool useBannerColors = true;

            Mitarbeiter deputy = Facade.Instance.GetMitarbeiter(deputyId.Value, false, true, useBannerColors);

            if (deputy == null)
                return string.Empty;

            string retValue = " " + deputy.FullName;
            isFound = true;

            if (actualStatus == "APPLICATION" || actualStatus == "DEPUTYDISAPPROVAL" || actualStatus == "CANCELAPPLICATION" || actualStatus == "PARTIALAPPROVAL" || actualStatus == "DEPUTYAPPROVAL")
            {
                switch (status)
                {
                    case DeputyStatus.NONE:
                        retValue = retValue + "(" + SuiteI18N.Res("Txt_Result_ActionRequest", null) + ")";
                        break;
                    case DeputyStatus.APPROVE:
                        retValue = retValue + "(" + SuiteI18N.Res("Txt_Result_ActionApproval", null) + ")"; ;
                        break;
                    case DeputyStatus.CANCELREQUEST:
                        retValue = retValue + "(" + SuiteI18N.Res("Txt_Result_ActionDeputyCancelRequest", null) + ")"; ;
                        break;
                    case DeputyStatus.REQUEST:
                        retValue = retValue + "(" + SuiteI18N.Res("Txt_Result_ActionRequest", null) + ")";
                        break;
                }
            }
            retValue = retValue + "  ";
            return retValue;
        }


        /// <summary>
        /// LabelStellvertreter is a format string whose {0} receives entry.UserFullName. APPROVAL
        /// gives the bare label, three states append their status, and any other state returns an
        /// empty string.
        /// </summary>
        public static string GetDeputyEntryToolTipp(CalendarEntryLight entry, string LabelStellvertreter)
        {
            string abst = String.Empty;
            if (entry.ActualStatus.StringId == "APPROVAL")
                abst = String.Format(LabelStellvertreter, entry.UserFullName);
            else if (entry.ActualStatus.StringId == "APPLICATION")
                abst = String.Format(LabelStellvertreter, entry.UserFullName) + " (" + SuiteI18N.Res("DialogTimeLineLabelStellvertretungBeantragt", null) + ")";
            else if (entry.ActualStatus.StringId == "DEPUTYAPPROVAL")
                abst = String.Format(LabelStellvertreter, entry.UserFullName) + " (" + SuiteI18N.Res("CalendarEntryChangeTypeDEPUTYAPPROVAL", null) + ")";
            else if (entry.ActualStatus.StringId == "CANCELAPPLICATION")
                abst = String.Format(LabelStellvertreter, entry.UserFullName) + " (" + SuiteI18N.Res("CalendarEntryChangeTypeCANCELAPPLICATION", null) + ")";
            return abst;

        }

        /// <summary>
        /// Shows only the absence type name and its date or date range, without status or deputies.
        /// </summary>
        public static string GetEntryToolTipp(CalendarEntry entry)
        {
            if (entry.EntryStart == entry.EntryEnd)
                return entry.Type.AbsName + " (" + entry.EntryStart.ToShortDateString() + ")";
            else
                return entry.Type.AbsName + " (" + entry.EntryStart.ToShortDateString() + " - " + entry.EntryEnd.ToShortDateString() + ")";
        }

        /// <summary>
        /// Reloads merged dictionaries whose Source contains "Style". A second pass is needed
        /// because MergedDictionaries cannot change while it is enumerated. Appending puts the
        /// reloaded dictionaries last, where WPF resource lookups give them precedence.
        /// </summary>
        public static void ResetTheme()
        {
            List<ResourceDictionary> lstTheme = new List<ResourceDictionary>();
            foreach (ResourceDictionary item in Application.Current.Resources.MergedDictionaries)
            {
                if (item.Source.OriginalString.Contains("Style"))
                {
                    lstTheme.Add(item);
                    item.Clear();
                }
            }

            foreach (ResourceDictionary item in lstTheme)
            {
                ResourceDictionary rd = new ResourceDictionary();
                rd.Source = item.Source;

                Application.Current.Resources.MergedDictionaries.Remove(item);
                Application.Current.Resources.MergedDictionaries.Add(rd);
                rd.BeginInit();
            }
        }

    }
}
