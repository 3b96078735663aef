using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.Data.DAL;
using SystemException = Evrolor.Zeiterfassung.Data.Exceptions.SystemException;

namespace EvroLor.CommonDatabase
{
    /// <summary>
    /// Runs one command of the data classes the way the DB classes do: own connection from
    /// SingletoneDBConnection, CommandTimeout 300, Close in finally, an error logged and thrown
    /// as SystemException with the message key.
    /// </summary>
    internal static class DbBefehl
    {
        public static SqlCommand Command(string sql)
        {
            return new SqlCommand(sql) { CommandTimeout = GlobalFieldsDB.SQL_COMMAND_TIME_OUT };
        }

        /// <summary>
        /// The first value of the result when scalar, else the number of rows changed.
        /// </summary>
        public static object Execute(SqlCommand cmd, string fehlerKey, bool scalar)
        {
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = connection;
                connection.Open();
                return scalar ? cmd.ExecuteScalar() : cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.CommonDB);
                throw new SystemException(fehlerKey, ex);
            }
            finally
            {
                connection.Close();
            }
        }

        public static List<T> Read<T>(SqlCommand cmd, string fehlerKey, Func<SqlDataReader, T> lesen)
        {
            List<T> result = new List<T>();
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = connection;
                connection.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    result.Add(lesen(reader));
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.CommonDB);
                throw new SystemException(fehlerKey, ex);
            }
            finally
            {
                connection.Close();
            }
            return result;
        }
    }
}
