/*
 * Keeps a lazily created, process-wide cache of each employee's group memberships, keyed by
 * employee ID and loaded from MitarbeiterDB on the first request. Instance creates the object with
 * double-checked locking on syncRoot. Its setter and ResetZEGlobalcacheDB replace or discard the
 * object, which drops every cached entry. The working-time definition dictionary starts empty and
 * is filled by callers, and AZDef_lock forwards to a lock object held by EvroLor.Utils.DBCache.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EvroLor.CommonDatabase
{
    #region DBCache
    /// <summary>
    /// Caching von "exponierten" Klassen
    /// </summary>
    public class DBCache
    {
        /// <summary>
        /// Being private, the constructor leaves Instance as the only way to get an object.
        /// </summary>
        private DBCache() { }
        #region ArbeitszeitDefinition

        /// <summary>
        /// Guards only the creation of the object inside Instance; the dictionaries are read and
        /// changed without it.
        /// </summary>
        private static object syncRoot = new object();

        /// <summary>
        /// The lock the working-time definition caches are changed under (one for both caches).
        /// </summary>
        public object AZDef_lock { get { return EvroLor.Utils.DBCache.Instance.AZDefinition_lock; } }

        public Dictionary<string, List<Evrolor.Common.ArbeitszeitDefinition>> AZDefinitionenDerWochentage { get; set; } = new Dictionary<string,List<Evrolor.Common.ArbeitszeitDefinition>>();

        #endregion

        #region Gruppen

        /// <summary>
        /// Maps an employee ID to the group list loaded for it; an entry stays until DelGruppenMa
        /// removes it or the object is discarded.
        /// </summary>
        private Dictionary<ulong, ObservableCollection<Evrolor.Common.Core.GruppenMitarbeiter>> cacheGrupenMitarbeiter { get; set; } = new Dictionary<ulong, ObservableCollection<Evrolor.Common.Core.GruppenMitarbeiter>>();

        private static volatile DBCache instance;
        public static DBCache Instance
        {
            get
            {
                try
                {
                    // The outer test skips the lock once the object exists; the inner test stops
                    // two threads that both saw null from each creating one.
                    if (instance == null)
                    {
                        lock (syncRoot)
                        {
                            if (instance == null)
                                instance = new DBCache();
                        }
                    }
                }
                catch (Exception err)
                {
                    // The error is logged, and whatever instance holds, possibly null, is still
                    // returned.
                    Utils.Data.BL.AppLogManager.Error(err);
                }
                return instance;
            }
            set
            {
                // Any value is stored, null included; after null, the next get creates a fresh,
                // empty cache.
                instance = value;
            }
        }

        #endregion
        /// <summary>
        /// Ermittelt die Gruppen des Mitarbeiters
        /// und speichert die Mitgliedschaften im Cache
        /// </summary>
        /// <param name="mitarbeiter"></param>
        /// <returns></returns>
        public ObservableCollection<Evrolor.Common.Core.GruppenMitarbeiter> GetGruppenMa(Evrolor.Zeiterfassung.Data.Mitarbeiter mitarbeiter)
        {
            ObservableCollection<Evrolor.Common.Core.GruppenMitarbeiter> listeGruppen = null;

            foreach (ulong key in cacheGrupenMitarbeiter.Keys)
            {
                if (key == mitarbeiter.ID)
                {
                    if (cacheGrupenMitarbeiter.TryGetValue(key, out listeGruppen))
                    {
                        break;
                    }
                }
            }

            // A miss loads the groups and caches them; an empty collection is not null, so it is
            // not loaded again.
            if (listeGruppen == null)
            {
                listeGruppen = AddGruppen(mitarbeiter);
            }
            return listeGruppen;
        }

        private ObservableCollection<Evrolor.Common.Core.GruppenMitarbeiter> AddGruppen(Evrolor.Zeiterfassung.Data.Mitarbeiter mitarbeiter)
        {
            ObservableCollection<Evrolor.Common.Core.GruppenMitarbeiter> listeGruppen;

            listeGruppen = Evrolor.CommonDatabase.MitarbeiterDB.ErmittleGruppenDesMitarbeiters(mitarbeiter);
            // Dictionary.Add throws on a key that is already present.
            cacheGrupenMitarbeiter.Add(mitarbeiter.ID, listeGruppen);
            return listeGruppen;
        }
        /// <summary>
        /// Löscht die Mitgleiedschaft des Mitarbeiters 
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public bool DelGruppenMa(ulong Id)
        {
            bool res = false;
            foreach (ulong key in cacheGrupenMitarbeiter.Keys)
            {
                if (key == Id)
                {
                    // Leaving the loop right after Remove matters, since enumerating Keys further
                    // after the change would throw InvalidOperationException.
                    cacheGrupenMitarbeiter.Remove(key);
                    break;
                }
            }
            return res;
        }
        /// <summary>
        /// lösche den Cache
        /// </summary>
        public static void ResetZEGlobalcacheDB()
        {
            // Callers that still hold the old object keep its data, while the next Instance get
            // builds an empty cache.
            instance = null;
        }
    }
    #endregion DBCache
}
