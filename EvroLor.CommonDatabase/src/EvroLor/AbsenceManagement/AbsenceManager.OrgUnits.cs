using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;

namespace EvroLor.AbsenceManagement
{
    /// <summary>
    /// The organisational units: the tree, memberships with their levels (0 member, 1 assistant,
    /// 2 leader), the units the logged-in user may see, leaders and assistants, work days,
    /// notification rules and the Exchange store of a unit.
    /// </summary>
    public partial class AbsenceManager
    {
        /// <summary>Level of a leader in OrganisationalUnit_has_User.</summary>
        internal const int LEVEL_LEADER = 2;

        /// <summary>Level of an assistant in OrganisationalUnit_has_User.</summary>
        internal const int LEVEL_ASSISTANT = 1;

        private const string SQL_SELECT_UNITS = "SELECT * FROM OrganisationalUnit ORDER BY organisationalUnitName";
        private const string SQL_SELECT_UNIT_WORK_DAYS = "SELECT * FROM OrganisationalUnitWorkDay ORDER BY weekDayID";
        private const string SQL_SELECT_UNIT_RIGHTS_LEVEL0 = "SELECT organisationalUnitID, authorisationID FROM OrganisationalUnit_Has_Authorisation WHERE unitUserLevelID = 0 AND allowed = 1";
        private const string SQL_DELETE_UNIT_WORK_DAYS = "DELETE FROM OrganisationalUnitWorkDay WHERE organisationalUnitID = @UNIT_ID";
        private const string SQL_INSERT_UNIT_WORK_DAY = "INSERT INTO OrganisationalUnitWorkDay (organisationalUnitID, weekDayID, workTime) VALUES (@UNIT_ID, @WEEK_DAY, @WORK_TIME)";
        private const string SQL_DELETE_MEMBERSHIP = "DELETE FROM OrganisationalUnit_has_User WHERE userID = @USER_ID AND organisationalUnitID = @UNIT_ID AND unitUserTypeID = @TYPE AND unitUserLevelID = @LEVEL";
        private const string SQL_DELETE_OTHER_HOME_UNITS = "DELETE FROM OrganisationalUnit_has_User WHERE userID = @USER_ID AND unitUserTypeID = 'NORMAL' AND unitUserLevelID = 0 AND organisationalUnitID <> @UNIT_ID";
        private const string SQL_UPDATE_MEMBERSHIP_LEVEL = "UPDATE OrganisationalUnit_has_User SET unitUserLevelID = @LEVEL, priority = @PRIORITY WHERE userID = @USER_ID AND organisationalUnitID = @UNIT_ID AND unitUserTypeID = @TYPE";
        private const string SQL_INSERT_MEMBERSHIP = "INSERT INTO OrganisationalUnit_has_User (organisationalUnitID, userID, unitUserTypeID, unitUserLevelID, priority) VALUES (@UNIT_ID, @USER_ID, @TYPE, @LEVEL, @PRIORITY)";
        private const string SQL_MOVE_MEMBERS_TO_PARENT = "UPDATE OrganisationalUnit_has_User SET organisationalUnitID = @PARENT_ID, unitUserLevelID = 0 WHERE organisationalUnitID = @UNIT_ID AND unitUserTypeID = 'NORMAL' AND unitUserLevelID = 0";
        private const string SQL_DELETE_UNIT_MEMBERSHIPS = "DELETE FROM OrganisationalUnit_has_User WHERE organisationalUnitID = @UNIT_ID";
        private const string SQL_DELETE_UNIT_RIGHTS = "DELETE FROM OrganisationalUnit_Has_Authorisation WHERE organisationalUnitID = @UNIT_ID";
        private const string SQL_DELETE_UNIT_NOTIFICATIONS = "DELETE FROM ExtendedNotification WHERE organisationalUnitID = @UNIT_ID";
        private const string SQL_DELETE_UNIT = "DELETE FROM OrganisationalUnit WHERE organisationalUnitID = @UNIT_ID";
        private const string SQL_UPDATE_ORGANISATION_NAME = "UPDATE OrganisationalUnit SET organisationalUnitName = @NAME WHERE organisationalUnitID = 0";
        private const string SQL_SELECT_STORE_ID = "SELECT exchangeStoreID FROM OrganisationalUnit WHERE organisationalUnitID = @UNIT_ID";
        private const string SQL_UPDATE_STORE_ID = "UPDATE OrganisationalUnit SET exchangeStoreID = @STORE_ID WHERE organisationalUnitID = @UNIT_ID";
        private const string SQL_SELECT_NOTIFICATIONS = "SELECT ExtendedNotification.*, CalendarEntryType.calendarEntryType, CalendarEntryType.calendarEntryType_DE FROM ExtendedNotification, CalendarEntryType WHERE ExtendedNotification.calendarEntryTypeID = CalendarEntryType.calendarEntryTypeID AND ExtendedNotification.organisationalUnitID = @UNIT_ID";
        private const string SQL_UPDATE_NOTIFICATION = "UPDATE ExtendedNotification SET sendMail = 1 WHERE organisationalUnitID = @UNIT_ID AND userID = @USER_ID AND calendarEntryTypeID = @TYPE_ID AND [status] = @STATUS";
        private const string SQL_INSERT_NOTIFICATION = "INSERT INTO ExtendedNotification (organisationalUnitID, userID, calendarEntryTypeID, [status], sendMail) VALUES (@UNIT_ID, @USER_ID, @TYPE_ID, @STATUS, 1)";
        private const string SQL_DELETE_NOTIFICATION = "DELETE FROM ExtendedNotification WHERE organisationalUnitID = @UNIT_ID AND userID = @USER_ID AND calendarEntryTypeID = @TYPE_ID AND [status] = @STATUS";
        private const string SQL_SELECT_ABSENT_USERS = "SELECT DISTINCT CalendarEntry.userID FROM CalendarEntry, CalendarEntryType WHERE CalendarEntry.calendarEntryTypeID = CalendarEntryType.calendarEntryTypeID AND CalendarEntryType.isAbsence = 1 AND CalendarEntry.visible = 1 AND CalendarEntry.entryStart <= @END AND CalendarEntry.entryEnd >= @START";

        private OrganisationalUnitList authOrgUnits = new OrganisationalUnitList();

        private HashSet<int> leaderUnitIds = new HashSet<int>();

        private HashSet<int> assistantUnitIds = new HashSet<int>();

        /// <summary>
        /// The unit trees the logged-in user may see (filled by LoadAuthOrgUnits), each unit with
        /// the user's level in it.
        /// </summary>
        public OrganisationalUnitList AuthOrgUnits
        {
            get { return authOrgUnits; }
        }

        /// <summary>
        /// The whole unit tree (its top unit in a list).
        /// </summary>
        public OrganisationalUnitList GetOrganisationalUnitList()
        {
            return TreeOf(LoadUnitIndex());
        }

        /// <summary>
        /// The unit with its place in the tree, its work days and rights; null when unknown.
        /// </summary>
        public OrganisationalUnit GetOrganisationalUnitByID(int unitId)
        {
            AbsenceOrganisationalUnit unit;
            return LoadUnitIndex().TryGetValue(unitId, out unit) ? unit : null;
        }

        /// <summary>
        /// The units the user belongs to in any way (member, leader, assistant, guest).
        /// </summary>
        public OrganisationalUnitList GetOrganisationalUnitListOfUser(ulong userId)
        {
            Dictionary<int, AbsenceOrganisationalUnit> units = LoadUnitIndex();
            OrganisationalUnitList result = new OrganisationalUnitList();
            foreach (int unitId in ReadMemberships(userId).Select(m => m.UnitId).Distinct())
            {
                AbsenceOrganisationalUnit unit;
                if (units.TryGetValue(unitId, out unit))
                {
                    result.Add(unit);
                }
            }
            return result;
        }

        public OrganisationalUnitList GetOrganisationalUnitListOfUser(AbsenceUser user)
        {
            return GetOrganisationalUnitListOfUser(user.ID);
        }

        /// <summary>
        /// The units the user leads (whatNeed 2), assists (1) or either (3).
        /// </summary>
        public OrganisationalUnitList GetLeaderOrgUnitOfUser(ulong userId, int whatNeed)
        {
            Dictionary<int, AbsenceOrganisationalUnit> units = LoadUnitIndex();
            OrganisationalUnitList result = new OrganisationalUnitList();
            foreach (Membership m in ReadMemberships(userId))
            {
                bool wanted = (m.Level == LEVEL_LEADER && (whatNeed & 2) != 0) || (m.Level == LEVEL_ASSISTANT && (whatNeed & 1) != 0);
                AbsenceOrganisationalUnit unit;
                if (wanted && m.Type == "NORMAL" && units.TryGetValue(m.UnitId, out unit) && !result.Contains(unit))
                {
                    result.Add(unit);
                }
            }
            return result;
        }

        /// <summary>
        /// Loads the units the logged-in user may see: all of them for the administrator and for a
        /// user with the right to see all staff, else the subtrees of its own unit and of the units
        /// it leads or assists. Each unit gets the user's level in it (inherited downwards).
        /// </summary>
        public void LoadAuthOrgUnits()
        {
            FillLeaderAndAsistentUnitIds();
            Dictionary<int, AbsenceOrganisationalUnit> units = LoadUnitIndex();
            AbsenceUser user = LoggedUser;
            OrganisationalUnitList roots = TreeOf(units);
            OrganisationalUnitList result;
            if (user.ID == 0 || user.HasAuthorisation("MITARBEITER_ALLE_SEHEN_GLOBAL") || user.HasAuthorisation("UM_ORG_SHOW_ALL_ORG_ON"))
            {
                result = roots;
            }
            else
            {
                result = new OrganisationalUnitList();
                List<int> starts = leaderUnitIds.Concat(assistantUnitIds).ToList();
                if (user.OrgUnit != null)
                {
                    starts.Add(user.OrgUnit.ID);
                }
                foreach (int id in starts.Distinct())
                {
                    AbsenceOrganisationalUnit unit;
                    // A unit below another start unit is already in that one's subtree.
                    if (units.TryGetValue(id, out unit) && !starts.Any(s => s != id && IsBelow(unit, s)))
                    {
                        result.Add(unit);
                    }
                }
            }
            foreach (OrganisationalUnit root in result)
            {
                SetLevelOfLoggedUser((AbsenceOrganisationalUnit)root, 0);
            }
            authOrgUnits = result;
        }

        /// <summary>
        /// Reads again in which units the logged-in user is leader or assistant.
        /// </summary>
        public void FillLeaderAndAsistentUnitIds()
        {
            List<Membership> memberships = ReadMemberships(LoggedUser.ID).Where(m => m.Type == "NORMAL").ToList();
            leaderUnitIds = new HashSet<int>(memberships.Where(m => m.Level == LEVEL_LEADER).Select(m => m.UnitId));
            assistantUnitIds = new HashSet<int>(memberships.Where(m => m.Level == LEVEL_ASSISTANT).Select(m => m.UnitId));
        }

        /// <summary>
        /// Puts the user into the unit with its UserType, OrgUnitLevel and Priority. A plain
        /// membership (level 0) moves the user there from its former unit; a leader or assistant
        /// of a unit it belongs to keeps one row there with the new level.
        /// </summary>
        public bool SetUserOrganisationalUnit(User user, OrganisationalUnit unit)
        {
            string type = ToUnitUserTypeId(user.UserType);
            SqlParameter[] keys =
            {
                Param("@USER_ID", SqlDbType.BigInt, (long)user.ID), Param("@UNIT_ID", SqlDbType.Int, unit.ID),
                Param("@TYPE", SqlDbType.VarChar, type), Param("@LEVEL", SqlDbType.TinyInt, (byte)user.OrgUnitLevel),
                Param("@PRIORITY", SqlDbType.Int, user.Priority)
            };
            if (type == "NORMAL" && user.OrgUnitLevel == 0)
            {
                ExecuteNonQuery(SQL_DELETE_OTHER_HOME_UNITS, keys);
            }
            if (ExecuteNonQuery(SQL_UPDATE_MEMBERSHIP_LEVEL, keys) == 0)
            {
                ExecuteNonQuery(SQL_INSERT_MEMBERSHIP, keys);
            }
            AbsenceUserManagerStatic.RemoveItem(user.ID);
            return true;
        }

        /// <summary>
        /// Removes the user's membership of the given type and level from the unit. A user
        /// that is also a plain member there keeps that (leader rows of its own unit go back to
        /// level 0).
        /// </summary>
        public bool DeleteUserFromOrganisationalUnit(User user, OrganisationalUnit unit)
        {
            string type = ToUnitUserTypeId(user.UserType);
            int deleted = ExecuteNonQuery(SQL_DELETE_MEMBERSHIP,
                Param("@USER_ID", SqlDbType.BigInt, (long)user.ID), Param("@UNIT_ID", SqlDbType.Int, unit.ID),
                Param("@TYPE", SqlDbType.VarChar, type), Param("@LEVEL", SqlDbType.TinyInt, (byte)user.OrgUnitLevel));
            if (user.UserType == UnitUserType.LogonAssignment && user.OrgUnitLevel > 0)
            {
                ExecuteNonQuery(SQL_INSERT_MEMBERSHIP,
                    Param("@USER_ID", SqlDbType.BigInt, (long)user.ID), Param("@UNIT_ID", SqlDbType.Int, unit.ID),
                    Param("@TYPE", SqlDbType.VarChar, "NORMAL"), Param("@LEVEL", SqlDbType.TinyInt, (byte)0), Param("@PRIORITY", SqlDbType.Int, 0));
            }
            AbsenceUserManagerStatic.RemoveItem(user.ID);
            return deleted > 0;
        }

        /// <summary>
        /// Deletes a unit that has no units below it; its members move to the unit above it.
        /// The top unit can't be deleted.
        /// </summary>
        public bool DeleteOrganisationalUnit(AbsenceOrganisationalUnit unit)
        {
            Dictionary<int, AbsenceOrganisationalUnit> units = LoadUnitIndex();
            AbsenceOrganisationalUnit stored;
            if (!units.TryGetValue(unit.ID, out stored) || stored.Parent == null || stored.OrganisationalUnits.Count > 0)
            {
                return false;
            }
            SqlParameter unitId = Param("@UNIT_ID", SqlDbType.Int, unit.ID);
            ExecuteNonQuery(SQL_MOVE_MEMBERS_TO_PARENT, unitId, Param("@PARENT_ID", SqlDbType.Int, stored.Parent.ID));
            ExecuteNonQuery(SQL_DELETE_UNIT_MEMBERSHIPS, Param("@UNIT_ID", SqlDbType.Int, unit.ID));
            ExecuteNonQuery(SQL_DELETE_UNIT_RIGHTS, Param("@UNIT_ID", SqlDbType.Int, unit.ID));
            ExecuteNonQuery(SQL_DELETE_UNIT_WORK_DAYS, Param("@UNIT_ID", SqlDbType.Int, unit.ID));
            ExecuteNonQuery(SQL_DELETE_UNIT_NOTIFICATIONS, Param("@UNIT_ID", SqlDbType.Int, unit.ID));
            ExecuteNonQuery(SQL_DELETE_UNIT, Param("@UNIT_ID", SqlDbType.Int, unit.ID));
            AbsenceUserManagerStatic.Refresh();
            return true;
        }

        /// <summary>
        /// Renames the organisation (the top unit).
        /// </summary>
        public bool SetOrganisationName(string name)
        {
            return ExecuteNonQuery(SQL_UPDATE_ORGANISATION_NAME, Param("@NAME", SqlDbType.NVarChar, name)) > 0;
        }

        public string GetOrgUnitExStoreID(OrganisationalUnit unit)
        {
            return ExecuteScalar(SQL_SELECT_STORE_ID, Param("@UNIT_ID", SqlDbType.Int, unit.ID)) as string;
        }

        public bool SetOrgUnitExStoreID(OrganisationalUnit unit, string storeId)
        {
            return ExecuteNonQuery(SQL_UPDATE_STORE_ID, Param("@UNIT_ID", SqlDbType.Int, unit.ID), Param("@STORE_ID", SqlDbType.NVarChar, storeId)) > 0;
        }

        /// <summary>
        /// The company's standard week (the work days of the top unit).
        /// </summary>
        public WorkDayList GetOrgUnitWorkDays()
        {
            AbsenceOrganisationalUnit top;
            return LoadUnitIndex().TryGetValue(0, out top) ? top.WorkDays : new WorkDayList();
        }

        /// <summary>
        /// Stores the work days of the unit.
        /// </summary>
        public void SetOrgUnitWorkDays(AbsenceOrganisationalUnit unit)
        {
            ExecuteNonQuery(SQL_DELETE_UNIT_WORK_DAYS, Param("@UNIT_ID", SqlDbType.Int, unit.ID));
            foreach (WorkDay day in unit.WorkDays)
            {
                ExecuteNonQuery(SQL_INSERT_UNIT_WORK_DAY, Param("@UNIT_ID", SqlDbType.Int, unit.ID), Param("@WEEK_DAY", SqlDbType.TinyInt, (byte)day.WeekDay), Param("@WORK_TIME", SqlDbType.Int, day.WorkTime));
            }
        }

        /// <summary>
        /// The leaders of the user's unit, else those of the next unit above that has any; the
        /// user itself is left out.
        /// </summary>
        public List<AbsenceUser> GetLeadersForUser(User user)
        {
            return ResponsibleUsers(user, true);
        }

        /// <summary>
        /// The leaders and assistants of the user's unit, else of the next unit above that has
        /// any; the user itself is left out.
        /// </summary>
        public List<AbsenceUser> GetResponsibleUsersForUser(User user)
        {
            return ResponsibleUsers(user, false);
        }

        /// <summary>
        /// The users of the units the user leads or assists (ignoreInherited: not those of the
        /// units below them), without the user itself.
        /// </summary>
        public IEnumerable<AbsenceUser> ZE_GetSubordinateUsersForUser(ulong userId, bool ignoreInherited)
        {
            List<AbsenceUser> result = new List<AbsenceUser>();
            foreach (OrganisationalUnit unit in GetLeaderOrgUnitOfUser(userId, 3))
            {
                foreach (AbsenceUser user in GetUserList(unit, 2, 0, !ignoreInherited))
                {
                    if (user.ID != userId && !result.Any(u => u.ID == user.ID))
                    {
                        result.Add(user);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The first leader (by priority) of the user's unit, or of a unit above it, that is not
        /// absent during the entry; excludeDeputy skips the entry's deputy. searchUpwards goes on
        /// to the units above when all leaders of a unit are absent. Null when none is found.
        /// </summary>
        public AbsenceUser GetFirstAvailableLeaderForUserEntryMail(User user, CalendarEntry entry, bool excludeDeputy, bool searchUpwards)
        {
            HashSet<ulong> absent = new HashSet<ulong>();
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(SQL_SELECT_ABSENT_USERS, connection);
                command.Parameters.Add("@START", SqlDbType.DateTime).Value = entry.EntryStart;
                command.Parameters.Add("@END", SqlDbType.DateTime).Value = entry.EntryEnd;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    absent.Add((ulong)(long)reader["userID"]);
                }
            }
            finally
            {
                connection.Close();
            }
            Dictionary<int, AbsenceOrganisationalUnit> units = LoadUnitIndex();
            List<Membership> memberships = ReadMemberships(null);
            AbsenceOrganisationalUnit unit = HomeUnitOf(user, units);
            for (; unit != null; unit = unit.Parent as AbsenceOrganisationalUnit)
            {
                foreach (Membership leader in memberships.Where(m => m.UnitId == unit.ID && m.Level == LEVEL_LEADER && m.Type == "NORMAL" && m.UserId != user.ID).OrderBy(m => m.Priority))
                {
                    if (absent.Contains(leader.UserId) || (excludeDeputy && entry.Deputy != null && entry.Deputy.ID == leader.UserId))
                    {
                        continue;
                    }
                    AbsenceUser found = GetUser(leader.UserId, false, false, false, false, false, 1);
                    if (found != null && found.Visible)
                    {
                        return found;
                    }
                }
                if (!searchUpwards)
                {
                    break;
                }
            }
            return null;
        }

        /// <summary>
        /// The notification rules of the unit; loadUsers reads each rule's user in full (else only
        /// its ID and name).
        /// </summary>
        public ExtendedNotificationRuleList GetExtendedNotificationList(OrganisationalUnit unit, bool loadUsers)
        {
            ExtendedNotificationRuleList rules = new ExtendedNotificationRuleList();
            AbsenceOrganisationalUnit ruleUnit = GetOrganisationalUnitByID(unit.ID) as AbsenceOrganisationalUnit;
            List<KeyValuePair<ulong, ExtendedNotificationRule>> read = new List<KeyValuePair<ulong, ExtendedNotificationRule>>();
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(SQL_SELECT_NOTIFICATIONS, connection);
                command.Parameters.Add("@UNIT_ID", SqlDbType.Int).Value = unit.ID;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    CalendarEntryType type = new CalendarEntryType();
                    type.ID = (int)reader["calendarEntryTypeID"];
                    type.AbsName = Language == "en" ? reader["calendarEntryType"] as string : (reader["calendarEntryType_DE"] as string ?? reader["calendarEntryType"] as string);
                    ExtendedNotificationRule rule = new ExtendedNotificationRule { OrgUnit = ruleUnit, Type = type, Status = ((string)reader["status"]).Trim(), SendMail = (bool)reader["sendMail"] };
                    read.Add(new KeyValuePair<ulong, ExtendedNotificationRule>((ulong)(long)reader["userID"], rule));
                }
            }
            finally
            {
                connection.Close();
            }
            foreach (KeyValuePair<ulong, ExtendedNotificationRule> entry in read)
            {
                entry.Value.User = GetUser(entry.Key, false, false, false, false, false, loadUsers ? 0 : 1);
                if (entry.Value.User != null)
                {
                    rules.Add(entry.Value);
                }
            }
            return rules;
        }

        /// <summary>
        /// The notification rules of the unit and of the units above it.
        /// </summary>
        public ExtendedNotificationRuleList GetExtendedNotificationList_MitInheritance(OrganisationalUnit unit)
        {
            ExtendedNotificationRuleList rules = new ExtendedNotificationRuleList();
            for (OrganisationalUnit current = GetOrganisationalUnitByID(unit.ID); current != null; current = current.Parent)
            {
                rules.AddRange(GetExtendedNotificationList(current, true));
            }
            return rules;
        }

        /// <summary>
        /// Stores a rule (sendMail true) or removes it (sendMail false).
        /// </summary>
        public bool SetExtendedNotification(User user, OrganisationalUnit unit, CalendarEntryType type, string status, bool sendMail)
        {
            SqlParameter[] keys =
            {
                Param("@UNIT_ID", SqlDbType.Int, unit.ID), Param("@USER_ID", SqlDbType.BigInt, (long)user.ID),
                Param("@TYPE_ID", SqlDbType.Int, type.ID), Param("@STATUS", SqlDbType.VarChar, status)
            };
            if (!sendMail)
            {
                ExecuteNonQuery(SQL_DELETE_NOTIFICATION, keys);
            }
            else if (ExecuteNonQuery(SQL_UPDATE_NOTIFICATION, keys) == 0)
            {
                ExecuteNonQuery(SQL_INSERT_NOTIFICATION, keys);
            }
            return true;
        }

        /// <summary>
        /// All units by ID, linked into their tree, each with its work days (its own, else those
        /// of the unit above) and the rights it gives its members.
        /// </summary>
        private Dictionary<int, AbsenceOrganisationalUnit> LoadUnitIndex()
        {
            Dictionary<int, AbsenceOrganisationalUnit> units = new Dictionary<int, AbsenceOrganisationalUnit>();
            Dictionary<int, int> parents = new Dictionary<int, int>();
            Dictionary<int, WorkDayList> workDays = new Dictionary<int, WorkDayList>();
            SqlConnection connection = GetConnection();
            try
            {
                connection.Open();
                SqlDataReader reader = NewCommand(SQL_SELECT_UNITS, connection).ExecuteReader();
                while (reader.Read())
                {
                    AbsenceOrganisationalUnit unit = new AbsenceOrganisationalUnit();
                    unit.ID = (int)reader["organisationalUnitID"];
                    unit.Name = (string)reader["organisationalUnitName"];
                    unit.ForeColor = Color.FromArgb((int)reader["foreColor"]);
                    unit.BackColor = Color.FromArgb((int)reader["backColor"]);
                    unit.ExchangeCalendar = reader["exchangeCalendar"] as string;
                    unit.MinPresentPersons = (int)reader["minPresentUsers"];
                    unit.MaxAbsentPersons = (int)reader["maxAbsentUsers"];
                    units[unit.ID] = unit;
                    parents[unit.ID] = (int)reader["parentOrganisationalUnitID"];
                }
                reader.Close();
                reader = NewCommand(SQL_SELECT_UNIT_WORK_DAYS, connection).ExecuteReader();
                while (reader.Read())
                {
                    int unitId = (int)reader["organisationalUnitID"];
                    if (!workDays.ContainsKey(unitId))
                    {
                        workDays[unitId] = new WorkDayList();
                    }
                    workDays[unitId].Add(new WorkDay((WorkWeekDay)Convert.ToInt32(reader["weekDayID"]), (int)reader["workTime"]));
                }
                reader.Close();
                reader = NewCommand(SQL_SELECT_UNIT_RIGHTS_LEVEL0, connection).ExecuteReader();
                while (reader.Read())
                {
                    AbsenceOrganisationalUnit unit;
                    if (units.TryGetValue((int)reader["organisationalUnitID"], out unit))
                    {
                        unit.Authorisations.Add(new Authorisation { ID = ((string)reader["authorisationID"]).Trim(), Allowed = true });
                    }
                }
            }
            finally
            {
                connection.Close();
            }
            foreach (AbsenceOrganisationalUnit unit in units.Values.OrderBy(u => u.Name))
            {
                AbsenceOrganisationalUnit parent;
                if (unit.ID != parents[unit.ID] && units.TryGetValue(parents[unit.ID], out parent))
                {
                    unit.Parent = parent;
                    parent.OrganisationalUnits.Add(unit);
                }
            }
            foreach (AbsenceOrganisationalUnit unit in units.Values)
            {
                OrganisationalUnit withDays = unit;
                while (withDays != null && !workDays.ContainsKey(withDays.ID))
                {
                    withDays = withDays.Parent;
                }
                if (withDays != null)
                {
                    unit.WorkDays.AddRange(workDays[withDays.ID]);
                }
            }
            return units;
        }

        private static OrganisationalUnitList TreeOf(Dictionary<int, AbsenceOrganisationalUnit> units)
        {
            OrganisationalUnitList roots = new OrganisationalUnitList();
            roots.AddRange(units.Values.Where(u => u.Parent == null).OrderBy(u => u.ID));
            return roots;
        }

        /// <summary>
        /// The IDs of the unit and, with subUnits, of all units below it.
        /// </summary>
        private HashSet<int> UnitIdsOf(OrganisationalUnit unit, bool subUnits)
        {
            HashSet<int> ids = new HashSet<int> { unit.ID };
            if (subUnits)
            {
                OrganisationalUnit stored = GetOrganisationalUnitByID(unit.ID);
                if (stored != null)
                {
                    ids.UnionWith(stored.OrganisationalUnits.FlattenTree().Select(u => u.ID));
                }
            }
            return ids;
        }

        private static bool IsBelow(OrganisationalUnit unit, int ancestorId)
        {
            for (OrganisationalUnit parent = unit.Parent; parent != null; parent = parent.Parent)
            {
                if (parent.ID == ancestorId)
                {
                    return true;
                }
            }
            return false;
        }

        private void SetLevelOfLoggedUser(AbsenceOrganisationalUnit unit, int inheritedLevel)
        {
            int level = leaderUnitIds.Contains(unit.ID) ? LEVEL_LEADER : assistantUnitIds.Contains(unit.ID) ? LEVEL_ASSISTANT : inheritedLevel;
            unit.OrgUnitLevelOfLoggedUser = level;
            foreach (OrganisationalUnit child in unit.OrganisationalUnits)
            {
                SetLevelOfLoggedUser((AbsenceOrganisationalUnit)child, level);
            }
        }

        private AbsenceOrganisationalUnit HomeUnitOf(User user, Dictionary<int, AbsenceOrganisationalUnit> units)
        {
            AbsenceUser probe = new AbsenceUser { ID = user.ID };
            SetHomeUnit(probe, ReadMemberships(user.ID), units);
            return probe.OrgUnit;
        }

        private List<AbsenceUser> ResponsibleUsers(User user, bool onlyLeaders)
        {
            Dictionary<int, AbsenceOrganisationalUnit> units = LoadUnitIndex();
            List<Membership> memberships = ReadMemberships(null);
            for (OrganisationalUnit unit = HomeUnitOf(user, units); unit != null; unit = unit.Parent)
            {
                List<AbsenceUser> found = memberships
                    .Where(m => m.UnitId == unit.ID && m.Type == "NORMAL" && m.UserId != user.ID && (m.Level == LEVEL_LEADER || (!onlyLeaders && m.Level == LEVEL_ASSISTANT)))
                    .OrderByDescending(m => m.Level).ThenBy(m => m.Priority)
                    .Select(m => GetUser(m.UserId, false, false, false, false, false, 1))
                    .Where(u => u != null && u.Visible)
                    .ToList();
                if (found.Count > 0)
                {
                    return found;
                }
            }
            return new List<AbsenceUser>();
        }
    }
}
