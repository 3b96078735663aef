/*
 * Stores and fetches rows of the Reports table: a binary data payload plus name, type, file
 * format, context type, owner and creation time. Each static method opens its own connection from
 * SingletoneDBConnection's connection string, runs one parameterized statement with the inherited
 * command timeout, and closes the connection afterwards. The listing methods return LargeData
 * objects with only some fields filled. Payloads are fetched separately by report id through
 * GetLargeData, and ids from GetLargeDataOlderThan can be passed to DeleteLargeData. Failures are
 * logged and rethrown, mostly wrapped in SystemException.
 */
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data.Exceptions;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SystemException = Evrolor.Zeiterfassung.Data.Exceptions.SystemException;

namespace EvroLor.CommonDatabase
{
    public class BerichteDB : BaseDB
    {
        private const string SQL_BERICHTE_ERSTELLEN = "INSERT INTO Reports (typ, name, data, contextTyp, ownerId,formatFileTyp, erstelltUserID, erstelltAm) VALUES (@TYP, @NAME, @DATA, @CONTEXT_TYP, @OWNER_ID, @FORMAT_TYP, @ERSTELLT_USER_ID, @ERSTELLT_DATUM);SELECT SCOPE_IDENTITY()";

        /// <summary>
        /// Leaves out the data column, so listing a user's reports does not transfer the payloads.
        /// </summary>
        private const string SQL_SELECT_ALL_OF_ONE_USER = "SELECT" +
                                                        " reportId,"
                                                        + " name, typ, formatFileTyp, erstelltAm"
                                                        + " FROM Reports"
                                                        + " WHERE ownerId = @OWNER_ID AND contextTyp = @CONTEXT_TYP";

        /// <summary>
        /// Selects every column, including data. GetLogoLargeData keeps only the first row
        /// returned, and the query sets no ordering.
        /// </summary>
        private const string SQL_SELECT_LOGO = "SELECT * FROM Reports WHERE contextTyp = @CONTEXT_TYP";

        private const string SQL_SELECT_LARGE_DATA = "SELECT data FROM Reports WHERE reportId = @REPORT_ID";

        private const string SQL_DELETE_LARGE_DATA = "DELETE FROM Reports WHERE reportId = @REPORT_ID";

        /// <summary>
        /// The comparison is strict, so a report created exactly at the cutoff is not listed.
        /// </summary>
        private const string SQL_SELECT_ALL_ALTER_ALS_TAGE = "SELECT" +
                                                        " reportId "

                                                        + " FROM Reports"
                                                        + " WHERE erstelltAm < @ERSTELLT";

        /// <summary>
        /// Removes every report of one context type at once, whatever its owner.
        /// </summary>
        private const string SQL_DELETE_LARGE_DATA_OF_TYP = "DELETE FROM Reports WHERE contextTyp = @CONTEXT_ID";

        /// <summary>
        /// Fills only dataId in each LargeData. For example, days = 30 puts the cutoff 30 days
        /// before now, so a report created 31 days ago is listed and one created 29 days ago is
        /// not. days = 0 lists everything created before this moment, and a negative value moves
        /// the cutoff into the future.
        /// </summary>
        public static List<LargeData> GetLargeDataOlderThan(int days)
        {
            var ret = new List<LargeData>();
            SqlCommand mySql = new SqlCommand();
            mySql.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            DateTimeOffset datum = DateTimeOffset.Now.AddDays(-days);
            try
            {
                mySql.Connection = connection;
                mySql.CommandText = SQL_SELECT_ALL_ALTER_ALS_TAGE;
                mySql.Parameters.Add("@ERSTELLT", System.Data.SqlDbType.DateTimeOffset).Value = datum;

                connection.Open();
                SqlDataReader reader = mySql.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        var data = new LargeData();
                        data.dataId = (ulong)((long)reader["reportId"]);
                        ret.Add(data);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new SystemException("GetLargeDataOlderThan", ex);
            }
            finally
            {
                connection.Close();
            }

            return ret;
        }

        /// <summary>
        /// When the method returns, the result is always true, because ret is never changed.
        /// Failures surface only as SystemException.
        /// </summary>
        public static bool DeleteLargeDataOfTyp(BericteContextTyp contextId)
        {
            bool ret = true;
            SqlCommand mySql = new SqlCommand();
            mySql.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mySql.Connection = connection;
                mySql.CommandText = SQL_DELETE_LARGE_DATA_OF_TYP;
                mySql.Parameters.Add("@CONTEXT_ID", System.Data.SqlDbType.TinyInt).Value = contextId;

                connection.Open();
                mySql.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new SystemException("FehlerDbDeleteLargeDataOfTyp", ex);
            }
            finally
            {
                connection.Close();
            }

            return ret;
        }

        /// <summary>
        /// Returns true even when no row had that id, because the affected-row count from
        /// ExecuteNonQuery is ignored.
        /// </summary>
        public static bool DeleteLargeData(ulong reportId)
        {
            bool ret = true;
            SqlCommand mySql = new SqlCommand();
            mySql.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mySql.Connection = connection;
                mySql.CommandText = SQL_DELETE_LARGE_DATA;
                mySql.Parameters.Add("@REPORT_ID", System.Data.SqlDbType.BigInt).Value = reportId;

                connection.Open();
                mySql.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new SystemException("FehlerDbDeletLargeData", ex);
            }
            finally
            {
                connection.Close();
            }

            return ret;
        }

        /// <summary>
        /// Returns the payload, or null when no row has that id. The loop does not stop early, so
        /// if several rows matched, the last one read would win.
        /// </summary>
        public static byte[] GetLargeData(ulong reportId)
        {
            byte[] formatDaten = null;
            SqlCommand mySql = new SqlCommand();
            mySql.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mySql.Connection = connection;
                mySql.CommandText = SQL_SELECT_LARGE_DATA;
                mySql.Parameters.Add("@REPORT_ID", System.Data.SqlDbType.BigInt).Value = reportId;

                connection.Open();
                SqlDataReader reader = mySql.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // A NULL data column fails this cast and reaches the caller as
                        // SystemException.
                        formatDaten = (byte[])reader["data"];
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new SystemException("FehlerDbGetLargeData", ex);
            }
            finally
            {
                connection.Close();
            }

            return formatDaten;
        }

        /// <summary>
        /// Each report of the owner and context gets its metadata filled. data stays unset because
        /// the query does not select it. OwnerId and ContextTyp are copied from the arguments
        /// rather than read from the row.
        /// </summary>
        public static List<LargeData> GetLargeDataMetaDaten(ulong userId, BericteContextTyp contextTyp)
        {
            var ret = new List<LargeData>();
            SqlCommand mySql = new SqlCommand();
            mySql.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mySql.Connection = connection;
                mySql.CommandText = SQL_SELECT_ALL_OF_ONE_USER;
                mySql.Parameters.Add("@OWNER_ID", System.Data.SqlDbType.BigInt).Value = userId;
                mySql.Parameters.Add("@CONTEXT_TYP", System.Data.SqlDbType.TinyInt).Value = (int)contextTyp;

                connection.Open();
                SqlDataReader reader = mySql.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        var data = new LargeData();
                        data.dataId = (ulong)((long)reader["reportId"]);
                        data.name = (string)reader["name"];
                        data.BerichtTyp = (int)reader["typ"];
                        data.OwnerId = userId;
                        data.ContextTyp = contextTyp;
                        // A tinyint column arrives boxed as byte, so it is unboxed as byte before
                        // widening to int and casting to the enum. Unboxing directly to int would
                        // throw.
                        data.FileTyp = (BerichteFileTyp)((int)((byte)reader["formatFileTyp"]));
                        
                        // The stored offset is dropped when the instant is converted to the local
                        // time of the machine running this code. For example, 10:00 +00:00 becomes
                        // 12:00 on a machine at +02:00.
                        data.ErstelltAm = ((DateTimeOffset)reader["erstelltAm"]).LocalDateTime;
                        ret.Add(data);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new SystemException("GetLargeDataMetaDaten", ex);
            }
            finally
            {
                connection.Close();
            }

            return ret;
        }

        /// <summary>
        /// Returns the first report stored with context MANDANT, payload included, or null when
        /// there is none.
        /// </summary>
        public static LargeData GetLogoLargeData()
        {
            LargeData ret = null;
            SqlCommand mySql = new SqlCommand();
            mySql.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mySql.Connection = connection;
                mySql.CommandText = SQL_SELECT_LOGO;
                mySql.Parameters.Add("@CONTEXT_TYP", System.Data.SqlDbType.TinyInt).Value = (int)BericteContextTyp.MANDANT;

                connection.Open();
                SqlDataReader reader = mySql.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        ret = new LargeData();
                        ret.dataId = (ulong)((long)reader["reportId"]);
                        ret.name = (string)reader["name"];
                        ret.BerichtTyp = (int)reader["typ"];
                        ret.data = (byte[])reader["data"];
                        // OwnerId is set to 0 here rather than read from the row.
                        ret.OwnerId = 0;
                        ret.ContextTyp = BericteContextTyp.MANDANT;
                        ret.FileTyp = (BerichteFileTyp)((int)((byte)reader["formatFileTyp"]));
                        ret.ErstelltAm = ((DateTimeOffset)reader["erstelltAm"]).LocalDateTime;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new SystemException("GetLargeDataMetaDaten", ex);
            }
            finally
            {
                connection.Close();
            }

            return ret;
        }

        /// <summary>
        /// Inserts the report and returns its new id, or 0 when SCOPE_IDENTITY() yields NULL.
        /// </summary>
        public static ulong LargeDataHinzufiagen(LargeData largeData)
        {
            ulong ret = 0;

            try
            {
                var mySql = new SqlCommand() { CommandTimeout = SQL_COMMAND_TIME_OUT };
                // This connection is closed when the using block ends.
                using (var connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString))
                {
                    mySql.Connection = connection;
                    mySql.CommandText = SQL_BERICHTE_ERSTELLEN;
                    mySql.Parameters.Add("@TYP", System.Data.SqlDbType.Int).Value = largeData.BerichtTyp;
                    mySql.Parameters.Add("@NAME", System.Data.SqlDbType.NVarChar).Value = largeData.name;
                    mySql.Parameters.Add("@DATA", System.Data.SqlDbType.VarBinary).Value = largeData.data;
                    mySql.Parameters.Add("@CONTEXT_TYP", System.Data.SqlDbType.TinyInt).Value = (int)largeData.ContextTyp;
                    mySql.Parameters.Add("@FORMAT_TYP", System.Data.SqlDbType.TinyInt).Value = (int)largeData.FileTyp;
                    mySql.Parameters.Add("@OWNER_ID", System.Data.SqlDbType.BigInt).Value = largeData.OwnerId;
                    AddTrackingDataInsertOnly(mySql);


                    connection.Open();
                    var retVal = mySql.ExecuteScalar();
                    if (retVal != DBNull.Value)
                    {
                        // SCOPE_IDENTITY() comes back as a decimal, so Convert.ToInt64 is used
                        // instead of an unboxing cast. For example, 42m becomes 42.
                        ret = (ulong)Convert.ToInt64(retVal);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                Console.WriteLine("BerichteDB.BerichteHinzufiagen", ex.Message);
                // Unlike the other methods, this one rethrows the original exception unchanged,
                // keeping its type and stack trace. Callers therefore see the underlying exception
                // rather than SystemException.
                throw;
            }
            return ret;
        }
    }
}
