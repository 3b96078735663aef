using System.Collections.Generic;
using System.Linq;
using Evrolor.Zeiterfassung.Data;

namespace Evrolor.Zeiterfassung.Database
{
    /// <summary>
    /// The time types and projects by id, read once and shared by every reading of time stamps;
    /// a change of the master data or ResetZEGlobalcacheDB empties it.
    /// </summary>
    public static class DBCache
    {
        private static readonly object syncRoot = new object();

        private static Dictionary<int, TimeTableType> typen;

        private static Dictionary<int, TimeTableProject> projekte;

        public static void ResetZEGlobalcacheDB()
        {
            lock (syncRoot)
            {
                typen = null;
                projekte = null;
            }
        }

        /// <summary>
        /// The type with that id, or null when there is none.
        /// </summary>
        internal static TimeTableType GetTyp(int id)
        {
            Dictionary<int, TimeTableType> liste;
            lock (syncRoot)
            {
                if (typen == null)
                {
                    typen = StammdatenDB.ErmittleAlleTypen().ToDictionary(t => t.ID);
                }
                liste = typen;
            }
            TimeTableType typ;
            return liste.TryGetValue(id, out typ) ? typ : null;
        }

        internal static TimeTableProject GetProjekt(int id)
        {
            Dictionary<int, TimeTableProject> liste;
            lock (syncRoot)
            {
                if (projekte == null)
                {
                    projekte = StammdatenDB.ErmittleAlleProjekte().ToDictionary(p => p.ID);
                }
                liste = projekte;
            }
            TimeTableProject projekt;
            return liste.TryGetValue(id, out projekt) ? projekt : null;
        }
    }
}
