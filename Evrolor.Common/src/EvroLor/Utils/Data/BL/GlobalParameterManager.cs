using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using EvroLor.Utils.Data.DAL;

namespace EvroLor.Utils.Data.BL
{
    /// <summary>
    /// Reads the global parameters of the database through its procedure GetGlobalParameter (one
    /// argument, the name; the value is the first column of the first row) and keeps what it read
    /// until Refresh.
    /// </summary>
    public static class GlobalParameterManager
    {
        private static readonly Dictionary<string, GlobalParameter> cache = new Dictionary<string, GlobalParameter>();

        /// <summary>
        /// Forgets every value read so far; the next GetItem reads from the database again.
        /// </summary>
        public static void Refresh()
        {
            lock (cache)
            {
                cache.Clear();
            }
        }

        /// <summary>
        /// The parameter of that name. withCache takes a value read before, if any; without it the
        /// value is read from the database (and kept).
        /// </summary>
        public static GlobalParameter GetItem(string name, bool withCache)
        {
            GlobalParameter parameter;
            lock (cache)
            {
                if (withCache && cache.TryGetValue(name, out parameter))
                {
                    return parameter;
                }
            }

            parameter = new GlobalParameter { name = name, value = Read(name) };
            lock (cache)
            {
                cache[name] = parameter;
            }
            return parameter;
        }

        /// <summary>
        /// Writes the parameter (adds it when the database has none of that name) and keeps the
        /// new value.
        /// </summary>
        public static void Save(string name, string value)
        {
            using (SqlConnection connection = new SqlConnection(Contect.ConnectionString))
            using (SqlCommand command = connection.CreateCommand())
            {
                command.CommandText = "UPDATE GlobalParameter SET [value] = @VALUE WHERE [name] = @NAME";
                command.Parameters.Add("@NAME", SqlDbType.VarChar).Value = name;
                command.Parameters.Add("@VALUE", SqlDbType.NVarChar).Value = (object)value ?? DBNull.Value;
                connection.Open();
                if (command.ExecuteNonQuery() == 0)
                {
                    command.CommandText = "INSERT INTO GlobalParameter ([name], [value]) VALUES (@NAME, @VALUE)";
                    command.ExecuteNonQuery();
                }
            }
            lock (cache)
            {
                cache[name] = new GlobalParameter { name = name, value = value };
            }
        }

        private static string Read(string name)
        {
            using (SqlConnection connection = new SqlConnection(Contect.ConnectionString))
            using (SqlCommand command = connection.CreateCommand())
            {
                command.CommandText = "EXEC GetGlobalParameter @NAME";
                command.Parameters.Add("@NAME", SqlDbType.VarChar).Value = name;
                connection.Open();
                object result = command.ExecuteScalar();
                return result == null || result == DBNull.Value ? null : result.ToString();
            }
        }
    }
}
