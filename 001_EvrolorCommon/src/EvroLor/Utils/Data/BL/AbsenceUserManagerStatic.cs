using System.Collections.Generic;

namespace EvroLor.Utils.Data.BL
{
    /// <summary>
    /// The process-wide cache of loaded absence users, by user id.
    /// </summary>
    public static class AbsenceUserManagerStatic
    {
        private static readonly Dictionary<ulong, AbsenceUser> users = new Dictionary<ulong, AbsenceUser>();

        /// <summary>
        /// Empties the cache.
        /// </summary>
        public static void Refresh()
        {
            lock (users)
            {
                users.Clear();
            }
        }

        /// <summary>
        /// The cached user of that id, or null.
        /// </summary>
        public static AbsenceUser GetItem(ulong userId)
        {
            lock (users)
            {
                AbsenceUser user;
                return users.TryGetValue(userId, out user) ? user : null;
            }
        }

        /// <summary>
        /// Keeps a user read from the database.
        /// </summary>
        public static void SetItem(AbsenceUser user)
        {
            lock (users)
            {
                users[user.ID] = user;
            }
        }

        /// <summary>
        /// Drops one user, so the next read loads it again.
        /// </summary>
        public static void RemoveItem(ulong userId)
        {
            lock (users)
            {
                users.Remove(userId);
            }
        }
    }
}
