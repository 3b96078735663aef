using System.Linq;
using EvroLor.CommonDatabase;
using Evrolor.Common.Core;

namespace EvroLor.Utils
{
    /// <summary>
    /// Time profiles as the working-time rules read them.
    /// </summary>
    public static class ArbeitszeitUtil
    {
        /// <summary>
        /// The time profile with that ID, deleted ones included; null when there is none. It is
        /// read through ZeitprofilDB, on the connection of the data layer (connectionString).
        /// </summary>
        public static Zeitprofil ErmittleZeitprofil(ulong zpId, string connectionString)
        {
            return ZeitprofilDB.ErmittleAlleZeitprofile(true).FirstOrDefault(z => z.ZeitprofilId == zpId);
        }
    }
}
