/*
 * Keeps the personnel-file security model in static, in-memory lists and answers permission
 * questions from them. LoadTreeFolder builds the shared and individual folder trees.
 * LoadProperties and LoadSicherheit fill the property and permission lookups. The group loaders
 * then call FillKontextItem, which creates a KontextItem per group and target. KannIchBerechtigung
 * later searches KontextItem.AllKontext for the logged user's groups. The loaders must run before
 * FillKontextItem, because it reads the folder roots, Property.AllPropertys and
 * SicherPropertyItem.SicherPropertyList, and makes no items for a target that is not loaded yet.
 */
using Evrolor.Common.PersonalAkte;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using System;
using System.Collections.Generic;
using System.Linq;


namespace QuavaTor.Businnes.Service
{
    public class PersonalAkteService
    {
        public static void SaveGlobalSicherEinstellungen()
        {
            PersonalAkteDB.SaveGlobalSicherEinstellungen();      
        }

        public static void SaveSicherGruppeForUser()
        {
            PersonalAkteDB.SaveSicherGruppeForUser();
        }

        /// <summary>
        /// The root is the folder with no ParentId; if several have none, the last one in the list
        /// wins. Any folderTyp other than Gemeinsam or Individual yields an empty list, so both
        /// static roots are left unchanged.
        /// </summary>
        public static void LoadTreeFolder(FolderTyp folderTyp, ulong userId)
        {
            Folder root = null;
            List<Folder> folders;
            if (folderTyp == FolderTyp.Gemeinsam)
            {
                // The static root is cleared before the database call, so if GetFolders throws it
                // stays null rather than keeping the previous tree.
                Folder.GemeinsamFolder = null;
                // Shared folders belong to no user, so 0 is passed instead of userId.
                folders = PersonalAkteDB.GetFolders(folderTyp, 0);
            }
            else if (folderTyp == FolderTyp.Individual)
            {
                Folder.IndividualFolder = null;
                folders = PersonalAkteDB.GetFolders(folderTyp, userId);
            }
            else
                folders = new List<Folder>();
            foreach (Folder folder in folders)
            {
                if (!folder.ParentId.HasValue)
                {
                    root = folder;
                    continue;
                }
                folder.ParentFolder = folders.Find((Folder f) => f.ParentId == folder.ParentId.Value && f.Typ == folderTyp);
                folder.ParentFolder.ChildFolders.Add(folder);
            }
            // The root is published only after every child has been attached.
            if (folderTyp == FolderTyp.Gemeinsam)
            {
                Folder.GemeinsamFolder = root;
                return;
            }
            else if (folderTyp == FolderTyp.Individual)
            {
                Folder.IndividualFolder = root;
            }
        }

        /// <summary>
        /// Both static lists are emptied first, so a repeated call starts from empty lists;
        /// properties are loaded before their values.
        /// </summary>
        public static void LoadProperties()
        {
            Property.AllPropertys.Clear();
            PropertyWerte.propertyWerte.Clear();
            PersonalAkteDB.LoadProperties();
            PersonalAkteDB.LoadPropertyWerte();
        }

        /// <summary>
        /// Rebuilds the lookups from the enum members, with display text taken from SuiteI18N by
        /// each member's Description. Clearing first keeps a repeated call from adding every entry
        /// a second time. Each permission gets an unchecked BerechtigungenItem. FillKontextItem
        /// walks SicherPropertyList, so it makes no items until this has run.
        /// </summary>
        public static void LoadSicherheit()
        {
            KontextItem.AllKontext.Clear();
            SicherPropertyItem.SicherPropertyList.Clear();
            BerechtigungenItem.BerechtigungenText.Clear();
            BerechtigungenItem.BerechtigungenList.Clear();

            foreach (SicherProperty sicherProperty in Enum.GetValues(typeof(SicherProperty)).Cast<SicherProperty>())
            {
                SicherPropertyItem sicherPropertyItem = new SicherPropertyItem(sicherProperty, Evrolor.Suite.Core.Services.SuiteI18N.Res(sicherProperty.Description(), null));
                SicherPropertyItem.SicherPropertyList.Add(sicherPropertyItem);
            }

            foreach (Berechtigungen permission in Enum.GetValues(typeof(Berechtigungen)).Cast<Berechtigungen>())
            {
                BerechtigungenItem.BerechtigungenText.Add(permission, Evrolor.Suite.Core.Services.SuiteI18N.Res(permission.Description(), null));
            }

            foreach (Berechtigungen permission in Enum.GetValues(typeof(Berechtigungen)).Cast<Berechtigungen>())
            {
                BerechtigungenItem.BerechtigungenList.Add(new BerechtigungenItem(permission, false));
            }
        }

        /// <summary>
        /// Walks the folder tree depth-first, making one KontextItem for treeFolder and then
        /// recursing into every child, so a shared tree of five folders yields five items for the
        /// group.
        /// </summary>
        private static void AddFolderKonext(int sicherGruppeId, Folder treeFolder, List<BerechtigungenTemp> allBerechtigungen)
        {
            new KontextItem(sicherGruppeId, treeFolder, allBerechtigungen);
            foreach (Folder childFolder in treeFolder.ChildFolders)
            {
                AddFolderKonext(sicherGruppeId, childFolder, allBerechtigungen);
            }
        }

        /// <summary>
        /// The user id is read outside the try, so the catch can use it to build the log message.
        /// </summary>
        public static void LoadGruppenForLoggedUser()
        {
            ulong loggedUserId = MitarbeiterService.GetLoggedUser().ID;
            try
            {
                SicherGruppe.MySicherGruppen.Clear();
                PersonalAkteDB.LoadSicherGruppen(loggedUserId, true);
                foreach (SicherGruppe gruppe in SicherGruppe.MySicherGruppen)
                {
                    FillKontextItem(gruppe, true);
                }
                // LoggedUserId is set only after loading succeeds. After a failure it keeps its
                // old value, so MySicherGruppenUpdate reloads on the next permission check.
                UserSicherheit.SicherheitInstance.LoggedUserId = loggedUserId;
            }
            catch (Exception ex)
            {
                // A message containing the "#0" token is logged as Important, with the token
                // replaced by the user's full name; any other exception is logged as an Error with
                // its details.
                if (ex.Message.Contains("#0"))
                    EvroLor.Utils.Data.BL.AppLogManager.Important(ex.Message.Replace("#0", MitarbeiterService.GetMitarbeiter(loggedUserId, false, false, false).FullName), EvroLor.Utils.LogAppModul.Global);
                else
                    EvroLor.Utils.Data.BL.AppLogManager.Error(ex, EvroLor.Utils.LogAppModul.Global);
            }
        }

        /// <summary>
        /// Loads the groups of another user, for editing rather than for checks, so FillKontextItem
        /// is called with furLogged false.
        /// </summary>
        public static void LoadSicherGruppen(ulong userId)
        {
            try
            {
                SicherGruppe.UserSicherGruppen.Clear();
                PersonalAkteDB.LoadSicherGruppen(userId, false);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("#0"))
                    EvroLor.Utils.Data.BL.AppLogManager.Important(ex.Message.Replace("#0", MitarbeiterService.GetMitarbeiter(userId, false, false, false).FullName), EvroLor.Utils.LogAppModul.Global);
                else
                    EvroLor.Utils.Data.BL.AppLogManager.Error(ex, EvroLor.Utils.LogAppModul.Global);
            }

            // This runs even if loading failed, so the user still gets an Eigen group and context
            // items.
            List<SicherGruppe> gruppen = SicherGruppe.UserSicherGruppen;

            // Each user is expected to have an Eigen group; one is constructed when none was
            // loaded.
            if (gruppen.Any(g => g.Typ == SicherGruppeTyp.Eigen) == false)
            {
                new SicherGruppe(SicherGruppeTyp.Eigen, null, userId, false);
            }

            foreach (SicherGruppe gruppe in gruppen)
            {
                // Eigen groups take the user's full name.
                if (gruppe.Typ == SicherGruppeTyp.Eigen)
                {
                    gruppe.SetUserName(MitarbeiterService.GetMitarbeiter(userId, false, false, false).FullName);
                }

                FillKontextItem(gruppe, false);
            }
        }
        /// <summary>
        /// Context items are made for every known group, including the folder items that are
        /// skipped for the logged user.
        /// </summary>
        public static void LoadSicherGruppenAll()
        {
            PersonalAkteDB.LoadSicherGruppenAll();

            foreach (SicherGruppe gruppe in SicherGruppe.AllSicherGruppen)
            {
                FillKontextItem(gruppe, false);
            }
        }

        /// <summary>
        /// An unknown id is ignored. Otherwise the group is added to the user's list with no
        /// duplicate check, and its context items are built in memory only.
        /// </summary>
        public static void ConnectGruppeWithUser(int gruppeId)
        {
            SicherGruppe gruppe = SicherGruppe.AllSicherGruppen.Find(g => g.SicherGruppeId == gruppeId);

            if (gruppe == null)
                return;

            SicherGruppe.UserSicherGruppen.Add(gruppe);

            FillKontextItem(gruppe, false);
        }

        /// <summary>
        /// Fetches the permission set once and passes it to every KontextItem made in this call, so
        /// each call costs one database read.
        /// </summary>
        public static void FillKontextItem(SicherGruppe gruppe, bool furLogged)
        {
            List<BerechtigungenTemp> allBerechtigungen = GetAllBerechtigungen();

            foreach (SicherPropertyItem sicherProperty in SicherPropertyItem.SicherPropertyList)
            {
                switch (sicherProperty.Item)
                {
                    // Folder items are made only for editing (furLogged false): one for all
                    // folders, the individual root on its own without its children, and then the
                    // whole shared tree. Gemeinsam groups get no individual folder.
                    case SicherProperty.PersonnelFiles:
                        if (!furLogged)
                        {
                            new KontextItem(gruppe.SicherGruppeId, sicherProperty.Item, Evrolor.Suite.Core.Services.SuiteI18N.Res("BerechtigungenAllFolders", null), allBerechtigungen);
                            if (gruppe.Typ != SicherGruppeTyp.Gemeinsam)
                                if (Folder.IndividualFolder != null)
                                    new KontextItem(gruppe.SicherGruppeId, Folder.IndividualFolder, allBerechtigungen);

                            if (Folder.GemeinsamFolder != null)
                                AddFolderKonext(gruppe.SicherGruppeId, Folder.GemeinsamFolder, allBerechtigungen);
                        }
                        break;

                    // Gives one item for all properties plus one for each property except the one
                    // whose SystemTyp is DocumentTyp; that property is covered by the DocTyps
                    // case.
                    case SicherProperty.Property:
                        new KontextItem(gruppe.SicherGruppeId, sicherProperty.Item, Evrolor.Suite.Core.Services.SuiteI18N.Res("BerechtigungenAllPropertys", null), allBerechtigungen);
                        foreach (Property item in Property.AllPropertys)
                        {
                            if (item.SystemTyp != SystemDocTyp.DocumentTyp)
                                new KontextItem(gruppe.SicherGruppeId, item, allBerechtigungen);
                        }
                        break;

                    // Document types are the values of the one property whose SystemTyp is
                    // DocumentTyp, so LoadProperties must run first.
                    case SicherProperty.DocTyps:
                        new KontextItem(gruppe.SicherGruppeId, sicherProperty.Item, Evrolor.Suite.Core.Services.SuiteI18N.Res("BerechtigungenAllDocumentTyps", null), allBerechtigungen);
                        foreach (PropertyWerte item in Property.AllPropertys.Find(p => p.SystemTyp == SystemDocTyp.DocumentTyp).PrWerte)
                        {
                            new KontextItem(gruppe.SicherGruppeId, item, allBerechtigungen);
                        }
                        break;

                    // Only an overall item is made, with no per-item entries.
                    case SicherProperty.SicherPropertys:
                        new KontextItem(gruppe.SicherGruppeId, sicherProperty.Item, Evrolor.Suite.Core.Services.SuiteI18N.Res("LogKategorieAlle", null), allBerechtigungen);                    
                        break;

                    // The same as SicherPropertys: one overall item.
                    case SicherProperty.History:
                        new KontextItem(gruppe.SicherGruppeId, sicherProperty.Item, Evrolor.Suite.Core.Services.SuiteI18N.Res("LogKategorieAlle", null), allBerechtigungen);
                        break;
                }
            }
        }
        
        /// <summary>
        /// Drops a group from memory only; it leaves the database and AllSicherGruppen untouched.
        /// Each list loses at most its first match.
        /// </summary>
        public static void RemoveGruppe(int gruppeId)
        {
            if (SicherGruppe.MySicherGruppen != null)
                if (SicherGruppe.MySicherGruppen.Any(g => g.SicherGruppeId == gruppeId))
                    SicherGruppe.MySicherGruppen.Remove(SicherGruppe.MySicherGruppen.Find(g => g.SicherGruppeId == gruppeId));

            if (SicherGruppe.UserSicherGruppen != null)
                if (SicherGruppe.UserSicherGruppen.Any(g => g.SicherGruppeId == gruppeId))
                    SicherGruppe.UserSicherGruppen.Remove(SicherGruppe.UserSicherGruppen.Find(g => g.SicherGruppeId == gruppeId));

            // The loop removes one matching KontextItem per pass and stops after a pass that finds
            // none. A group with three items takes four passes.
            bool finish = false;
            while (finish == false)
            {
                finish = true;
                if (KontextItem.AllKontext.Any(g => g.SicherGruppeId == gruppeId))
                {
                    KontextItem.AllKontext.Remove(KontextItem.AllKontext.Find(g => g.SicherGruppeId == gruppeId));
                    finish = false;
                }
            }
        }

        /// <summary>
        /// The database row is removed first; if that throws, the in-memory lists are left as they
        /// were. The group's KontextItems stay in AllKontext; RemoveGruppe removes those.
        /// </summary>
        public static void DeleteGruppe(int gruppeId)
        {
            PersonalAkteDB.DeleteGruppe(gruppeId);

            // Unlike the other two lists, MySicherGruppen is not checked for null here.
            if (SicherGruppe.MySicherGruppen.Any(g => g.SicherGruppeId == gruppeId))
                SicherGruppe.MySicherGruppen.Remove(SicherGruppe.MySicherGruppen.Find(g => g.SicherGruppeId == gruppeId));          

            if (SicherGruppe.UserSicherGruppen != null)
                if (SicherGruppe.UserSicherGruppen.Any(g => g.SicherGruppeId == gruppeId))
                    SicherGruppe.UserSicherGruppen.Remove(SicherGruppe.UserSicherGruppen.Find(g => g.SicherGruppeId == gruppeId));

            if (SicherGruppe.AllSicherGruppen.Any(g => g.SicherGruppeId == gruppeId))
                SicherGruppe.AllSicherGruppen.Remove(SicherGruppe.AllSicherGruppen.Find(g => g.SicherGruppeId == gruppeId));
        }

        public static List<BerechtigungenTemp> GetAllBerechtigungen()
        {
            return PersonalAkteDB.GetAllBerechtigungen();
        }

        /// <summary>
        /// Returns true when any of the logged user's groups holds a KontextItem for this property
        /// and context in which either Alles or the requested permission is checked. Because
        /// &amp;&amp; binds tighter than ||, the condition reads (Alles and checked) or (requested
        /// and checked). For example, a group whose item for property 5 has only Lesen checked
        /// passes KannIch_Propertys_Lesen(5) but fails KannIch_Propertys_Andern(5).
        /// </summary>
        private static bool KannIchBerechtigung(SicherProperty property, Berechtigungen berechtigungen, int kontextId)
        {
            if (UserSicherheit.SicherheitInstance.MySicherGruppen == null)
                return false;

            // May reload the groups and their context items before the search, so a change of
            // logged user is picked up.
            MySicherGruppenUpdate();

            foreach (SicherGruppe gruppe in UserSicherheit.SicherheitInstance.MySicherGruppen)
            {
                List<KontextItem> kontextList = KontextItem.AllKontext.FindAll(k => k.SicherGruppeId == gruppe.SicherGruppeId && k.Property == property && k.KontextId == kontextId).ToList();
                if (kontextList != null)
                    foreach (KontextItem kontext in kontextList)
                        if (kontext.BerechtigungenValue.Any(b => b.Item == Berechtigungen.Alles && b.IsChecked == true || b.Item == berechtigungen && b.IsChecked == true))
                        {
                            return true;
                        }
            }
            return false;
        }

        /// <summary>
        /// Skips the reload when the cached id matches the current logged user; a null cached id,
        /// or a different user, triggers LoadGruppenForLoggedUser.
        /// </summary>
        private static void MySicherGruppenUpdate()
        {
            if (UserSicherheit.SicherheitInstance.LoggedUserId != null && UserSicherheit.SicherheitInstance.LoggedUserId == MitarbeiterService.GetLoggedUser().ID)
                return;

            LoadGruppenForLoggedUser();
        }

        /// <summary>
        /// The SicherProperty checks always pass context 0, since these permissions are not tied to
        /// any one item.
        /// </summary>
        public static bool KannIch_SicherProperty_Lesen()
        {
            return KannIchBerechtigung(SicherProperty.SicherPropertys, Berechtigungen.Lesen, 0);
        }
        public static bool KannIch_SicherProperty_Hinzufugen()
        {
            return KannIchBerechtigung(SicherProperty.SicherPropertys, Berechtigungen.Hinzufugen, 0);
        }
        public static bool KannIch_SicherProperty_Andern()
        {
            return KannIchBerechtigung(SicherProperty.SicherPropertys, Berechtigungen.Andern, 0);
        }
        public static bool KannIch_SicherProperty_Loschen()
        {
            return KannIchBerechtigung(SicherProperty.SicherPropertys, Berechtigungen.Loschen, 0);
        }

        /// <summary>
        /// kontextId identifies the property whose permission is checked.
        /// </summary>
        public static bool KannIch_Propertys_Lesen(int kontextId)
        {
            return KannIchBerechtigung(SicherProperty.Property, Berechtigungen.Lesen, kontextId);
        }
        public static bool KannIch_Propertys_Hinzufugen(int kontextId)
        {
            return KannIchBerechtigung(SicherProperty.Property, Berechtigungen.Hinzufugen, kontextId);
        }
        public static bool KannIch_Propertys_Andern(int kontextId)
        {
            return KannIchBerechtigung(SicherProperty.Property, Berechtigungen.Andern, kontextId);
        }
        public static bool KannIch_Propertys_Loschen(int kontextId)
        {
            return KannIchBerechtigung(SicherProperty.Property, Berechtigungen.Loschen, kontextId);
        }

        /// <summary>
        /// kontextId identifies the document-type value being checked.
        /// </summary>
        public static bool KannIch_DokumentTyps_Lesen(int kontextId)
        {
            return KannIchBerechtigung(SicherProperty.DocTyps, Berechtigungen.Lesen, kontextId);
        }
        public static bool KannIch_DokumentTyps_Hinzufugen(int kontextId)
        {
            return KannIchBerechtigung(SicherProperty.DocTyps, Berechtigungen.Hinzufugen, kontextId);
        }
        public static bool KannIch_DokumentTyps_Andern(int kontextId)
        {
            return KannIchBerechtigung(SicherProperty.DocTyps, Berechtigungen.Andern, kontextId);
        }
        public static bool KannIch_DokumentTyps_Loschen(int kontextId)
        {
            return KannIchBerechtigung(SicherProperty.DocTyps, Berechtigungen.Loschen, kontextId);
        }
    }
}
