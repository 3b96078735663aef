using System;
using System.Collections.Generic;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;

namespace Evrolor.Zeiterfassung.Logic.Service
{
    /// <summary>
    /// The settings the time-tracking rules read again and again: global, per department (as
    /// stored) and per employee (as they apply), and the short-break rule. The program empties it
    /// on a new connection or login (ResetZEGlobalCache) and after a change of settings
    /// (SingletonBusinessFacade.CacheUpdate_*).
    /// </summary>
    public class GlobalCache
    {
        private static readonly object syncRoot = new Object();

        private static volatile GlobalCache instance;

        private GlobaleEinstellungen globaleEinstellungen;

        private readonly Dictionary<int, AbteilungEinstellungen> abteilungen = new Dictionary<int, AbteilungEinstellungen>();

        private readonly Dictionary<ulong, MitarbeiterEinstellungen> mitarbeiter = new Dictionary<ulong, MitarbeiterEinstellungen>();

        private List<PausenabzugDefinition> kurzPausen;

        private GlobalCache()
        {
        }

        public static GlobalCache Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new GlobalCache();
                        }
                    }
                }
                return instance;
            }
        }

        public static void ResetZEGlobalCache()
        {
            Instance.Leeren();
        }

        public GlobaleEinstellungen GlobaleEinstellungen
        {
            get
            {
                lock (syncRoot)
                {
                    if (globaleEinstellungen == null)
                    {
                        globaleEinstellungen = EinstellungenLeser.LadeGlobal();
                    }
                    return globaleEinstellungen;
                }
            }
        }

        /// <summary>
        /// The day the time tracking started (global setting); today while none is set.
        /// </summary>
        public DateTime zeAktivierung
        {
            get
            {
                DateTimeOffset? seit = GlobaleEinstellungen.ZeiterfassungAktivSeit;
                return seit.HasValue ? seit.Value.Date : DateTime.Today;
            }
        }

        /// <summary>
        /// The department's own stored settings.
        /// </summary>
        public AbteilungEinstellungen GetAbteilungEinstellungen(int abteilungId)
        {
            lock (syncRoot)
            {
                AbteilungEinstellungen e;
                if (!abteilungen.TryGetValue(abteilungId, out e))
                {
                    e = EinstellungenLeser.LadeAbteilung(abteilungId);
                    abteilungen[abteilungId] = e;
                }
                return e;
            }
        }

        /// <summary>
        /// The employee's settings as they apply (merged with the department and global levels).
        /// </summary>
        public MitarbeiterEinstellungen GetMitarbeiterEinstellungen(ulong mitarbeiterId, int abteilungId)
        {
            GlobaleEinstellungen global = GlobaleEinstellungen;
            lock (syncRoot)
            {
                MitarbeiterEinstellungen e;
                if (!mitarbeiter.TryGetValue(mitarbeiterId, out e))
                {
                    e = EinstellungenLeser.LadeMitarbeiterWirksam(mitarbeiterId, abteilungId, global);
                    mitarbeiter[mitarbeiterId] = e;
                }
                return e;
            }
        }

        internal List<PausenabzugDefinition> KurzPausen
        {
            get
            {
                lock (syncRoot)
                {
                    if (kurzPausen == null)
                    {
                        kurzPausen = EinstellungenDB.ErmittleEinstellungKurzPausen();
                    }
                    return kurzPausen;
                }
            }
        }

        internal void MitarbeiterEntfernen(ulong mitarbeiterId)
        {
            lock (syncRoot)
            {
                mitarbeiter.Remove(mitarbeiterId);
            }
        }

        /// <summary>
        /// The department and, since their settings may come from it, all employees.
        /// </summary>
        internal void AbteilungEntfernen(int abteilungId)
        {
            lock (syncRoot)
            {
                abteilungen.Remove(abteilungId);
                mitarbeiter.Clear();
            }
        }

        internal void KurzPausenEntfernen()
        {
            lock (syncRoot)
            {
                kurzPausen = null;
            }
        }

        internal void Leeren()
        {
            lock (syncRoot)
            {
                globaleEinstellungen = null;
                abteilungen.Clear();
                mitarbeiter.Clear();
                kurzPausen = null;
            }
        }
    }
}
