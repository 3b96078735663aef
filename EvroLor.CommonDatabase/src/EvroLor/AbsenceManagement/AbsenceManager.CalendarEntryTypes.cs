/*
 * Turns the CalendarEntryType table into CalendarEntryType objects and writes single types back,
 * and keeps per-user approval settings in CalendarEntryTypeApprovalSetting. Every lookup,
 * including the one by ID and the approval fallback, reads its table again through
 * ReadCalendarEntryTypes or ReadApprovalSettings, so a saved change shows on the next call. Names
 * are read and written by the manager's Language, and a new type gets its name in both language
 * columns. Saving an approval setting deletes the user's row for the type before inserting, and
 * ApprovalSettingFor supplies a default when no row exists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using EvroLor.UserManagement;
using EvroLor.Utils;

namespace EvroLor.AbsenceManagement
{
    /// <summary>
    /// The kinds of calendar entries and the approval settings of a user per kind.
    /// </summary>
    public partial class AbsenceManager
    {
        /// <summary>
        /// Columns are read by name, so their order in the list does not matter; shortName is read
        /// here but neither statement below writes it.
        /// </summary>
        private const string SQL_SELECT_ENTRY_TYPES = "SELECT calendarEntryTypeID, calendarEntryType, calendarEntryType_DE, shortName, foreColor, backColor, calendarEntryClassID, ignoreVisibleALTA, visible, isAbsence, prioritaet, doExchangeEntry, outOfOfficeMail, limitPossible, limitType, limitValue, notificationTypeWarningLevel, isDeleted, deputyActivation, defaultStatus, planMode FROM CalendarEntryType ORDER BY calendarEntryTypeID";
        private const string SQL_INSERT_ENTRY_TYPE = "INSERT INTO CalendarEntryType (calendarEntryType, calendarEntryType_DE, foreColor, backColor, calendarEntryClassID, ignoreVisibleALTA, visible, isAbsence, prioritaet, doExchangeEntry, outOfOfficeMail, limitPossible, limitType, limitValue, notificationTypeWarningLevel, isDeleted, deputyActivation, defaultStatus, planMode) VALUES (@NAME, @NAME, @FORE, @BACK, @CLASS, @IGNORE_ALTA, @VISIBLE, @ABSENCE, @PRIO, @EXCHANGE, @OOF, @LIMIT_POSSIBLE, @LIMIT_TYPE, @LIMIT_VALUE, @WARNING, @DELETED, @DEPUTY, @DEFAULT_STATUS, @PLAN_MODE);SELECT SCOPE_IDENTITY()";
        /// <summary>
        /// {0} is filled only with one of the two fixed name columns chosen in
        /// SetCalendarEntryType, so an update changes the name of the current language only.
        /// </summary>
        private const string SQL_UPDATE_ENTRY_TYPE = "UPDATE CalendarEntryType SET {0} = @NAME, foreColor = @FORE, backColor = @BACK, calendarEntryClassID = @CLASS, ignoreVisibleALTA = @IGNORE_ALTA, visible = @VISIBLE, isAbsence = @ABSENCE, prioritaet = @PRIO, doExchangeEntry = @EXCHANGE, outOfOfficeMail = @OOF, limitPossible = @LIMIT_POSSIBLE, limitType = @LIMIT_TYPE, limitValue = @LIMIT_VALUE, notificationTypeWarningLevel = @WARNING, isDeleted = @DELETED, deputyActivation = @DEPUTY, defaultStatus = @DEFAULT_STATUS, planMode = @PLAN_MODE WHERE calendarEntryTypeID = @TYPE_ID";
        private const string SQL_SELECT_APPROVAL_SETTINGS = "SELECT calendarEntryTypeID, multipleApproval, deputyNeeded, approvalNeeded FROM CalendarEntryTypeApprovalSetting WHERE userID = @USER_ID";
        private const string SQL_DELETE_APPROVAL_SETTING = "DELETE FROM CalendarEntryTypeApprovalSetting WHERE userID = @USER_ID AND calendarEntryTypeID = @TYPE_ID";
        private const string SQL_INSERT_APPROVAL_SETTING = "INSERT INTO CalendarEntryTypeApprovalSetting (userID, calendarEntryTypeID, multipleApproval, deputyNeeded, approvalNeeded) VALUES (@USER_ID, @TYPE_ID, @MULTIPLE, @DEPUTY, @APPROVAL)";

        /// <summary>
        /// Classes whose entries are taken off the leave account.
        /// </summary>
        internal const string LEAVE_CLASS_PREFIX = "LEAVESUB";

        /// <summary>
        /// All entry types, deleted ones too; null while no user is logged in. The name is the one
        /// of the manager's language (German falls back to the base name, "!" for none).
        /// </summary>
        public CalendarEntryTypeList GetCalendarEntryTypes()
        {
            if (!LoggedUser.Authenticated)
            {
                return null;
            }
            return ReadCalendarEntryTypes();
        }

        public CalendarEntryType GetCalendarEntryTypeByID(int typeId)
        {
            // Deleted types are found too; null when no row has the ID, and unlike
            // GetCalendarEntryTypes there is no login check.
            return ReadCalendarEntryTypes().FirstOrDefault(t => t.ID == typeId);
        }

        /// <summary>
        /// Saves a type (a new one for ID 0) and returns its ID. The name goes to the column of the
        /// manager's language; a new type gets it in both.
        /// </summary>
        public int SetCalendarEntryType(CalendarEntryType type)
        {
            // One array serves insert and update: a null CalClass is stored as "", a null
            // DefaultStatus as APPLICATION, and enums as their int values.
            SqlParameter[] values =
            {
                Param("@NAME", SqlDbType.NVarChar, type.AbsName),
                Param("@FORE", SqlDbType.Int, type.ForeColor),
                Param("@BACK", SqlDbType.Int, type.BackColor),
                Param("@CLASS", SqlDbType.VarChar, type.CalClass ?? ""),
                Param("@IGNORE_ALTA", SqlDbType.Bit, type.IgnoreVisibleALTA),
                Param("@VISIBLE", SqlDbType.Bit, type.VisibleInApp),
                Param("@ABSENCE", SqlDbType.Bit, type.IsAbsence),
                Param("@PRIO", SqlDbType.Int, type.prioritaet),
                Param("@EXCHANGE", SqlDbType.Bit, type.DoExchangeEntry),
                Param("@OOF", SqlDbType.Bit, type.OutOfOfficeMail),
                Param("@LIMIT_POSSIBLE", SqlDbType.Bit, type.LimitPossible),
                Param("@LIMIT_TYPE", SqlDbType.Int, type.LimitType),
                Param("@LIMIT_VALUE", SqlDbType.Float, type.LimitValue),
                Param("@WARNING", SqlDbType.Int, (int)type.NotificationTypeWarningLevel),
                Param("@DELETED", SqlDbType.Bit, type.IsDeleted),
                Param("@DEPUTY", SqlDbType.Int, (int)type.DeputyActivation),
                Param("@DEFAULT_STATUS", SqlDbType.VarChar, type.DefaultStatus != null ? type.DefaultStatus.ChangeID : CalendarEntryChangeTypes.APPLICATION),
                Param("@PLAN_MODE", SqlDbType.Bit, type.PlanMode)
            };
            // An ID of 0 or below inserts; the new ID is written into the passed object as well as
            // returned.
            if (type.ID <= 0)
            {
                type.ID = Convert.ToInt32(ExecuteScalar(SQL_INSERT_ENTRY_TYPE, values));
            }
            else
            {
                // Mirrors the read: only "en" targets the English column; any other language, e.g.
                // "de" or "fr", updates calendarEntryType_DE.
                string nameColumn = Language == "en" ? "calendarEntryType" : "calendarEntryType_DE";
                // Copied because the insert has no @TYPE_ID and the shared array must stay without
                // it.
                List<SqlParameter> all = new List<SqlParameter>(values);
                all.Add(Param("@TYPE_ID", SqlDbType.Int, type.ID));
                ExecuteNonQuery(string.Format(SQL_UPDATE_ENTRY_TYPE, nameColumn), all.ToArray());
            }
            return type.ID;
        }

        /// <summary>
        /// The approval settings of the user per type; null while no user is logged in.
        /// </summary>
        public CalendarEntryTypeApprovalSettingList GetCalendarEntryApprovalSettingsOfUser(User user)
        {
            if (!LoggedUser.Authenticated)
            {
                return null;
            }
            CalendarEntryTypeList types = ReadCalendarEntryTypes();
            CalendarEntryTypeApprovalSettingList result = new CalendarEntryTypeApprovalSettingList();
            // Only types with a stored row appear; rows whose type ID no longer exists are
            // skipped, and only ApprovalNeeded is carried over, not the multiple-approval or
            // deputy flags.
            foreach (ApprovalSetting setting in ReadApprovalSettings(user.ID).Values)
            {
                CalendarEntryType type = types.FirstOrDefault(t => t.ID == setting.TypeId);
                if (type != null)
                {
                    result.Add(new CalendarEntryTypeApprovalSetting { CalEntryType = type, NeedsApproval = setting.ApprovalNeeded });
                }
            }
            return result;
        }

        public bool SetCalendarEntryApprovalSettingOfUser(ulong userId, CalendarEntryType type, bool multipleApproval, bool deputyNeeded, bool approvalNeeded)
        {
            // Delete then insert replaces the row, so repeated saves do not pile up rows for the
            // same user and type; returns true whenever both statements return.
            DeleteCalendarEntryApprovalSettingOfUser(userId, type);
            ExecuteNonQuery(SQL_INSERT_APPROVAL_SETTING, Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@TYPE_ID", SqlDbType.Int, type.ID),
                Param("@MULTIPLE", SqlDbType.Bit, multipleApproval), Param("@DEPUTY", SqlDbType.Bit, deputyNeeded), Param("@APPROVAL", SqlDbType.Bit, approvalNeeded));
            return true;
        }

        /// <summary>
        /// Removes the setting; the user's entries of the type then follow the default (approval
        /// needed, one approver, no deputy needed).
        /// </summary>
        public bool DeleteCalendarEntryApprovalSettingOfUser(ulong userId, CalendarEntryType type)
        {
            ExecuteNonQuery(SQL_DELETE_APPROVAL_SETTING, Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@TYPE_ID", SqlDbType.Int, type.ID));
            return true;
        }

        internal static bool IsLeaveType(CalendarEntryType type)
        {
            // False for a null type or class; the prefix comparison is case-sensitive, so
            // "LEAVESUBHALF" counts and "leavesub" does not.
            return type != null && type.CalClass != null && type.CalClass.StartsWith(LEAVE_CLASS_PREFIX);
        }

        internal CalendarEntryTypeList ReadCalendarEntryTypes()
        {
            CalendarEntryTypeList types = new CalendarEntryTypeList();
            // No catch here: the finally closes the connection, and a read error goes to the
            // caller as it is.
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(SQL_SELECT_ENTRY_TYPES, connection);
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    CalendarEntryType type = new CalendarEntryType();
                    type.ID = (int)reader["calendarEntryTypeID"];
                    string name = reader["calendarEntryType"] as string;
                    string nameDe = reader["calendarEntryType_DE"] as string;
                    // E.g. "Leave"/"Urlaub": Language "en" gives "Leave", "de" gives "Urlaub";
                    // with "de" and an empty German name "Leave"; with both names empty "!".
                    if (Language == "en" && !string.IsNullOrWhiteSpace(name))
                    {
                        type.AbsName = name;
                    }
                    else if (!string.IsNullOrWhiteSpace(nameDe))
                    {
                        type.AbsName = nameDe;
                    }
                    else
                    {
                        type.AbsName = string.IsNullOrWhiteSpace(name) ? "!" : name;
                    }
                    string shortName = reader["shortName"] as string;
                    // A NULL shortName becomes null through "as" and then the first two
                    // characters: "Urlaub" gives "Ur", "!" stays "!"; an empty stored short name
                    // stays empty.
                    type.ShortName = shortName ?? (type.AbsName.Length > 2 ? type.AbsName.Substring(0, 2) : type.AbsName);
                    // The class ID is cast directly, so a NULL class throws here.
                    type.ClassLabel = new CalendarEntryClass(type.AbsName, (string)reader["calendarEntryClassID"]);
                    type.ForeColor = (int)reader["foreColor"];
                    type.BackColor = (int)reader["backColor"];
                    type.IgnoreVisibleALTA = (bool)reader["ignoreVisibleALTA"];
                    // visible is the only flag allowed to be NULL (read as false); the other
                    // direct casts throw on NULL.
                    type.VisibleInApp = reader["visible"] != DBNull.Value && (bool)reader["visible"];
                    type.IsAbsence = (bool)reader["isAbsence"];
                    type.prioritaet = (int)reader["prioritaet"];
                    type.DoExchangeEntry = (bool)reader["doExchangeEntry"];
                    type.OutOfOfficeMail = (bool)reader["outOfOfficeMail"];
                    type.LimitPossible = (bool)reader["limitPossible"];
                    type.LimitType = (int)reader["limitType"];
                    // NULL gives no limit; any numeric column type is converted to double.
                    type.LimitValue = reader["limitValue"] == DBNull.Value ? (double?)null : Convert.ToDouble(reader["limitValue"]);
                    // The int is cast to the enum unchecked, so a value outside the enum is kept
                    // as it is.
                    type.NotificationTypeWarningLevel = (EntryCreationWarningLevel)(int)reader["notificationTypeWarningLevel"];
                    type.IsDeleted = (bool)reader["isDeleted"];
                    type.DeputyActivation = (DeputyTypesOfActivation)(int)reader["deputyActivation"];
                    type.DefaultStatus = new CalendarEntryChange((string)reader["defaultStatus"]);
                    type.PlanMode = (bool)reader["planMode"];
                    types.Add(type);
                }
            }
            finally
            {
                connection.Close();
            }
            return types;
        }

        /// <summary>
        /// One row of CalendarEntryTypeApprovalSetting, or the default built by ApprovalSettingFor.
        /// </summary>
        internal class ApprovalSetting
        {
            public int TypeId;
            public bool MultipleApproval;
            public bool DeputyNeeded;
            public bool ApprovalNeeded;
        }

        /// <summary>
        /// Keyed by type ID; a user with no rows gets an empty dictionary.
        /// </summary>
        internal Dictionary<int, ApprovalSetting> ReadApprovalSettings(ulong userId)
        {
            Dictionary<int, ApprovalSetting> settings = new Dictionary<int, ApprovalSetting>();
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(SQL_SELECT_APPROVAL_SETTINGS, connection);
                command.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    ApprovalSetting setting = new ApprovalSetting();
                    setting.TypeId = (int)reader["calendarEntryTypeID"];
                    setting.MultipleApproval = (bool)reader["multipleApproval"];
                    setting.DeputyNeeded = (bool)reader["deputyNeeded"];
                    setting.ApprovalNeeded = (bool)reader["approvalNeeded"];
                    // Indexer assignment: a second row for the same type replaces the first
                    // instead of throwing.
                    settings[setting.TypeId] = setting;
                }
            }
            finally
            {
                connection.Close();
            }
            return settings;
        }

        /// <summary>
        /// The setting of the user for the type, or the default (approval needed by one approver).
        /// </summary>
        internal ApprovalSetting ApprovalSettingFor(ulong userId, CalendarEntryType type)
        {
            ApprovalSetting setting;
            // A null type skips the database read and goes straight to the default.
            if (type != null && ReadApprovalSettings(userId).TryGetValue(type.ID, out setting))
            {
                return setting;
            }
            // Default: approval needed, one approver (MultipleApproval false), no deputy needed,
            // type ID 0 for a null type.
            return new ApprovalSetting { TypeId = type != null ? type.ID : 0, ApprovalNeeded = true };
        }
    }
}
