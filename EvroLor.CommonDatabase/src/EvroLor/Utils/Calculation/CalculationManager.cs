/*
 * Reads and clears the pending recalculation rows of the table CacheUpdate. Each method opens its
 * own connection on the shared connection string and closes it in a finally block, so the
 * connection is closed even when opening or the command throws. GetAllCalculationWorks returns the
 * rows of one status, ordered by workId. AllDelete removes every row whose workId is at most the
 * given one, so deleting up to the highest workId of a list that was read removes those rows and
 * keeps any with a higher workId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using EvroLor.CommonDatabase;
using EvroLor.Utils.Data.DAL;

namespace EvroLor.Utils.Calculation
{
    /// <summary>
    /// The pending recalculations of the table CacheUpdate.
    /// </summary>
    public static class CalculationManager
    {
        private const string SQL_SELECT_WORKS = "SELECT workId, userId, typ, start FROM CacheUpdate WHERE status = @STATUS ORDER BY workId";
        private const string SQL_DELETE_ALL_WORKS = "DELETE FROM CacheUpdate WHERE workId <= @WORK_ID";

        /// <summary>
        /// Every work with the status, oldest first.
        /// </summary>
        public static List<CalculationWork> GetAllCalculationWorks(CalculationWorkStatus status)
        {
            List<CalculationWork> works = new List<CalculationWork>();
            SqlCommand cmdRead = new SqlCommand();
            cmdRead.CommandTimeout = GlobalFieldsDB.SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmdRead.Connection = connection;
                cmdRead.CommandText = SQL_SELECT_WORKS;
                // The enum is sent as its int value in an Int parameter.
                cmdRead.Parameters.Add("@STATUS", SqlDbType.Int).Value = (int)status;
                connection.Open();
                SqlDataReader reader = cmdRead.ExecuteReader();
                while (reader.Read())
                {
                    // The IDs are first unboxed to long, because a boxed value unboxes only to its
                    // own type, and are then cast to ulong. A DBNull start becomes null.
                    works.Add(new CalculationWork
                    {
                        workId = (ulong)(long)reader["workId"],
                        userid = (ulong)(long)reader["userId"],
                        typ = (int)reader["typ"],
                        start = reader["start"] != DBNull.Value ? (DateTime?)(DateTime)reader["start"] : null
                    });
                }
            }
            finally
            {
                connection.Close();
            }
            return works;
        }

        /// <summary>
        /// Empties the table up to the work lastWorkId, whatever the status of the works.
        /// </summary>
        public static void AllDelete(ulong lastWorkId)
        {
            SqlCommand cmdDel = new SqlCommand();
            cmdDel.CommandTimeout = GlobalFieldsDB.SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmdDel.Connection = connection;
                cmdDel.CommandText = SQL_DELETE_ALL_WORKS;
                // The ulong is cast to long to fit the BigInt parameter. Rows with a higher workId
                // are kept.
                cmdDel.Parameters.Add("@WORK_ID", SqlDbType.BigInt).Value = (long)lastWorkId;
                connection.Open();
                cmdDel.ExecuteNonQuery();
            }
            finally
            {
                connection.Close();
            }
        }
    }
}
