using System.Collections.Generic;

namespace EvroLor.Utils.Data.BL
{
    /// <summary>
    /// The process-wide cache of loaded date lists (holidays, company dates), by list id.
    /// </summary>
    public static class DateListManager
    {
        private static readonly Dictionary<int, Datelist> dateLists = new Dictionary<int, Datelist>();

        /// <summary>
        /// Empties the cache.
        /// </summary>
        public static void CacheClear()
        {
            lock (dateLists)
            {
                dateLists.Clear();
            }
        }
    }
}
