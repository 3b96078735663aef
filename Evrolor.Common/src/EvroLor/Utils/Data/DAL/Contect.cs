using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using EvroLor.Utils.Data.BL;

namespace EvroLor.Utils.Data.DAL
{
    /// <summary>
    /// The connection of the process to its SQL Server database, and the few server-level steps
    /// (database exists, create database, run a script file) that need no database of their own.
    /// </summary>
    public static class Contect
    {
        private static string connectionString = "";

        /// <summary>
        /// The connection string every part of the process uses. Never null.
        /// </summary>
        public static string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value ?? ""; }
        }

        /// <summary>
        /// Builds a connection string. An empty database leaves the initial catalog out (a
        /// connection to the server only). integratedSecurity uses the Windows login and ignores
        /// user and password.
        /// </summary>
        public static string BuildConnectionString(string server, string user, string password, string database, bool integratedSecurity)
        {
            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder { DataSource = server };
            if (!string.IsNullOrEmpty(database))
            {
                csb.InitialCatalog = database;
            }
            if (integratedSecurity)
            {
                csb.IntegratedSecurity = true;
            }
            else
            {
                csb.UserID = user;
                csb.Password = password;
            }
            return csb.ConnectionString;
        }

        /// <summary>
        /// Whether the server of ConnectionString has a database of that name (compared without
        /// case, as SQL Server does).
        /// </summary>
        public static bool ExistDatabase(string database)
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                DataTable databases = connection.GetSchema("Databases");
                foreach (DataRow row in databases.Rows)
                {
                    if (string.Equals(row["database_name"].ToString(), database, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Creates an empty database on the server. Returns false (and logs) when that fails.
        /// </summary>
        public static bool CreateDataBase(string server, string database, string user, string password)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(BuildConnectionString(server, user, password, "", false)))
                using (SqlCommand command = connection.CreateCommand())
                {
                    // A database name cannot be a parameter; it is quoted as an identifier.
                    command.CommandText = "CREATE DATABASE " + new SqlCommandBuilder().QuoteIdentifier(database);
                    connection.Open();
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, "CreateDataBase " + database, LogAppModul.CommonDatabase);
                return false;
            }
        }

        /// <summary>
        /// Runs the script fileName from the folder scriptFolder beside the program on the given
        /// connection. The script is cut into batches at lines that hold only GO, as the SQL
        /// Server tools do, and the batches run in order. A failing batch stops the script and
        /// its exception reaches the caller.
        /// </summary>
        public static void ExcuteScriptWithConnectionString(string connectionString, string fileName, string scriptFolder)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, scriptFolder, fileName);
            string script = File.ReadAllText(path);

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                foreach (string batch in SplitBatches(script))
                {
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandTimeout = 300;
                        command.CommandText = batch;
                        try
                        {
                            command.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            AppLogManager.Error(ex, "Script " + fileName, LogAppModul.CommonDatabase);
                            throw;
                        }
                    }
                }
            }
        }

        private static List<string> SplitBatches(string script)
        {
            List<string> batches = new List<string>();
            StringBuilder current = new StringBuilder();
            using (StringReader reader = new StringReader(script))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (string.Equals(line.Trim(), "GO", StringComparison.OrdinalIgnoreCase))
                    {
                        AddBatch(batches, current);
                    }
                    else
                    {
                        current.AppendLine(line);
                    }
                }
            }
            AddBatch(batches, current);
            return batches;
        }

        private static void AddBatch(List<string> batches, StringBuilder current)
        {
            string batch = current.ToString();
            if (batch.Trim().Length > 0)
            {
                batches.Add(batch);
            }
            current.Clear();
        }
    }
}
