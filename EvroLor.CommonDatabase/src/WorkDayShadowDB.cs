/*
 * Reads and writes rows of the WorkDaysShadowNew table through static methods. Each method creates
 * its own SqlConnection from the singleton connection string, runs one command with a 300-second
 * timeout, and closes the connection in a finally block. Apart from that connection string no
 * state is shared, so the methods can be called in any order. Reads map each row to a
 * WorkDayShadow, choosing the shorter constructor when the row has no shift id; writes turn
 * missing shift values into DBNull. Every failure is logged and rethrown as the project's
 * SystemException with a keyed message that wraps the original exception.
 */
namespace EvroLor.CommonDatabase
{
    using EvroLor.Utils;
    using EvroLor.Utils.Data.BL;
    using Evrolor.CommonDatabase;
    using Evrolor.Zeiterfassung.Data.Exceptions;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using SystemException = Evrolor.Zeiterfassung.Data.Exceptions.SystemException;

    /// <summary>
    /// Klasse für die WorkDayShadowDB
    /// </summary>
    public class WorkDayShadowDB : BaseDB
    {
        /// <summary>
        /// SQL-Abfrage für das SELECT auf der Tabelle WorkDaysShadowNew
        /// </summary>
        private const string SQL_WORKDAY_SELECT = "SELECT * FROM WorkDaysShadowNew"
                                    + " WHERE userID = @USERID AND datum >= @STARTDATE AND datum < @ENDDATE";

        /// <summary>
        /// SQL-Abfrage für das SELECT auf der Tabelle WorkDaysShadowNew für einen Tag
        /// </summary>
        private const string SQL_WORKDAY_ONE_SELECT = "SELECT * FROM WorkDaysShadowNew"
                                    + " WHERE userID = @USERID AND datum = @DATE";

        /// <summary>
        /// SQL-Abfrage für das INSERT auf der Tabelle WorkDaysShadowNew
        /// </summary>
        private const string SQL_WORKDAY_INSERT = "INSERT INTO WorkDaysShadowNew (userID, datum, isWorkDay, workTime,"
                                          + " schichtId, schichtName, schichtColor)"
                                          + " VALUES (@USER_ID, @DATUM, @ISWORKDAY, @WORKTIME, @SCHICTID,  @SCHICTNAME, @SCHICHTCOLOR);"
                                          + " SELECT SCOPE_IDENTITY()";

        /// <summary>
        /// SQL-Abfrage für das UPDATE auf der Tabelle WorkDaysShadowNew
        /// </summary>
        private const string SQL_WORKDAY_UPDATE = "UPDATE WorkDaysShadowNew SET isWorkDay = @ISWORKDAY, workTime = @WORKTIME,"
                                          + " schichtId = @SCHICTID, schichtName = @SCHICTNAME, schichtColor = @SCHICHTCOLOR"
                                          + " WHERE id = @ID";

        /// <summary>
        /// SQL-Abfrage für das DELETE auf der Tabelle WorkDaysShadowNew
        /// </summary>
        private const string SQL_WORKDAY_ONE_DELETE = "DELETE FROM WorkDaysShadowNew WHERE id = @ID";

        /// <summary>
        /// SQL-Abfrage für das DELETE auf der Tabelle WorkDaysShadowNew für einen User
        /// </summary>
        private const string SQL_WORKDAY_ONEUSER_DELETE = "DELETE FROM WorkDaysShadowNew WHERE userID = @USERID";

        /// <summary>
        /// SQL-Abfrage für das DELETE auf der Tabelle WorkDaysShadowNew für alle Einträge
        /// </summary>
        private const string SQL_WORKDAY_DELETE_ALL_RECORD = "DELETE FROM WorkDaysShadowNew";

        /// <summary>
        /// SQL-Abfrage für das DELETE auf der Tabelle WorkDaysShadowNew für bestimmte Einträge
        /// </summary>
        private const string SQL_WORKDAY_DELETE_ONE_PART = "DELETE FROM WorkDaysShadowNew WHERE userID = @USERID AND datum >= @STARTDATE AND datum < @ENDDATE";

        /// <summary>
        /// SQL-Abfrage für das SELECT auf der Tabelle WorkDaysShadowNew (eingeschränkt auf einen Satz)
        /// </summary>
        private const string SQL_TABLE_ISEMPTY = "SELECT TOP 1 * FROM WorkDaysShadowNew ORDER BY id ASC";

        /// <summary>
        /// Ermittele die WorkDayShadow Daten eines Users
        /// </summary>
        /// <param name="userId">Id des Users</param>
        /// <param name="startDate">Startdatum der Abfrage</param>
        /// <param name="endDate">Enddatum der Abfrage</param>
        /// <returns>Gibt eine Liste von WorkDayShadow-Daten</returns>
        public static List<WorkDayShadow> ErmittleWorkDayShadowData(ulong userId, DateTime startDate, DateTime endDate)
        {
            // rueckgabe stays null when the query finds no rows, so callers get null rather than
            // an empty list and must check for it.
            List<WorkDayShadow> rueckgabe = null;
            SqlCommand cmd = new SqlCommand();
            // 5 * 60 sets the command timeout to 300 seconds, the same value every method in this
            // class uses.
            cmd.CommandTimeout = 5 * 60;
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_WORKDAY_SELECT;
                // The date range is half-open: a row whose datum equals startDate is included and
                // one equal to endDate is excluded, so a range from the first of one month to the
                // first of the next covers exactly that month, and back-to-back ranges never share
                // a row.
                cmd.Parameters.Add("@USERID", SqlDbType.BigInt).Value = userId;
                cmd.Parameters.Add("@STARTDATE", SqlDbType.DateTime).Value = startDate;
                cmd.Parameters.Add("@ENDDATE", SqlDbType.DateTime).Value = endDate;
                conn.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    rueckgabe = new List<WorkDayShadow>();
                }

                while (reader.Read())
                {
                    WorkDayShadow oneDay;
                    // Without a shift id only id, datum and workTime go to the constructor; the
                    // shift columns are not read at all in this branch.
                    if (reader["schichtId"] == System.DBNull.Value)
                    {
                        // The id is unboxed as long before it becomes ulong, so the column must
                        // come back as a 64-bit integer; any other type makes the unboxing throw,
                        // and the catch below wraps that exception.
                        oneDay = new WorkDayShadow((ulong)((long)reader["id"]), (DateTime)reader["datum"], (int)reader["workTime"]);
                    }
                    else
                    {
                        // When schichtId is set, schichtName and schichtColor are cast directly,
                        // so they must hold values too; a DBNull in either fails the cast and
                        // reaches the caller as SystemException.
                        oneDay = new WorkDayShadow((ulong)((long)reader["id"]), (DateTime)reader["datum"], (int)reader["workTime"], (ulong)((long)reader["schichtId"]), (string)reader["schichtName"], (int)reader["schichtColor"]);
                    }

                    // The list exists here because Read only returns true when HasRows was true
                    // and the list was created above.
                    rueckgabe.Add(oneDay);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                // This message key is the same one the single-day read uses, so the log text alone
                // does not tell the two reads apart.
                throw new SystemException("FehlerDb-ErmittleIsWorkDayData", ex);
            }
            finally
            {
                // Closing the connection also ends the reader that is still open; Close on a
                // connection that never opened does not throw, so this finally also runs cleanly
                // when Open itself failed.
                conn.Close();
            }

            return rueckgabe;
        }

        /// <summary>
        /// Returns the row for one user on exactly the given datum, or null when there is none;
        /// because the comparison is equality, any time-of-day part in date must match the stored
        /// value exactly.
        /// </summary>
        public static WorkDayShadow FindenUndErmittleOneWorkDayShadowData(ulong userId, DateTime date)
        {
            WorkDayShadow rueckgabe = null;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = 5 * 60;
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_WORKDAY_ONE_SELECT;
                cmd.Parameters.Add("@USERID", SqlDbType.BigInt).Value = userId;
                cmd.Parameters.Add("@DATE", SqlDbType.DateTime).Value = date;
                conn.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    // The loop body always runs at most once because of the break; with several
                    // matching rows, which one comes back is not fixed, since the query has no
                    // ORDER BY.
                    while (reader.Read())
                    {
                        if (reader["schichtId"] == System.DBNull.Value)
                        {
                            rueckgabe = new WorkDayShadow((ulong)((long)reader["id"]), (DateTime)reader["datum"], (int)reader["workTime"]);
                        }
                        else
                        {
                            rueckgabe = new WorkDayShadow((ulong)((long)reader["id"]), (DateTime)reader["datum"], (int)reader["workTime"], (ulong)((long)reader["schichtId"]), (string)reader["schichtName"], (int)reader["schichtColor"]);
                        }

                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new SystemException("FehlerDb-ErmittleIsWorkDayData", ex);
            }
            finally
            {
                conn.Close();
            }

            return rueckgabe;
        }

        /// <summary>
        /// Erstelle One WorkDayShadow
        /// </summary>
        /// <param name="userId">Id des Users</param>
        /// <param name="oneWorkDay">Datensatz des WorkDayShadows</param>
        /// <returns>Liefert die Id des WorkDayShadows</returns>
        public static ulong OneWorkDayShadowDataErstellen(ulong userId, WorkDayShadow oneWorkDay)
        {
            // Writes a trace line to the console on every insert; oneWorkDay.Id is only printed
            // here and is not sent to the database, which assigns the new id itself.
            Console.WriteLine("OneWorkDayShadowDataErstellen " + userId.ToString() + " " + oneWorkDay.Id.ToString() + " " + oneWorkDay.Date.ToString());

            // Stays 0 when SCOPE_IDENTITY yields NULL, so 0 is the "no id" result rather than a
            // real row id.
            ulong rueckgabe = 0;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = 5 * 60;
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_WORKDAY_INSERT;
                cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = userId;
                cmd.Parameters.Add("@DATUM", SqlDbType.DateTime).Value = oneWorkDay.Date;
                cmd.Parameters.Add("@ISWORKDAY", SqlDbType.Bit).Value = oneWorkDay.IsWorkDay;
                cmd.Parameters.Add("@WORKTIME", SqlDbType.Int).Value = oneWorkDay.WorkTime;
                // A C# null in a parameter's Value counts as a missing parameter in ADO.NET, so
                // each optional shift field is mapped to DBNull.Value to store SQL NULL instead.
                if (oneWorkDay.SchichtenId.HasValue)
                {
                    cmd.Parameters.Add("@SCHICTID", SqlDbType.BigInt).Value = oneWorkDay.SchichtenId;
                }
                else
                {
                    cmd.Parameters.Add("@SCHICTID", SqlDbType.BigInt).Value = DBNull.Value;
                }

                // The name is a reference, so it is tested against null rather than with HasValue;
                // an empty string is stored as an empty string, not as NULL.
                if (oneWorkDay.SchichtenName != null)
                {
                    cmd.Parameters.Add("@SCHICTNAME", SqlDbType.VarChar).Value = oneWorkDay.SchichtenName;
                }
                else
                {
                    cmd.Parameters.Add("@SCHICTNAME", SqlDbType.VarChar).Value = DBNull.Value;
                }

                if (oneWorkDay.SchichteBackground.HasValue)
                {
                    cmd.Parameters.Add("@SCHICHTCOLOR", SqlDbType.Int).Value = oneWorkDay.SchichteBackground;
                }
                else
                {
                    cmd.Parameters.Add("@SCHICHTCOLOR", SqlDbType.Int).Value = DBNull.Value;
                }

                conn.Open();
                // The batch ends with SELECT SCOPE_IDENTITY(), so ExecuteScalar returns the new
                // row's id.
                object dbRueckgabe = cmd.ExecuteScalar();

                // Guards against a NULL identity; with a value present, rueckgabe is overwritten
                // below.
                if (dbRueckgabe != DBNull.Value)
                {
                    // SCOPE_IDENTITY returns a decimal, so Convert.ToInt64 does the numeric
                    // conversion before the cast to ulong; for example, 42 as a decimal becomes
                    // 42UL.
                    rueckgabe = (ulong)Convert.ToInt64(dbRueckgabe);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                // The message key names a different method than this one, which matters when
                // searching the log for insert failures.
                throw new SystemException("FehlerDb-PartWorkDaysErstellen", ex);
            }
            finally
            {
                conn.Close();
            }

            return rueckgabe;
        }

        /// <summary>
        /// Ändere One WorkDayShadow
        /// </summary>
        /// <param name="oneWorkDay">Datensatz des WorkDayShadows</param>
        public static void OneWorkDayShadowDataAendern(WorkDayShadow oneWorkDay)
        {
            // The update matches on Id alone and never changes userID or datum, so moving a row to
            // another user or day takes a delete plus an insert.
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = 5 * 60;
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_WORKDAY_UPDATE;
                cmd.Parameters.Add("@ID", SqlDbType.BigInt).Value = oneWorkDay.Id;
                cmd.Parameters.Add("@ISWORKDAY", SqlDbType.Bit).Value = oneWorkDay.IsWorkDay;
                cmd.Parameters.Add("@WORKTIME", SqlDbType.Int).Value = oneWorkDay.WorkTime;
                if (oneWorkDay.SchichtenId.HasValue)
                {
                    cmd.Parameters.Add("@SCHICTID", SqlDbType.BigInt).Value = oneWorkDay.SchichtenId;
                }
                else
                {
                    cmd.Parameters.Add("@SCHICTID", SqlDbType.BigInt).Value = DBNull.Value;
                }

                if (oneWorkDay.SchichtenName != null)
                {
                    cmd.Parameters.Add("@SCHICTNAME", SqlDbType.VarChar).Value = oneWorkDay.SchichtenName;
                }
                else
                {
                    cmd.Parameters.Add("@SCHICTNAME", SqlDbType.VarChar).Value = DBNull.Value;
                }

                if (oneWorkDay.SchichteBackground.HasValue)
                {
                    cmd.Parameters.Add("@SCHICHTCOLOR", SqlDbType.Int).Value = oneWorkDay.SchichteBackground;
                }
                else
                {
                    cmd.Parameters.Add("@SCHICHTCOLOR", SqlDbType.Int).Value = DBNull.Value;
                }

                conn.Open();
                // The affected-row count is discarded, so an Id that matches no row updates
                // nothing and still returns without error.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new SystemException("FehlerDb-OneWorkDayShadowDataAendern", ex);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Löscht One WorkDayShadow
        /// </summary>
        /// <param name="workDayId">Id des WorkDayShadows</param>
        /// <returns>Gibt true/false</returns>
        public static bool DeleteOneWorkDayShadow(ulong workDayId)
        {
            // rueckgabe is never set to false: true comes back whenever the statement runs, even
            // if no row had that id, and every failure arrives as an exception instead.
            bool rueckgabe = true;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = 5 * 60;
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_WORKDAY_ONE_DELETE;
                cmd.Parameters.Add("@ID", SqlDbType.BigInt).Value = workDayId;
                conn.Open();
                // Deletes by primary key only; the user id is not checked, so the caller decides
                // whether the row belongs to the right user.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new SystemException("FehlerDb-DeleteOneWorkDayShadow", ex);
            }
            finally
            {
                conn.Close();
            }

            return rueckgabe;
        }

        /// <summary>
        /// Löscht alle WorkDayShadows
        /// </summary>
        /// <param name="userId">Id des Users</param>
        /// <returns>Gibt true/false</returns>
        public static bool DeleteWorkDayShadowForUser(ulong userId)
        {
            // As with the single delete, true only means the statement ran; a user without rows
            // also yields true.
            bool rueckgabe = true;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = 5 * 60;
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_WORKDAY_ONEUSER_DELETE;
                cmd.Parameters.Add("@USERID", SqlDbType.BigInt).Value = userId;
                conn.Open();
                // Removes every row of that user across all dates in one statement.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new SystemException("FehlerDb-DeleteWorkDayShadowForUser", ex);
            }
            finally
            {
                conn.Close();
            }

            return rueckgabe;
        }

        /// <summary>
        /// Löscht alle WorkDayShadows
        /// </summary>
        public static void DeleteAllRecord()
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = 5 * 60;
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                // The statement has no WHERE clause and no parameters, so it clears the table for
                // all users at once.
                cmd.CommandText = SQL_WORKDAY_DELETE_ALL_RECORD;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new SystemException("FehlerDb-DeleteAllRecord", ex);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Löscht einen bestimmten Zeitraum
        /// </summary>
        /// <param name="userId">Id des Users</param>
        /// <param name="startDatum">Startzeitpunkt</param>
        /// <param name="endDatum">Endzeitpunkt</param>
        public static void RemoveFromWorkDaysShadowTable(ulong userId, DateTime startDatum, DateTime endDatum)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = 5 * 60;
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_WORKDAY_DELETE_ONE_PART;
                // Uses the same half-open range as the range read, so deleting and then reading
                // the same start and end dates touches exactly the same set of rows.
                cmd.Parameters.Add("@USERID", SqlDbType.BigInt).Value = userId;
                cmd.Parameters.Add("@STARTDATE", SqlDbType.DateTime).Value = startDatum;
                cmd.Parameters.Add("@ENDDATE", SqlDbType.DateTime).Value = endDatum;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new SystemException("FehlerDb-RemoveFromWorkDaysShadowTable", ex);
            }
            finally
            {
                conn.Close();
            }
        }
        
        /// <summary>
        /// Liefert, ob die 'WorkDaysShadowNew'-Tabelle leer ist
        /// </summary>
        /// <returns>False/True</returns>
        public static bool IsShadowTableEmpty()
        {
            // Starts as true so an empty result set leaves the answer "empty" without further
            // checks.
            bool rueckgabe = true;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = 5 * 60;
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                // TOP 1 fetches at most one row, so the check reads no more than one row however
                // large the table is; ORDER BY id only fixes which row that is.
                cmd.CommandText = SQL_TABLE_ISEMPTY;
                conn.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // One row is enough to prove the table is not empty, so the loop stops at
                        // once.
                        rueckgabe = false;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new SystemException("FehlerDb-IsShadowTableEmpty", ex);
            }
            finally
            {
                conn.Close();
            }

            return rueckgabe;
        }
    }
}
