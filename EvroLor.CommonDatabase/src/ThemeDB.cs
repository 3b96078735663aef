/*
 * Reads and writes colour values in the Themes table, keyed by theme id and key, and can also
 * count or delete all of its rows. Each static method builds its own SqlCommand and SqlConnection
 * from the shared connection string. It then opens the connection, runs one statement, and closes
 * the connection in a finally block. Any exception is logged and rethrown wrapped in the
 * application's SystemException with a method-specific code, so callers see failures only as
 * exceptions.
 */
using EvroLor.Utils.Data.BL;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data.Exceptions;
using System;
using System.Data;
using System.Data.SqlClient;

namespace EvroLor.CommonDatabase
{
    public class ThemeDB : BaseDB
    {
        public const string SQL_COUNT_RECORDS = @"SELECT COUNT(*) FROM Themes";

        public const string SQL_DELETE_ALL = @"DELETE FROM Themes";

        public const string SQL_SELECT_ALL_THEMES = @"SELECT * FROM Themes";

        public const string SQL_SELECT_THEMECOLOR = @"SELECT value FROM [dbo].[Themes] WHERE [themeId] = @THEME_ID AND [key] = @KEY";

        /// <summary>
        /// This statement only inserts a new row; nothing in it updates an existing row that has
        /// the same themeId and key.
        /// </summary>
        public const string SQL_INSERT_THEMECOLOR = @"INSERT INTO [dbo].[Themes] ([themeId] ,[key] ,[value]) VALUES  (@THEME_ID, @KEY, @VALUE)";


        /// <summary>
        /// Delete all entries saved in table "Themes"
        /// </summary>
        public static void ClearAll()
        {
            SqlCommand deleteCommand = new SqlCommand();
            deleteCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;

            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                deleteCommand.Connection = conn;
                deleteCommand.CommandText = SQL_DELETE_ALL;

                // The connection is opened only after the command is fully set up, and the finally
                // block closes it whether or not the delete succeeds.
                conn.Open();
                deleteCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb-ClearAll", ex);
            }
            finally
            {
                conn.Close();
            }

        }




        /// <summary>
        /// Returns true whenever the insert runs; a failure never yields false but comes back as
        /// the wrapped exception thrown in the catch block.
        /// </summary>
        public static bool SetThemeColor(int themeId, string key, string value)
        {
            var retVal = true;

            SqlCommand insertCommand = new SqlCommand();
            insertCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;

            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                insertCommand.Connection = conn;
                insertCommand.CommandText = SQL_INSERT_THEMECOLOR;

                // Values are passed as typed parameters rather than pasted into the SQL text, and
                // the NVarChar parameters are given no explicit size.
                insertCommand.Parameters.Add("@THEME_ID", SqlDbType.Int).Value = themeId;
                insertCommand.Parameters.Add("@KEY", SqlDbType.NVarChar).Value = key;
                insertCommand.Parameters.Add("@VALUE", SqlDbType.NVarChar).Value = value;

                conn.Open();
                insertCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb-SetThemeColor", ex);
            }
            finally
            {
                conn.Close();
            }

            return retVal;
        }

        public static string GetThemeColor(int themeId, string key)
        {
            // Stays empty when no row matches, so an empty result means the pair has no stored
            // value.
            var retVal = string.Empty;

            SqlCommand selectCommand = new SqlCommand();
            selectCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;

            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                selectCommand.Connection = conn;
                selectCommand.CommandText = SQL_SELECT_THEMECOLOR;

                selectCommand.Parameters.Add("@THEME_ID", SqlDbType.Int).Value = themeId;
                selectCommand.Parameters.Add("@KEY", SqlDbType.NVarChar).Value = key;

                conn.Open();
                SqlDataReader lDr = selectCommand.ExecuteReader();

                if (lDr.HasRows)
                {
                    // The loop reads only the first row and then breaks, so with two matching rows
                    // the result is whichever row the reader returns first.
                    while (lDr.Read())
                    {
                        retVal = (string)lDr["value"];
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb_ThemeDB_GetThemeColor", ex);
            }
            finally
            {
                conn.Close();
            }

            return retVal;
        }


        public static int NummberOfRecords()
        {
            int lCount = 0;

            SqlCommand selectCommand = new SqlCommand();
            selectCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;

            SqlConnection lConn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                selectCommand.Connection = lConn;
                selectCommand.CommandText = SQL_COUNT_RECORDS;

                lConn.Open();
                // COUNT(*) yields a single int scalar, so the direct cast holds, and an empty
                // table gives 0 rather than an exception.
                lCount = (int)selectCommand.ExecuteScalar();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerThemesTabeleIsEmpty", ex);
            }
            finally
            {
                lConn.Close();
            }

            return lCount;
        }
    }
}
