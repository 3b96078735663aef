using System;
using System.Data;
using System.Data.SqlClient;
using EvroLor.DataManagement;
using EvroLor.Utils;

namespace EvroLor.AbsenceManagement
{
    /// <summary>
    /// The user and absence management of one database: who is logged in, the users, units,
    /// rights, settings and absences. Every call opens its own connection on the connection
    /// string given at creation.
    /// </summary>
    public partial class AbsenceManager
    {
        /// <summary>
        /// Timeout of the manager's SQL commands in seconds.
        /// </summary>
        internal const int SQL_COMMAND_TIME_OUT = 300;

        private readonly DbEngine dbEngine;

        private readonly string connectionString;

        public AbsenceManager(DbEngine dbEngine, string connectionString)
        {
            this.dbEngine = dbEngine;
            this.connectionString = connectionString;
            // Until a login succeeds the manager acts for the administrator (user 0), not
            // authenticated.
            LoggedUser = new AbsenceUser { ID = 0, Visible = true, AppVisible = true };
        }

        /// <summary>
        /// The user logged in through this manager, or user 0 (not authenticated) before a login.
        /// </summary>
        public AbsenceUser LoggedUser { get; private set; }

        /// <summary>
        /// Two-letter language of the texts the manager reads ("de" or "en").
        /// </summary>
        public string Language { get; set; } = "de";

        /// <summary>
        /// A new, closed connection to the manager's database.
        /// </summary>
        public SqlConnection GetConnection()
        {
            return new SqlConnection(connectionString);
        }

        /// <summary>
        /// A command on the connection with the manager's timeout.
        /// </summary>
        internal static SqlCommand NewCommand(string sql, SqlConnection connection)
        {
            SqlCommand command = new SqlCommand(sql, connection);
            command.CommandTimeout = SQL_COMMAND_TIME_OUT;
            return command;
        }

        /// <summary>
        /// Runs one statement on its own connection and returns the rows it touched.
        /// </summary>
        internal int ExecuteNonQuery(string sql, params SqlParameter[] parameters)
        {
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(sql, connection);
                command.Parameters.AddRange(parameters);
                connection.Open();
                int count = command.ExecuteNonQuery();
                // The parameters are free again for another command.
                command.Parameters.Clear();
                return count;
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Runs one statement on its own connection and returns the first column of the first
        /// row, null for no row or DBNull.
        /// </summary>
        internal object ExecuteScalar(string sql, params SqlParameter[] parameters)
        {
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(sql, connection);
                command.Parameters.AddRange(parameters);
                connection.Open();
                object result = command.ExecuteScalar();
                command.Parameters.Clear();
                return result == DBNull.Value ? null : result;
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// A parameter of the given type and value; null becomes DBNull.
        /// </summary>
        internal static SqlParameter Param(string name, SqlDbType type, object value)
        {
            return new SqlParameter(name, type) { Value = value ?? DBNull.Value };
        }
    }
}
