using System;
using System.Collections.ObjectModel;
using System.Linq;
using EvroLor;
using EvroLor.Common.Core;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.AbsenceManagement;
using EvroLor.Utils.ChangeLog;
using Evrolor.Common.Core;
using Evrolor.Zeiterfassung.Logic;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Exceptions;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using System.Collections.Generic;
using EvroLor.Utils.Data.BL;
using Evrolor.CommonDatabase;
using Evrolor.CommonDatabase.Core;
using EvroLor.CommonDatabase;
using Evrolor.Common;
using ApplicationException = Evrolor.Zeiterfassung.Data.Exceptions.ApplicationException;
using SystemException = Evrolor.Zeiterfassung.Data.Exceptions.SystemException;
using Property = EvroLor.Utils.Property;

namespace QuavaTor.Businnes.Service
{
    public class MitarbeiterService
    {

        #region Commitet

        public static List<SyncStatusOfUser> GetCalendarStatus(CalendarTyp calendarTyp)
        {
            return MitarbeiterDB.GetCalendarStatus(calendarTyp);
        }

        public static void FixErrorInOrganisationalUnit_has_User(long userId)
        {
            MitarbeiterDB.FixErrorInOrganisationalUnit_has_User(userId);
        }

        public static List<KeyValuePair<long, int>> GetAllUserHasUnitFromSQL()
        {
            return MitarbeiterDB.GetAllUserHasUnitFromSQL();
        }

        public static List<Evrolor.Zeiterfassung.Data.User> GetAllUsersFromSQL()
        {
            return MitarbeiterDB.GetAllUsersFromSQL();
        }

        public static bool IsLoggedUserLeaderOrAssistentFor(ulong userId)
        {
            return false;
        }

        /// <summary>
        /// Prüft anhand der Id, ob der eingeloggte User Abteilungsleiter des ausgewählten Mitarbeiters ist
        /// </summary>
        /// <param name="userId">User</param>
        /// <param name="unitUserLevel"></param>
        public static bool IsLeaderOrAssistent(ulong userId, int unitUserLevel)
        {
            return MitarbeiterDB.IsLeaderOrAssistent(userId, unitUserLevel);
        }

        /// <summary>
        /// Fügt neuen Mitarbeiter in EvroLor ein, aber ohne irgendwelche Verarbeitung auf Zeiterfassung seite.
        /// Z.B. im LoginsReport als Admin, wird dieses methode auch von Zeiterfassung aufgerufen, um sicher zu stellen, dass nur die EvroLor methode ausgeführt wird.
        /// </summary>
        public static UInt64 AddEmtyUser(string surname, string firstname)
        {
            return MitarbeiterDB.AddEmtyUser(surname, firstname);
        }

        public static void UpdateDefaultDeputy(ulong userId, ulong deputy)
        {
            MitarbeiterDB.UpdateDefaultDeputy(userId, deputy);
        }


        public static void UpdateUserProperty(ulong userId, DataTyp dataTyp, UserPropertyEnum propertyName, object propertyValue)
        {
            MitarbeiterDB.UpdateUserProperty(userId, dataTyp, propertyName, propertyValue);
        }

        public static void UpdateUserOneDateTimeProperty(ulong userId, string propertyName, DateTime propertyValue)
        {
            MitarbeiterDB.UpdateUserOneDateTimeProperty(userId, propertyName, propertyValue);
        }

        public static int? GetDateListIDWithName(string dateListName)
        {
            return MitarbeiterDB.GetDateListIDWithName(dateListName);
        }

        #endregion

        #region GetUserList LOKAL DB

        public static void UpdateUserSid(ulong userId, string newSid)
        {
            MitarbeiterDB.UpdateUserSid(userId, newSid);
        }

        /// <summary>
        /// Lädt die aktullen Daten des eingeloggten Mitarbeiters aus der Datenbank.
        /// </summary>
        public static AbsenceUser GetLoggedUser()
        {
            // Reads the LoggedUser property of the SingletoneUM singleton; this method runs no
            // query of its own. Throughout this class a logged user with ID 0 is handled as the
            // admin, as the comment in GetMitarbeiter marks it, and usually passes every check.
            return SingletoneUM.Instance.am.LoggedUser;
        }

        public static UInt64 GetLoggedUserId()
        {
            return GetLoggedUser().ID;
        }

        public static List<AbsenceUser> GetAllUser()
        {
            // The unit with ID -1 and the level argument 2 are the same values
            // FillGlobalCacheNormalUser passes in its branch for a logged user with ID 0 who holds
            // MITARBEITER_ALLE_SEHEN. The result is a list of AbsenceUser objects, not cache
            // entries.
            return AbteilungDB.GetUserListLight(new EvroLor.UserManagement.OrganisationalUnit { ID = -1 }, 2, false);
        }

        /// <summary>
        /// Collects the entries flagged LoggedUserIsLeadeOrAsistent, first from the main list and
        /// then from the alias list, so a user with alias assignments can appear once per alias
        /// besides the main entry. The items are the cache objects themselves, so changes to them
        /// change the cache. Both lists must already be filled; a null list makes the foreach
        /// throw.
        /// </summary>
        public static List<Mitarbeiter> GetAllMitarbeiterFromLoggedLeader()
        {
            List<Mitarbeiter> ergebnis = new List<Mitarbeiter>();

            foreach (var item in GlobalCache.Instance.mitarbeiter)
            {
                if (item.LoggedUserIsLeadeOrAsistent)
                {
                    ergebnis.Add(item);
                }
            }

            foreach (var item in GlobalCache.Instance.mitarbeiterAlias)
            {
                if (item.LoggedUserIsLeadeOrAsistent)
                {
                    ergebnis.Add(item);
                }
            }

            return ergebnis;
        }

        /// <summary>
        /// Ermittlet die Mitarbeiter inklusive Abteilungsinformationen.
        /// </summary>
        /// <returns>Liste von Mitarbeitern</returns>
        public static List<Mitarbeiter> ErmittleMitarbeiter()
        {
            return MitarbeiterDB.ErmittleMitarbeiter();
        }

        #endregion

        /// <summary>
        /// Testet ob Beginn des Monats gesucht wird, in dem Mitarbeiter letztes Woche in Firma kommt
        /// </summary>
        /// <param name="mitarbeiterid"></param>
        /// <param name="monat"></param>
        /// <param name="eintrittsdatum"></param>
        /// <returns></returns>
        public static bool IsMonatDesEintritts(UInt64 mitarbeiterid, DateTime monat, ref DateTime? eintrittsdatum)
        {
            bool istMonatDesEintritts = false;

            // GetUser makes two database calls (the user and its obligatory substitution number)
            // even though only EntryDate is used here.
            Evrolor.Common.Core.Zeiterfassung.ZeiterfassungUser employee = GetUser(mitarbeiterid, false, false, false, false, false).ToZeiterfassungUser();

            if (employee.EntryDate.HasValue)
            {
                DateTime monatsanfang = employee.EntryDate.Value;
                eintrittsdatum = monatsanfang;

                // dtNow only supplies the current local UTC offset, which both boundary values
                // below are built with.
                DateTimeOffset dtNow = new DateTimeOffset(DateTime.Now);


                // Lower bound: midnight on the first of the entry month, moved back one month.
                DateTimeOffset vorjahr = new DateTimeOffset(monatsanfang.Year, monatsanfang.Month, 1, 0, 0, 0, dtNow.Offset).AddMonths(-1);
                // Upper bound: the last second of the entry month plus one second, i.e. midnight
                // on the first day of the following month. DaysInMonth handles months of 28 to 31
                // days.
                DateTimeOffset letzterMonatAktJ = new DateTimeOffset(monatsanfang.Year, monatsanfang.Month, DateTime.DaysInMonth(monatsanfang.Year, monatsanfang.Month), 23, 59, 59, dtNow.Offset).AddSeconds(1);

                // monat is a DateTime and is converted implicitly to DateTimeOffset for both
                // comparisons. Both are strict, so a value exactly on either bound does not count.
                if (monat > vorjahr && monat < letzterMonatAktJ)
                {
                    istMonatDesEintritts = true;
                }
            }
            return istMonatDesEintritts;
        }

        public static Mitarbeiter ErmittleAktuellEingeloggtenMitarbeiter()
        {
            return LoginDB.ErmittleEingeloggtenMitarbeiter();
        }

        public static Mitarbeiter GetEingeloggtenMitarbeiter()
        {
            return LoginDB.ErmittleEingeloggtenMitarbeiter();
        }

        public static Benutzer GetEingeloggtenBenutzer()
        {
            return LoginDB.ErmittleEingeloggtenBenutzer();
        }

        public static Evrolor.Zeiterfassung.Data.User GetEingeloggtenUser()
        {
            return LoginDB.ErmittleEingeloggtenUser();
        }

        public static void SetUserSettings(UInt64 id, string key, string value)
        {
            MitarbeiterDB.SetUserSettings(id, key, value);
        }

        public static UInt64 GetUserIDByLoginName(string name)
        {
            return MitarbeiterDB.GetUserIDByLoginName(name);
        }

        /// <summary>
        /// Holt einen Mitarbeiter vom der Datenbank. Dabei wird ein Dirty-Read (Read uncommitted) gemacht.
        /// </summary>
        public static AbsenceUser GetAbsenceUser(UInt64 userId, bool refresh = false)
        {
            // With refresh, the user is first dropped from AbsenceUserManagerStatic.
            // GetMitarbeiter then reloads the employee from the database and replaces the cache
            // entry. Without refresh, the AbsUser returned is the one held by the cached
            // Mitarbeiter, so changes to it are visible to every other cache reader.
            if (refresh)
            {
                EvroLor.Utils.Data.BL.AbsenceUserManagerStatic.RemoveItem(userId);
            }

            return GetMitarbeiter(userId, refresh).AbsUser;
        }

        /// <summary>
        /// Holt alle Mitarbeiter vom der Datenbank. Dabei wird ein Dirty-Read (Read uncommitted) gemacht.
        /// </summary>
        public static List<Evrolor.Zeiterfassung.Data.User> GetLoginUsers()
        {
            return MitarbeiterDB.GetLoginUsers();
        }

        /// <summary>
        /// Mitarbeiter mit der Abteilung in der als ALias zugeordnet ist
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public static Mitarbeiter GetAlias(UInt64 userId, int unitId)
        {
            // Linear scan of the alias list for the pair of user ID and unit ID; the first match
            // is returned as the cache object itself. It returns null when that user has no alias
            // in that unit, and it throws if the alias list has not been filled.
            Mitarbeiter m = null;
            foreach (var mit in GlobalCache.Instance.mitarbeiterAlias)
            {
                if (mit.ID == userId && mit.OrgUnit.ID == unitId)
                {
                    m = mit;
                    break;
                }
            }
            return m;
        }

        /// <summary>
        /// Holt einen Mitarbeiter vom der Datenbank. Dabei wird ein Dirty-Read (Read uncommitted) gemacht.
        /// !!! Was zurückgegeben wird kann ein shallow copy classe aus Cache sein - keine deepcopy, auch wenn dieses methode nicht statisch ist deshalb nur shallow properties änderen
        ///                                                                          keine eigene tiefe Property!!! sonst bei RefreshImCache(result) wird GlobalCache.Instance.mitarbeiter öfter geändert
        /// </summary>
        public static Mitarbeiter GetMitarbeiter(UInt64 id, bool refresh = false, bool withoutCache = false, bool isNullOk = false)
        {
            // startTime and the two AppLogManager counters at the end measure every non-admin
            // call, cache hits included. The ID 0 branch returns before reaching them.
            DateTime startTime = DateTime.Now;
            string test = "";            
            Mitarbeiter erg = null;

            // ID 0 never touches the cache: each call builds a new admin object with an empty
            // AbsenceUser, unit ID 0 and its property values. Changes a caller makes to it are
            // lost on the next call.
            if (id == 0) // admin
            {
                erg = new Mitarbeiter();
                erg.ID = 0;
                erg.AbsUser = new AbsenceUser();
                erg.FirstName = "Admin";
                erg.SurName = "Evrolor";
                erg.OrgUnit = new Evrolor.Zeiterfassung.Data.OrganisationalUnit();
                erg.OrgUnit.ID = 0;
                erg.ListProperty = Facade.Instance.GetPropertysWithValue(id, Property.PropertyAppType.Mitarbeiter);
                return erg;
            }
            else if (refresh)
            {
                // Refresh path: always reads the database, passing true as the second argument,
                // and attaches the property values. Unless withoutCache is set, RefreshImCache
                // then replaces the cached entry and its aliases. With withoutCache the fresh
                // object is returned while the cache keeps the old one.
                erg = MitarbeiterDB.GetMitarbeiter(id, true);
                erg.ListProperty = Facade.Instance.GetPropertysWithValue(id, Property.PropertyAppType.Mitarbeiter);
                test = "a";
                if (!withoutCache)
                {
                    RefreshImCache(erg);
                    test += "b";
                }
            }
            else
            {
                // Lazy first fill of the global cache. Only this method and
                // GetMitarbeiterWithPersonnelNumber do it; the other cache readers in this class
                // expect the lists to exist.
                if (GlobalCache.Instance.mitarbeiter == null)
                {
                    GlobalCache.Instance.FillGlobalCache();
                }
                // Find returns the first main entry with that ID as the cache reference itself,
                // which is why the summary warns that only its shallow properties may be changed.
                erg = GlobalCache.Instance.mitarbeiter.Find(x => x.ID == id);
                test += "c";
                if (erg == null)
                {
                    // Fallback to the alias list returns the first alias entry for the ID, with
                    // IsAlias set and the alias unit as OrgUnit, rather than loading the main
                    // record.
                    erg = GlobalCache.Instance.mitarbeiterAlias.Find(x => x.ID == id);
                    test += "d";

                    // With isNullOk a miss in both lists returns null without any database access.
                    // Otherwise the employee is loaded from the database.
                    if (erg == null && !isNullOk)
                    {
                        erg = MitarbeiterDB.GetMitarbeiter(id);
                        erg.ListProperty = Facade.Instance.GetPropertysWithValue(id, Property.PropertyAppType.Mitarbeiter);
                        test += "e";
                        // Only when caching is allowed is the leader flag worked out and the
                        // object appended, so later lookups find it in the cache. With
                        // withoutCache the loaded object is returned uncached and without that
                        // flag.
                        if (!withoutCache && id > 0) // !!! falls id = 0 aus unbekannter Grund
                        {
                            test += "f";
                            List<AbsenceUser> leaderReihung = new List<AbsenceUser>();

                            // Same leader calculation as in RefreshImCache and
                            // FillGlobalCacheNormalUser: take the units returned by
                            // GetLeaderOrgUnitOfUser for the logged user with argument 3, then
                            // gather their users including aliases. A change to the rule has to be
                            // made in all three places.
                            if (Facade.Instance.GetLoggedUser().ID != 0)
                            {
                                leaderReihung = new List<AbsenceUser>();
                                EvroLor.UserManagement.OrganisationalUnitList szu =                                     
                                    GetLeaderOrgUnitOfUser(Facade.Instance.GetLoggedUser().ID, 3);
                                test += "g";
                                foreach (AbsenceOrganisationalUnit item in szu)
                                {
                                    leaderReihung.AddRange(Facade.Instance.GetUserListOnlyInOrgUnitWithAlias(item));
                                    test += "h";
                                }
                            }

                            // For the admin (logged ID 0) every employee counts as led; for anyone
                            // else the employee must be among the gathered users.
                            if (Facade.Instance.GetLoggedUser().ID == 0 || leaderReihung.Any(a => a.ID == erg.ID))
                            {
                                erg.LoggedUserIsLeadeOrAsistent = true;
                                test += "i";
                            }
                            // Appends to the main list only; the alias list is left as it is.
                            GlobalCache.Instance.mitarbeiter.Add(erg);
                            test += "j";
                        }
                    }
                }
            }

            // GetMitarbeiterCount and GetMitarbeiterTime are static counters that sum up calls and
            // elapsed time across the process.
            AppLogManager.GetMitarbeiterCount += 1;
            AppLogManager.GetMitarbeiterTime += (DateTime.Now - startTime);

            return erg;
        }

        /// <summary>
        /// Holt einen Mitarbeiter anhand Personalnummer aus dem Cache!!!.
        /// </summary>
        public static Mitarbeiter GetMitarbeiterWithPersonnelNumber(string personnelNumber)
        {
            Mitarbeiter erg = null;
            // A null, empty or whitespace personnel number returns null before the cache is
            // touched or filled.
            if (string.IsNullOrWhiteSpace(personnelNumber))
            {
                return erg;
            }
            if (GlobalCache.Instance.mitarbeiter == null)
            {
                GlobalCache.Instance.FillGlobalCache();
            }
            // Searches only the main list, not aliases, with ordinal string equality, so
            // surrounding spaces or different letter case give no match.
            erg = GlobalCache.Instance.mitarbeiter.Find(x => x.PersonnelNumber == personnelNumber);
            return erg;
        }

        /// <summary>
        /// Lädt alle Mitarbeiter einer Abteilung neu in den Cache.
        /// </summary>
        public static void RefreshCacheForMitarbeiterInAbteilung(int unitId)
        {
            // The matching entries are collected first because GetMitarbeiter with refresh calls
            // RefreshImCache, which removes from and adds to this same list. Doing that inside the
            // foreach over it would break the enumeration. Only the main unit is matched;
            // RefreshImCache rebuilds the alias copies of each reloaded user anyway.
            List<Mitarbeiter> inAbteilung = new List<Mitarbeiter>();
            foreach (var item in GlobalCache.Instance.mitarbeiter)
            {
                if (item.OrgUnit.ID == unitId)
                {
                    inAbteilung.Add(item);
                }
            }

            // Each call reloads one employee from the database and replaces it in the cache,
            // moving it to the end of the list.
            foreach (var item in inAbteilung)
            {
                GetMitarbeiter(item.ID, true);
            }
        }

        public static bool MitarbeiterIsInCache(UInt64 id)
        {
            // Looks only at the main list; MitarbeiterIsInCacheORAlias below also checks aliases.
            // Both throw if the lists are not filled.
            bool gefunden = false;
            foreach (var item in GlobalCache.Instance.mitarbeiter)
            {
                if (item.ID == id)
                {
                    gefunden = true;
                    break;
                }
            }
            return gefunden;
        }

        public static bool MitarbeiterIsInCacheORAlias(UInt64 id)
        {
            // Any short-circuits, so the alias list is scanned only when the main list has no
            // match.
            return GlobalCache.Instance.mitarbeiter.Any(m => m.ID == id) || GlobalCache.Instance.mitarbeiterAlias.Any(m => m.ID == id);
        }

        /// <summary>
        /// Puts a freshly loaded employee into the cache: it works out the leader flag, replaces
        /// the main entry, rebuilds every alias copy from the new data and drops the user's cached
        /// working-time definitions, so they are loaded again. It is called from the refresh path
        /// of GetMitarbeiter.
        /// </summary>
        private static void RefreshImCache(Mitarbeiter m)
        {
            #region detailsGlobal


            // Same leader calculation as in GetMitarbeiter; the logged user's led units come from
            // GetLeaderOrgUnitOfUser with argument 3.
            List<AbsenceUser> leaderReihung = new List<AbsenceUser>();

            if (Facade.Instance.GetLoggedUser().ID != 0)
            {
                leaderReihung = new List<AbsenceUser>();
                EvroLor.UserManagement.OrganisationalUnitList szu = GetLeaderOrgUnitOfUser(Facade.Instance.GetLoggedUser().ID, 3);

                foreach (AbsenceOrganisationalUnit item in szu)
                {
                    leaderReihung.AddRange(Facade.Instance.GetUserListOnlyInOrgUnitWithAlias(item));
                }
            }

            // The flag is only ever set to true here, never cleared, so it depends on m being the
            // object just loaded from the database in GetMitarbeiter.
            if (Facade.Instance.GetLoggedUser().ID == 0 || leaderReihung.Any(a => a.ID == m.ID))
            {
                m.LoggedUserIsLeadeOrAsistent = true;
            }
            #endregion


            // Vorhandenen Eintrag anpassen
            foreach (var item in GlobalCache.Instance.mitarbeiter)
            {
                // Only the first entry with that ID is removed. The break right after Remove stops
                // the foreach before the modified list is enumerated again.
                if (item.ID == m.ID)
                {
                    GlobalCache.Instance.mitarbeiter.Remove(item);
                    break;
                }
            }

            // The new object is appended at the end, so a refreshed employee changes position in
            // the main list.
            GlobalCache.Instance.mitarbeiter.Add(m);
            #region Alias
            // Alias sammeln
            List<Mitarbeiter> globCacheAlias = new List<Mitarbeiter>();
            // Old alias entries are gathered into a separate list first, because the loop below
            // removes from and adds to mitarbeiterAlias.
            foreach (var item in GlobalCache.Instance.mitarbeiterAlias)
            {
                if (item.ID == m.ID)
                {
                    globCacheAlias.Add(item);
                }
            }

            // Alias ersetzen
            Evrolor.Zeiterfassung.Data.OrganisationalUnit orgUnit = null;
            foreach (var item in globCacheAlias)
            {
                // Each alias copy is built from the new main object through the Mitarbeiter copy
                // constructor, so it carries the reloaded data; only IsAlias and OrgUnit are then
                // set for the alias.
                Mitarbeiter mitarbeiter = new Mitarbeiter(m);
                mitarbeiter.IsAlias = true;

                // OrgUnit auslesen
                foreach (var a in GlobalCache.Instance.mitarbeiterAlias)
                {
                    // Finds the old alias entry, using whatever Equals the type defines, keeps its
                    // unit for the new copy and removes it before the copy is added. Each old
                    // alias entry is thus replaced by one new one in its own unit.
                    if (item.Equals(a))
                    {
                        orgUnit = a.OrgUnit;
                        GlobalCache.Instance.mitarbeiterAlias.Remove(a);
                        break;
                    }
                }
                mitarbeiter.OrgUnit = orgUnit;
                GlobalCache.Instance.mitarbeiterAlias.Add(mitarbeiter);
            }
            #endregion alias
            // Which definition cache is cleared depends on IstHistorischeArbeitszeitAktiv: the
            // per-day definitions when historic working times are on, the per-weekday ones
            // otherwise. Both are changed under the same AZDefinition_lock.
            lock (EvroLor.Utils.DBCache.Instance.AZDefinition_lock)
            {
                // Keys are collected with ToList before removing, so the dictionary is not changed
                // while its key collection is being enumerated.
                if (m.IstHistorischeArbeitszeitAktiv)
                {
                    var myKeys = EvroLor.Utils.DBCache.Instance.AZDefinitionenDerTage.Keys.Where(c => c.Contains(m.ID + "_")).ToList();
                    foreach (var key in myKeys)
                    {
                        EvroLor.Utils.DBCache.Instance.AZDefinitionenDerTage.Remove(key);
                    }
                }
                else
                {
                    var myKeys = EvroLor.CommonDatabase.DBCache.Instance.AZDefinitionenDerWochentage.Keys.Where(c => c.Contains(m.ID + "_")).ToList();
                    foreach (var key in myKeys)
                    {
                        EvroLor.CommonDatabase.DBCache.Instance.AZDefinitionenDerWochentage.Remove(key);
                    }
                }
            }
        }
        /// <summary>
        /// Änderung der Mitarbeiter - wird aus MitarbeiterImEx entnommen
        /// </summary>
        public static void AktualisiereMitarbeiterdaten(List<MitarbeiterImEx> mitarbeiterliste)
        {
            MitarbeiterDB.AktualisiereMitarbeiterdaten(mitarbeiterliste);
        }

        /// <summary>
        /// Liefert alle Abteilungen in denen der Mitarbeiter zugeordnet ist.
        /// </summary>
        /// <param name="kontextId">Mitarbeiter Id</param>
        /// <returns>Liste von Abteilungen</returns>
        public static List<Abteilung> GetAbteilungenDesMitarbeiters(UInt64 kontextId)
        {
            // Scans every department with its member list, adding a department once for each
            // member entry with the ID. The result is in department order and empty when the ID is
            // not found.
            List<Abteilung> liste = new List<Abteilung>();
            foreach (var item1 in AbteilungService.ErmittleAlleAbteilungen())
            {
                foreach (var item2 in item1.Mitarbeiter)
                {
                    if (item2.ID == kontextId)
                    {
                        liste.Add(item1);
                    }
                }
            }
            return liste;
        }

        /// <summary>
        /// Liefert alle Mitarbeiter, die für die Excel-Stundenzettelausgabe in Frage kommen. D.h. alle Mitarbeiter, die die Zeiterfassung aktiv haben.
        /// </summary>
        /// <returns>Mitarbeiterliste</returns>
        public static List<Mitarbeiter> GetAlleAktivenMitarbeiter()
        {
            // The search object sets only aktiv, so every other search criterion keeps its
            // default.
            return MitarbeiterDB.SucheMitarbeiter(new MitarbeiterSuche() { aktiv = true });
        }

        /// <summary>
        /// Die Rüstzeit des Mitarbeiters
        /// </summary>
        /// <param name="mitarbeiterId">ID des Mitarbeiters</param>
        /// <returns>Rüstzeit</returns>
        public static int GetRuestzeitDesMitarbeiters(UInt64 mitarbeiterId)
        {
            return GetMitarbeiterEinstellungen(mitarbeiterId, false).Ruestzeit;
        }

        public static void FillMitarbeiterEinstellungenCache()
        {
            // The background settings worker is started only when its previous run has ended, so
            // repeated calls don't run two fills at once.
            if (GlobalCache.Instance.globalWorkers.workerMitarbeiterEinstellungen_IsEnded())
            {
                GlobalCache.Instance.globalWorkers.workerMitarbeiterEinstellungen_Start();
            }
        }

        public static void WaitMitarbeiterEinstellungenWorker()
        {
            // The do-while waits at least once and keeps waiting until waitWorker_IsEnded turns
            // true.
            do
            {
                GlobalCache.Instance.globalWorkers.WaitWorkerMitarbeiterEinstellungen();
            }
            while (GlobalCache.Instance.globalWorkers.waitWorker_IsEnded == false);
        }

        /// <summary>
        /// Returns the settings of an employee with the values it inherits merged in (time
        /// recording, fuerVerwaltung false), using the per-user cache under me_lock. Settings
        /// loaded on a cache miss are only cached when needCacheFill is set or no background
        /// settings worker exists. This keeps them from clashing with an entry the worker adds
        /// later, since Dictionary.Add throws on a duplicate key.
        /// </summary>
        public static MitarbeiterEinstellungen GetMitarbeiterEinstellungen(UInt64 mitarbeiterId, bool needCacheFill = false)
        {
            // The whole lookup, database load and insert run under me_lock, so two callers can't
            // both miss and add the same key. A slow load blocks every other settings reader until
            // it finishes.
            lock (GlobalCache.Instance.me_lock)
            {
                MitarbeiterEinstellungen erg = null;
                if (!GlobalCache.Instance.EinstellungenDesMitarbeiters.TryGetValue(mitarbeiterId, out erg))
                {
                    // kontext type Mitarbeiter with false as the third argument; the result is
                    // cast straight to MitarbeiterEinstellungen.
                    erg = (MitarbeiterEinstellungen)EinstellungenService.ErmittleEinstellungen(mitarbeiterId, KontextTyp.Mitarbeiter, false);
                    if (needCacheFill || GlobalCache.Instance.globalWorkers.workerMitarbeiterEinstellungen == null)
                    {
                        GlobalCache.Instance.EinstellungenDesMitarbeiters.Add(mitarbeiterId, erg);
                    }
                }
                // Every caller gets the same cached instance, so a change made through one
                // reference is seen by all the others, including Mitarbeiter.Einstellungen set
                // from it.
                return erg;
            }
        }

        public static bool IsOverTime(UInt64 mitarbeiterId)
        {
            // ID 0 always gives true, as the existing note on writing time stamps under ID 0
            // states.
            if (mitarbeiterId == 0)
            {
                return true; //Zeiterfassungzeitstempel bei criticals auf MyId = 0 schreiben;
            }
            MitarbeiterEinstellungen me = GetMitarbeiterEinstellungen(mitarbeiterId);
            // True when time recording is off for this employee or off globally
            // (GlobalCache.zeAktiv); false only when both are on.
            return !me.ZeiterfassungAktiv || !GlobalCache.Instance.zeAktiv;
        }

        /// <summary>
        /// Ermittlet die Mitarbeiter einer Abteilung.
        /// </summary>
        /// <param name="orgUnit">Ergebnis</param>
        /// <returns>Liste von Mitarbeitern</returns>
        public static List<Mitarbeiter> Nachladen(EvroLor.UserManagement.OrganisationalUnit orgUnit)
        {
            // Each user returned by GetUserList with the arguments 1, 0 and false is converted
            // into a new Mitarbeiter, not taken from the cache. Any failure is logged and rethrown
            // as SystemException with the resource key FehlerDbMitarbeiterNachladen, keeping the
            // original as inner exception.
            List<Mitarbeiter> result = new List<Mitarbeiter>();
            try
            {
                List<AbsenceUser> ul = SingletoneUM.Instance.am.GetUserList(orgUnit, 1, 0, false);
                foreach (var item in ul)
                {
                    var user = new Mitarbeiter(Evrolor.CommonDatabase.Core.AbsenceManagementConversions.ToZeiterfassungUser(item));
                    result.Add(user);
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDbMitarbeiterNachladen", exc);
            }
            return result;
        }

        public static void MitarbeiterNachladen(ref Abteilung abteilung, bool allChild = false)
        {
            List<Mitarbeiter> ergebnis;
            // The unit is looked up by ID in the trees of authorised units, so a department the
            // logged user may not see yields no unit.
            EvroLor.UserManagement.OrganisationalUnit gefundeneOU = AbteilungService.GetAuthOrgUnits(true).GetOrganisationalUnitByIDInTrees(abteilung.ID);

            // An unknown or unauthorised department gets an empty list rather than null, so
            // callers can enumerate abteilung.Mitarbeiter either way.
            if (gefundeneOU != null)
            {
                // With allChild the unit and all its sub-units are loaded recursively; otherwise
                // only the unit's own users.
                if (allChild)
                {
                    ergebnis = MitarbeiterNachladenRecursive(gefundeneOU);
                }
                else
                {
                    ergebnis = MitarbeiterService.Nachladen(gefundeneOU);
                }
            }
            else
            {
                ergebnis = new List<Mitarbeiter>();
            }

            abteilung.Mitarbeiter = ergebnis;
        }

        /// <summary>
        ///  Mitarbeiter aus Cache
        /// Nicht vergessen Clone zu machen bei Notwendigkeit
        /// </summary>
        /// <returns></returns>
        public static List<Mitarbeiter> GetAllMitarbeiters()
        {
            // Returns the live cache list, not a copy; adding, removing or sorting through it
            // changes the cache for everyone, hence the note about cloning.
            return GlobalCache.Instance.mitarbeiter;
        }

        /// <summary>
        /// Mitarbeiter aus Cache
        /// </summary>
        /// <param name="unitId"></param>
        /// <param name="withDeactivated"></param>
        /// <returns></returns>
        public static List<Mitarbeiter> GetMitarbeitersOnyInUnit(int unitId, bool withDeactivated)
        {
            List<Mitarbeiter> erg = new List<Mitarbeiter>();
            foreach (Mitarbeiter item in GlobalCache.Instance.mitarbeiter)
            {
                // The non-short-circuit | evaluates both operands; a hidden user (AppVisible
                // false) is taken only when withDeactivated is set.
                if (item.AbsUser.AppVisible | withDeactivated)
                {
                    // Matches any of the employee's departments, not only OrgUnit, so an employee
                    // assigned to several units is found in each. Only the main list is searched.
                    if (item.Abteilungen.Any(a => a.ID == unitId))
                    {
                        erg.Add(item);
                    }
                }
            }
            return erg;
        }
        public static List<Mitarbeiter> GetAllAlias()
        {
            // Live alias list, with the same caveats as GetAllMitarbeiters.
            return GlobalCache.Instance.mitarbeiterAlias;
        }
        #region privater Code für Ermittlung der Mitarbeiter

        private static List<Mitarbeiter> MitarbeiterNachladenRecursive(EvroLor.UserManagement.OrganisationalUnit orgUnit)
        {
            List<Mitarbeiter> erg = new List<Mitarbeiter>();
            // Depth first: the employees of all child units come before those of the unit itself,
            // and a user assigned to several of these units appears once per unit.
            foreach (EvroLor.UserManagement.OrganisationalUnit childUnit in orgUnit.OrganisationalUnits)
            {
                erg.AddRange(MitarbeiterNachladenRecursive(childUnit));
            }
            erg.AddRange(Nachladen(orgUnit));
            return erg;
        }


        public static AbsenceUser GetUser(UInt64 userId, bool getExclusion = false, bool getRegion = false, bool getDeputy = false, bool getNTSID = false, bool isWithoutCache = false)
        {
            // The database call and the substitution count below are two separate reads. The count
            // overwrites whatever the first read set, and SetUser saves it separately again.
            AbsenceUser erg = MitarbeiterDB.GetUser(userId, getExclusion, getRegion, getDeputy, getNTSID, isWithoutCache);
            erg.ObligatorySubstitutionNumber = MitarbeiterDB.GetObligatorySubstitutesNumber(userId);

            return erg;
        }

        public static bool GetUserProperty1(ulong userId)
        {
            return MitarbeiterDB.GetUserProperty1(userId);
        }

        /// <summary>
        /// Flattens a holiday list tree in pre-order: the list itself, then each child's subtree in
        /// order. Example: parent P with children A and B, where A has child A1, gives P, A, A1, B.
        /// </summary>
        private static DateListCollection GetSequencialHolidayLists(Datelist item)
        {
            DateListCollection result = new DateListCollection();
            result.Add(item);
            foreach (Datelist child in item.Children)
            {
                result.AddRange(GetSequencialHolidayLists(child));
            }
            return result;
        }

        public static DateListCollection GetHolidays()
        {
            // Lazy build of the holiday cache; SetUserHolidayList resets it to null so the next
            // call rebuilds it.
            if (GlobalCache.Instance.HolidaysCache == null)
            {
                GlobalCache.Instance.HolidaysCache = new DateListCollection();
                // FeiertageDerBenutzer is created here together with the holiday cache, so the
                // per-user lists derived from an older holiday cache are dropped whenever it is
                // rebuilt. GetHolidaysOfUser reads this dictionary before calling GetHolidays.
                GlobalCache.Instance.FeiertageDerBenutzer = new Dictionary<UInt64, List<CalendarDate>>();
                DateListCollection parentHolidaysList = MitarbeiterDB.GetHolidays();
                // The first element of the cache is always a new, empty Datelist, placed before
                // the flattened trees loaded from the database.
                GlobalCache.Instance.HolidaysCache.Add(new Datelist());
                foreach (var item in parentHolidaysList)
                {
                    GlobalCache.Instance.HolidaysCache.AddRange(GetSequencialHolidayLists(item));
                }
            }

            return GlobalCache.Instance.HolidaysCache;
        }


        public static List<TimeTableHoliday> GetHolidaysOfUser(UInt64 userId, DateTimeOffset datum)
        {
            // The per-user lookup and the insert run under Feiertage_lock, so two callers for the
            // same user don't both add it.
            lock (GlobalCache.Instance.Feiertage_lock)
            {
                List<TimeTableHoliday> erg = new List<TimeTableHoliday>();
                List<CalendarDate> calDateList;
                // Cache hit: filter the stored dates of this user for the requested day.
                if (GlobalCache.Instance.FeiertageDerBenutzer.TryGetValue(userId, out calDateList))
                {
                    // A holiday matches when its value for datum's year equals datum.Date,
                    // midnight of that day. Each match becomes a TimeTableHoliday whose Multiplier
                    // is VacationSubtractionValue converted to double.
                    erg.AddRange((from hd in calDateList
                                  where hd.GetHolidayValue(datum.Year) == datum.Date
                                  select new TimeTableHoliday() { Name = hd.Name, Multiplier = (double)hd.VacationSubtractionValue }));
                    return erg;
                }
                else
                {
                    // Cache miss: the user's dates are every CalendarDate of each holiday list
                    // whose UserList contains the user, stored once per user and reused for every
                    // later date. The same day filter then runs on the new list.
                    GlobalCache.Instance.FeiertageDerBenutzer.Add(userId, calDateList = (from d in GetHolidays()
                                                                                        where d.UserList.Exists(u => u.ID == userId)
                                                                                        from s in d.GetAllDates()
                                                                                        select s).ToList());
                    erg.AddRange((from hd in calDateList
                                  where hd.GetHolidayValue(datum.Year) == datum.Date
                                  select new TimeTableHoliday() { Name = hd.Name, Multiplier = (double)hd.VacationSubtractionValue }));
                    return erg;
                }
            }
        }

        #endregion

        public static bool UserHasPersonalcalendarSync(UInt64 userID)
        {
            return MitarbeiterDB.UserHasPersonalcalendarSync(userID);
        }

        public static bool ExchangeSyncOwnInPublic(UInt64 userID)
        {
            return MitarbeiterDB.ExchangeSyncOwnInPublic(userID);

        }

        public static bool UserHasMembersInPersonalcalendarSync(UInt64 userID)
        {
            return MitarbeiterDB.UserHasMembersInPersonalcalendarSync(userID);
        }

        public static string GetUserPassword(UInt64 userID)
        {
            return MitarbeiterDB.GetUserPassword(userID);
        }

        public static bool HatEsPassword(UInt64 userID)
        {
            return MitarbeiterDB.HatEsPassword(userID);

        }
        public static string GetUserNTSID(UInt64 userID)
        {
            return MitarbeiterDB.GetUserNTSID(userID);

        }

        public static System.Collections.ObjectModel.ObservableCollection<AbsenceUser> GetResponsibleUsersForUser(ulong userID)
        {
            // GetUser makes two database calls before the responsible users are read; the copy
            // into an ObservableCollection keeps the order of the list.
            System.Collections.ObjectModel.ObservableCollection<AbsenceUser> result = new System.Collections.ObjectModel.ObservableCollection<AbsenceUser>();
            List<AbsenceUser> list = MitarbeiterDB.GetResponsibleUsersForUser(GetUser(userID));
            foreach (AbsenceUser item in list)
            {
                result.Add(item);
            }
            return result;
        }

        public static List<AbsenceUser> GetResponsibleUsersForUser_2(ulong userID)
        {
            List<AbsenceUser> result = new List<AbsenceUser>();
            List<AbsenceUser> list = MitarbeiterDB.GetResponsibleUsersForUser(GetUser(userID));
            foreach (AbsenceUser item in list)
            {
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Holt alle Kategorien mit Skills eines Mitarbeiters vom der Datenbank. Dabei wird ein Dirty-Read (Read uncommitted) gemacht.
        /// </summary>
        public static SkillVM GetUserSkillsVM(ulong userID)
        {
            // Builds a two-level tree: the root gets a no-category node and one node per skill
            // category, then each of the user's skills is placed under a category node.
            SkillVM root = new SkillVM();
            SkillList skList = MitarbeiterDB.GetUserSkills(userID);
            SkillCategoryList skcList = MitarbeiterDB.GetSkillCategories();

            // SetNoCategoryNode is called before the category nodes are added, so whatever node it
            // places comes first among the root's children.
            root.SetNoCategoryNode();

            foreach (SkillCategory skc in skcList)
            {
                SkillVM skVM = new SkillVM(skc);
                root.SkillsVM.Add(skVM);
            }
            //Skills zu Kategorien zuordnen.
            foreach (SkillVM rootNodes in root.SkillsVM)
            {
                foreach (Skill sk in skList)
                {
                    // The loop over root nodes also visits whatever SetNoCategoryNode added, so a
                    // skill is placed under every top-level node whose Category.ID equals its own.
                    // The nested loops cost categories times skills comparisons.
                    if (rootNodes.Category.ID == sk.Category.ID)
                    {
                        SkillVM skVM = new SkillVM(sk);
                        rootNodes.SkillsVM.Add(skVM);
                    }
                }
            }
            return root;
        }

        /// <summary>
        /// Builds the rights list shown for a user: first the standard rights left after
        /// RemoveResricted, each allowed only if the user holds a matching allowed authorisation,
        /// then the extra rights. IsChanged is reset after each right is set up, so the view starts
        /// with nothing marked as changed.
        /// </summary>
        public static ObservableCollection<AuthorisationVM> GetRightsListUser(UInt64 userId)
        {

            //Rechteübersicht holen
            ObservableCollection<AuthorisationVM> userRights = new ObservableCollection<AuthorisationVM>();
            EvroLor.UserManagement.User usr = GetUser(userId);
            // RemoveResricted filters the full rights list before any right is shown, so a removed
            // right never appears here, whatever the user holds.
            foreach (var item in AuthorisationBusinnes.RemoveResricted(AuthorisationDB.GetRightsList()))
            {
                AuthorisationVM authVM = new AuthorisationVM(item.ID, item.Description);
                authVM.Allowed = false;
                // Stops at the first allowed match. A matching authorisation that is not allowed
                // leaves the right at false and the loop goes on.
                foreach (var curAccess in usr.Authorisations)
                {
                    if (item.ID == curAccess.ID && curAccess.Allowed)
                    {
                        authVM.Allowed = true;
                        authVM.IsChanged = false;
                        break;
                    }
                }
                // For the admin (ID 0) the half-day right is forced on whenever the global
                // parameter ALLOW_HALF_DAY_ENTRIES reads "1", regardless of stored authorisations.
                // The parameter query runs only for ID 0, because && stops at the first false
                // operand.
                if (userId == 0 &&
                    SQLResourcesDB.GetGlobalParameter("ALLOW_HALF_DAY_ENTRIES", true) == "1" &&
                    item.ID == "UM_ENTRY_HALF_DAYS_ALLOWED")
                {

                    authVM.Allowed = true;
                }
                userRights.Add(authVM);
                // Reset after Add as well, because Allowed may have been set to true in the admin
                // branch above.
                authVM.IsChanged = false;
            }

            // integriert Extrarights
            List<AuthorisationVM> allAuthex = SingletonBusinessFacade.Instance.GetAuthorisationExtraList();
            // The extra rights are the objects returned by the facade and are changed in place. An
            // extra right is only ever switched to true here; one the user doesn't hold keeps
            // whatever Allowed value it came with.
            List<AuthorisationVM> userAuthex = SingletonBusinessFacade.Instance.GetUserAuthorisationExtra(userId);
            foreach (var auth in allAuthex)
            {
                // A match is by ID alone; the Allowed value of the user's own entry is not
                // checked.
                if (userAuthex.Any(a => a.ID == auth.ID))
                {
                    auth.Allowed = true;
                }
                auth.IsChanged = false;
                userRights.Add(auth);
            }

            return userRights;
        }



        public static EvroLor.UserManagement.OrganisationalUnitList GetOrganisationalUnitListOfUser(UInt64 userID)
        {
            return MitarbeiterDB.GetOrganisationalUnitListOfUser(userID);
        }

        /// <summary>
        /// whatNeed is passed through unchanged; every call in this class passes 3.
        /// </summary>
        public static EvroLor.UserManagement.OrganisationalUnitList GetLeaderOrgUnitOfUser(ulong userID, int whatNeed)
        {
            return MitarbeiterDB.GetLeaderOrgUnitOfUser(userID, whatNeed);
        }

        public static List<int> GetUsersYearsList(ulong userID)
        {
            // Takes the AbsenceUser from the cached employee via GetMitarbeiter, so a missing
            // cache entry is loaded and added first.
            return MitarbeiterDB.GetUsersYearsList(GetMitarbeiter(userID).AbsUser);
        }

        public static EvroLor.AbsenceManagement.VacationYearStatistics GetVacationYearStatisticsForUserWithID(ulong userID, int year, DateTime calcDate, bool doAsSpan = false, DateTime? startDate = null, DateTime? endDate = null)
        {
            return MitarbeiterDB.GetVacationYearStatisticsForUserWithID(userID, year, calcDate, doAsSpan, startDate, endDate);
        }

        public static VacationYearStatisticsVM GetVacationYearStatisticsForUserWithIDVM(ulong userID, int year, DateTime calcDate, bool doAsSpan = false, DateTime? startDate = null, DateTime? endDate = null)
        {
            return new VacationYearStatisticsVM(MitarbeiterDB.GetVacationYearStatisticsForUserWithID(userID, year, calcDate, doAsSpan, startDate, endDate));
        }

        public static VacationYearStatisticsVM GetVacationYearStatisticsForUserWithID(ulong userID, int year)
        {
            // The statistics are computed as of the end of the year. A null result is passed back
            // as null instead of an empty view model.
            EvroLor.AbsenceManagement.VacationYearStatistics stats = MitarbeiterDB.GetVacationYearStatisticsForUserWithID(userID, year, EvroLor.AbsenceManagement.AbsenceManagementUtil.EndOfYear(year));
            if (stats == null)
            {
                return null;
            }
            // A zero end-of-year value is replaced by the overall value. Example: approved 12,
            // approved at year end 0, so the year-end field becomes 12. A genuine zero cannot be
            // told apart from an unset value.
            if (stats.LeaveSubtractionsApprovedEndYear == 0)
            {
                stats.LeaveSubtractionsApprovedEndYear = stats.LeaveSubtractionsApproved;
            }
            if (stats.LeaveSubtractionsRequestedEndYear == 0)
            {
                stats.LeaveSubtractionsRequestedEndYear = stats.LeaveSubtractionsRequested;
            }
            // IsLockedYear makes one more database call, so the view model knows whether the year
            // may be edited.
            return new VacationYearStatisticsVM(stats) { IsLockedYear = IsLockedYear(year) };
        }

        public static EvroLor.AbsenceManagement.VacationYearStatistics GetVacationYearStatisticsForUserWithID(ulong userID, int year, DateTime calcDate)
        {
            return MitarbeiterDB.GetVacationYearStatisticsForUserWithID(userID, year, calcDate);
        }


        public static EvroLor.AbsenceManagement.VacationYearStatistics GetResturlaubForUser_LocalDB(UInt64 userID, int year, string connStr)
        {
            return MitarbeiterDB.GetResturlaubForUser_LocalDB(userID, year, connStr);
        }

        public static void SetRemainingLeaveOfPrevYear(UInt64 userID, int year, decimal remainingLeave, bool manuallySet)
        {
            // Only the ID is filled in on the User object handed to the database layer.
            MitarbeiterDB.SetRemainingLeaveOfPrevYear(new EvroLor.UserManagement.User() { ID = userID }, year, remainingLeave, manuallySet);
        }

        public static EvroLor.AbsenceManagement.VacationYearStatistics GetVacationYearStatisticsForUserWithIDAddMissing(UInt64 userID, int year, DateTime? calcDate = null)
        {
            EvroLor.AbsenceManagement.VacationYearStatistics result = null;
            DateTime dttoCalcDate;

            // Without calcDate the statistics are computed as of the last second of the given
            // year, 31 December 23:59:59.
            if (calcDate == null)
            {
                dttoCalcDate = new DateTime(year, 12, 31, 23, 59, 59);
            }
            else
            {
                dttoCalcDate = (DateTime)calcDate;
            }

            // The user's list of vacation years comes from the cached AbsenceUser.
            List<int> jahreAnzeigen = GetUsersYearsList(userID);

            // The database is queried only when both the requested year and the year of the
            // calculation date are in the user's list, or when the requested year is the current
            // year. Example: list holding Y-1 and Y, current year Y, request for Y-2 gives null.
            if (jahreAnzeigen.Contains(year) && jahreAnzeigen.Contains(dttoCalcDate.Year))
            {
                result = MitarbeiterDB.GetVacationYearStatisticsForUserWithIDAddMissing(userID, year, dttoCalcDate);
            }
            else if (year == DateTime.Now.Year)
            {
                // The current year is queried even when it is not yet in the user's year list.
                result = MitarbeiterDB.GetVacationYearStatisticsForUserWithIDAddMissing(userID, year, dttoCalcDate);
            }

            return result;

        }

        public static string GetVLVacationNote(UInt64 userID, int year)
        {
            return MitarbeiterDB.GetVLVacationNote(userID, year);
        }

        public static bool IstUebertragswertDesVorjahresManuelModifiziert(ulong userId, int jahr)
        {
            return MitarbeiterDB.IstUebertragswertDesVorjahresManuelModifiziert(userId, jahr);
        }

        public static bool IsManualVacationExpiryDate(UInt64 userID, int year)
        {
            return MitarbeiterDB.IsManualVacationExpiryDate(userID, year);
        }

        public static decimal GetCalculatedCarriedLeaveIntoYear(UInt64 userID, int year)
        {
            return MitarbeiterDB.GetCalculatedCarriedLeaveIntoYear(userID, year);
        }

        public static List<UserAttributeVM> GetUserAttributes(UInt64 userID, bool locked, bool refresh = false, bool needAll = false)
        {
            // The user's attribute values, with refresh passed to the database layer.
            var attrList = MitarbeiterDB.GetUserAttributes(userID, locked, refresh);
            // The reference list with the same locked flag decides visibility: an attribute counts
            // only if an entry with its ID exists there and is Visible.
            var attrListReference = MitarbeiterDB.GetAttributeList(locked); //Referenz auf gesperrte Felder
            List<UserAttributeVM> result = new List<UserAttributeVM>();

            bool isPreded;
            string pdDescript;
            foreach (var item in attrList)
            {
                isPreded = false;

                // An attribute is predefined when its Name equals the Description of any
                // PredefinedUserAttribute value. The loop keeps running after a match, which
                // changes nothing.
                foreach (PredefinedUserAttribute pd in Enum.GetValues(typeof(PredefinedUserAttribute)))
                {
                    pdDescript = EnumUtil.Description(pd);
                    if (item.Name == pdDescript)
                    {
                        isPreded = true;
                    }
                }

                // Predefined attributes are left out unless needAll is set.
                if (!isPreded || needAll)
                {
                    // The result gets one view model for each visible reference entry with the
                    // same ID, so an attribute missing from the reference list or hidden there is
                    // dropped.
                    foreach (var item2 in attrListReference)
                    {
                        if (item2.ID == item.ID && item2.Visible)
                        {
                            UserAttributeVM newAttributeVM = new UserAttributeVM(item);
                            result.Add(newAttributeVM);
                        }
                    }
                }
            }

            return result;
        }


        public static EvroLor.UserManagement.UserAttributeList GetAttributeListUM(bool locked)
        {
            return MitarbeiterDB.GetAttributeList(locked);
        }
        public static ObservableCollection<UserAttributeVM> GetAttributeList(bool locked)
        {
            var attrList = MitarbeiterDB.GetAttributeList(locked);
            ObservableCollection<UserAttributeVM> result = new ObservableCollection<UserAttributeVM>();

            // The locked list leaves out the predefined attributes, matched by the Description of
            // their enum values as in GetUserAttributes, and marks the view models with true.
            if (locked)
            {
                bool isPreded;
                string pdDescript;
                foreach (EvroLor.UserManagement.UserAttribute item in attrList)
                {
                    isPreded = false;
                    foreach (Enum pd in Enum.GetValues(typeof(PredefinedUserAttribute)))
                    {
                        pdDescript = EnumUtil.Description(pd);
                        if (item.Name == pdDescript)
                        {
                            isPreded = true;
                        }
                    }
                    // Only non-predefined attributes get a view model; a match is compared by name
                    // only.
                    if (!isPreded)
                    {
                        UserAttributeVM newAttributeVM = new UserAttributeVM(item, true);
                        result.Add(newAttributeVM);
                    }
                }
            }
            else
            {
                // The unlocked list keeps every attribute and passes false; the second constructor
                // argument always equals locked.
                foreach (EvroLor.UserManagement.UserAttribute item in attrList)
                {
                    UserAttributeVM newAttributeVM = new UserAttributeVM(item, false);
                    result.Add(newAttributeVM);
                }
            }
            return result;
        }
        public static List<KeyValuePair<EvroLor.UserManagement.User, int>> GetSkillDistribution(int skillId)
        {
            return MitarbeiterDB.GetSkillDistribution(skillId);
        }

        public static ObservableCollection<SkillVM> GetListOfSkillVM()
        {
            ObservableCollection<SkillVM> result = new ObservableCollection<SkillVM>();
            // Two reads, all skills and all categories; the view models below are built from them
            // in one flat list.
            SkillList skList = MitarbeiterDB.GetSkills();
            SkillCategoryList skcList = MitarbeiterDB.GetSkillCategories();

            // The list starts with a placeholder category node with ID 0. SetSkillVM starts its
            // index loops at 1, which leaves out the first element.
            SkillVM noSkVM = new SkillVM(new SkillCategory());
            noSkVM.ID = 0;
            result.Add(noSkVM);

            //ohne Category
            foreach (Skill sk in skList)
            {
                // Skills with category ID 0 follow the placeholder directly, before any real
                // category.
                if (sk.Category.ID == 0)
                {
                    SkillVM skVM = new SkillVM(sk);
                    // Each skill node gets its distribution from its own database call, so the
                    // number of queries grows with the number of skills.
                    skVM.CurrentAttendance = MitarbeiterDB.GetSkillDistribution(sk);
                    result.Add(skVM);
                }
            }

            //mit Category
            foreach (SkillCategory skc in skcList)
            {
                // Each category node is followed directly by its skills, so the order of the flat
                // list carries the grouping.
                SkillVM skcVM = new SkillVM(skc);
                result.Add(skcVM);
                foreach (Skill sk in skList)
                {
                    // Skills with ID 0 are left out under real categories but not in the
                    // uncategorized block above.
                    if (sk.ID != 0 && sk.Category.ID == skc.ID)
                    {
                        SkillVM skVM = new SkillVM(sk);
                        skVM.CurrentAttendance = MitarbeiterDB.GetSkillDistribution(sk);
                        result.Add(skVM);
                    }
                }
            }

            return result;
        }

        public static string GetUserMemo(UInt64 userID)
        {
            return MitarbeiterDB.GetUserMemo(userID);
        }

        public static bool SetAnnualLeave(UInt64 userID, int year, decimal leave, bool manuallySet = false)
        {
            return MitarbeiterDB.SetAnnualLeave(userID, year, leave, manuallySet);
        }

        public static bool IsYearExist(UInt64 userID, int year)
        {
            return MitarbeiterDB.IsYearExist(userID, year);
        }

        public static bool RemoveFalshDaten(int year)
        {
            return MitarbeiterDB.RemoveFalshDaten(year);
        }

        public static bool SetAnnualSpecialLeave(UInt64 userID, int year, decimal specialLeave, string comment)
        {
            return MitarbeiterDB.SetAnnualSpecialLeave(userID, year, specialLeave, comment);
        }

        public static bool SetZusatzurlaub(ulong userId, int year, decimal zusatzurlaub)
        {
            // The change-log entry is written only when the database layer reports success.
            bool result = MitarbeiterDB.SetZusatzurlaub(userId, year, zusatzurlaub);
            if (result)
            {
                // The location string is "vacationYear:" followed by the year, e.g.
                // "vacationYear:" plus 2 digits? No: the full year number as passed, so the log
                // ties the change to one vacation year.
                string location = string.Format("vacationYear:{0}", year);
                // Records the new extra-leave amount for the user ID as subtype User, with the
                // logged user as author and this machine's name.
                ChangeLog cl = new ChangeLog(
                    ChangeLogTyp.Mitarbeiter,
                    ChangeLogProperty.MitarbeiterZusatzurlaub,
                    zusatzurlaub,
                    Facade.Instance.GetLoggedUser().ID,
                    Environment.MachineName,
                    location,
                    ChangeLogSubTyp.User,
                    userId,
                    ChangeLogApp.ZE,
                    "");
                Facade.Instance.SaveChangeLog(cl);
            }

            return result;
        }

        public static void EnsureVacationYearsForUser(UInt64 userID, int firstYear, int lastYear)
        {
            // The cached AbsUser is passed, so a missing cache entry is loaded first.
            MitarbeiterDB.EnsureVacationYearsForUser(GetMitarbeiter(userID).AbsUser, firstYear, lastYear);
        }

        public static void UpdateCarriedLeaveForUser(ulong userID, int firstYear)
        {
            MitarbeiterDB.UpdateCarriedLeaveForUser(GetMitarbeiter(userID).AbsUser, firstYear);
        }

        public static bool SetAnnualLeaveExpiration(UInt64 userID, int year, DateTime? vacationExpiryDate)
        {
            return MitarbeiterDB.SetAnnualLeaveExpiration(userID, year, vacationExpiryDate);
        }

        public static ObservableCollection<AbsenceUser> GetDeletedUserList()
        {
            ObservableCollection<AbsenceUser> result = new ObservableCollection<AbsenceUser>();
            List<AbsenceUser> list = MitarbeiterDB.GetDeletedUserList();
            foreach (AbsenceUser item in list)
            {
                result.Add(item);
            }
            return result;
        }

        public static void RestorDeletedUser(UInt64 userId)
        {
            // The change log and the sync object below are created after the restore call whatever
            // it did, since it returns nothing.
            MitarbeiterDB.RestorDeletedUser(userId);
            // The value "true" on AbteilungenMitarbeiter, with the user as ContextId, mirrors the
            // "false" that DeleteUserOrUserAlias writes for a deletion.
            ChangeLog logEntry = new ChangeLog(
                ChangeLogTyp.Abteilungen,
                ChangeLogProperty.AbteilungenMitarbeiter,
                "true",
                Facade.Instance.GetLoggedUser().ID,
                Environment.MachineName,
                "",
                ChangeLogSubTyp.Standard,
                null,
                ChangeLogApp.ZE,
                "");
            logEntry.ContextId = userId;
            Facade.Instance.SaveChangeLog(logEntry);
            // A UserHasUnit sync object with subtype 8 is queued for the user, attributed to the
            // logged user.
            SyncManager.UpdateSyncObject(new SyncObject() { SyncTyp = SyncTypEnum.UserHasUnit, SubTyp = 8, UserId = userId }, Facade.Instance.GetLoggedUser().ID);
        }

        public static bool DeleteUserOrUserAlias(UInt64 userID, int unitID, bool isAlias)
        {
            bool result;
            EvroLor.UserManagement.OrganisationalUnit org = new EvroLor.UserManagement.OrganisationalUnit();
            org.ID = unitID;
            // The unit object carries only its ID and is used only for deleting an alias.
            if (isAlias)
            {
                // Alias deletions are not written to the change log.
                result = MitarbeiterDB.DeleteUserAlias(userID, org);
            }
            else
            {
                // Deleting the user itself is logged with "false", even when the database layer
                // returns false.
                result = MitarbeiterDB.DeleteUser(userID);
                ChangeLog logEntry = new ChangeLog(
                    ChangeLogTyp.Abteilungen,
                    ChangeLogProperty.AbteilungenMitarbeiter,
                    "false",
                    Facade.Instance.GetLoggedUser().ID,
                    Environment.MachineName,
                    "",
                    ChangeLogSubTyp.Standard,
                    null,
                    ChangeLogApp.ZE,
                    "");
                logEntry.ContextId = userID;
                Facade.Instance.SaveChangeLog(logEntry);
            }
            return result;
        }

        public static void UpdateOnlyPriority(int unitId)
        {
            DatabaseService.SuiteUpdate1666(unitId);
        }

        public static void FillLeaderAndAsistentUnitIds()
        {
            // Runs the same-named refresh on three holders in turn. MayViewEntriesOfUser reads the
            // leader and assistant unit ID lists of GlobalCache.
            GlobalCache.Instance.FillLeaderAndAsistentUnitIds();
            MitarbeiterDB.FillLeaderAndAsistentUnitIds();
            Evrolor.Zeiterfassung.Database.SingletoneUM4.Instance.am.FillLeaderAndAsistentUnitIds();
        }

        public static List<UserLevelAssignmentBasic> GetUserIDListFromAllOrgUnits(UnitUserType userType)
        {
            return AbteilungDB.GetUserIDListFromAllOrgUnits(userType);
        }

        public static bool SetUserOrganisationalUnit(UInt64 userID, int unitID, UnitUserType userType, int orgUnitLevel, int priority, bool fromCache = true)
        {
            EvroLor.UserManagement.User usr;
            // From the cache, the AbsUser of the cached employee is changed in place, so the cache
            // shows the new unit, type, level and priority even if the database call fails.
            if (fromCache)
            {
                usr = MitarbeiterService.GetMitarbeiter(userID).AbsUser;
            }
            else
            {
                // Not from the cache, a fresh user is loaded and changed; the cached Mitarbeiter
                // keeps its old data.
                usr = MitarbeiterService.GetUser(userID);
            }

            EvroLor.UserManagement.OrganisationalUnit orgUnit = AbteilungService.GetAbteilung(unitID);
            // The four fields are set on the user before it is saved, so the database layer
            // receives them on the object as well as the separate unit argument.
            usr.UserType = userType;
            usr.OrgUnitLevel = orgUnitLevel;
            usr.OrgUnit = orgUnit;
            usr.Priority = priority;
            bool result = MitarbeiterDB.SetUserOrganisationalUnit(usr, orgUnit);
            // After an uncached save the user is removed from AbsenceUserManagerStatic, so the
            // next lookup there reads it again.
            if (!fromCache)
            {
                EvroLor.Utils.Data.BL.AbsenceUserManagerStatic.RemoveItem(usr.ID);
            }

            return result;
        }

        public static bool SetDefaultUserOrganisationalUnit(UInt64 userID)
        {
            return MitarbeiterDB.SetDefaultUserOrganisationalUnit(userID);
        }

        public static void DeleteOnlyPriority(int unitID)
        {
            MitarbeiterDB.DeleteOnlyPriority(unitID);
        }

        /// <summary>
        /// Ermittelt die Benutzerdefinierten Felder eines Termins nach Terminkategorie
        /// </summary>
        /// <param name="typeID">Id der Terminkategorie</param>
        /// <returns>Liste von Benutzerdefinierten Feldern.</returns>
        public static EvroLor.AbsenceManagement.CustomFieldList GetUserDefinedFields_V2(int typeID)
        {
            EvroLor.Utils.CalendarEntryType type = EvroLor.CommonDatabase.CalendarEntryDB.GetCalendarEntryTypeByID(typeID);
            return MitarbeiterDB.GetUserDefinedFields(type);
        }

        public static string GetUserDefinedFieldValue(int calendarEntryUserFieldID, ulong calendarEntryId)
        {
            return MitarbeiterDB.GetUserDefinedFieldValue(calendarEntryUserFieldID, calendarEntryId);
        }

        /// <summary>
        /// Ermittelt die Benutzerdefinierten Felder eines Termins nach Terminkategorie
        /// </summary>
        /// <param name="typeID">Id der Terminkategorie</param>
        /// <param name="calEntryId">Id des Termins</param>
        /// <returns>Liste von Benutzerdefinierten Feldern.</returns>
        public static ObservableCollection<FeldBenutzerdefiniert> GetUserDefinedFields(int typeID, UInt64 calEntryId = 0)
        {
            List<FeldBenutzerdefiniert> result = new List<FeldBenutzerdefiniert>();

            var udfieldsList = GetUserDefinedFields_V2(typeID);

            string val = string.Empty;

            foreach (EvroLor.AbsenceManagement.CustomField item in udfieldsList)
            {
                // A value is read only for an existing entry (ID not 0); for a new entry every
                // field gets the empty string.
                if (calEntryId != 0)
                {
                    val = MitarbeiterDB.GetUserDefinedFieldValue(item.ID, calEntryId);
                }

                FeldBenutzerdefiniert x = new FeldBenutzerdefiniert(item, val);
                result.Add(x);
            }

            // Sorted by Position, then by ID as tie-breaker.
            result = result.OrderBy(r => r.Position).ThenBy(b => b.ID).ToList();
            ObservableCollection<FeldBenutzerdefiniert> res = new ObservableCollection<FeldBenutzerdefiniert>();
            int newPosition = 1;
            foreach (var item in result)
            {
                // A field with position 0 takes its 1-based rank in the sorted order. Example:
                // position 0 for ID 7, position 0 for ID 9 and position 3 for ID 2 sort as 7, 9, 2
                // and get positions 1, 2 and 3.
                if (item.Position == 0)
                {
                    item.Position = newPosition;
                }
                newPosition++;
                res.Add(item);
            }
            return res;
        }

        public static bool SetCustomField(Evrolor.Common.FeldBenutzerdefiniert field)
        {
            return MitarbeiterDB.SetCustomField(field);
        }

        public static bool DeleteCustomFields(Evrolor.Common.FeldBenutzerdefiniert field)
        {
            return MitarbeiterDB.DeleteCustomFields(field);
        }

        #region User Settings

        public static string GetUserSettings(UInt64 userID, UserSettingsEnum setting)
        {
            return MitarbeiterDB.GetUserSettings(userID, setting);
        }

        public static string GetUserSettings(UserSettingsEnum setting)
        {
            return MitarbeiterDB.GetUserSettings(setting);
        }

        public static double? GetUserSettings_Double(UserSettingsEnum setting)
        {
            double? value;
            // This overload reads a setting without a user ID, unlike GetUserSettings_Bool, which
            // takes one.
            string settingStr = GetUserSettings(setting);
            try
            {
                if (string.IsNullOrWhiteSpace(settingStr))
                {
                    value = null;
                }
                else
                {
                    // Parsed with the invariant culture after trimming, so "1.5" gives 1.5
                    // whatever culture the machine uses.
                    value = double.Parse(settingStr.Trim(), System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                // Any value that can't be parsed is logged at debug level and returned as null,
                // the same as an empty value.
                AppLogManager.Debug($"GetUserSettings_Double; '{setting}' is '{settingStr}'");
                value = null;
            }
            return value;
        }

        public static bool GetUserSettings_Bool(UInt64 userID, UserSettingsEnum setting)
        {
            bool returnVal;
            string settingStr = GetUserSettings(userID, setting);
            try
            {
                if (string.IsNullOrWhiteSpace(settingStr))
                {
                    returnVal = false;
                }
                else
                {
                    // bool.Parse accepts only "True" or "False" in any letter case; values such as
                    // "1" or "yes" throw and end as false in the catch.
                    returnVal = bool.Parse(settingStr.Trim());
                }
            }
            catch
            {
                AppLogManager.Debug($"GetUserSettings_Bool; '{setting}' is '{settingStr}'");
                returnVal = false;
            }
            return returnVal;
        }

        /// <summary>
        /// Liefert den Wert einer einzelnen Benutzereinstellung
        /// </summary>
        /// <param name="userSettingsKey">Key des Benutzereintrags</param>
        /// <param name="userID">UserId</param>
        /// <returns></returns>
        public static string GetUserSettings(string userSettingsKey, UInt64? userID = null)
        {
            return MitarbeiterDB.GetUserSettings(userSettingsKey, userID);
        }

        public static bool DeleteAllUserSettings(UserSettingsEnum setting)
        {
            return MitarbeiterDB.DeleteAllUserSettings(setting);
        }
        #endregion

        #region Locked Years tabelle
        #region GetYearsList
        /// <summary>
        /// Holt eine Liste von Jahren, die mindestens ein Urlaubseintrag haben
        /// </summary>
        /// <returns></returns>
        public static SortedSet<int> GetCalendarEntriesYearsList()
        {
            return MitarbeiterDB.GetCalendarEntriesYearsList();
        }
        #endregion
        public static bool IsLockedYear(int year)
        {
            return MitarbeiterDB.IsLockedYear(year);
        }
        public static bool SetYearLock(int year, bool isLock)
        {
            return MitarbeiterDB.SetYearLock(year, isLock);
        }


        #endregion
        #region urlaub #region
        /// <summary>
        /// Recalculates the carried leave for the given user in all years starting from the
        /// first year given (all years if the parameter was not set).
        /// Also creates missing years for the rest of the current year if they are missing.
        /// </summary>
        /// <param name="startYear">The first year for which the carried leave should be updated.</param>
        /// <param name="forceManualOverwrite">Force manual cave value overwrite.</param>
        public static void RecalculateAllCarriedLeaveAndCreateYears(int? startYear, bool forceManualOverwrite)
        {
            MitarbeiterDB.RecalculateAllCarriedLeaveAndCreateYears(startYear, forceManualOverwrite);
        }

        /// <summary>
        /// Recalculates the carried leave for the given user in all years starting from the
        /// first year given (all years if the parameter was not set).
        /// </summary>
        /// <param name="startYear">The first year for which the carried leave should be updated.</param>
        /// <param name="forceManualOverwrite">Force manual cave value overwrite.</param>
        public static void RecalculateAllCarriedLeave(int? startYear, bool forceManualOverwrite)
        {
            MitarbeiterDB.RecalculateAllCarriedLeave(startYear, forceManualOverwrite);
        }

        /// <summary>
        /// Selects the default vacation expiry date of the selected user.
        /// </summary>
        /// <param name="userID">User id.</param>
        /// <returns>IfNull: not set - value</returns>
        public static DateTime? GetDefaultVacationExpiryDate(UInt64 userID)
        {
            return MitarbeiterDB.GetDefaultVacationExpiryDate(userID);
        }

        /// <summary>
        /// Ensures that the vacation year for the given user exists.
        /// </summary>
        public static void EnsureVacationYearForUser(UInt64 userID, int targetYear)
        {
            // Runs on the caller's thread with the cached AbsUser; the overload below hands the
            // job to a background worker instead.
            EvroLor.Utils.AbsenceUser user = GetMitarbeiter(userID).AbsUser;
            bool updateCarriedLeave = false;
            // The flag starts false and is passed by reference; null is passed as the last
            // argument.
            MitarbeiterDB.EnsureVacationYearForUser(user, targetYear, ref updateCarriedLeave, null);
        }

        public static void EnsureVacationYearForUser(AbsenceUser usr, int targetYear)
        {
            // Only starts the worker with the user and the year; the vacation year may not exist
            // yet when this returns.
            GlobalCache.Instance.globalWorkers.workerEnsureVacationYear_Start(usr, targetYear);
        }
        #endregion

        #region Skill VM

        public static void DeleteSkillVM(ObservableCollection<Evrolor.Common.SkillVM> deletedSkills)
        {
            foreach (Evrolor.Common.SkillVM skVM in deletedSkills)
            {
                // A node is deleted by ID only, as a skill or a category depending on NodeType;
                // nodes of any other type are skipped.
                if (skVM.NodeType == NodeTypeSkill.Skill)
                {
                    MitarbeiterDB.DeleteSkill(new Skill() { ID = skVM.ID });
                }
                else if (skVM.NodeType == NodeTypeSkill.Category)
                {
                    MitarbeiterDB.DeleteSkillCategory(new SkillCategory() { ID = skVM.ID });
                }
            }
        }

        /// <summary>
        /// Saves an edited skill tree in three passes: categories first, then skills waiting for a
        /// category get its ID by name, then the skills. The index loops start at 1 and leave out
        /// element 0, where GetListOfSkillVM puts its placeholder.
        /// </summary>
        public static void SetSkillVM(ObservableCollection<Evrolor.Common.SkillVM> setSkills)
        {
            //gibt es doppelte Namen?
            for (int i = 1; i < setSkills.Count - 1; i++)
            {
                // The duplicate check runs before anything is written, so a clash saves nothing.
                for (int z = i + 1; z < setSkills.Count; z++)
                {
                    // Two nodes of the same type with the same name throw ApplicationException
                    // with the resource key MsgFehlerGleicheNamenQualifikationen. A skill and a
                    // category may share a name.
                    if (setSkills[i].NodeType == setSkills[z].NodeType && setSkills[i].Name == setSkills[z].Name)
                    {
                        throw new ApplicationException("MsgFehlerGleicheNamenQualifikationen");
                    }
                }
            }

            //Kategorien in die Db schreiben.
            for (int i = 1; i < setSkills.Count; i++)
            {
                // Categories are written first because new skills refer to them by name and need
                // their database IDs.
                if (setSkills[i].NodeType == NodeTypeSkill.Category)
                {
                    SkillCategory cat = new SkillCategory();
                    cat.ID = setSkills[i].ID;
                    cat.Name = setSkills[i].Name;
                    // The ID returned by the database replaces the node's ID, so a newly created
                    // category now has its real ID for the pass below.
                    setSkills[i].ID = MitarbeiterDB.SetSkillCategory(cat);
                }
            }
            //Skills zu Kategorien zuordnen
            foreach (Evrolor.Common.SkillVM skVM in setSkills)
            {
                // A category ID of -1 marks a skill whose category has no ID yet; this foreach
                // includes element 0.
                if (skVM.NodeType == NodeTypeSkill.Skill && skVM.Category.ID == -1)
                {
                    foreach (var catVM in setSkills)
                    {
                        // The category is found by name; if several matched, the last one in list
                        // order would win.
                        if (catVM.NodeType == NodeTypeSkill.Category && catVM.Name == skVM.Category.Name)
                        {
                            skVM.Category.ID = catVM.ID;
                        }
                    }
                }
            }

            //Skills in die Db schreiben.
            for (int i = 1; i < setSkills.Count; i++)
            {
                // Skills are written last with the category IDs resolved above.
                if (setSkills[i].NodeType == NodeTypeSkill.Skill)
                {
                    Skill sk = new Skill();
                    sk.ID = setSkills[i].ID;
                    sk.Name = setSkills[i].Name;
                    sk.Active = setSkills[i].Active;
                    sk.Availability = setSkills[i].Availability;
                    sk.Category.ID = setSkills[i].Category.ID;
                    // The returned ID is written back so a new skill keeps its database ID in the
                    // view model.
                    setSkills[i].ID = MitarbeiterDB.SetSkill(sk);
                }
            }
        }
        #endregion

        #region UserAttribute VM
        public static void SetLockedAttributeVM(ObservableCollection<UserAttributeVM> listInternalAttributeVM)
        {
            foreach (UserAttributeVM attVM in listInternalAttributeVM)
            {
                EvroLor.UserManagement.UserAttribute att = new EvroLor.UserManagement.UserAttribute();
                MitarbeiterDB.SetLockedAttribute(attVM);
            }
        }

        public static void SetCustomAttribute(ObservableCollection<UserAttributeVM> listCustomAttributeVM)
        {
            foreach (UserAttributeVM attVM in listCustomAttributeVM)
            {
                // Label is passed as both the second and the third constructor argument; the other
                // fields are copied from the view model.
                MitarbeiterDB.SetCustomAttribute(new EvroLor.UserManagement.UserAttribute(attVM.ID, attVM.Label, attVM.Label, attVM.Value)
                {
                    DataType = attVM.DataType,
                    Locked = attVM.Locked,
                    Visible = attVM.Visible,
                    PossibleValues = attVM.PossibleValues
                });
            }
        }

        public static void DeleteCustomAttributeVM(ObservableCollection<UserAttributeVM> listDeletedCustomAttributeVM)
        {
            foreach (UserAttributeVM attVM in listDeletedCustomAttributeVM)
            {
                EvroLor.UserManagement.UserAttribute att = new EvroLor.UserManagement.UserAttribute();
                MitarbeiterDB.DeleteCustomAttribute(attVM);
            }
        }
        #endregion


        /// <summary>
        /// Ermittelt die Tagesdaten für den Monatsbericht.
        /// </summary>
        /// <param name="mitarbeiter">Der Mitarbeiter.</param>
        /// <param name="tag">Das Tagesdatum.</param>
        /// <returns>Tagesdaten + Tagessummen</returns>
        public static AuswertungMonatsberichtTagDto ErmittleTagesdaten(Mitarbeiter mitarbeiter, AbsenceUser um4ma, DateTime tag, ref TimeSpan wochenarbeitszeit, ref TimeSpan sollWochenarbeitszeit, ref double Feiertage, ref double AutomPausenzeit, ref TimeSpan sollMonatsarbeitszeit, ref TimeSpan monatsarbeitszeit, ref TimeSpan monatsPauseZeit, ref List<ZeiterfassungZeitstempel> lastTagStempel, TimeSpan ruestzeit, List<CalendarDate> um4maFeiertage, MitarbeiterEinstellungen me, DateTime gesternLetzterZeitpunkt, bool ohneGleichZeit = false, UInt64 ohneCalendarEntryId = 0)
        {
            ZuschlagWerte zWZahlung = null;

            // Passed as false to the delegated calculation whatever the employee's own setting is.
            bool IstHistorischeArbeitszeitAktiv = false;
            // Midnight at the start of tag, used as both start and end of the calendar query
            // below.
            DateTime startOfDay = new DateTime(tag.Year, tag.Month, tag.Day, 0, 0, 0, 0);

            // Loads the user's calendar entries for this single day with the given flags. The
            // wrapper is told which entry ID to leave out and whether to ignore overlapping
            // entries (ohneGleichZeit).
            CalendarEntrysTagesDaten weCalEntries = new CalendarEntrysTagesDaten(Evrolor.Zeiterfassung.Database.SingletoneUM4.Instance.am.GetCalendarEntriesOfUsers(new List<AbsenceUser>() { um4ma }, startOfDay, startOfDay, true, true, true, false, false), ohneCalendarEntryId, ohneGleichZeit);

            // The real calculation is the same-named method in the Logic layer; note that
            // lastTagStempel moves ahead of the other ref values in its argument order. The ref
            // totals passed in are advanced there, while zWZahlung stays a local that the caller
            // never sees.
            return Evrolor.Zeiterfassung.Logic.Service.MitarbeiterService.ErmittleTagesdaten(mitarbeiter, um4ma, tag, ref lastTagStempel, ref wochenarbeitszeit, ref sollWochenarbeitszeit, ref Feiertage, ref AutomPausenzeit, ref sollMonatsarbeitszeit, ref monatsarbeitszeit, ref monatsPauseZeit, ref zWZahlung, IstHistorischeArbeitszeitAktiv, ruestzeit, um4maFeiertage, me, gesternLetzterZeitpunkt, weCalEntries, false);
        }

        /// <summary>
        /// The day for the monthly report with the month's sums advanced by it: time above and
        /// below the target, overtime paid out and taken (hours of the approved entries starting
        /// that day), breaks due (automatic deduction) and taken (hours), booked time, booked
        /// breaks and the target. A day while time tracking is off, before its start or after
        /// bis adds nothing.
        /// </summary>
        public static AuswertungMonatsberichtTagDto ErmittleTagesdaten(Mitarbeiter mitarbeiter, AbsenceUser um4ma, DateTime tag, ref TimeSpan plusZeit, ref TimeSpan minusZeit, ref double ueAusbezahlt, ref double pausenSoll, ref double ueGenommen, ref double pausenIst, ref TimeSpan arbeitszeitGebucht, ref TimeSpan pauseGebucht, ref TimeSpan sollArbeitszeit, TimeSpan ruestzeit, List<CalendarDate> um4maFeiertage, bool zeAktiv, DateTimeOffset zeAktivierung, DateTime bis)
        {
            // Fresh zeroed locals for week, month and break totals, so that only this method's own
            // ref sums accumulate across the days of a report.
            TimeSpan woche = TimeSpan.Zero, sollWoche = TimeSpan.Zero, sollMonat = TimeSpan.Zero, monat = TimeSpan.Zero, pausen = TimeSpan.Zero;
            double feiertage = 0, autoPause = 0;
            List<ZeiterfassungZeitstempel> stempel = null;
            // bis is passed as the cut-off time argument of the other overload, and the employee's
            // settings come from the shared settings cache.
            AuswertungMonatsberichtTagDto tagDaten = ErmittleTagesdaten(mitarbeiter, um4ma, tag, ref woche, ref sollWoche, ref feiertage, ref autoPause, ref sollMonat, ref monat, ref pausen, ref stempel, ruestzeit, um4maFeiertage, GetMitarbeiterEinstellungen(mitarbeiter.ID), bis);
            // The day is computed in any case and returned, but a day before the activation date,
            // after bis (compared with time of day) or while time recording is off leaves every
            // sum unchanged.
            if (!zeAktiv || tag.Date < zeAktivierung.Date || tag > bis)
            {
                return tagDaten;
            }
            // Booked time, pure break time and target time are added as they are.
            arbeitszeitGebucht += tagDaten.Tagesarbeitszeit;
            pauseGebucht += tagDaten.ReinePausenzeit;
            sollArbeitszeit += tagDaten.SollTagesarbeitszeit;
            // A positive difference adds to plusZeit. Zero or a negative one is subtracted from
            // minusZeit, which adds its size. Example: a difference of -1:30 raises minusZeit by
            // 1:30; zero adds nothing.
            if (tagDaten.DiffTagesarbeitszeit > TimeSpan.Zero)
            {
                plusZeit += tagDaten.DiffTagesarbeitszeit;
            }
            else
            {
                minusZeit -= tagDaten.DiffTagesarbeitszeit;
            }
            // autoPause started at zero, so it holds this day's automatic break deduction in
            // hours.
            pausenSoll += autoPause;
            pausenIst += tagDaten.ReinePausenzeit.TotalHours;
            // The calendar entries are fetched again for the day and counted only when completed,
            // typed and starting on this day, so a multi-day entry counts once, on its first day.
            foreach (CalendarEntry entry in CalendarEntryService.GetCalendarEntriesOfUser(mitarbeiter.ID, tag.Date, tag.Date))
            {
                if (entry.IsCompleted && entry.Type != null && entry.EntryStart.Date == tag.Date)
                {
                    if (entry.Type.IstAusZahlung)
                    {
                        // OverTimeMinutes divided by 60.0, e.g. 90 minutes adds 1.5. Entries of
                        // the overtime-taken class go to ueGenommen instead.
                        ueAusbezahlt += entry.OverTimeMinutes / 60.0;
                    }
                    else if (entry.Type.CalClass == CalendarEntryList.OvertimeTakenClass)
                    {
                        ueGenommen += entry.OverTimeMinutes / 60.0;
                    }
                }
            }
            return tagDaten;
        }

        public static bool IsWorkDay(UInt64 userId, DateTime tag)
        {
            // The employee comes through the facade; the day is then computed with zeroed
            // throwaway totals and no set-up time.
            Mitarbeiter ma = Facade.Instance.GetMitarbeiter(userId);

            List<ZeiterfassungZeitstempel> lastTagStempelJaNeinEgal = null;

            TimeSpan wochenarbeitszeit = new TimeSpan();
            TimeSpan sollWochenarbeitszeit = new TimeSpan();
            double Feiertage = 0;
            double AutomPausenzeit = 0;
            TimeSpan sollMonatsarbeitszeit = new TimeSpan();
            TimeSpan monatsarbeitszeit = new TimeSpan();
            TimeSpan monatsPauseZeit = new TimeSpan();
            TimeSpan ruestzeit = new TimeSpan();


            // The user's holidays are rebuilt from GetHolidays on each call instead of coming from
            // the per-user cache of GetHolidaysOfUser.
            List<CalendarDate> um4maFeiertage = GetHolidayListOfUser(ma.ID);
            MitarbeiterEinstellungen me = GetMitarbeiterEinstellungen(ma.ID);

            // The cut-off is the last millisecond of yesterday by the local clock, 23:59:59.999.
            DateTime gestern = DateTime.Now.AddDays(-1);
            DateTime gesternLetzterZeitpunkt = new DateTime(gestern.Year, gestern.Month, gestern.Day, 23, 59, 59, 999);

            var regiontag = ErmittleTagesdaten(ma, ma.AbsUser, tag, ref wochenarbeitszeit, ref sollWochenarbeitszeit, ref Feiertage, ref AutomPausenzeit, ref sollMonatsarbeitszeit, ref monatsarbeitszeit, ref monatsPauseZeit, ref lastTagStempelJaNeinEgal, ruestzeit, um4maFeiertage, me, gesternLetzterZeitpunkt);

            // A day counts as a work day only when its target working time is above zero; a
            // holiday or day off with zero target gives false.
            if (regiontag.SollTagesarbeitszeit > new TimeSpan(0))
                return true;

            return false;
        }


        /// <summary>
        /// Ermittelt die Soll-Arbeitszeit für einen bestimmten Tag - ohne komplizierte Logik für Pausenzeit etc. (denn noch kann man ja nichts sagen, wenn der Tag noch nicht vorbei ist)
        /// </summary>
        /// <param name="userId">Der Mitarbeiter.</param>
        /// <param name="tag">Das Tagesdatum.</param>
        /// <returns>Soll-Arbeitszeit</returns>
        public static TimeSpan GetSollArbeitsZeit(UInt64 userId, DateTime tag, bool ohneGleichZeit = false, UInt64 ohneCalendarEntryId = 0)
        {
            // Same set-up as IsWorkDay, but the caller may leave out one calendar entry by ID and
            // ignore overlapping entries when the target is worked out.
            Mitarbeiter ma = Facade.Instance.GetMitarbeiter(userId);

            List<ZeiterfassungZeitstempel> lastTagStempelJaNeinEgal = null;

            TimeSpan wochenarbeitszeit = new TimeSpan();
            TimeSpan sollWochenarbeitszeit = new TimeSpan();
            double Feiertage = 0;
            double AutomPausenzeit = 0;
            TimeSpan sollMonatsarbeitszeit = new TimeSpan();
            TimeSpan monatsarbeitszeit = new TimeSpan();
            TimeSpan monatsPauseZeit = new TimeSpan();
            TimeSpan ruestzeit = new TimeSpan();


            List<CalendarDate> um4maFeiertage = GetHolidayListOfUser(ma.ID);
            MitarbeiterEinstellungen me = GetMitarbeiterEinstellungen(ma.ID);

            DateTime gestern = DateTime.Now.AddDays(-1);
            DateTime gesternLetzterZeitpunkt = new DateTime(gestern.Year, gestern.Month, gestern.Day, 23, 59, 59, 999);

            // Only the target daily working time is used from the result; the throwaway totals are
            // dropped.
            var regiontag = ErmittleTagesdaten(ma, ma.AbsUser, tag, ref wochenarbeitszeit, ref sollWochenarbeitszeit, ref Feiertage, ref AutomPausenzeit, ref sollMonatsarbeitszeit, ref monatsarbeitszeit, ref monatsPauseZeit, ref lastTagStempelJaNeinEgal, ruestzeit, um4maFeiertage, me, gesternLetzterZeitpunkt, ohneGleichZeit, ohneCalendarEntryId);

            return regiontag.SollTagesarbeitszeit;
        }


        /// <summary>
        /// Works out the minimum break for one step of a break-deduction rule from the pure daily
        /// working hours. When the booked break is shorter, the gap is recorded as automatic
        /// deduction and pausendauer is raised to that minimum. Otherwise both stay unchanged.
        /// </summary>
        private static TimeSpan getPausendauerAnteilig(ref AuswertungMonatsberichtTagDto tageswerte, ref TimeSpan pausendauer, PausenabzugDefinition paDef, TimeSpan ReineTagesarbeitszeitSekundengenau, ref double AutomPausenzeit)
        {
            double zuSchwellenZeit = 0;
            double schwellenZeit = 0;
            double schwellenZeitPaddenZeit = 0;

            // Hours worked beyond the step's start (azVon, 0 when unset); this is computed only
            // for a positive deduction.
            if (paDef.pausenabzug > (double)0)
            {
                schwellenZeitPaddenZeit = ReineTagesarbeitszeitSekundengenau.TotalHours - (paDef.azVon.HasValue ? paDef.azVon.Value : 0d);
            }

            // Past the step by more than its full deduction, the full deduction applies. Example:
            // 7 h worked, azVon 6, pausenabzug 0.5 gives 1 > 0.5, so 0.5 h.
            if (schwellenZeitPaddenZeit > paDef.pausenabzug)
            {
                schwellenZeit = paDef.pausenabzug;
            }
            else
            {
                if (paDef.pausenabzug > (double)0)
                {
                    schwellenZeit = ReineTagesarbeitszeitSekundengenau.TotalHours - (paDef.azVon.HasValue ? paDef.azVon.Value : 0d);
                }
                // Otherwise the hours past the start are added to the previous step's deduction.
                // Example: 6.25 h worked, azVon 6, previous step 0.5 gives 0.25 + 0.5 = 0.75 h.
                schwellenZeit = schwellenZeit + paDef.pausenabzugStufeVorher;
            }

            // The result is capped at this step's deduction. With pausenabzug 0.75 the 0.75 above
            // stays; with 0.5 it would be cut to 0.5.
            if (schwellenZeit > paDef.pausenabzug)
            {
                zuSchwellenZeit = paDef.pausenabzug;
            }
            else
            {
                zuSchwellenZeit = schwellenZeit;
            }

            TimeSpan pausenmin = TimeSpan.FromHours(zuSchwellenZeit);
            // Example: a minimum of 15 minutes with 10 minutes booked records 5 minutes of
            // automatic deduction, adds about 0.083 h to AutomPausenzeit and sets pausendauer to
            // 15 minutes.
            if (tageswerte.ReinePausenzeit < pausenmin)
            {
                tageswerte.DauerAutomatischerPausenabzug = pausenmin - tageswerte.ReinePausenzeit;
                if (tageswerte.DauerAutomatischerPausenabzug.HasValue)
                {
                    AutomPausenzeit = AutomPausenzeit + tageswerte.DauerAutomatischerPausenabzug.Value.TotalHours;
                }
                // pausendauer is changed only when the booked break falls short; otherwise the
                // caller's value is returned unchanged.
                pausendauer = pausenmin;
            }


            return pausendauer;
        }

        public static bool IsMinusDifferenzAnrechnenFuerMitarbeiters(UInt64 mitarbeiterId)
        {
            var me = GetMitarbeiterEinstellungen(mitarbeiterId);
            return me.MinusstundenVerrechnen;
        }

        public static decimal GetUeberstundenVerfallDesMitarbeiters(UInt64 mitarbeiterId)
        {
            var me = GetMitarbeiterEinstellungen(mitarbeiterId);
            decimal erg = 0;
            if (me.UeberstundenVerfall != null)
            {
                // An unset expiry value gives 0.
                erg = Convert.ToDecimal((double)me.UeberstundenVerfall);
            }
            return erg;
        }
        public static double? GetUeberstundenKontoMaxDesMitarbeiters(UInt64 mitarbeiterId)
        {
            var me = GetMitarbeiterEinstellungen(mitarbeiterId);
            return me.UeberstundenkontoMax;
        }

        public static bool GetUeberstundenAuszahlenDesMitarbeiters(UInt64 mitarbeiterId)
        {
            var me = GetMitarbeiterEinstellungen(mitarbeiterId);
            return me.UeberstundenAuszahlen;
        }

        public static double? GetUeberstundenMaxDesMitarbeiters(UInt64 mitarbeiterId)
        {
            var me = GetMitarbeiterEinstellungen(mitarbeiterId);
            return me.UeberstundenMonatMax;
        }

        public static UInt64 SetUser(AbsenceUser usr, string password)
        {
            DateTime dt = DateTime.Now;
            // The return value decides everything else: only a result above zero is followed by
            // saving the substitute count and the deputies.
            UInt64 ret = MitarbeiterDB.SetUser(usr, password);
            AppLogManager.Extended("MitarbeiterService.SetUser().SetUser()" + $", dauert {Math.Round((DateTime.Now - dt).TotalMilliseconds)} / {Math.Round((DateTime.Now - AppLogManager.timeSTamp).TotalMilliseconds)}");
            // Each Extended log line shows the step's duration in milliseconds and the time since
            // AppLogManager.timeSTamp.
            if (ret > 0)
            {
                dt = DateTime.Now;
                MitarbeiterDB.SaveObligatorySubstitutesNumber(usr.ID, usr.ObligatorySubstitutionNumber);
                AppLogManager.Extended("MitarbeiterService.SetUser().SaveObligatorySubstitutesNumber()" + $", dauert {Math.Round((DateTime.Now - dt).TotalMilliseconds)} / {Math.Round((DateTime.Now - AppLogManager.timeSTamp).TotalMilliseconds)}");
                dt = DateTime.Now;
                // Deputy slots 2 to 5 are each written explicitly, with null when the slot is
                // empty. The two-argument UpdateDefaultDeputy near the top of the class takes no
                // slot number.
                if (usr.DefaultDeputy2 != null)
                {
                    MitarbeiterDB.UpdateDefaultDeputy(usr.ID, 2, usr.DefaultDeputy2.ID);
                }
                else
                {
                    MitarbeiterDB.UpdateDefaultDeputy(usr.ID, 2, null);
                }

                if (usr.DefaultDeputy3 != null)
                {
                    MitarbeiterDB.UpdateDefaultDeputy(usr.ID, 3, usr.DefaultDeputy3.ID);
                }
                else
                {
                    MitarbeiterDB.UpdateDefaultDeputy(usr.ID, 3, null);
                }

                if (usr.DefaultDeputy4 != null)
                {
                    MitarbeiterDB.UpdateDefaultDeputy(usr.ID, 4, usr.DefaultDeputy4.ID);
                }
                else
                {
                    MitarbeiterDB.UpdateDefaultDeputy(usr.ID, 4, null);
                }

                if (usr.DefaultDeputy5 != null)
                {
                    MitarbeiterDB.UpdateDefaultDeputy(usr.ID, 5, usr.DefaultDeputy5.ID);
                }
                else
                {
                    MitarbeiterDB.UpdateDefaultDeputy(usr.ID, 5, null);
                }
                AppLogManager.Extended("MitarbeiterService.SetUser().UpdateDefaultDeputy()" + $", dauert {Math.Round((DateTime.Now - dt).TotalMilliseconds)} / {Math.Round((DateTime.Now - AppLogManager.timeSTamp).TotalMilliseconds)}");
            }
            return ret;
        }

        public static bool SetUserAttribute(UInt64 userID, EvroLor.UserManagement.UserAttribute attribute)
        {
            return MitarbeiterDB.SetUserAttribute(userID, attribute);
        }

        public static bool SetUserAttributeByName(UInt64 userID, string attributeName, string value)
        {
            return MitarbeiterDB.SetUserAttributeByName(userID, attributeName, value);
        }

        public static bool SetUserAuthorisation(UInt64 userID, EvroLor.UserManagement.Authorisation auth, bool allowed)
        {
            return MitarbeiterDB.SetUserAuthorisation(userID, auth, allowed);
        }

        /// <summary>
        /// The holiday caches (GetHolidays, GetHolidaysOfUser) are dropped, so the user's new list applies.
        /// </summary>
        public static bool SetUserHolidayList(UInt64 userID, EvroLor.Utils.Datelist dl)
        {
            // Both holiday caches are dropped before the database write; GetHolidays rebuilds them
            // on its next call.
            GlobalCache.Instance.FeiertageDerBenutzer.Clear();
            GlobalCache.Instance.HolidaysCache = null;
            return MitarbeiterDB.SetUserHolidayList(userID, dl);
        }

        /// <summary>
        /// Liefert die Region, zu dem der User zugewiesen wurde;
        /// Wenn der Benutzer in keiner Region ist, dann wird ein leere Datelist ("") returned
        /// </summary>
        /// <param name="userID">UserId</param>
        public static EvroLor.Utils.Datelist GetRegionOfUser(UInt64 userID)
        {
            // The search runs in the pre-order of GetHolidays, so when a user is listed in a
            // parent list and in its child, the parent is returned.
            foreach (var item in GetHolidays())
            {
                foreach (var user in item.UserList)
                {
                    if (user.ID == userID)
                    {
                        return item;
                    }
                }
            }

            // On a miss a new region list with ID 0, empty name, no users and no dates is built on
            // every call.
            return new EvroLor.Utils.Datelist(0, string.Empty, EvroLor.Utils.DateListType.Region, (List<EvroLor.UserManagement.User>)null, (EvroLor.Utils.CalendarDateList)null, (EvroLor.UserManagement.User)null, -5383962, -16777216, (EvroLor.Utils.Datelist)null);
        }

        public static bool SetUserSkill(UInt64 userID, EvroLor.Utils.Skill sk)
        {
            return MitarbeiterDB.SetUserSkill(userID, sk);
        }

        public static bool SetUserPersonalCalendarSync(UInt64 uid, bool active)
        {
            return MitarbeiterDB.SetUserPersonalCalendarSync(uid, active);
        }

        public static bool SetExchangeSyncOwnInPublic(UInt64 uid, bool active)
        {
            return MitarbeiterDB.SetExchangeSyncOwnInPublic(uid, active);
        }

        public static bool SetUserMembersInPersonalCalendarSync(UInt64 uid, bool active)
        {
            return MitarbeiterDB.SetUserMembersInPersonalCalendarSync(uid, active);
        }

        public static List<EvroLor.UserManagement.User> GetUsersForLicenseStatistics()
        {
            return MitarbeiterDB.GetUsersForLicenseStatistics();
        }

        public static bool SetUserLoginName(ulong userID, string loginName = "")
        {
            return MitarbeiterDB.SetUserLoginName(userID, loginName);
        }
        /// <summary>
        /// Builds the alias entries the logged user may see, which then go to the alias list in the
        /// global cache. It must run after the main list is filled, because it copies data from the
        /// main entries. Unlike FillGlobalCacheNormalUser it neither sets the leader flag nor
        /// filters out ID 0.
        /// </summary>
        public static List<Mitarbeiter> FillGlobalCacheAliasUser()
        {
            List<Mitarbeiter> erg = new List<Mitarbeiter>();
            try
            {
                List<AbsenceUser> ul = new List<AbsenceUser>();
                EvroLor.UserManagement.OrganisationalUnit ou = new EvroLor.UserManagement.OrganisationalUnit();
                ou.ID = -1;

                var usr = SingletoneUM.Instance.am.LoggedUser;
                // A logged user with ID above 0 always gets the aliases of level 1, plus those of
                // level 0 with MITARBEITER_ALLE_SEHEN.
                if (usr.ID > 0)
                {
                    // Description() turns the enum value into the right's key for
                    // HasAuthorisation.
                    var isLeader = usr.HasAuthorisation(UM4Right.MITARBEITER_ALLE_SEHEN.Description());
                    var withGuest = SingletoneUM.Instance.am.GetUserListByType(ou, "ALIAS", 1);
                    ul.AddRange(withGuest);
                    if (isLeader)
                    {
                        var onlyInUnit = SingletoneUM.Instance.am.GetUserListByType(ou, "ALIAS", 0);
                        ul.AddRange(onlyInUnit);
                    }
                }
                else
                {
                    // A logged user with ID 0 or below gets level 2 with the right and level 1
                    // without it.
                    if (usr.HasAuthorisation(UM4Right.MITARBEITER_ALLE_SEHEN.Description()))
                    {
                        var withinUnit = SingletoneUM.Instance.am.GetUserListByType(ou, "ALIAS", 2);
                        ul.AddRange(withinUnit);
                    }
                    else
                    {
                        var withinUnit = SingletoneUM.Instance.am.GetUserListByType(ou, "ALIAS", 1);
                        ul.AddRange(withinUnit);
                    }
                }
                // The licence check runs once here rather than once per alias in
                // FillMitAndereDaten.
                var historicalModulEnabled = LizenzService.IsHistorischeArbeitszeitenModulAktiviert();
                // Only aliases whose unit exists in the authorised unit trees become entries.
                foreach (var item in ul)
                {
                    //wird in Cache nur für berechtigte Units angelegt
                    if (SingletoneUM.Instance.am.AuthOrgUnits.IDExistsInTrees(item.OrgUnit.ID))
                    {
                        bool gefunden = false;
                        // GlobalCache.Instance.mitarbeiter==null; dieser Fall sollte nicht vorkommen
                        foreach (Mitarbeiter mit in GlobalCache.Instance.mitarbeiter)
                        {
                            // With a main entry present, its login data, versions, flags and
                            // property list are copied instead of being queried again.
                            // ListProperty is the same object in both entries.
                            if (item.ID == mit.ID)
                            {
                                Mitarbeiter pojo = new Mitarbeiter(item.ToZeiterfassungUser());
                                pojo.AbsUser = item;
                                pojo.IsAlias = true;
                                pojo.clientVersion = mit.clientVersion;
                                pojo.ZEVersion = mit.ZEVersion;
                                pojo.lastLogIn = mit.lastLogIn;
                                pojo.lastIP = mit.lastIP;
                                pojo.lastHostName = mit.lastHostName;
                                pojo.IstHistorischeArbeitszeitAktiv = mit.IstHistorischeArbeitszeitAktiv;
                                pojo.IstMaxArbeitsZeitAktiv = mit.IstMaxArbeitsZeitAktiv;
                                // pojo and mit share the same ListProperty object, so a change to
                                // one shows in the other.
                                pojo.ListProperty = mit.ListProperty;
                                gefunden = true;
                                erg.Add(pojo);
                                break;
                            }
                        }
                        // An alias without a main entry gets its extra data through
                        // FillMitAndereDaten, one set of settings lookups per alias.
                        if (!gefunden)
                        {
                            Mitarbeiter pojo = new Mitarbeiter(item.ToZeiterfassungUser());
                            pojo.AbsUser = item;
                            pojo.IsAlias = true;
                            // ref is used so FillMitAndereDaten can write into the pojo; it
                            // changes only fields of the same object.
                            FillMitAndereDaten(historicalModulEnabled, ref pojo);
                            erg.Add(pojo);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure, including a main list that is still null, is rethrown as
                // SystemException with the resource key FehlerDbMitarbeiterSearch; here nothing is
                // logged first.
                throw new SystemException("FehlerDbMitarbeiterSearch", exc);
            }
            return erg;
        }


        /// <summary>
        /// to fill additionals for the cached user.
        /// </summary>
        /// <param name="IsHistorischeAktiv">global setting</param>
        /// <param name="ma">cached user pojo, to be filled with additionals</param>
        public static void FillMitAndereDaten(bool IsHistorischeAktiv, ref Mitarbeiter ma)
        {
            // Fills the login and client details, the property list and the two working-time
            // flags; each setting is a separate lookup.
            ulong uid = ma.ID;

            ma.clientVersion = MitarbeiterService.GetUserSettings(ma.ID, UserSettingsEnum.ClientVersion);
            ma.ZEVersion = MitarbeiterService.GetUserSettings(ma.ID, UserSettingsEnum.ClientZEVersion);

            DateTime l1;
            // Both login times are parsed with DateTime.TryParse in the current culture; a missing
            // or unreadable value simply counts as absent.
            bool b1 = DateTime.TryParse(Facade.Instance.GetUserSettings(ma.ID, UserSettingsEnum.ClientLoginTime), out l1); //ZE-Login
            DateTime l2;
            bool b2 = DateTime.TryParse(Facade.Instance.GetUserSettings(ma.ID, UserSettingsEnum.ClientZELoginTime), out l2); //ZE-TS-Login

            // With both times present the later one wins; with one present it is used; with
            // neither lastLogIn becomes the empty string. The "G" format renders date and long
            // time in the current culture.
            if (b1 && b2)
            {
                if (l1 > l2)
                {
                    ma.lastLogIn = l1.ToString("G");
                }
                else
                {
                    ma.lastLogIn = l2.ToString("G");
                }
            }
            else if (b1)
            {
                ma.lastLogIn = l1.ToString("G");
            }
            else if (b2)
            {
                ma.lastLogIn = l2.ToString("G");
            }
            else
            {
                ma.lastLogIn = string.Empty;
            }
            ma.ListProperty = Facade.Instance.GetPropertysWithValue(ma.ID, Property.PropertyAppType.Mitarbeiter);
            ma.lastIP = MitarbeiterService.GetUserSettings(ma.ID, UserSettingsEnum.ClientIP);
            ma.lastHostName = MitarbeiterService.GetUserSettings(ma.ID, UserSettingsEnum.ClientHostname);
            // The non-short-circuit & always calls IstHistorischeArbeitszeitAktiv for the user,
            // even when the licence module is off; both must be true for the flag to be set.
            ma.IstHistorischeArbeitszeitAktiv = WorkDaysService.IstHistorischeArbeitszeitAktiv(uid) & IsHistorischeAktiv;
            // The maximum-working-time flag is not tied to the licence module.
            ma.IstMaxArbeitsZeitAktiv = WorkDaysService.IstMaxArbeitsZeitAktiv(uid);
        }

        /// <summary>
        /// Ermittlet alle für den eingeloggten Benutzer sichtbaren Mitarbeiter für den globalen Cache.
        /// </summary>
        /// <returns>Liste von Mitarbeitern</returns>
        public static List<Mitarbeiter> FillGlobalCacheNormalUser()
        {
            // Builds the main employee list the logged user may see, with extra data and leader
            // flags. The caller puts it into the global cache; FillGlobalCacheAliasUser reads it
            // from there.
            List<Mitarbeiter> mitarbeiterList = new List<Mitarbeiter>();
            try
            {
                List<AbsenceUser> ul = new List<AbsenceUser>();
                EvroLor.UserManagement.OrganisationalUnit ou = new EvroLor.UserManagement.OrganisationalUnit();
                ou.ID = -1;

                AbsenceUser usr = SingletoneUM.Instance.am.LoggedUser;
                // A logged user with ID above 0 always gets level 1 and, with
                // MITARBEITER_ALLE_SEHEN, level 0 as well.
                if (usr.ID > 0)
                {
                    ul.AddRange(AbteilungDB.GetUserListLight(ou, 1, false));
                    if (usr.HasAuthorisation(UM4Right.MITARBEITER_ALLE_SEHEN.Description()))
                    {
                        ul.AddRange(AbteilungDB.GetUserListLight(ou, 0, false));
                    }
                }
                else
                {
                    // A logged user with ID 0 or below gets level 2 with the right and level 1
                    // without it.
                    if (usr.HasAuthorisation(UM4Right.MITARBEITER_ALLE_SEHEN.Description()))
                    {
                        ul.AddRange(Evrolor.CommonDatabase.AbteilungDB.GetUserListLight(ou, 2, false));
                    }
                    else
                    {
                        ul.AddRange(Evrolor.CommonDatabase.AbteilungDB.GetUserListLight(ou, 1, false));
                    }
                }
                // The licence check runs once for all users instead of once per user.
                var historicalModulEnabled = LizenzService.IsHistorischeArbeitszeitenModulAktiviert();
                foreach (var item in ul)
                {
                    Mitarbeiter pojo = new Mitarbeiter(item.ToZeiterfassungUser());
                    pojo.AbsUser = item;
                    // Users with ID 0 or below are dropped, so the admin never appears in the main
                    // cache list.
                    if (pojo.ID > 0)
                    {
                        FillMitAndereDaten(historicalModulEnabled, ref pojo);
                        // The partial-leave flag is copied from the source user after
                        // FillMitAndereDaten.
                        pojo.IstUrlaubsTeilAbzugAktiv = item.IstUrlaubsTeilAbzugAktiv;
                        mitarbeiterList.Add(pojo);
                    }
                }

                // Same leader calculation as in GetMitarbeiter and RefreshImCache; the three
                // copies have to stay in step.
                List<AbsenceUser> leaderReihung = new List<AbsenceUser>();

                if (Facade.Instance.GetLoggedUser().ID != 0)
                {
                    leaderReihung = new List<AbsenceUser>();
                    EvroLor.UserManagement.OrganisationalUnitList szu = GetLeaderOrgUnitOfUser(Facade.Instance.GetLoggedUser().ID, 3);
                    foreach (AbsenceOrganisationalUnit item in szu)
                    {
                        leaderReihung.AddRange(Facade.Instance.GetUserListOnlyInOrgUnitWithAlias(item));
                    }
                }


                foreach (Mitarbeiter mitarbeite in mitarbeiterList)
                {
                    // The admin gets the flag on every entry; anyone else only on the users in
                    // their led units.
                    if (Facade.Instance.GetLoggedUser().ID == 0 || leaderReihung.Any(m => m.ID == mitarbeite.ID))
                    {
                        mitarbeite.LoggedUserIsLeadeOrAsistent = true;
                    }
                }


            }
            catch (Exception exc)
            {
                // Logged twice and then rethrown as SystemException with the resource key
                // FehlerDbMitarbeiterSearch.
                AppLogManager.Info("FillGlobalCacheNormalUser error...");
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDbMitarbeiterSearch", exc);
            }
            return mitarbeiterList;
        }


        /// <summary>
        /// Ermittlet die Mitarbeiter mit Einstellungen einer Abteilung.
        /// </summary>
        /// <param name="fromCache">Wenn richtig - dann aus Cache sonst DB</param>
        /// <returns>Liste von Mitarbeitern</returns>
        public static List<Mitarbeiter> GetMitarbeiterListeMitEinstelungen(int abteilungId, bool fromCache)
        {
            // With fromCache the list holds cache objects, so setting Einstellungen below also
            // changes the cached entries.
            List<Mitarbeiter> erg = GetMitarbeiterListe(abteilungId, fromCache);
            foreach (Mitarbeiter ma in erg)
            {
                // One settings lookup per employee, under me_lock; the instances come from the
                // shared settings dictionary.
                ma.Einstellungen = GetMitarbeiterEinstellungen(ma.ID);
            }
            return erg;
        }

        public static List<Mitarbeiter> GetAllMitarbeiterMitEinstelungen()
        {
            // Changes every entry of the live main list; aliases get no settings here.
            List<Mitarbeiter> erg = GetAllMitarbeiters();
            foreach (Mitarbeiter ma in erg)
            {
                // A cache miss in the settings dictionary loads from the database while me_lock is
                // held.
                ma.Einstellungen = GetMitarbeiterEinstellungen(ma.ID);
            }
            return erg;
        }

        public static List<Mitarbeiter> GetMitarbeiterListe(int abteilungId, bool fromCache)
        {
            List<Mitarbeiter> erg = new List<Mitarbeiter>();
            try
            {
                #region if (fromCache)
                // From the cache, the main entries of the unit come first, then its alias entries,
                // as the cache objects themselves; ID 0 is left out.
                if (fromCache)
                {
                    // Matching is by OrgUnit only, so an employee only in Abteilungen for this
                    // unit is not found.
                    foreach (Mitarbeiter item in GlobalCache.Instance.mitarbeiter)
                    {
                        if (item.OrgUnit.ID == abteilungId && item.ID > 0)
                        {
                            erg.Add(item);
                        }
                    }

                    // Alias entries carry the alias unit as OrgUnit, which is why they match here.
                    foreach (Mitarbeiter item in GlobalCache.Instance.mitarbeiterAlias)
                    {
                        if (item.OrgUnit.ID == abteilungId && item.ID > 0)
                        {
                            erg.Add(item);
                        }
                    }
                }
                #endregion fromCache
                else
                {
                    // From the database, users and aliases of the unit are loaded by the same
                    // level rules as the cache fill methods, and each becomes a new object.
                    List<AbsenceUser> ul = new List<AbsenceUser>();
                    EvroLor.UserManagement.OrganisationalUnit ou = new EvroLor.UserManagement.OrganisationalUnit();
                    ou.ID = abteilungId;
                    AbsenceUser usr = SingletoneUM.Instance.am.LoggedUser;
                    // A logged user with ID above 0 gets level 1 users and aliases, plus level 0
                    // of both with MITARBEITER_ALLE_SEHEN.
                    if (usr.ID > 0)
                    {
                        ul.AddRange(AbteilungDB.GetUserListLight(ou, 1, false));
                        var isLeader = usr.HasAuthorisation(UM4Right.MITARBEITER_ALLE_SEHEN.Description());
                        if (isLeader)
                        {
                            ul.AddRange(AbteilungDB.GetUserListLight(ou, 0, false));
                        }
                        // Aliases of level 1 are added whether or not the right is held.
                        var aliases2 = SingletoneUM.Instance.am.GetUserListByType(ou, "ALIAS", 1);
                        ul.AddRange(aliases2);
                        if (isLeader)
                        {
                            var aliases3 = SingletoneUM.Instance.am.GetUserListByType(ou, "ALIAS", 0);
                            ul.AddRange(aliases3);

                        }
                    }
                    else
                    {
                        // A logged user with ID 0 or below gets level 2 aliases and users with the
                        // right, level 1 without; aliases come before users here.
                        if (usr.HasAuthorisation(UM4Right.MITARBEITER_ALLE_SEHEN.Description()))
                        {
                            var aliases1 = SingletoneUM.Instance.am.GetUserListByType(ou, "ALIAS", 2);
                            List<AbsenceUser> tmp13 = AbteilungDB.GetUserListLight(ou, 2, false);
                            ul.AddRange(aliases1);
                            ul.AddRange(tmp13);
                        }
                        else
                        {
                            var aliases1 = SingletoneUM.Instance.am.GetUserListByType(ou, "ALIAS", 1);
                            List<AbsenceUser> tmp13 = Evrolor.CommonDatabase.AbteilungDB.GetUserListLight(ou, 1, false);
                            ul.AddRange(aliases1);
                            ul.AddRange(tmp13);
                        }
                    }
                    // The licence check runs once for the whole list.
                    var historicalModulEnabled = LizenzService.IsHistorischeArbeitszeitenModulAktiviert();
                    foreach (var item in ul)
                    {
                        Evrolor.Common.Core.Zeiterfassung.ZeiterfassungUser z = item.ToZeiterfassungUser();
                        Mitarbeiter pojo = null;
                        // UserType decides whether the entry is marked as alias; plain users get
                        // no flag.
                        if (item.UserType == UnitUserType.Alias)
                        {
                            pojo = new Mitarbeiter(z);
                            pojo.IsAlias = true;
                        }
                        else if (item.UserType == UnitUserType.User)
                        {
                            pojo = new Mitarbeiter(z);
                        }
                        pojo.AbsUser = item;
                        // ID 0 and below are dropped, as in the cache fill, and each kept entry
                        // gets its extra data from FillMitAndereDaten.
                        if (pojo.ID > 0)
                        {
                            FillMitAndereDaten(historicalModulEnabled, ref pojo);
                            erg.Add(pojo);

                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure is rethrown as SystemException with the resource key
                // FehlerDbMitarbeiterSearch, without logging.
                throw new SystemException("FehlerDbMitarbeiterSearch", exc);
            }

            // Sorting builds a new list with ToList, so the cache lists are never reordered. A
            // sort value not handled below keeps the collected order; OrderBy is stable, so ties
            // keep it too.
            switch (GlobalCache.Instance.GlobalSortBy)
            {
                case MitarbeiterSortEnum.Name:
                    erg = erg.OrderBy(p => p.FirstName).ThenBy(p => p.SurName).ToList();
                    break;
                case MitarbeiterSortEnum.Nachname:
                    erg = erg.OrderBy(p => p.SurName).ThenBy(p => p.FirstName).ToList();
                    break;
                case MitarbeiterSortEnum.PRS:
                    erg = erg.OrderBy(p => p.PersonnelNumber).ToList();
                    break;
                case MitarbeiterSortEnum.MitarbeiterLevel:
                    // Highest OrgUnitLevel first, then by surname.
                    erg = erg.OrderByDescending(p => p.OrgUnitLevel).ThenBy(p => p.SurName).ToList();
                    break;
            }
            return erg;
        }
        #region Year Has Entries 
        public static bool YearHasEntriesForUser(UInt64 userID, int year)
        {
            return MitarbeiterDB.YearHasEntriesForUser(userID, year);
        }
        public static void ResetAMEntryCache(ulong userId = 0)
        {
            MitarbeiterDB.ResetAMEntryCache(userId);
        }
        #endregion

        #region UrlaubsjahreVM

        /// <summary>
        /// Liefert den Überstundenübertrag vom Übergebene Jahr -1 (Vorjahr)
        /// </summary>
        /// <param name="userID">userId</param>
        /// <param name="year">Jahr</param>
        /// <returns>Überstundenübertrag</returns>
        public static decimal GetOverTimeLeaveOfPrevYearInHours(UInt64 userID, int year)
        {
            // Minutes divided by 60 as decimal, e.g. 150 minutes gives 2.5 hours; the user comes
            // from the cache.
            return (decimal)MitarbeiterDB.GetOverTimeLeaveOfPrevYearMinutes(GetMitarbeiter(userID).AbsUser, year) / 60;
        }

        public static bool DeleteVacationYear(UInt64 userID, int year)
        {
            return MitarbeiterDB.DeleteVacationYear(userID, year);
        }

        public static void SaveVacationYearStatistics(VacationYearStatistics stats, bool recalculateCarriedLeave)
        {
            MitarbeiterDB.SaveVacationYearStatistics(stats, recalculateCarriedLeave);
        }
        #endregion

        #region Mitarbeiter TreeView

        private static void ChangeClickStatusUp(EvroLor.Common.OrgUnitVM orgUnit)
        {
            // Walks from the given node up to the root, setting each node to None_Clicked; a null
            // node ends the walk.
            if (orgUnit == null) { return; }
            orgUnit.ClickStatus = EvroLor.Common.ClickStatusEnum.None_Clicked;
            ChangeClickStatusUp(orgUnit.Parent);
        }

        public static void FillTreeViewSettingList(EvroLor.Common.OrgUnitVM orgUnitVM, ulong userID, TreeViewControlTypEnum treeViewTyp)
        {
            // Applies the saved tree state of this user and tree type to the given view model
            // tree.
            List<Evrolor.Common.TreeViewSettings> tvSettingList = MitarbeiterDB.FillTreeViewSettingList(userID, treeViewTyp);

            foreach (Evrolor.Common.TreeViewSettings item in tvSettingList)
            {
                // Saved units that are no longer in the tree are skipped.
                EvroLor.Common.OrgUnitVM orgVM = orgUnitVM.FindOrganisationalUnit(item.UnitId);
                if (orgVM != null)
                {
                    // isChecked is assigned only when it differs from the saved value, so nodes
                    // already in that state get no assignment.
                    if (orgVM.isChecked != item.IsChecked)
                    {
                        orgVM.isChecked = item.IsChecked;
                    }
                    orgVM.IsExpanded = item.IsExpanded;
                    // IsStatusChanged is reset after applying, so the loaded state does not count
                    // as a change by the user.
                    orgVM.IsStatusChanged = false;
                }
            }
        }

        public static bool SaveTreeViewSetting(EvroLor.Common.OrgUnitVM orgUnitVM, TreeViewControlTypEnum treeViewTyp, UInt64 userId)
        {
            // A null tree saves nothing and returns false without a database call.
            if (orgUnitVM == null) { return false; }
            List<Evrolor.Common.TreeViewSettings> tvSettingList = new List<Evrolor.Common.TreeViewSettings>();
            tvSettingList.AddRange(orgUnitVM.GetTreeViewState());

            return MitarbeiterDB.SaveTreeViewSetting(tvSettingList, treeViewTyp, userId);
        }

        #endregion

        #region statistics

        /// <summary>
        /// Holt die Liste aller Mitarbeiter in den angehakten Abteilungen
        /// </summary>
        /// <param name="LoggedUserId">Eingeloggter Benutzer</param>
        /// <param name="treeViewTyp">Typ des TreeViews</param>
        /// <returns></returns>
        public static List<ulong> GetUsersInCheckedAbteilung(UInt64 LoggedUserId, TreeViewControlTypEnum treeViewTyp)
        {
            List<ulong> erg = new List<ulong>();
            // The checked units come from the saved tree settings, not from a live tree.
            List<Evrolor.Common.TreeViewSettings> tvVMClone = MitarbeiterDB.FillTreeViewSettingList(LoggedUserId, treeViewTyp);

            foreach (Evrolor.Common.TreeViewSettings item in tvVMClone)
            {
                if (item.IsChecked)
                {
                    // The cache list includes alias entries, so a user whose alias sits in a
                    // checked unit is counted too.
                    List<Mitarbeiter> ul = GetMitarbeiterListe(item.UnitId, true);
                    foreach (var mitarbeiter in ul)
                    {
                        // Despite its name, newUID becomes true when the ID is already in the
                        // result; each ID is added once, in first-seen order, by a linear scan.
                        bool newUID = false;
                        foreach (var checkUid in erg)
                        {
                            if (checkUid == mitarbeiter.ID)
                            {
                                newUID = true;
                                break;
                            }
                        }
                        if (!newUID)
                        {
                            erg.Add(mitarbeiter.ID);
                        }
                    }
                }
            }
            return erg;
        }
        #endregion

        public static WorktimeInfo GetWorktime(DateTime tagesdatum, Mitarbeiter mitarbeiter)
        {
            // The shift-module flag is read from the global cache and passed on; the same is done
            // for the two methods below.
            bool istSchichtModul = GlobalCache.Instance.IsSchichtenModulAktiv;
            return MitarbeiterDB.GetWorktime(tagesdatum, mitarbeiter, istSchichtModul);
        }

        public static List<KeyValuePair<UhrzeitPaar, Schicht>> GetWorkHoursTime(DateTime tagesdatum, Mitarbeiter mitarbeiter)
        {
            bool istSchichtModul = GlobalCache.Instance.IsSchichtenModulAktiv;
            return MitarbeiterDB.GetWorkHoursTime(tagesdatum, mitarbeiter, istSchichtModul);
        }

        public static List<KeyValuePair<UhrzeitPaar, Schicht>> GetWorkWeeksTime(DateTime tagesdatum, Mitarbeiter mitarbeiter)
        {
            bool istSchichtModul = GlobalCache.Instance.IsSchichtenModulAktiv;
            return MitarbeiterDB.GetWorkWeeksTime(tagesdatum, mitarbeiter, istSchichtModul);
        }

        public static StellvertreterGruppe GetStellvertreterGruppe(ulong userId)
        {
            StellvertreterGruppe erg = null;
            // No group ID gives null; otherwise a new group object with that ID and the user ID.
            ulong? gruppe = MitarbeiterDB.GetStellvertreterGruppeId(userId);
            if (gruppe != null)
            {
                erg = new StellvertreterGruppe(gruppe.Value);
                erg.UserID = userId;
            }
            return erg;
        }

        public static bool UpdateStellvertreterGruppe(ulong userId, StellvertreterGruppe stell)
        {
            ulong? ktxId = null;
            // A null group passes null to the database layer.
            if (stell != null) { ktxId = stell.KtxId; }
            return MitarbeiterDB.UpdateStellvertreterGruppeId(userId, ktxId);
        }

        public static List<AbsenceUser> GetAllAccessibleUsersLight()
        {
            List<AbsenceUser> erg = new List<AbsenceUser>();
            // The AbsUser objects of the main cache entries, without aliases; they are the cached
            // instances, not copies.
            foreach (Mitarbeiter ma in GlobalCache.Instance.mitarbeiter)
            {
                erg.Add(ma.AbsUser);
            }
            return erg;
        }

        /// <summary>
        /// Holt Rechte ja, oder nein zurück
        /// </summary>
        /// <param name="userId">UserID</param>
        /// <returns>False/True</returns>
        public static bool MayViewEntriesOfUser(UInt64 userId)
        {
            // Rules in order: the admin and the user himself always may view.
            if (GetLoggedUser().ID == 0) { return true; }
            if (GetLoggedUser().ID == userId) { return true; }
            // The target comes through GetMitarbeiter, so a missing cache entry is loaded and
            // added first.
            Mitarbeiter ma = GetMitarbeiter(userId);
            // The same home unit as the logged user is checked first; OrgUnitLevel 1 or 2 of the
            // logged user grants access there.
            if (ma.OrgUnit.ID == GetLoggedUser().OrgUnit.ID)
            {
                //wenn Benutzerlevel für admin oder vorgesetzter in meiner abteilung, dann true
                if (GetLoggedUser().OrgUnitLevel == 2 || GetLoggedUser().OrgUnitLevel == 1)
                {
                    // Below those levels the leader or assistant lists for the unit decide.
                    return true;
                }
                else
                {
                    // The unit must be found among the authorised units; otherwise access is
                    // refused at once, without reaching the global-right check below.
                    AbsenceOrganisationalUnit absUnit = AbteilungService.GetAuthOrgUnits(true).GetOrganisationalUnitByIDInTrees(ma.OrgUnit.ID) as AbsenceOrganisationalUnit;
                    if (absUnit == null) { return false; }
                    // Access when the logged user is leader or assistant of the target's unit,
                    // read from GlobalCache lists that FillLeaderAndAsistentUnitIds keeps current.
                    if (GlobalCache.Instance.LoggedUserIsLeaderInUnitIds.Any(o => o == absUnit.ID) || GlobalCache.Instance.LoggedUserIsAssistentInUnitIds.Any(o => o == absUnit.ID))
                    {
                        return true;
                    }
                }
            }
            else
            {
                // For a different unit the same authorised-unit and leader or assistant check
                // applies.
                AbsenceOrganisationalUnit absUnit = AbteilungService.GetAuthOrgUnits(true).GetOrganisationalUnitByIDInTrees(ma.OrgUnit.ID) as AbsenceOrganisationalUnit;
                if (absUnit == null) { return false; }
                if (GlobalCache.Instance.LoggedUserIsLeaderInUnitIds.Any(o => o == absUnit.ID) || GlobalCache.Instance.LoggedUserIsAssistentInUnitIds.Any(o => o == absUnit.ID))
                {
                    return true;
                }
            }

            //Wenn die Einschränkung auf Vorgesetzte vorhanden ist, dann nur mit globalem Recht true
            if (GetLoggedUser().HasAuthorisation(EnumUtil.Description(UM4Right.MITARBEITER_ALLE_SEHEN_VGSETZTE_GLOBAL)))
            {
                // With the superiors-only restriction right, only MITARBEITER_ALLE_SEHEN_GLOBAL
                // still grants access.
                if (GetLoggedUser().HasAuthorisation(EnumUtil.Description(UM4Right.MITARBEITER_ALLE_SEHEN_GLOBAL)))
                {
                    return true;
                }
                return false;
            }
            // Without that restriction right, a user who passed neither the unit nor the leader
            // check still gets true.
            return true;
        }

        public static DateTime? GetLeaveExpiration(UInt64 userId, int year)
        {
            return MitarbeiterDB.GetLeaveExpiration(userId, year);
        }

        public static AbsenceUser GetFirstAvailableLeaderForUserEntryMail(ulong userId, ulong calEntryId, bool excludeDeputy)
        {
            // The user comes from the cache and the entry from its ID before the database layer
            // picks the leader.
            AbsenceUser au = GetMitarbeiter(userId).AbsUser;
            CalendarEntry calEntry = CalendarEntryService.GetCalendarEntryByID(calEntryId);
            return MitarbeiterDB.GetFirstAvailableLeaderForUserEntryMail(au, calEntry, excludeDeputy);
        }

        public static AbsenceUser GetUserOrDefault(ulong userId, bool minimizeData = false)
        {
            return MitarbeiterDB.GetUserOrDefault(userId, minimizeData);
        }

        public static List<CalendarDate> GetHolidayListOfUser(UInt64 userId)
        {
            // Uncached and unlocked version of the query in GetHolidaysOfUser: every date of every
            // holiday list whose UserList contains the user.
            return (from d in MitarbeiterService.GetHolidays()
                    where d.UserList.Exists(u => u.ID == userId)
                    from s in d.GetAllDates()
                    select s).ToList();
        }

        public static List<CalendarDate> GetAllHolidaysOfUser(ulong userId, DateTime startDate, DateTime endDate)
        {
            List<CalendarDate> ret = new List<CalendarDate>();

            // get regional DateList
            Datelist user_dl = MitarbeiterService.GetRegionOfUser(userId);
            // The region list comes from GetRegionOfUser, which gives an empty region when the
            // user is in none.
            CalendarDateList user_dates = user_dl.GetAllDates();

            // Each year from startDate to endDate is checked, both included.
            for (int year = startDate.Year; year <= endDate.Year; ++year)
            {
                // Only dates with VacationSubtractionValue 0 are taken.
                foreach (CalendarDate cd in user_dates.FindAll(cd => cd.VacationSubtractionValue == 0))
                {
                    // The date's value for that year; a value outside that year or outside the
                    // range, time of day included, is skipped.
                    DateTime cd_dt = cd.GetHolidayValue(year);
                    if (cd_dt.Year != year)
                        continue;
                    if (cd_dt < startDate)
                        continue;
                    if (cd_dt > endDate)
                        continue;
                    // DateValue is set on the CalendarDate taken from the list, and that same
                    // object is added to the result.
                    cd.DateValue = cd_dt;
                    ret.Add(cd);
                }
            }

            // Sorted by DateValue ascending.
            ret.Sort((cd1, cd2) => DateTime.Compare(cd1.DateValue, cd2.DateValue));

            return ret;
        }

        public static List<CalendarDate> GetNationalOfUser(ulong userId, DateTime startDate, DateTime endDate)
        {
            List<CalendarDate> ret = new List<CalendarDate>();

            // get national DateList
            Datelist user_dl = DateListService.GetNationalDatelist(userId);
            // Same year loop and filters as GetAllHolidaysOfUser, applied to the national list.
            CalendarDateList user_dates = user_dl.GetAllDates();

            for (int year = startDate.Year; year <= endDate.Year; ++year)
            {
                foreach (CalendarDate cd in user_dates.FindAll(cd => cd.VacationSubtractionValue == 0))
                {
                    DateTime cd_dt = cd.GetHolidayValue(year);
                    if (cd_dt.Year != year)
                        continue;
                    if (cd_dt < startDate)
                        continue;
                    if (cd_dt > endDate)
                        continue;
                    cd.DateValue = cd_dt;
                    ret.Add(cd);
                }
            }

            ret.Sort((cd1, cd2) => DateTime.Compare(cd1.DateValue, cd2.DateValue));

            return ret;
        }

        public static List<CalendarDate> GetRegionOfUser(ulong userId, DateTime startDate, DateTime endDate)
        {
            List<CalendarDate> ret = new List<CalendarDate>();

            // hack to exclude national dates out of regional holidays: we get the regional dates and the national ones, then remove all national dates from the regional ones...
            Datelist reg_dl = MitarbeiterService.GetRegionOfUser(userId);
            // The region's dates minus those with the same ID in the national list, then the same
            // year loop and filters as above.
            Datelist nat_dl = DateListService.GetNationalDatelist(userId);

            CalendarDateList reg_dates = reg_dl.GetAllDates();

            // Each national date removes at most the first regional date with its ID.
            foreach (CalendarDate cd in nat_dl.GetAllDates())
            {
                reg_dates.Remove(reg_dates.Find(rd => rd.ID == cd.ID));
            }

            // Both range ends are included in the year loop.
            for (int year = startDate.Year; year <= endDate.Year; ++year) // now iterate all years in the query parameters
            {
                foreach (CalendarDate cd in reg_dates.FindAll(cd => cd.VacationSubtractionValue == 0))
                {
                    DateTime cd_dt = cd.GetHolidayValue(year);

                    if (cd_dt.Year != year)
                        continue;
                    if (cd_dt < startDate)
                        continue;
                    if (cd_dt > endDate)
                        continue;
                    cd.DateValue = cd_dt;
                    ret.Add(cd);
                }
            }

            ret.Sort((cd1, cd2) => DateTime.Compare(cd1.DateValue, cd2.DateValue));

            return ret;
        }

        public static void SetUserEntryDate(UInt64 userId, DateTime EntryDate)
        {
            MitarbeiterDB.SetUserEntryDate(userId, EntryDate);
        }

        public static void SetUserRetirementDate(UInt64 userId, DateTime retirementDate)
        {
            MitarbeiterDB.SetUserRetirementDate(userId, retirementDate);
        }


        public static AbsenceUser GetUserWithFullCalculationDetailsEx(ulong userId, DateTime startDate, DateTime endDate, bool fillCalculationHolidays, bool loadInvisibles = true)
        {
            return MitarbeiterDB.GetUserWithFullCalculationDetailsEx(userId, startDate, endDate, fillCalculationHolidays, loadInvisibles);
        }

        public static CalendarEntryList GetOvertimeEntriesOfUser(AbsenceUser usr, DateTime startDate, DateTime endDate, bool getdep = true, bool getchanger = true)
        {
            return MitarbeiterDB.GetOvertimeEntriesOfUser(usr, startDate, endDate, getdep, getchanger);
        }

        #region MA Abwesenheit

        public static bool IstMitarbeiterAbwesend(UInt64 userId, DateTime date)
        {
            // The user's entries on that date, with the three flags as given.
            var termine = CalendarEntryService.GetCalendarEntriesOfUser(userId, date, date, true, true, false);
            bool istVM = false;
            bool istNM = false;
            bool istCallendarEntryAbwesend = false;
            foreach (var termin in termine)
            {
                // Only completed entries of an absence type count.
                if (termin.Type.IsAbsence && termin.IsCompleted)
                {
                    // An all-day entry counts as a full absence unless it starts in the afternoon
                    // or ends in the morning on this very date.
                    if (termin.EntryDayTime.ID == "ALL_DAY")
                    {
                        // Starting in the afternoon on this date marks only the afternoon;
                        // continue skips the half-day checks below.
                        if (termin.StartNachmittag)
                        {
                            if (termin.EntryStart.Year == date.Year && termin.EntryStart.Month == date.Month && termin.EntryStart.Day == date.Day)
                            {
                                istNM = true;
                                continue;
                            }
                        }
                        // Ending in the morning on this date marks only the morning.
                        if (termin.EndVormittag)
                        {
                            if (termin.EntryEnd.Year == date.Year && termin.EntryEnd.Month == date.Month && termin.EntryEnd.Day == date.Day)
                            {
                                istVM = true;
                                continue;
                            }
                        }

                        // Any other all-day entry makes the whole day absent and ends the loop at
                        // once.
                        istCallendarEntryAbwesend = true;
                        break;
                    }

                    // Half-day entries mark their half of the day.
                    if (termin.EntryDayTime.ID == "MORNING")
                    {
                        istVM = true;
                    }
                    else if (termin.EntryDayTime.ID == "AFTERNOON")
                    {
                        istNM = true;
                    }
                }
            }

            // Separate halves add up: a morning entry plus an afternoon entry give true, a morning
            // entry alone gives false.
            if (istVM && istNM)
            {
                istCallendarEntryAbwesend = true;
            }
            return istCallendarEntryAbwesend;
        }
        #endregion

        public static bool LoggedUserMayAdminGlobalSettings()
        {
            var user = MitarbeiterService.GetLoggedUser();
            // The admin or a holder of UM_ADM_GLOBALSETTINGS may change global settings.
            return user.ID == 0 || user.HasAuthorisation("UM_ADM_GLOBALSETTINGS");
        }

        public static List<Evrolor.Zeiterfassung.Data.User> GetVisibleUsers()
        {
            // Each user from the calendar list is converted into the time-recording user type.
            return MitarbeiterDB.GetUserListForCalendar(false, 1).ConvertAll(usr => Evrolor.Zeiterfassung.Database.AbsenceManagementConversions.ToZeiterfassungUser(usr));
        }

        public static bool IsDebutyPossibleToBe(ulong userId, ulong userDeputyId, DateTime von, DateTime bis)
        {
            // A deputy already in the main cache, i.e. visible to the logged user, is allowed at
            // once.
            bool vertreter_ist_erlaubt = MitarbeiterIsInCache(userDeputyId);
            if (vertreter_ist_erlaubt)
                return vertreter_ist_erlaubt;

            // Otherwise the user's substitute group is checked; no group means false.
            var sg = Facade.Instance.GetStellvertreterGruppe(userId);
            if (sg != null)
            {
                foreach (var di in GruppenService.ErmittleZugeordneteMitarbeiter(sg.KtxId))
                {
                    // Allowed when an assignment of the group is valid from von or earlier until
                    // bis or later; an open end counts as the largest possible date.
                    if (di.GueltigVon <= von && (di.GueltigBis ?? DateTimeOffset.MaxValue) >= bis)
                    {
                        vertreter_ist_erlaubt = true;
                        break;
                    }
                }
            }
            return vertreter_ist_erlaubt;
        }
        public static AuthorisationList GetUserAuthorisation(ulong userId)
        {
            return MitarbeiterDB.GetUserAuthorisation(GetUser(userId));
        }

        public static void SetGlobalSortBy()
        {
            bool outBool = false;
            // The four settings are checked in order and each true one overwrites the last, so the
            // last true wins: position, then personnel number, then UM4_SortLastName, then
            // UM4_SortSurname. With none true, GlobalSortBy keeps its earlier value.
            if (bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM4_SortSurname), out outBool))
            {
                if (outBool)
                {
                    GlobalCache.Instance.GlobalSortBy = MitarbeiterSortEnum.Nachname;
                }
            }
            // UM4_SortLastName selects MitarbeiterSortEnum.Name, which GetMitarbeiterListe sorts
            // by first name, then surname.
            if (bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM4_SortLastName), out outBool))
            {
                if (outBool)
                {
                    GlobalCache.Instance.GlobalSortBy = MitarbeiterSortEnum.Name;
                }
            }
            if (bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM4_SortPersNr), out outBool))
            {
                if (outBool)
                {
                    GlobalCache.Instance.GlobalSortBy = MitarbeiterSortEnum.PRS;
                }
            }
            if (bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM4_SortPosition), out outBool))
            {
                if (outBool)
                {
                    GlobalCache.Instance.GlobalSortBy = MitarbeiterSortEnum.MitarbeiterLevel;
                }
            }
        }

        public static decimal GetDefaultAnnualLeave(ulong userId)
        {
            return MitarbeiterDB.GetDefaultAnnualLeave(GetUser(userId));
        }

        public static decimal GetCalculatedAnnualLeave(ulong userId, int year)
        {
            // A whole calendar year, 1 January to 31 December, at midnight.
            return GetCalculatedAnnualLeave(userId, new DateTime(year, 1, 1), new DateTime(year, 12, 31));
        }

        private static double EmploymentYearPercentage(DateTime? entryD, DateTime? retirementD, int referenceYear)
        {
            // A missing date falls back to year 1, which the checks below always replace.
            DateTime entry_date = entryD ?? new DateTime(1, 1, 1);
            DateTime retirement_date = retirementD ?? new DateTime(1, 1, 1);

            // An entry date outside the reference year counts as 1 January of that year, so an
            // earlier entry means the full year.
            if (entry_date.Year != referenceYear)
            {
                entry_date = new DateTime(referenceYear, 1, 1);
            }
            // A retirement date outside the reference year counts as 1 January of the next year.
            if (retirement_date.Year != referenceYear)
            {
                retirement_date = new DateTime(referenceYear + 1, 1, 1);
            }

            int days;
            // The year's length in days, 366 or 365, is the divisor.
            if (DateTime.IsLeapYear(referenceYear))
            {
                days = 366;
            }
            else
            {
                days = 365;
            }
            // Example: entry on 1 July of a 365-day year, no retirement, gives 184 days / 365,
            // about 0.504; no dates at all give 1.0.
            return retirement_date.Subtract(entry_date).TotalDays / days;
        }

        private static decimal RoundToNearestHalfOrWhole(decimal d)
        {
            // Rounds to the nearest half, halves going away from zero: 12.25 gives 12.5, 12.74
            // gives 12.5, 12.75 gives 13.
            return Math.Round((decimal)2 * d, MidpointRounding.AwayFromZero) / (decimal)2;
        }

        public static decimal GetCalculatedAnnualLeave(ulong userId, DateTime startDate, DateTime endDate)
        {
            decimal? annual_Leave;
            int? anzahl_Tage = null;
            int? anzahl_Stunden = null;

            double doubleValue;
            int intValue;

            // The global parameter decides the method: "1" by work days, "2" by working hours,
            // anything else prorates by employment period.
            string method = EinstellungenService.GetGlobalParameter(Evrolor.Common.UM4GlobaleEinstellung.URLAUBSBERECHNUNGSMETHODE.Description(), true);

            // The base leave is the user setting if it parses as a double in the current culture,
            // otherwise the default annual leave from the database.
            if (method == "1") //URLAUBSBERECHNUNGSMETHODE 1
            {
                if (double.TryParse(Facade.Instance.GetUserSettings(userId, UserSettingsEnum.AnnualHolidayToCalculate), out doubleValue))
                {
                    annual_Leave = (decimal)doubleValue;
                }
                else
                {
                    annual_Leave = GetDefaultAnnualLeave(userId);
                }

                // Method 1 reads the days per week from its own setting, 5 when missing or not a
                // whole number.
                if (int.TryParse(GetUserSettings(userId, UserSettingsEnum.AnnualHolidayToCalculate_1), out intValue))
                {
                    anzahl_Tage = intValue;
                }
                else
                {
                    // 5 is also the default the six-argument overload applies.
                    anzahl_Tage = 5;
                }
            }
            else if (method == "2") //URLAUBSBERECHNUNGSMETHODE 2
            {

                // Method 2 takes the base leave the same way as method 1.
                if (double.TryParse(Facade.Instance.GetUserSettings(userId, UserSettingsEnum.AnnualHolidayToCalculate), out doubleValue))
                {
                    annual_Leave = (decimal)doubleValue;
                }
                else
                {
                    annual_Leave = GetDefaultAnnualLeave(userId);
                }

                // Method 2 reads the hours per week, 40 when missing or not a whole number.
                if (int.TryParse(Facade.Instance.GetUserSettings(userId, UserSettingsEnum.AnnualHolidayToCalculate_2), out intValue))
                {
                    anzahl_Stunden = intValue;
                }
                else
                {
                    anzahl_Stunden = 40;
                }
            }
            else //URLAUBSBERECHNUNGSMETHODE 0 und falscher Wert
            {

                // Method 0 and any unknown value take the base leave the same way, then prorate it
                // here.
                if (double.TryParse(Facade.Instance.GetUserSettings(userId, UserSettingsEnum.AnnualHolidayToCalculate), out doubleValue))
                {
                    annual_Leave = (decimal)doubleValue;
                }
                else
                {
                    annual_Leave = GetDefaultAnnualLeave(userId);
                }

                Mitarbeiter ma = GetMitarbeiter(userId);

                // The employment fraction is taken for the year of startDate only.
                double f = EmploymentYearPercentage(ma.EntryDate, ma.RetirementDate, startDate.Year);

                decimal d = (annual_Leave * (decimal)f).Value;
                // Example: 30 days, entry on 1 July of a 365-day year: 30 × 184/365 ≈ 15.12,
                // doubled 30.25, rounded 30, halved 15.0.
                annual_Leave = RoundToNearestHalfOrWhole(d);
            }
            // The six-argument overload reads the method again and returns this prorated value
            // unchanged in its default branch.
            return GetCalculatedAnnualLeave(userId, startDate, endDate, annual_Leave, anzahl_Tage, anzahl_Stunden);
        }

        public static decimal GetCalculatedAnnualLeave(ulong userId, DateTime startDate, DateTime endDate, decimal? annual_Leave, int? anzahl_Tage, int? anzahl_Stunden)
        {
            decimal calculatedHoliday;
            int weekday;


            // The method is read again here, so it is looked up twice when called from the
            // overload above.
            string method = EinstellungenService.GetGlobalParameter(Evrolor.Common.UM4GlobaleEinstellung.URLAUBSBERECHNUNGSMETHODE.Description(), true);

            // A missing leave value is treated as 0.
            if (annual_Leave == null)
            {
                annual_Leave = 0;
            }

            // The employee comes from the cache.
            Mitarbeiter ma = GetMitarbeiter(userId);
            // For a range within one year, a year fully before the entry or after the retirement
            // gives 0 without further checks; ranges across years skip this.
            if (startDate.Year == endDate.Year && ((ma.EntryDate != null && startDate.Year < ma.EntryDate.Value.Year) || (ma.RetirementDate != null && startDate.Year > ma.RetirementDate.Value.Year)))
            {
                return 0;
            }

            // Methods 1 and 2 scale the leave by the user's share of a reference and round to
            // halves; any other value returns it as given.
            switch (method)
            {
                // Method 1: counts reference days and the user's work days over the range and
                // scales the leave by their ratio.
                case "1":
                    //URLAUBSBERECHNUNGSMETHODE 1
                    if (anzahl_Tage == null)
                    {
                        anzahl_Tage = 5;
                    }

                    int numberOfDaysPerYear = 0;

                    decimal numberOfWorkDaysForUser = 0;

                    // Both ends of the range are included, one day per step.
                    for (DateTime currentDate = startDate; currentDate <= endDate; currentDate = currentDate.AddDays(1))
                    {
                        // DayOfWeek gives Sunday 0, so subtracting 1 maps Monday to 0 … Saturday
                        // to 5, and Sunday's -1 is set to 6.
                        weekday = (int)currentDate.DayOfWeek - 1;

                        if (weekday == -1)
                        {
                            weekday = 6;
                        }

                        // The first anzahl_Tage weekdays count as reference days; with 5 that is
                        // Monday to Friday. With 0 no day counts and the division below throws
                        // DivideByZeroException.
                        if (weekday < anzahl_Tage.Value)
                        {
                            numberOfDaysPerYear++;
                        }

                        // A day counts for the user only when the work-day lookup returns true;
                        // null counts as no.
                        bool? b = WorkDaysService.GetIsUserWorkDay(userId, currentDate);

                        if (b != null && b == true)
                        {
                            numberOfWorkDaysForUser++;
                        }
                    }

                    // Example: 30 days, 260 reference days and 209 user work days give 30 ×
                    // 209/260 ≈ 24.12.
                    calculatedHoliday = annual_Leave.Value * (numberOfWorkDaysForUser / numberOfDaysPerYear);

                    // Rounded to halves as in RoundToNearestHalfOrWhole: 24.12 doubled 48.23,
                    // rounded 48, halved 24.0.
                    calculatedHoliday = Math.Round((decimal)2 * calculatedHoliday, MidpointRounding.AwayFromZero) / (decimal)2;

                    break;
                // Method 2: compares the user's working time to a reference of anzahl_Stunden per
                // week spread evenly over Monday to Friday.
                case "2":
                    //URLAUBSBERECHNUNGSMETHODE 2
                    if (anzahl_Stunden == null)
                    {
                        anzahl_Stunden = 40;
                    }

                    decimal sollWocheArbeitsZeitInStunden = 0;//bsp: 40 Stunden


                    decimal totalWorkedTimeByUserIn_1Y = 0;//in Minuten Jahresurlaub

                    // Both ends of the range are included.
                    for (DateTime currentDate = startDate; currentDate <= endDate; currentDate = currentDate.AddDays(1))
                    {
                        weekday = (int)currentDate.DayOfWeek - 1;

                        if (weekday == -1)
                        {
                            weekday = 6;
                        }

                        // Only Monday to Friday add reference hours, one fifth of the weekly hours
                        // each, e.g. 8 h for 40 h per week.
                        if (weekday < 5) //Arbeitstag ist Montag-Freitag
                        {
                            sollWocheArbeitsZeitInStunden = sollWocheArbeitsZeitInStunden + ((decimal)anzahl_Stunden.Value / (decimal)5);
                        }


                        // The user's working time for the day, summed in minutes, as the division
                        // by 60 below shows.
                        decimal savetimeTeatd = WorkDaysService.GetWorkTimeFuerAllDaten(userId, currentDate);

                        totalWorkedTimeByUserIn_1Y = totalWorkedTimeByUserIn_1Y + savetimeTeatd;
                    }

                    // Example: 260 weekdays at 8 h give 2080 reference hours; 62400 minutes worked
                    // give 1040 h, a ratio of 0.5, so 30 days become 15.
                    calculatedHoliday = annual_Leave.Value * ((totalWorkedTimeByUserIn_1Y / 60) / sollWocheArbeitsZeitInStunden);

                    calculatedHoliday = Math.Round((decimal)2 * calculatedHoliday, MidpointRounding.AwayFromZero) / (decimal)2;

                    break;
                // Method 0 and unknown values: the leave is returned unchanged, already prorated
                // and rounded when it comes from the three-argument overload.
                default:
                    //URLAUBSBERECHNUNGSMETHODE 0
                    calculatedHoliday = annual_Leave.Value;
                    break;
            }
            return calculatedHoliday;
        }
        #region ExclusionBetreffende Methoden

        public static System.Collections.ObjectModel.ObservableCollection<AbsenceUser> GetExclusionUsers(ulong userId)
        {
            // Copied into an ObservableCollection, in the order of the list.
            var tmp = MitarbeiterDB.GetExclusionUsers(userId);
            System.Collections.ObjectModel.ObservableCollection<AbsenceUser> result = new System.Collections.ObjectModel.ObservableCollection<AbsenceUser>();
            foreach (AbsenceUser item in tmp)
            {
                result.Add(item);
            }

            return result;
        }



        public static bool IstSchichtbetriebAmTag(DateTime tagesdatum, Mitarbeiter mitarbeiter)
        {
            return SingletonBusinessFacade.Instance.IstSchichtbetriebAmTag(tagesdatum, mitarbeiter);
        }

        public static void SetAuthenticatedOfLoggedUser(bool value)
        {
            MitarbeiterDB.SetAuthenticatedOfLoggedUser(value);
        }

        /// <summary>
        /// Given    // User
        ///          // Datum 
        /// Result: OoF (Büroabwesenheit) -Zeiten des Tages (falls Schicht erst am Folgetag beginnt)- vorheriger Tag SponTag kann davon betroffen sein, deswegen auch in MeldeService
        /// </summary>
        /// <returns>Abwesenheitzeit - Tagesende</returns>
        public static int UserOOFPresenteTime(AbsenceUser user, DateTime searchDate)
        {
            return MitarbeiterDB.UserOOFPresenteTime(user, searchDate);
        }

        #region recht & vertreter

        public static List<AbsenceUser> GetLeadersForUser(ulong userId)
        {
            // The user comes from the cache before the leaders are read.
            return MitarbeiterDB.GetLeadersForUser(GetMitarbeiter(userId).AbsUser);
        }

        public static List<AbsenceUser> GetSubordinateUsersForUser(ulong userId, bool ignoreInherited)
        {
            return MitarbeiterDB.GetSubordinateUsersForUser(userId, ignoreInherited);
        }

        public static bool SetExclusionUsers(ulong userId, List<ulong> exclUsers)
        {
            return MitarbeiterDB.SetExclusionUsers(userId, exclUsers);
        }
        #endregion

        public static bool SaveISOCardId(UInt64 userId, long isoCardId)
        {
            return MitarbeiterDB.SaveISOCardId(userId, isoCardId);
        }

        public static long GetISOCardId(UInt64 userId)
        {
            return MitarbeiterDB.GetISOCardId(userId);
        }

        #endregion

    }
}
