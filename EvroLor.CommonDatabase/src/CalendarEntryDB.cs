/*
 * Gives the rest of the program static access to calendar entries, entry types, their change
 * history and their deputies. Most members forward to the absence manager at
 * SingletoneUM.Instance.am. The others run the SQL constants declared here directly, and each such
 * call creates its own SqlConnection from SingletoneDBConnection, opens it, reads or updates, and
 * closes it in a finally block. Failures are logged through AppLogManager and rethrown as a
 * SystemException carrying a message key, except in GetCalendarEntrieLightType, which returns
 * null. The list readers take each entry's current status from its newest change row and skip
 * entries that have none.
 */
using Evrolor.Common;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data.Exceptions;
using EvroLor.AbsenceManagement;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data;
using EvroLor.Utils.Data.BL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using EvroLor.Common.Exceptions;

using System.Windows.Media;
using System.Drawing;

namespace EvroLor.CommonDatabase
{
    /// <summary>
    /// Every member is static, so the class keeps no instance state and its methods can be called
    /// in any order. The command timeout SQL_COMMAND_TIME_OUT used by each direct query is not
    /// declared here and comes through the base class BaseDB.
    /// </summary>
    public class CalendarEntryDB : BaseDB
    {
        /// <summary>
        /// Lists the change rows of all entries whose change type has a displayPriority, newest
        /// first. GetCalendarEntrieLightAllUsers depends on this order: List.Find returns the first
        /// match, and that is then each entry's newest displayable change. Each string fragment
        /// carries its own leading or trailing space, and removing one would run two SQL words
        /// together.
        /// </summary>
        public const string SQL_SELECT_ALL_ENTRY_CHANGE = "SELECT changeDateTime, CalendarEntryChange.calendarEntryChangeTypeID AS calendarEntryChangeTypeID, calendarEntryID" +
                                                 " FROM CalendarEntryChange, CalendarEntryChangeType" +
                                                 " WHERE CalendarEntryChange.calendarEntryChangeTypeID = CalendarEntryChangeType.calendarEntryChangeTypeID" +
                                                 " AND displayPriority IS NOT NULL " +
                                                 " ORDER BY changeDateTime DESC";

        /// <summary>
        /// This matches entries that start inside [start, end) or end inside [start, end). An entry
        /// that begins before the range and ends at or after its end is counted too.
        /// </summary>
        public const string SQL_COUNT_SELECT_CALENDAR_ENTRIES = "SELECT COUNT(*) FROM CalendarEntry, CalendarEntryType" +
                                                    " WHERE CalendarEntry.calendarEntryTypeID = CalendarEntryType.calendarEntryTypeID" +
                                                    " AND CalendarEntry.userID = @USER_ID AND CalendarEntry.visible = 1" +
                                                    " AND ((CalendarEntry.entryStart >= @ENTRY_START AND CalendarEntry.entryStart < @ENTRY_END)" +
                                                    " OR (CalendarEntry.entryEnd < @ENTRY_END AND CalendarEntry.entryEnd >= @ENTRY_START)" +
                                                    " OR (CalendarEntry.entryStart < @ENTRY_START AND CalendarEntry.entryEnd >= @ENTRY_END))";

        /// <summary>
        /// The overlap test is the same as for the count query, so an entry spanning the whole
        /// range is also included here. The type columns come from the join, so entries whose type
        /// row is missing are not returned.
        /// </summary>
        public const string SQL_SELECT_CALENDARENTRY_LIGHT = "SELECT calendarEntryID, entryStart, entryEnd, " +
                                        "CalendarEntryType.calendarEntryTypeID AS typeID, calendarEntryType, calendarEntryType_DE, shortName, foreColor, backColor, deputyID, " +
                                        "serialCalendarEntryID, groupId, comment, calendarEntryDayTimeID, StartNachmittag, EndVormittag, " +
                                        "calendarEntryClassID, prioritaet, deputyActivation " +
                                        "FROM CalendarEntry, CalendarEntryType " +
                                        "WHERE CalendarEntry.calendarEntryTypeID = CalendarEntryType.calendarEntryTypeID AND userID = @USER_ID AND CalendarEntry.visible = @VISIBLE " +
                                        "AND ((entryStart >= @ENTRY_START AND entryStart < @ENTRY_END) OR (entryEnd < @ENTRY_END AND entryEnd >= @ENTRY_START) OR (entryStart < @ENTRY_START AND entryEnd >= @ENTRY_END))";

        /// <summary>
        /// Returns the newest change of one entry, counting only change types that have a
        /// displayPriority. Changes of types without one cannot be seen through this query.
        /// GetLastEntryChange uses it by default, and GetLastEntryChangeWithDate always uses it.
        /// </summary>
        public const string SQL_SELECT_LAST_ENTRY_CHANGE = "SELECT TOP 1 changerUserID, changeDateTime, CalendarEntryChange.calendarEntryChangeTypeID AS calendarEntryChangeTypeID, changeGuid" +
                                                           " FROM CalendarEntryChange, CalendarEntryChangeType" +
                                                           " WHERE CalendarEntryChange.calendarEntryChangeTypeID = CalendarEntryChangeType.calendarEntryChangeTypeID" +
                                                           " AND displayPriority IS NOT NULL " +
                                                           " AND calendarEntryID = @ENTRY_ID" +
                                                           " ORDER BY changeDateTime DESC";

        /// <summary>
        /// Same as SQL_SELECT_LAST_ENTRY_CHANGE but without the displayPriority filter, so the
        /// newest change of any type counts. GetLastEntryChange picks it when
        /// withNullDisplayPriority is true.
        /// </summary>
        public const string SQL_SELECT_LAST_ENTRY_CHANGE_WITH_NULL = "SELECT TOP 1 changerUserID, changeDateTime, CalendarEntryChange.calendarEntryChangeTypeID AS calendarEntryChangeTypeID, changeGuid" +
                                                           " FROM CalendarEntryChange, CalendarEntryChangeType" +
                                                           " WHERE CalendarEntryChange.calendarEntryChangeTypeID = CalendarEntryChangeType.calendarEntryChangeTypeID" +
                                                           " AND calendarEntryID = @ENTRY_ID" +
                                                           " ORDER BY changeDateTime DESC";

        /// <summary>
        /// Returns the two newest displayable changes of one entry, newest first.
        /// GetEntryPreviousChange uses only the second row.
        /// </summary>
        public const string SQL_SELECT_LAST_TWO_ENTRY_CHANGE = "SELECT TOP 2 changerUserID, changeDateTime, CalendarEntryChange.calendarEntryChangeTypeID AS calendarEntryChangeTypeID, changeGuid" +
                                                           " FROM CalendarEntryChange, CalendarEntryChangeType" +
                                                           " WHERE CalendarEntryChange.calendarEntryChangeTypeID = CalendarEntryChangeType.calendarEntryChangeTypeID" +
                                                           " AND displayPriority IS NOT NULL " +
                                                           " AND calendarEntryID = @ENTRY_ID" +
                                                           " ORDER BY changeDateTime DESC";

        /// <summary>
        /// Returns the entry that starts earliest among those with the given visible flag. When
        /// several entries share the same entryStart, SQL gives no defined order, so any one of
        /// them may be returned.
        /// </summary>
        public const string SQL_SELECT_ERSTE_ENTRY = "SELECT TOP 1 calendarEntryID, entryStart, entryEnd FROM CalendarEntry WHERE visible = @VISIBLE ORDER BY entryStart ASC";


        /// <summary>
        /// This overlap test is inclusive on both sides and catches entries spanning the range,
        /// as the single-user query does. Callers pass dates cut to midnight, so end-day entries
        /// starting after 00:00 fall outside it.
        /// </summary>
        public const string SQL_SELECT_CALENDARENTRY_LIGHT_ALL_USERS = "SELECT userID, calendarEntryID, calendarEntryTypeID, entryStart, entryEnd, " +
                                        " deputyID, deputy2Id, deputy3Id, deputy4Id, deputy5Id, status1, status2, status3, status4, status5," +
                                        " serialCalendarEntryID, groupId, comment, calendarEntryDayTimeID, StartNachmittag, EndVormittag " +
                                        "FROM CalendarEntry " +
                                        "WHERE visible = @VISIBLE AND (entryEnd >= @ENTRY_START  AND entryStart <= @ENTRY_END)";

        /// <summary>
        /// Reads one entry by ID from CalendarEntry alone. There is no type join and no visible
        /// filter, so hidden entries and entries without a type row are found too, and the type is
        /// given only as calendarEntryTypeID. It returns all five deputy IDs and their five status
        /// columns.
        /// </summary>
        public const string SQL_SELECT_CALENDARENTRY_LIGHT_BY_ID = "SELECT userID, calendarEntryID, calendarEntryTypeID, entryStart, entryEnd, " +
                                        " deputyID, deputy2Id, deputy3Id, deputy4Id, deputy5Id, status1, status2, status3, status4, status5," +
                                        " serialCalendarEntryID, groupId, comment, calendarEntryDayTimeID, StartNachmittag, EndVormittag " +
                                        "FROM CalendarEntry " +
                                        "WHERE calendarEntryID = @ENTRY_ID";

        /// <summary>
        /// Updates deputies two to five only. The first deputy in deputyID is left unchanged by
        /// this statement.
        /// </summary>
        private const string SQL_DEPUTYS_SAVE = "UPDATE CalendarEntry " +
                                   "SET deputy2Id = @DEPUTY_2_ID, deputy3Id = @DEPUTY_3_ID, deputy4Id = @DEPUTY_4_ID, deputy5Id = @DEPUTY_5_ID " +
                                   "WHERE calendarEntryID = @ENTRY_ID";

        /// <summary>
        /// Reads back the same four deputy columns that SQL_DEPUTYS_SAVE writes.
        /// </summary>
        private const string SQL_DEPUTYS_SELECT = "SELECT deputy2Id, deputy3Id, deputy4Id, deputy5Id " +
                                   "FROM CalendarEntry " +
                                   "WHERE calendarEntryID = @ENTRY_ID";

        /// <summary>
        /// Reads one type row without checking isDeleted, so soft-deleted types are still returned
        /// by GetCalendarEntrieLightType.
        /// </summary>
        public const string SQL_SELECT_CALENDARENTRY_TYPE_LIGHT = "SELECT calendarEntryType, calendarEntryClassID, calendarEntryType_DE, shortName, foreColor, backColor, ignoreVisibleALTA, visible, isAbsence, prioritaet, deputyActivation, isCommentVisible, workdayRate, noWorkdayRate " +
                                                                        "FROM CalendarEntryType " +
                                                                        "WHERE calendarEntryTypeID = @TYPE_ID";

        /// <summary>
        /// Changes only the visible flag of one entry. The count query requires visible = 1, and
        /// the light readers filter on the flag they are given. A hidden entry therefore drops out
        /// of the count and out of any light list read with visible = true.
        /// </summary>
        private const string SQL_VISIBLE_SAVE = "UPDATE CalendarEntry " +
                                  "SET visible = @VISIBLE " +
                                  "WHERE calendarEntryID = @ENTRY_ID";

        /// <summary>
        /// Overwrites calendarEntryDayTimeID of one entry. The light readers turn a null in this
        /// column into ALL_DAY.
        /// </summary>
        private const string SQL_EntryDayTime_SAVE = "UPDATE CalendarEntry " +
                                           "SET calendarEntryDayTimeID = @DAYTIME " +
                                           "WHERE calendarEntryID = @ENTRY_ID";

        /// <summary>
        /// Stores the overtime minutes that SQL_SELECT_CALENDARENTRY_OF_TYP later reads back as
        /// overTimeMinutes.
        /// </summary>
        private const string SQL_UPDATE_OVET_TIMEE = "UPDATE CalendarEntry " +
                                  "SET overTimeMinutes = @OVER_TIME " +
                                  "WHERE calendarEntryID = @ENTRY_ID";
        #region Neu1216
        /// <summary>
        /// Selects the visible entries of one type. Because of the join with CalendarEntryType,
        /// entries whose type row is missing are dropped. GetCalendarEntrysOfTyp casts
        /// overTimeMinutes to int, so every selected row needs a non-null value there.
        /// </summary>
        public const string SQL_SELECT_CALENDARENTRY_OF_TYP = "SELECT calendarEntryID, userID, CalendarEntryType.calendarEntryTypeID AS typeID, overTimeMinutes FROM CalendarEntry, CalendarEntryType WHERE CalendarEntry.calendarEntryTypeID = CalendarEntryType.calendarEntryTypeID AND CalendarEntry.calendarEntryTypeID = @TYP_ID AND CalendarEntry.visible = 1";

        /// <summary>
        /// Among the non-deleted types of a class, returns the one with the highest
        /// calendarEntryTypeID, because TOP 1 takes the first row of the descending order.
        /// </summary>
        public const string SQL_SELECT_CALENDARENTRY_OF_CLASS = "SELECT TOP 1 calendarEntryTypeID, calendarEntryType, calendarEntryType_DE FROM CalendarEntryType WHERE calendarEntryClassID = @CLASS_ID AND isDeleted = 0 ORDER BY calendarEntryTypeID DESC";

        #endregion
        /// <summary>
        /// Forwards all arguments to the manager and copies the resulting sequence into a new List
        /// with ToList. Adding or removing items in the returned list does not change the manager's
        /// sequence.
        /// </summary>
        public static List<EvroLor.Utils.CalendarEntry> GetCalculationEntriesOfUser(EvroLor.Utils.AbsenceUser absUser, System.DateTime startDate, System.DateTime endDate, bool cutEntries, bool overrideAuthenticated = false, bool loadInvisibles = true)
        {
            return SingletoneUM.Instance.am.GetCalculationEntriesOfUser(absUser, startDate, endDate, cutEntries, overrideAuthenticated, loadInvisibles).ToList();
        }


        /// <summary>
        /// Calls a static method on AbsenceManager directly rather than going through the manager
        /// instance used by the other forwarding members.
        /// </summary>
        public static EvroLor.Utils.CalendarEntry CutEntryForCalculation(EvroLor.Utils.CalendarEntry calEntry)
        {
            return AbsenceManagement.AbsenceManager.CutEntryForCalculation(calEntry);
        }

        /// <summary>
        /// Passes the entry ID to the manager's MailNochmalSenden and returns nothing. Any
        /// exception raised there reaches the caller unchanged.
        /// </summary>
        public static void MailNochmalSenden(ulong entryId)
        {
            SingletoneUM.Instance.am.MailNochmalSenden(entryId);
        }

        /// <summary>
        /// Forwards to the manager and always passes false as the last argument, which callers of
        /// this wrapper cannot set.
        /// </summary>
        public static CalendarEntryList GetCalendarEntriesOfUsers(IEnumerable<AbsenceUser> users, System.DateTime startDate, System.DateTime endDate, bool overrideAuthenticated = false, bool adjustDates = true, bool loadInvisibles = true, bool preFillCache = false)
        {
            return SingletoneUM.Instance.am.GetCalendarEntriesOfUsers(users, startDate, endDate, overrideAuthenticated, adjustDates, loadInvisibles, preFillCache, false);
        }


        /// <summary>
        /// Like GetCalendarEntriesOfUsers, this works for a single user ID and always passes false
        /// as the manager's last argument.
        /// </summary>
        public static CalendarEntryList GetCalendarEntriesOfUser(ulong userID, DateTime startDate, DateTime endDate, bool adjustDates = true, bool loadInvisibles = true, bool preFillCache = false)
        {
            return SingletoneUM.Instance.am.GetCalendarEntriesOfUser(userID, startDate, endDate, adjustDates, loadInvisibles, preFillCache, false);
        }


        /// <summary>
        /// Forwards all six arguments in the same order and returns the manager's list unchanged.
        /// </summary>
        public static CalendarEntryList GetOvertimeEntriesOfUser(AbsenceUser user, DateTime startDate, DateTime endDate, bool getdep = true, bool getchanger = true, bool adjustDates = true)
        {
            return SingletoneUM.Instance.am.GetOvertimeEntriesOfUser(user, startDate, endDate, getdep, getchanger, adjustDates);
        }

        /// <summary>
        /// A null type list from the manager is treated as a failed login. It is logged at info
        /// level and raised as UnknownUserException with the key MsgLoginFailUser, so this method
        /// never returns null.
        /// </summary>
        public static CalendarEntryTypeList GetCalendarEntryTypes()
        {
            var mgr = SingletoneUM.Instance.am;
            var retVal = mgr.GetCalendarEntryTypes();
            if (retVal != null)
            {
                return retVal;
            }
            else
            {
                AppLogManager.Info("MsgLoginFailUser, GetCalendarEntryTypes");
                throw new UnknownUserException("MsgLoginFailUser");
            }
        }

        /// <summary>
        /// Applies the same rule as GetCalendarEntryTypes: a null result from the manager is logged
        /// and turned into UnknownUserException, so callers never receive null.
        /// </summary>
        public static CalendarEntryTypeApprovalSettingList GetCalendarEntryApprovalSettingsOfUser(User user)
        {
            var mgr = SingletoneUM.Instance.am;
            var retVal = mgr.GetCalendarEntryApprovalSettingsOfUser(user);
            if (retVal != null)
            {
                return retVal;
            }
            else
            {
                AppLogManager.Info("MsgLoginFailUser, GetCalendarEntryApprovalSettingsOfUser");
                throw new UnknownUserException("MsgLoginFailUser");
            }
        }

        /// <summary>
        /// Returns whatever the manager returns. Unlike the two list getters above, no null check
        /// is made here.
        /// </summary>
        public static CalendarEntryType GetCalendarEntryTypeByID(int typeID)
        {
            var mgr = SingletoneUM.Instance.am;
            return mgr.GetCalendarEntryTypeByID(typeID);
        }

        /// <summary>
        /// Builds a minimal CalendarEntry for each visible entry of one type, filling the ID, type
        /// ID, user ID and overtime minutes, plus at most one change: the newest displayable one
        /// from GetLastEntryChange. That call opens its own connection for every row while this
        /// reader stays open, so n rows cost n + 1 queries. An empty result gives an empty list,
        /// not null.
        /// </summary>
        public static List<CalendarEntry> GetCalendarEntrysOfTyp(int typeID)
        {
            List<EvroLor.Utils.CalendarEntry> retval = new List<EvroLor.Utils.CalendarEntry>();

            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT; //5 min.
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_SELECT_CALENDARENTRY_OF_TYP;
                cmd.Parameters.Add("@TYP_ID", SqlDbType.Int).Value = typeID;

                conn.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        EvroLor.Utils.CalendarEntry calEntry = new EvroLor.Utils.CalendarEntry();

                        // The BIGINT column arrives as a boxed long. A boxed value can only be
                        // unboxed to its exact type, so it is unboxed to long first and then
                        // converted to ulong.
                        calEntry.ID = (ulong)(long)reader["calendarEntryID"];
                        // The change is optional: an entry whose only changes are of types without
                        // a displayPriority gets an empty ChangeEntries list but is still
                        // returned.
                        EvroLor.Utils.CalendarEntryChange calEntryChange = GetLastEntryChange(calEntry.ID);
                        if (calEntryChange != null)
                        {
                            calEntry.ChangeEntries.Add(calEntryChange);
                        }
                        calEntry.Type = new EvroLor.Utils.CalendarEntryType();
                        calEntry.Type.ID = (int) reader["typeID"];
                        calEntry.UserID = (ulong) (long) reader["userID"];
                        calEntry.OverTime = (int) reader["overTimeMinutes"];

                        retval.Add(calEntry);
                    }

                }
            }
            catch (Exception exc)
            {
                // Every failure, including a failed cast on a column, is logged and rethrown
                // wrapped with the message key. The finally block still closes the connection.
                AppLogManager.Error(exc);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb-GetCalendarEntrysOfTyp", exc);
            }
            finally
            {
                conn.Close();
            }
            return retval;

        }

        /// <summary>
        /// Returns the newest non-deleted type of a class with its ID, class and display name
        /// filled in, or null when the class has no such type. The loop body runs at most once
        /// because the query uses TOP 1.
        /// </summary>
        public static CalendarEntryType GetCalendarEntrysOfClass(string entryClassId)
        {
            EvroLor.Utils.CalendarEntryType firstTypeOfClass = null;

            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT; //5 min.
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_SELECT_CALENDARENTRY_OF_CLASS;
                cmd.Parameters.Add("@CLASS_ID", SqlDbType.VarChar).Value = entryClassId;

                conn.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {                        
                        firstTypeOfClass = new EvroLor.Utils.CalendarEntryType();
                        firstTypeOfClass.ID = (int)reader["calendarEntryTypeID"];
                        firstTypeOfClass.CalClass = entryClassId;
                        // Picks the display name: a German name that is not blank wins, then the
                        // English name, then the placeholder "!". For example,
                        // calendarEntryType_DE = "  " with calendarEntryType = "Holiday" gives
                        // "Holiday". The light readers below repeat this fallback.
                        if ((reader["calendarEntryType_DE"] != System.DBNull.Value) && (!String.IsNullOrWhiteSpace((string)reader["calendarEntryType_DE"])))
                        {
                            firstTypeOfClass.AbsName = (string)reader["calendarEntryType_DE"];
                        }
                        else if (reader["calendarEntryType"] != System.DBNull.Value)
                        {
                            firstTypeOfClass.AbsName = (string)reader["calendarEntryType"];
                        }
                        else
                        {
                            firstTypeOfClass.AbsName = "!";
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb-GetCalendarEntrysOfClass", exc);
            }
            finally
            {
                conn.Close();
            }
            return firstTypeOfClass;
        }

        /// <summary>
        /// Forwards the type to the manager and returns the int the manager gives back.
        /// </summary>
        public static int SetCalendarEntryType(EvroLor.Utils.CalendarEntryType caltype)
        {
            var mgr = SingletoneUM.Instance.am;
            return mgr.SetCalendarEntryType(caltype);
        }

        /// <summary>
        /// Marks the type as deleted instead of removing its row, so the joins in the entry queries
        /// still find the type for existing entries. SQL Server converts the string '1' implicitly
        /// to the column's type, and the tab is the whitespace before WHERE.
        /// </summary>
        private const string SQL_DELETE_CALENDAR_ENTRY_TYPE = "UPDATE CalendarEntryType SET isDeleted = '1'\t" +
                                                              "WHERE calendarEntryTypeID = @calendarEntryTypeID";

        /// <summary>
        /// IDs below 1 are rejected with false before any connection is opened. Otherwise the
        /// method returns true once the update has run, because the affected-row count is not
        /// checked, and a database error throws instead of returning.
        /// </summary>
        public static bool DeleteCalendarEntryType(EvroLor.Utils.CalendarEntryType calType)
        {
            if (calType.ID < 1)
            {
                return false;
            }

            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT; //5 min.
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_DELETE_CALENDAR_ENTRY_TYPE;
                // The int ID is sent as a BigInt parameter. The widening from int keeps every
                // value unchanged.
                cmd.Parameters.Add("@calendarEntryTypeID", SqlDbType.BigInt).Value = calType.ID;

                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb_DeleteCalendarEntryType", exc);
            }
            finally
            {
                conn.Close();
            }

            return true;
        }

        /// <summary>
        /// Forwards the user ID and type to the manager and returns its bool result.
        /// </summary>
        public static bool DeleteCalendarEntryApprovalSettingOfUser(ulong userId, EvroLor.Utils.CalendarEntryType calType)
        {
            var mgr = SingletoneUM.Instance.am;

            return mgr.DeleteCalendarEntryApprovalSettingOfUser(userId, calType);
        }

        /// <summary>
        /// Forwards the user, the type and the three approval flags to the manager in the same
        /// order.
        /// </summary>
        public static bool SetCalendarEntryApprovalSettingOfUser(ulong userId, EvroLor.Utils.CalendarEntryType calType, bool multipleApproval, bool deputyNeeded, bool approvalNeeded)
        {
            var mgr = SingletoneUM.Instance.am;

            return mgr.SetCalendarEntryApprovalSettingOfUser(userId, calType, multipleApproval, deputyNeeded, approvalNeeded);
        }

        /// <summary>
        /// Counts one user's visible entries that overlap the range under the rule of
        /// SQL_COUNT_SELECT_CALENDAR_ENTRIES. Example with the range day 10 to day 17: an entry
        /// from day 8 to day 11 counts through its end, one from day 12 to day 13 through its
        /// start, and one from day 1 to day 30 through the spanning test.
        /// </summary>
        public static int CountCalendarEntriesOfUser(ulong userId, DateTime startDate, DateTime endDate, bool visible = true)
        {
            int res = 0;

            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT; //5 min.
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_COUNT_SELECT_CALENDAR_ENTRIES;
                cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = userId;
                cmd.Parameters.Add("@VISIBLE", SqlDbType.Bit).Value = visible;
                cmd.Parameters.Add("@ENTRY_START", SqlDbType.DateTime).Value = startDate;
                cmd.Parameters.Add("@ENTRY_END", SqlDbType.DateTime).Value = endDate;

                conn.Open();
                // In SQL Server, COUNT(*) comes back as a boxed int, so the direct (int) unbox
                // matches. With no matching rows the result is 0, not null.
                res = (int)cmd.ExecuteScalar();
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbCountCalendarEntriesOfUser", exc);
            }
            finally
            {
                conn.Close();
            }

            return res;

        }

        /// <summary>
        /// Reads one user's entries in the range straight from the database, joined with their
        /// type, and turns each row into a CalendarEntryLight with a CalendarEntryTypeLight. A row
        /// is kept only if it has a displayable change and IsForView returns true for the built
        /// entry, so the list can be shorter than the number of rows read.
        /// </summary>
        public static List<CalendarEntryLight> GetCalendarEntrieLight_WithoutCache(ulong userId, DateTime startDate, DateTime endDate, bool visible = true)
        {
            List<CalendarEntryLight> entryList = new List<CalendarEntryLight>();


            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT; //5 min.
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_SELECT_CALENDARENTRY_LIGHT;
                cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = userId;
                cmd.Parameters.Add("@VISIBLE", SqlDbType.Bit).Value = visible;
                cmd.Parameters.Add("@ENTRY_START", SqlDbType.DateTime).Value = startDate;
                cmd.Parameters.Add("@ENTRY_END", SqlDbType.DateTime).Value = endDate;


                conn.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {

                        CalendarEntryLight entry = new CalendarEntryLight();

                        // The same long-then-ulong unboxing as in GetCalendarEntrysOfTyp. The ID
                        // must be set first because the status lookup below needs it.
                        entry.Id = (ulong)(long)reader["calendarEntryID"];
                        // The status comes from the newest displayable change. GetLastEntryChange
                        // runs once for this test and once more for the value, each time as a
                        // separate query on its own connection. An entry with no such change is
                        // logged and skipped through continue.
                        if (GetLastEntryChange(entry.Id) != null)
                        {
                            entry.ActualStatus = new CalendarEntryActualStatus(GetLastEntryChange(entry.Id).ChangeID);
                            // Überprüfen ob es sich bei dem Genhmigungsentfernung um eine Antragentfernung handelt
                            if (entry.ActualStatus.StringId == "CANCELAPPLICATION")
                            {
                                // For a CANCELAPPLICATION status, the full entry is loaded through
                                // GetCalendarEntryByID and the item at Count - 2, the one before
                                // the last in its change list, is compared with APPLICATION. For
                                // example, a list of three changes gives index 1. With a single
                                // change there is nothing to compare, so IsApplication_Cancelation
                                // stays unset.
                                var calEntryChanges = GetCalendarEntryByID(entry.Id).ChangeEntries;
                                if (calEntryChanges.Count > 1)
                                {
                                    var secondLastChange = calEntryChanges[calEntryChanges.Count - 2];
                                    if (secondLastChange.ChangeID == "APPLICATION")
                                    {
                                        entry.ActualStatus.IsApplication_Cancelation = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            AppLogManager.Error("CalendarEntryChange des Eintrags " + entry.Id + " ist NULL ... ");
                            continue;
                        }

                        CalendarEntryTypeLight type = new CalendarEntryTypeLight();
                        type.Id = (int)reader["typeID"];
                        // The class ID is cast straight to string, so calendarEntryClassID must be
                        // non-null in the type row.
                        type.ClassLabel = new CalendarEntryClass("-", (string)reader["calendarEntryClassID"]);
                        if ((reader["calendarEntryType_DE"] != System.DBNull.Value) && (!String.IsNullOrWhiteSpace((string)reader["calendarEntryType_DE"])))
                        {
                            type.AbsName = (string)reader["calendarEntryType_DE"];
                        }
                        else if (reader["calendarEntryType"] != System.DBNull.Value)
                        {
                            type.AbsName = (string)reader["calendarEntryType"];
                        }
                        else
                        {
                            type.AbsName = "!";
                        }
                        // The short name is taken from the column when present. Otherwise the
                        // fallback below derives it from AbsName, which the name fallback above
                        // has always set to a non-null value.
                        if (reader["shortName"] != System.DBNull.Value)
                        {
                            type.ShortName = (string)reader["shortName"];
                        }
                        else
                        {
                            // The short name falls back to the first two characters of the display
                            // name. A name shorter than two characters, such as "!", is used as is.
                            type.ShortName = type.AbsName.Length > 1 ? type.AbsName.Substring(0, 2) : type.AbsName;
                        }

                        // foreColor holds a 32-bit ARGB int. System.Drawing splits it into
                        // channels, which are then copied one by one into a WPF color. Example:
                        // -16776961 is 0xFF0000FF, which gives A 255, R 0, G 0, B 255, an opaque
                        // blue. backColor is converted the same way.
                        System.Drawing.Color imgDoc = System.Drawing.Color.FromArgb((int)reader["foreColor"]);
                        type.ForeColor = System.Windows.Media.Color.FromArgb(imgDoc.A, imgDoc.R, imgDoc.G, imgDoc.B);
                        imgDoc = System.Drawing.Color.FromArgb((int)reader["backColor"]);
                        type.BackColor = System.Windows.Media.Color.FromArgb(imgDoc.A, imgDoc.R, imgDoc.G, imgDoc.B);
                        // prioritaet and deputyActivation are cast straight from int. The
                        // activation value becomes an enum member even if it has no named
                        // constant.
                        type.prioritaet = (int)reader["prioritaet"];
                        type.DeputyActivation = (DeputyTypesOfActivation)(int)reader["deputyActivation"];
                        entry.LightType = type;

                        // The query filters on userID but does not select it, so the argument is
                        // used as the entry's user.
                        entry.UserId = userId;

                        entry.EntryStart = (DateTime)reader["entryStart"];
                        entry.EntryEnd = (DateTime)reader["entryEnd"];
                        entry.SerialID = (ulong?)(long?)reader["serialCalendarEntryID"];
                        entry.GroupId = (int)reader["groupId"];
                        if (reader["comment"] != System.DBNull.Value)
                        {
                            entry.Comment = (string)reader["comment"];
                        }
                        else
                        {
                            entry.Comment = null;
                        }

                        // Only the first deputy is read here, because this query selects deputyID
                        // and none of the other four slots or the status columns.
                        if (reader["deputyID"] != System.DBNull.Value)
                        {
                            entry.DeputyId = (ulong?)(long?)reader["deputyID"];
                        }
                        else
                        {
                            entry.DeputyId = null;
                        }


                        // Only entries for which IsForView holds get their day-time fields and are
                        // added to the list. The other rows were fully built but are dropped at
                        // this point.
                        if (entry.IsForView())  //Halbtage werden am Monatswochel ignoriert
                        {
                            string daytime;
                            // A null day-time column is read as ALL_DAY. The second constructor
                            // argument is always an empty string.
                            if (reader["calendarEntryDayTimeID"] != System.DBNull.Value)
                            {
                                daytime = (string)reader["calendarEntryDayTimeID"];
                            }
                            else
                            {
                                daytime = "ALL_DAY";
                            }
                            entry.EntryDayTime = new CalendarEntryDayTime(daytime, "");

                            // The half-day columns are ints, and only the value 1 sets a flag. Any
                            // other value leaves the property as the new CalendarEntryLight had
                            // it.
                            if ((int)reader["StartNachmittag"] == 1)
                            {
                                entry.StartNachmittag = true;
                            }
                            if ((int)reader["EndVormittag"] == 1)
                            {
                                entry.EndVormittag = true;
                            }
                            entryList.Add(entry);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb-ErmittlePartTimes", exc);
            }
            finally
            {
                conn.Close();
            }



            return entryList;


        }

        /// <summary>
        /// Reads one entry by ID without a type join or visibility filter, and fills its status,
        /// its deputy chain and, when IsForView holds, its day-time fields. It returns null when no
        /// row has that ID, and it gives the type only as TypId.
        /// </summary>
        public static CalendarEntryLight GetCalendarEntrieLightById(ulong entryId)
        {
            CalendarEntryLight entry = null;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT; //5 min.
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_SELECT_CALENDARENTRY_LIGHT_BY_ID;
                cmd.Parameters.Add("@ENTRY_ID", SqlDbType.BigInt).Value = entryId;


                conn.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                // Numbers the log lines for rows skipped for lack of a change, starting at 1.
                int errorNumber = 1;
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {

                        entry = new CalendarEntryLight();
                        entry.Id = (ulong)(long)reader["calendarEntryID"];
                        // Unlike GetCalendarEntrieLight_WithoutCache, the change is fetched once
                        // and kept in a local, so only one change query runs per row.
                        EvroLor.Utils.CalendarEntryChange calEntryChange = GetLastEntryChange(entry.Id);
                        if (calEntryChange != null)
                        {
                            entry.ActualStatus = new CalendarEntryActualStatus(calEntryChange.ChangeID);
                            // Überprüfen ob es sich bei dem Genhmigungsentfernung um eine Antragentfernung handelt
                            if (entry.ActualStatus.StringId == "CANCELAPPLICATION")
                            {
                                // This is the same application-cancel check as in
                                // GetCalendarEntrieLight_WithoutCache: the item at Count - 2 of
                                // the full entry's change list must be APPLICATION for the flag to
                                // be set.
                                var calEntryChanges = GetCalendarEntryByID(entry.Id).ChangeEntries;
                                if (calEntryChanges.Count > 1)
                                {
                                    var secondLastChange = calEntryChanges[calEntryChanges.Count - 2];
                                    if (secondLastChange.ChangeID == "APPLICATION")
                                    {
                                        entry.ActualStatus.IsApplication_Cancelation = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            AppLogManager.Important(errorNumber + ". CalendarEntryChange des Eintrags " + entry.Id + " ist NULL... ");
                            errorNumber += 1;
                            continue;
                        }

                        entry.TypId = (int)reader["calendarEntryTypeID"];
                        entry.UserId = (ulong)(long)reader["userID"];
                        entry.EntryStart = (DateTime)reader["entryStart"];
                        entry.EntryEnd = (DateTime)reader["entryEnd"];
                        entry.SerialID = (ulong?)(long?)reader["serialCalendarEntryID"];
                        entry.GroupId = (int)reader["groupId"];
                        if (reader["comment"] != System.DBNull.Value)
                        {
                            entry.Comment = (string)reader["comment"];
                        }
                        else
                        {
                            entry.Comment = null;
                        }
                        // Deputies are read as a chain: each further slot is read only when the
                        // slot before it is set, and every status column is read together with its
                        // ID as an int. Example: deputyID 4, deputy2Id null and deputy3Id 9 give
                        // only DeputyId 4, and deputy 9 is not read. GetCalendarEntryDeputys
                        // instead skips gaps.
                        if (reader["deputyID"] != System.DBNull.Value)
                        {
                            entry.DeputyId = (ulong?)(long?)reader["deputyID"];
                            entry.deputyStatus1 = (DeputyStatus)(int)reader["status1"];

                            if (reader["deputy2Id"] != System.DBNull.Value)
                            {
                                entry.Deputy2Id = (ulong?)(long?)reader["deputy2Id"];
                                entry.deputyStatus2 = (DeputyStatus)(int)reader["status2"];

                                if (reader["deputy3Id"] != System.DBNull.Value)
                                {
                                    entry.Deputy3Id = (ulong?)(long?)reader["deputy3Id"];
                                    entry.deputyStatus3 = (DeputyStatus)(int)reader["status3"];

                                    if (reader["deputy4Id"] != System.DBNull.Value)
                                    {
                                        entry.Deputy4Id = (ulong?)(long?)reader["deputy4Id"];
                                        entry.deputyStatus4 = (DeputyStatus)(int)reader["status4"];

                                        if (reader["deputy5Id"] != System.DBNull.Value)
                                        {
                                            entry.Deputy5Id = (ulong?)(long?)reader["deputy5Id"];
                                            entry.deputyStatus5 = (DeputyStatus)(int)reader["status5"];

                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            entry.DeputyId = null;
                        }


                        // Here IsForView only decides whether the day-time fields are filled. The
                        // entry is returned either way.
                        if (entry.IsForView())  //Halbtage werden am Monatswochel ignoriert
                        {
                            string daytime;
                            if (reader["calendarEntryDayTimeID"] != System.DBNull.Value)
                            {
                                daytime = (string)reader["calendarEntryDayTimeID"];
                            }
                            else
                            {
                                daytime = "ALL_DAY";
                            }
                            entry.EntryDayTime = new CalendarEntryDayTime(daytime, "");

                            if ((int)reader["StartNachmittag"] == 1)
                            {
                                entry.StartNachmittag = true;
                            }
                            if ((int)reader["EndVormittag"] == 1)
                            {
                                entry.EndVormittag = true;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb-ErmittlePartTimes", exc);
            }
            finally
            {
                conn.Close();
            }
            return entry;

        }

        /// <summary>
        /// Reads all users' entries in the range with one query and, instead of running a change
        /// query per entry, first loads every displayable change and searches it in memory. With
        /// isNurHaupWert set, the status lookup and the IsForView filter are skipped, ActualStatus
        /// stays null, and every row of the query is returned.
        /// </summary>
        public static List<CalendarEntryLight> GetCalendarEntrieLightAllUsers(DateTime startDate, DateTime endDate, bool visible = true, bool isNurHaupWert = false)
        {
            // This list is loaded before the reader opens, newest first, so Find below returns
            // each entry's newest displayable change. Each Find scans the list from the start, so
            // the cost grows with the number of entries times the number of changes.
            List<EvroLor.Utils.CalendarEntryChange> calendarEntryChangeList = GetAllEntryChange();
            List<CalendarEntryLight> entryList = new List<CalendarEntryLight>();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT; //5 min.
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_SELECT_CALENDARENTRY_LIGHT_ALL_USERS;
                cmd.Parameters.Add("@VISIBLE", SqlDbType.Bit).Value = visible;
                // .Date drops the time of day from both bounds. Under the inclusive test in the
                // query, an entry that ends at 00:00 on the start day still matches.
                cmd.Parameters.Add("@ENTRY_START", SqlDbType.DateTime).Value = startDate.Date;
                cmd.Parameters.Add("@ENTRY_END", SqlDbType.DateTime).Value = endDate.Date;

                conn.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                int errorNumber = 1;
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {

                        CalendarEntryLight entry = new CalendarEntryLight();

                        entry.Id = (ulong)(long)reader["calendarEntryID"];
                        if (isNurHaupWert)
                        {
                            entry.ActualStatus = null;
                        }
                        else
                        {
                            // This gives the same result as GetLastEntryChange in its default
                            // mode, without a database round trip per row.
                            EvroLor.Utils.CalendarEntryChange fRes = calendarEntryChangeList.Find(c => c.calendarEntryID == entry.Id);
                            if (fRes != null)
                            {
                                entry.ActualStatus = new CalendarEntryActualStatus(fRes.ChangeID);
                                // Überprüfen ob es sich bei dem Genhmigungsentfernung um eine Antragentfernung handelt
                                if (entry.ActualStatus.StringId == "CANCELAPPLICATION")
                                {
                                    // This is the same check against the change before the last as
                                    // in the single-user reader. It still loads the full entry
                                    // through the manager, one call per cancelled application.
                                    var calEntryChanges = GetCalendarEntryByID(entry.Id).ChangeEntries;
                                    if (calEntryChanges.Count > 1)
                                    {
                                        var secondLastChange = calEntryChanges[calEntryChanges.Count - 2];
                                        if (secondLastChange.ChangeID == "APPLICATION")
                                        {
                                            entry.ActualStatus.IsApplication_Cancelation = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Skipped rows are only logged, so the returned list can hold
                                // fewer entries than the query returned.
                                AppLogManager.Important(errorNumber + ". CalendarEntryChange des Eintrags " + entry.Id + " ist NULL... ");
                                errorNumber += 1;
                                continue;
                            }

                        }

                        // Every column read after the status is unboxed to its exact database
                        // type. The light list for all users uses TypId, and no
                        // CalendarEntryTypeLight is built here.
                        entry.TypId = (int)reader["calendarEntryTypeID"];
                        entry.UserId = (ulong)(long)reader["userID"];
                        entry.EntryStart = (DateTime)reader["entryStart"];
                        entry.EntryEnd = (DateTime)reader["entryEnd"];
                        entry.SerialID = (ulong?)(long?)reader["serialCalendarEntryID"];
                        entry.GroupId = (int)reader["groupId"];

                        if (reader["comment"] != System.DBNull.Value)
                        {
                            entry.Comment = (string)reader["comment"];
                        }
                        else
                        {
                            entry.Comment = null;
                        }

                        if (reader["deputyID"] != System.DBNull.Value)
                        {
                            entry.DeputyId = (ulong?)(long?)reader["deputyID"];
                            entry.deputyStatus1 = (DeputyStatus)(int)reader["status1"];

                            if (reader["deputy2Id"] != System.DBNull.Value)
                            {
                                entry.Deputy2Id = (ulong?)(long?)reader["deputy2Id"];
                                entry.deputyStatus2 = (DeputyStatus)(int)reader["status2"];

                                if (reader["deputy3Id"] != System.DBNull.Value)
                                {
                                    entry.Deputy3Id = (ulong?)(long?)reader["deputy3Id"];
                                    entry.deputyStatus3 = (DeputyStatus)(int)reader["status3"];

                                    if (reader["deputy4Id"] != System.DBNull.Value)
                                    {
                                        entry.Deputy4Id = (ulong?)(long?)reader["deputy4Id"];
                                        entry.deputyStatus4 = (DeputyStatus)(int)reader["status4"];

                                        if (reader["deputy5Id"] != System.DBNull.Value)
                                        {
                                            entry.Deputy5Id = (ulong?)(long?)reader["deputy5Id"];
                                            entry.deputyStatus5 = (DeputyStatus)(int)reader["status5"];

                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            entry.DeputyId = null;
                        }

                        // Because of short-circuit evaluation, IsForView is not called when
                        // isNurHaupWert is set, which is also the case in which ActualStatus was
                        // left null.
                        if (isNurHaupWert || entry.IsForView())  //Halbtage werden am Monatswochel ignoriert
                        {
                            string daytime;
                            if (reader["calendarEntryDayTimeID"] != System.DBNull.Value)
                            {
                                daytime = (string)reader["calendarEntryDayTimeID"];
                            }
                            else
                            {
                                daytime = "ALL_DAY";
                            }
                            entry.EntryDayTime = new CalendarEntryDayTime(daytime, "");

                            if ((int)reader["StartNachmittag"] == 1)
                            {
                                entry.StartNachmittag = true;
                            }
                            if ((int)reader["EndVormittag"] == 1)
                            {
                                entry.EndVormittag = true;
                            }
                            entryList.Add(entry);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb-ErmittlePartTimes", exc);
            }
            finally
            {
                conn.Close();
            }
            // The change list is cleared only on the normal path. An exception leaves earlier
            // through the throw in the catch block.
            calendarEntryChangeList.Clear();
            return entryList;
        }

        public static CalendarEntryList GetPendingEntriesCanView(IEnumerable<AbsenceUser> users, DateTime startDate, DateTime endDate)
        {
            return SingletoneUM.Instance.am.GetPendingEntriesCanView(users, startDate, endDate);
        }

        public static CalendarEntryList GetEntriesForCurrentView(IEnumerable<AbsenceUser> users, DateTime startDate, DateTime endDate)
        {
            return SingletoneUM.Instance.am.GetEntriesForCurrentViewNew(users, startDate, endDate);
        }

        public static void ResetUMWebFromVisible()
        {
            SingletoneUM.Instance.am.ResetUMWebFromVisible();
        }
        #region Änderungshistorie


        /// <summary>
        /// Returns the newest change of an entry as a CalendarEntryChange holding the change type,
        /// an empty second argument, the change time and a User that carries only the changer's ID,
        /// or null when the entry has no matching change. By default only change types with a
        /// displayPriority count; withNullDisplayPriority widens this to all types.
        /// </summary>
        public static EvroLor.Utils.CalendarEntryChange GetLastEntryChange(ulong calendarEntryID, bool withNullDisplayPriority = false)
        {
            EvroLor.Utils.CalendarEntryChange retVal = null;

            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT; //5 min.
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                if (withNullDisplayPriority)
                {
                    cmd.CommandText = SQL_SELECT_LAST_ENTRY_CHANGE_WITH_NULL;
                }
                else
                {
                    cmd.CommandText = SQL_SELECT_LAST_ENTRY_CHANGE;
                }
                cmd.Parameters.Add("@ENTRY_ID", SqlDbType.BigInt).Value = calendarEntryID;

                conn.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // changerUserID is unboxed as long and then converted to ulong, so it must
                        // be non-null in the newest row.
                        ulong userid = (ulong)(long)reader["changerUserID"];

                        retVal = new EvroLor.Utils.CalendarEntryChange((string)reader["calendarEntryChangeTypeID"],
                                                                     string.Empty,
                                                                     (DateTime)reader["changeDateTime"],
                                                                     new User(userid, "", "")); //changerUserID
                        // TOP 1 already limits the result to one row. The break ends the loop
                        // after the first read either way.
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb-GetLastEntryChange", exc);
            }
            finally
            {
                conn.Close();
            }

            return retVal;
        }


        /// <summary>
        /// Loads the displayable change history of all entries in one query, newest first. Each
        /// change is tagged with its calendarEntryID and has no changer user. Nothing filters by
        /// entry or date, so the list grows with the whole history.
        /// </summary>
        public static List<EvroLor.Utils.CalendarEntryChange> GetAllEntryChange()
        {
            List<EvroLor.Utils.CalendarEntryChange> retVal = new List<EvroLor.Utils.CalendarEntryChange>();

            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT; //5 min.
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_SELECT_ALL_ENTRY_CHANGE;


                conn.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        EvroLor.Utils.CalendarEntryChange change = new EvroLor.Utils.CalendarEntryChange((string)reader["calendarEntryChangeTypeID"],
                                                                                   string.Empty,
                                                                                   (DateTime)reader["changeDateTime"],
                                                                                   null); //changerUserID

                        // The entry ID is set after construction because the constructor takes
                        // none. GetCalendarEntrieLightAllUsers matches changes to entries on this
                        // field.
                        change.calendarEntryID = (ulong)(long)reader["calendarEntryID"];
                        retVal.Add(change);
                    }
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb-GetAllEntryChange", exc);
            }
            finally
            {
                conn.Close();
            }

            return retVal;
        }

        /// <summary>
        /// Returns the second-newest displayable change of an entry, or null when the entry has
        /// fewer than two. Example: changes at 10:00 and 09:00 return the 09:00 one, and a single
        /// change returns null.
        /// </summary>
        public static CalendarEntryChange GetEntryPreviousChange(ulong calendarEntryID)
        {
            CalendarEntryChange retVal = null;

            List<EvroLor.Utils.CalendarEntryChange> retList = new List<EvroLor.Utils.CalendarEntryChange>();

            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT; //5 min.
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_SELECT_LAST_TWO_ENTRY_CHANGE;
                cmd.Parameters.Add("@ENTRY_ID", SqlDbType.BigInt).Value = calendarEntryID;


                conn.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {

                        // The rows come newest first, so index 0 is the newest change and index 1
                        // the previous one. The changer user is left null.
                        retList.Add(new EvroLor.Utils.CalendarEntryChange((string)reader["calendarEntryChangeTypeID"],
                                                                   string.Empty,
                                                                    (DateTime)reader["changeDateTime"],
                                                                   null)); //changerUserID

                    }
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb-GetLastEntryChange", exc);
            }
            finally
            {
                conn.Close();
            }

            if (retList.Count >= 2)
            {
                retVal = retList[1];
            }

            return retVal;
        }

        /// <summary>
        /// Runs the same query as GetLastEntryChange in its default mode and returns the newest
        /// displayable change without a changer user, or null when there is none.
        /// </summary>
        public static EvroLor.Utils.CalendarEntryChange GetLastEntryChangeWithDate(ulong calendarEntryID, DateTime start, DateTime end)
        {
            EvroLor.Utils.CalendarEntryChange retVal = null;

            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT; //5 min.
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_SELECT_LAST_ENTRY_CHANGE;
                cmd.Parameters.Add("@ENTRY_ID", SqlDbType.BigInt).Value = calendarEntryID;

                conn.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        retVal = new EvroLor.Utils.CalendarEntryChange((string)reader["calendarEntryChangeTypeID"],
                                                                     string.Empty,
                                                                     (DateTime)reader["changeDateTime"],
                                                                     null); //changerUserID
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb-GetLastEntryChange", exc);
            }
            finally
            {
                conn.Close();
            }

            return retVal;
        }

        #endregion


        /// <summary>
        /// Forwards to the manager with true as the second argument. The light readers call this to
        /// reach an entry's full change list for the application-cancel check.
        /// </summary>
        public static CalendarEntry GetCalendarEntryByID(ulong calEntryID)
        {
            return SingletoneUM.Instance.am.GetCalendarEntryByID(calEntryID, true);
        }

        /// <summary>
        /// Returns the manager's connection as a plain object, so callers have to cast it to the
        /// type they expect.
        /// </summary>
        public static object GetConnection()
        {
            return SingletoneUM.Instance.am.GetConnection();
        }

        /// <summary>
        /// Forwards both entries to the manager and returns the ulong it gives back.
        /// </summary>
        public static ulong AdjustCollidingEntry(CalendarEntry AdjustedEntry, CalendarEntry CollidingEntry)
        {
            return SingletoneUM.Instance.am.AdjustCollidingEntry(AdjustedEntry, CollidingEntry);
        }

        /// <summary>
        /// Forwards to the manager with the arguments reordered: withMsgBox goes before message,
        /// and isCancel is always passed as false. message is passed by ref, so text set by the
        /// manager reaches the caller.
        /// </summary>
        public static ulong SetCalendarEntry(CalendarEntry calEntry, string calEntryChange, ref string message, bool withMsgBox = true, bool exceeds = false, string mailChange = "", Dictionary<CustomField, string> userFieldValues = null, bool isAlwaysAllowed = false, CalendarEntry firstEntry = null, bool sendMails = true)
        {
            bool isCancel = false;
            return SingletoneUM.Instance.am.SetCalendarEntry(calEntry, calEntryChange, withMsgBox, ref message, exceeds, mailChange, userFieldValues, isCancel, isAlwaysAllowed, firstEntry, sendMails);
        }

        /// <summary>
        /// Forwards the serial to the manager and returns the ulong it gives back.
        /// </summary>
        public static ulong SetSerialCalendarEntry(CalendarEntrySerial serial)
        {
            return SingletoneUM.Instance.am.SetSerialCalendarEntry(serial);
        }

        /// <summary>
        /// Writes deputies two to five of an entry, and a null deputy clears its column with
        /// DBNull. Example: Deputy2 set to user 12 and the rest null stores 12, NULL, NULL, NULL.
        /// The first deputy column is not touched, and the readers' chain rule means a cleared slot
        /// also hides the slots after it.
        /// </summary>
        public static void SaveOtherDeputys(CalendarEntry calEntry)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT; //5 min.
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_DEPUTYS_SAVE;
                cmd.Parameters.Add("@ENTRY_ID", SqlDbType.BigInt).Value = calEntry.ID;
                if (calEntry.Deputy2 != null)
                {
                    cmd.Parameters.Add("@DEPUTY_2_ID", SqlDbType.BigInt).Value = calEntry.Deputy2.ID;
                }
                else
                {
                    cmd.Parameters.Add("@DEPUTY_2_ID", SqlDbType.BigInt).Value = System.DBNull.Value;
                }
                if (calEntry.Deputy3 != null)
                {
                    cmd.Parameters.Add("@DEPUTY_3_ID", SqlDbType.BigInt).Value = calEntry.Deputy3.ID;
                }
                else
                {
                    cmd.Parameters.Add("@DEPUTY_3_ID", SqlDbType.BigInt).Value = System.DBNull.Value;
                }
                if (calEntry.Deputy4 != null)
                {
                    cmd.Parameters.Add("@DEPUTY_4_ID", SqlDbType.BigInt).Value = calEntry.Deputy4.ID;
                }
                else
                {
                    cmd.Parameters.Add("@DEPUTY_4_ID", SqlDbType.BigInt).Value = System.DBNull.Value;
                }
                if (calEntry.Deputy5 != null)
                {
                    cmd.Parameters.Add("@DEPUTY_5_ID", SqlDbType.BigInt).Value = calEntry.Deputy5.ID;
                }
                else
                {
                    cmd.Parameters.Add("@DEPUTY_5_ID", SqlDbType.BigInt).Value = System.DBNull.Value;
                }
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb_SaveOtherDeputys", exc);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Forwards the entry and serial ID to the manager and returns the ulong it gives back.
        /// </summary>
        public static ulong SetCalendarEntrySerialID(CalendarEntry calEntry, ulong serialID)
        {
            return SingletoneUM.Instance.am.SetCalendarEntrySerialID(calEntry, serialID);
        }

        /// <summary>
        /// Hands the action message to the manager. GetLastActionInfo, GetHasBeenInformed and
        /// ClearActionMessageList forward to the same manager.
        /// </summary>
        public static void InsertActionInfo(ActionMessageEX action)
        {
            SingletoneUM.Instance.am.InsertActionInfo(action);
        }

        public static string GetHasBeenInformed()
        {
            return SingletoneUM.Instance.am.GetHasBeenInformed();
        }

        public static void ClearActionMessageList()
        {
            SingletoneUM.Instance.am.ClearActionMessageList();
        }

        /// <summary>
        /// Forwards the deputies, the range and the three flags to the manager in the same order.
        /// </summary>
        public static CalendarEntryList GetCalendarEntriesOfDeputies(IEnumerable<AbsenceUser> deputies, System.DateTime startDate, System.DateTime endDate, bool adjustDates = true, bool doNotCache = false, bool preFillCache = false)
        {
            return SingletoneUM.Instance.am.GetCalendarEntriesOfDeputies(deputies, startDate, endDate, adjustDates, doNotCache, preFillCache);
        }

        public static List<CalendarEntryLight> GetLightCalendarEntriesOfDeputies(ulong deputyId, DateTime startDate, DateTime endDate, bool adjustDates = true, bool doNotCache = false, bool preFillCache = false)
        {
            return new List<CalendarEntryLight>();
        }

        /// <summary>
        /// errors is a fresh list passed by ref and never returned, so only the warning level
        /// reaches the caller. The last argument is always true.
        /// </summary>
        public static EntryCreationWarningLevel TestSkillAttendanceOnDates(List<DateTime> dates, Dictionary<ulong, List<Tuple<DateTime, DateTime>>> userExclusionsTimespans)
        {
            var errors = new List<Skill>();
            return SingletoneUM.Instance.am.TestSkillAttendanceOnDates(dates, userExclusionsTimespans, ref errors, true);
        }

        /// <summary>
        /// Always passes test as true to the manager, and passes message by ref so text set there
        /// reaches the caller.
        /// </summary>
        public static bool CheckCalendarEntryAction(CalendarEntry calEntry, string calEntryChange, ref string message, bool withMsg = true)
        {
            var test = true;
            return SingletoneUM.Instance.am.CheckCalendarEntryAction(calEntry, calEntryChange, withMsg, ref message, test);
        }

        /// <summary>
        /// Forwards to the manager. The two TestForDeputyCollisions overloads below differ only in
        /// whether a deputy entry list is passed in.
        /// </summary>
        public static EntryCreationWarningLevel TestEntryCreateRights(CalendarEntry calendarEntryTemplate, AbsenceUser entryUser, IEnumerable<User> seriesUsers)
        {
            return SingletoneUM.Instance.am.TestEntryCreateRights(calendarEntryTemplate, entryUser, seriesUsers);
        }

        public static EntryCreationWarningLevel EntryExceeds(CalendarEntry calEntryTemplate, AbsenceUser usr)
        {
            return SingletoneUM.Instance.am.EntryExceeds(calEntryTemplate, usr);
        }

        public static EntryCreationWarningLevel TestForDeputyCollisions(EvroLor.Utils.CalendarEntry calEntry, AbsenceUser entryUser, CalendarEntryList deputyEntryList)
        {
            return SingletoneUM.Instance.am.TestForDeputyCollisions(calEntry, entryUser, deputyEntryList);
        }

        public static EntryCreationWarningLevel TestForDeputyCollisionsRG(EvroLor.Utils.CalendarEntry calEntry)
        {
            return SingletoneUM.Instance.am.TestForDeputyCollisionsRG(calEntry);
        }

        public static EntryCreationWarningLevel TestForDeputyCollisions(EvroLor.Utils.CalendarEntry calEntry, AbsenceUser entryUser)
        {
            return SingletoneUM.Instance.am.TestForDeputyCollisions(calEntry, entryUser);
        }

        public static List<ActionMessageEX> GetLastActionInfo()
        {
            return SingletoneUM.Instance.am.GetLastActionInfo();
        }

        /// <summary>
        /// Forwards the user to the manager and returns its work-day list unchanged.
        /// </summary>
        public static WorkDayList GetUserWorkDays(User user)
        {
            return SingletoneUM.Instance.am.GetUserWorkDays(user);
        }

        public static UserMessageList GetUserMessagesByCalEntry(CalendarEntry calEntry)
        {
            return SingletoneUM.Instance.am.GetUserMessagesByCalEntry(calEntry);
        }

        public static string CheckIfCancelOrCancelApplication(CalendarEntry calEntry)
        {
            return SingletoneUM.Instance.am.CheckIfCancelOrCancelApplication(calEntry);
        }

        /// <summary>
        /// Returns the visible entry with the earliest start, with only its ID, start and end
        /// filled. When no visible entry exists, a new empty CalendarEntry is returned rather than
        /// null, so callers have to check its fields.
        /// </summary>
        public static CalendarEntry GetErsteCalendarEntry()
        {
            EvroLor.Utils.CalendarEntry entry = new EvroLor.Utils.CalendarEntry();

            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT; //5 min.
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_SELECT_ERSTE_ENTRY;
                cmd.Parameters.Add("@VISIBLE", SqlDbType.Bit).Value = true;


                conn.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        entry.ID = (ulong)(long)reader["calendarEntryID"];
                        entry.EntryStart = (DateTime)reader["entryStart"];
                        entry.EntryEnd = (DateTime)reader["entryEnd"];
                    }
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb-GetErsteCalendarEntry", exc);
            }
            finally
            {
                conn.Close();
            }

            return entry;
        }

        /// <summary>
        /// Returns the IDs of deputies two to five in slot order and skips each null slot on its
        /// own. Example: deputy2Id null, deputy3Id 7 and deputy5Id 3 give [7, 3]. The first deputy
        /// is not included, and an unknown entry ID gives an empty list.
        /// </summary>
        public static List<ulong> GetCalendarEntryDeputys(ulong calEntryId)
        {
            List<ulong> retVal = new List<ulong>();

            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT; //5 min.
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_DEPUTYS_SELECT;
                cmd.Parameters.Add("@ENTRY_ID", SqlDbType.BigInt).Value = calEntryId;

                conn.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        object val = reader["deputy2Id"];
                        if (val != System.DBNull.Value)
                        {
                            ulong deputyId = (ulong)(long)val;
                            retVal.Add(deputyId);
                        }
                        val = reader["deputy3Id"];
                        if (val != System.DBNull.Value)
                        {
                            ulong deputyId = (ulong)(long)val;
                            retVal.Add(deputyId);
                        }
                        val = reader["deputy4Id"];
                        if (val != System.DBNull.Value)
                        {
                            ulong deputyId = (ulong)(long)val;
                            retVal.Add(deputyId);
                        }
                        val = reader["deputy5Id"];
                        if (val != System.DBNull.Value)
                        {
                            ulong deputyId = (ulong)(long)val;
                            retVal.Add(deputyId);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb-GetCalendarEntryDeputys", exc);
            }
            finally
            {
                conn.Close();
            }

            return retVal;
        }

        public static CalendarEntry ReplaceWithAbsencePresence(CalendarEntry calEntry)
        {
            return SingletoneUM.Instance.am.ReplaceWithAbsencePresence(calEntry);
        }

        /// <summary>
        /// Reads one entry type into a CalendarEntryTypeLight. It returns null when no row has that
        /// ID or when the read fails, because this method logs and returns null instead of
        /// throwing. Soft-deleted types are returned as well.
        /// </summary>
        public static CalendarEntryTypeLight GetCalendarEntrieLightType(int typeId)
        {
            CalendarEntryTypeLight type = null;
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT; //5 min.
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_SELECT_CALENDARENTRY_TYPE_LIGHT;
                cmd.Parameters.Add("@TYPE_ID", SqlDbType.Int).Value = typeId;


                conn.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {

                        type = new CalendarEntryTypeLight();
                        type.Id = typeId;
                        type.ClassLabel = new CalendarEntryClass("-", (string)reader["calendarEntryClassID"]);
                        // With the language "en", the English name is used directly, without the
                        // null check made for other languages. Otherwise the fallback is the same
                        // as in GetCalendarEntrysOfClass.
                        if (SingletoneUM.Instance.am.Language == "en")
                        {
                            type.AbsName = (string)reader["calendarEntryType"];
                        }
                        else
                        {
                            if ((reader["calendarEntryType_DE"] != System.DBNull.Value) && (!String.IsNullOrWhiteSpace((string)reader["calendarEntryType_DE"])))
                            {
                                type.AbsName = (string)reader["calendarEntryType_DE"];
                            }
                            else if (reader["calendarEntryType"] != System.DBNull.Value)
                            {
                                type.AbsName = (string)reader["calendarEntryType"];
                            }
                            else
                            {
                                type.AbsName = "!";
                            }
                        }
                        // The short name falls back on the display name. Example: no short name
                        // with AbsName "Urlaub" gives "Ur", "!" gives "!", and an empty name gives
                        // "" together with a log line.
                        if (reader["shortName"] != System.DBNull.Value)
                        {
                            type.ShortName = (string)reader["shortName"];
                        }
                        else if (type.AbsName.Length == 1)
                        {
                            type.ShortName = type.AbsName;
                        }
                        else if (type.AbsName.Length > 1)
                        {
                            type.ShortName = type.AbsName.Substring(0, 2);
                        }
                        else
                        {
                            type.ShortName = "";
                            AppLogManager.Important(String.Format("CalendarEntryType mit iD:{0} hat leer Name und kurzer Name", typeId));
                        }

                        System.Drawing.Color imgDoc = System.Drawing.Color.FromArgb((int)reader["foreColor"]);
                        type.ForeColor = System.Windows.Media.Color.FromArgb(imgDoc.A, imgDoc.R, imgDoc.G, imgDoc.B);
                        imgDoc = System.Drawing.Color.FromArgb((int)reader["backColor"]);
                        type.BackColor = System.Windows.Media.Color.FromArgb(imgDoc.A, imgDoc.R, imgDoc.G, imgDoc.B);
                        // ignoreVisibleALTA, isAbsence and isCommentVisible are cast straight to
                        // bool, so they must be non-null. Only visible has a null case, and that
                        // case is read as false.
                        type.IgnoreVisibleALTA = (bool)reader["ignoreVisibleALTA"];
                        if (reader["visible"] == System.DBNull.Value)
                        {
                            type.Visible = false;
                        }
                        else
                        {
                            type.Visible = (bool)reader["visible"];
                        }
                        type.IsAbsence = (bool)reader["isAbsence"];
                        type.prioritaet = (int)reader["prioritaet"];
                        type.DeputyActivation = (DeputyTypesOfActivation)(int)reader["deputyActivation"];
                        type.IsCommentVisible = (bool)reader["isCommentVisible"];

                        // Each rate column is read into its own field; a null column gives null.
                        if (reader["workdayRate"] == System.DBNull.Value)
                        {
                            type.workdayRate = null;
                        }
                        else
                        {
                            type.workdayRate = (decimal?)reader["workdayRate"];
                        }

                        if (reader["noWorkdayRate"] == System.DBNull.Value)
                        {
                            type.noWorkdayRate = null;
                        }
                        else
                        {
                            type.noWorkdayRate = (decimal?)reader["noWorkdayRate"];
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // The failure is logged with the type ID, and then null is returned. The finally
                // block still closes the connection.
                AppLogManager.Error(exc, string.Format("GetCalendarEntrieLightType; TypeId:{0}", typeId));
                return null;
            }
            finally
            {
                conn.Close();
            }

            return type;
        }

        /// <summary>
        /// Forwards the entry to the manager and returns its bool result.
        /// </summary>
        public static bool DeleteCalendarEntry(EvroLor.Utils.CalendarEntry entry)
        {
            return SingletoneUM.Instance.am.DeleteCalendarEntry(entry);
        }

        /// <summary>
        /// Forwards to the manager in the same argument order and returns the ulong it gives back.
        /// </summary>
        public static ulong SetManualOverTimeEntry(EvroLor.Utils.CalendarEntry calEntry, bool overTimeMade, string calEntryChange)
        {
            return SingletoneUM.Instance.am.SetManualOverTimeEntry(calEntry, overTimeMade, calEntryChange);
        }

        /// <summary>
        /// Sets the visible flag of one entry. Hiding an entry removes it from the count and from
        /// light lists read with visible = true, while GetCalendarEntrieLightById still finds it.
        /// </summary>
        public static void SaveNewVisibleStatus(ulong entryId, bool newVisible)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT; //5 min.
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_VISIBLE_SAVE;
                cmd.Parameters.Add("@ENTRY_ID", SqlDbType.BigInt).Value = entryId;
                cmd.Parameters.Add("@VISIBLE", SqlDbType.Bit).Value = newVisible;

                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb_SaveNewVisibleStatus", exc);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Forwards the log text, its context ID, context type and category to the manager
        /// unchanged.
        /// </summary>
        public static void AddLog(string Text, ulong logKontextId, LogKontextTyp logKontextTyp, LogKategorie logKategorie)
        {
            SingletoneUM.Instance.am.AddLog(Text, logKontextId, logKontextTyp, logKategorie);
        }

        #region UpdateExpections

        /// <summary>
        /// Overwrites the day-time ID of one entry with the given string as VarChar. The light
        /// readers read a null column as ALL_DAY but use any stored string as it is.
        /// </summary>
        public static void EntryDayTimeErrorCorectur(ulong entryId, string newEntryDayTimeId)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT; //5 min.
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_EntryDayTime_SAVE;
                cmd.Parameters.Add("@ENTRY_ID", SqlDbType.BigInt).Value = entryId;
                cmd.Parameters.Add("@DAYTIME", SqlDbType.VarChar).Value = newEntryDayTimeId;

                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb_EntryDayTimeErrorCorectur", exc);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Overwrites overTimeMinutes of one entry, the value that GetCalendarEntrysOfTyp reads
        /// back for each entry of a type.
        /// </summary>
        public static void SetOverTimeMinutes(ulong entryId, int overTimeMinutes)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT; //5 min.
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = conn;
                cmd.CommandText = SQL_UPDATE_OVET_TIMEE;
                cmd.Parameters.Add("@ENTRY_ID", SqlDbType.BigInt).Value = entryId;
                cmd.Parameters.Add("@OVER_TIME", SqlDbType.Int).Value = overTimeMinutes;

                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDb_SetOverTimeMinutes", exc);
            }
            finally
            {
                conn.Close();
            }
        }

        #endregion

        #region Gruppen und Serien Verwaltung

        /// <summary>
        /// Asks the manager for a new group and returns its int ID. UpdateCalendarEntryGroup and
        /// GetCalendarEntrysInyGroup take such an ID.
        /// </summary>
        public static int SetNewCalendarEntryGroup()
        {
            return SingletoneUM.Instance.am.SetNewCalendarEntryGroup();
        }

        public static void UpdateCalendarEntryGroup(int calendarEntryGroupId)
        {
            SingletoneUM.Instance.am.UpdateCalendarEntryGroup(calendarEntryGroupId);
        }

        public static List<EvroLor.Utils.CalendarEntry> GetCalendarEntrysInyGroup(int calendarEntryGroupId)
        {
            return SingletoneUM.Instance.am.GetCalendarEntrysInyGroup(calendarEntryGroupId);
        }

        /// <summary>
        /// Returns the manager's entries for a serial ID, the same ID that SetSerialCalendarEntry
        /// and SetCalendarEntrySerialID work with.
        /// </summary>
        public static List<EvroLor.Utils.CalendarEntry> GetCalendarEntrysInySerial(ulong calendarEntrySerialId)
        {
            return SingletoneUM.Instance.am.GetCalendarEntrysInySerial(calendarEntrySerialId);
        }
        #endregion
    }
}
