/*
 * Provides static ADO.NET access to the VacationLimit annual leave table, its backup sets, and a
 * few calendar entry queries. A backup set has a header row in VacationLimit_BackupList and detail
 * rows in VacationLimit_Backup. CreateAnnualLeaveBackup inserts the header with isBackupCompleted
 * false and returns its identity. Rows from GetAllAnnualLeave are then written under that id with
 * InsertOneAnnualLeaveBackup, and AnnualLeaveBackupIsCompleted sets the flag that makes the set
 * visible to GetAllAnnualLeaveBackupItems. Restoring reads a set with GetAllAnnualLeaveFromBackup
 * and writes each row with InsertOneAnnualLeave after DeleteAllAnnualLeave has emptied
 * VacationLimit. Each method opens and closes its own connection, so no two calls share a
 * transaction.
 */
using Evrolor.Common;
using Evrolor.Zeiterfassung.Data.Exceptions;
using EvroLor.Utils;
using EvroLor.Utils.Data;
using EvroLor.Utils.Data.BL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace EvroLor.CommonDatabase
{
    /// <summary>
    /// Holds only static members; SQL_COMMAND_TIME_OUT is not declared in this class and is
    /// inherited through BaseDB. Every method follows one pattern: build a command, open a fresh
    /// connection, run it, map rows, and on any exception log it and throw a SystemException
    /// carrying a method-specific key, with the connection closed in finally.
    /// </summary>
    public class AnnualLeaveDB : Evrolor.CommonDatabase.BaseDB
    {
        /// <summary>
        /// A two-statement batch: the INSERT produces no result set, so the first value
        /// ExecuteScalar sees is SCOPE_IDENTITY(), the identity created by this insert in the same
        /// scope, which becomes the new backupId.
        /// </summary>
        private static string SQL_INSERT_BACKUP_VERSION = "INSERT INTO VacationLimit_BackupList (createdUserID, timeStamp, isBackupCompleted, comment) VALUES (@CREATED_USER_ID, @TIME_STAMP, @IS_COMPLETED, @COMMENT);SELECT SCOPE_IDENTITY()";

        /// <summary>
        /// Flips the header's completion flag; used after all detail rows of a backup set have been
        /// written.
        /// </summary>
        private const string SQL_UPDATE_BACKUP_IS_COMPLETED = "UPDATE VacationLimit_BackupList SET isBackupCompleted = @IS_COMPLETED WHERE backupId = @BACKUP_ID";
        /// <summary>
        /// Columns are later read by name, not by position, so the column order of SELECT * does
        /// not affect the mapping.
        /// </summary>
        private const string SQL_SELECT_ALL_ANNUAL_LEAVE = "SELECT * FROM VacationLimit";
        /// <summary>
        /// Same column list as SQL_INSERT_ONE_ROW_TO_VACATION_LIMIT plus backupId, which ties each
        /// copied row to its VacationLimit_BackupList header.
        /// </summary>
        private const string SQL_INSERT_ONE_ROW_BACKUP = "INSERT INTO VacationLimit_Backup (backupId, userId, vacationYear, vacationLimitInDays, vacationExpiryDate, leaveOfPrevYear, overTimeLeaveOfPrevYear, leavePaid, extraLeave, zusatzurlaub, imported, extraLeaveComment, notes, manuallySet, setByUserID, leavePaidBeforeExpiry, carriedLeaveIsModified) VALUES (@backupId, @userId, @vacationYear, @vacationLimitInDays, @vacationExpiryDate, @leaveOfPrevYear, @overTimeLeaveOfPrevYear, @leavePaid, @extraLeave, @zusatzurlaub, @imported, @extraLeaveComment, @notes, @manuallySet, @setByUserID, @leavePaidBeforeExpiry, @carriedLeaveIsModified)";
        /// <summary>
        /// Not filtered by isBackupCompleted, so a header whose backup never finished can still be
        /// fetched by id.
        /// </summary>
        private const string SQL_SELECT_ONE_ANNUAL_LEAVE_BACKUP_ITEMS = "SELECT * FROM VacationLimit_BackupList WHERE backupID = @BACKUP_ID";
        /// <summary>
        /// Only finished sets are listed; a header left at isBackupCompleted = 0 stays out of this
        /// list.
        /// </summary>
        private const string SQL_SELECT_ALL_ANNUAL_LEAVE_BACKUP_ITEMS = "SELECT * FROM VacationLimit_BackupList WHERE isBackupCompleted = 1";
        /// <summary>
        /// No WHERE clause: removes every VacationLimit row for all users and years.
        /// </summary>
        private const string SQL_DELETE_ALL_ANNUAL_LEAVE = "DELETE FROM VacationLimit";
        /// <summary>
        /// Selects the detail rows of one backup set by its header id.
        /// </summary>
        private const string SQL_SELECT_ALL_ANNUAL_LEAVE_FROM_BACKUP = "SELECT * FROM VacationLimit_Backup WHERE backupID = @BACKUP_ID";
        /// <summary>
        /// Has no backupId column; the restored rows get their own keys in VacationLimit.
        /// </summary>
        private const string SQL_INSERT_ONE_ROW_TO_VACATION_LIMIT = "INSERT INTO VacationLimit (userId, vacationYear, vacationLimitInDays, vacationExpiryDate, leaveOfPrevYear, overTimeLeaveOfPrevYear, leavePaid, extraLeave, zusatzurlaub, imported, extraLeaveComment, notes, manuallySet, setByUserID, leavePaidBeforeExpiry, carriedLeaveIsModified) VALUES (@userId, @vacationYear, @vacationLimitInDays, @vacationExpiryDate, @leaveOfPrevYear, @overTimeLeaveOfPrevYear, @leavePaid, @extraLeave, @zusatzurlaub, @imported, @extraLeaveComment, @notes, @manuallySet, @setByUserID, @leavePaidBeforeExpiry, @carriedLeaveIsModified)";

        private const string SQL_SELECT_NEW_CALENDAR_ENTRYS = "SELECT calendarEntryID, entryStart, entryEnd FROM CalendarEntry WHERE userID = @MITARBEITER_ID AND entryTimeStamp > @DATE";
        /// <summary>
        /// Looks up one calendar entry by its id; used by GetCalendarEntry.
        /// </summary>
        private const string SQL_SELECT_CALENDAR_ENTRY = "SELECT userID, entryStart, entryEnd FROM CalendarEntry WHERE calendarEntryID = @CAL_ID";
        private const string SQL_SELECT_NEW_CALENDAR_ENTRY_CHANGE = "SELECT calendarEntryID FROM CalendarEntryChange WHERE changeDateTime > @DATE";

        /// <summary>
        /// Deletes only the header row; this statement does not touch VacationLimit_Backup.
        /// </summary>
        private const string SQL_DELETE_ONE_ANNUAL_LEAVE_BACKUP = "DELETE FROM VacationLimit_BackupList WHERE backupID = @BACKUP_ID";

        #region BACKUP_BACKUP_BACKUP_BACKUP_BACKUP_BACKUP_BACKUP_BACKUP -------------------------------------------------

        /// <summary>
        /// Create a backup of annual leave.
        /// </summary>
        /// <param name="createdUserId">Who creates the backup (user)</param>
        /// <param name="comment">Commentary of the backup.</param>
        /// <returns>Backup id to return. It will get after the backup is created.</returns>
        public static int CreateAnnualLeaveBackup(ulong createdUserId, string comment)
        {
            // Stays 0 when the scalar comes back as DBNull, so 0 marks that no id was read.
            int iBackupId = 0;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            // Taken from the client clock in local time, not from the database server.
            DateTime timeStampTemp = DateTime.Now;
            // The header starts as incomplete so that GetAllAnnualLeaveBackupItems does not list
            // it before its detail rows exist.
            bool iscompleted = false;

            try
            {
                cmd.Connection = sqlConn;
                cmd.CommandText = SQL_INSERT_BACKUP_VERSION;
                cmd.Parameters.Add("@CREATED_USER_ID", SqlDbType.BigInt).Value = createdUserId;
                cmd.Parameters.Add("@TIME_STAMP", SqlDbType.DateTime).Value = timeStampTemp;
                cmd.Parameters.Add("@IS_COMPLETED", SqlDbType.Bit).Value = iscompleted;
                // ADO.NET treats a parameter whose Value is null as not supplied, so DBNull.Value
                // is needed to store SQL NULL for a missing comment.
                if (comment == null)
                {
                    cmd.Parameters.Add("@COMMENT", SqlDbType.NVarChar).Value = DBNull.Value;
                }                    
                else
                {
                    cmd.Parameters.Add("@COMMENT", SqlDbType.NVarChar).Value = comment;
                }
               
                sqlConn.Open();
                // SCOPE_IDENTITY() returns a decimal; Convert.ToInt32 turns, for example, 42M into
                // 42.
                Object result = cmd.ExecuteScalar();
                if (result != DBNull.Value)
                {
                    iBackupId = Convert.ToInt32(result);
                }

            }
            catch (Exception ex)
            {
                // The error is logged here and rethrown wrapped, so a caller never receives a
                // half-made id; it gets either the id or an exception.
                AppLogManager.Error(ex, LogAppModul.None);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("CreateBackup", ex);
            }
            finally
            {
                // Runs on success and on failure; closing a connection that never opened does not
                // throw.
                sqlConn.Close();
            }

            return iBackupId;
        }

        /// <summary>
        /// after creation of the backup, it updates the lists that the backup is complated.
        /// </summary>
        /// <param name="backupId">Backup id to update is backup is completed well.</param>
        /// <returns>No exception, return true.</returns>
        public static bool AnnualLeaveBackupIsCompleted(int backupId)
        {
            // Becomes true only after ExecuteNonQuery returns; the row count is not checked, so an
            // unknown backupId still yields true.
            bool setResult = false;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            bool iscompleted = true;

            try
            {
                cmd.Connection = sqlConn;
                cmd.CommandText = SQL_UPDATE_BACKUP_IS_COMPLETED;
                cmd.Parameters.Add("@BACKUP_ID", SqlDbType.Int).Value = backupId;
                cmd.Parameters.Add("@IS_COMPLETED", SqlDbType.Bit).Value = iscompleted;

                sqlConn.Open();
                // Affects zero or one header row depending on whether backupId exists.
                cmd.ExecuteNonQuery();

                setResult = true;

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.None);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("AnnualLeaveBackupIsCompleted", ex);
            }
            finally
            {
                sqlConn.Close();
            }

            return setResult;
        }

        /// <summary>
        /// Gets all data of annual leave table before change to backup.
        /// </summary>
        /// <returns>A list of all datas</returns>
        public static List<AnnualLeaveBackup> GetAllAnnualLeave()
        {
            // Empty when VacationLimit has no rows; never null.
            List<AnnualLeaveBackup> resultList = new List<AnnualLeaveBackup>();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = sqlConn;
                cmd.CommandText = SQL_SELECT_ALL_ANNUAL_LEAVE;

                sqlConn.Open();
                SqlDataReader oReader;
                oReader = cmd.ExecuteReader();
                if (oReader.HasRows)
                {
                    while (oReader.Read())
                    {
                        // backupId is not read from VacationLimit and keeps its default, so it
                        // must be assigned before the object is passed to
                        // InsertOneAnnualLeaveBackup.
                        AnnualLeaveBackup leave = new AnnualLeaveBackup();
                        // Key columns use the OrDefault converters and fall back to a default
                        // value. Optional columns use the OrNull converters and keep null, which
                        // ToObjectOrDBNull turns back into DBNull on insert. For example, a NULL
                        // leavePaid is copied as NULL, not as 0.
                        leave.userId = oReader["userId"].ToULongOrDefault();
                        leave.vacationYear = oReader["vacationYear"].ToIntOrDefault();
                        leave.vacationLimitInDays = oReader["vacationLimitInDays"].ToFloatOrDefault();
                        leave.vacationExpiryDate = oReader["vacationExpiryDate"].ToDateTimeOrNull();
                        leave.leaveOfPrevYear = oReader["leaveOfPrevYear"].ToFloatOrNull();
                        leave.overTimeLeaveOfPrevYear = oReader["overTimeLeaveOfPrevYear"].ToFloatOrNull();
                        leave.leavePaid = oReader["leavePaid"].ToFloatOrNull();
                        leave.extraLeave = oReader["extraLeave"].ToFloatOrNull();
                        leave.zusatzurlaub = oReader["zusatzurlaub"].ToFloatOrNull();
                        // Kept as a nullable bool so that a NULL in this Bit column survives the
                        // round trip to the backup table.
                        leave.imported = oReader["imported"].ToBoolOrNull();
                        leave.extraLeaveComment = oReader["extraLeaveComment"].ToStringOrNull();
                        leave.notes = oReader["notes"].ToStringOrNull();
                        leave.manuallySet = oReader["manuallySet"].ToIntOrNull();
                        leave.setByUserID = oReader["setByUserID"].ToULongOrNull();
                        leave.leavePaidBeforeExpiry = oReader["leavePaidBeforeExpiry"].ToFloatOrNull();
                        // Read as a non-nullable bool, so a NULL here becomes the default and is
                        // written back as a value rather than NULL.
                        leave.carriedLeaveIsModified = oReader["carriedLeaveIsModified"].ToBoolOrDefault();

                        resultList.Add(leave);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.None);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbGetAllAnnualLeave", ex);
            }
            finally
            {
                sqlConn.Close();
            }

            return resultList;
        }

        /// <summary>
        /// Write one annual leave data to the backup table.
        /// </summary>
        /// <param name="backup">Object of the AnnualLeaveBackup class.</param>
        /// <returns>No exception, return 0.</returns>
        public static int InsertOneAnnualLeaveBackup(AnnualLeaveBackup backup)
        {
            // Never changes; the method returns 0 on success and reports failure only by throwing.
            int iReturn = 0;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = sqlConn;
                cmd.CommandText = SQL_INSERT_ONE_ROW_BACKUP;
                // Links the detail row to the header created by CreateAnnualLeaveBackup; it is
                // taken from the object, not generated here.
                cmd.Parameters.Add("@backupId", SqlDbType.Int).Value = backup.backupId;
                // Non-nullable fields are bound directly; nullable ones below go through
                // ToObjectOrDBNull so that null becomes SQL NULL.
                cmd.Parameters.Add("@userId", SqlDbType.BigInt).Value = backup.userId;
                cmd.Parameters.Add("@vacationYear", SqlDbType.Int).Value = backup.vacationYear;
                cmd.Parameters.Add("@vacationLimitInDays", SqlDbType.Float).Value = backup.vacationLimitInDays;
                cmd.Parameters.Add("@vacationExpiryDate", SqlDbType.DateTime).Value = backup.vacationExpiryDate.ToObjectOrDBNull();
                cmd.Parameters.Add("@leaveOfPrevYear", SqlDbType.Float).Value = backup.leaveOfPrevYear.ToObjectOrDBNull();
                cmd.Parameters.Add("@overTimeLeaveOfPrevYear", SqlDbType.Float).Value = backup.overTimeLeaveOfPrevYear.ToObjectOrDBNull();
                cmd.Parameters.Add("@leavePaid", SqlDbType.Float).Value = backup.leavePaid.ToObjectOrDBNull();
                cmd.Parameters.Add("@extraLeave", SqlDbType.Float).Value = backup.extraLeave.ToObjectOrDBNull();
                cmd.Parameters.Add("@zusatzurlaub", SqlDbType.Float).Value = backup.zusatzurlaub.ToObjectOrDBNull();
                cmd.Parameters.Add("@imported", SqlDbType.Bit).Value = backup.imported.ToObjectOrDBNull();
                // Bound as NText, unlike notes, which is bound as NVarChar; the two string columns
                // use different SQL types.
                cmd.Parameters.Add("@extraLeaveComment", SqlDbType.NText).Value = backup.extraLeaveComment.ToObjectOrDBNull();
                cmd.Parameters.Add("@notes", SqlDbType.NVarChar).Value = backup.notes.ToObjectOrDBNull();
                cmd.Parameters.Add("@manuallySet", SqlDbType.Int).Value = backup.manuallySet.ToObjectOrDBNull();
                cmd.Parameters.Add("@setByUserID", SqlDbType.BigInt).Value = backup.setByUserID.ToObjectOrDBNull();
                cmd.Parameters.Add("@leavePaidBeforeExpiry", SqlDbType.Float).Value = backup.leavePaidBeforeExpiry.ToObjectOrDBNull();
                // Passed without ToObjectOrDBNull because carriedLeaveIsModified is a non-nullable
                // bool on the object.
                cmd.Parameters.Add("@carriedLeaveIsModified", SqlDbType.BigInt).Value = backup.carriedLeaveIsModified;

                sqlConn.Open();
                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.None);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("InsertOneAnnualLeaveBackup", ex);
            }
            finally
            {
                sqlConn.Close();
            }

            return iReturn;
        }

        /// <summary>
        /// Gets all backup items of annual leave backups. Some properties of object are not written.
        /// </summary>
        /// <returns>List of all items which are completed backups.</returns>
        public static List<AnnualLeaveBackupListItem> GetAllAnnualLeaveBackupItems()
        {
            // Empty when no completed backup exists.
            List<AnnualLeaveBackupListItem> resultList = new List<AnnualLeaveBackupListItem>();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = sqlConn;
                // Only headers with isBackupCompleted = 1 are returned, so sets whose completion
                // flag was never set do not appear.
                cmd.CommandText = SQL_SELECT_ALL_ANNUAL_LEAVE_BACKUP_ITEMS;

                sqlConn.Open();
                SqlDataReader oReader;
                oReader = cmd.ExecuteReader();
                if (oReader.HasRows)
                {
                    while (oReader.Read())
                    {
                        AnnualLeaveBackupListItem item = new AnnualLeaveBackupListItem();
                        // backupId is read from the row here, while GetAnnualLeaveBackupItem
                        // copies it from its argument instead.
                        item.backupId = oReader["backupId"].ToIntOrDefault();
                        item.createdUserID = oReader["createdUserID"].ToULongOrDefault();
                        // A NULL timeStamp becomes a default DateTime, not null, because timeStamp
                        // is read with ToDateTimeOrDefault.
                        item.timeStamp = oReader["timeStamp"].ToDateTimeOrDefault();
                        item.comment = oReader["comment"].ToStringOrNull();

                        resultList.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.None);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("GetAllAnnualLeaveBackupItems", ex);
            }
            finally
            {
                sqlConn.Close();
            }

            return resultList;
        }

        /// <summary>
        /// Delete annual leave datas from table. Annual leaves will be inserted.
        /// </summary>
        /// <returns>No exception, return true.</returns>
        public static bool DeleteAllAnnualLeave()
        {
            // True means only that the statement ran without throwing; the number of deleted rows
            // is not checked.
            bool setResult = false;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = sqlConn;
                // Runs on its own connection, so the deletion is committed before any later
                // restore inserts start; copy the data first if it is needed again.
                cmd.CommandText = SQL_DELETE_ALL_ANNUAL_LEAVE;
                sqlConn.Open();
                cmd.ExecuteNonQuery();
                setResult = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.None);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("DeleteAllAnnualLeave", ex);
            }
            finally
            {
                sqlConn.Close();
            }

            return setResult;
        }

        /// <summary>
        /// Delete annual leave item from backup table.
        /// </summary>
        /// <param name="backupId">Backup id to delete annual leave item in backup table.</param>
        /// <returns>No exception, return true.</returns>
        public static bool AnnualLeaveBackupDelete(int backupId)
        {
            // True whenever the delete ran, even if no header had this id.
            bool setResult = false;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = sqlConn;
                // Removes the header only, so the set disappears from
                // GetAllAnnualLeaveBackupItems; its VacationLimit_Backup rows are not deleted by
                // this statement.
                cmd.CommandText = SQL_DELETE_ONE_ANNUAL_LEAVE_BACKUP;
                cmd.Parameters.Add("@BACKUP_ID", SqlDbType.Int).Value = backupId;

                sqlConn.Open();
                cmd.ExecuteNonQuery();
                setResult = true;

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.None);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("AnnualLeaveBackupDelete", ex);
            }
            finally
            {
                sqlConn.Close();
            }

            return setResult;
        }

        /// <summary>
        /// Gets annual leave items from backup table.
        /// </summary>
        /// <param name="backupId">Backup id to select items from backup table.</param>
        /// <returns>The return rows must be equal to number workers has annual leave</returns>
        public static List<AnnualLeaveBackup> GetAllAnnualLeaveFromBackup(int backupId)
        {
            // An unknown or empty backup id gives an empty list.
            List<AnnualLeaveBackup> resultList = new List<AnnualLeaveBackup>();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = sqlConn;
                cmd.CommandText = SQL_SELECT_ALL_ANNUAL_LEAVE_FROM_BACKUP;
                cmd.Parameters.Add("@BACKUP_ID", SqlDbType.Int).Value = backupId;

                sqlConn.Open();
                SqlDataReader oReader;
                oReader = cmd.ExecuteReader();
                if (oReader.HasRows)
                {
                    while (oReader.Read())
                    {
                        // Same mapping as GetAllAnnualLeave; backupId is again left unset, and
                        // every field InsertOneAnnualLeave writes is filled, so each item can be
                        // passed to it unchanged.
                        AnnualLeaveBackup leave = new AnnualLeaveBackup();
                        leave.userId = oReader["userId"].ToULongOrDefault();
                        leave.vacationYear = oReader["vacationYear"].ToIntOrDefault();
                        leave.vacationLimitInDays = oReader["vacationLimitInDays"].ToFloatOrDefault();
                        leave.vacationExpiryDate = oReader["vacationExpiryDate"].ToDateTimeOrNull();
                        leave.leaveOfPrevYear = oReader["leaveOfPrevYear"].ToFloatOrNull();
                        leave.overTimeLeaveOfPrevYear = oReader["overTimeLeaveOfPrevYear"].ToFloatOrNull();
                        leave.leavePaid = oReader["leavePaid"].ToFloatOrNull();
                        leave.extraLeave = oReader["extraLeave"].ToFloatOrNull();
                        leave.zusatzurlaub = oReader["zusatzurlaub"].ToFloatOrNull();
                        leave.imported = oReader["imported"].ToBoolOrNull();
                        leave.extraLeaveComment = oReader["extraLeaveComment"].ToStringOrNull();
                        leave.notes = oReader["notes"].ToStringOrNull();
                        leave.manuallySet = oReader["manuallySet"].ToIntOrNull();
                        leave.setByUserID = oReader["setByUserID"].ToULongOrNull();
                        leave.leavePaidBeforeExpiry = oReader["leavePaidBeforeExpiry"].ToFloatOrNull();
                        leave.carriedLeaveIsModified = oReader["carriedLeaveIsModified"].ToBoolOrDefault();

                        resultList.Add(leave);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.None);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("GetAllAnnualLeaveFromBackup", ex);
            }
            finally
            {
                sqlConn.Close();
            }

            return resultList;
        }

        #endregion

        #region BACKUP_BACKUP_BACKUP_BACKUP_BACKUP_BACKUP_BACKUP_BACKUP -------------------------------------------------

        /// <summary>
        /// Gets one row of backup item of backup list.
        /// </summary>
        /// <param name="backupListItemId">Backup id which is backup list items.</param>
        /// <returns>Object of the AnnualLeaveBackupListItem class.</returns>
        public static AnnualLeaveBackupListItem GetAnnualLeaveBackupItem(int backupListItemId)
        {
            // Created before the query, so an unknown id returns this object with default fields
            // instead of null; GetCalendarEntry returns null in the same case.
            AnnualLeaveBackupListItem oAnnualLeaveBackupListItem = new AnnualLeaveBackupListItem();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = sqlConn;
                cmd.CommandText = SQL_SELECT_ONE_ANNUAL_LEAVE_BACKUP_ITEMS;
                cmd.Parameters.Add("@BACKUP_ID", SqlDbType.Int).Value = backupListItemId;

                sqlConn.Open();
                SqlDataReader oReader;
                oReader = cmd.ExecuteReader();
                if (oReader.HasRows)
                {
                    // If more than one row matched, the values of the last row read would remain.
                    while (oReader.Read())
                    {
                        // The id comes from the argument, not from the row, so it is set even if
                        // the column differed in case or type.
                        oAnnualLeaveBackupListItem.backupId = backupListItemId;
                        oAnnualLeaveBackupListItem.createdUserID = oReader["createdUserID"].ToULongOrDefault();
                        oAnnualLeaveBackupListItem.timeStamp = oReader["timeStamp"].ToDateTimeOrDefault();
                        oAnnualLeaveBackupListItem.comment = oReader["comment"].ToStringOrNull();
                    }
                }

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.None);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("GetAnnualLeaveBackupItem", ex);
            }
            finally
            {
                sqlConn.Close();
            }

            return oAnnualLeaveBackupListItem;
        }

        /// <summary>
        /// Insert one annual leave to true annual leave table.
        /// </summary>
        /// <param name="annualLeave">Object of the AnnualLeaveBackup class.</param>
        /// <returns>No exception, return 0.</returns>
        public static int InsertOneAnnualLeave(AnnualLeaveBackup annualLeave)
        {
            // Always 0 on return; failures arrive as SystemException.
            int iReturn = 0;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = sqlConn;
                cmd.CommandText = SQL_INSERT_ONE_ROW_TO_VACATION_LIMIT;
                // Same bindings as InsertOneAnnualLeaveBackup without backupId; nullable fields
                // become SQL NULL through ToObjectOrDBNull.
                cmd.Parameters.Add("@userId", SqlDbType.BigInt).Value = annualLeave.userId;
                cmd.Parameters.Add("@vacationYear", SqlDbType.Int).Value = annualLeave.vacationYear;
                cmd.Parameters.Add("@vacationLimitInDays", SqlDbType.Float).Value = annualLeave.vacationLimitInDays;
                cmd.Parameters.Add("@vacationExpiryDate", SqlDbType.DateTime).Value = annualLeave.vacationExpiryDate.ToObjectOrDBNull();
                cmd.Parameters.Add("@leaveOfPrevYear", SqlDbType.Float).Value = annualLeave.leaveOfPrevYear.ToObjectOrDBNull();
                cmd.Parameters.Add("@overTimeLeaveOfPrevYear", SqlDbType.Float).Value = annualLeave.overTimeLeaveOfPrevYear.ToObjectOrDBNull();
                cmd.Parameters.Add("@leavePaid", SqlDbType.Float).Value = annualLeave.leavePaid.ToObjectOrDBNull();
                cmd.Parameters.Add("@extraLeave", SqlDbType.Float).Value = annualLeave.extraLeave.ToObjectOrDBNull();
                cmd.Parameters.Add("@zusatzurlaub", SqlDbType.Float).Value = annualLeave.zusatzurlaub.ToObjectOrDBNull();
                cmd.Parameters.Add("@imported", SqlDbType.Bit).Value = annualLeave.imported.ToObjectOrDBNull();
                cmd.Parameters.Add("@extraLeaveComment", SqlDbType.NText).Value = annualLeave.extraLeaveComment.ToObjectOrDBNull();
                cmd.Parameters.Add("@notes", SqlDbType.NVarChar).Value = annualLeave.notes.ToObjectOrDBNull();
                cmd.Parameters.Add("@manuallySet", SqlDbType.Int).Value = annualLeave.manuallySet.ToObjectOrDBNull();
                cmd.Parameters.Add("@setByUserID", SqlDbType.BigInt).Value = annualLeave.setByUserID.ToObjectOrDBNull();
                cmd.Parameters.Add("@leavePaidBeforeExpiry", SqlDbType.Float).Value = annualLeave.leavePaidBeforeExpiry.ToObjectOrDBNull();
                // Bound directly as a non-nullable bool, as in the backup insert.
                cmd.Parameters.Add("@carriedLeaveIsModified", SqlDbType.BigInt).Value = annualLeave.carriedLeaveIsModified;

                sqlConn.Open();
                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.None);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("InsertOneAnnualLeave", ex);
            }
            finally
            {
                sqlConn.Close();
            }

            return iReturn;
        }

    #endregion

    /// <summary>
    /// Returns one user's entries whose entryTimeStamp is strictly later than date. Only Id,
    /// EntryStart and EntryEnd are filled; UserId is left unset because the query does not select
    /// it. An empty list means no newer entries.
    /// </summary>
    public static List<CalendarEntryLight> GetNewCalendarEntry(ulong mitarbeiterId, DateTime date)
        {
            List<CalendarEntryLight> CalendarEntryLightList = new List<CalendarEntryLight>();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = sqlConn;
                cmd.CommandText = SQL_SELECT_NEW_CALENDAR_ENTRYS;
                // mitarbeiterId is the user whose entries are read; it is bound as BigInt against
                // CalendarEntry.userID.
                cmd.Parameters.Add("@MITARBEITER_ID", SqlDbType.BigInt).Value = mitarbeiterId;
                cmd.Parameters.Add("@DATE", SqlDbType.DateTime).Value = date;

                sqlConn.Open();
                SqlDataReader oReader;
                oReader = cmd.ExecuteReader();
                if (oReader.HasRows)
                {
                    while (oReader.Read())
                    {
                        CalendarEntryLight obj = new CalendarEntryLight();
                        // A NULL start or end becomes a default DateTime rather than null.
                        obj.Id = oReader["calendarEntryID"].ToULongOrDefault();
                        obj.EntryStart = oReader["entryStart"].ToDateTimeOrDefault();
                        obj.EntryEnd = oReader["entryEnd"].ToDateTimeOrDefault();
                        CalendarEntryLightList.Add(obj);
                    }
                }

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.None);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("GetNewCalendarEntry", ex);
            }
            finally
            {
                sqlConn.Close();
            }

            return CalendarEntryLightList;
        }

        /// <summary>
        /// Loads one calendar entry with its owner and times; returns null when no row has this id.
        /// </summary>
        public static CalendarEntryLight GetCalendarEntry(ulong calendarId)
        {
            // Stays null unless a row is read, which is how callers detect a missing entry.
            CalendarEntryLight CalendarEntry = null;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = sqlConn;
                cmd.CommandText = SQL_SELECT_CALENDAR_ENTRY;
                cmd.Parameters.Add("@CAL_ID", SqlDbType.BigInt).Value = calendarId;

                sqlConn.Open();
                SqlDataReader oReader;
                oReader = cmd.ExecuteReader();
                if (oReader.HasRows)
                {
                    while (oReader.Read())
                    {
                        // A new object is made for each row read, so if several rows matched, the
                        // last one is returned.
                        CalendarEntry = new CalendarEntryLight();
                        // The id is copied from the argument because the query does not select
                        // calendarEntryID.
                        CalendarEntry.Id = calendarId;
                        CalendarEntry.UserId = oReader["userID"].ToULongOrDefault();
                        CalendarEntry.EntryStart = oReader["entryStart"].ToDateTimeOrDefault();
                        CalendarEntry.EntryEnd = oReader["entryEnd"].ToDateTimeOrDefault();
                    }
                }

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.None);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("GetCalendarEntry", ex);
            }
            finally
            {
                sqlConn.Close();
            }

            return CalendarEntry;
        }

        /// <summary>
        /// Lists the calendar entry ids recorded in CalendarEntryChange after date. Each result
        /// holds only that id, which can be passed to GetCalendarEntry to load the user and times.
        /// The same id can occur more than once.
        /// </summary>
        public static List<CalendarEntryChange> GetNewCalendarEntryChange(DateTime date)
        {
            List<CalendarEntryChange> result = new List<CalendarEntryChange>();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = sqlConn;
                cmd.CommandText = SQL_SELECT_NEW_CALENDAR_ENTRY_CHANGE;
                cmd.Parameters.Add("@DATE", SqlDbType.DateTime).Value = date;

                sqlConn.Open();
                SqlDataReader oReader;
                oReader = cmd.ExecuteReader();
                if (oReader.HasRows)
                {
                    while (oReader.Read())
                    {
                        // Only calendarEntryID is read from each change row; a NULL id becomes the
                        // ulong default.
                        CalendarEntryChange calendarEntryChange = new CalendarEntryChange(oReader["calendarEntryID"].ToULongOrDefault());

                        result.Add(calendarEntryChange);
                    }
                }

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.None);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("GetNewCalendarEntryChange", ex);
            }
            finally
            {
                sqlConn.Close();
            }

            return result;

        }
    }

}
