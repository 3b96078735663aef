/*
 * Reads and writes rows of the TimeTableCore table for one user. Each static method builds its own
 * SqlCommand with the inherited timeout, opens a connection from SingletoneDBConnection's
 * connection string, runs one parameterized statement and closes the connection in a finally
 * block. No state is shared between calls apart from that connection string, so the methods can be
 * called in any order. GetLastKernStatus logs failures and returns null. The other two methods log
 * failures and throw them wrapped in SystemException.
 */
using Evrolor.Common;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data.Exceptions;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using System;
using System.Data.SqlClient;
using SystemException = Evrolor.Zeiterfassung.Data.Exceptions.SystemException;

namespace EvroLor.CommonDatabase
{
    public class ArbeitstagDB : BaseDB
    {
        #region SqlCommandText
        /// <summary>
        /// Sorting by timeStamp descending with TOP 1 yields the user's most recent row. If two
        /// rows have the same timestamp, the query does not fix which one wins.
        /// </summary>
        private const string SQL_SELECT_LAST_STATUS = "SELECT TOP 1 * FROM TimeTableCore WHERE userId = @USER_ID order by timeStamp desc";
        #endregion
        #region Methoden

        /// <summary>
        /// Returns the newest row as a KernArbeitsZeitAction. It also returns null both when the
        /// user has no rows and when anything fails, so callers cannot tell these cases apart.
        /// </summary>
        public static KernArbeitsZeitAction GetLastKernStatus(ulong userId)
        {
            KernArbeitsZeitAction ret = null;
            SqlCommand mySql = new SqlCommand();
            mySql.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mySql.Connection = connection;
                mySql.CommandText = SQL_SELECT_LAST_STATUS;
                mySql.Parameters.Add("@USER_ID", System.Data.SqlDbType.BigInt).Value = userId;

                connection.Open();
                SqlDataReader reader = mySql.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        ret = new KernArbeitsZeitAction();
                        // The column arrives boxed as long. Unboxing straight to ulong would
                        // throw, so the value is unboxed as long first and then converted.
                        ret.Id = (ulong)((long)reader[KernArbeitsZeitAction.COL_ID]);
                        ret.UserId = (ulong)((long)reader[KernArbeitsZeitAction.COL_USER_ID]);
                        ret.TimeStamp = (DateTimeOffset)reader[KernArbeitsZeitAction.COL_TIMESTAMP];
                        // The stored int is cast to the enum without a check, so a number with no
                        // matching member comes back unchanged.
                        ret.Status = (KernArbeitsZeitStatus)((int)reader[KernArbeitsZeitAction.COL_STATUS]);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                return null;
            }
            finally
            {
                // This runs on success, after the null return in the catch, and on exceptions, so
                // the connection is closed on every path.
                connection.Close();
            }

            return ret;
        }

        private const string SQL_INSERT_NEW_STATUS = "INSERT INTO TimeTableCore (userId, timeStamp, status) VALUES (@USER_ID, @TIME_STAMP, @STATUS)";

        /// <summary>
        /// Writes userId, timeStamp and status only. newStatus.Id is neither written nor read back,
        /// so the passed object is left unchanged.
        /// </summary>
        public static void SaveNewKernStatus(KernArbeitsZeitAction newStatus)
        {
            SqlCommand mySql = new SqlCommand();
            mySql.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                mySql.Connection = connection;
                mySql.CommandText = SQL_INSERT_NEW_STATUS;
                mySql.Parameters.Clear();
                mySql.Parameters.Add("@USER_ID", System.Data.SqlDbType.BigInt).Value = newStatus.UserId;
                mySql.Parameters.Add("@TIME_STAMP", System.Data.SqlDbType.DateTimeOffset).Value = newStatus.TimeStamp;
                mySql.Parameters.Add("@STATUS", System.Data.SqlDbType.Int).Value = (int)newStatus.Status;

                connection.Open();
                mySql.ExecuteNonQuery();
                return;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                // A failed insert is logged and then surfaces to the caller as SystemException, so
                // it never passes silently.
                throw new SystemException("FehlerDbSaveNewStatus", ex);
            }
            finally
            {
                connection.Close();
            }
        }


        /// <summary>
        /// Both bounds are exclusive, so a row stamped exactly at start or end does not count. Only
        /// rows with status 5 match.
        /// </summary>
        private const string SQL_SELECT_IS_WAS_THERE = "SELECT 1 FROM TimeTableCore WHERE userId = @USER_ID AND timeStamp > @START AND timeStamp < @END AND status = 5";
        /// <summary>
        /// Returns true when at least one matching row exists and false otherwise.
        /// </summary>
        public static bool IsPartTimeWas(ulong userId, DateTimeOffset start, DateTimeOffset end)
        {
            bool ret = false;
            SqlCommand mySql = new SqlCommand();
            mySql.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mySql.Connection = connection;
                mySql.CommandText = SQL_SELECT_IS_WAS_THERE;
                mySql.Parameters.Clear();
                mySql.Parameters.Add("@USER_ID", System.Data.SqlDbType.BigInt).Value = userId;
                mySql.Parameters.Add("@START", System.Data.SqlDbType.DateTimeOffset).Value = start;
                mySql.Parameters.Add("@END", System.Data.SqlDbType.DateTimeOffset).Value = end;

                connection.Open();
                SqlDataReader reader = mySql.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        ret = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new SystemException("FehlerDbSaveNewStatus", ex);
            }
            finally
            {
                connection.Close();
            }

            return ret;
        }
        #endregion Methoden
    }
}
