using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using EvroLor.Utils.Data.DAL;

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
        /// The ID of the (lowest numbered) user of the database with that first name and
        /// surname, or 0 when there is none.
        /// </summary>
        public static ulong GetUserIdByFirstSurName(string firstName, string surName)
        {
            using (SqlConnection connection = new SqlConnection(Contect.ConnectionString))
            using (SqlCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT TOP 1 userID FROM [User] WHERE firstname = @FIRSTNAME AND surname = @SURNAME ORDER BY userID";
                command.Parameters.Add("@FIRSTNAME", SqlDbType.NVarChar, 100).Value = (object)firstName ?? DBNull.Value;
                command.Parameters.Add("@SURNAME", SqlDbType.NVarChar, 100).Value = (object)surName ?? DBNull.Value;
                connection.Open();
                object result = command.ExecuteScalar();
                return result == null || result == DBNull.Value ? 0UL : (ulong)(long)result;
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
