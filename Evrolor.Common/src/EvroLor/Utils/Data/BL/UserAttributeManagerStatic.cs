using System.Collections.Generic;
using EvroLor.UserManagement;

namespace EvroLor.Utils.Data.BL
{
    /// <summary>
    /// The process-wide cache of loaded user attributes, by user id.
    /// </summary>
    public static class UserAttributeManagerStatic
    {
        private static readonly Dictionary<ulong, UserAttributeList> attributes = new Dictionary<ulong, UserAttributeList>();

        /// <summary>
        /// Empties the cache.
        /// </summary>
        public static void Refresh()
        {
            lock (attributes)
            {
                attributes.Clear();
            }
        }
    }
}
