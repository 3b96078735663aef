/*
 * Static data-access helpers for user records in a SQL Server database. They mix direct ADO.NET
 * statements with pass-through calls to SingletoneUM.Instance.am. The direct methods each build
 * their own SqlCommand and SqlConnection from SingletoneDBConnection.Instance.connectionString,
 * run one statement or one reader, and close the connection in finally. Failures are usually
 * logged through AppLogManager and then either wrapped in SystemException or turned into false or
 * 0. Writes that span several rows (type assignments, tree-view settings) share one SqlTransaction
 * on one connection. GetWorktime, GetWorkHoursTime and GetWorkWeeksTime take a user's group
 * memberships from DBCache, pick one winning Schicht per valid group and day, and turn its time
 * pair into a minute total or a sorted list of dated pairs.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Exceptions;
using System.Collections.ObjectModel;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;
using System.Linq;
using EvroLor.CommonDatabase;
using Evrolor.CommonDatabase.Core;
using Evrolor.Common;
using Schicht = Evrolor.Common.Core.Schicht;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.Data;
using EvroLor.AbsenceManagement;
using EvroLor.UserManagement;
using EvroLor.Common.Exceptions;
using Evrolor.Common.Core;
using Datelist = EvroLor.Utils.Datelist;
using User = EvroLor.UserManagement.User;
using OrganisationalUnit = EvroLor.UserManagement.OrganisationalUnit;
using DBCache = EvroLor.CommonDatabase.DBCache;

namespace Evrolor.CommonDatabase
{
    public class MitarbeiterDB : BaseDB
    {
        /// <summary>
        /// Matches on the list name alone. GetDateListIDWithName keeps only the first row the
        /// reader returns. The statement has no ORDER BY, so if several lists share a name, which
        /// ID comes back depends on the order the server happens to return the rows in.
        /// </summary>
        private const string SQL_SELECT_DATELIST_IT_WITH_NAME = "SELECT dateListID FROM DateList WHERE dateListName = @NAME";
        
        /// <summary>
        /// Lists visible, enabled types with ID above 1 that the user has no active assignment for.
        /// EXCEPT also removes duplicate IDs.
        /// </summary>
        public const string SQL_SELECT_MITARBEITER_NICHT_ZUGEORDNETE_TYPEN = "SELECT TimeTableType.timeTableTypeID FROM TimeTableType WHERE TimeTableType.timeTableTypeID > 1 AND TimeTableType.isVisible = 1 AND TimeTableType.isEnabled = 1 EXCEPT SELECT Time_User_Type.typeId FROM Time_User_Type WHERE Time_User_Type.userId = @USR_ID AND Time_User_Type.deleted = 0";
        /// <summary>
        /// Runs once per type inside the transaction of TypenMitarbeiterZuordnen. The statement
        /// itself does not check whether an active row for the same user and type already exists.
        /// The two creator and two modifier values are not added by name in that method; they come
        /// from AddTrackingDataInsert on the same command.
        /// </summary>
        public const string SQL_TYPE_MITARBEITER_ZUORDNEN = "INSERT INTO Time_User_Type (userId, typeId, erstelltUserID, erstelltAm, geaendertUserID, geaendertAm) VALUES (@USR_ID, @TYPE_ID, @ERSTELLT_USER_ID, @ERSTELLT_DATUM, @GEAENDERT_USER_ID, @GEAENDERT_DATUM)";
        /// <summary>
        /// Returns every column, but ErmittleMitarbeiterZugeordneteTypen reads only typeId. Rows
        /// flagged deleted = 1 by SQL_TYPEN_MITARBEITER_ZUORDNUNG_ENTFERNEN are left out, so a type
        /// that was removed and assigned again shows up once per active row.
        /// </summary>
        public const string SQL_SELECT_MITARBEITER_ZUGEORDNETE_TYPEN = "SELECT * FROM Time_User_Type WHERE userId = @USR_ID AND deleted = 0";
        /// <summary>
        /// Assignments are soft-deleted through the flag. Assigning the same type again inserts a
        /// new row rather than reviving this one.
        /// </summary>
        public const string SQL_TYPEN_MITARBEITER_ZUORDNUNG_ENTFERNEN = "UPDATE Time_User_Type SET deleted = 1, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE userId = @USR_ID AND typeId = @TYPE_ID";
        /// <summary>
        /// Returns every stored row for one user and one tree view. SaveTreeViewSetting inserts a
        /// row only for units with a flag set, so a unit missing from the result has no stored
        /// state and the caller decides its default.
        /// </summary>
        public const string SQL_SELECT_USER_TREEVIEWSETTINGS = "SELECT * FROM UserTreeViewSettings WHERE userID = @USR_ID AND treeViewEnum = @TREEVIEW_ENUM";
        public const string SQL_UPDATE_USER_TREEVIEWSETTINGS = "UPDATE UserTreeViewSettings SET IsExpanded = @ISEXPENDED, IsChecked = @ISCHECKED WHERE treeID = @TREE_ID";
        /// <summary>
        /// Removes the row of one unit in one view for one user. SaveTreeViewSetting runs it for
        /// every listed unit before any insert, which makes the later insert a full replacement of
        /// that unit's state.
        /// </summary>
        public const string SQL_DELETE_USER_TREEVIEWSETTINGS_EIN = "DELETE FROM UserTreeViewSettings WHERE userID = @USER_ID AND treeViewEnum = @TREEVIEW_ENUM AND unitID = @UNIT_ID";
        public const string SQL_DELETE_USER_TREEVIEWSETTINGS = "DELETE FROM UserTreeViewSettings WHERE userID = @USER_ID AND treeViewEnum = @TREE_ENUM";
        /// <summary>
        /// Both flags go in as Bit parameters. SaveTreeViewSetting skips the insert when both flags
        /// are false, so a stored row always has at least one of IsExpanded and IsChecked set when
        /// written through that method.
        /// </summary>
        public const string SQL_INSERT_USER_TREEVIEWSETTINGS = "INSERT INTO UserTreeViewSettings (userID, unitID, treeViewEnum, IsExpanded, IsChecked) VALUES (@USER_ID, @UNIT_ID, @TREEVIEW_ENUM, @ISEXPENDED, @ISCHECKED)";
        /// <summary>
        /// Returns users with a password who are visible in both flags and whose entry date has
        /// passed. A retirement date before 1900-01-02 counts as no retirement, just like one still
        /// in the future.
        /// </summary>
        public const string SQL_SELECT_LOGIN_USER = "SELECT userID, surname, firstname FROM [User] WHERE loginPassword IS NOT NULL AND visible = 1 AND appVisible = 1 AND entryDate < GETDATE() AND (retirementDate > GETDATE() OR retirementDate < '1900-1-2')";
        /// <summary>
        /// GetStellvertreterGruppeId unboxes the value as long and then converts it to ulong, so
        /// the column has to be bigint or NULL for that read to work.
        /// </summary>
        public const string SQL_SELECT_STELLVERTRETERGRUPPE_ID = "SELECT StellvertreterGruppe FROM [User] WHERE userID = @USR_ID";
        /// <summary>
        /// UpdateStellvertreterGruppeId passes DBNull.Value when no group is given, so this
        /// statement can also clear the column.
        /// </summary>
        public const string SQL_UPDATE_STELLVERTRETERGRUPPE_ID = "UPDATE [User] SET StellvertreterGruppe = @GRUPPE_ID WHERE userID = @USR_ID";
        public const string SQL_DELETE_ALL_USERSETTINGS = "DELETE FROM UserSetting WHERE setting = @SETING";
        /// <summary>
        /// Selects by calendar entry and field ID together. GetUserDefinedFieldValue walks all
        /// matching rows and keeps the last non-NULL value it reads.
        /// </summary>
        public const string SQL_SELECT_FELDBENUTZERDEFINIERT = "SELECT fieldValue FROM [CalendarEntryUserFieldValue] WHERE calendarEntryID = @CAL_ENTRY_ID AND calendarEntryUserFieldID = @USER_FIELD_ID";
        /// <summary>
        /// Overwrites the entry date without any check. SQL_SELECT_LOGIN_USER compares this column
        /// with GETDATE(), so a future entry date keeps the user out of the login list until that
        /// moment has passed.
        /// </summary>
        public const string SQL_UPDATE_USER_ENTRYDATE = "UPDATE [User] SET entryDate = @ENTRY_DATE WHERE userID = @USR_ID";
        /// <summary>
        /// SQL_SELECT_LOGIN_USER treats a retirement date before 1900-01-02 as no retirement.
        /// Writing such a date through SetUserRetirementDate therefore keeps the user in the login
        /// list.
        /// </summary>
        public const string SQL_UPDATE_USER_RETIREMENT = "UPDATE [User] SET retirementDate = @RETIREMENT_DATE WHERE userID = @USR_ID";
        /// <summary>
        /// Written by SaveObligatorySubstitutesNumber and read back by
        /// GetObligatorySubstitutesNumber through SQL_SELECT_OBLIGATORY_SUBSTITUTES.
        /// </summary>
        public const string SQL_UPDATE_USER_OBLIGATORY_SUBSTITUTES = "UPDATE [User] SET obligatorySubstitutes = @OBLIGATORY_NUMBER WHERE userID = @USR_ID";
        public const string SQL_SELECT_OBLIGATORY_SUBSTITUTES = "SELECT obligatorySubstitutes FROM [User] WHERE userID = @USR_ID";
        /// <summary>
        /// Read only by GetUserProperty1, which converts the raw column value with
        /// ObjectExtensions.ToBoolOrDefault and a default of false.
        /// </summary>
        public const string SQL_SELECT_USERPROPERTY_1 = "SELECT userProperty1 FROM [User] WHERE userID = @USR_ID";

        /// <summary>
        /// Removes only the ONLY_PRIORITY membership rows of the unit. Normal memberships stay.
        /// </summary>
        public const string SQL_DELETE_ONLY_PRIORITY = "DELETE FROM OrganisationalUnit_has_User WHERE organisationalUnitID = @UNIT_ID AND unitUserTypeID = 'ONLY_PRIORITY'";

        /// <summary>
        /// The {0} slot takes a column name chosen in code, not a parameter.
        /// </summary>
        public const string SQL_UPDATE_USER_DEFAULTDEPUTY = "UPDATE [User] SET {0} = @DEFAULTDEPUTY WHERE userID = @USR_ID";
        /// <summary>
        /// Used by RemoveFalshDaten. IsYearExist and SetZusatzurlaub work on the same VacationLimit
        /// table, but always per user and year.
        /// </summary>
        public const string SQL_REMOVE_FALSH_DATEN = "DELETE FROM VacationLimit WHERE vacationYear = @YEAR";
        public const string SQL_UPDATE_USER_SID = "UPDATE [User] SET ntsid = @SID WHERE userID = @USR_ID";

        public const string SQL_UPDATE_USER_ONE_PROPERTY = "UPDATE [User] SET {0} = @VALUE_NAME WHERE userID = @USR_ID";

        /// <summary>
        /// Fixed to the first deputy column. The overload UpdateDefaultDeputy(ulong, int, ulong?)
        /// can address columns 1 to 5 and can also write NULL.
        /// </summary>
        public const string SQL_UPDATE_USER_DEFAULT_DEPUTY = "UPDATE [User] SET defaultDeputyID = @DEPUTYID WHERE userID = @USR_ID";
        /// <summary>
        /// Matches any unit in which the user holds the given level. IsLeaderOrAssistent only needs
        /// to know whether at least one such row exists.
        /// </summary>
        private const string SELECT_UNIT_LEADER_OR_ASSISTENT = "SELECT organisationalUnitID FROM OrganisationalUnit_has_User WHERE userID = @USER_ID AND unitUserLevelID = @UNIT_USER_LEVEL";

        /// <summary>
        /// Sets visible back to 1 and changes nothing else. Memberships, settings and dates of the
        /// user stay as they were, and GetAllUsersFromSQL then reports IsDeleted = false for the
        /// user.
        /// </summary>
        public const string SQL_UPDATE_RESTORE_DELETED_USER = "UPDATE [User] SET visible = 1 WHERE userID = @USR_ID";

        /// <summary>
        /// Two statements in one batch. The INSERT produces no result set, so ExecuteScalar in
        /// AddEmtyUser gets the first value of the SELECT. SCOPE_IDENTITY() returns the identity
        /// created in this scope, so it is the new userID even if triggers insert into other
        /// tables.
        /// </summary>
        private const string SQL_INSERT_EMTY_USER = "INSERT INTO [User] (surname, firstname) VALUES (@SUR_NAME, @FIRST_NAME);SELECT SCOPE_IDENTITY()";

        /// <summary>
        /// Only the user ID is a parameter. Unit, level, type and priority are fixed in the text,
        /// so every call creates the same default membership.
        /// </summary>
        private const string SQL_INSERT_DEFAULT_USER_ORGUNIT = "INSERT INTO [OrganisationalUnit_has_User] (organisationalUnitID, userID, unitUserLevelID, unitUserTypeID, priority) VALUES (0, @USER_ID, 0, 'NORMAL', 0)";

        /// <summary>
        /// Removes only the user's date lists whose type is HOLIDAY. Other list types assigned to
        /// the user stay.
        /// </summary>
        public const string SQL_DELETE_USER_HOLIDAY_LIST = "DELETE FROM User_Has_DateList WHERE userID = @USER_ID AND dateListID IN (SELECT dateListID FROM DateList WHERE dateListTypeID IN (SELECT dateListTypeID FROM DateListType WHERE dateListType = 'HOLIDAY'))";

        /// <summary>
        /// Lists deleted users too, because there is no filter on visible. GetAllUsersFromSQL turns
        /// visible = 0 into IsDeleted = true.
        /// </summary>
        public const string SQL_SELECT_ALL_USERS_FROM_SQL = "SELECT userID, surname, firstname, visible FROM [User] order by surname";

        /// <summary>
        /// Only NORMAL memberships. Rows of type ONLY_PRIORITY, which DeleteOnlyPriority removes,
        /// are not part of this result.
        /// </summary>
        private const string SELECT_UNIT_USER_NORMAL = "SELECT organisationalUnitID, userID FROM OrganisationalUnit_has_User WHERE unitUserTypeID = 'NORMAL'";
        /// <summary>
        /// Returns every membership row of the user, whatever its type.
        /// FixErrorInOrganisationalUnit_has_User overwrites its locals row by row and so keeps the
        /// values of the last row read.
        /// </summary>
        private const string SELECT_UNIT_FOR_ONE_USER = "SELECT * FROM OrganisationalUnit_has_User WHERE userID = @USER_ID";
        /// <summary>
        /// The type is written as NORMAL; unit, level and priority come from parameters.
        /// FixErrorInOrganisationalUnit_has_User sends the level as TinyInt.
        /// </summary>
        private const string FIX_ERROR_FOR_ONE_USER = "INSERT INTO [OrganisationalUnit_has_User] (organisationalUnitID, userID, unitUserLevelID, unitUserTypeID, priority) VALUES ( @UNIT_ID, @USER_ID, @LEVEL, 'NORMAL', @PRIORITY)";
        
        /// <summary>
        /// The three calendar statements differ only in the flag column they return.
        /// GetCalendarStatus reads back the column that matches the statement it picked. Ordering
        /// by userID makes the result list ascend by user ID.
        /// </summary>
        public const string SQL_SELECT_ALL_PERSONAL_CALENDARL = "SELECT userID, exchangeSyncOwnInPersonal FROM [User] WHERE visible = 1  order by userID";
        public const string SQL_SELECT_ALL_IN_PUBLIC_CALENDARL = "SELECT userID, exchangeSyncOwnInPublic FROM [User] WHERE visible = 1 order by userID";
        public const string SQL_SELECT_ALL_OF_TEAM_LEADER_CALENDARL = "SELECT userID, exchangeSyncMembersInPersonal FROM [User] WHERE visible = 1 order by userID";
        /// <summary>
        /// Read by GetISOCardId through ObjectExtensions.ToLongOrDefault. Writing goes through
        /// SaveISOCardId on SingletoneUM.Instance.am, not through a statement in this class.
        /// </summary>
        public const string SQL_SELECT_ISO_CARD_ID = "SELECT isoCardId FROM [User] WHERE userID = @USR_ID";

        /// <summary>
        /// Changes only the zusatzurlaub column of the matching row. The other VacationLimit
        /// columns of that user and year keep their values.
        /// </summary>
        public const string SQL_UPDATE_USER_ZUSATZURLAUB = "UPDATE [VacationLimit] SET zusatzurlaub = @ZUSATZURLAUB WHERE userID = @USR_ID AND vacationYear = @YEAR";

        /// <summary>
        /// Has no WHERE clause, so every row of TimeShadowUeberstunden gets needRecalculation = 1.
        /// </summary>
        public const string SQL_UPDATE_NEED_RECALULATION_ALL = "UPDATE TimeShadowUeberstunden SET needRecalculation = 1";

        /// <summary>
        /// Flags every TimeShadowUeberstunden row through SQL_UPDATE_NEED_RECALULATION_ALL on its
        /// own connection. It takes no input and returns nothing.
        /// </summary>
        public static void SetNeedRecalculation()
        {
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SQL_UPDATE_NEED_RECALULATION_ALL;
                sqlConnection.Open();
                sqlCommand.ExecuteNonQuery();
            }
            catch
            {
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        /// <summary>
        /// Returns one entry per visible user, ordered by userID, with the sync flag that matches
        /// calendarTyp. An enum value not handled here leaves CommandText empty, and ExecuteReader
        /// then throws, which is wrapped in SystemException.
        /// </summary>
        public static List<SyncStatusOfUser> GetCalendarStatus(CalendarTyp calendarTyp)
        {
            List<SyncStatusOfUser> list = new List<SyncStatusOfUser>();
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {

                sqlCommand.Connection = sqlConnection;
                // CommandText has to be set before ExecuteReader. The same switch on calendarTyp
                // runs again for each row further down, so that the column name read matches the
                // statement chosen here.
                switch (calendarTyp)
                {
                    case CalendarTyp.Personal:
                        {
                            sqlCommand.CommandText = SQL_SELECT_ALL_PERSONAL_CALENDARL;
                            break;
                        }
                    case CalendarTyp.Public:
                        {
                            sqlCommand.CommandText = SQL_SELECT_ALL_IN_PUBLIC_CALENDARL;
                            break;
                        }
                    case CalendarTyp.FromTeamleaders:
                        {
                            sqlCommand.CommandText = SQL_SELECT_ALL_OF_TEAM_LEADER_CALENDARL;
                            break;
                        }
                }
                sqlConnection.Open();
                // The reader is not closed explicitly. Closing the connection in finally also ends
                // it, so the sequence read then close stays within one connection.
                SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                if (sqlDataReader.HasRows)
                {
                    while (sqlDataReader.Read())
                    {
                        SyncStatusOfUser s = new SyncStatusOfUser();
                        // userID is bigint, so it is unboxed as long first and then converted to
                        // ulong. Unboxing straight to ulong would throw.
                        s.UserId = (ulong)(long)sqlDataReader["userID"];
                        // This switch must pick the same column as the query switch above. A
                        // column the chosen query does not return would make the indexer throw
                        // IndexOutOfRangeException, and the whole list would be lost to
                        // SystemException.
                        switch (calendarTyp)
                        {
                            case CalendarTyp.Personal:
                                {
                                    // The direct (bool) cast needs a non-NULL bit value. A NULL
                                    // flag makes the cast throw InvalidCastException, which ends
                                    // the read and discards the rows collected so far.
                                    s.IsChecked = (bool)sqlDataReader["exchangeSyncOwnInPersonal"];
                                    break;
                                }
                            case CalendarTyp.Public:
                                {
                                    s.IsChecked = (bool)sqlDataReader["exchangeSyncOwnInPublic"];
                                    break;
                                }
                            case CalendarTyp.FromTeamleaders:
                                {
                                    s.IsChecked = (bool)sqlDataReader["exchangeSyncMembersInPersonal"];
                                    break;
                                }
                        }
                        list.Add(s);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in open, read or cast is logged and then rethrown wrapped in
                // SystemException, and the partly filled list is dropped.
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("GetPersonalCalendarStatus", e);
            }
            finally
            {
                sqlConnection.Close();
            }
            return list;
        }

        /// <summary>
        /// Re-inserts an OrganisationalUnit_has_User row of type NORMAL for the user. Unit, level
        /// and priority come from the last row the reader returned, and the existing row's type is
        /// read but not reused. With no rows the insert uses unit 0, level 0 and priority 0.
        /// </summary>
        public static void FixErrorInOrganisationalUnit_has_User(long userId)
        {
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SELECT_UNIT_FOR_ONE_USER;
                sqlCommand.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = userId;
                sqlConnection.Open();
                SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                // Start values used when the user has no membership row at all: unit 0, level 0
                // and priority 0. These match the default membership written by
                // SQL_INSERT_DEFAULT_USER_ORGUNIT.
                int unitID = 0;
                int level = 0;
                string type = null;
                int priority = 0;
                if (sqlDataReader.HasRows)
                {
                    while (sqlDataReader.Read())
                    {
                        // Each row overwrites the previous values, so after the loop they hold the
                        // last row read. For example, rows (unit 4, level 1, priority 2) and then
                        // (unit 7, level 0, priority 0) lead to an insert for unit 7, level 0,
                        // priority 0.
                        unitID = (int)sqlDataReader["organisationalUnitID"];
                        // The column is tinyint, so it must be unboxed as byte before widening. A
                        // direct (int) cast of the boxed value would throw.
                        level = (int)((byte)sqlDataReader["unitUserLevelID"]);
                        type = (string)sqlDataReader["unitUserTypeID"];
                        priority = (int)sqlDataReader["priority"];
                    }
                }
                // The reader has to be closed before the same connection runs the insert. Without
                // MARS, a second command on a connection with an open reader throws.
                sqlDataReader.Close();
                sqlCommand.CommandText = FIX_ERROR_FOR_ONE_USER;
                // The command object is reused for the insert. Clearing its parameters first keeps
                // @USER_ID from being sent twice, which would declare the same variable twice in
                // the batch the server runs.
                sqlCommand.Parameters.Clear();
                sqlCommand.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = userId;
                sqlCommand.Parameters.Add("@UNIT_ID", SqlDbType.Int).Value = unitID;
                // The level was widened from tinyint to int while reading and is narrowed back to
                // byte here to match the TinyInt parameter. Values read from a tinyint column
                // always fit.
                sqlCommand.Parameters.Add("@LEVEL", SqlDbType.TinyInt).Value = (byte)level;
                sqlCommand.Parameters.Add("@PRIORITY", SqlDbType.Int).Value = priority;
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FixErrorInOrganisationalUnit_has_User", e);
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        /// <summary>
        /// Returns one pair per NORMAL membership, as (userID, unit ID). A user with several units
        /// appears once per unit.
        /// </summary>
        public static List<KeyValuePair<long, int>> GetAllUserHasUnitFromSQL()
        {
            List<KeyValuePair<long, int>> ret = new List<KeyValuePair<long, int>>();
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SELECT_UNIT_USER_NORMAL;
                sqlConnection.Open();
                SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                if (sqlDataReader.HasRows)
                {
                    while (sqlDataReader.Read())
                    {
                        // userID is unboxed as long and kept as long here, while other readers in
                        // this class go on to ulong. organisationalUnitID is unboxed as int, so
                        // the column has to be int.
                        long userId = (long)sqlDataReader["userID"];
                        int unitId = (int)sqlDataReader["organisationalUnitID"];

                        // The user is the key and the unit the value. A user with two NORMAL
                        // memberships produces two pairs with the same key, so turning this list
                        // into a dictionary keyed by user would throw ArgumentException.
                        ret.Add(new KeyValuePair<long, int>(userId, unitId));
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("GetAllUserHasUnitFromSQL", e);
            }
            finally
            {
                sqlConnection.Close();
            }
            return ret;
        }
		
        /// <summary>
        /// Reads every [User] row ordered by surname, visible or not, and maps each one to a
        /// Zeiterfassung User whose IsDeleted is the inverse of visible. surname and firstname are
        /// cast straight to string, so a row with a NULL name throws InvalidCastException and the
        /// whole call ends in SystemException.
        /// </summary>
        public static List<Evrolor.Zeiterfassung.Data.User> GetAllUsersFromSQL()
        {

            List<Evrolor.Zeiterfassung.Data.User> ret = new List<Evrolor.Zeiterfassung.Data.User>();
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SQL_SELECT_ALL_USERS_FROM_SQL;
                sqlConnection.Open();
                SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                if (sqlDataReader.HasRows)
                {
                    while (sqlDataReader.Read())
                    {
                        ulong userId = (ulong)(long)sqlDataReader["userID"];
                        string surname = (string)sqlDataReader["surname"];
                        string firstname = (string)sqlDataReader["firstname"];

                        Evrolor.Zeiterfassung.Data.User user = new Evrolor.Zeiterfassung.Data.User(userId, surname, firstname);
                        user.IsDeleted = !(bool)sqlDataReader["visible"];
                        ret.Add(user);
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("GetAllUsersFromSQL", e);
            }
            finally
            {
                sqlConnection.Close();
            }
            return ret;
        }

        /// <summary>
        /// Returns true as soon as one membership of the user has the given level.
        /// </summary>
        public static bool IsLeaderOrAssistent(ulong userId, int unitUserLevel)
        {
            bool ret = false;
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SELECT_UNIT_LEADER_OR_ASSISTENT;
                sqlCommand.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = userId;
                // The level travels as a TinyInt parameter, so unitUserLevel must fit in 0 to 255.
                // A value outside that range fails when the command is executed, and the failure
                // is wrapped in SystemException.
                sqlCommand.Parameters.Add("@UNIT_USER_LEVEL", SqlDbType.TinyInt).Value = unitUserLevel;
                sqlConnection.Open();
                SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                if (sqlDataReader.HasRows)
                {
                    while (sqlDataReader.Read())
                    {
                        // The first row is enough. The loop body sets the result and leaves at
                        // once, which makes this an existence test on the membership table.
                        ret = true;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb_IstMitarbeiterAbteilungsleiter", e);
            }
            finally
            {
                sqlConnection.Close();
            }
            return ret;
        }

        /// <summary>
        /// Returns the first matching list ID, or null when no list has that name.
        /// </summary>
        public static int? GetDateListIDWithName(string dateListName)
        {
            int? ret = null;

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SQL_SELECT_DATELIST_IT_WITH_NAME;
                // The name is sent as NVarChar with no explicit size, so the parameter size
                // follows the length of the value given.
                sqlCommand.Parameters.Add("@NAME", SqlDbType.NVarChar).Value = dateListName;
                sqlConnection.Open();
                SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                if (sqlDataReader.HasRows)
                {
                    while (sqlDataReader.Read())
                    {
                        // dateListID is unboxed as int, so the column has to be int. The break
                        // keeps only the first row when several lists share the name.
                        ret = (int)sqlDataReader["dateListID"];
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbGetDateListIDWithName", e);
            }
            finally
            {
                sqlConnection.Close();
            }
            return ret;
        }

        /// <summary>
        /// Inserts a [User] row with names only and returns the new ID, or 0 if the insert fails.
        /// </summary>
        public static ulong AddEmtyUser(string surname, string firstname)
        {
            ulong id = 0;

            // The using block disposes the connection even on the early return inside catch, and
            // the finally closes it as well.
            using (SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString))
            {
                try
                {
                    SqlCommand sqlCommand = new SqlCommand()
                    {
                        CommandTimeout = SQL_COMMAND_TIME_OUT,
                        Connection = sqlConnection,
                        CommandText = SQL_INSERT_EMTY_USER,
                    };

                    sqlCommand.Parameters.Add("@SUR_NAME", SqlDbType.NVarChar).Value = surname;
                    sqlCommand.Parameters.Add("@FIRST_NAME", SqlDbType.NVarChar).Value = firstname;

                    sqlConnection.Open();
                    // ExecuteScalar returns the first column of the first row of the first result
                    // set. With the INSERT;SELECT batch that value is the SCOPE_IDENTITY() result.
                    object tmp = sqlCommand.ExecuteScalar();
                    // DBNull would mean SCOPE_IDENTITY() found no identity in this scope. id then
                    // stays 0, the same value the catch returns on failure, so callers treat 0 as
                    // "no user created".
                    if (tmp != DBNull.Value)
                    {
                        // SCOPE_IDENTITY() comes back as decimal, which is why the value goes
                        // through Convert.ToInt64 rather than a cast.
                        id = (ulong)Convert.ToInt64(tmp);
                    }
                }
                catch (Exception e)
                {
                    AppLogManager.Error(e, LogAppModul.Undefined);
                    // A failure is only logged. The caller sees 0 and no exception, so any
                    // follow-up such as SetDefaultUserOrganisationalUnit has to test for 0 first.
                    return 0;
                }
                finally
                {
                    sqlConnection.Close();
                }
            }
            return id;
        }

        /// <summary>
        /// Dispatches one column update on [User] by data type. The column name is the enum
        /// member's name. Returns false on any failure, including a bad cast of propertyValue, and
        /// never throws.
        /// </summary>
        public static bool UpdateUserProperty(ulong userId, DataTyp dataTyp, UserPropertyEnum propertyName, object propertyValue)
        {
            // Taken before the dispatch. Both log lines report the elapsed milliseconds of this
            // call, next to the milliseconds since AppLogManager.timeSTamp.
            DateTime start = DateTime.Now;
            try
            {
                bool dbNull = false;

                // DBNull is honoured only for the String and UlongUserId types. For DateTime, Bool
                // and Integer the cast that follows throws, and the method returns false.
                if (propertyValue == DBNull.Value)
                {
                    dbNull = true;
                }

                // A DataTyp value with no case here falls through the switch without any update.
                // The success line is still written and the method returns true.
                switch (dataTyp)
                {
                    case DataTyp.String:
                        // A blank sapNumber is stored as NULL rather than as an empty string.
                        if(!dbNull && propertyName == UserPropertyEnum.sapNumber && string.IsNullOrWhiteSpace((string)propertyValue))
                        {
                            dbNull = true;
                        }
                        // propertyName.ToString() yields the enum member name, which becomes the
                        // column name. A member whose name matches no [User] column makes the
                        // server reject the statement, and the method returns false.
                        UpdateUserOneStringProperty(userId, propertyName.ToString(), propertyValue, dbNull);
                        break;

                    case DataTyp.DateTime:
                        // Unboxing to DateTime needs a boxed DateTime. A DateTime? that holds a
                        // value boxes to DateTime and works; a null one boxes to null and throws
                        // NullReferenceException, which is caught below.
                        UpdateUserOneDateTimeProperty(userId, propertyName.ToString(), (DateTime)propertyValue);
                        break;

                    case DataTyp.Bool:
                        UpdateUserOneBoolProperty(userId, propertyName.ToString(), (bool)propertyValue);
                        break;

                    case DataTyp.Integer:
                        // The unboxing needs exactly a boxed int. A boxed long, short or decimal
                        // throws InvalidCastException even when the number would fit, and the
                        // method returns false.
                        UpdateUserOneIntegerProperty(userId, propertyName.ToString(), (int)propertyValue);
                        break;

                    case DataTyp.UlongUserId:
                        UpdateUserOneUlongProperty(userId, propertyName.ToString(), propertyValue, dbNull);
                        break;
                }

                // Only the success path logs at Extended level here. The message carries userId,
                // property, value and type, so a record of every single-column save can be traced
                // in the log.
                AppLogManager.Extended($"SaveUser().UpdateUserProperty(): userId={userId}, propertyName={propertyName}, propertyValue={propertyValue}, DataTyp={dataTyp}" + 
                    $", dauert {Math.Round((DateTime.Now - start).TotalMilliseconds)} / {Math.Round((DateTime.Now - AppLogManager.timeSTamp).TotalMilliseconds)}", LogAppModul.Undefined);
            }
            catch (Exception e)
            {
                string e2 = $"ERROR:UpdateUserProperty(): userId={userId}, propertyName={propertyName}, propertyValue={propertyValue}, DataTyp={dataTyp}";
                e2 += $", dauert {Math.Round((DateTime.Now - start).TotalMilliseconds)} / {Math.Round((DateTime.Now - AppLogManager.timeSTamp).TotalMilliseconds)}";
                // Extended returns false when extended logging does not write the message. The
                // failure is then written at error level instead, so it is logged either way.
                if(!AppLogManager.Extended(e2, LogAppModul.Undefined))
                {
                    e2 = $"ERROR:UpdateUserProperty(): userId={userId}, propertyName={propertyName}, propertyValue={propertyValue}, DataTyp={dataTyp}";
                    AppLogManager.Error(e, e2, LogAppModul.Undefined);
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the first default-deputy column through a fixed statement. Unlike the int
        /// overload, it returns false instead of throwing, and it cannot write NULL. The ulong goes
        /// into a BigInt parameter, so IDs must stay within the long range.
        /// </summary>
        public static bool UpdateDefaultDeputy(ulong userId, ulong deputy)
        {
            DateTime start = DateTime.Now;
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SQL_UPDATE_USER_DEFAULT_DEPUTY;
                sqlCommand.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = userId;
                sqlCommand.Parameters.Add("@DEPUTYID", SqlDbType.BigInt).Value = deputy;
                sqlConnection.Open();
                sqlCommand.ExecuteNonQuery();

                AppLogManager.Extended($"SaveUser().UpdateDefaultDeputy(Alt Methode): userId={userId}, propertyName=defaultDeputyID, propertyValue={deputy}"
                                    + $", dauert {Math.Round((DateTime.Now - start).TotalMilliseconds)} / {Math.Round((DateTime.Now - AppLogManager.timeSTamp).TotalMilliseconds)}"
                                                                , LogAppModul.Undefined);
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, $"ERROR: UpdateDefaultDeputy(), userId={userId}, propertyName=defaultDeputyID, propertyValue={deputy}", LogAppModul.Undefined);
                return false;        
            }
            finally
            {
                sqlConnection.Close();
            }

            return true;
        }

        /// <summary>
        /// Writes one nvarchar column of one [User] row. isDBNull decides between NULL and a string
        /// cast of propertyValue. A value that is not a string throws InvalidCastException, which
        /// the catch passes on to UpdateUserProperty, where it becomes a false result.
        /// </summary>
        public static void UpdateUserOneStringProperty(ulong userId, string propertyName, object propertyValue, bool isDBNull)
        {

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                // QuoteIdentifier brackets the column name before it is formatted into the
                // statement. Only the value goes through a parameter.
                string query = string.Format(SQL_UPDATE_USER_ONE_PROPERTY, new SqlCommandBuilder().QuoteIdentifier(propertyName));
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = query;
                sqlCommand.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = userId;
                if(isDBNull)
                {
                    sqlCommand.Parameters.Add("@VALUE_NAME", SqlDbType.NVarChar).Value = DBNull.Value;
                }
                else
                {
                    // NVarChar without an explicit size: the parameter takes the length of the
                    // string, so the column's own maximum length is the limit the server applies.
                    sqlCommand.Parameters.Add("@VALUE_NAME", SqlDbType.NVarChar).Value = (string)propertyValue;
                }

                sqlConnection.Open();
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        /// <summary>
        /// Writes one column through a SQL DateTime parameter. That type starts at 1753-01-01, so a
        /// default(DateTime) fails with a SqlDateTime overflow before the statement reaches the
        /// server.
        /// </summary>
        public static void UpdateUserOneDateTimeProperty(ulong userId, string propertyName, DateTime propertyValue)
        {

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                string query = string.Format(SQL_UPDATE_USER_ONE_PROPERTY, new SqlCommandBuilder().QuoteIdentifier(propertyName));
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = query;
                sqlCommand.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = userId;
                // SQL DateTime keeps time to about 3.33 ms, so the stored value can differ from
                // propertyValue in its last milliseconds.
                sqlCommand.Parameters.Add("@VALUE_NAME", SqlDbType.DateTime).Value = propertyValue;

                sqlConnection.Open();
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        /// <summary>
        /// Writes one column through a Bit parameter: true is stored as 1 and false as 0.
        /// </summary>
        public static void UpdateUserOneBoolProperty(ulong userId, string propertyName, bool propertyValue)
        {

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                string query = string.Format(SQL_UPDATE_USER_ONE_PROPERTY, new SqlCommandBuilder().QuoteIdentifier(propertyName));
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = query;
                sqlCommand.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = userId;
                sqlCommand.Parameters.Add("@VALUE_NAME", SqlDbType.Bit).Value = propertyValue;

                sqlConnection.Open();
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                sqlConnection.Close();
            }
        }
        /// <summary>
        /// Writes one column through an Int parameter. The column name is quoted the same way as in
        /// the other single-property writers.
        /// </summary>
        public static void UpdateUserOneIntegerProperty(ulong userId, string propertyName, int propertyValue)
        {

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                string query = string.Format(SQL_UPDATE_USER_ONE_PROPERTY, new SqlCommandBuilder().QuoteIdentifier(propertyName));
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = query;
                sqlCommand.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = userId;
                sqlCommand.Parameters.Add("@VALUE_NAME", SqlDbType.Int).Value = propertyValue;

                sqlConnection.Open();
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        /// <summary>
        /// Writes one user-ID style column through a BigInt parameter. With isDBNull set, NULL is
        /// written and propertyValue is not read.
        /// </summary>
        public static void UpdateUserOneUlongProperty(ulong userId, string propertyName, object propertyValue, bool isDBNull)
        {

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                string query = string.Format(SQL_UPDATE_USER_ONE_PROPERTY, new SqlCommandBuilder().QuoteIdentifier(propertyName));
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = query;
                sqlCommand.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = userId;
                if (isDBNull)
                {
                    sqlCommand.Parameters.Add("@VALUE_NAME", SqlDbType.BigInt).Value = DBNull.Value;
                }
                else
                {
                    // propertyValue must be a boxed ulong. Any other boxed type throws on this
                    // unboxing.
                    sqlCommand.Parameters.Add("@VALUE_NAME", SqlDbType.BigInt).Value = (ulong)propertyValue;
                }

                sqlConnection.Open();
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        /// <summary>
        /// Stores the SID of a user encrypted with Cryptor.Encrypt. Database errors are logged and
        /// not passed on, so the caller gets no signal whether the row changed.
        /// </summary>
        public static void UpdateUserSid(ulong userId, string newSid)
         {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection con = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            // Encrypt runs before the try block. An exception from it reaches the caller directly,
            // unlike the database errors below, which are only logged.
            string sSid = new Cryptor().Encrypt(newSid);

            try
            {
                cmd.Connection = con;
                cmd.CommandText = SQL_UPDATE_USER_SID;
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = userId;
                cmd.Parameters.Add("@SID", SqlDbType.VarChar).Value = sSid;
                con.Open();
                cmd.ExecuteNonQuery();
            }
            catch(Exception e)
            {
                AppLogManager.Error(e, "MitarbeiterDB.UpdateUserSid() error", LogAppModul.Undefined);
            }
            finally
            {
                con.Close();
            }
         }

        /// <summary>
        /// Builds the list from visible users, invisible users or both, depending on the flags.
        /// With neither flag set, the list is empty.
        /// </summary>
        public static List<Mitarbeiter> SucheMitarbeiter(MitarbeiterSuche suchkriterien)
        {
            List<Mitarbeiter> ret = new List<Mitarbeiter>();

            try
            {
                List<AbsenceUser> liste = new List<AbsenceUser>();

                // aktiv and passiv are independent flags. With both set, the visible list comes
                // first and the invisible list follows.
                if (suchkriterien.aktiv)
                {
                    List<AbsenceUser> liste2 = SingletoneUM.Instance.am.GetUserList((int)LoginUserVisibility.VISIBLE, 0);
                    liste.AddRange(liste2);
                }

                // The two lists are joined without removing duplicates. A user present in both
                // would appear twice in the result.
                if (suchkriterien.passiv)
                {
                    List<AbsenceUser> liste2 = SingletoneUM.Instance.am.GetUserList((int)LoginUserVisibility.INVISIBLE, 0);
                    liste.AddRange(liste2);
                }

                int counter = 0;
                foreach (AbsenceUser aU in liste)
                {
                    counter++;
                    // Each user costs six GetUserSettings calls: client version, ZE version, two
                    // login timestamps, IP address and host name. The run time of the search
                    // therefore grows with the number of users times six lookups.
                    Mitarbeiter m = new Mitarbeiter(AbsenceManagementConversions.ToZeiterfassungUser(aU));

                    m.clientVersion = GetUserSettings(m.ID, UserSettingsEnum.ClientVersion);
                    m.ZEVersion = GetUserSettings(m.ID, UserSettingsEnum.ZEVersion);

                    // Two login timestamps are stored as settings. The later one is shown,
                    // formatted with "G" in the current culture. Values that do not parse are
                    // ignored, and if neither parses the field is empty.
                    bool hasDate1 = DateTime.TryParse(GetUserSettings(m.ID, UserSettingsEnum.LastLogIn), out DateTime lastLogIn1);
                    bool hasDate2 = DateTime.TryParse(GetUserSettings(m.ID, UserSettingsEnum.LastLogInSE), out DateTime lastLogIn2);
                    if (hasDate1 && hasDate2)
                    {
                        if (lastLogIn1 > lastLogIn2)
                        {
                            m.lastLogIn = lastLogIn1.ToString("G");
                        }
                        else
                        {
                            m.lastLogIn = lastLogIn2.ToString("G");
                        }
                    }
                    else if(hasDate1)
                    {
                        m.lastLogIn = lastLogIn1.ToString("G");
                    }
                    else if(hasDate2)
                    {
                        m.lastLogIn = lastLogIn2.ToString("G");
                    }
                    else
                    {
                        m.lastLogIn = "";
                    }
                    // Both values are taken as returned by GetUserSettings. No parsing or
                    // empty-string fallback is applied, unlike the login timestamp above.
                    m.lastIP = GetUserSettings(m.ID, UserSettingsEnum.LastIP);
                    m.lastHostName = GetUserSettings(m.ID, UserSettingsEnum.LastComputername);

                    ret.Add(m);
                }
            }
            catch(Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbMitarbeiterSearch", e);
            }

            return ret;
        }

        /// <summary>
        /// Looks up one user through SingletoneUM.Instance.am.GetUser and converts it with
        /// ToZeiterfassungUser. Any exception from the lookup or the conversion is logged and
        /// rethrown as SystemException with the key FehlerDbMitarbeiterGet.
        /// </summary>
        public static Mitarbeiter SucheMitarbeiter(ulong mitarbeiterId)
        {
            Mitarbeiter ret = null;

            try
            {
                ret = new Mitarbeiter(AbsenceManagementConversions.ToZeiterfassungUser(SingletoneUM.Instance.am.GetUser(mitarbeiterId)));
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbMitarbeiterGet", e);
            }

            return ret;
        }

        /// <summary>
        /// Processes the users one by one. A user whose fields or directory account cannot be
        /// resolved is logged and skipped. A failure further on aborts the whole loop, and users
        /// already written stay written.
        /// </summary>
        public static void AktualisiereMitarbeiterdaten(List<MitarbeiterImEx> mitarbeiterliste)
        {
            try
            {
                // Processes entries in list order. A failure in the outer part, such as a missing
                // password, stops the loop, so later entries are not updated at all.
                foreach (MitarbeiterImEx m in mitarbeiterliste)
                {
                    // A new AbsenceUser is built for each entry. Only ID, names, personal number,
                    // email and NTSID are set; every other property keeps the value of a freshly
                    // constructed object when SetUser saves it.
                    AbsenceUser a = new AbsenceUser();


                    try
                    {
                        a.ID = m.ID;
                        a.SurName = m.SurName;
                        a.FirstName = m.FirstName;
                        a.PersonalNumber = m.PersonalNumber;
                        a.Email = m.Email;
                    
                        // NTAccount.Translate throws IdentityNotMappedException when the domain
                        // account does not exist, which leads to the skip above.
                        SecurityIdentifier userSID = GetSIDFromDomainAndUserName(m.ADDomain, m.ADUser);
                        a.NTSID = userSID.Value;
                    }
                    catch(Exception e)
                    {
                        AppLogManager.Error(e, LogAppModul.Undefined);
                        continue;
                    }

                    // The stored password is read and passed back so that SetUser keeps it. If no
                    // password is stored, GetUserPassword throws UnknownUserException and the loop
                    // ends.
                    string password = MitarbeiterDB.GetUserPassword(m.ID);

                    // The password read just before is handed back unchanged. Its return value,
                    // the saved user ID, is not used.
                    MitarbeiterDB.SetUser(a, password);

                    // The personnel number is also written as user attribute 5 after the user
                    // record has been saved.
                    UserAttribute attr = new UserAttribute(5, "Personalnummer", "Personalnummer", a.PersonalNumber);
                    SingletoneUM.Instance.am.SetUserAttribute(a, attr);

                    AppLogManager.Info(m.SurName + " " + m.FirstName + " wurde erfolgreich aktualisiert.", LogAppModul.Undefined);
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbAktualisiereMitarbeiterdaten", e);
            }
        }

        /// <summary>
        /// Looks up an account in the current domain by identity string and returns its Sid.
        /// FindByIdentity returns null when nothing matches, and reading Sid then throws
        /// NullReferenceException.
        /// </summary>
        private static SecurityIdentifier GetSIDFromUserName(string User)
        {
            PrincipalContext principalContext = new PrincipalContext(ContextType.Domain);
            var objUserPrincipal = UserPrincipal.FindByIdentity(principalContext, User);
            return objUserPrincipal.Sid;
        }
		
        /// <summary>
        /// Converts a domain and account name pair into a SecurityIdentifier through
        /// NTAccount.Translate. An unknown account throws IdentityNotMappedException, and
        /// AktualisiereMitarbeiterdaten catches that to skip the entry.
        /// </summary>
        public static SecurityIdentifier GetSIDFromDomainAndUserName(string Domain, string User)
        {
            var f = new NTAccount(Domain, User);
            Type t = typeof(System.Security.Principal.SecurityIdentifier);

            // Translate returns an IdentityReference. Because the target type passed is
            // SecurityIdentifier, the cast back to that type always holds.
            return (SecurityIdentifier)f.Translate(t);
        }
		

        /// <summary>
        /// With fromSQL set, the cached entry is removed first, so the following GetUser reads the
        /// user fresh.
        /// </summary>
        public static Evrolor.Zeiterfassung.Data.Mitarbeiter GetMitarbeiter(ulong mitarbeiterId, bool fromSQL = false)
        {
            if (fromSQL)
            {
                AbsenceUserManagerStatic.RemoveItem(mitarbeiterId);
            }
            // The AbsenceUser goes straight into the Mitarbeiter constructor here, without the
            // ToZeiterfassungUser step that SucheMitarbeiter and ErmittleMitarbeiter use.
            return new Mitarbeiter(SingletoneUM.Instance.am.GetUser(mitarbeiterId));
        }

        /// <summary>
        /// Returns only visible users. Each is converted as in SucheMitarbeiter, and the source
        /// AbsenceUser is kept in AbsUser so callers can still use the original object.
        /// </summary>
        public static List<Mitarbeiter> ErmittleMitarbeiter()
        {
            List<Mitarbeiter> ret = new List<Mitarbeiter>();

            try
            {
                List<AbsenceUser> aUList = SingletoneUM.Instance.am.GetUserList((int)LoginUserVisibility.VISIBLE, 0);
                foreach (AbsenceUser aU in aUList)
                {
                    Mitarbeiter m = new Mitarbeiter(AbsenceManagementConversions.ToZeiterfassungUser(aU));

                    m.AbsUser = aU;

                    ret.Add(m);
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbMitarbeiterSearch", e);
            }

            return ret;
        }

        /// <summary>
        /// Lists the time types that can still be assigned. The IDs come from the EXCEPT query, and
        /// each is resolved to an Artikel in the language of SingletoneUM.Instance.am. An ID for
        /// which ErmittleArtikel returns null is left out of the result.
        /// </summary>
        public static List<Artikel> ErmittleMitarbeiterNichtZugeordneteTypen(Mitarbeiter mitarbeiter)
        {
            List<Artikel> ret = new List<Artikel>();
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SQL_SELECT_MITARBEITER_NICHT_ZUGEORDNETE_TYPEN;
                sqlCommand.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = mitarbeiter.ID;
                sqlConnection.Open();
                SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                if (sqlDataReader.HasRows)
                {
                    while (sqlDataReader.Read())
                    {
                        // ErmittleArtikel is called once per row while this reader is still open,
                        // so the call count equals the number of unassigned type IDs.
                        Artikel a = ZeitTypDB.ErmittleArtikel((int)sqlDataReader["timeTableTypeID"], SingletoneUM.Instance.am.Language);
                        if (a != null)
                        {
                            ret.Add(a);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbGetNichtZugeordneteTypen", e);
            }
            finally
            {
                sqlConnection.Close();
            }
            return ret;
        }

        /// <summary>
        /// All inserts run in one transaction, so either every type is assigned or none is. An
        /// empty list commits nothing and returns true.
        /// </summary>
        public static bool TypenMitarbeiterZuordnen(Mitarbeiter mitarbeiter, List<Artikel> typenZuordnen)
        {
            bool ret = false;

            using (SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString))
            {
                // The connection is opened and the transaction begun before the try. A failure in
                // either escapes as the raw exception, not as SystemException.
                sqlConnection.Open();
                // The name "X" only labels the transaction. No savepoint in this method refers to
                // it.
                SqlTransaction transaction = sqlConnection.BeginTransaction("X");
                try
                {
                    SqlCommand sqlCommand = new SqlCommand();
                    sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
                    sqlCommand.Connection = sqlConnection;
                    // A command on a connection with an open local transaction must carry that
                    // transaction. Without this assignment ExecuteNonQuery throws
                    // InvalidOperationException.
                    sqlCommand.Transaction = transaction;
                    foreach (Artikel typ in typenZuordnen)
                    {

                        sqlCommand.CommandText = SQL_TYPE_MITARBEITER_ZUORDNEN;
                        sqlCommand.Parameters.Clear();
                        sqlCommand.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = mitarbeiter.ID;
                        sqlCommand.Parameters.Add("@TYPE_ID", SqlDbType.Int).Value = typ.ID;
                        // Sets the creator and modifier columns that the insert statement expects
                        // as parameters.
                        AddTrackingDataInsert(sqlCommand);
                        sqlCommand.ExecuteNonQuery();
                    }
                    // Commit follows the last insert, so a failure on any type leaves no new rows
                    // from this call.
                    transaction.Commit();
                    ret = true;
                }
                catch (Exception e)
                {
                    try
                    {
                        AppLogManager.Error(e, "Rollback aller Typenzuordnungen am Mitarbeiter '" + mitarbeiter.ID.ToString() + "' ...", LogAppModul.Undefined);
                        // A failure during rollback is logged on its own. The original exception
                        // is still the one wrapped and thrown below.
                        transaction.Rollback();
                    }
                    catch (Exception ee)
                    {
                        AppLogManager.Error(ee, LogAppModul.Undefined);
                    }
                    throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbInsertTypenzuordnung", e);
                }
                finally
                {
                    sqlConnection.Close();
                }
            }
            // Reached only after a commit, because the catch always throws. The method therefore
            // returns true whenever it returns at all.
            return ret;
        }

        /// <summary>
        /// Lists the types with an active assignment for the user, resolved to Artikel in the
        /// language of SingletoneUM.Instance.am. Types that ErmittleArtikel resolves to null are
        /// left out, so the count can be lower than the number of active rows.
        /// </summary>
        public static List<Artikel> ErmittleMitarbeiterZugeordneteTypen(Mitarbeiter mitarbeiter)
        {
            List<Artikel> ret = new List<Artikel>();
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SQL_SELECT_MITARBEITER_ZUGEORDNETE_TYPEN;
                sqlCommand.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = mitarbeiter.ID;
                sqlConnection.Open();
                SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                if (sqlDataReader.HasRows)
                {
                    while (sqlDataReader.Read())
                    {
                        // typeId is unboxed as int, so the column has to be int. A type assigned
                        // twice with both rows active appears twice here.
                        Artikel a = ZeitTypDB.ErmittleArtikel((int)sqlDataReader["typeId"], SingletoneUM.Instance.am.Language);
                        if (a != null)
                        {
                            ret.Add(a);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbGetZugeordneteTypen", e);
            }
            finally
            {
                sqlConnection.Close();
            }
            return ret;
        }

        /// <summary>
        /// Soft-deletes the assignments in one transaction. A type with no active assignment causes
        /// no error.
        /// </summary>
        public static bool MitarbeiterTypenNichtZuordnen(Mitarbeiter mitarbeiter, List<Artikel> typenNichtZuordnen)
        {
            bool ret = false;

            using (SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString))
            {
                sqlConnection.Open();
                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
                // The transaction starts outside the try. A failure while beginning it escapes
                // unwrapped, and the catch with its rollback is not reached.
                SqlTransaction transaction = sqlConnection.BeginTransaction("X");
                sqlCommand.Connection = sqlConnection;
                sqlCommand.Transaction = transaction;
                try
                {
                    foreach (Artikel typ in typenNichtZuordnen)
                    {
                        sqlCommand.CommandText = SQL_TYPEN_MITARBEITER_ZUORDNUNG_ENTFERNEN;
                        sqlCommand.Parameters.Clear();
                        sqlCommand.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = mitarbeiter.ID;
                        sqlCommand.Parameters.Add("@TYPE_ID", SqlDbType.Int).Value = typ.ID;
                        // The update statement needs @GEAENDERT_USER_ID and @GEAENDERT_DATUM,
                        // which are not added here by name; they are left to
                        // AddTrackingDataUpdate. An update that matches no row still counts as
                        // success, so the loop goes on.
                        AddTrackingDataUpdate(sqlCommand);
                        sqlCommand.ExecuteNonQuery();
                    }
                    transaction.Commit();
                    ret = true;
                }
                catch (Exception e)
                {
                    try
                    {
                        AppLogManager.Error(e, "Rollback der Löschung aller Typzuordnungen am Mitarbeiter '" + mitarbeiter.ID.ToString() + "' ...", LogAppModul.Undefined);
                        transaction.Rollback();
                    }
                    catch (Exception ee)
                    {
                        AppLogManager.Error(ee, LogAppModul.Undefined);
                    }
                    throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbInsertTypenzuordnung", e);
                }
                finally
                {
                    sqlConnection.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Passes the key string through unchanged. The GetUserSettings overloads that take a
        /// UserSettingsEnum convert it with Description() first, so writing with a key must use
        /// that same text.
        /// </summary>
        public static void SetUserSettings(ulong id, string key, string value)
        {
            SingletoneUM.Instance.am.SetUserSettings(id, key, value);
        }

        /// <summary>
        /// Throws UnknownUserException when the login name is not known, instead of returning 0.
        /// </summary>
        public static ulong GetUserIDByLoginName(string name)
        {
            ulong ret = 0;

            ulong? tmp = SingletoneUM.Instance.am.GetUserIDByLoginName(name);
            if (tmp.HasValue)
            {
                ret = tmp.Value;
            }
            else
            {
                // Logged at Info level with the message key only. The same key is carried by the
                // UnknownUserException thrown next.
                AppLogManager.Info("MsgLoginFailUser, GetUserIDByLoginName", LogAppModul.Undefined);
                throw new UnknownUserException("MsgLoginFailUser");
            }

            return ret;
        }

        /// <summary>
        /// Returns the users that SQL_SELECT_LOGIN_USER admits and marks each one IsActive = true,
        /// because the query already excludes users without a password, hidden users and users
        /// outside their entry and retirement dates.
        /// </summary>
        public static List<Evrolor.Zeiterfassung.Data.User> GetLoginUsers()
        {
            List<Evrolor.Zeiterfassung.Data.User> ret = new List<Evrolor.Zeiterfassung.Data.User>();

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SQL_SELECT_LOGIN_USER;
                sqlConnection.Open();
                SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                if (sqlDataReader.HasRows)
                {
                    while (sqlDataReader.Read())
                    {
                        ulong userId = (ulong)(long)sqlDataReader["userID"];
                        string surname = (string)sqlDataReader["surname"];
                        string firstname = (string)sqlDataReader["firstname"];

                        Evrolor.Zeiterfassung.Data.User user = new Evrolor.Zeiterfassung.Data.User(userId, surname, firstname);
                        // IsActive is set here only because the query filtered for it. The User
                        // constructor itself receives just ID and names.
                        user.IsActive = true;

                        ret.Add(user);
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbGetZugeordneteTypen", e);
            }
            finally
            {
                sqlConnection.Close();
            }

            return ret;
        }

        /// <summary>
        /// Passes every option through to the absence manager. A null result is turned into
        /// UnknownUserException, so callers never receive null.
        /// </summary>
        public static AbsenceUser GetUser(ulong userId, bool getExclusion = false, bool getRegion = false, bool getDeputy = false, bool getNTSID = false, bool isWithoutCache = false)
        {
            AbsenceUser ret = null;

            // All six options are passed through in the same order. isWithoutCache is given along
            // with them; what it changes happens inside SingletoneUM.Instance.am.
            AbsenceUser tmp = SingletoneUM.Instance.am.GetUser(userId, getExclusion, getRegion, getDeputy, getNTSID, isWithoutCache);
            if (tmp != null)
            {
                ret = tmp;
            }
            else
            {
                AppLogManager.Info("MsgLoginFailUser, GetUser", LogAppModul.Undefined);
                throw new UnknownUserException("MsgLoginFailUser");
            }

            return ret;
        }

        public static DateListCollection GetHolidays()
        {
            DateListCollection ret = null;

            // Called with the fixed arguments 0, false and true. A null result becomes
            // UnknownUserException with the same login-failure key used by the other wrappers.
            DateListCollection tmp = SingletoneUM.Instance.am.GetHolidays(0, false, true);
            if (tmp != null)
            {
                ret = tmp;
            }
            else
            {
                AppLogManager.Info("MsgLoginFailUser, GetHolidays", LogAppModul.Undefined);
                throw new UnknownUserException("MsgLoginFailUser");
            }

            return ret;
        }

        public static List<CalendarDate> GetHolidaysOfUser(User user)
        {
            return SingletoneUM.Instance.am.GetHolidayListOfUser(user);
        }

        public static bool UserHasPersonalcalendarSync(ulong userID)
        {
            return SingletoneUM.Instance.am.UserHasPersonalcalendarSync(userID);
        }

        public static bool ExchangeSyncOwnInPublic(ulong userID)
        {
            return SingletoneUM.Instance.am.ExchangeSyncOwnInPublic(userID);
        }

        public static bool UserHasMembersInPersonalcalendarSync(ulong userID)
        {
            return SingletoneUM.Instance.am.UserHasMembersInPersonalcalendarSync(userID);
        }

        public static string GetUserPassword(ulong userId)
        {
            string ret = null;

            string tmp = SingletoneUM.Instance.am.GetUserPassword(userId);
            if (tmp != null)
            {
                ret = tmp;
            }
            else
            {
                AppLogManager.Info("MsgLoginFailUser, GetUserPassword", LogAppModul.Undefined);
                throw new UnknownUserException("MsgLoginFailUser");
            }

            return ret;
        }

        /// <summary>
        /// True only when a password is stored and is not empty.
        /// </summary>
        public static bool HatEsPassword(ulong userID)
        {
            // LEN ignores trailing spaces in SQL Server, so a password made only of spaces has
            // length 0 and counts as no password here.
            string query = "SELECT 1 FROM [User] WHERE userID = @USER_ID AND loginPassword IS NOT NULL AND LEN(loginPassword) > 0";

            bool ret = false;

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = query;
                sqlCommand.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = userID;
                sqlConnection.Open();

                SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                if (sqlDataReader.HasRows)
                {
                    while (sqlDataReader.Read())
                    {
                        // One row is enough; the loop only tests for existence.
                        ret = true;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbHatEsPassword", e);
            }
            finally
            {
                sqlConnection.Close();
            }

            return ret;
        }

        /// <summary>
        /// Returns the NTSID string exactly as SingletoneUM.Instance.am.GetUserNTSID gives it. Null
        /// becomes UnknownUserException.
        /// </summary>
        public static string GetUserNTSID(ulong userId)
        {
            string ret = null;

            string tmp = SingletoneUM.Instance.am.GetUserNTSID(userId);
            if (tmp != null)
            {
                ret = tmp;
            }
            else
            {
                AppLogManager.Info("MsgLoginFailUser, GetUserNTSID", LogAppModul.Undefined);
                throw new UnknownUserException("MsgLoginFailUser");
            }

            return ret;
        }

        /// <summary>
        /// A null list becomes UnknownUserException. An empty list is returned as is, so callers
        /// must test Count for "nobody responsible".
        /// </summary>
        public static List<AbsenceUser> GetResponsibleUsersForUser(User user)
        {
            List<AbsenceUser> ret = null;

            List<AbsenceUser> tmp = SingletoneUM.Instance.am.GetResponsibleUsersForUser(user);
            if (tmp != null)
            {
                ret = tmp;
            }
            else
            {
                AppLogManager.Info("MsgLoginFailUser, GetResponsibleUsersForUser", LogAppModul.Undefined);
                throw new UnknownUserException("MsgLoginFailUser");
            }

            return ret;
        }

        /// <summary>
        /// A null skill list is reported as UnknownUserException with the login-failure key, like
        /// the other wrappers in this class.
        /// </summary>
        public static SkillList GetSkills()
        {
            SkillList ret = null;

            SkillList tmp = SingletoneUM.Instance.am.GetSkills();
            if (tmp != null)
            {
                ret = tmp;
            }
            else
            {
                AppLogManager.Info("MsgLoginFailUser, GetSkills", LogAppModul.Undefined);
                throw new UnknownUserException("MsgLoginFailUser");
            }

            return ret;
        }

        /// <summary>
        /// Returns the total of all per-user values for the skill across all users.
        /// </summary>
        public static int GetSkillDistribution(Skill distSkill)
        {
            int ret = 0;

            List<KeyValuePair<User, int>> tmp = SingletoneUM.Instance.am.GetSkillDistribution(distSkill);
            // Sums the values of all pairs. For example, pairs (A, 2) and (B, 3) give 5; an empty
            // list gives 0.
            foreach (KeyValuePair<User, int> kvp in tmp)
            {
                ret += kvp.Value;
            }

            return ret;
        }

        /// <summary>
        /// Only the ID is set on the Skill passed on, so the lookup depends on the ID alone.
        /// </summary>
        public static List<KeyValuePair<User, int>> GetSkillDistribution(int skillId)
        {
            // A new Skill is created only to carry the ID; other fields keep their defaults.
            Skill distSkill = new Skill();
            distSkill.ID = skillId;
            return SingletoneUM.Instance.am.GetSkillDistribution(distSkill);
        }

        /// <summary>
        /// A null result becomes UnknownUserException. An empty SkillList is returned unchanged.
        /// </summary>
        public static SkillList GetUserSkills(ulong userId)
        {
            SkillList ret = null;

            SkillList tmp = SingletoneUM.Instance.am.GetUserSkills(userId);
            if (tmp != null)
            {
                ret = tmp;
            }
            else
            {
                AppLogManager.Info("MsgLoginFailUser, GetUserSkills", LogAppModul.Undefined);
                throw new UnknownUserException("MsgLoginFailUser");
            }

            return ret;
        }

        public static SkillCategoryList GetSkillCategories()
        {
            SkillCategoryList ret = null;

            SkillCategoryList tmp = SingletoneUM.Instance.am.GetSkillCategories();
            if (tmp != null)
            {
                ret = tmp;
            }
            else
            {
                AppLogManager.Info("MsgLoginFailUser, GetSkillCategories", LogAppModul.Undefined);
                throw new UnknownUserException("MsgLoginFailUser");
            }

            return ret;
        }

        public static EvroLor.UserManagement.OrganisationalUnitList GetOrganisationalUnitListOfUser(ulong userId)
        {
            EvroLor.UserManagement.OrganisationalUnitList ret = null;

            EvroLor.UserManagement.OrganisationalUnitList tmp = SingletoneUM.Instance.am.GetOrganisationalUnitListOfUser(userId);
            if (tmp != null)
            {
                ret = tmp;
            }
            else
            {
                AppLogManager.Info("MsgLoginFailUser, GetOrganisationalUnitListOfUser", LogAppModul.Undefined);
                throw new UnknownUserException("MsgLoginFailUser");
            }

            return ret;
        }

        /// <summary>
        /// Returned as is, with no null check. whatNeed is passed through unchanged.
        /// </summary>
        public static EvroLor.UserManagement.OrganisationalUnitList GetLeaderOrgUnitOfUser(ulong userID, int whatNeed)
        {
            return SingletoneUM.Instance.am.GetLeaderOrgUnitOfUser(userID, whatNeed);
        }

        public static List<int> GetUsersYearsList(User user)
        {
            List<int> ret = null;

            // The second argument false is fixed here. The thrown exception carries
            // MsgGetUsersYearsList, while the log text still names MsgLoginFailUser.
            List<int> tmp = SingletoneUM.Instance.am.GetUsersYearsList(user, false);
            if (tmp != null)
            {
                ret = tmp;
            }
            else
            {
                AppLogManager.Info("MsgLoginFailUser, GetUsersYearsList", LogAppModul.Undefined);
                throw new UnknownUserException("MsgGetUsersYearsList");
            }

            return ret;
        }

        public static VacationYearStatistics GetVacationYearStatisticsForUserWithID(ulong userID, int year, DateTime calcDate, bool doAsSpan = false, DateTime? startDate = null, DateTime? endDate = null)
        {
            // A default DateTime passed on marks a missing start or end bound for the absence
            // manager. Any exception is logged and turns into a null result.
            try
            {
                VacationYearStatistics ret = null;
                // Example: startDate set and endDate null passes new DateTime() as the end; with
                // startDate null, both bounds are passed as new DateTime().
                if (startDate != null && endDate != null)
                {
                    ret = SingletoneUM.Instance.am.GetVacationYearStatisticsForUserWithID(userID, year, calcDate, doAsSpan, (DateTime)startDate, (DateTime)endDate);
                }
                else if (startDate != null && endDate == null)
                {
                    ret = SingletoneUM.Instance.am.GetVacationYearStatisticsForUserWithID(userID, year, calcDate, doAsSpan, (DateTime)startDate, new DateTime());
                }
                else if (startDate == null && startDate == null)
                {
                    ret = SingletoneUM.Instance.am.GetVacationYearStatisticsForUserWithID(userID, year, calcDate, doAsSpan, new DateTime(), new DateTime());
                }
                else
                {
                    AppLogManager.Info("Fehler in GetVacationYearStatisticsForUserWithID", LogAppModul.Undefined);
                }

                return ret;
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                return null;
            }
        }

        /// <summary>
        /// Always asks without span mode and without bounds. A null result is logged but returned
        /// as is.
        /// </summary>
        public static VacationYearStatistics GetVacationYearStatisticsForUserWithID(ulong userID, int year, DateTime dateTime)
        {
            try
            {
                // Span mode is off and both bounds are default dates, as in the overload's branch
                // without dates.
                VacationYearStatistics ret = SingletoneUM.Instance.am.GetVacationYearStatisticsForUserWithID(userID, year, dateTime, false, new DateTime(), new DateTime());
                if (ret == null)
                {
                    AppLogManager.Info("GetVacationYearStatisticsForUserWithID, null", LogAppModul.Undefined);
                }

                return ret;
                
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                return null;
            }
        }

        /// <summary>
        /// Unlike most getters here, a null result is returned as is rather than turned into an
        /// exception, and nothing is caught.
        /// </summary>
        public static VacationYearStatistics GetVacationYearStatisticsForUserWithIDAddMissing(ulong userID, int year, DateTime dateTime)
        {
            VacationYearStatistics ret = null;

            VacationYearStatistics tmp = SingletoneUM.Instance.am.GetVacationYearStatisticsForUserWithIDAddMissing(userID, year, dateTime);

            if (tmp != null)
            {
                ret = tmp;
            }

            return ret;
        }

        /// <summary>
        /// connStr is handed on as given; this method does not use SingletoneDBConnection.
        /// </summary>
        public static VacationYearStatistics GetResturlaubForUser_LocalDB(ulong userID, int year, string connStr)
        {
            return SingletoneUM.Instance.am.GetResturlaubForUser_LocalDB(userID, year, connStr);
        }

        /// <summary>
        /// manuallySet is passed through to mark the remaining leave as a value set by hand.
        /// </summary>
        public static void SetRemainingLeaveOfPrevYear(User user, int year, decimal remainingLeave, bool manuallySet)
        {
            SingletoneUM.Instance.am.SetRemainingLeaveOfPrevYear(user, year, remainingLeave, manuallySet);
        }

        public static string GetVLVacationNote(ulong userId, int year)
        {
            return SingletoneUM.Instance.am.GetVLVacationNote(userId, year);
        }

        public static bool IsManualVacationExpiryDate(ulong userId, int year)
        {
            return SingletoneUM.Instance.am.IsManualVacationExpiryDate(userId, year);
        }

        public static decimal GetCalculatedCarriedLeaveIntoYear(ulong userID, int year)
        {
            return SingletoneUM.Instance.am.GetCalculatedCarriedLeaveIntoYear(userID, year);
        }

        public static UserAttributeList GetUserAttributes(ulong userId, bool locked, bool refresh = false)
        {
            return SingletoneUM.Instance.am.GetUserAttributes(userId, locked, refresh);
        }

        public static UserAttributeList GetAttributeList(bool locked)
        {
            return SingletoneUM.Instance.am.GetAttributeList(locked);
        }

        public static string GetUserMemo(ulong userId)
        {
            return SingletoneUM.Instance.am.GetUserMemo(userId);
        }

        /// <summary>
        /// A false result from the manager is reported as UnknownUserException rather than
        /// returned.
        /// </summary>
        public static bool SetAnnualLeave(ulong userId, int year, decimal leave, bool manuallySet = false)
        {
            // true is passed back; false becomes UnknownUserException, so a caller never receives
            // false from this method.
            bool ret = SingletoneUM.Instance.am.SetAnnualLeave(userId, year, leave, manuallySet);
            if (ret == true)
            {
                return ret;
            }
            else
            {
                AppLogManager.Info("MsgLoginFailUser, SetAnnualLeave", LogAppModul.Undefined);
                throw new UnknownUserException("MsgLoginFailUser");
            }
        }

        /// <summary>
        /// True when a VacationLimit row exists for the user and year.
        /// </summary>
        public static bool IsYearExist(ulong userId, int year)
        {
            bool ret = false;

            // SELECT * is used only to test for existence. The first row ends the loop.
            string selectCommand = "SELECT * FROM VacationLimit WHERE userID = @userID AND vacationYear = @year";
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            SqlCommand cmd = new SqlCommand(selectCommand, conn);
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;

            try
            {
                DataTable dataTable = new DataTable();
                cmd.Parameters.Add("@userID", SqlDbType.BigInt).Value = userId;
                cmd.Parameters.Add("@year", SqlDbType.Int).Value = year;
                conn.Open();
                // The reader is left open until the connection closes in finally.
                SqlDataReader sqlDataReader = cmd.ExecuteReader();
                if (sqlDataReader.HasRows)
                {
                    while (sqlDataReader.Read())
                    {
                        ret = true;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("IsYearExist", e);
            }
            finally
            {
                conn.Close();
            }
            return ret;

        }

        /// <summary>
        /// Deletes the VacationLimit rows of the given year for every user.
        /// </summary>
        public static bool RemoveFalshDaten(int year)
        {
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SQL_REMOVE_FALSH_DATEN;
                sqlCommand.Parameters.Add("@YEAR", SqlDbType.Int).Value = year;
                sqlConnection.Open();
                // The number of deleted rows is not looked at.
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("RemoveFalshDaten", e);
            }
            finally
            {
                sqlConnection.Close();
            }
            // Returns true whenever no exception occurs, including when no row of that year
            // existed.
            return true;
        }

        public static bool SetAnnualSpecialLeave(ulong userId, int year, decimal specialLeave, string comment)
        {
            return SingletoneUM.Instance.am.SetAnnualSpecialLeave(userId, year, specialLeave, comment);
        }

        /// <summary>
        /// Updates only an existing row for the year. With no row, nothing changes and the method
        /// still returns true. The decimal is sent as Float.
        /// </summary>
        public static bool SetZusatzurlaub(ulong userId, int year, decimal zusatzurlaub)
        {
            DateTime start = DateTime.Now;
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SQL_UPDATE_USER_ZUSATZURLAUB;
                sqlCommand.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = userId;
                sqlCommand.Parameters.Add("@YEAR", SqlDbType.Int).Value = year;
                // A Float parameter means the decimal is sent as a double. For example, 2.5
                // arrives exactly, while 0.1 arrives as the nearest binary value.
                sqlCommand.Parameters.Add("@ZUSATZURLAUB", SqlDbType.Float).Value = zusatzurlaub;
                sqlConnection.Open();
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, $"ERROR: SetZusatzurlaub(), userId={userId}, year={year}, zusatzurlaub={zusatzurlaub}", LogAppModul.Undefined);
                return false;
            }
            finally
            {
                sqlConnection.Close();
            }

            return true;
        }

        public static void EnsureVacationYearsForUser(AbsenceUser user, int firstYear, int lastYear)
        {
            // firstYear and lastYear are passed through as given; this method does not check their
            // order.
            SingletoneUM.Instance.am.EnsureVacationYearsForUser(user, firstYear, lastYear);
        }

        public static void UpdateCarriedLeaveForUser(User user, int firstYear)
        {
            SingletoneUM.Instance.am.UpdateCarriedLeaveForUser(user, firstYear);
        }

        public static bool SetAnnualLeaveExpiration(ulong userId, int year, DateTime? vacationExpiryDate)
        {
            // Returns the manager's result unchanged: true stays true and false stays false, with
            // no exception.
            bool ret = SingletoneUM.Instance.am.SetAnnualLeaveExpiration(userId, year, vacationExpiryDate);
            if (ret == true)
            {
                return ret;
            }
            else
            {
                return false;
            }
        }

        public static List<AbsenceUser> GetDeletedUserList()
        {
            List<AbsenceUser> ret = null;

            List<AbsenceUser> tmp = SingletoneUM.Instance.am.GetDeletedUserList();
            if (tmp != null)
            {
                ret = tmp;
            }
            else
            {
                AppLogManager.Info("MsgLoginFailUser, GetDeletedUserList", LogAppModul.Undefined);
                throw new UnknownUserException("MsgLoginFailUser");
            }

            return ret;
        }

        /// <summary>
        /// Sets visible back to 1 for one user. Errors are logged and not passed on, so the caller
        /// gets no result.
        /// </summary>
        public static void RestorDeletedUser(ulong userId)
        {
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                // The command is new, so clearing its parameters leaves nothing out.
                sqlCommand.CommandText = SQL_UPDATE_RESTORE_DELETED_USER;
                sqlCommand.Parameters.Clear();
                sqlCommand.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = userId;
                sqlConnection.Open();
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, "RestorDeletedUser error", LogAppModul.Undefined);
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        public static bool DeleteUserAlias(ulong userId, OrganisationalUnit unit)
        {
            bool ret = false;

            // true is passed back; false becomes UnknownUserException with the login-failure key.
            bool tmp = SingletoneUM.Instance.am.DeleteUserAlias(userId, unit);
            if (tmp == true)
            {
                ret = tmp;
            }
            else
            {
                AppLogManager.Info("MsgLoginFailUser, DeleteUserAlias", LogAppModul.Undefined);
                throw new UnknownUserException("MsgLoginFailUser");
            }

            return ret;
        }

        public static bool DeleteUser(ulong userId)
        {
            bool ret = false;

            // A false result from the manager is reported as UnknownUserException.
            bool tmp = SingletoneUM.Instance.am.DeleteUser(userId);
            if (tmp == true)
            {
                ret = tmp;
            }
            else
            {
                AppLogManager.Info("MsgLoginFailUser, DeleteUser", LogAppModul.Undefined);
                throw new UnknownUserException("MsgLoginFailUser");
            }

            return ret;
        }

        /// <summary>
        /// Has no input and no result; it only forwards to
        /// SingletoneUM.Instance.am.FillLeaderAndAsistentUnitIds.
        /// </summary>
        public static void FillLeaderAndAsistentUnitIds()
        {
            SingletoneUM.Instance.am.FillLeaderAndAsistentUnitIds();
        }

        public static bool SetUserOrganisationalUnit(User user, OrganisationalUnit unit)
        {
            bool ret = false;

            // true is returned; false becomes UnknownUserException.
            bool tmp = SingletoneUM.Instance.am.SetUserOrganisationalUnit(user, unit);
            if (tmp == true)
            {
                ret = tmp;
            }
            else
            {
                AppLogManager.Info("MsgLoginFailUser, SetUserOrganisationalUnit", LogAppModul.Undefined);
                throw new UnknownUserException("MsgLoginFailUser");
            }

            return ret;
        }

        /// <summary>
        /// Inserts a membership in unit 0 with level 0, type NORMAL and priority 0. Returns false
        /// instead of throwing when the insert fails.
        /// </summary>
        public static bool SetDefaultUserOrganisationalUnit(ulong userID)
        {
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                SqlCommand sqlCommand = new SqlCommand()
                {
                    CommandTimeout = SQL_COMMAND_TIME_OUT,
                    Connection = sqlConnection,
                    CommandText = SQL_INSERT_DEFAULT_USER_ORGUNIT,
                };

                sqlCommand.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = userID;

                sqlConnection.Open();
                // A second call for the same user inserts a second default membership unless the
                // table prevents it.
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                return false;
            }
            finally
            {
                sqlConnection.Close();
            }

            return true;
        }

        public static void DeleteOnlyPriority(int unitID)
        {
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                // Removes ONLY_PRIORITY rows of the unit for all users. Errors are wrapped in
                // SystemException with the key DeleteOnlyPriority.
                sqlCommand.CommandText = SQL_DELETE_ONLY_PRIORITY;
                sqlCommand.Parameters.Add("@UNIT_ID", SqlDbType.Int).Value = unitID;
                sqlConnection.Open();
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("DeleteOnlyPriority", e);
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        /// <summary>
        /// Returned as is, with no null check.
        /// </summary>
        public static CustomFieldList GetUserDefinedFields(CalendarEntryType calType)
        {
            return SingletoneUM.Instance.am.GetUserDefinedFields(calType);
        }

        /// <summary>
        /// Returns the value of the last matching row. The result is the empty string when there is
        /// no row or the value is NULL.
        /// </summary>
        public static string GetUserDefinedFieldValue(int calendarEntryUserFieldID, ulong calendarEntryId)
        {
            string ret = string.Empty;

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SQL_SELECT_FELDBENUTZERDEFINIERT;
                sqlCommand.Parameters.Clear();
                sqlCommand.Parameters.Add("@CAL_ENTRY_ID", SqlDbType.BigInt).Value = calendarEntryId;
                sqlCommand.Parameters.Add("@USER_FIELD_ID", SqlDbType.Int).Value = calendarEntryUserFieldID;
                sqlConnection.Open();
                SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                if (sqlDataReader.HasRows)
                {
                    while (sqlDataReader.Read())
                    {
                        // A NULL value is skipped, so it does not overwrite a value read from an
                        // earlier row.
                        object tmp = sqlDataReader["fieldValue"];
                        if (tmp != DBNull.Value)
                        {
                            ret = (string)tmp;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("GetUserDefinedFieldValue", e);
            }
            finally
            {
                sqlConnection.Close();
            }
            return ret;
        }

        public static bool SetCustomField(CustomField field)
        {
            return SingletoneUM.Instance.am.SetCustomField(field);
        }

        public static bool DeleteCustomFields(CustomField field)
        {
            return SingletoneUM.Instance.am.DeleteCustomFields(field);
        }

        public static string GetUserSettings(ulong userID, UserSettingsEnum setting)
        {
            // The enum's Description() is the key. Two members with the same description read the
            // same setting.
            string key = setting.Description();
            return SingletoneUM.Instance.am.GetUserSettings(userID, key);
        }

        /// <summary>
        /// Reads the setting for the logged-in user.
        /// </summary>
        public static string GetUserSettings(UserSettingsEnum setting)
        {
            string key = setting.Description();
            // LoggedUser must be set. Its ID is read on every call, so a change of login takes
            // effect at once.
            ulong userID = SingletoneUM.Instance.am.LoggedUser.ID;
            return SingletoneUM.Instance.am.GetUserSettings(userID, key);
        }

        /// <summary>
        /// Get any KeyValue Setting as string
        /// </summary>
        /// <param name="userSettingsKey">the keyname of the setting</param>
        /// <param name="userID">the userid of the setting (if null the logged user)</param>
        /// <returns></returns>
        public static string GetUserSettings(string userSettingsKey, ulong? userID = null)
        {
            // A null userID means the logged-in user.
            if(userID == null)
            {
                // userID is filled from LoggedUser only when the caller passes null.
                userID = SingletoneUM.Instance.am.LoggedUser.ID;
            }

            return SingletoneUM.Instance.am.GetUserSettings(userID.Value, userSettingsKey);
        }

        /// <summary>
        /// Deletes this setting for all users.
        /// </summary>
        public static bool DeleteAllUserSettings(UserSettingsEnum setting)
        {
            bool ret = true;

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SQL_DELETE_ALL_USERSETTINGS;
                // Uses ToString(), the member name, while the readers above use Description(). The
                // delete only hits rows whose setting column equals the member name.
                sqlCommand.Parameters.Add("@SETING", SqlDbType.NVarChar).Value = setting.ToString();
                sqlConnection.Open();
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb-DeleteAllUserSettings", e);
            }
            finally
            {
                sqlConnection.Close();
            }

            // ret is never set to false; a failure throws SystemException instead.
            return ret;
        }

        public static SortedSet<int> GetCalendarEntriesYearsList()
        {
            return SingletoneUM.Instance.am.GetCalendarEntriesYearsList();
        }

        public static bool IsLockedYear(int year)
        {
            return SingletoneUM.Instance.am.IsLockedYear(year);
        }

        public static bool SetYearLock(int year, bool isLock)
        {
            return SingletoneUM.Instance.am.SetYearLock(year, isLock);
        }

        public static void RecalculateAllCarriedLeaveAndCreateYears(int? startYear, bool forceManualOverwrite)
        {
            SingletoneUM.Instance.am.RecalculateAllCarriedLeaveAndCreateYears(startYear, forceManualOverwrite);
        }

        public static void RecalculateAllCarriedLeave(int? startYear, bool forceManualOverwrite)
        {
            SingletoneUM.Instance.am.RecalculateAllCarriedLeave(startYear, forceManualOverwrite);
        }

        public static DateTime? GetDefaultVacationExpiryDate(ulong userId)
        {
            return SingletoneUM.Instance.am.GetDefaultVacationExpiryDate(userId);
        }

        public static void EnsureVacationYearForUser(AbsenceUser user, int targetYear, ref bool isCancel, object sender = null)
        {
            SingletoneUM.Instance.am.EnsureVacationYearForUser(user, targetYear, ref isCancel, sender);
        }

        public static void DeleteSkill(Skill deletedSkill)
        {
            SingletoneUM.Instance.am.DeleteSkill(deletedSkill);
        }

        public static void DeleteSkillCategory(SkillCategory deletedSkillCategory)
        {
            SingletoneUM.Instance.am.DeleteSkillCategory(deletedSkillCategory);
        }

        public static int SetSkill(Skill setSkill)
        {
            return SingletoneUM.Instance.am.SetSkill(setSkill);
        }

        public static int SetSkillCategory(SkillCategory setSkillCategory)
        {
            return SingletoneUM.Instance.am.SetSkillCategory(setSkillCategory);
        }
        
        public static void SetLockedAttribute(UserAttribute att)
        {
            SingletoneUM.Instance.am.SetLockedAttribute(att);
        }

        public static void SetCustomAttribute(UserAttribute att)
        {
            SingletoneUM.Instance.am.SetCustomAttribute(att);
        }

        public static void DeleteCustomAttribute(UserAttribute att)
        {
            SingletoneUM.Instance.am.DeleteCustomAttribute(att);
        }

        public static ulong SetUser(AbsenceUser usr, string password)
        {
            return SingletoneUM.Instance.am.SetUser(usr, password);
        }

        public static bool SetUserAttribute(ulong userId, UserAttribute attribute)
        {
            return SingletoneUM.Instance.am.SetUserAttribute(userId, attribute);
        }

        public static bool SetUserAttributeByName(ulong userId, string attributeName, string value)
        {
            return SingletoneUM.Instance.am.SetUserAttributeByName(userId, attributeName, value);
        }
        
        public static bool SetUserAuthorisation(ulong usrId, Authorisation auth, bool allowed)
        {
            return SingletoneUM.Instance.am.SetUserAuthorisation(usrId, auth, allowed);
        }

        /// <summary>
        /// Set the selected (by object) datelist to the user with the given ID
        /// holiday must have the type holiday
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="dl"></param>
        /// <returns></returns>
        public static bool SetUserHolidayList(ulong userId, Datelist dl)
        {
            // A list with DateListID 0 means "no holiday list", so the user's holiday lists are
            // removed instead of assigned.
            bool ret;
            // A DateListID other than 0 is passed to SingletoneUM.Instance.am.SetUserHolidayList
            // together with the whole Datelist object.
            if (dl.DateListID == 0)
            {
                ret = DeleteUserHolidayList(userId);
                AppLogManager.Info($"UserHolidayList for UserId {userId} deleted", LogAppModul.Undefined);
            }
            else
            {
                ret = SingletoneUM.Instance.am.SetUserHolidayList(userId, dl);
            }
            return ret;
        }

        public static bool DeleteUserHolidayList(ulong userId)
        {
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SQL_DELETE_USER_HOLIDAY_LIST;
                sqlCommand.Parameters.Clear();
                sqlCommand.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = userId;
                sqlConnection.Open();
                sqlCommand.ExecuteNonQuery();
                // true means the statement ran, not that any row was deleted.
                return true;
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, "DeleteUserHolidayList error", LogAppModul.Undefined);
                return false;
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        public static Datelist GetRegionOfUser(AbsenceUser usr)
        {
            // The second argument true is fixed here.
            return SingletoneUM.Instance.am.GetRegionOfUser(usr, true);
        }

        public static bool SetUserSkill(ulong userId, Skill sk)
        {
            return SingletoneUM.Instance.am.SetUserSkill(userId, sk);
        }

        public static bool SetUserPersonalCalendarSync(ulong uid, bool active)
        {
            // Returned as is. GetCalendarStatus reads the matching flag later for all visible
            // users.
            return SingletoneUM.Instance.am.SetUserPersonalCalendarSync(uid, active);

        }

        public static bool SetExchangeSyncOwnInPublic(ulong uid, bool active)
        {
            return SingletoneUM.Instance.am.SetExchangeSyncOwnInPublic(uid, active);

        }

        public static bool SetUserMembersInPersonalCalendarSync(ulong uid, bool active)
        {
            return SingletoneUM.Instance.am.SetUserMembersInPersonalCalendarSync(uid, active);
        }

        /// <summary>
        /// loginName defaults to the empty string when the caller leaves it out.
        /// </summary>
        public static bool SetUserLoginName(ulong userID, string loginName = "")
        {
            return SingletoneUM.Instance.am.SetUserLoginName(userID, loginName);
        }

        public static List<User> GetUsersForLicenseStatistics()
        {
            return SingletoneUM.Instance.am.GetUsersForLicenseStatistics();
        }

        public static bool YearHasEntriesForUser(ulong userID, int year)
        {
            return SingletoneUM.Instance.am.YearHasEntriesForUser(userID, year);
        }
        
        /// <summary>
        /// userId defaults to 0 when the caller leaves it out; that 0 is passed on as is.
        /// </summary>
        public static void ResetAMEntryCache(ulong userId = 0)
        {
            SingletoneUM.Instance.am.ResetAMEntryCache(userId);
        }

        public static int GetOverTimeLeaveOfPrevYearMinutes(AbsenceUser user, int year)
        {
            return SingletoneUM.Instance.am.GetOverTimeLeaveOfPrevYearMinutes(user, year);
        }

        public static bool DeleteVacationYear(ulong userId, int year)
        {
            return SingletoneUM.Instance.am.DeleteVacationYear(userId, year);
        }

        public static bool IstUebertragswertDesVorjahresManuelModifiziert(ulong usrId, int jahr)
        {
            // Only ID is set on the User passed on; all other fields keep their defaults.
            User u = new User();
            u.ID = usrId;
            return SingletoneUM.Instance.am.IsCarriedLeaveModfied(u, jahr);
        }

        public static void SaveVacationYearStatistics(VacationYearStatistics stats, bool recalculateCarriedLeave)
        {
            // recalculateCarriedLeave is passed through unchanged.
            SingletoneUM.Instance.am.SaveVacationYearStatistics(stats, recalculateCarriedLeave);
        }

        public static List<TreeViewSettings> FillTreeViewSettingList(ulong loggedUserId, TreeViewControlTypEnum treeViewTyp)
        {
            List<TreeViewSettings> ret = new List<TreeViewSettings>();

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SQL_SELECT_USER_TREEVIEWSETTINGS;
                sqlCommand.Parameters.Clear();
                sqlCommand.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = loggedUserId;
                // The view enum is sent as its int value, the same way SaveTreeViewSetting writes
                // it.
                sqlCommand.Parameters.Add("@TREEVIEW_ENUM", SqlDbType.Int).Value = (int)treeViewTyp;
                sqlConnection.Open();
                SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                if (sqlDataReader.HasRows)
                {
                    while (sqlDataReader.Read())
                    {
                        TreeViewSettings ut = new TreeViewSettings();
                        // treeID is bigint and is unboxed as long before the conversion to ulong,
                        // the same pattern used for userID.
                        ut.treeId = (ulong)(long)sqlDataReader["treeID"];
                        ut.UnitId = (int)sqlDataReader["unitID"];
                        ut.IsExpanded = (bool)sqlDataReader["IsExpanded"];
                        ut.IsChecked = (bool)sqlDataReader["IsChecked"];
                        ret.Add(ut);
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbGetNichtZugeordneteTypen", e);
            }
            finally
            {
                sqlConnection.Close();
            }
            return ret;
        }

        /// <summary>
        /// Settings for the given units are first deleted and then re-inserted in one transaction.
        /// A unit with both flags false is only deleted, which resets it to the default. If the
        /// commit is not reached, disposing the connection rolls the transaction back.
        /// </summary>
        public static bool SaveTreeViewSetting(List<TreeViewSettings> listTree, TreeViewControlTypEnum treeViewTyp, ulong userId)
        {
            bool ret = false;

            using (SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString))
            {
                sqlConnection.Open();
                SqlTransaction transaction = sqlConnection.BeginTransaction("X");
                try
                {
                    SqlCommand sqlCommand = new SqlCommand();
                    sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
                    sqlCommand.Connection = sqlConnection;
                    sqlCommand.Transaction = transaction;
                    // All deletes run before any insert. A unit listed twice is deleted twice and
                    // then inserted once per listing with a flag set, so it can end with two rows.
                    foreach (TreeViewSettings ut in listTree)
                    {

                        sqlCommand.CommandText = SQL_DELETE_USER_TREEVIEWSETTINGS_EIN;
                        sqlCommand.Parameters.Clear();
                        sqlCommand.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = userId;
                        sqlCommand.Parameters.Add("@UNIT_ID", SqlDbType.Int).Value = ut.UnitId;
                        sqlCommand.Parameters.Add("@TREEVIEW_ENUM", SqlDbType.Int).Value = (int)treeViewTyp;
                        sqlCommand.ExecuteNonQuery();
                    }
                    foreach (TreeViewSettings ut in listTree)
                    {
                        // Only units with a flag set are stored, so a missing row means collapsed
                        // and unchecked.
                        if (ut.IsChecked || ut.IsExpanded)
                        {
                            sqlCommand.CommandText = SQL_INSERT_USER_TREEVIEWSETTINGS;
                            sqlCommand.Parameters.Clear();
                            sqlCommand.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = userId;
                            sqlCommand.Parameters.Add("@UNIT_ID", SqlDbType.Int).Value = ut.UnitId;
                            sqlCommand.Parameters.Add("@TREEVIEW_ENUM", SqlDbType.Int).Value = (int)treeViewTyp;
                            sqlCommand.Parameters.Add("@ISEXPENDED", SqlDbType.Bit).Value = ut.IsExpanded;
                            sqlCommand.Parameters.Add("@ISCHECKED", SqlDbType.Bit).Value = ut.IsChecked;
                            sqlCommand.ExecuteNonQuery();
                        }
                    }
                    // Commit comes after both loops, so an error in any delete or insert leaves
                    // the stored settings as they were before the call.
                    transaction.Commit();
                    ret = true;
                }
                catch (Exception e)
                {
                    AppLogManager.Error(e, LogAppModul.Undefined);
                    throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbInsertTypenzuordnung", e);
                }
                finally
                {
                    sqlConnection.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Every context returned is cast to GruppenMitarbeiter. A context of another type throws
        /// InvalidCastException.
        /// </summary>
        public static ObservableCollection<Common.Core.GruppenMitarbeiter> ErmittleGruppenDesMitarbeiters(Mitarbeiter ma)
        {
            ObservableCollection<Common.Core.GruppenMitarbeiter> ret = new ObservableCollection<Common.Core.GruppenMitarbeiter>();
            // Contexts are added in the order GruppeKontextDB.ErmittleGruppenkontexte returns
            // them.
            foreach (Common.Core.IGruppenKontext igk in GruppeKontextDB.ErmittleGruppenkontexte(ma))
            {
                ret.Add((Common.Core.GruppenMitarbeiter)igk);
            }
            return ret;
        }

        /// <summary>
        /// Computes a user's target working time for one day in minutes. For each group membership
        /// valid on tagesdatum, every Schicht of the group becomes a candidate, and one winner per
        /// group is chosen by priority. The winners' time pairs, minus stored breaks, are summed.
        /// With the module off, Worktime stays null and Schichten stays empty.
        /// </summary>
        public static WorktimeInfo GetWorktime(DateTime tagesdatum, Mitarbeiter mitarbeiter, bool isSchichtenModulAktiv)
        {
            WorktimeInfo arbeitszeitHeute = new WorktimeInfo();
            decimal? sollAZHeute = null;
            if (isSchichtenModulAktiv == true)
            {
                // dictSchichten collects every candidate of every valid group with its pair, which
                // may be null. dictPausenSchichten holds the break total per Schicht. Both are
                // keyed by the Schicht object.
                Dictionary<Schicht, UhrzeitPaar> dictSchichten = new Dictionary<Schicht, UhrzeitPaar>();
                Dictionary<Schicht, decimal> dictPausenSchichten = new Dictionary<Schicht, decimal>();
                // Memberships come from DBCache.Instance.GetGruppenMa, not from a query in this
                // method.
                ObservableCollection<Common.Core.GruppenMitarbeiter> listGruppen = DBCache.Instance.GetGruppenMa(mitarbeiter);
                List<Schicht> listSchichtenHeute = new List<Schicht>();
                foreach (Common.Core.GruppenMitarbeiter gma in listGruppen)
                {
                    // A membership counts for the day when it started at or before tagesdatum and
                    // has no end or ends at or after it. tagesdatum is rebuilt as a DateTimeOffset
                    // with the membership's own start offset, so both sides of each comparison use
                    // the same offset.
                    if (gma.GueltigVon <= new DateTimeOffset(tagesdatum.Year, tagesdatum.Month, tagesdatum.Day, tagesdatum.Hour, tagesdatum.Minute, tagesdatum.Second, tagesdatum.Millisecond, gma.GueltigVon.Offset) &&
                        (gma.GueltigBis == null || gma.GueltigBis >= new DateTimeOffset(tagesdatum.Year, tagesdatum.Month, tagesdatum.Day, tagesdatum.Hour, tagesdatum.Minute, tagesdatum.Second, tagesdatum.Millisecond, gma.GueltigVon.Offset)))
                    {
                        // tagesdatum is passed unchanged, time of day included, to select the
                        // shifts valid on that date.
                        ObservableCollection<Schicht> listSchichtenDerGruppe = SchichtDB.ErmittleSchichtenDerGruppeGueltigAm(gma.GruppeId, tagesdatum);
                        Schicht sec = null;
                        foreach (Schicht s in listSchichtenDerGruppe)
                        {
                            // The pair can be null; both branches below still add the Schicht as a
                            // candidate.
                            UhrzeitPaar uhrzeitpaar = s.GetZeitdefinition(tagesdatum);
                            List<UhrzeitPaar> uhrzeitpaarDerPausen = new List<UhrzeitPaar>();
                            if (uhrzeitpaar != null)
                            {
                                // A shift that is not working time still enters the result, but
                                // its pair is collapsed to midnight-to-midnight of its own day. It
                                // therefore adds zero minutes to the target time below.
                                if (!s.Arbeitszeit && uhrzeitpaar.Von != null)
                                {
                                    uhrzeitpaar.Von = new DateTime(uhrzeitpaar.Von.Value.Year, uhrzeitpaar.Von.Value.Month, uhrzeitpaar.Von.Value.Day, 0, 0, 0);
                                    uhrzeitpaar.Bis = new DateTime(uhrzeitpaar.Von.Value.Year, uhrzeitpaar.Von.Value.Month, uhrzeitpaar.Von.Value.Day, 0, 0, 0);
                                }
                                // Add throws if the same Schicht object is reached twice. This
                                // happens when two valid memberships return the same shift
                                // instance.
                                dictSchichten.Add(s, uhrzeitpaar);
                                // Only working-time shifts contribute breaks. Each break counts
                                // only when its own IstGueltig check passes.
                                if (s.Arbeitszeit)
                                {
                                    // Example: a first break that passes IstGueltig and a second
                                    // that does not means only the first break's minutes go into
                                    // the sum.
                                    if (s.Pause.IstGueltig())
                                    {
                                        UhrzeitPaar pause = s.Pause;
                                        uhrzeitpaarDerPausen.Add(pause);
                                    }
                                    if (s.Pause2.IstGueltig())
                                    {
                                        UhrzeitPaar pause2 = s.Pause2;
                                        uhrzeitpaarDerPausen.Add(pause2);
                                    }
                                }
                                if (uhrzeitpaarDerPausen.Count > 0)
                                {
                                    decimal pausenSumme = 0.0m;
                                    foreach (UhrzeitPaar pause in uhrzeitpaarDerPausen)
                                    {
                                        pausenSumme += pause.GetMinuten();
                                    }
                                    // Breaks are stored only when they total less than the shift
                                    // length. For example, a 510-minute shift with 30 + 15 minutes
                                    // of breaks stores 45. If the breaks are as long as the shift
                                    // or longer, nothing is stored and the full shift time is
                                    // counted.
                                    if (pausenSumme < uhrzeitpaar.GetMinuten())
                                    {
                                        dictPausenSchichten.Add(s, pausenSumme);
                                    }
                                }
                                // The shift kept for the group is the one with the highest
                                // Prioritaet. On equal Prioritaet the higher ZeitprofilPrio wins,
                                // and on a full tie the first shift in list order stays.
                                if (sec == null)
                                {
                                    sec = s;
                                }
                                else if (s.Prioritaet > sec.Prioritaet)
                                {
                                    sec = s;
                                }
                                else if (s.Prioritaet == sec.Prioritaet)
                                {
                                    if (s.ZeitprofilPrio > sec.ZeitprofilPrio)
                                    {
                                        sec = s;
                                    }
                                }

                            }
                            else
                            {
                                // A shift with no time definition for the day is still a candidate
                                // and can win the priority choice. Its null pair is skipped when
                                // minutes are summed further down.
                                dictSchichten.Add(s, uhrzeitpaar);
                                if (sec == null)
                                {
                                    sec = s;
                                }
                                else if (s.Prioritaet > sec.Prioritaet)
                                {
                                    sec = s;
                                }
                                else if (s.Prioritaet == sec.Prioritaet)
                                {
                                    if (s.ZeitprofilPrio > sec.ZeitprofilPrio)
                                    {
                                        sec = s;
                                    }
                                }
                            }
                        }
                        // A group whose shift list is empty contributes no winner.
                        if (sec != null)
                        {
                            listSchichtenHeute.Add(sec);
                        }
                    }
                }
                // Only the shifts that won in their group are kept. The losing candidates' pairs
                // are discarded here.
                Dictionary<Schicht, UhrzeitPaar> dictSchichtenFinal = new Dictionary<Schicht, UhrzeitPaar>();
                // Every candidate is compared with every winner through Equals. Only candidates
                // equal to some winner are copied, together with their pair.
                foreach (Schicht s in dictSchichten.Keys)
                {
                    foreach (Schicht s2 in listSchichtenHeute)
                    {
                        if (s.Equals(s2))
                        {
                            UhrzeitPaar uhrzeitpaarHeute = null;
                            if (dictSchichten.TryGetValue(s, out uhrzeitpaarHeute))
                            {
                                dictSchichtenFinal.Add(s, uhrzeitpaarHeute);
                            }
                        }
                    }
                }
                // The candidate dictionary is not needed after this point; dictSchichtenFinal
                // holds the winners.
                dictSchichten.Clear();
                foreach (Schicht s in dictSchichtenFinal.Keys)
                {
                    // Every winner goes into Schichten, even one whose pair is null or fails
                    // IstGueltig. Schichten can therefore be non-empty while the minutes stay 0.
                    arbeitszeitHeute.Schichten.Add(s);
                    UhrzeitPaar uhrzeitpaarHeute = null;
                    if (dictSchichtenFinal.TryGetValue(s, out uhrzeitpaarHeute))
                    {
                        // The target becomes 0 as soon as any winning shift exists, even one
                        // without valid times. It stays null only when the module is off or no
                        // group produced a shift, so callers can tell "no schedule" apart from
                        // "zero hours".
                        if (!sollAZHeute.HasValue)
                        {
                            sollAZHeute = 0.0m;
                        }
                        if (uhrzeitpaarHeute != null)
                        {
                            if (uhrzeitpaarHeute.IstGueltig())
                            {
                                // Worked example: a shift from 08:00 to 16:30 gives 510 minutes.
                                // Subtracting 30 minutes of stored breaks adds 480 to the daily
                                // target.
                                decimal tempSoll = uhrzeitpaarHeute.GetMinuten();
                                decimal pausenSumme = 0.0m;
                                if (dictPausenSchichten.TryGetValue(s, out pausenSumme))
                                {
                                    tempSoll -= pausenSumme;
                                }
                                sollAZHeute += tempSoll;
                            }
                        }
                    }
                }
            }
            // The value is in minutes. It is the sum over all winning shifts of all valid groups
            // for the day.
            arbeitszeitHeute.Worktime = sollAZHeute;
            return arbeitszeitHeute;
        }

        /// <summary>
        /// Returns the dated time pairs of the day's winning Schicht per valid group, sorted by
        /// start hour. A crossing pair ends on the next day. A non-recursive call can add a bridge
        /// pair from midnight for a shift that started yesterday.
        /// </summary>
        public static List<KeyValuePair<UhrzeitPaar, Schicht>> GetWorkHoursTime(DateTime tagesdatum, Mitarbeiter mitarbeiter, bool isSchichtenModulAktiv, bool recursiveCall = false)
        {
            // Keyed by the pair object. It is flattened into a list and sorted at the end.
            Dictionary<UhrzeitPaar, Schicht> ret = new Dictionary<UhrzeitPaar, Schicht>();
            if (isSchichtenModulAktiv == true)
            {
                // Memberships come from DBCache, as in GetWorktime.
                ObservableCollection<Common.Core.GruppenMitarbeiter> listGruppen = DBCache.Instance.GetGruppenMa(mitarbeiter);
                foreach (Common.Core.GruppenMitarbeiter gma in listGruppen)
                {
                    if ( gma.GueltigVon <= new DateTimeOffset(tagesdatum.Year, tagesdatum.Month, tagesdatum.Day, tagesdatum.Hour, tagesdatum.Minute, tagesdatum.Second, tagesdatum.Millisecond, gma.GueltigVon.Offset) &&
                        (gma.GueltigBis == null || gma.GueltigBis >= new DateTimeOffset(tagesdatum.Year, tagesdatum.Month, tagesdatum.Day, tagesdatum.Hour, tagesdatum.Minute, tagesdatum.Second, tagesdatum.Millisecond, gma.GueltigVon.Offset)))
                    {
                        ObservableCollection<Schicht> listSchichtenDerGruppe = SchichtDB.ErmittleSchichtenDerGruppeGueltigAm(gma.GruppeId, tagesdatum);
                        Schicht sec = null;
                        // pairHeute tracks the pair of the current winner, so the two are always
                        // replaced together.
                        UhrzeitPaar pairHeute = null;
                        foreach (Schicht s in listSchichtenDerGruppe)
                        {
                            // Unlike GetWorktime, a Schicht without a pair for the day is not a
                            // candidate here and cannot win.
                            UhrzeitPaar uhrzeitpaar = s.GetZeitdefinition(tagesdatum);
                            if (uhrzeitpaar != null)
                            {
                                // If the start is later than the end, the shift crosses midnight.
                                // For example, 22:00–06:00 on day D becomes D 22:00 to D+1 06:00.
                                // Otherwise both times are placed on tagesdatum.
                                if (uhrzeitpaar.Von != null && uhrzeitpaar.Bis != null && uhrzeitpaar.Von > uhrzeitpaar.Bis)
                                {
                                    uhrzeitpaar.Von = new DateTime(tagesdatum.Year, tagesdatum.Month, tagesdatum.Day, uhrzeitpaar.Von.Value.Hour, uhrzeitpaar.Von.Value.Minute, uhrzeitpaar.Von.Value.Second);
                                    uhrzeitpaar.Bis = new DateTime(tagesdatum.Year, tagesdatum.Month, tagesdatum.Day, uhrzeitpaar.Bis.Value.Hour, uhrzeitpaar.Bis.Value.Minute, uhrzeitpaar.Bis.Value.Second).AddDays(1);
                                }
                                else
                                {
                                    // This branch reads Von.Value and Bis.Value directly. A
                                    // definition with a missing start or end throws
                                    // InvalidOperationException here.
                                    uhrzeitpaar.Von = new DateTime(tagesdatum.Year, tagesdatum.Month, tagesdatum.Day, uhrzeitpaar.Von.Value.Hour, uhrzeitpaar.Von.Value.Minute, uhrzeitpaar.Von.Value.Second);
                                    uhrzeitpaar.Bis = new DateTime(tagesdatum.Year, tagesdatum.Month, tagesdatum.Day, uhrzeitpaar.Bis.Value.Hour, uhrzeitpaar.Bis.Value.Minute, uhrzeitpaar.Bis.Value.Second);
                                }
                                // Uses the same winner rule as GetWorktime: highest Prioritaet,
                                // then highest ZeitprofilPrio, then the first in list order.
                                if (sec == null)
                                {
                                    sec = s;
                                    pairHeute = uhrzeitpaar;
                                }
                                else if (s.Prioritaet > sec.Prioritaet)
                                {
                                    sec = s;
                                    pairHeute = uhrzeitpaar;
                                }
                                else if (s.Prioritaet == sec.Prioritaet)
                                {
                                    if (s.ZeitprofilPrio > sec.ZeitprofilPrio)
                                    {
                                        sec = s;
                                        pairHeute = uhrzeitpaar;
                                    }
                                }
                            }
                        }
                        // Looks one day back, at most one level deep thanks to recursiveCall. A
                        // shift from yesterday that crossed midnight yields a bridge pair from
                        // 00:00 today to yesterday's end time. For example, yesterday's
                        // 22:00–06:00 gives today's 00:00–06:00.
                        if (!recursiveCall && sec != null)
                        {
                            // Runs once per group that has a winner today. The recursive call
                            // returns yesterday's dated pairs. A crossing pair keeps a Von clock
                            // time later than its Bis clock time, and the check below relies on
                            // that.
                            foreach (KeyValuePair<UhrzeitPaar, Schicht> kvp in GetWorkHoursTime(tagesdatum.AddDays(-1), mitarbeiter, isSchichtenModulAktiv, recursiveCall: true))
                            {
                                // The recursive call only returns pairs whose Von and Bis were set
                                // above, so these casts find values.
                                DateTime pairYesterdayVon = (DateTime)kvp.Key.Von;
                                DateTime pairYesterdayBis = (DateTime)kvp.Key.Bis;
                                // A pair counts as crossing midnight when its start clock time is
                                // later than its end clock time, compared by hour and then minute;
                                // seconds are ignored.
                                if (pairYesterdayVon.Hour > pairYesterdayBis.Hour || (pairYesterdayVon.Hour == pairYesterdayBis.Hour && pairYesterdayVon.Minute > pairYesterdayBis.Minute))
                                {
                                    // check if it is an overflow of end time of the schedule
                                    UhrzeitPaar pairBridge = new UhrzeitPaar();
                                    // The bridge is dated on the day of today's winning shift end.
                                    // Only the first crossing pair from yesterday is bridged,
                                    // because of the break that follows.
                                    pairBridge.Von = new DateTime(((DateTime)pairHeute.Bis).Year, ((DateTime)pairHeute.Bis).Month, ((DateTime)pairHeute.Bis).Day, 0, 0, 0);
                                    pairBridge.Bis = new DateTime(((DateTime)pairHeute.Bis).Year, ((DateTime)pairHeute.Bis).Month, ((DateTime)pairHeute.Bis).Day, pairYesterdayBis.Hour, pairYesterdayBis.Minute, pairYesterdayBis.Second);
                                    // The bridge keeps yesterday's shift as its value, so callers
                                    // can tell it apart from today's own shift.
                                    ret.Add(pairBridge, kvp.Value);
                                    break;
                                }
                            }
                        }
                        // The winner's own pair is added after any bridge. It is always a new
                        // entry for that group.
                        if (sec != null)
                        {
                            ret.Add(pairHeute, sec);
                        }
                    }
                }
            }
            // Sorted by start hour only. Pairs with the same start hour keep insertion order
            // because OrderBy is stable, so a bridge at 00:00 comes before a shift starting later
            // that day.
            return ret.OrderBy(pair => pair.Key.Von.Value.Hour).ToList();
        }

        /// <summary>
        /// montagDatum is the first of seven consecutive days; nothing checks that it is a Monday.
        /// Each day picks one winning shift per valid group, using the same rules as
        /// GetWorkHoursTime.
        /// </summary>
        public static List<KeyValuePair<UhrzeitPaar, Schicht>> GetWorkWeeksTime(DateTime montagDatum, Mitarbeiter mitarbeiter, bool isSchichtenModulAktiv, bool recursiveCall = false)
        {
            // Keyed by pair object as in GetWorkHoursTime. Pairs from all seven days collect in
            // one dictionary.
            Dictionary<UhrzeitPaar, Schicht> ret = new Dictionary<UhrzeitPaar, Schicht>();
            if (isSchichtenModulAktiv == true)
            {
                ObservableCollection<Common.Core.GruppenMitarbeiter> listGruppen = DBCache.Instance.GetGruppenMa(mitarbeiter);
                // Memberships are loaded once, and each day checks them again against its own
                // date.
                for (int i = 0; i < 7; i++)
                {
                    DateTime monday = montagDatum.AddDays(i);
                    foreach (Common.Core.GruppenMitarbeiter gma in listGruppen)
                    {
                        if (gma.GueltigVon <= new DateTimeOffset(monday.Year, monday.Month, monday.Day, monday.Hour, monday.Minute, monday.Second, monday.Millisecond, gma.GueltigVon.Offset) &&
                            (gma.GueltigBis == null || gma.GueltigBis >= new DateTimeOffset(monday.Year, monday.Month, monday.Day, monday.Hour, monday.Minute, monday.Second, monday.Millisecond, gma.GueltigVon.Offset)))
                        {
                            ObservableCollection<Schicht> listSchichtenDerGruppe = SchichtDB.ErmittleSchichtenDerGruppeGueltigAm(gma.GruppeId, monday);
                            Schicht sec = null;
                            UhrzeitPaar pairMonday = null;
                            foreach (Schicht s in listSchichtenDerGruppe)
                            {
                                UhrzeitPaar uhrzeitpaar = s.GetZeitdefinition(monday);
                                if (uhrzeitpaar != null)
                                {
                                    // Example: montagDatum D with i = 6 and 22:00–06:00 gives D+6
                                    // 22:00 to D+7 06:00, so the last pair ends after the seven
                                    // days.
                                    if (uhrzeitpaar.Von != null && uhrzeitpaar.Bis != null && uhrzeitpaar.Von > uhrzeitpaar.Bis)
                                    {
                                        uhrzeitpaar.Von = new DateTime(monday.Year, monday.Month, monday.Day, uhrzeitpaar.Von.Value.Hour, uhrzeitpaar.Von.Value.Minute, uhrzeitpaar.Von.Value.Second);
                                        uhrzeitpaar.Bis = new DateTime(monday.Year, monday.Month, monday.Day, uhrzeitpaar.Bis.Value.Hour, uhrzeitpaar.Bis.Value.Minute, uhrzeitpaar.Bis.Value.Second).AddDays(1);
                                    }
                                    else
                                    {
                                        uhrzeitpaar.Von = new DateTime(monday.Year, monday.Month, monday.Day, uhrzeitpaar.Von.Value.Hour, uhrzeitpaar.Von.Value.Minute, uhrzeitpaar.Von.Value.Second);
                                        uhrzeitpaar.Bis = new DateTime(monday.Year, monday.Month, monday.Day, uhrzeitpaar.Bis.Value.Hour, uhrzeitpaar.Bis.Value.Minute, uhrzeitpaar.Bis.Value.Second);
                                    }
                                    if (sec == null)
                                    {
                                        sec = s;
                                        pairMonday = uhrzeitpaar;
                                    }
                                    else if (s.Prioritaet > sec.Prioritaet)
                                    {
                                        sec = s;
                                        pairMonday = uhrzeitpaar;
                                    }
                                    else if (s.Prioritaet == sec.Prioritaet)
                                    {
                                        if (s.ZeitprofilPrio > sec.ZeitprofilPrio)
                                        {
                                            sec = s;
                                            pairMonday = uhrzeitpaar;
                                        }
                                    }
                                }
                            }
                            // Only the first day looks back to the previous day. Unlike the daily
                            // version, the bridge is added only when yesterday's crossing pair
                            // belongs to the same shift that won on the first day.
                            if (i == 0 && !recursiveCall && sec != null)
                            {
                                // The look-back goes to the day before montagDatum through
                                // GetWorkHoursTime with recursiveCall set, so it does not look
                                // back any further.
                                foreach (KeyValuePair<UhrzeitPaar, Schicht> kvp in GetWorkHoursTime(monday.AddDays(-1), mitarbeiter, isSchichtenModulAktiv, recursiveCall: true))
                                {
                                    DateTime pairYesterdayVon = (DateTime)kvp.Key.Von;
                                    DateTime pairYesterdayBis = (DateTime)kvp.Key.Bis;
                                    if (kvp.Value.Equals(sec) && (pairYesterdayVon.Hour > pairYesterdayBis.Hour || (pairYesterdayVon.Hour == pairYesterdayBis.Hour && pairYesterdayVon.Minute > pairYesterdayBis.Minute)))
                                    {
                                        // check if it is an overflow of end time of the schedule
                                        UhrzeitPaar pairBridge = new UhrzeitPaar();
                                        pairBridge.Von = new DateTime(((DateTime)pairMonday.Bis).Year, ((DateTime)pairMonday.Bis).Month, ((DateTime)pairMonday.Bis).Day, 0, 0, 0);
                                        pairBridge.Bis = new DateTime(((DateTime)pairMonday.Bis).Year, ((DateTime)pairMonday.Bis).Month, ((DateTime)pairMonday.Bis).Day, pairYesterdayBis.Hour, pairYesterdayBis.Minute, pairYesterdayBis.Second);
                                        // The bridge is stored under sec. The check above makes
                                        // sure sec equals yesterday's Schicht.
                                        ret.Add(pairBridge, sec);
                                        break;
                                    }
                                }
                            }
                            // Each valid group adds at most one pair per day, so one week yields
                            // at most seven pairs per group plus one bridge.
                            if (sec != null)
                            {
                                ret.Add(pairMonday, sec);
                            }
                        }
                    }
                }
            }
            // Sorted by full start date and time, because pairs span seven days.
            return ret.OrderBy(pair => pair.Key.Von.Value).ToList();
        }

        /// <summary>
        /// Returns null both when the user row is missing and when the column is NULL.
        /// </summary>
        public static Nullable<ulong> GetStellvertreterGruppeId(ulong userId)
        {
            // Starts as null; the last row read decides the result.
            Nullable<ulong> ret = null;

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SQL_SELECT_STELLVERTRETERGRUPPE_ID;
                sqlCommand.Parameters.Clear();
                sqlCommand.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = userId;
                sqlConnection.Open();
                SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                if (sqlDataReader.HasRows)
                {
                    while (sqlDataReader.Read())
                    {
                        // A NULL column gives null, the same as a missing row.
                        object tmp = sqlDataReader["StellvertreterGruppe"];
                        if (tmp == DBNull.Value)
                        {
                            ret = null;
                        }
                        else
                        {
                            ret = (ulong)(long)tmp;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerGetStellvertreterGruppeId", e);
            }
            finally
            {
                sqlConnection.Close();
            }
            return ret;
        }

        public static bool UpdateStellvertreterGruppeId(ulong userId, Nullable<ulong> stellvertreterGruppeId)
        {
            bool ret = false;

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SQL_UPDATE_STELLVERTRETERGRUPPE_ID;
                sqlCommand.Parameters.Clear();
                sqlCommand.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = userId;
                if (stellvertreterGruppeId.HasValue)
                {
                    // A null group ID is written as NULL in the column.
                    sqlCommand.Parameters.Add("@GRUPPE_ID", SqlDbType.BigInt).Value = stellvertreterGruppeId;
                }
                else
                {
                    sqlCommand.Parameters.Add("@GRUPPE_ID", SqlDbType.BigInt).Value = DBNull.Value;
                }
                AddTrackingDataUpdate(sqlCommand);
                sqlConnection.Open();
                sqlCommand.ExecuteNonQuery();
                // true is returned even when no user row matched.
                ret = true;
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerUpdateStellvertreterGruppeId", e);
            }
            finally
            {
                sqlConnection.Close();
            }
            return ret;
        }

        public static DateTime? GetLeaveExpiration(ulong userId, int year)
        {
            // Forwards to GetLeaveExpirationV3.
            return SingletoneUM.Instance.am.GetLeaveExpirationV3(userId, year);
        }

        public static AbsenceUser GetFirstAvailableLeaderForUserEntryMail(User user, CalendarEntry cal, bool excludeDeputy)
        {
            // The fourth argument true is fixed here.
            return SingletoneUM.Instance.am.GetFirstAvailableLeaderForUserEntryMail(user, cal, excludeDeputy, true);
        }

        public static AbsenceUser GetUserOrDefault(ulong userId, bool minimizeData = false)
        {
            return SingletoneUM.Instance.am.GetUserOrDefault(userId, minimizeData);
        }

        public static void SetUserEntryDate(ulong userId, DateTime EntryDate)
        {
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SQL_UPDATE_USER_ENTRYDATE;
                sqlCommand.Parameters.Clear();
                sqlCommand.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = userId;
                // A SQL DateTime parameter needs a date from 1753 on.
                sqlCommand.Parameters.Add("@ENTRY_DATE", SqlDbType.DateTime).Value = EntryDate;
                AddTrackingDataUpdate(sqlCommand);
                sqlConnection.Open();
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("SetUserEntryDate", e);
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        public static void SetUserRetirementDate(ulong userId, DateTime retirementDate)
        {
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SQL_UPDATE_USER_RETIREMENT;
                sqlCommand.Parameters.Clear();
                sqlCommand.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = userId;
                // A date before 1900-01-02 makes SQL_SELECT_LOGIN_USER treat the user as not
                // retired.
                sqlCommand.Parameters.Add("@RETIREMENT_DATE", SqlDbType.DateTime).Value = retirementDate;
                AddTrackingDataUpdate(sqlCommand);
                sqlConnection.Open();
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("SetUserEntryDate", e);
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        public static AbsenceUser GetUserWithFullCalculationDetailsEx(ulong userId, DateTime startDate, DateTime endDate, bool fillCalculationHolidays, bool loadInvisibles = true)
        {
            // false is fixed in the fifth position, before loadInvisibles.
            return SingletoneUM.Instance.am.GetUserWithFullCalculationDetailsEx(userId, startDate, endDate, fillCalculationHolidays, false, loadInvisibles);
        }

        public static CalendarEntryList GetOvertimeEntriesOfUser(AbsenceUser usr, DateTime startDate, DateTime endDate, bool getdep = true, bool getchanger = true)
        {
            // true is added as the last argument.
            return SingletoneUM.Instance.am.GetOvertimeEntriesOfUser(usr, startDate, endDate, getdep, getchanger, true);
        }

        public static List<AbsenceUser> GetUserListForCalendar(bool loadAliases, int appVisible)
        {
            return SingletoneUM.Instance.am.GetUserListForCalendar(loadAliases, appVisible);
        }

        public static void SaveObligatorySubstitutesNumber(ulong userId, int obligatorySubstitutesNumber)
        {
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SQL_UPDATE_USER_OBLIGATORY_SUBSTITUTES;
                sqlCommand.Parameters.Clear();
                sqlCommand.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = userId;
                // The number is written as given; this method does not check its range.
                sqlCommand.Parameters.Add("@OBLIGATORY_NUMBER", SqlDbType.Int).Value = obligatorySubstitutesNumber;
                AddTrackingDataUpdate(sqlCommand);
                sqlConnection.Open();
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("SaveObligatorySubstitutesNumber", e);
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        /// <summary>
        /// Only deputy numbers 1 to 5 map to a column. Any other number leaves the column name
        /// empty, the statement fails, and the error is wrapped in SystemException.
        /// </summary>
        public static void UpdateDefaultDeputy(ulong userId, int deputyNo, Nullable<ulong> deputyId)
        {
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                String propName = "";
                // Maps deputy numbers 1 to 5 to the five deputy columns.
                switch (deputyNo)
                {
                    case 1:
                        propName = "defaultDeputyID";
                        break;
                    case 2:
                        propName = "defaultDeputy2ID";
                        break;
                    case 3:
                        propName = "defaultDeputy3ID";
                        break;
                    case 4:
                        propName = "defaultDeputy4ID";
                        break;
                    case 5:
                        propName = "defaultDeputy5ID";
                        break;
                }
                // Example: deputyNo 3 builds UPDATE [User] SET defaultDeputy3ID = @DEFAULTDEPUTY
                // WHERE userID = @USR_ID.
                string query = string.Format(SQL_UPDATE_USER_DEFAULTDEPUTY, propName);

                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = query;
                sqlCommand.Parameters.Clear();
                sqlCommand.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = userId;
                // A null deputyId clears the column with NULL.
                if (deputyId.HasValue)
                {
                    sqlCommand.Parameters.Add("@DEFAULTDEPUTY", SqlDbType.BigInt).Value = deputyId.Value;
                }
                else
                {
                    sqlCommand.Parameters.Add("@DEFAULTDEPUTY", SqlDbType.BigInt).Value = DBNull.Value;
                }
                AddTrackingDataUpdate(sqlCommand);
                sqlConnection.Open();
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("UpdateDefaultDeputy", e);
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        /// <summary>
        /// A missing row or a value that cannot be converted yields false.
        /// </summary>
        public static bool GetUserProperty1(ulong userId)
        {
            bool ret = false;

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SQL_SELECT_USERPROPERTY_1;
                sqlCommand.Parameters.Clear();
                sqlCommand.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = userId;
                sqlConnection.Open();
                SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                if (sqlDataReader.HasRows)
                {
                    while (sqlDataReader.Read())
                    {
                        // The last row read wins; a NULL value becomes false.
                        ret = ObjectExtensions.ToBoolOrDefault(sqlDataReader["userProperty1"], false);
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("GetUserProperty1", e);
            }
            finally
            {
                sqlConnection.Close();
            }
            return ret;
        }

        /// <summary>
        /// A missing row yields 0.
        /// </summary>
        public static int GetObligatorySubstitutesNumber(ulong userId)
        {
            int ret = 0;

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SQL_SELECT_OBLIGATORY_SUBSTITUTES;
                sqlCommand.Parameters.Clear();
                sqlCommand.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = userId;
                sqlConnection.Open();
                SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                if (sqlDataReader.HasRows)
                {
                    while (sqlDataReader.Read())
                    {
                        // A NULL column is turned into an int by ObjectExtensions.ToIntOrDefault
                        // with its own default.
                        ret = ObjectExtensions.ToIntOrDefault(sqlDataReader["obligatorySubstitutes"]);
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("GetObligatorySubstitutesNumber", e);
            }
            finally
            {
                sqlConnection.Close();
            }
            return ret;
        }

        public static AuthorisationList GetUserAuthorisation(User user)
        {
            return SingletoneUM.Instance.am.GetUserAuthorisation(user);
        }
        
        public static decimal GetDefaultAnnualLeave(User user)
        {
            return SingletoneUM.Instance.am.GetDefaultAnnualLeave(user);
        }
        
        public static List<AbsenceUser> GetExclusionUsers(ulong userId)
        {
            return SingletoneUM.Instance.am.GetExclusionUsers(userId);
        }
        
        public static void SetAuthenticatedOfLoggedUser(bool value)
        {
            // Changes only the in-memory LoggedUser object; nothing is written to the database.
            SingletoneUM.Instance.am.LoggedUser.Authenticated = value;
        }

        public static int UserOOFPresenteTime(AbsenceUser user, DateTime searchDate)
        {
            return SingletoneUM.Instance.am.UserOOFPresenteTime(user, searchDate);
        }

        public static List<AbsenceUser> GetLeadersForUser(User user)
        {
            return SingletoneUM.Instance.am.GetLeadersForUser(user);
        }

        public static List<AbsenceUser> GetSubordinateUsersForUser(ulong userId, bool ignoreInherited)
        {
            // ToList copies the sequence into a new list that callers can change without touching
            // the source.
            return SingletoneUM.Instance.am.ZE_GetSubordinateUsersForUser(userId, ignoreInherited).ToList();
        }

        public static bool SetExclusionUsers(ulong userId, List<ulong> exclUsers)
        {
            return SingletoneUM.Instance.am.SetExclusionUsers(userId, exclUsers);
        }

        public static bool SaveISOCardId(ulong userId, long isoCardId)
        {
            // The (long) cast runs unchecked, so a userId above long.MaxValue wraps to a negative
            // number.
            return SingletoneUM.Instance.am.SaveISOCardId((long)userId, isoCardId);
        }

        /// <summary>
        /// A missing row or a NULL card ID yields 0.
        /// </summary>
        public static long GetISOCardId(ulong userId)
        {
            long ret = 0;
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection sqlConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SQL_SELECT_ISO_CARD_ID;
                sqlCommand.Parameters.Clear();
                sqlCommand.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = userId;
                sqlConnection.Open();
                SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                if (sqlDataReader.HasRows)
                {
                    while (sqlDataReader.Read())
                    {
                        // A NULL card ID becomes 0 through the default passed here.
                        ret = ObjectExtensions.ToLongOrDefault(sqlDataReader["isoCardId"], 0);
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.Undefined);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("GetISOCardId", e);
            }
            finally
            {
                sqlConnection.Close();
            }
            return ret;
        }
    }
}
