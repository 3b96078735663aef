using System.Collections.Generic;
using Evrolor.Common;

namespace EvroLor.Utils
{
    /// <summary>
    /// Cache of the working-time definitions of single days (key "userId_..."), shared under
    /// AZDefinition_lock.
    /// </summary>
    public class DBCache
    {
        private static readonly object syncRoot = new object();
        private static volatile DBCache instance;

        public readonly object AZDefinition_lock = new object();

        public Dictionary<string, List<ArbeitszeitDefinition>> AZDefinitionenDerTage { get; } = new Dictionary<string, List<ArbeitszeitDefinition>>();

        private DBCache()
        {
        }

        public static DBCache Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new DBCache();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Drops the cache; the next read of Instance starts an empty one.
        /// </summary>
        public static void ResetZEGlobalcacheDB()
        {
            instance = null;
        }
    }
}
