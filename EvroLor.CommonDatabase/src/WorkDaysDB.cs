/*
 * Reads and writes per-user, per-week-day working-time rows of the UserWorkDay table with ADO.NET;
 * most methods open their own SqlConnection from the shared connection string, log any failure and
 * rethrow it wrapped in the data layer's SystemException. Rows with contextTyp 0 are working-time
 * definitions with a valid-from date and a work time in minutes, while rows with contextTyp 9 hold
 * a maximum working time per user and day. Reading one user's definitions for one week day goes
 * through an in-memory cache keyed by user id, underscore and numeric week day. That cache is
 * filled on first read or in bulk by FillWorkdaysCache over one shared connection and transaction.
 * Creating, changing or soft-deleting a definition removes that key first, so the next read
 * reloads from the database. Work times are read from whole minutes and divided by 60 into hours.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using Evrolor.Zeiterfassung.Data.Exceptions;

using System.Linq;
using Evrolor.Common;
using Evrolor.CommonDatabase;
using EvroLor.Utils;
using System.Collections.ObjectModel;
using EvroLor.Utils.Data.BL;

namespace EvroLor.CommonDatabase
{
    /// <summary>
    /// Derives from BaseDB, which supplies SQL_COMMAND_TIME_OUT and the tracking helpers called
    /// before each write; every member here is static, so the class holds no instance state.
    /// </summary>
    public class WorkDaysDB:BaseDB
    {

        /// <summary>
        /// Ermittelt alle Arbeitszeitdefinitionen für einen bestimmten Wochentag
        /// </summary>
        private const string SQL_SELECT_PARTSWORKTIME =
          "SELECT * FROM UserWorkDay WHERE userID = @USERID AND weekDayID = @WEEKDAYID AND geloescht = @GELOESCHT AND HistArbeitszeitDef = 1 AND contextTyp = 0";

        /// <summary>
        /// Creates an active, not deleted historical definition (HistArbeitszeitDef 1, contextTyp
        /// 0); OUTPUT INSERTED.id returns the new key as the single result that ExecuteScalar reads
        /// in PartWorkDaysErstellen.
        /// </summary>
        private const string SQL_PARTSWORKTIME_ERSTELLEN =
          "INSERT INTO UserWorkDay (userID, weekDayID, workTime, gueltigVon, prozentual, abzugProzent, HistArbeitszeitDef, contextTyp, geloescht, aktiv, erstelltUserID, erstelltAm, geaendertUserID, geaendertAm) output INSERTED.id VALUES (@USER_ID, @WEEK_DAY_ID, @WORK_TIME, @QUELTIG_VON, @PROZENTUAL, @ABZUG_PROZENTUAL, 1, 0, 0, 1, @ERSTELLT_USER_ID, @ERSTELLT_DATUM, @GEAENDERT_USER_ID, @GEAENDERT_DATUM)";

        /// <summary>
        /// Changes a definition by its id; userID and weekDayID are not updated, and
        /// HistArbeitszeitDef is forced to 1, so a non-historical row saved through this statement
        /// becomes a historical one.
        /// </summary>
        private const string SQL_PARTSWORKTIME_AENDERN =           
            "UPDATE UserWorkDay SET aktiv = @AKTIV, workTime = @WORK_TIME, gueltigVon = @QUELTIG_VON, prozentual = @PROZENTUAL, abzugProzent = @ABZUG_PROZENTUAL, HistArbeitszeitDef = 1, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE id = @PART_ID";


        /// <summary>
        /// Soft delete: the row stays and only geloescht is set, so queries filtering geloescht = 0
        /// no longer see it, while ErmittleArbeitszeitDefinitionen with geloescht true still can.
        /// </summary>
        private const string SQL_PARTSWORKTIME_LOESCHEN =
          "UPDATE UserWorkDay SET geloescht = 1, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE id = @PART_ID";


        /// <summary>
        /// Ermittelt die benötigten Parameter für den Arbeitstag
        /// </summary>
        private const string SQL_SELECT_EINEN_ARBEITSTAG = "SELECT id, workTime, gueltigVon, prozentual, HistArbeitszeitDef, abzugProzent FROM UserWorkDay WHERE userID = @USERID AND weekDayID = @WEEKDAYID AND geloescht = @GELOESCHT AND aktiv = @AKTIV AND contextTyp = 0";

        /// <summary>
        /// Selektiert die aktuelle Arbeitszeitdefinition
        /// </summary>
        private const string SQL_SELECT_ARBEITSZEITDEFINITION = "SELECT TOP 1 * FROM UserWorkDay WHERE userID = @USERID AND weekDayID = @WEEKDAYID AND geloescht = 0 AND aktiv = 1 AND gueltigVon <= @GUELTIG_VON AND HistArbeitszeitDef = @HIST_AZ AND contextTyp = 0 ORDER BY gueltigVon DESC";


        /// <summary>
        /// Not filtered by user, so it returns matching historical definitions of all users.
        /// </summary>
        private const string SQL_SELECT_PARTSWORKTIME_ALL =
          "SELECT * FROM UserWorkDay WHERE geloescht = @GELOESCHT AND aktiv = @AKTIV AND HistArbeitszeitDef = 1 AND contextTyp = 0";


        /// <summary>
        /// Existence probe: any single active, non-deleted historical row of the user is enough,
        /// whatever its week day; its columns are never read.
        /// </summary>
        private const string SQL_SELECT_HIST_ARBEITSZEIT_TOP1 = "SELECT TOP 1 * FROM UserWorkDay WHERE userID = @USER_ID AND aktiv = 1 AND geloescht = 0 AND HistArbeitszeitDef = 1 AND contextTyp = 0";

        /// <summary>
        /// Covers every week day and both active and inactive rows of one user; there is no ORDER
        /// BY, so the row order is left to the server.
        /// </summary>
        private const string SQL_SELECT_PARTSWORKTIME_VON_EIN_USER =
          "SELECT * FROM UserWorkDay WHERE userID = @USERID  AND geloescht = 0 AND HistArbeitszeitDef = 1 AND contextTyp = 0";

        /// <summary>
        /// Changes every matching row of the user and week day at once, not a single row by id, and
        /// sets no tracking columns.
        /// </summary>
        private const string SQL_URLAUBSTEILABZUG_UPDATE =
          "UPDATE UserWorkDay SET isWorkingDay = @IS_WORKING_DAY, abzugProzent = @ABZUG_PROZENTUAL WHERE userID = @USERID AND weekDayID = @WEEKDAYID AND geloescht = @GELOESCHT AND aktiv = @AKTIV AND HistArbeitszeitDef =  @HIST_AZ AND contextTyp = 0 ";

        /// <summary>
        /// Maximum working time lives in separate rows with contextTyp 9, HistArbeitszeitDef 0 and
        /// no gueltigVon, which keeps them out of every query here that filters contextTyp = 0.
        /// </summary>
        private const string SQL_INSERT_MAX_ARBEITS_ZEIT =
          "INSERT INTO UserWorkDay (userID, weekDayID, workTime, prozentual, abzugProzent, HistArbeitszeitDef, contextTyp, geloescht, aktiv, erstelltUserID, erstelltAm, geaendertUserID, geaendertAm) VALUES (@USER_ID, @WEEK_DAY_ID, @MAX_ARBEITS_ZEIT, 0, 0, 0, 9, 0, 1, @ERSTELLT_USER_ID, @ERSTELLT_DATUM, @GEAENDERT_USER_ID, @GEAENDERT_DATUM)";

        /// <summary>
        /// Targets all active, non-deleted contextTyp 9 rows of the user and day, so if several
        /// exist they all receive the same value.
        /// </summary>
        private const string SQL_UPDATE_MAX_ARBEITS_ZEIT =
          "UPDATE UserWorkDay SET workTime = @MAX_ARBEITS_ZEIT, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM \t\t\t\t\t\t\t\t\t\t\tWHERE userID = @USER_ID AND aktiv = 1 AND geloescht = 0 AND contextTyp = 9 AND weekDayID = @WEEK_DAY_ID";

        /// <summary>
        /// Only whether a row exists matters; no column is read.
        /// </summary>
        private const string SQL_SELECT_MAX_ARBEITS_ZEIT_EXIST = "SELECT 1 FROM UserWorkDay WHERE userID = @USER_ID AND aktiv = 1 AND geloescht = 0 AND contextTyp = 9 AND weekDayID = @WEEK_DAY_ID";

        #region SaveMaxArbeitsZeit (Wird im Arbeitszeitmodell verwendet)
        /// <summary>
        /// Stores the maximum working time of one user and week day in two steps: an existence
        /// check, then an update or an insert on the same connection object, which is closed and
        /// reopened in between. Returns true on success; every failure is logged and rethrown, so
        /// false is never returned.
        /// </summary>
        public static bool SaveMaxArbeitsZeit(ulong userId, WorkWeekDay weekDay, double? maxArbeitsZeit)
        {
            var cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            SqlDataReader reader;
            bool isExist = false;
            try
            {
                cmd.Connection = connection;

                cmd.CommandText = SQL_SELECT_MAX_ARBEITS_ZEIT_EXIST;
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = userId;
                cmd.Parameters.Add("@WEEK_DAY_ID", SqlDbType.TinyInt).Value = (byte)weekDay;

                // Opened only for the existence check and closed again right after it.
                connection.Open();
                reader = cmd.ExecuteReader();
                // HasRows alone would answer the question; the loop only drains the rows while
                // setting the flag.
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        isExist = true;
                    }
                }
                // Closing here ends the reader and frees the connection before it is reopened for
                // the write.
                connection.Close();

                var cmd2 = new SqlCommand();
                cmd2.Connection = connection;
                cmd2.CommandTimeout = SQL_COMMAND_TIME_OUT;

                // Update and insert use the same parameter names, so only the statement text and
                // the tracking helper differ between the two paths.
                if (isExist)
                {
                    cmd2.CommandText = SQL_UPDATE_MAX_ARBEITS_ZEIT;
                }
                else
                {
                    cmd2.CommandText = SQL_INSERT_MAX_ARBEITS_ZEIT;
                }
                cmd2.Parameters.Clear();
                cmd2.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = userId;
                cmd2.Parameters.Add("@WEEK_DAY_ID", SqlDbType.TinyInt).Value = (byte)weekDay;

                if (maxArbeitsZeit != null)
                {
                    // Hours are stored as whole minutes, rounded with Math.Round's default to-even
                    // rule: 7.75 h gives 465, 0.125 h gives 7.5 and so 8, 0.375 h gives 22.5 and
                    // so 22.
                    cmd2.Parameters.Add("@MAX_ARBEITS_ZEIT", SqlDbType.Int).Value = (int)Math.Round((double)maxArbeitsZeit * 60d);
                }
                else
                {
                    // A missing value is stored as 0 minutes, not as NULL.
                    cmd2.Parameters.Add("@MAX_ARBEITS_ZEIT", SqlDbType.Int).Value = 0;
                }

                // Updated rows get the changer tracking data and new rows the creator tracking
                // data, following the branch chosen above.
                if (isExist)
                {
                    AddTrackingDataUpdate(cmd2);
                }
                else
                {
                    AddTrackingDataInsert(cmd2);
                }

                // Reopened for the write; the finally block closes it again, and Close on an
                // already closed connection is allowed.
                connection.Open();
                cmd2.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb-SaveMaxArbeitsZeit", ex);
            }
            finally
            {
                connection.Close();
            }
            return true;
        }
        #endregion SaveMaxArbeitsZeit (Wird im Arbeitszeitmodell verwendet)



        #region UrlaubsTeilabzug
        /// <summary>
        /// Sets the working-day flag and the deduction percentage on every active, non-deleted
        /// historical definition of contextTyp 0 for the user and week day; no row is inserted.
        /// </summary>
        public static ulong UrlaubsTeilabzugErstellen(ulong userId, UrlaubsTeilAbzug teil)
        {
            ulong newId = 0;
            var cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = connection;
                cmd.CommandText = SQL_URLAUBSTEILABZUG_UPDATE;
                cmd.Parameters.Add("@USERID", SqlDbType.BigInt).Value = userId;
                cmd.Parameters.Add("@WEEKDAYID", SqlDbType.TinyInt).Value = (byte)teil.WeekDay;
                cmd.Parameters.Add("@ABZUG_PROZENTUAL", SqlDbType.Float).Value = teil.AbzugProzent;
                cmd.Parameters.Add("@IS_WORKING_DAY", SqlDbType.Bit).Value = teil.IsWorkingDay;
                cmd.Parameters.Add("@GELOESCHT", SqlDbType.Bit).Value = false;
                cmd.Parameters.Add("@AKTIV", SqlDbType.Bit).Value = true;
                // Only rows flagged as historical definitions are changed.
                cmd.Parameters.Add("@HIST_AZ", SqlDbType.Bit).Value = true;

                AddTrackingDataInsert(cmd);

                connection.Open();
                var result = cmd.ExecuteScalar();
                if (result != DBNull.Value)
                {
                    newId = (ulong)Convert.ToInt64(result);
                }
            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("UrlaubsTeilabzugErstellen", ex);
            }
            finally
            {
                connection.Close();
            }
            return newId;
        }
        #endregion UrlaubsTeilabzug

        /// <summary>
        /// Passes the user on unchanged and returns the result of the shared instance's call.
        /// </summary>
        public static bool SetUserWorkDays(AbsenceUser usr)
        {
            return SingletoneUM.Instance.am.SetUserWorkDays(usr);
        }

        public static WorkDayList GetOrgUnitWorkDays()
        {
            return SingletoneUM.Instance.am.GetOrgUnitWorkDays();
        }

        public static void SetOrgUnitWorkDays(Utils.AbsenceOrganisationalUnit orgUnit)
        {
            SingletoneUM.Instance.am.SetOrgUnitWorkDays(orgUnit);
        }

        /// <summary>
        /// Liest die Arbeitszeitdefinition(en) eines Users und Wochentages
        /// </summary>
        /// <param name="userId">Die UserId des Mitarbeiters</param>
        /// <param name="weekDayId">Die Wochentags Id</param>
        /// <returns>Eine Liste von Arbeitszeitdefinitionen</returns>
        public static ObservableCollection<ArbeitszeitDefinition> ErmittleArbeitszeitDefinitionen(ulong userId, WorkWeekDay weekDayId, bool geloescht = false)
        {
            // Empty when the user has no matching row; never null.
            var partTimeLst = new ObservableCollection<ArbeitszeitDefinition>();

            var cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = connection;
                // Read directly from the database, bypassing the per-day cache, and limited to
                // historical definitions of contextTyp 0; inactive rows are included because aktiv
                // is not filtered.
                cmd.CommandText = SQL_SELECT_PARTSWORKTIME;

                cmd.Parameters.Add("@USERID", SqlDbType.BigInt).Value = userId;
                cmd.Parameters.Add("@WEEKDAYID", SqlDbType.TinyInt).Value = (int)weekDayId;
                // With geloescht true the list holds the soft-deleted rows instead of the current
                // ones.
                cmd.Parameters.Add("@GELOESCHT", SqlDbType.Bit).Value = geloescht;

                connection.Open();
                SqlDataReader reader = cmd.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        var partTime = new ArbeitszeitDefinition();

                        // The id and userID columns arrive as long and are reinterpreted as ulong.
                        partTime.Id = (ulong)(long)reader["id"];
                        partTime.userID = (ulong)(long)reader["userID"];
                        partTime.Aktiv = (bool)reader["aktiv"];
                        // weekDayID is a tinyint, so it arrives as byte and is widened before the
                        // enum cast.
                        partTime.WeekDay = (WorkWeekDay)(int)((byte)reader["weekDayID"]);
                        // workTime is stored in minutes; 450 becomes 7.5 hours.
                        partTime.WorkTime = (int)reader["workTime"] / 60.0;
                        // gueltigVon may be NULL, leaving ValidFrom unset; otherwise .DateTime
                        // keeps the stored clock time and drops the offset.
                        if (reader["gueltigVon"] != DBNull.Value)
                            partTime.ValidFrom = ((DateTimeOffset)reader["gueltigVon"]).DateTime;
                        partTime.Prozentual = (double)reader["prozentual"];
                        partTime.AbzugProzent = (int)reader["abzugProzent"];
                        // Marks the freshly loaded object as unchanged so a later edit can be
                        // detected.
                        partTime.IsSomethingChanged = false;
                        // Set rather than read, because the query returns only rows with
                        // HistArbeitszeitDef 1.
                        partTime.HistArbeitszeitDef = true;

                        partTimeLst.Add(partTime);
                    }
                }
            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb-ErmittlePartTimes", ex);
            }
            finally {
                connection.Close();
            }
            return partTimeLst;
        }

        /// <summary>
        /// Erstellt eine neue Arbeitszeitdefinition
        /// </summary>
        /// <param name="partWorkTime">Die Arbeitszeitdefinition</param>
        /// <returns>Die neue Arbeitszeitdefinitions Id</returns>
        public static ulong PartWorkDaysErstellen(ArbeitszeitDefinition partWorkTime)
        {
            ulong newId = 0;

            // Den Cache leeren
            string dictKey = partWorkTime.userID.ToString() + "_" + ((int)partWorkTime.WeekDay).ToString();
            // The cache entry for this user and week day is removed before the insert, so the next
            // ErmittleArbeitszeitFuerTagUndMitarbeiter call reloads it; the key must be built the
            // same way there, e.g. "42_3" for user 42 and the day with value 3.
            DBCache.Instance.AZDefinitionenDerWochentage.Remove(dictKey);

            var cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = connection;
                cmd.CommandText = SQL_PARTSWORKTIME_ERSTELLEN;

                cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = partWorkTime.userID;
                cmd.Parameters.Add("@WEEK_DAY_ID", SqlDbType.TinyInt).Value = (byte)partWorkTime.WeekDay;
                // WorkTimeInMinuten supplies the minute value the table stores.
                cmd.Parameters.Add("@WORK_TIME", SqlDbType.Int).Value = partWorkTime.WorkTimeInMinuten();
                // ValidFrom must be set: .Value on an empty ValidFrom throws inside the try and
                // surfaces as the wrapped SystemException. The cast gives offset zero for a UTC
                // DateTime and the local zone's offset otherwise.
                cmd.Parameters.Add("@QUELTIG_VON", SqlDbType.DateTimeOffset).Value = (DateTimeOffset)(partWorkTime.ValidFrom.Value);
                cmd.Parameters.Add("@PROZENTUAL", SqlDbType.Float).Value = partWorkTime.Prozentual;
                cmd.Parameters.Add("@ABZUG_PROZENTUAL", SqlDbType.Int).Value = partWorkTime.AbzugProzent;

                AddTrackingDataInsert(cmd);

                connection.Open();
                // The OUTPUT clause makes the new id the scalar result; newId stays 0 if that
                // value is DBNull.
                var result = cmd.ExecuteScalar();
                if (result != DBNull.Value)
                {
                    newId = (ulong)Convert.ToInt64(result);
                }
            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbPartWorkDaysErstellen", ex);
            }
            finally
            {
                connection.Close();
            }
            return newId;
        }


        /// <summary>
        /// Writes the editable fields of an existing definition by its Id; the cache key comes from
        /// the object's userID and WeekDay, which must match the stored row for the right entry to
        /// be cleared.
        /// </summary>
        public static void PartWorkDaysAendern(ArbeitszeitDefinition partWorkTime)
        {
            // Den Cache leeren
            string dictKey = partWorkTime.userID.ToString() + "_" + ((int)partWorkTime.WeekDay).ToString();
            DBCache.Instance.AZDefinitionenDerWochentage.Remove(dictKey);

            var cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            { 
                cmd.Connection = connection;
                cmd.CommandText = SQL_PARTSWORKTIME_AENDERN;

                cmd.Parameters.Add("@AKTIV", SqlDbType.Bit).Value = partWorkTime.Aktiv;
                cmd.Parameters.Add("@WORK_TIME", SqlDbType.Int).Value = partWorkTime.WorkTimeInMinuten();
                cmd.Parameters.Add("@QUELTIG_VON", SqlDbType.DateTimeOffset).Value = (DateTimeOffset)(partWorkTime.ValidFrom.Value);
                cmd.Parameters.Add("@PROZENTUAL", SqlDbType.Float).Value = partWorkTime.Prozentual;
                cmd.Parameters.Add("@ABZUG_PROZENTUAL", SqlDbType.Int).Value = partWorkTime.AbzugProzent;
                // Matches on Id only; an Id with no row updates nothing and raises no error.
                cmd.Parameters.Add("@PART_ID", SqlDbType.BigInt).Value = partWorkTime.Id;

                AddTrackingDataUpdate(cmd);

                connection.Open();

                cmd.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbPartWorkDaysErstellen", ex);
            }
            finally
            {
                connection.Close();
            }
        }


        /// <summary>
        /// Soft-deletes one definition by its id and clears the cache entry of the given user and
        /// day; the key comes from the arguments, not from the row, so the caller has to pass the
        /// row's own user and week day. Returns true once the statement ran, even if no row
        /// matched; failures throw.
        /// </summary>
        public static bool DeletePartWorkDays(ulong PartWorkDaysId, ulong userId, WorkWeekDay weekDay)
        {
            // Den Cache leeren
            string dictKey = userId.ToString() + "_" + ((int)weekDay).ToString();
            DBCache.Instance.AZDefinitionenDerWochentage.Remove(dictKey);

            bool istErfolgreich = false;

            var cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = connection;
                cmd.CommandText = SQL_PARTSWORKTIME_LOESCHEN;

                cmd.Parameters.Add("@PART_ID", SqlDbType.BigInt).Value = PartWorkDaysId;

                AddTrackingDataUpdate(cmd);

                connection.Open();
                cmd.ExecuteNonQuery();
                istErfolgreich = true;
            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbPartWorkDaysId", ex);
            }
            finally
            {
                connection.Close();
            }
            return istErfolgreich;
        }


        /// <summary>
        /// Liest die aktuelle Arbeitszeit Definition eines Users und eines Tages
        /// </summary>
        /// <param name="userId">Die UserId des Mitarbeiters</param>
        /// <param name="workWeekDay">Der Wochentag</param>
        /// <returns>Arbeitszeit Definition (Verhältnis Tag/Person)</returns>
        public static List<ArbeitszeitDefinition> ErmittleArbeitszeitFuerTagUndMitarbeiter(ulong userId, WorkWeekDay workWeekDay, SqlConnection connection = null, SqlTransaction transaction = null)
        {
            // Replaced below either by the cached list or by a freshly loaded one.
            List<ArbeitszeitDefinition> arbeitszeitDefinitionsListe = new List<ArbeitszeitDefinition>();

            // A caller-supplied connection is taken as already open and paired with the given
            // transaction; the method then neither opens nor closes it, and only a connection
            // created here is opened and closed here.
            bool isTransaction = connection != null;

            var dictKey = userId.ToString() + "_" + ((int)workWeekDay).ToString();
            // A cache hit returns the stored list instance itself, so changes a caller makes to it
            // or its items are seen by later readers until a write method removes the key.
            if (!DBCache.Instance.AZDefinitionenDerWochentage.TryGetValue(dictKey, out arbeitszeitDefinitionsListe))
            {
                arbeitszeitDefinitionsListe = new List<ArbeitszeitDefinition>();
                
                var cmd = new SqlCommand();
                cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
                if (connection == null)
                {
                    connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
                }

                try
                {
                    cmd.Connection = connection;
                    // Unlike the other reads, this query does not filter HistArbeitszeitDef, so
                    // historical and non-historical definitions of the day both arrive, each
                    // keeping its flag; contextTyp 0 keeps the maximum-time rows out.
                    cmd.CommandText = SQL_SELECT_EINEN_ARBEITSTAG;
                    cmd.Parameters.Clear();

                    cmd.Parameters.Add("@USERID", SqlDbType.BigInt).Value = userId;
                    cmd.Parameters.Add("@WEEKDAYID", SqlDbType.TinyInt).Value = (byte)workWeekDay;
                    cmd.Parameters.Add("@GELOESCHT", SqlDbType.Bit).Value = false;
                    cmd.Parameters.Add("@AKTIV", SqlDbType.Bit).Value = true;

                    if (!isTransaction)
                    {
                        connection.Open();
                    }
                    else
                    {
                        // A command on a connection with a pending local transaction must be
                        // enlisted in it, otherwise SqlClient refuses to execute it.
                        cmd.Transaction = transaction;
                    }

                    SqlDataReader reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            var defAZ = new ArbeitszeitDefinition();
                            defAZ.Id = (ulong)(long)reader["id"];
                            defAZ.WorkTime = (int)reader["workTime"] / 60.0;

                            if (reader["gueltigVon"] != DBNull.Value)
                            {
                                defAZ.ValidFrom = ((DateTimeOffset)reader["gueltigVon"]).DateTime;
                            }

                            defAZ.Prozentual = (double)reader["prozentual"];
                            defAZ.AbzugProzent = (int)reader["abzugProzent"];
                            // Week day and user come from the arguments rather than the row, since
                            // the query already fixes both.
                            defAZ.WeekDay = workWeekDay;
                            defAZ.HistArbeitszeitDef = (bool)reader["HistArbeitszeitDef"];
                            defAZ.userID = userId;

                            arbeitszeitDefinitionsListe.Add(defAZ);
                        }
                    }
                    // Closed explicitly because, without MARS, a connection cannot run the next
                    // command while a reader is still open on it, which FillWorkdaysCache relies
                    // on between its calls.
                    if (!reader.IsClosed)
                    {
                        reader.Close();
                    }
                }
                catch (System.Exception ex)
                {
                    AppLogManager.Error(ex);
                    throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb-ErmittleEinenArbeitstag", ex);
                }
                finally
                {
                    if (!isTransaction)
                    {
                        connection.Close();
                    }
                }
                // Newest valid-from first; rows without gueltigVon sort last because a null
                // DateTime? compares below every date, so dates in June, none and January come out
                // as June, January, none.
                arbeitszeitDefinitionsListe = (from az in arbeitszeitDefinitionsListe orderby az.ValidFrom descending select az).ToList();

                // In den Cache schreiben
                DBCache.Instance.AZDefinitionenDerWochentage.Add(dictKey, arbeitszeitDefinitionsListe);
            }
            return arbeitszeitDefinitionsListe;
        }

        /*---------------------------------------------------------------*/
        /*                       For Cache Management                    */
        /*---------------------------------------------------------------*/
        public static void FillWorkdaysCache(List<FlexGrid_LeftHeader> leftHeader_ALL, DateTime startCacheDate, DateTime endCacheDate)
        {
            // Pre-loads the per-day definitions of every employee row into the cache over one
            // connection and one transaction, so the many small reads share a single open
            // connection.
            using (SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString))
            {
                connection.Open();

                // The transaction only reads; each enlisted command runs inside it, and committing
                // it simply ends it.
                SqlTransaction Transaction = connection.BeginTransaction("X");

                try
                {
                    foreach (FlexGrid_LeftHeader item in leftHeader_ALL)
                    {
                        // Header rows that are not employees are skipped; ContextId is taken as
                        // the user id.
                        if (item.IsMitarbeiter())
                        {
                            // Each call returns at once without a query when that user and day are
                            // already cached.
                            ErmittleArbeitszeitFuerTagUndMitarbeiter((ulong)item.ContextId, WorkWeekDay.Tuesday, connection, Transaction);
                            ErmittleArbeitszeitFuerTagUndMitarbeiter((ulong)item.ContextId, WorkWeekDay.Wednesday, connection, Transaction);
                            ErmittleArbeitszeitFuerTagUndMitarbeiter((ulong)item.ContextId, WorkWeekDay.Thursday, connection, Transaction);
                            ErmittleArbeitszeitFuerTagUndMitarbeiter((ulong)item.ContextId, WorkWeekDay.Saturday, connection, Transaction);
                            ErmittleArbeitszeitFuerTagUndMitarbeiter((ulong)item.ContextId, WorkWeekDay.Sunday, connection, Transaction);
                            ErmittleArbeitszeitFuerTagUndMitarbeiter((ulong)item.ContextId, WorkWeekDay.Monday, connection, Transaction);
                        }
                    }
                    Transaction.Commit();
                }
                catch (System.Exception ex)
                {
                    // Rollback is attempted on its own; a failure there is only logged, so the
                    // original error is still the one rethrown.
                    try
                    {
                        AppLogManager.Error(ex, "Rollback aller Änderungen der Pausenabzug-Definitionen ...");
                        Transaction.Rollback();
                    }
                    catch (System.Exception e2)
                    {
                        AppLogManager.Error(e2);
                    }
                    // This path throws System.SystemException rather than the data layer's
                    // SystemException used elsewhere, so callers catching only the latter do not
                    // catch it; entries cached before the error stay cached, as rollback does not
                    // touch memory.
                    throw new System.SystemException("FehlerDbSpeichernAutoPausenabzugDefinitionen", ex);
                }
                finally
                {
                    connection.Close();
                }
            }
        }


        /// <summary>
        /// Liest die aktuelle Arbeitszeit Definition eines Users und eines Tages
        /// </summary>
        /// <param name="userId">Die UserId des Mitarbeiters</param>
        /// <param name="datum">Das Datum</param>
        /// <returns>Arbeitszeit Definition (Verhältnis Tag/Person)</returns>
        public static ArbeitszeitDefinition ErmittleArbeitszeitdefinitionFuerTagUndMitarbeiter(ulong userId, DateTime datum, bool IstHistArbeitszeitDef = true)
        {
            // Only the day of week of datum selects the week day, mapped through
            // ArbeitszeitDefinition.TransformToWorkWeekDay.
            WorkWeekDay workWeekDay = ArbeitszeitDefinition.TransformToWorkWeekDay(datum.DayOfWeek);
            // Stays null when no row qualifies.
            ArbeitszeitDefinition arbeitszeitDefinition = null;

            var cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = connection;
                // Bypasses the cache and takes the row with the latest gueltigVon on or before
                // datum: with rows valid from day A and a later day B, a date between them yields
                // A, a date on or after B yields B, a date before A yields null; rows with NULL
                // gueltigVon never match.
                cmd.CommandText = SQL_SELECT_ARBEITSZEITDEFINITION;
                cmd.Parameters.Add("@USERID", SqlDbType.BigInt).Value = userId;
                cmd.Parameters.Add("@WEEKDAYID", SqlDbType.TinyInt).Value = (byte)workWeekDay;
                // new DateTimeOffset(datum) applies the local offset unless datum is UTC, so the
                // comparison is made at that instant.
                cmd.Parameters.Add("@GUELTIG_VON", SqlDbType.DateTimeOffset).Value = new DateTimeOffset(datum);
                // False selects the non-historical definitions instead.
                cmd.Parameters.Add("@HIST_AZ", SqlDbType.Bit).Value = IstHistArbeitszeitDef;

                connection.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        var defAZ = new ArbeitszeitDefinition();
                        defAZ.Id = (ulong)(long)reader["id"];
                        defAZ.WorkTime = (int)reader["workTime"] / 60.0;
                        if (reader["gueltigVon"] != DBNull.Value)
                        {
                            defAZ.ValidFrom = ((DateTimeOffset)reader["gueltigVon"]).DateTime;
                        }
                        defAZ.Prozentual = (double)reader["prozentual"];
                        defAZ.AbzugProzent = (int)reader["abzugProzent"];
                        defAZ.WeekDay = workWeekDay;

                        arbeitszeitDefinition = defAZ;

                        // TOP 1 already limits the result; the break simply ends after the first
                        // row.
                        break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb-ErmittleEinenArbeitstag", ex);
            }
            finally
            {
                connection.Close();
            }
            return arbeitszeitDefinition;           
        }

        /// <summary>
        /// True as soon as the user has any active, non-deleted historical definition of contextTyp
        /// 0 on any week day; HasRows is checked without reading a row.
        /// </summary>
        public static bool HistArbeitszeitBereitsAktiviert(ulong userId)
        {
            bool isExist = false;

            var cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = connection;
                cmd.CommandText = SQL_SELECT_HIST_ARBEITSZEIT_TOP1;
                cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = userId;

                connection.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    isExist = true;
                }
            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb-HistArbeitszeitIstAktiviert", ex);
            }
            finally
            {
                connection.Close();
            }
            return isExist;
        }


        /// <summary>
        /// Liest alle Arbeitszeitdefinitionen
        /// </summary>
        /// <returns>Eine Liste von Arbeitszeitdefinitionen</returns>
        public static List<ArbeitszeitDefinition> ErmittlePartTimes_All(bool geloescht = false, bool aktiv = true)
        {
            var partTimeLst = new List<ArbeitszeitDefinition>();

            var cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = connection;
                // Fills only Id, userID and WeekDay; every other field keeps its default value.
                cmd.CommandText = SQL_SELECT_PARTSWORKTIME_ALL;

                cmd.Parameters.Add("@GELOESCHT", SqlDbType.Bit).Value = geloescht;
                cmd.Parameters.Add("@AKTIV", SqlDbType.Bit).Value = aktiv;

                connection.Open();
                SqlDataReader reader = cmd.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        var partTime = new ArbeitszeitDefinition();

                        partTime.Id = (ulong)(long)reader["id"];
                        partTime.userID = (ulong)(long)reader["userID"];
                        partTime.WeekDay = (WorkWeekDay)(int)((byte)reader["weekDayID"]);
                        // Taken from the query's filter rather than read from the row.
                        partTime.HistArbeitszeitDef = true;

                        partTimeLst.Add(partTime);
                    }
                }
            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb-ErmittlePartTimes", ex);
            }
            finally {
                connection.Close();
            }
                return partTimeLst;
        }


        /// <summary>
        /// Builds, without writing anything, one definition per WorkWeekDay value of the user: a
        /// day with exactly one loaded definition contributes that object, and a day with none or
        /// with several gets a blank definition carrying only user and week day. One row on the
        /// first day, two on the second and none on the third give the loaded one, a blank, a
        /// blank.
        /// </summary>
        public static List<ArbeitszeitDefinition> CloneWorkDaysToHistArbeitszeitDef(ulong userId)
        {
            List<ArbeitszeitDefinition> arbeitszeitDefinitionsListe;

            List<ArbeitszeitDefinition> newArbeitszeitDefinitionsListe = new List<ArbeitszeitDefinition>();

            try
            {
                foreach (WorkWeekDay weekDayId in Enum.GetValues(typeof(WorkWeekDay)))
                {
                    // Goes through the cache, so a reused object is the cached instance itself and
                    // editing it changes the cached list too.
                    arbeitszeitDefinitionsListe = ErmittleArbeitszeitFuerTagUndMitarbeiter(userId, weekDayId);

                    if (arbeitszeitDefinitionsListe.Count == 1)
                    {
                        newArbeitszeitDefinitionsListe.Add(arbeitszeitDefinitionsListe[0]);
                    }
                    else
                    {
                        var defAZ = new ArbeitszeitDefinition();
                        defAZ.userID = userId;
                        defAZ.WeekDay = weekDayId;
                        newArbeitszeitDefinitionsListe.Add(defAZ);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors are only logged; the method then returns the days collected so far
                // instead of throwing.
                AppLogManager.Error(ex);
            }


            return newArbeitszeitDefinitionsListe;
        }

        /// <summary>
        /// Verwendet die historische Arbeitszeit
        /// </summary>
        /// <param name="userId">Die userId</param>
        /// <returns>True für "Sie wollen die historischen Arbeitszeiten verwenden"</returns>
        public static bool IstHistorischeArbeitszeitAktiv(ulong userId)
        {
            // Passes the user id on unchanged and returns the shared instance's result.
            return SingletoneUM.Instance.am.IstHistorischeArbeitszeitAktiv(userId);
        }


        // Hole alle defnierten Arbeitszeit-Tage eines Mitarbeiters
        public static List<ArbeitszeitDefinition> GetArbeitszeitDefinitions(ulong userId)
        {
            // Empty when the user has no matching row.
            var lstArbeitszeitDefinitions = new List<ArbeitszeitDefinition>();

            var cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = connection;
                // Read directly, not through the cache; inactive rows come along because aktiv is
                // not filtered.
                cmd.CommandText = SQL_SELECT_PARTSWORKTIME_VON_EIN_USER;
                cmd.Parameters.Add("@USERID", SqlDbType.BigInt).Value = userId;

                connection.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        var defAZ = new ArbeitszeitDefinition();

                        defAZ.Id = (ulong)(long)reader["id"];
                        defAZ.userID = (ulong)(long)reader["userID"];
                        defAZ.Aktiv = (bool)reader["aktiv"];
                        defAZ.WeekDay = (WorkWeekDay)(int)((byte)reader["weekDayID"]);
                        defAZ.WorkTime = (int)reader["workTime"] / 60.0;
                        if (reader["gueltigVon"] != DBNull.Value)
                            defAZ.ValidFrom = ((DateTimeOffset)reader["gueltigVon"]).DateTime;
                        defAZ.Prozentual = (double)reader["prozentual"];
                        defAZ.AbzugProzent = (int)reader["abzugProzent"];
                        defAZ.IsSomethingChanged = false;
                        // Set rather than read, because the query returns only rows with
                        // HistArbeitszeitDef 1.
                        defAZ.HistArbeitszeitDef = true;

                        lstArbeitszeitDefinitions.Add(defAZ);
                    }
                }
            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb-GetArbeitszeitDefinitions", ex);
            }
            finally
            {
                connection.Close();
            }
            return lstArbeitszeitDefinitions;
        }

    }
}
