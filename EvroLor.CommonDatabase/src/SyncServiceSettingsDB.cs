/*
 * Stores and loads the SQL Server data of a sync service: service instances, key/value settings,
 * scheduled jobs and their linked objects, fingerprint readers with assigned persons and finger
 * templates, and a check for existing time bookings. Each database method is static and
 * self-contained: it binds typed parameters to one SQL constant, opens its own connection from the
 * shared connection string, maps rows to objects and closes the connection in finally. The methods
 * share no state beyond the tables and agree through column conventions: status 1 marks deleted
 * jobs, a due status-3 job becomes status 4 when claimed, and isDeleted flags mark soft deletes.
 */
using System;
using System.Collections.Generic;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data.Exceptions;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.SyncService;
using System.Data.SqlClient;
using System.Data;
using System.Runtime.CompilerServices;
using System.Data.OleDb;
using static Evrolor.Common.AWException;
using SystemException = Evrolor.Zeiterfassung.Data.Exceptions.SystemException;

namespace EvroLor.CommonDatabase
{
    /// <summary>
    /// All members are static, so callers never create an instance. SQL_COMMAND_TIME_OUT and
    /// AddTrackingDataUpdate are used throughout but not declared in this class, so they come from
    /// BaseDB.
    /// </summary>
    public class SyncServiceSettingsDB : BaseDB
    {
        #region MySQL command

        /// <summary>
        /// Only services not soft-deleted through SQL_DELETE_SYNC_SERVICE are listed.
        /// GetSyncServices reads syncId, hostName, ip, status, activity, relversion, serverName and
        /// dbName by name from this SELECT * result, so renaming any of those columns breaks the
        /// mapping at run time rather than at compile time.
        /// </summary>
        private const string SQL_SELECT_SYNC_SERVICES = "SELECT * FROM SyncServices WHERE isDeleted = 0";

        private const string SQL_SELECT_SYNC_SETTINGS_OF_CONTEXT = "SELECT * FROM SyncServiceSettings WHERE settingTyp = @SETTINGTYP AND contextId = @CONTEXT_ID";

        /// <summary>
        /// Chosen when contextId is null, so the settings of one type are returned for every
        /// context in a single list, with no ordering by context.
        /// </summary>
        private const string SQL_SELECT_SYNC_SETTINGS_GLEICH_TYP = "SELECT * FROM SyncServiceSettings WHERE settingTyp = @SETTINGTYP";

        /// <summary>
        /// Looks up one setting by the three columns that together identify it, the same key the
        /// upsert below uses. GetSyncServiceSetting copies value from each matching row into the
        /// object it was given.
        /// </summary>
        private const string SQL_SELECT_SYNC_SETTINGS_EIN = "SELECT * FROM SyncServiceSettings WHERE settingTyp = @SETTING_TYP AND contextId = @CONTEXT_ID AND setting = @SETTING";

        /// <summary>
        /// No filter at all. GetSyncServiceSettings uses it for SyncSettingsTyp.None, so that enum
        /// member works as a wildcard in the lookup rather than as a stored type.
        /// </summary>
        private const string SQL_SELECT_SYNC_SETTINGS_ALL = "SELECT * FROM SyncServiceSettings";

        /// <summary>
        /// Upsert in one statement: the row keyed by settingTyp, contextId and setting gets its
        /// value updated when it exists and is inserted otherwise, so callers need not check first.
        /// </summary>
        private const string SQL_SELECT_SYNC_SETTINGS_SAVE = 
        "IF EXISTS(SELECT* FROM SyncServiceSettings WHERE settingTyp = @SETTING_TYP AND contextId = @CONTEXT_ID AND setting = @SETTING) "
        + "UPDATE SyncServiceSettings SET[value] = @VALUE WHERE settingTyp = @SETTING_TYP AND contextId = @CONTEXT_ID AND setting = @SETTING "
        + "ELSE "
        + "INSERT INTO SyncServiceSettings (settingTyp, contextId, [setting], value) VALUES (@SETTING_TYP, @CONTEXT_ID, @SETTING,  @VALUE)";

        /// <summary>
        /// Leaves out jobs with status 1, the status that SQL_UPDATE_SYNC_JOB_DELETE writes.
        /// </summary>
        private const string SQL_SELECT_JOBS_OF_TYP = "SELECT * FROM SyncJobs WHERE jobTyp = @JOB_TYP AND status <> 1";

        /// <summary>
        /// An exact match on status with no other filter, used by GetJobOfStatus_All, which builds
        /// each job through the SyncServiceJob constructor and then fills the remaining properties.
        /// </summary>
        private const string SQL_SELECT_JOBS_OF_STATUS = "SELECT * FROM SyncJobs WHERE status = @STATUS";

        /// <summary>
        /// Applies the same filter as SQL_SELECT_JOBS_OF_TYP, but GetJobOfTyp_All additionally
        /// skips istNurEinaml rows in code while this count does not, so the count can be larger
        /// than the length of that list. Example: three jobs of a type, one of them one-off, count
        /// 3 while the list holds 2.
        /// </summary>
        private const string SQL_SELECT_BARICHTE_COUNT = "SELECT COUNT(*) AS count FROM SyncJobs WHERE jobTyp = @JOB_TYP AND status <> 1";

        private const string SQL_INSERT_SYNC_JOB = "INSERT INTO SyncJobs (name, userID, status, jobTyp, contextTyp, interval, nextTermin, "
        + "fileTyp, lang, erstelltUserID, erstelltAm) VALUES (@NAME, @USER_ID, @STATUS, @JOB_TYP, @CONTEXT_TYP, @INTERVAL, @NEXT_TERMIN, "
        + "@FILE_TYP, @LANG, @ERSTELLT_USER_ID, @ERSTELLT_DATUM) ;SELECT SCOPE_IDENTITY()";

        private const string SQL_UPDATE_SYNC_JOB = "UPDATE SyncJobs SET name = @NAME, userID = @USER_ID, status = @STATUS, "
        + "jobTyp = @JOB_TYP, contextTyp = @CONTEXT_TYP, interval = @INTERVAL, nextTermin = @NEXT_TERMIN, fileTyp = @FILE_TYP, lang = @LANG, "
        + "geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE syncId = @SYNC_JOB_ID";

        /// <summary>
        /// objectID takes the numeric id and stringId an optional text id next to it. Nothing here
        /// prevents the same syncId, objectTyp and objectID from being inserted more than once.
        /// </summary>
        private const string SQL_INSERT_SYNC_JOB_HAS_OBJECT = "INSERT INTO SyncJobs_has_Object (syncId, objectTyp, objectID, stringId) " +
            "VALUES (@SYNC_ID, @OBJECT_TYP, @OBJECT_ID, @STRING_ID)";

        /// <summary>
        /// The alias count is the name GetCountOfUsersInBerict reads back. Since COUNT(*) without
        /// GROUP BY always returns one row, a job with no objects of the type yields 0, not an
        /// empty result.
        /// </summary>
        private const string SQL_SELECT_USER_IN_BERICT_COUNT = "SELECT COUNT(*) AS count FROM SyncJobs_has_Object WHERE syncId = @SYNC_ID AND objectTyp = @OBJECT_TYP ";

        /// <summary>
        /// Matches by syncId with no status filter. GetSyncServiceJob reads only the first row
        /// returned.
        /// </summary>
        private const string SQL_SELECT_JOB = "SELECT * FROM SyncJobs WHERE syncId = @JOB_ID";

        /// <summary>
        /// Returns links of every object type, including the types of 50 and above that
        /// SQL_DELETE_OBJECT_FROM_JOB leaves in place, with no ordering.
        /// </summary>
        private const string SQL_SELECT_JOB_HAS_OBJECTS = "SELECT * FROM SyncJobs_has_Object WHERE syncId = @JOB_ID";

        /// <summary>
        /// Removes only linked objects whose objectTyp is below 50. Links of type 50 and above stay
        /// on the job. SQL_DELETE_OBJECT_FROM_JOB_ALL removes them all.
        /// </summary>
        private const string SQL_DELETE_OBJECT_FROM_JOB = "DELETE FROM SyncJobs_has_Object WHERE syncId = @SYNC_ID AND objectTyp < 50";

        /// <summary>
        /// Deleting zero rows is not an error in SQL Server, so running this for a job without
        /// links simply does nothing and the calling method still reports success.
        /// </summary>
        private const string SQL_DELETE_OBJECT_FROM_JOB_ALL = "DELETE FROM SyncJobs_has_Object WHERE syncId = @SYNC_ID";

        /// <summary>
        /// Removes every link of one object type from the job, not a single object: objectID is not
        /// part of the WHERE clause, so all objects of that type go at once.
        /// </summary>
        private const string SQL_DELETE_ONE_OBJECT_FROM_JOB = "DELETE FROM SyncJobs_has_Object WHERE syncId = @SYNC_ID AND objectTyp = @OBJECT_TYP";

        /// <summary>
        /// Matches by syncId only, so a job already marked with status 1 is removed as well, and a
        /// syncId with no row deletes nothing without an error.
        /// </summary>
        private const string SQL_DELETE_SYNC_JOB = "DELETE FROM SyncJobs WHERE syncId = @SYNC_JOB_ID";

        /// <summary>
        /// Uses the same type and context pair as SQL_SELECT_SYNC_SETTINGS_OF_CONTEXT, so it
        /// removes exactly the rows that query would return for that pair.
        /// </summary>
        private const string SQL_DELETE_SYNC_SETTINGS_OF_TYP = "DELETE FROM SyncServiceSettings WHERE settingTyp = @SETTINGTYP AND contextId = @CONTEXT_ID";

        /// <summary>
        /// Status 1 marks a job as deleted. The type queries and the count below exclude it with
        /// status &lt;&gt; 1.
        /// </summary>
        private const string SQL_UPDATE_SYNC_JOB_DELETE = "UPDATE SyncJobs SET status = 1, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE syncId = @SYNC_JOB_ID";

        /// <summary>
        /// Looks for a booking of the user whose TimeTableActions entry with actionType 2 has a new
        /// value strictly inside the two bounds. TOP 1 is enough because only existence matters.
        /// </summary>
        private static string SQL_SELECT_ZEITSTEMPEL = "SELECT TOP 1 TimeTable.timestampID FROM TimeTable Inner JOIN TimeTableActions "
        + "ON TimeTableActions.timestampID = TimeTable.timestampID WHERE userID = @USER_ID AND TimeTableActions.timestampNewValue > @TIME_STAMP_1 AND TimeTableActions.timestampNewValue < @TIME_STAMP_2 "
        + "AND TimeTableActions.actionType = 2";

        private const string SQL_SELECT_NEXT_JOB = "DECLARE @id AS INT " +
                                    "IF EXISTS (SELECT* FROM SyncJobs WHERE  @NOW > nextTermin AND status = 3) " +
                                        "BEGIN "
                                        +"SELECT @id = syncId FROM SyncJobs WHERE(@NOW > nextTermin AND status = 3) " +
                                        "UPDATE SyncJobs SET status = 4 WHERE syncId = @id AND status = 3 " +
                                        "IF @@ROWCOUNT > 0 SELECT * FROM SyncJobs WHERE  syncId = @id " +
                                        "END";

        /// <summary>
        /// Soft delete. GetSyncServices filters on isDeleted = 0, so the row disappears from that
        /// list but stays in the table.
        /// </summary>
        private const string SQL_DELETE_SYNC_SERVICE = "UPDATE SyncServices SET isDeleted = 1 WHERE syncId = @SYNC_ID";

        private const string SQL_INSERT_SYNC_SERVICE = "INSERT INTO SyncServices (hostName, ip, status, activity, relversion, serverName, dbName, geaendertUserID, geaendertAm) " +
                   "VALUES (@HOST_NAME, @IP, @STATUS, @ACTIVITY, @VERSION, @SQL_SERVER_NAME, @DB_NAME, @GEAENDERT_USER_ID, @GEAENDERT_DATUM) ";

        private const string SQL_UPDATE_SYNC_SERVICE = "UPDATE SyncServices SET hostName = @HOST_NAME, ip = @IP, status = @STATUS, "
        + "activity = @ACTIVITY, relversion = @VERSION, serverName = @SQL_SERVER_NAME, dbName = @DB_NAME, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM "
        + "WHERE syncId = @SYNC_ID";

        /// <summary>
        /// Only lastTermin and lastTerminIsOk change. nextTermin and status stay as they are, so
        /// recording a run does not by itself reschedule the job or release its status.
        /// </summary>
        private const string SQL_UPDATE_SYNC_JOB_LAST_TERMIN = "UPDATE SyncJobs SET lastTermin = @LAST_TERMIN, lastTerminIsOk = @IS_OK WHERE syncId = @SYNC_JOB_ID";

        #region FingerClient

        /// <summary>
        /// No WHERE clause, so readers are returned whatever their isOnline value.
        /// GetConnectedFingerReaders reads Clientid, IPaddress, ClientNumber, isOnline and
        /// ClientName from the result.
        /// </summary>
        private const string SQL_SELECT_ALL_READERS = "SELECT * FROM FingerClient";

        /// <summary>
        /// The batch produces a single result set, the SELECT SCOPE_IDENTITY() row, which
        /// ExecuteScalar in ConnectFingerReader picks up. isOnline is not in the column list, so a
        /// new reader starts with whatever the table definition gives that column.
        /// </summary>
        private const string SQL_INSERT_FINGER_READER = "INSERT INTO FingerClient (IPaddress, ClientNumber, ClientName) "
                                                       + "VALUES (@IP, @NUMBER, @NAME) ;SELECT SCOPE_IDENTITY()";

        /// <summary>
        /// Renames by Clientid, the identity key, not by the device number in ClientNumber.
        /// </summary>
        private const string SQL_UPDATE_FINGER_READER_NAME = "UPDATE FingerClient SET ClientName = @NAME WHERE Clientid = @CLIENT_ID";

        /// <summary>
        /// The name lookup and the person tables work with the device number, while rename, delete
        /// and the online flag work with Clientid, so callers have to pass the right one of the two
        /// ids to each method.
        /// </summary>
        private const string SQL_SELECT_FINGER_NAME = "SELECT ClientName FROM FingerClient WHERE ClientNumber = @MASHINE_ID";

        private const string SQL_DELETE_FINGER_READERS = "DELETE FROM FingerClient WHERE Clientid = @CLIENT_ID";

        /// <summary>
        /// password, cardId and mode are written as given, including NULL for a missing password or
        /// card. isDeleted is fixed at 0, so the new row is visible at once to every read that
        /// filters on isDeleted = 0.
        /// </summary>
        private const string SQL_INSERT_USER_IN_FINGERCLIENT = "INSERT INTO FingerClient_Has_User (machineId, userId, password, cardId, mode, isDeleted) " +
                        "VALUES (@MASHINE_ID, @USER_ID, @PASS, @CARD_ID, @MODE, 0)";

        /// <summary>
        /// Matches only a live row (isDeleted = 0). A row that was soft-deleted is not revived, so
        /// saving a person again after deletion goes through the insert and adds a new row.
        /// </summary>
        private const string SQL_UPDATE_USER_IN_FINGERCLIENT = "UPDATE FingerClient_Has_User SET password = @PASS, cardId = @CARD_ID, mode = @MODE, isDeleted = 0 "
                                                                + "WHERE machineId = @MASHINE_ID AND userId = @USER_ID AND isDeleted = 0";

        /// <summary>
        /// Soft delete. The row stays in the table with isDeleted = 1 and drops out of every read
        /// that filters on isDeleted = 0.
        /// </summary>
        private const string SQL_DELETE_USER_IN_FINGERCLIENT = "UPDATE FingerClient_Has_User SET isDeleted = 1 " +
                                "WHERE machineId = @MASHINE_ID AND userId = @USER_ID AND isDeleted = 0";

        /// <summary>
        /// Serves only as an existence test in SaveFingerPersonToSQL; none of the selected columns
        /// are read, just whether a row comes back.
        /// </summary>
        private const string SQL_SELECT_ONE_PERSON_OF_FINGER_READERS = "SELECT * FROM FingerClient_Has_User WHERE machineId = @MASHINE_ID AND userId = @USER_ID AND isDeleted = 0";

        /// <summary>
        /// Feeds GetFingerPersonOfDevice. There is no ORDER BY, so the order of persons in the
        /// returned list is whatever SQL Server delivers.
        /// </summary>
        private const string SQL_SELECT_ALL_PERSON_OF_FINGER_READERS = "SELECT * FROM FingerClient_Has_User WHERE machineId = @MASHINE_ID AND isDeleted = 0";

        /// <summary>
        /// Selects only FPvalue and serves twice: as the existence test in SaveFingerDataToSQL and
        /// as the actual read in GetOneFingerDataOfUser. Soft-deleted templates are invisible to
        /// both.
        /// </summary>
        private const string SQL_SELECT_ONE_FINGER_DATA = "SELECT FPvalue FROM User_Has_FingerData WHERE userId = @USER_ID AND FPposition = @FP_POSITION AND isDeleted = 0";

        private const string SQL_INSERT_FINGER_DATA = "INSERT INTO User_Has_FingerData (userId, FPposition, FPvalue, isDeleted) " +
                        "VALUES (@USER_ID, @FP_POSITION, @FP_VALUE, 0)";

        /// <summary>
        /// Changes only the template of the live row. If more than one live row exists for the same
        /// user and position, all of them receive the new value.
        /// </summary>
        private const string SQL_UPDATE_FINGER_DATA = "UPDATE User_Has_FingerData SET FPvalue = @FP_VALUE "
                                                      + "WHERE userId = @USER_ID AND FPposition = @FP_POSITION AND isDeleted = 0";

        /// <summary>
        /// Soft delete of one finger template. SQL_SELECT_ONE_FINGER_DATA no longer finds it
        /// afterwards, so the next save inserts a fresh row.
        /// </summary>
        private const string SQL_DELETE_LOGIC_FINGER_DATA = "UPDATE User_Has_FingerData SET isDeleted = 1 " +
                                "WHERE userId = @USER_ID AND FPposition = @FP_POSITION AND isDeleted = 0";

        private const string SQL_UPDATE_FINGER_READER_ISONLINE = "UPDATE FingerClient SET isOnline = @IS_ONLINE WHERE Clientid = @CLIENT_ID";
        
        #endregion

        #endregion

        #region Partielle API für FingerClient

        /// <summary>
        /// Lists the live persons (isDeleted = 0) linked to one reader. The result is empty, not
        /// null, when the reader has none.
        /// </summary>
        public static List<FingerPerson> GetFingerPersonOfDevice ( int machineId)
        {
            List<FingerPerson> fingerPersons = new List<FingerPerson>();
            SqlCommand mysqlCommand = new SqlCommand();
            // Every command in this class allows 300 seconds before ADO.NET aborts it. Each method
            // opens its own connection and closes it in finally, even when an exception is
            // rethrown.
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_SELECT_ALL_PERSON_OF_FINGER_READERS;

                // machineId is compared with FingerClient_Has_User.machineId, the same column
                // SaveFingerPersonToSQL writes from its own machineId argument.
                mysqlCommand.Parameters.Add("@MASHINE_ID", SqlDbType.Int).Value = machineId;

                connection.Open();
                SqlDataReader reader;
                reader = mysqlCommand.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // Unboxing has to name the exact stored type. The bigint column comes out
                        // as Int64 and only then becomes ulong, so casting the object straight to
                        // ulong would throw InvalidCastException.
                        FingerPerson person = new FingerPerson((ulong)(Int64)reader["userId"]);
                        // Each nullable column is compared with DBNull before unboxing, because
                        // casting DBNull.Value to int or Int64 throws InvalidCastException.
                        if ( reader["password"] != DBNull.Value)
                        {
                            // password unboxes as int, so the column has to be int. The value goes
                            // to SetPassword, the counterpart of the Password property read on the
                            // save path.
                            person.SetPassword((int)reader["password"]);
                        }
                        else
                        {
                            person.SetPassword();
                        }

                        if (reader["cardId"] != DBNull.Value)
                        {
                            // cardId takes the same bigint path as userId, first Int64 and then
                            // ulong.
                            person.SetCardId((ulong)(Int64)reader["cardId"]);
                        }
                        else
                        {
                            person.SetCardId();
                        }
                        // mode is read without a NULL check, so a NULL in that column ends in the
                        // catch below and surfaces as SystemException.
                        person.SetMode((FingerReaderMode)(int)reader["mode"]);
                        fingerPersons.Add(person);
                    }
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                // Errors are logged and then rethrown wrapped in SystemException, with the message
                // key and the original exception as inner exception.
                throw new SystemException("FehlerDbGetFingerPersonOfDevice", exc);
            }
            finally
            {
                connection.Close();
            }

            // The return happens after finally has run, so the connection is already closed when
            // the caller receives the list.
            return fingerPersons;
        }

        /// <summary>
        /// Inserts or updates the device link of one person. It first reads the live row for this
        /// machine and user, then runs the update when one exists and the insert otherwise. The
        /// check and the write are separate statements.
        /// </summary>
        public static void SaveFingerPersonToSQL ( int machineId, FingerPerson user)
        {
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                bool personExist = false;

                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_SELECT_ONE_PERSON_OF_FINGER_READERS;

                mysqlCommand.Parameters.Add("@MASHINE_ID", SqlDbType.Int).Value = machineId;
                // user.mitarbeiter.ID is the person key for both lookup and write. A FingerPerson
                // whose mitarbeiter is null throws NullReferenceException here, which the catch
                // turns into SystemException.
                mysqlCommand.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = user.mitarbeiter.ID;

                connection.Open();
                SqlDataReader reader;
                reader = mysqlCommand.ExecuteReader();

                if (reader.HasRows)
                {
                    // The loop only drains the result. One row is enough to choose the update, and
                    // more rows change nothing.
                    while (reader.Read())
                    {
                        personExist = true;
                    }
                }
                // The reader has to be closed before the same connection runs the next command.
                // Otherwise ADO.NET refuses a second command while a reader is open on that
                // connection.
                reader.Close();

                // Example: for machine 5 and a user with a live row, the update rewrites password,
                // cardId and mode of that row; without a live row a new row is inserted with
                // isDeleted = 0.
                if (personExist)
                {
                    mysqlCommand.CommandText = SQL_UPDATE_USER_IN_FINGERCLIENT;
                }
                else
                {
                    mysqlCommand.CommandText = SQL_INSERT_USER_IN_FINGERCLIENT;
                }

                // The command is reused for the write, so the lookup parameters are dropped and
                // added again together with the values the write needs.
                mysqlCommand.Parameters.Clear();
                mysqlCommand.Parameters.Add("@MASHINE_ID", SqlDbType.Int).Value = machineId;
                mysqlCommand.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = user.mitarbeiter.ID;
                // A person without a password or card is stored with NULL in that column.
                // GetFingerPersonOfDevice maps NULL back to the parameterless setters.
                if (user.Password.HasValue)
                {
                    mysqlCommand.Parameters.Add("@PASS", SqlDbType.Int).Value = user.Password.Value;
                }
                else
                {
                    mysqlCommand.Parameters.Add("@PASS", SqlDbType.Int).Value = DBNull.Value;
                }
                if (user.CardId.HasValue)
                {
                    mysqlCommand.Parameters.Add("@CARD_ID", SqlDbType.BigInt).Value = user.CardId.Value;
                }
                else
                {
                    // For DBNull the declared SqlDbType only shapes the parameter declaration. SQL
                    // Server converts the typed NULL to the column type, so the stored result is
                    // NULL either way.
                    mysqlCommand.Parameters.Add("@CARD_ID", SqlDbType.Int).Value = DBNull.Value;
                }
                // Mode is stored as the enum's int value, which GetFingerPersonOfDevice casts back
                // to FingerReaderMode.
                mysqlCommand.Parameters.Add("@MODE", SqlDbType.Int).Value = (int)user.Mode;
                // The write runs on the connection still open from the lookup, so both statements
                // use one connection and one finally closes it.
                mysqlCommand.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDbSaveFingerPersonToSQL", exc);
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Soft-deletes the live link of one user on one machine. When no live row matches, the
        /// UPDATE changes nothing and the method returns normally, since the affected row count is
        /// not checked.
        /// </summary>
        public static void DeleteFingerPersonToSQL ( int machineId, ulong userId)
        {
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_DELETE_USER_IN_FINGERCLIENT;

                mysqlCommand.Parameters.Add("@MASHINE_ID", SqlDbType.Int).Value = machineId;
                mysqlCommand.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = userId;

                connection.Open();
                mysqlCommand.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDeleteFingerPersonToSQL", exc);
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Inserts or updates the template of one finger position of one user, following the same
        /// read-then-write pattern as SaveFingerPersonToSQL against the live rows of
        /// User_Has_FingerData.
        /// </summary>
        public static void SaveFingerDataToSQL ( FingerData fingerData)
        {
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                bool fingerExist = false;
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_SELECT_ONE_FINGER_DATA;

                // UserId and Position together identify a template. The same pair is bound again
                // for the write after Parameters.Clear, so the lookup and the write always refer
                // to the same row.
                mysqlCommand.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = fingerData.UserId;
                mysqlCommand.Parameters.Add("@FP_POSITION", SqlDbType.Int).Value = fingerData.Position;

                connection.Open();
                SqlDataReader reader;
                reader = mysqlCommand.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        fingerExist = true;
                    }
                }
                reader.Close();

                if (fingerExist)
                {
                    mysqlCommand.CommandText = SQL_UPDATE_FINGER_DATA;
                }
                else
                {
                    mysqlCommand.CommandText = SQL_INSERT_FINGER_DATA;
                }

                mysqlCommand.Parameters.Clear();
                mysqlCommand.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = fingerData.UserId;
                mysqlCommand.Parameters.Add("@FP_POSITION", SqlDbType.Int).Value = fingerData.Position;
                // When IsExists is false the template is written as NULL. GetOneFingerDataOfUser
                // skips NULL values and returns null for such a row.
                if (fingerData.IsExists)
                {
                    mysqlCommand.Parameters.Add("@FP_VALUE", SqlDbType.VarBinary).Value = fingerData.Value;
                }
                else
                {
                    // Only the DBNull value matters here. The Int declaration does not change what
                    // is stored, because a typed NULL converts to the varbinary column as NULL.
                    mysqlCommand.Parameters.Add("@FP_VALUE", SqlDbType.Int).Value = DBNull.Value;
                }
                mysqlCommand.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDbSaveFingerDataToSQL", exc);
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Soft-deletes the template at one finger position of one user. A missing live row is not
        /// reported; the call returns normally after an UPDATE that touched nothing.
        /// </summary>
        public static void DeleteFingerData (ulong userId, int position)
        {
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_DELETE_LOGIC_FINGER_DATA;

                mysqlCommand.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = userId;
                mysqlCommand.Parameters.Add("@FP_POSITION", SqlDbType.Int).Value = position;

                connection.Open();
                mysqlCommand.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDbDeleteFingerDataL", exc);
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Returns the first non-NULL template stored for this user and finger position. Returns
        /// null when no live row exists or every matching row holds NULL.
        /// </summary>
        public static byte[] GetOneFingerDataOfUser ( ulong userId, int position)
        {
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_SELECT_ONE_FINGER_DATA;

                mysqlCommand.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = userId;
                mysqlCommand.Parameters.Add("@FP_POSITION", SqlDbType.Int).Value = position;

                connection.Open();
                SqlDataReader reader;
                // Declared inside try so it can be returned from there. The finally block still
                // runs after the return value is fixed, so the connection closes before the caller
                // gets the array.
                byte[] result = null;
                reader = mysqlCommand.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // A row holding NULL is passed over and reading continues, so a non-NULL
                        // template among several live rows is still found.
                        if (reader["FPvalue"] != DBNull.Value)
                        {
                            // A varbinary column unboxes directly to byte[], so no conversion step
                            // is needed.
                            result = (byte[])reader["FPvalue"];
                            break;
                        }
                    }
                }
                return result;
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDGetOneFingerDataOfUser", exc);
            }
            finally
            {
                connection.Close();
            }
        }

        #endregion

        #region Partielle API für SyncSerice

        /// <summary>
        /// Inserts a new service row. The syncId the database assigns is not read back, so
        /// service.syncServiceId keeps whatever value it had before the call.
        /// </summary>
        public static void AddSyncService ( SyncService service)
        {
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_INSERT_SYNC_SERVICE;
                mysqlCommand.Parameters.Add("@HOST_NAME", SqlDbType.NVarChar).Value = service.HostName;
                mysqlCommand.Parameters.Add("@IP", SqlDbType.NVarChar).Value = service.IP;
                mysqlCommand.Parameters.Add("@STATUS", SqlDbType.Int).Value = (int)service.Status;
                mysqlCommand.Parameters.Add("@ACTIVITY", SqlDbType.Int).Value = (int)service.Activity;
                mysqlCommand.Parameters.Add("@VERSION", SqlDbType.NVarChar).Value = service.Version;
                // Server and database are taken from the connection string of the connection that
                // writes the row, not from the service object.
                mysqlCommand.Parameters.Add("@SQL_SERVER_NAME", SqlDbType.NVarChar).Value = connection.DataSource;
                mysqlCommand.Parameters.Add("@DB_NAME", SqlDbType.NVarChar).Value = connection.Database;               
                // The statement also names @GEAENDERT_USER_ID and @GEAENDERT_DATUM, which this
                // method does not bind itself, so this call has to supply them before
                // ExecuteNonQuery runs.
                AddTrackingDataUpdate(mysqlCommand);

                connection.Open();
                mysqlCommand.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDbAddSyncServiceg", exc);
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Failures are only logged and not rethrown, so callers cannot tell whether the update
        /// happened.
        /// </summary>
        public static void UpdateSyncService ( SyncService service)
        {
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_UPDATE_SYNC_SERVICE;
                // syncServiceId selects the row. An id that matches no row makes the UPDATE affect
                // nothing, and with errors swallowed the caller sees no difference from success.
                mysqlCommand.Parameters.Add("@SYNC_ID", SqlDbType.Int).Value = service.syncServiceId;
                mysqlCommand.Parameters.Add("@HOST_NAME", SqlDbType.NVarChar).Value = service.HostName;
                mysqlCommand.Parameters.Add("@IP", SqlDbType.NVarChar).Value = service.IP;
                mysqlCommand.Parameters.Add("@STATUS", SqlDbType.Int).Value = (int)service.Status;
                mysqlCommand.Parameters.Add("@ACTIVITY", SqlDbType.Int).Value = (int)service.Activity;
                mysqlCommand.Parameters.Add("@VERSION", SqlDbType.NVarChar).Value = service.Version;
                // As in AddSyncService, server and database come from this connection, so every
                // update refreshes them to the connection string currently in use.
                mysqlCommand.Parameters.Add("@SQL_SERVER_NAME", SqlDbType.NVarChar).Value = connection.DataSource;
                mysqlCommand.Parameters.Add("@DB_NAME", SqlDbType.NVarChar).Value = connection.Database; 

                AddTrackingDataUpdate(mysqlCommand);
                
                connection.Open();
                mysqlCommand.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Like UpdateSyncService, errors are logged and swallowed.
        /// </summary>
        public static void DeleteSyncService ( int synncId)
        {
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_DELETE_SYNC_SERVICE;
                // synncId is compared with SyncServices.syncId, the same value GetSyncServices
                // puts into syncServiceId.
                mysqlCommand.Parameters.Add("@SYNC_ID", SqlDbType.Int).Value = synncId;
                AddTrackingDataUpdate(mysqlCommand);
                connection.Open();
                mysqlCommand.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
            }
            finally
            {
                connection.Close();
            }
        }

        public static List<SyncService> GetSyncServices ()
        {
            List<SyncService> services = new List<SyncService>();
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_SELECT_SYNC_SERVICES;
                connection.Open();
                SqlDataReader reader;
                reader = mysqlCommand.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        SyncService service = new SyncService();
                        // Every column is cast without a DBNull check, so a NULL in any of these
                        // columns makes its cast throw and the whole call fail with
                        // SystemException.
                        service.syncServiceId = (int)reader["syncId"];
                        service.HostName = (string)reader["hostName"];
                        service.IP = (string)reader["ip"];
                        // status and activity are int columns cast straight to the enums. C#
                        // accepts values that have no matching enum member, so such values pass
                        // through unchanged.
                        service.Status = (SyncSerciceStatus)(int)reader["status"];
                        service.Activity = (SyncServiceActivity)(int)reader["activity"];
                        service.Version = (string)reader["relversion"];
                        service.SqlServer = (string)reader["serverName"];
                        service.DbName = (string)reader["dbName"];

                        services.Add(service);
                    }
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDbGetSyncServices", exc);
            }
            finally
            {
                connection.Close();
            }

            return services;
        }

        /// <summary>
        /// SyncSettingsTyp.None loads every setting regardless of contextId. Without a contextId
        /// all settings of the type are loaded. Otherwise only that type and context are loaded.
        /// </summary>
        public static SyncSettingsList GetSyncServiceSettings ( SyncSettingsTyp settingsTyp, int? contextId = null)
        {
            SyncSettingsList syncSettingsList = new SyncSettingsList();
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                // Example: (None, 7) ignores the 7 and returns every row; (X, null) returns type X
                // for all contexts; (X, 7) returns only type X in context 7.
                if (settingsTyp == SyncSettingsTyp.None)
                {
                    mysqlCommand.CommandText = SQL_SELECT_SYNC_SETTINGS_ALL;
                }
                else if (!contextId.HasValue)
                {
                    mysqlCommand.CommandText = SQL_SELECT_SYNC_SETTINGS_GLEICH_TYP;
                    mysqlCommand.Parameters.Add("@SETTINGTYP", SqlDbType.Int).Value = (int)settingsTyp;
                }
                else
                {
                    mysqlCommand.CommandText = SQL_SELECT_SYNC_SETTINGS_OF_CONTEXT;
                    mysqlCommand.Parameters.Add("@SETTINGTYP", SqlDbType.Int).Value = (int)settingsTyp;
                    mysqlCommand.Parameters.Add("@CONTEXT_ID", SqlDbType.Int).Value = contextId.Value;
                }
                
                connection.Open();
                SqlDataReader reader;
                reader = mysqlCommand.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // value and setting are cast without a NULL check, so a NULL in either
                        // column makes the whole call throw.
                        SyncSetting syncSet = new SyncSetting((SyncSettingsTyp)(int)reader["settingTyp"], (int)reader["contextId"], (string)reader["setting"], (string)reader["value"]);

                        syncSettingsList.Add(syncSet);
                    }
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("GetSyncServiceSettings", exc);
            }
            finally
            {
                connection.Close();
            }

            return syncSettingsList;
        }

        /// <summary>
        /// Fills Value of the passed object from the stored row and returns that same object.
        /// Returns null when no row matches. When several rows match, the value of the last row
        /// read wins.
        /// </summary>
        public static SyncSetting GetSyncServiceSetting ( SyncSetting setting)
        {
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {               
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = mysqlCommand.CommandText = SQL_SELECT_SYNC_SETTINGS_EIN;
                mysqlCommand.Parameters.Add("@SETTING_TYP", SqlDbType.Int).Value = (int)setting.SettingsTyp;
                mysqlCommand.Parameters.Add("@CONTEXT_ID", SqlDbType.Int).Value = setting.ContextId;
                // Setting is bound as NVarChar, the same type the upsert uses, so lookup and save
                // compare the key the same way.
                mysqlCommand.Parameters.Add("@SETTING", SqlDbType.NVarChar).Value = setting.Setting;
                connection.Open();
                SqlDataReader reader;
                reader = mysqlCommand.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        
                        setting.Value = (string)reader["value"];                      
                    }
                }
                else
                {
                    // A miss replaces only the local reference with null. The caller's own object
                    // keeps its previous Value, so callers have to check the return value, not the
                    // object they passed in.
                    setting = null;
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                setting = null;               
                throw new SystemException("GetSyncServiceSetting", exc);
            }
            finally
            {
                connection.Close();
            }

            return setting;
        }

        /// <summary>
        /// Writes one setting through the single-statement upsert, so one call both creates and
        /// changes a value. Example: saving type 2, context 7, setting "x" with value "a" inserts a
        /// row; saving it again with "b" updates that row's value to "b" and still leaves one row.
        /// </summary>
        public static void SaveSyncServiceSetting( SyncSetting setting)
        {
            
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {                
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_SELECT_SYNC_SETTINGS_SAVE;
           
                mysqlCommand.Parameters.Add("@SETTING_TYP", SqlDbType.Int).Value = (int)setting.SettingsTyp;
                mysqlCommand.Parameters.Add("@CONTEXT_ID", SqlDbType.Int).Value = setting.ContextId;
                mysqlCommand.Parameters.Add("@SETTING", SqlDbType.NVarChar).Value = setting.Setting;
                mysqlCommand.Parameters.Add("@VALUE", SqlDbType.NVarChar).Value = setting.Value;
                
                connection.Open();
                mysqlCommand.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDbSaveSyncServiceSetting", exc);
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Loads every job with the given status, deleted ones included when status 1 is asked for.
        /// Every nullable column read here except nextTermin and lastTermin has to hold a value, or
        /// the cast throws and the call fails as a whole.
        /// </summary>
        public static List<SyncServiceJob> GetJobOfStatus_All ( JobStatus status)
        {
            List<SyncServiceJob> jobs = new List<SyncServiceJob>();
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_SELECT_JOBS_OF_STATUS;
                mysqlCommand.Parameters.Add("@STATUS", SqlDbType.Int).Value = (int)status;

                connection.Open();
                SqlDataReader reader;
                reader = mysqlCommand.ExecuteReader();

                if (reader.HasRows)
                {
                    // next is reset on every row, so a NULL nextTermin never inherits the value of
                    // the previous row.
                    DateTimeOffset? next;
                    next = null;
                    while (reader.Read())
                    {
                        if (reader["nextTermin"] == DBNull.Value)
                        {
                            next = null;
                        }
                        else
                        {
                            next = (DateTimeOffset)reader["nextTermin"];
                        }
                        // Here status and type come from the row, while GetJobOfTyp_All takes the
                        // type from its argument. The constructor gets the already resolved
                        // nextTermin, never the raw DBNull.
                        SyncServiceJob job = new SyncServiceJob((int)reader["syncId"], (string)reader["name"], (ulong)(Int64)reader["userID"], (JobStatus)(int)reader["status"], (SyncServiceJobs)(int)reader["jobTyp"], (int)reader["contextTyp"],
                               (Interval)(int)reader["interval"], next);
                        
                        // lastTerminIsOk unboxes as bool, which matches the bit column that
                        // UpdateLastTermin writes as 1 or 0.
                        job.LastTerminIsOK = (bool)reader["lastTerminIsOk"];
                        if (reader["lastTermin"] != DBNull.Value)
                        {
                            job.LastTermin = (DateTimeOffset)reader["lastTermin"];
                        }
                        else
                        {
                            job.LastTermin = null;
                        }
                        // fileTyp is a tinyint column and unboxes only as byte. It is widened to
                        // int before the enum cast.
                        job.FileTyp = (BerichteFileTyp)(int)((byte)reader["fileTyp"]);
                        job.Lang = (string)reader["lang"];
                        job.EmailTemplateId = (int)reader["emailTemplateId"];
                        jobs.Add(job);
                    }
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("GetJobOfStatus_All", exc);
            }
            finally
            {
                connection.Close();
            }

            return jobs;
        }

        /// <summary>
        /// Loads non-deleted jobs of one type and skips rows flagged istNurEinaml, so one-off jobs
        /// never appear in this list.
        /// </summary>
        public static List<SyncServiceJob> GetJobOfTyp_All ( SyncServiceJobs jpbTyp)
        {
            List<SyncServiceJob> jobs = new List<SyncServiceJob>();
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_SELECT_JOBS_OF_TYP;
                mysqlCommand.Parameters.Add("@JOB_TYP", SqlDbType.Int).Value = (int)jpbTyp;

                connection.Open();
                SqlDataReader reader;
                reader = mysqlCommand.ExecuteReader();

                if (reader.HasRows)
                {
                    DateTimeOffset? next;
                    next = null;
                    while (reader.Read())
                    {
                        // istNurEinaml is cast to bool without a NULL check, so every row of the
                        // type needs a value there, including rows this filter would skip.
                        if (!(bool)reader["istNurEinaml"])
                        {
                            if (reader["nextTermin"] == DBNull.Value)
                            {
                                next = null;
                            }
                            else
                            {
                                next = (DateTimeOffset)reader["nextTermin"];
                            }
                            // The type comes from the argument, not the row, since the query
                            // already filters on it.
                            SyncServiceJob job = new SyncServiceJob((int)reader["syncId"], (string)reader["name"], (ulong)(Int64)reader["userID"], (JobStatus)(int)reader["status"], jpbTyp, (int)reader["contextTyp"],
                                   (Interval)(int)reader["interval"], next);

                            job.LastTerminIsOK = (bool)reader["lastTerminIsOk"];
                            if (reader["lastTermin"] != DBNull.Value)
                            {
                                job.LastTermin = (DateTimeOffset)reader["lastTermin"];
                            }
                            else
                            {
                                job.LastTermin = null;
                            }
                            job.FileTyp = (BerichteFileTyp)(int)((byte)reader["fileTyp"]);
                            job.Lang = (string)reader["lang"];
                            job.EmailTemplateId = (int)reader["emailTemplateId"];

                            // Creation data is read without NULL checks, so erstelltAm and
                            // erstelltUserID have to be filled for every row of the type, or the
                            // whole list call fails.
                            job.ErstelltAm = (DateTimeOffset)reader["erstelltAm"];
                            job.ErstellerId = (ulong)(Int64)reader["erstelltUserID"];
                            // Change data is taken only when both the user and the time are
                            // present. A row with only one of them leaves both properties at their
                            // defaults.
                            if (reader["geaendertUserID"] != DBNull.Value && reader["geaendertAm"] != DBNull.Value)
                            {
                                job.GeanderterId = (ulong)(Int64)reader["geaendertUserID"];
                                // geaendertAm unboxes as DateTime while erstelltAm unboxes as
                                // DateTimeOffset. Each cast has to match the actual column type
                                // exactly, or it throws InvalidCastException.
                                job.geandertAm = (DateTime)reader["geaendertAm"];
                            }

                            jobs.Add(job);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("GetJobOfTyp_All", exc);
            }
            finally
            {
                connection.Close();
            }

            return jobs;
        }

        /// <summary>
        /// Counts jobs of one type, leaving out status 1. COUNT(*) always yields one row, so 0 here
        /// means no such jobs.
        /// </summary>
        public static int GetCountJobOfTyp ( SyncServiceJobs jpbTyp)
        {
            int result = 0;
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_SELECT_BARICHTE_COUNT;
                mysqlCommand.Parameters.Add("@JOB_TYP", SqlDbType.Int).Value = (int)jpbTyp;

                connection.Open();
                SqlDataReader reader;
                reader = mysqlCommand.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // COUNT(*) returns int in SQL Server, which is why the unboxing cast to
                        // int matches.
                        result = (int)reader["count"];
                    }
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("GetCountJobOfTyp", exc);
            }
            finally
            {
                connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Counts the objects of one type linked to a job. Objects of other types on the same job
        /// are not counted.
        /// </summary>
        public static int GetCountOfUsersInBerict ( int synJobId, SyncJobHasObjectTyp objectTyp)
        {
            int result = 0;
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_SELECT_USER_IN_BERICT_COUNT;
                mysqlCommand.Parameters.Add("@SYNC_ID", SqlDbType.Int).Value = synJobId;
                mysqlCommand.Parameters.Add("@OBJECT_TYP", SqlDbType.Int).Value = (int)objectTyp;

                connection.Open();
                SqlDataReader reader;
                reader = mysqlCommand.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        result = (int)reader["count"];
                    }
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDBGetCountOfUsersInBerict", exc);
            }
            finally
            {
                connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Adds one link row without checking for an existing one, so calling it twice for the same
        /// object stores the link twice. A null stringId is written as NULL.
        /// </summary>
        public static void AddOneJobHasObject (int syncJobId, SyncJobHasObjectTyp objectTyp, UInt64 objectId, string stringId = null)
        {
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_INSERT_SYNC_JOB_HAS_OBJECT;
                mysqlCommand.Parameters.Add("@SYNC_ID", SqlDbType.Int).Value = syncJobId;
                mysqlCommand.Parameters.Add("@OBJECT_TYP", SqlDbType.Int).Value = (int)objectTyp;
                // objectTyp is stored as the enum's int value. Types below 50 and from 50 up are
                // treated differently by DeletObjectsFromJob, so the number chosen for a type
                // decides whether those links survive that call.
                mysqlCommand.Parameters.Add("@OBJECT_ID", SqlDbType.BigInt).Value = objectId;
                if(stringId == null)
                {
                    mysqlCommand.Parameters.Add("@STRING_ID", SqlDbType.VarChar).Value = DBNull.Value;
                }
                else
                {
                    mysqlCommand.Parameters.Add("@STRING_ID", SqlDbType.VarChar).Value = stringId;
                }

                connection.Open();
                mysqlCommand.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDbAddOneJobHasObject", exc);
            }
            finally
            {
                connection.Close();
            }

        }

        /// <summary>
        /// Returns the job with this id, or null when none exists. Status 4 or 1 jobs are returned
        /// as well, since the query does not filter on status.
        /// </summary>
        public static SyncServiceJob GetSyncServiceJob( int syncServiceJobId)
        {
            SyncServiceJob job = null;
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_SELECT_JOB;
                mysqlCommand.Parameters.Add("@JOB_ID", SqlDbType.Int).Value = syncServiceJobId;

                connection.Open();
                SqlDataReader reader;
                reader = mysqlCommand.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        job = new SyncServiceJob();
                        // The id comes from the argument rather than the row, since the query
                        // matched on it.
                        job.SyncJobId = syncServiceJobId;
                        job.Name = (string)reader["name"];
                        job.UserId = (ulong)(Int64)reader["userID"];
                        job.JobTyp = (SyncServiceJobs)(int)reader["jobTyp"];
                        job.ContextTyp = (int)reader["contextTyp"];
                        // IntervalDaten gets a fresh IntervalObject here, and only its Interval is
                        // filled from the row.
                        job.IntervalDaten = new IntervalObject();
                        job.FileTyp = (BerichteFileTyp)(int)((byte)reader["fileTyp"]);
                        job.IntervalDaten.Interval = (Interval)(int)reader["interval"];
                        // The conditional turns a NULL nextTermin into a null NextTermin and
                        // otherwise unboxes the DateTimeOffset, both in one expression.
                        job.NextTermin = (reader["nextTermin"] == DBNull.Value ? null : (DateTimeOffset?)reader["nextTermin"]);
                        job.IstNurEinaml = (bool)reader["istNurEinaml"];
                        job.EmailTemplateId = (int)reader["emailTemplateId"];
                        // linkToJobId is read only for one-off jobs. For repeating jobs
                        // LinkToJobId keeps the default set by the SyncServiceJob constructor.
                        if(job.IstNurEinaml)
                        {
                            if (reader["linkToJobId"] != DBNull.Value)
                            {
                                job.LinkToJobId = (int)reader["linkToJobId"];
                            }
                            else
                            {
                                job.LinkToJobId =  null;
                            }
                        }

                        job.LastTerminIsOK = (bool)reader["lastTerminIsOk"];
                        if (reader["lastTermin"] != DBNull.Value)
                        {
                            job.LastTermin = (DateTimeOffset)reader["lastTermin"];
                        }
                        else
                        {
                            job.LastTermin = null;
                        }

                        // syncId identifies a single job, so reading stops after the first row and
                        // at most one object is built.
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDBGetSyncServiceJob", exc);
            }
            finally
            {
                connection.Close();
            }

            return job;
        }

        /// <summary>
        /// Returns the objects linked to a job, an empty list when there are none. stringId NULL
        /// becomes a null ObjectStringId.
        /// </summary>
        public static SyncJobHasObjectList GetJobHasObjects (int syncServiceJobId)
        {
            SyncJobHasObjectList objects = new SyncJobHasObjectList();
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_SELECT_JOB_HAS_OBJECTS;
                mysqlCommand.Parameters.Add("@JOB_ID", SqlDbType.Int).Value = syncServiceJobId;

                connection.Open();
                SqlDataReader reader;
                reader = mysqlCommand.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        SyncJobHasObject obj = new SyncJobHasObject();
                        string tmp;
                        if(reader["stringId"] == DBNull.Value){
                            tmp = null;
                        }
                        else
                        {
                            tmp = (string)reader["stringId"];
                        }
                        obj.ObjectTyp = (SyncJobHasObjectTyp)(int)reader["objectTyp"];
                        // objectID is bigint, so the value unboxes as Int64 and only then becomes
                        // UInt64, mirroring how AddOneJobHasObject writes a UInt64 into a BigInt
                        // parameter.
                        obj.ObjectId = (UInt64)(Int64)reader["objectID"];
                        obj.ObjectStringId = tmp;
                        objects.Add(obj);
                    }
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDBGetJobHasObjects", exc);
            }
            finally
            {
                connection.Close();
            }

            return objects;
        }

        /// <summary>
        /// Returns true or throws. It never returns false.
        /// </summary>
        public static bool DeletObjectsFromJob (int syncJobId)
        {
            bool result = true;
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                // Example: a job with links of types 2, 10 and 50 keeps only the type-50 link
                // after this call.
                mysqlCommand.CommandText = SQL_DELETE_OBJECT_FROM_JOB;
                mysqlCommand.Parameters.Add("@SYNC_ID", SqlDbType.Int).Value = syncJobId;

                connection.Open();
                mysqlCommand.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDbDeletObjectsFromJob", exc);
            }
            finally
            {
                connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Like DeletObjectsFromJob but without the objectTyp bound, so it also removes links of
        /// type 50 and above. It returns true or throws, and reports failures under the same
        /// message key as DeletObjectsFromJob.
        /// </summary>
        public static bool DeletAllObjectsFromJob(int syncJobId)
        {
            bool result = true;
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_DELETE_OBJECT_FROM_JOB_ALL;
                mysqlCommand.Parameters.Add("@SYNC_ID", SqlDbType.Int).Value = syncJobId;

                connection.Open();
                mysqlCommand.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDbDeletObjectsFromJob", exc);
            }
            finally
            {
                connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Removes all links of one object type from the job and leaves links of other types in
        /// place. Like the two methods above, it returns true or throws, and shares their message
        /// key.
        /// </summary>
        public static bool DeletOneObjectsFromJob(int syncJobId, SyncJobHasObjectTyp objectTyp)
        {
            bool result = true;
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_DELETE_ONE_OBJECT_FROM_JOB;
                mysqlCommand.Parameters.Add("@SYNC_ID", SqlDbType.Int).Value = syncJobId;
                mysqlCommand.Parameters.Add("@OBJECT_TYP", SqlDbType.Int).Value = (int)objectTyp;

                connection.Open();
                mysqlCommand.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDbDeletObjectsFromJob", exc);
            }
            finally
            {
                connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Removes all settings of one type for one context. Returns true on success; a failure is
        /// thrown, not returned as false.
        /// </summary>
        public static bool DeleteSyncServiceSettingsOfTyp ( SyncSettingsTyp settingTyp, int contextId)
        {
            bool result = false;
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_DELETE_SYNC_SETTINGS_OF_TYP;
                mysqlCommand.Parameters.Add("@SETTINGTYP", SqlDbType.Int).Value = (int)settingTyp;
                mysqlCommand.Parameters.Add("@CONTEXT_ID", SqlDbType.Int).Value = contextId;

                AddTrackingDataUpdate(mysqlCommand);
                connection.Open();
                mysqlCommand.ExecuteNonQuery();
                // result becomes true only once ExecuteNonQuery returns, even when no rows
                // matched, so deleting nothing still counts as success.
                result = true;
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDbDeleteSyncServiceSettingsOfEmailTemplate", exc);
            }
            finally
            {
                connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Hard delete of the job row, unlike the status-1 marking of SQL_UPDATE_SYNC_JOB_DELETE.
        /// Linked objects are not removed here.
        /// </summary>
        public static bool DeleteSyncServiceJob ( int syncJobId)
        {
            bool result = false;
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_DELETE_SYNC_JOB;
                mysqlCommand.Parameters.Add("@SYNC_JOB_ID", SqlDbType.Int).Value = syncJobId;

                AddTrackingDataUpdate(mysqlCommand);
                connection.Open();
                mysqlCommand.ExecuteNonQuery();
                // As with the settings delete, a syncJobId that matches no row still returns true,
                // because the affected row count is not examined.
                result = true;
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDbDeleteSyncServiceJob", exc);
            }
            finally
            {
                connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Returns the job claimed by SQL_SELECT_NEXT_JOB, already set to status 4 in the database,
        /// or null when no job with status 3 is past its nextTermin. Each call claims at most one
        /// job.
        /// </summary>
        public static SyncServiceJob GetNextSyncServiceJob ()
        {
            SyncServiceJob job = null;
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_SELECT_NEXT_JOB;
                // The due check compares stored nextTermin values with this offset-aware local
                // time, so jobs stored with other offsets are still ordered by absolute instant.
                mysqlCommand.Parameters.Add("@NOW", SqlDbType.DateTimeOffset).Value = DateTimeOffset.Now;
                connection.Open();
                SqlDataReader reader;
                reader = mysqlCommand.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        job = new SyncServiceJob();
                        job.SyncJobId = (int)reader["syncId"];
                        // Status is read from the returned row, so it already holds the 4 the
                        // batch just wrote, not the 3 the job had before.
                        job.Status = (JobStatus)(int)reader["status"];
                        job.Name = (string)reader["name"];
                        job.UserId = (ulong)(Int64)reader["userID"];
                        job.JobTyp = (SyncServiceJobs)(int)reader["jobTyp"];
                        job.ContextTyp = (int)reader["contextTyp"];
                        job.FileTyp = (BerichteFileTyp)(int)((byte)reader["fileTyp"]);
                        job.Lang = (string)reader["lang"];
                        job.IntervalDaten.Interval = (Interval)(int)reader["interval"];

                        if (reader["nextTermin"] != DBNull.Value)
                        {
                            job.NextTermin = (DateTimeOffset)reader["nextTermin"];
                        }
                        else
                        {
                            job.NextTermin = null;
                        }
                        job.IstNurEinaml = (bool)reader["istNurEinaml"];
                        job.EmailTemplateId = (int)reader["emailTemplateId"];
                        if (job.IstNurEinaml)
                        {
                            if (reader["linkToJobId"] != DBNull.Value)
                            {
                                job.LinkToJobId = (int)reader["linkToJobId"];
                            }
                            else
                            {
                                job.LinkToJobId = null;
                            }
                        }
                        job.LastTerminIsOK = (bool)reader["lastTerminIsOk"];
                        if (reader["lastTermin"] != DBNull.Value)
                        {
                            job.LastTermin = (DateTimeOffset)reader["lastTermin"];
                        }
                        else
                        {
                            job.LastTermin = null;
                        }
                       
                        // The batch returns at most one row because it selects by a single @id, so
                        // reading stops after the first row.
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDBGetNextSyncServiceJob", exc);
            }
            finally
            {
                connection.Close();
            }

            return job;
        }

        #region UserMessages

        /// <summary>
        /// Passes the call through to SingletoneUM. This class adds no database access of its own
        /// for messages and calendar entries.
        /// </summary>
        public static UserMessageList GetUnsentMessages( bool needUsers = true)
        {
            // needUsers defaults to true and is handed on unchanged; what it controls is decided
            // by SingletoneUM.
            return SingletoneUM.Instance.am.GetUnsentMessages( needUsers);
            
        }

        public static ulong SetUserMailMessageSent(UserMessage userMsg, bool isSent)
        {
            return SingletoneUM.Instance.am.SetUserMailMessageSent(userMsg, isSent);              
          
        }

        public static CalendarEntryList GetUnsyncedCalendarEntries()
        {
            return SingletoneUM.Instance.am.GetUnsyncedCalendarEntries();        
        }

        public static bool SetCalendarEntrySyncStatus(CalendarEntry calEntry, bool status, bool skipTrans = true)
        {
            return SingletoneUM.Instance.am.SetCalendarEntrySyncStatus(calEntry, status,skipTrans);          
        }

        #endregion

        /// <summary>
        /// Stamps the current time as the last run together with its outcome. Returns false instead
        /// of throwing when the update fails.
        /// </summary>
        public static bool UpdateLastTermin ( int syncId, bool lastTerminIsOK)
        {
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_UPDATE_SYNC_JOB_LAST_TERMIN;
                mysqlCommand.Parameters.Add("@SYNC_JOB_ID", SqlDbType.Int).Value = syncId;
                // The bool is passed through an Int parameter, and ADO.NET converts it to 1 or 0.
                mysqlCommand.Parameters.Add("@IS_OK", SqlDbType.Int).Value = lastTerminIsOK;
                // The time comes from this machine's clock with its local offset, not from SQL
                // Server, and is taken when this method runs.
                mysqlCommand.Parameters.Add("@LAST_TERMIN", SqlDbType.DateTimeOffset).Value = DateTimeOffset.Now;

                connection.Open();
                mysqlCommand.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                // Returning from catch still runs finally, so the connection closes before false
                // reaches the caller.
                return false;
            }
            finally
            {
                connection.Close();
            }

            return true;
        }

        /// <summary>
        /// Looks the reader up by ClientNumber, the device number, not by Clientid. Returns "" when
        /// no reader matches or its name is NULL. With several matches, the last non-NULL name
        /// wins.
        /// </summary>
        public static string GetNameOfFingerReader (int machineId)
        {
            string name = "";
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_SELECT_FINGER_NAME;

                mysqlCommand.Parameters.Add("@MASHINE_ID", SqlDbType.Int).Value = machineId;

                connection.Open();
                SqlDataReader reader;
                reader = mysqlCommand.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {                       
                        if (reader["ClientName"] != DBNull.Value)
                        {
                            name = (string)reader["ClientName"];
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("GetNameOfFingerReader", exc);
            }
            finally
            {
                connection.Close();
            }

            return name;
        }

        /// <summary>
        /// Returns every registered reader, online or not. Version is always empty here because it
        /// is not stored in this table.
        /// </summary>
        public static List<FingerReader> GetConnectedFingerReaders ()
        {
            List<FingerReader> fingers = new List<FingerReader>();
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_SELECT_ALL_READERS;

                connection.Open();
                SqlDataReader reader;
                reader = mysqlCommand.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        FingerReader finger = new FingerReader();
                        finger.ClientId = (int)reader["Clientid"];
                        // IPaddress is cast without a NULL check, so a reader row without an
                        // address makes the whole call throw.
                        finger.IPAddress = (string)reader["IPaddress"];
                        // ClientNumber is an int column, so it unboxes as int before becoming
                        // uint. Negative stored numbers wrap around to large values.
                        finger.MachineId = (uint)(int)reader["ClientNumber"];
                        // isOnline is also cast without a DBNull check, so every reader row needs
                        // a value in that column for the list to load.
                        finger.IsOnline = (bool)reader["isOnline"];
                        finger.Version = "";
                        if (reader["ClientName"] == DBNull.Value)
                        {
                            finger.Name = "";
                        }
                        else
                        {
                            finger.Name = (string)reader["ClientName"];
                        }

                        fingers.Add(finger);
                    }
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("GetConnectedFingerReaders", exc);
            }
            finally
            {
                connection.Close();
            }

            return fingers;
        }

        /// <summary>
        /// Returns true when a matching booking exists, false when none does, and null when the
        /// query fails, so callers can tell "not there" apart from "could not check".
        /// </summary>
        public static bool? IsBuchungExixt(DataOffBuchung buchung )
        {
            // Starts as false, so a query that runs without error and finds nothing yields false
            // rather than null.
            bool result = false;
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_SELECT_ZEITSTEMPEL;
                
                //В базе мы храним до ms, а тут до мк, потому это расширение временных границ.
                mysqlCommand.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = buchung.UserId;
                // Both bounds are exclusive and one second from the booking time. For example, a
                // booking at 08:00:00.400 matches stored values after 07:59:59.400 and before
                // 08:00:01.400.
                mysqlCommand.Parameters.Add("@TIME_STAMP_1", SqlDbType.DateTimeOffset).Value = buchung.TimeStamp.AddSeconds(-1);
                mysqlCommand.Parameters.Add("@TIME_STAMP_2", SqlDbType.DateTimeOffset).Value = buchung.TimeStamp.AddSeconds(1);

                connection.Open();
                SqlDataReader reader;
                reader = mysqlCommand.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        result = true;
                        break;
                    }
                }
                
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                // A failure is logged and reported as null instead of being thrown.
                return null;
            }
            finally
            {             
                connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Registers a reader and returns the new Clientid from SCOPE_IDENTITY(). SCOPE_IDENTITY()
        /// returns a numeric value, so it goes through Convert.ToInt32 rather than a cast. A NULL
        /// result leaves the return value at 0.
        /// </summary>
        public static int ConnectFingerReader ( FingerReader finger)
        {
            int result = 0;
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_INSERT_FINGER_READER;

                mysqlCommand.Parameters.Add("@IP", SqlDbType.VarChar).Value = finger.IPAddress;
                // MachineId, a uint, is bound to an Int parameter. GetConnectedFingerReaders reads
                // the column back as int and converts it to uint, the reverse of this binding.
                mysqlCommand.Parameters.Add("@NUMBER", SqlDbType.Int).Value = finger.MachineId;
                mysqlCommand.Parameters.Add("@NAME", SqlDbType.VarChar).Value = finger.Name;

                connection.Open();
                object getId = mysqlCommand.ExecuteScalar();
                // ExecuteScalar returns the first column of the first row, here the
                // SCOPE_IDENTITY() value from the batch.
                if (getId != DBNull.Value)
                {
                    result = Convert.ToInt32(getId);
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("ConnectFingerReader", exc);
            }
            finally
            {
                connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Renames by the ClientId of the passed reader. The object's own Name property is not
        /// changed here, so code holding the object keeps the old name until it reloads. A ClientId
        /// with no row still returns true.
        /// </summary>
        public static bool UpdateFingerReaderName (FingerReader finger, string newName)
        {
            bool result = false;
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_UPDATE_FINGER_READER_NAME;

                mysqlCommand.Parameters.Add("@CLIENT_ID", SqlDbType.Int).Value = finger.ClientId;
                mysqlCommand.Parameters.Add("@NAME", SqlDbType.VarChar).Value = newName;

                connection.Open();
                mysqlCommand.ExecuteNonQuery();
                result = true;
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDbUpdateFingerReaderName", exc);
            }
            finally
            {
                connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Sets the isOnline bit by ClientId. Like the rename, it leaves finger.IsOnline untouched
        /// and returns true or throws, even when no row matched.
        /// </summary>
        public static bool UpdateFingerIsOnline ( FingerReader finger, bool newStatus)
        {
            bool result = false;
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_UPDATE_FINGER_READER_ISONLINE;

                mysqlCommand.Parameters.Add("@CLIENT_ID", SqlDbType.Int).Value = finger.ClientId;
                mysqlCommand.Parameters.Add("@IS_ONLINE", SqlDbType.Bit).Value = newStatus;

                connection.Open();
                mysqlCommand.ExecuteNonQuery();
                result = true;
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDbUpdateFingerIsOnline", exc);
            }
            finally
            {
                connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Hard delete of the reader row by Clientid. Person links in FingerClient_Has_User refer
        /// to the machine number and are not touched here.
        /// </summary>
        public static bool RemoveFingerReader ( FingerReader finger)
        {
            bool result = false;
            SqlCommand mysqlCommand = new SqlCommand();
            mysqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                mysqlCommand.Connection = connection;
                mysqlCommand.CommandText = SQL_DELETE_FINGER_READERS;

                mysqlCommand.Parameters.Add("@CLIENT_ID", SqlDbType.Int).Value = finger.ClientId;

                // The tracking parameters are added before the connection opens. Parameters are
                // sent only when the command executes, so this order works.
                AddTrackingDataUpdate(mysqlCommand);
                connection.Open();
                mysqlCommand.ExecuteNonQuery();
                result = true;
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new SystemException("FehlerDbRemoveFingerReader", exc);
            }
            finally
            {
                connection.Close();
            }

            return result;
        }
        #endregion


    }






}
