/*
 * Reads and writes user rows, their unit memberships, work days, exclusion users and deputies with
 * ADO.NET. The methods here that call GetConnection open it and close it again in finally. List
 * methods read every user, every membership and the unit index, give each user a home unit in
 * SetHomeUnit, then filter in memory with FilterUsers. Lists with one entry per membership use
 * CopyUser, so each entry carries its own unit. GetUser reads and fills the
 * AbsenceUserManagerStatic cache only for plain reads, and each writer removes the user's cached
 * entry so the next plain read goes back to the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;

namespace EvroLor.AbsenceManagement
{
    /// <summary>
    /// The users ([User]): reading one or a list, saving, deleting, login name, card, SID and the
    /// Exchange sync flags. A user's unit is its NORMAL membership (the lowest level first);
    /// appVisible filters are 1 visible, 0 hidden, 2 both.
    /// </summary>
    public partial class AbsenceManager
    {
        private const string SQL_SELECT_USER = "SELECT * FROM [User] WHERE userID = @USER_ID";
        private const string SQL_SELECT_USERS = "SELECT * FROM [User] ORDER BY surname, firstname";
        private const string SQL_SELECT_MEMBERSHIPS = "SELECT * FROM OrganisationalUnit_has_User ORDER BY unitUserLevelID, organisationalUnitID";
        private const string SQL_SELECT_MEMBERSHIPS_OF_USER = "SELECT * FROM OrganisationalUnit_has_User WHERE userID = @USER_ID ORDER BY unitUserLevelID, organisationalUnitID";
        private const string SQL_UPDATE_USER = "UPDATE [User] SET surname = @SURNAME, firstname = @FIRSTNAME, loginName = @LOGIN_NAME, email = @EMAIL, personalNumber = @PERSONAL_NUMBER, position = @POSITION, gender = @GENDER, birthday = @BIRTHDAY, entryDate = @ENTRY_DATE, retirementDate = @RETIREMENT_DATE, visible = @VISIBLE, appVisible = @APP_VISIBLE, substitutionRequired = @SUBSTITUTION_REQUIRED, urlaubsTeilAbzugAktiv = @TEILABZUG, defaultDeputyID = @DEPUTY_ID, entryApprovalCount = @APPROVAL_COUNT, userDefinedApproval = @USER_DEFINED_APPROVAL WHERE userID = @USER_ID";
        private const string SQL_UPDATE_USER_SID = "UPDATE [User] SET ntsid = @SID WHERE userID = @USER_ID";
        /// <summary>
        /// Deleting only clears visible, so the row and its memberships stay; FilterUsers with
        /// deleted 1 finds these rows again.
        /// </summary>
        private const string SQL_DELETE_USER = "UPDATE [User] SET visible = 0 WHERE userID = @USER_ID";
        /// <summary>
        /// Only the guest membership is removed; NORMAL, CONTROL and ONLY_PRIORITY rows of the same
        /// user and unit are kept.
        /// </summary>
        private const string SQL_DELETE_USER_ALIAS = "DELETE FROM OrganisationalUnit_has_User WHERE userID = @USER_ID AND organisationalUnitID = @UNIT_ID AND unitUserTypeID = 'ALIAS'";
        private const string SQL_UPDATE_LOGIN_NAME = "UPDATE [User] SET loginName = @LOGIN_NAME WHERE userID = @USER_ID";
        private const string SQL_UPDATE_ISO_CARD = "UPDATE [User] SET isoCardId = @CARD_ID WHERE userID = @USER_ID";
        /// <summary>
        /// {0} is filled by string.Format with a column name; the callers in this class pass
        /// literal column names.
        /// </summary>
        private const string SQL_SELECT_USER_COLUMN = "SELECT {0} FROM [User] WHERE userID = @USER_ID";
        private const string SQL_UPDATE_USER_FLAG = "UPDATE [User] SET {0} = @VALUE WHERE userID = @USER_ID";
        private const string SQL_SELECT_EXCLUSION_USERS = "SELECT exclusionUserID FROM User_Has_ExclusionUser WHERE userID = @USER_ID";
        private const string SQL_DELETE_EXCLUSION_USERS = "DELETE FROM User_Has_ExclusionUser WHERE userID = @USER_ID";
        private const string SQL_INSERT_EXCLUSION_USER = "INSERT INTO User_Has_ExclusionUser (userID, exclusionUserID) VALUES (@USER_ID, @EXCLUSION_ID)";
        private const string SQL_SELECT_HOLIDAY_LIST_OF_USER = "SELECT DateList.dateListID, DateList.dateListName FROM User_Has_DateList, DateList, DateListType WHERE User_Has_DateList.dateListID = DateList.dateListID AND DateList.dateListTypeID = DateListType.dateListTypeID AND DateListType.dateListType = 'HOLIDAY' AND User_Has_DateList.userID = @USER_ID";
        /// <summary>
        /// Current work days are rows with contextTyp 0, not historical, not soft-deleted and
        /// active; SQL_DELETE_USER_WORK_DAYS and SQL_INSERT_USER_WORK_DAY use the same context and
        /// historical values.
        /// </summary>
        private const string SQL_SELECT_USER_WORK_DAYS = "SELECT weekDayID, workTime, abzugProzent FROM UserWorkDay WHERE userID = @USER_ID AND contextTyp = 0 AND HistArbeitszeitDef = 0 AND geloescht = 0 AND aktiv = 1 ORDER BY weekDayID";
        /// <summary>
        /// Old work days are marked as deleted, with the changer and the time, instead of being
        /// removed.
        /// </summary>
        private const string SQL_DELETE_USER_WORK_DAYS = "UPDATE UserWorkDay SET geloescht = 1, geaendertUserID = @CHANGER_ID, geaendertAm = @NOW WHERE userID = @USER_ID AND contextTyp = 0 AND HistArbeitszeitDef = 0 AND geloescht = 0";
        private const string SQL_INSERT_USER_WORK_DAY = "INSERT INTO UserWorkDay (userID, weekDayID, workTime, abzugProzent, HistArbeitszeitDef, contextTyp, geloescht, aktiv, erstelltUserID, erstelltAm, geaendertUserID, geaendertAm) VALUES (@USER_ID, @WEEK_DAY, @WORK_TIME, @ABZUG, 0, 0, 0, 1, @CHANGER_ID, @NOW, @CHANGER_ID, @NOW)";
        /// <summary>
        /// Counts the active historical definitions; IstHistorischeArbeitszeitAktiv only checks
        /// whether the count is above zero.
        /// </summary>
        private const string SQL_HIST_WORK_TIME_EXISTS = "SELECT COUNT(*) FROM UserWorkDay WHERE userID = @USER_ID AND aktiv = 1 AND geloescht = 0 AND HistArbeitszeitDef = 1 AND contextTyp = 0";

        /// <summary>
        /// One user with its unit, rights, work days and attributes; the flags add the exclusion
        /// users, the holiday list of its region, the default deputies and the Windows SID.
        /// Without isWithoutCache a user read before is taken from AbsenceUserManagerStatic.
        /// dataLevel 1 reads only the user and its unit. Null for an unknown user.
        /// </summary>
        public AbsenceUser GetUser(ulong userId, bool getExclusion = false, bool getRegion = false, bool getDeputy = false, bool getNTSID = false, bool isWithoutCache = false, int dataLevel = 0)
        {
            // Only a read with no extras and the full data level uses the cache. For example,
            // GetUser(5) may come from the cache and is stored there, while GetUser(5, getDeputy:
            // true) always reads the database and never overwrites the cached entry with extra
            // data.
            bool plain = !getExclusion && !getRegion && !getDeputy && !getNTSID && dataLevel == 0;
            // isWithoutCache skips only the lookup: a plain read still stores its fresh result,
            // which refreshes the cache.
            if (plain && !isWithoutCache)
            {
                AbsenceUser cached = AbsenceUserManagerStatic.GetItem(userId);
                if (cached != null)
                {
                    return cached;
                }
            }

            List<AbsenceUser> found = ReadUsers(SQL_SELECT_USER, Param("@USER_ID", SqlDbType.BigInt, (long)userId));
            // An ID with no [User] row gives null before any membership or rights are read, and
            // nothing is cached.
            if (found.Count == 0)
            {
                return null;
            }
            AbsenceUser user = found[0];
            // Uses only this user's memberships but the whole unit index; without a NORMAL
            // membership in a known unit, OrgUnit keeps its default.
            SetHomeUnit(user, ReadMemberships(userId), LoadUnitIndex());
            // Any dataLevel other than 0 skips rights, work days and attributes, which is what
            // GetUserOrDefault with minimizeData and the deputy and exclusion lookups ask for.
            if (dataLevel == 0)
            {
                user.Authorisations = ReadEffectiveAuthorisations(user);
                user.WorkDays = GetUserWorkDays(user);
                // The two GetUserAttributes calls differ in their first argument; the second
                // result is appended to the list the first call returned.
                user.Attributes = GetUserAttributes(userId, true, false);
                user.Attributes.AddRange(GetUserAttributes(userId, false, false));
            }
            if (getExclusion)
            {
                user.ExclusionUsers = GetExclusionUsers(userId);
            }
            if (getRegion)
            {
                user.DefaultHolidayDateList = ReadHolidayListOfUser(userId);
            }
            if (getDeputy)
            {
                // Replaces the ID-only DefaultDeputy that ReadUser set with fully read deputies.
                ReadDefaultDeputies(user);
            }
            if (getNTSID)
            {
                user.NTSID = GetUserNTSID(userId);
            }
            if (plain)
            {
                AbsenceUserManagerStatic.SetItem(user);
            }
            return user;
        }

        /// <summary>
        /// The user, or the administrator (user 0) when there is no user of that ID.
        /// minimizeData reads only the user and its unit.
        /// </summary>
        public AbsenceUser GetUserOrDefault(ulong userId, bool minimizeData)
        {
            // The fallback to user 0 uses the same data level; if user 0 does not exist either,
            // the result is null.
            int level = minimizeData ? 1 : 0;
            return GetUser(userId, false, false, false, false, false, level) ?? GetUser(0, false, false, false, false, false, level);
        }

        /// <summary>
        /// The users that are not deleted (deleted 0) or the deleted ones (deleted 1), filtered by
        /// appVisible.
        /// </summary>
        public List<AbsenceUser> GetUserList(int appVisible, int deleted)
        {
            // deleted 0 keeps rows with visible set and deleted 1 keeps those without it;
            // appVisible 2 keeps both app-visible and app-hidden users.
            return FilterUsers(ReadAllUsersWithUnit(), appVisible, deleted).ToList();
        }

        /// <summary>
        /// The users of a unit (with withSubUnits also those of the units below it).
        /// </summary>
        public List<AbsenceUser> GetUserList(OrganisationalUnit unit, int appVisible, int deleted, bool withSubUnits)
        {
            // Users without a home unit have no OrgUnit and are always left out of a unit's list.
            HashSet<int> unitIds = UnitIdsOf(unit, withSubUnits);
            return FilterUsers(ReadAllUsersWithUnit(), appVisible, deleted).Where(u => u.OrgUnit != null && unitIds.Contains(u.OrgUnit.ID)).ToList();
        }

        /// <summary>
        /// Only users whose home unit is exactly this unit; users of units below it are not
        /// included.
        /// </summary>
        public List<AbsenceUser> GetUserListOnlyInOrgUnit(OrganisationalUnit unit, int appVisible, int deleted)
        {
            return GetUserList(unit, appVisible, deleted, false);
        }

        /// <summary>
        /// The users of a unit and, after them, the users that are in it as guests (ALIAS), each
        /// guest with this unit as its unit.
        /// </summary>
        public List<AbsenceUser> GetUserListOnlyInOrgUnitWithAlias(OrganisationalUnit unit, int appVisible, int deleted)
        {
            List<AbsenceUser> users = GetUserList(unit, appVisible, deleted, false);
            // Guests are read with appVisible 2 and filtered here. GetUserListByType already keeps
            // only users that are not deleted, so with deleted 1 only the unit's own users are
            // returned.
            users.AddRange(FilterUsers(GetUserListByType(unit, "ALIAS", 2), appVisible, deleted));
            return users;
        }

        /// <summary>
        /// The users for a list: all users when the unit is none (ID 0 or below), else those of
        /// the unit (showOwnOrgunit: also those of the units below it), counting only memberships
        /// of the given type; not deleted ones only.
        /// </summary>
        public List<AbsenceUser> GetUserListLight(OrganisationalUnit unit, int appVisible, bool showOwnOrgunit, string unitUserType)
        {
            // A missing unit or an ID of 0 or below means no unit filter: all users that are not
            // deleted.
            if (unit == null || unit.ID <= 0)
            {
                return GetUserList(appVisible, 0);
            }
            // For NORMAL the home unit decides, so only the user's lowest-level NORMAL membership
            // counts. Other types give one entry per matching membership.
            if (unitUserType == "NORMAL")
            {
                return GetUserList(unit, appVisible, 0, showOwnOrgunit);
            }
            HashSet<int> unitIds = UnitIdsOf(unit, showOwnOrgunit);
            // GetUserListByType with no unit returns memberships of the type in every unit. Each
            // entry's OrgUnit is always set there, so the unit filter can read its ID directly.
            return FilterUsers(GetUserListByType(null, unitUserType, appVisible), appVisible, 0).Where(u => unitIds.Contains(u.OrgUnit.ID)).ToList();
        }

        /// <summary>
        /// The users with a membership of the type (NORMAL, ALIAS, CONTROL, ONLY_PRIORITY) in the
        /// unit (in any unit for none or ID -1), one entry per membership, each with that unit,
        /// level and priority; not deleted ones only.
        /// </summary>
        public List<AbsenceUser> GetUserListByType(OrganisationalUnit unit, string unitUserType, int appVisible)
        {
            // Memberships are matched against complete user and unit dictionaries, so each
            // membership needs only two lookups.
            Dictionary<int, AbsenceOrganisationalUnit> units = LoadUnitIndex();
            Dictionary<ulong, AbsenceUser> users = ReadUsers(SQL_SELECT_USERS).ToDictionary(u => u.ID);
            List<AbsenceUser> result = new List<AbsenceUser>();
            foreach (Membership m in ReadMemberships(null))
            {
                AbsenceUser user;
                AbsenceOrganisationalUnit memberUnit;
                // A null unit or a unit ID below 0 matches any unit, while ID 0 matches only unit
                // 0. Memberships of users or units that were not read are skipped.
                if (m.Type != unitUserType || (unit != null && unit.ID >= 0 && m.UnitId != unit.ID)
                    || !users.TryGetValue(m.UserId, out user) || !units.TryGetValue(m.UnitId, out memberUnit))
                {
                    continue;
                }
                // A copy per membership lets one user in two units appear as two entries, each
                // with its own unit, level and priority.
                AbsenceUser entry = CopyUser(user);
                entry.OrgUnit = memberUnit;
                entry.OrgUnitLevel = m.Level;
                entry.Priority = m.Priority;
                entry.UserType = ToUnitUserType(m.Type);
                result.Add(entry);
            }
            // deleted is fixed at 0 here, so callers of this method never get deleted users.
            return FilterUsers(result, appVisible, 0).ToList();
        }

        /// <summary>
        /// All users that are not deleted for the calendar, with loadAliases also one entry per
        /// guest membership (ALIAS).
        /// </summary>
        public List<AbsenceUser> GetUserListForCalendar(bool loadAliases, int appVisible)
        {
            List<AbsenceUser> users = GetUserList(appVisible, 0);
            if (loadAliases)
            {
                // Guest entries come after the normal users, so a user can appear once with its
                // home unit and again for each unit it is a guest in.
                users.AddRange(GetUserListByType(null, "ALIAS", appVisible));
            }
            return users;
        }

        public List<AbsenceUser> GetDeletedUserList()
        {
            // appVisible 2 returns deleted users whether they are app-visible or not.
            return GetUserList(2, 1);
        }

        /// <summary>
        /// The users counted for the licence: all users but the administrator that are neither
        /// deleted nor hidden, each with its unit; IsActive tells a user with a login (password,
        /// Windows account or card) from a passive one.
        /// </summary>
        public List<User> GetUsersForLicenseStatistics()
        {
            // appVisible 1 leaves out app-hidden users, and ID > 0 leaves out the administrator.
            return GetUserList(1, 0).Where(u => u.ID > 0).Cast<User>().ToList();
        }

        /// <summary>
        /// Saves a user's data and returns its ID (0 when there is no user of that ID). A password
        /// of null keeps the stored one; an NTSID is stored encrypted.
        /// </summary>
        public ulong SetUser(AbsenceUser user, string password)
        {
            SqlConnection connection = GetConnection();
            try
            {
                // Only an UPDATE is run, so SetUser changes existing users and never creates one.
                SqlCommand command = NewCommand(SQL_UPDATE_USER, connection);
                AddUserParameters(command, user);
                connection.Open();
                // With no row changed, nothing more runs: the SID and password are not saved and
                // the cache entry is kept; the finally block still closes the connection.
                if (command.ExecuteNonQuery() == 0)
                {
                    return 0;
                }
                // An empty NTSID leaves the stored SID as it is, so SetUser cannot clear a SID.
                if (!string.IsNullOrEmpty(user.NTSID))
                {
                    command = NewCommand(SQL_UPDATE_USER_SID, connection);
                    // The SID is stored encrypted with Cryptor; GetUserNTSID decrypts it with
                    // Cryptor again.
                    command.Parameters.Add("@SID", SqlDbType.VarChar).Value = new Cryptor().Encrypt(user.NTSID);
                    command.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)user.ID;
                    command.ExecuteNonQuery();
                }
            }
            finally
            {
                connection.Close();
            }
            // The password is saved after the connection is closed, through SaveUserPassword; an
            // empty string is passed on, while only null keeps the old one.
            if (password != null)
            {
                SaveUserPassword(user.ID, password);
            }
            // The cache entry is removed after every write, so the next plain GetUser reads the
            // saved state.
            AbsenceUserManagerStatic.RemoveItem(user.ID);
            return user.ID;
        }

        /// <summary>
        /// Deletes a user: it stays in the database marked as deleted (it can be restored).
        /// </summary>
        public bool DeleteUser(ulong userId)
        {
            // Returns true only when a row was changed, so an unknown ID gives false.
            AbsenceUserManagerStatic.RemoveItem(userId);
            return ExecuteNonQuery(SQL_DELETE_USER, Param("@USER_ID", SqlDbType.BigInt, (long)userId)) > 0;
        }

        /// <summary>
        /// Removes the user as guest (ALIAS) from the unit.
        /// </summary>
        public bool DeleteUserAlias(ulong userId, OrganisationalUnit unit)
        {
            // False when the user had no guest membership in this unit.
            return ExecuteNonQuery(SQL_DELETE_USER_ALIAS, Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@UNIT_ID", SqlDbType.Int, unit.ID)) > 0;
        }

        public bool SetUserLoginName(ulong userId, string loginName)
        {
            // The cached user carries LoginName, so its entry is dropped before the change.
            AbsenceUserManagerStatic.RemoveItem(userId);
            return ExecuteNonQuery(SQL_UPDATE_LOGIN_NAME, Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@LOGIN_NAME", SqlDbType.NVarChar, loginName)) > 0;
        }

        /// <summary>
        /// The Windows SID of the user in clear text, "" when it has none, null for an unknown
        /// user.
        /// </summary>
        public string GetUserNTSID(ulong userId)
        {
            // The existence check runs first so that an unknown user gives null, while a known
            // user without a stored SID gives "".
            if (!UserExists(userId))
            {
                return null;
            }
            object stored = ReadUserColumn(userId, "ntsid");
            return stored == null ? "" : new Cryptor().Decrypt((string)stored);
        }

        public bool SaveISOCardId(long userId, long isoCardId)
        {
            // The cache is keyed by ulong, so the long ID is cast for the removal.
            AbsenceUserManagerStatic.RemoveItem((ulong)userId);
            return ExecuteNonQuery(SQL_UPDATE_ISO_CARD, Param("@USER_ID", SqlDbType.BigInt, userId), Param("@CARD_ID", SqlDbType.BigInt, isoCardId)) > 0;
        }

        public string GetUserMemo(ulong userId)
        {
            // Any value that is not a string, including a database NULL, gives null.
            return ReadUserColumn(userId, "memo") as string;
        }

        public bool UserHasPersonalcalendarSync(ulong userId)
        {
            // as bool? turns a missing row or NULL into null, and ?? makes that false.
            return ReadUserColumn(userId, "exchangeSyncOwnInPersonal") as bool? ?? false;
        }

        public bool ExchangeSyncOwnInPublic(ulong userId)
        {
            return ReadUserColumn(userId, "exchangeSyncOwnInPublic") as bool? ?? false;
        }

        public bool UserHasMembersInPersonalcalendarSync(ulong userId)
        {
            return ReadUserColumn(userId, "exchangeSyncMembersInPersonal") as bool? ?? false;
        }

        public bool SetUserPersonalCalendarSync(ulong userId, bool active)
        {
            // The flag is written through SetUserFlag, which also drops the user's cache entry.
            return SetUserFlag(userId, "exchangeSyncOwnInPersonal", active);
        }

        public bool SetExchangeSyncOwnInPublic(ulong userId, bool active)
        {
            return SetUserFlag(userId, "exchangeSyncOwnInPublic", active);
        }

        public bool SetUserMembersInPersonalCalendarSync(ulong userId, bool active)
        {
            return SetUserFlag(userId, "exchangeSyncMembersInPersonal", active);
        }

        /// <summary>
        /// The users that must not be absent together with the user.
        /// </summary>
        public List<AbsenceUser> GetExclusionUsers(ulong userId)
        {
            // The IDs are read in full and the connection is closed before GetUser runs, since
            // GetUser opens connections of its own.
            List<ulong> ids = new List<ulong>();
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(SQL_SELECT_EXCLUSION_USERS, connection);
                command.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    ids.Add((ulong)(long)reader["exclusionUserID"]);
                }
            }
            finally
            {
                connection.Close();
            }
            // Exclusion users are read at data level 1, and IDs without a [User] row are dropped
            // from the result.
            return ids.Select(id => GetUser(id, false, false, false, false, false, 1)).Where(u => u != null).ToList();
        }

        public bool SetExclusionUsers(ulong userId, List<ulong> exclusionUserIds)
        {
            // All old rows are deleted and then the new list is inserted, so an empty list clears
            // the exclusions. Distinct means [4, 4, 7] stores two rows.
            ExecuteNonQuery(SQL_DELETE_EXCLUSION_USERS, Param("@USER_ID", SqlDbType.BigInt, (long)userId));
            foreach (ulong exclusionId in exclusionUserIds.Distinct())
            {
                ExecuteNonQuery(SQL_INSERT_EXCLUSION_USER, Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@EXCLUSION_ID", SqlDbType.BigInt, (long)exclusionId));
            }
            AbsenceUserManagerStatic.RemoveItem(userId);
            // Always true; the row counts of the statements are not checked.
            return true;
        }

        /// <summary>
        /// The current work days of a user (minutes per week day), without the historical
        /// working time definitions.
        /// </summary>
        public WorkDayList GetUserWorkDays(User user)
        {
            WorkDayList days = new WorkDayList();
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(SQL_SELECT_USER_WORK_DAYS, connection);
                command.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)user.ID;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Convert.ToInt32 accepts whatever integer type weekDayID is stored as. A week
                    // day without a row simply has no entry in the list.
                    WorkDay day = new WorkDay((WorkWeekDay)Convert.ToInt32(reader["weekDayID"]), (int)reader["workTime"]);
                    day.AbzugProzent = (int)reader["abzugProzent"];
                    days.Add(day);
                }
            }
            finally
            {
                connection.Close();
            }
            return days;
        }

        /// <summary>
        /// Replaces the current work days of the user by its WorkDays.
        /// </summary>
        public bool SetUserWorkDays(AbsenceUser user)
        {
            // One timestamp and one changer, the logged user, are used for the soft-delete and for
            // every insert, so the whole replacement carries the same change time.
            DateTimeOffset now = DateTimeOffset.Now;
            long changer = (long)LoggedUser.ID;
            ExecuteNonQuery(SQL_DELETE_USER_WORK_DAYS, Param("@USER_ID", SqlDbType.BigInt, (long)user.ID), Param("@CHANGER_ID", SqlDbType.BigInt, changer), Param("@NOW", SqlDbType.DateTimeOffset, now));
            // An empty WorkDays list leaves the user with no current work days.
            foreach (WorkDay day in user.WorkDays)
            {
                ExecuteNonQuery(SQL_INSERT_USER_WORK_DAY,
                    Param("@USER_ID", SqlDbType.BigInt, (long)user.ID),
                    Param("@WEEK_DAY", SqlDbType.TinyInt, (byte)day.WeekDay),
                    Param("@WORK_TIME", SqlDbType.Int, day.WorkTime),
                    Param("@ABZUG", SqlDbType.Int, day.AbzugProzent),
                    Param("@CHANGER_ID", SqlDbType.BigInt, changer),
                    Param("@NOW", SqlDbType.DateTimeOffset, now));
            }
            AbsenceUserManagerStatic.RemoveItem(user.ID);
            return true;
        }

        /// <summary>
        /// True when the user has historical working time definitions in use.
        /// </summary>
        public bool IstHistorischeArbeitszeitAktiv(ulong userId)
        {
            object count = ExecuteScalar(SQL_HIST_WORK_TIME_EXISTS, Param("@USER_ID", SqlDbType.BigInt, (long)userId));
            // A null scalar counts as no historical definition.
            return count != null && Convert.ToInt32(count) > 0;
        }

        /// <summary>
        /// One membership row of OrganisationalUnit_has_User.
        /// </summary>
        private sealed class Membership
        {
            /// <summary>
            /// UnitId, UserId, Type, Level and Priority are one row of OrganisationalUnit_has_User;
            /// SetHomeUnit and GetUserListByType compare Type with string literals such as
            /// "NORMAL".
            /// </summary>
            public int UnitId;
            public ulong UserId;
            public string Type;
            public int Level;
            public int Priority;
        }

        /// <summary>
        /// The users a query returns, without unit and rights.
        /// </summary>
        private List<AbsenceUser> ReadUsers(string sql, params SqlParameter[] parameters)
        {
            // The parameters are added to the command as given, and each row is mapped by
            // ReadUser.
            List<AbsenceUser> users = new List<AbsenceUser>();
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(sql, connection);
                command.Parameters.AddRange(parameters);
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    users.Add(ReadUser(reader));
                }
            }
            finally
            {
                connection.Close();
            }
            return users;
        }

        private static AbsenceUser ReadUser(SqlDataReader reader)
        {
            AbsenceUser user = new AbsenceUser();
            // userID is read as long and cast to ulong, the type the cache and the dictionaries
            // use.
            user.ID = (ulong)(long)reader["userID"];
            user.SurName = reader["surname"] as string ?? "";
            user.FirstName = reader["firstname"] as string ?? "";
            user.LoginName = reader["loginName"] as string;
            user.Email = reader["email"] as string ?? "";
            // A stored literal "null" marks an email that was explicitly left empty;
            // AddUserParameters writes "null" back while EmailIstLeer is set, so the mark survives
            // a save.
            user.EmailIstLeer = user.Email == "null";
            user.Email = user.EmailIstLeer ? "" : user.Email;
            user.PersonalNumber = reader["personalNumber"] as string;
            user.Position = reader["position"] as string;
            user.Gender = (Gender)(int)reader["gender"];
            // A NULL birthday becomes DateTime.MinValue, which AddUserParameters turns back into
            // NULL.
            user.Birthday = reader["birthday"] as DateTime? ?? DateTime.MinValue;
            user.EntryDate = (DateTime)reader["entryDate"];
            DateTime retirement = (DateTime)reader["retirementDate"];
            // No retirement date is the open-ended 2200-01-01; a stored 1900-01-01 means that too.
            user.RetirementDate = retirement.Year <= 1900 ? new DateTime(2200, 1, 1) : retirement;
            user.Visible = (bool)reader["visible"];
            user.AppVisible = (bool)reader["appVisible"];
            user.SubstitutionRequired = (bool)reader["substitutionRequired"];
            // obligatorySubstitutes and memo are only read here; SQL_UPDATE_USER does not write
            // them.
            user.ObligatorySubstitutionNumber = reader["obligatorySubstitutes"] as int? ?? 0;
            user.IstUrlaubsTeilAbzugAktiv = (bool)reader["urlaubsTeilAbzugAktiv"];
            user.EntryApprovalCount = (int)reader["entryApprovalCount"];
            user.UserDefinedApproval = (bool)reader["userDefinedApproval"];
            user.Memo = reader["memo"] as string ?? "";
            string password = reader["loginPassword"] as string;
            string ntsid = reader["ntsid"] as string;
            // Only whether a password exists is kept; the password text itself is not put on the
            // user.
            user.HasPassword = !string.IsNullOrEmpty(password);
            // A user is active with any one way to log in: a non-empty password, a non-empty SID
            // or a card ID above 0.
            user.IsActive = user.HasPassword || !string.IsNullOrEmpty(ntsid) || (long)reader["isoCardId"] > 0;
            // No default deputy reads as an empty user (ID 0), as an entry's first deputy does.
            object deputy = reader["defaultDeputyID"];
            user.DefaultDeputy = new AbsenceUser { ID = deputy != DBNull.Value ? (ulong)(long)deputy : 0 };
            return user;
        }

        /// <summary>
        /// A second entry for the same user (for a list with one entry per membership).
        /// </summary>
        private static AbsenceUser CopyUser(AbsenceUser user)
        {
            // Only these fields are copied. DefaultDeputy is the same object in both entries, and
            // OrgUnit, rights, work days, attributes and Memo are not carried over; the caller
            // sets the unit.
            return new AbsenceUser
            {
                ID = user.ID, SurName = user.SurName, FirstName = user.FirstName, LoginName = user.LoginName, Email = user.Email, EmailIstLeer = user.EmailIstLeer,
                PersonalNumber = user.PersonalNumber, Position = user.Position, Gender = user.Gender, Birthday = user.Birthday,
                EntryDate = user.EntryDate, RetirementDate = user.RetirementDate, Visible = user.Visible, AppVisible = user.AppVisible,
                SubstitutionRequired = user.SubstitutionRequired, ObligatorySubstitutionNumber = user.ObligatorySubstitutionNumber,
                IstUrlaubsTeilAbzugAktiv = user.IstUrlaubsTeilAbzugAktiv, HasPassword = user.HasPassword, IsActive = user.IsActive,
                DefaultDeputy = user.DefaultDeputy, EntryApprovalCount = user.EntryApprovalCount, UserDefinedApproval = user.UserDefinedApproval
            };
        }

        private List<AbsenceUser> ReadAllUsersWithUnit()
        {
            // Three reads cover the whole list: units, users ordered by surname and first name,
            // and all memberships.
            Dictionary<int, AbsenceOrganisationalUnit> units = LoadUnitIndex();
            List<AbsenceUser> users = ReadUsers(SQL_SELECT_USERS);
            // A lookup returns an empty group for a user without memberships, so SetHomeUnit
            // leaves that user's unit unset.
            ILookup<ulong, Membership> memberships = ReadMemberships(null).ToLookup(m => m.UserId);
            foreach (AbsenceUser user in users)
            {
                SetHomeUnit(user, memberships[user.ID], units);
            }
            return users;
        }

        private static IEnumerable<AbsenceUser> FilterUsers(IEnumerable<AbsenceUser> users, int appVisible, int deleted)
        {
            // Example: appVisible 1 and deleted 0 keep only users with AppVisible and Visible both
            // true. appVisible 0 keeps app-hidden users, and any deleted value other than 0 keeps
            // users without Visible.
            return users.Where(u => (appVisible == 2 || u.AppVisible == (appVisible == 1)) && u.Visible == (deleted == 0));
        }

        /// <summary>
        /// The memberships of one user, or of all users for null.
        /// </summary>
        private List<Membership> ReadMemberships(ulong? userId)
        {
            List<Membership> list = new List<Membership>();
            SqlConnection connection = GetConnection();
            try
            {
                // One user's memberships or all of them. Both queries sort by level and unit, the
                // same order SetHomeUnit sorts by again.
                SqlCommand command = NewCommand(userId.HasValue ? SQL_SELECT_MEMBERSHIPS_OF_USER : SQL_SELECT_MEMBERSHIPS, connection);
                if (userId.HasValue)
                {
                    command.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId.Value;
                }
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    list.Add(new Membership
                    {
                        UnitId = (int)reader["organisationalUnitID"],
                        UserId = (ulong)(long)reader["userID"],
                        Type = ((string)reader["unitUserTypeID"]).Trim(),
                        Level = Convert.ToInt32(reader["unitUserLevelID"]),
                        Priority = (int)reader["priority"]
                    });
                }
            }
            finally
            {
                connection.Close();
            }
            return list;
        }

        /// <summary>
        /// Sets the user's unit, level and priority from its NORMAL membership with the lowest
        /// level (a leader's own unit before the units it leads from outside).
        /// </summary>
        private static void SetHomeUnit(AbsenceUser user, IEnumerable<Membership> memberships, Dictionary<int, AbsenceOrganisationalUnit> units)
        {
            // Only NORMAL memberships count. Example: NORMAL at level 1 in unit 7 and at level 2
            // in unit 3 gives unit 7. On equal levels the lower unit ID wins.
            Membership home = memberships.Where(m => m.Type == "NORMAL").OrderBy(m => m.Level).ThenBy(m => m.UnitId).FirstOrDefault();
            AbsenceOrganisationalUnit unit;
            // A home unit missing from the unit index leaves the user unchanged, as if it had no
            // membership.
            if (home != null && units.TryGetValue(home.UnitId, out unit))
            {
                user.OrgUnit = unit;
                user.OrgUnitLevel = home.Level;
                user.Priority = home.Priority;
                // A home unit is a normal membership, so UserType is None; GetUserListByType sets
                // the type of each membership entry itself.
                user.UserType = UnitUserType.None;
            }
        }

        private static UnitUserType ToUnitUserType(string type)
        {
            switch (type)
            {
                case "ALIAS":
                    return UnitUserType.ALIAS;
                case "CONTROL":
                    return UnitUserType.CONTROL;
                case "ONLY_PRIORITY":
                    return UnitUserType.ONLY_PRIORITY;
                // NORMAL and any unknown type become None.
                default:
                    return UnitUserType.None;
            }
        }

        /// <summary>
        /// The type a membership is stored with (the same mapping as AbteilungDB; the main
        /// window adds an alias as Flexible).
        /// </summary>
        private static string ToUnitUserTypeId(UnitUserType type)
        {
            switch (type)
            {
                // Flexible is stored as ALIAS, and ToUnitUserType reads it back as ALIAS, not as
                // Flexible.
                case UnitUserType.Flexible:
                case UnitUserType.ALIAS:
                    return "ALIAS";
                case UnitUserType.CONTROL:
                    return "CONTROL";
                case UnitUserType.ONLY_PRIORITY:
                    return "ONLY_PRIORITY";
                default:
                    return "NORMAL";
            }
        }

        private void AddUserParameters(SqlCommand command, AbsenceUser user)
        {
            command.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)user.ID;
            // Null strings are sent as database NULL.
            command.Parameters.Add("@SURNAME", SqlDbType.NVarChar).Value = (object)user.SurName ?? DBNull.Value;
            command.Parameters.Add("@FIRSTNAME", SqlDbType.NVarChar).Value = (object)user.FirstName ?? DBNull.Value;
            command.Parameters.Add("@LOGIN_NAME", SqlDbType.NVarChar).Value = (object)user.LoginName ?? DBNull.Value;
            // ?? binds tighter than ?:, so the result is "null" when EmailIstLeer is set,
            // otherwise the email, and NULL when the email is null.
            command.Parameters.Add("@EMAIL", SqlDbType.NVarChar).Value = user.EmailIstLeer ? "null" : (object)user.Email ?? DBNull.Value;
            command.Parameters.Add("@PERSONAL_NUMBER", SqlDbType.NVarChar).Value = (object)user.PersonalNumber ?? DBNull.Value;
            command.Parameters.Add("@POSITION", SqlDbType.NVarChar).Value = (object)user.Position ?? DBNull.Value;
            command.Parameters.Add("@GENDER", SqlDbType.Int).Value = (int)user.Gender;
            command.Parameters.Add("@BIRTHDAY", SqlDbType.DateTime).Value = user.Birthday == DateTime.MinValue ? (object)DBNull.Value : user.Birthday;
            // An entry date in 1900 or earlier is stored as 1900-01-01.
            command.Parameters.Add("@ENTRY_DATE", SqlDbType.DateTime).Value = user.EntryDate.Year > 1900 ? user.EntryDate : new DateTime(1900, 1, 1);
            // A retirement date in 1900 or earlier is stored as the open-ended 2200-01-01, the
            // same value ReadUser gives for it.
            command.Parameters.Add("@RETIREMENT_DATE", SqlDbType.DateTime).Value = user.RetirementDate.Year > 1900 ? user.RetirementDate : new DateTime(2200, 1, 1);
            command.Parameters.Add("@VISIBLE", SqlDbType.Bit).Value = user.Visible;
            command.Parameters.Add("@APP_VISIBLE", SqlDbType.Bit).Value = user.AppVisible;
            command.Parameters.Add("@SUBSTITUTION_REQUIRED", SqlDbType.Bit).Value = user.SubstitutionRequired;
            command.Parameters.Add("@TEILABZUG", SqlDbType.Bit).Value = user.IstUrlaubsTeilAbzugAktiv;
            // No deputy, or a deputy with ID 0, is stored as NULL, which ReadUser reads back as an
            // empty user with ID 0.
            command.Parameters.Add("@DEPUTY_ID", SqlDbType.BigInt).Value = user.DefaultDeputy != null && user.DefaultDeputy.ID > 0 ? (object)(long)user.DefaultDeputy.ID : DBNull.Value;
            command.Parameters.Add("@APPROVAL_COUNT", SqlDbType.Int).Value = user.EntryApprovalCount;
            command.Parameters.Add("@USER_DEFINED_APPROVAL", SqlDbType.Bit).Value = user.UserDefinedApproval;
        }

        private bool UserExists(ulong userId)
        {
            // Reads and maps the whole row only to check that one exists.
            return ReadUsers(SQL_SELECT_USER, Param("@USER_ID", SqlDbType.BigInt, (long)userId)).Count > 0;
        }

        /// <summary>
        /// One column of the user's row (the name is a constant of this class), null for NULL or
        /// an unknown user.
        /// </summary>
        private object ReadUserColumn(ulong userId, string column)
        {
            // The column name is put into the SQL text with string.Format; only the user ID is a
            // parameter.
            return ExecuteScalar(string.Format(SQL_SELECT_USER_COLUMN, column), Param("@USER_ID", SqlDbType.BigInt, (long)userId));
        }

        private bool SetUserFlag(ulong userId, string column, bool value)
        {
            // The cache entry is removed before the update, whether or not a row changes; the
            // result is true only when a row was updated.
            AbsenceUserManagerStatic.RemoveItem(userId);
            return ExecuteNonQuery(string.Format(SQL_UPDATE_USER_FLAG, column), Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@VALUE", SqlDbType.Bit, value)) > 0;
        }

        private void ReadDefaultDeputies(AbsenceUser user)
        {
            SqlConnection connection = GetConnection();
            // One slot for each of the five deputy columns; a slot stays null when there is no row
            // or the column is NULL.
            long?[] ids = new long?[5];
            try
            {
                SqlCommand command = NewCommand("SELECT defaultDeputyID, defaultDeputy2ID, defaultDeputy3ID, defaultDeputy4ID, defaultDeputy5ID FROM [User] WHERE userID = @USER_ID", connection);
                command.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)user.ID;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    for (int i = 0; i < 5; i++)
                    {
                        // The columns are read by position, in the order of the SELECT; as long?
                        // turns NULL into null.
                        ids[i] = reader[i] as long?;
                    }
                }
            }
            finally
            {
                connection.Close();
            }
            // The connection is closed before the deputies are read at data level 1; an ID without
            // a [User] row gives null.
            AbsenceUser[] deputies = ids.Select(id => id.HasValue ? GetUser((ulong)id.Value, false, false, false, false, false, 1) : null).ToArray();
            // The first deputy is never null, only an empty user, matching what ReadUser sets;
            // deputies two to five stay null when missing.
            user.DefaultDeputy = deputies[0] ?? new AbsenceUser();
            user.DefaultDeputy2 = deputies[1];
            user.DefaultDeputy3 = deputies[2];
            user.DefaultDeputy4 = deputies[3];
            user.DefaultDeputy5 = deputies[4];
        }

        private Datelist ReadHolidayListOfUser(ulong userId)
        {
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(SQL_SELECT_HOLIDAY_LIST_OF_USER, connection);
                command.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                // Only the first row is used; the query has no ORDER BY, so with several holiday
                // lists the one returned is not fixed. Without one, the result is null.
                if (reader.Read())
                {
                    return new Datelist { DateListID = (int)reader["dateListID"], DateListName = (string)reader["dateListName"] };
                }
                return null;
            }
            finally
            {
                connection.Close();
            }
        }
    }
}
