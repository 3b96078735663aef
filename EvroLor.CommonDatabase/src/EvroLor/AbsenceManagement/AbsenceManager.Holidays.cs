/*
 * Reads and writes date lists in SQL Server: the DateList rows, their CalendarDate entries, and
 * their assignments to users (User_Has_DateList) and organisational units
 * (OrganisationalUnit_Has_DateList). ReadDateLists is the single reader. It loads every list,
 * optionally with its dates and users, links parents and children in memory, and only then filters
 * by type ID. The public getters narrow its result further by kind, parent, user or unit. Writes
 * go through SaveDateList and SaveDate, which insert when the object has no ID yet and write the
 * new identity back into it, and otherwise update. Projects are held in projectCache, which
 * SetDateList and DeleteDateList reset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Evrolor.Common;
using EvroLor.UserManagement;
using EvroLor.Utils;

namespace EvroLor.AbsenceManagement
{
    /// <summary>
    /// Date lists: holiday lists of countries and their regions (a region has the dates of the
    /// lists above it too), school holidays, own lists of units, and projects. Users are assigned
    /// to lists in User_Has_DateList; a user has one holiday list.
    /// </summary>
    public partial class AbsenceManager
    {
        /// <summary>
        /// dateListTypeID of the kinds of lists (DateListType).
        /// </summary>
        internal const int DATELIST_TYPE_HOLIDAY = 1;
        internal const int DATELIST_TYPE_VACATION = 2;
        internal const int DATELIST_TYPE_USERDEFINED = 3;
        /// <summary>
        /// Projects have no DateListType of their own, because ReadDateLists gives type 4 the kind
        /// UserDefined. GetProjects therefore selects them by this type ID rather than by kind.
        /// </summary>
        internal const int DATELIST_TYPE_PROJECT = 4;

        private const string SQL_SELECT_DATELISTS = "SELECT dateListID, dateListTypeID, parentDateListID, dateListName, ownerUserID, backColor, foreColor, laenderRegionCode FROM DateList";
        /// <summary>
        /// Ordered by date, so each list's Dates come out in calendar order, and a rule's related
        /// date may be read after the rule itself.
        /// </summary>
        private const string SQL_SELECT_DATES = "SELECT calendarDateID, dateListID, calendarDate, name, calendarDateType, vacationSubtractionValue, relatedCalendarDateID, offsetDays, calendarWeekOffset, complexMonth, switchWeekDay1, switchWeekDay2, offsetDaysSWD1, offsetDaysSWD2 FROM CalendarDate ORDER BY calendarDate";
        /// <summary>
        /// An inner join, so an assignment whose user row is missing is not returned.
        /// </summary>
        private const string SQL_SELECT_DATELIST_USERS = "SELECT User_Has_DateList.dateListID, [User].userID, [User].surname, [User].firstname FROM User_Has_DateList, [User] WHERE User_Has_DateList.userID = [User].userID";
        /// <summary>
        /// SCOPE_IDENTITY returns the new dateListID as a numeric value, which is why SaveDateList
        /// converts the result with Convert.ToInt32.
        /// </summary>
        private const string SQL_INSERT_DATELIST = "INSERT INTO DateList (dateListTypeID, parentDateListID, dateListName, ownerUserID, backColor, foreColor, laenderRegionCode) VALUES (@TYPE_ID, @PARENT_ID, @NAME, @OWNER_ID, @BACK, @FORE, @REGION_CODE);SELECT SCOPE_IDENTITY()";
        private const string SQL_UPDATE_DATELIST = "UPDATE DateList SET dateListTypeID = @TYPE_ID, parentDateListID = @PARENT_ID, dateListName = @NAME, ownerUserID = @OWNER_ID, backColor = @BACK, foreColor = @FORE, laenderRegionCode = @REGION_CODE WHERE dateListID = @LIST_ID";
        private const string SQL_DELETE_DATELIST = "DELETE FROM DateList WHERE dateListID = @LIST_ID";
        private const string SQL_DELETE_DATES_OF_LIST = "DELETE FROM CalendarDate WHERE dateListID = @LIST_ID";
        private const string SQL_DELETE_USERS_OF_LIST = "DELETE FROM User_Has_DateList WHERE dateListID = @LIST_ID";
        private const string SQL_DELETE_UNITS_OF_LIST = "DELETE FROM OrganisationalUnit_Has_DateList WHERE dateListID = @LIST_ID";
        private const string SQL_INSERT_USER_OF_LIST = "INSERT INTO User_Has_DateList (userID, dateListID) VALUES (@USER_ID, @LIST_ID)";
        private const string SQL_INSERT_DATE = "INSERT INTO CalendarDate (dateListID, calendarDate, name, calendarDateType, vacationSubtractionValue, relatedCalendarDateID, offsetDays, calendarWeekOffset, complexMonth, switchWeekDay1, switchWeekDay2, offsetDaysSWD1, offsetDaysSWD2) VALUES (@LIST_ID, @DATE, @NAME, @DATE_TYPE, @SUBTRACTION, @RELATED_ID, @OFFSET, @WEEK_OFFSET, @MONTH, @WEEKDAY1, @WEEKDAY2, @OFFSET1, @OFFSET2);SELECT SCOPE_IDENTITY()";
        private const string SQL_UPDATE_DATE = "UPDATE CalendarDate SET dateListID = @LIST_ID, calendarDate = @DATE, name = @NAME, calendarDateType = @DATE_TYPE, vacationSubtractionValue = @SUBTRACTION, relatedCalendarDateID = @RELATED_ID, offsetDays = @OFFSET, calendarWeekOffset = @WEEK_OFFSET, complexMonth = @MONTH, switchWeekDay1 = @WEEKDAY1, switchWeekDay2 = @WEEKDAY2, offsetDaysSWD1 = @OFFSET1, offsetDaysSWD2 = @OFFSET2 WHERE calendarDateID = @DATE_ID";
        private const string SQL_DELETE_DATE = "DELETE FROM CalendarDate WHERE calendarDateID = @DATE_ID";
        /// <summary>
        /// The literal 1 equals DATELIST_TYPE_HOLIDAY. Only the user's holiday-list assignments are
        /// removed; school holiday, own and project assignments stay.
        /// </summary>
        private const string SQL_DELETE_HOLIDAY_LISTS_OF_USER = "DELETE FROM User_Has_DateList WHERE userID = @USER_ID AND dateListID IN (SELECT dateListID FROM DateList WHERE dateListTypeID = 1)";
        private const string SQL_SELECT_LISTS_OF_UNIT = "SELECT dateListID FROM OrganisationalUnit_Has_DateList WHERE organisationalUnitID = @UNIT_ID";
        private const string SQL_INSERT_LIST_OF_UNIT = "INSERT INTO OrganisationalUnit_Has_DateList (organisationalUnitID, dateListID) VALUES (@UNIT_ID, @LIST_ID)";
        private const string SQL_DELETE_LIST_OF_UNIT = "DELETE FROM OrganisationalUnit_Has_DateList WHERE organisationalUnitID = @UNIT_ID AND dateListID = @LIST_ID";
        private const string SQL_DELETE_LISTS_OF_UNIT = "DELETE FROM OrganisationalUnit_Has_DateList WHERE organisationalUnitID = @UNIT_ID";

        /// <summary>
        /// The projects as read last (GetProjects), until forceReload.
        /// </summary>
        private DateListCollection projectCache;

        /// <summary>
        /// The holiday lists below parentId (0: the countries), each with its regions as children;
        /// withoutDates leaves their dates out, withUsers reads the users assigned to each.
        /// </summary>
        public DateListCollection GetHolidays(int parentId, bool withoutDates, bool withUsers)
        {
            // Every list is read, because no type ID is passed; the holiday lists are then picked
            // by the kind Region, which ReadDateLists gives only to type ID 1. The flag is
            // inverted here because ReadDateLists asks whether to include dates.
            List<Datelist> all = ReadDateLists(!withoutDates, withUsers).Where(l => l.DateListType == DateListType.Region).ToList();
            DateListCollection result = new DateListCollection();
            // ParentIdOf returns 0 for a list without a Parent, so parentId 0 selects the
            // top-level lists. That includes lists whose stored parent ID names no existing list
            // or the list itself, since ReadDateLists leaves those unlinked.
            result.AddRange(all.Where(l => ParentIdOf(l) == parentId));
            return result;
        }

        /// <summary>
        /// The holidays that apply to the user: the dates of the user's holiday list and of the
        /// lists above it, or of the global default list (DefaultHolidayDateList) when the user
        /// has none.
        /// </summary>
        public List<CalendarDate> GetHolidayListOfUser(User user)
        {
            // RegionOf reads the holiday lists with dates and users. If the user is assigned to
            // none, the configured default list is used. If neither exists, the result is an empty
            // list, never null.
            Datelist region = RegionOf(user.ID, true) ?? DefaultHolidayList();
            return region == null ? new List<CalendarDate>() : region.GetAllDates().ToList();
        }

        /// <summary>
        /// The holiday list assigned to the user, with the lists above it as parents (withDates:
        /// with their dates); null when the user has none.
        /// </summary>
        public Datelist GetRegionOfUser(AbsenceUser user, bool withDates)
        {
            return RegionOf(user.ID, withDates);
        }

        /// <summary>
        /// Makes the list the user's holiday list, in place of the one before.
        /// </summary>
        public bool SetUserHolidayList(ulong userId, Datelist dl)
        {
            // Removing every holiday assignment first keeps the user at one holiday list. The
            // method returns true whenever both statements run.
            ExecuteNonQuery(SQL_DELETE_HOLIDAY_LISTS_OF_USER, Param("@USER_ID", SqlDbType.BigInt, (long)userId));
            ExecuteNonQuery(SQL_INSERT_USER_OF_LIST, Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@LIST_ID", SqlDbType.Int, dl.DateListID));
            return true;
        }

        /// <summary>
        /// Saves a holiday list (country or region below its Parent) without its dates, which are
        /// saved one by one (SetRegionHoliday); returns its ID.
        /// </summary>
        public int SetRegionDateList(Datelist dl)
        {
            // The type is always written as DATELIST_TYPE_HOLIDAY, whatever dl.DateListType says,
            // and dl.Dates is not touched.
            return SaveDateList(dl, DATELIST_TYPE_HOLIDAY);
        }

        /// <summary>
        /// Saves a holiday of the list regionID (a new one for ID 0) and returns its ID.
        /// </summary>
        public ulong SetRegionHoliday(CalendarDate cal, int regionID)
        {
            // SaveDate inserts when cal.ID is 0 and stores the new ID back into cal, so the
            // caller's object carries it afterwards.
            cal.DateListID = regionID;
            return SaveDate(cal);
        }

        /// <summary>
        /// Returns false when no row has that ID. Dates whose relatedCalendarDateID pointed at the
        /// deleted one are kept; ReadDateLists then leaves their RelatedCalendarDate unset.
        /// </summary>
        public bool DeleteRegionHoliday(ulong calendarDateID)
        {
            return ExecuteNonQuery(SQL_DELETE_DATE, Param("@DATE_ID", SqlDbType.BigInt, (long)calendarDateID)) > 0;
        }

        /// <summary>
        /// Saves a list that is no holiday list (school holidays, own list) with its dates and, when
        /// set, its users; returns its ID.
        /// </summary>
        public int SetDateList(Datelist dl)
        {
            // Any kind other than Region or Ferien is saved with type ID 3.
            int id = SaveDateList(dl, TypeIdOf(dl.DateListType));
            // A null Dates leaves the stored dates as they are. A non-null list, even an empty
            // one, replaces them all: the old rows are deleted and each date is inserted again
            // with its ID reset to 0, so every date receives a new ID.
            if (dl.Dates != null)
            {
                ExecuteNonQuery(SQL_DELETE_DATES_OF_LIST, Param("@LIST_ID", SqlDbType.Int, id));
                foreach (CalendarDate date in dl.Dates)
                {
                    date.ID = 0;
                    date.DateListID = id;
                    SaveDate(date);
                }
            }
            // Same rule for users: null keeps the assignments, while a non-null list replaces
            // every assignment of this list.
            if (dl.UserList != null)
            {
                ExecuteNonQuery(SQL_DELETE_USERS_OF_LIST, Param("@LIST_ID", SqlDbType.Int, id));
                foreach (User user in dl.UserList)
                {
                    ExecuteNonQuery(SQL_INSERT_USER_OF_LIST, Param("@USER_ID", SqlDbType.BigInt, (long)user.ID), Param("@LIST_ID", SqlDbType.Int, id));
                }
            }
            // Clears the project cache so the next GetProjects call reads from the database again.
            projectCache = null;
            return id;
        }

        /// <summary>
        /// Deletes the list with the lists below it, their dates and assignments.
        /// </summary>
        public bool DeleteDateList(Datelist dl)
        {
            // Reads every list without dates or users, only to find the descendants through their
            // Parent links.
            List<Datelist> all = ReadDateLists(false, false);
            List<int> ids = new List<int> { dl.DateListID };
            // A breadth-first walk over a list that grows while it is iterated. For example, if
            // list 5 has children 7 and 8, and 7 has child 9, ids becomes [5, 7, 8, 9]. The
            // Contains check keeps an ID from being added twice and ends the walk on cyclic links.
            for (int i = 0; i < ids.Count; i++)
            {
                ids.AddRange(all.Where(l => ParentIdOf(l) == ids[i] && !ids.Contains(l.DateListID)).Select(l => l.DateListID));
            }
            // For each list, the rows that refer to it by dateListID are deleted first and the
            // DateList row last. Parents come before their children in ids.
            foreach (int id in ids)
            {
                SqlParameter list = Param("@LIST_ID", SqlDbType.Int, id);
                ExecuteNonQuery(SQL_DELETE_DATES_OF_LIST, list);
                ExecuteNonQuery(SQL_DELETE_USERS_OF_LIST, Param("@LIST_ID", SqlDbType.Int, id));
                ExecuteNonQuery(SQL_DELETE_UNITS_OF_LIST, Param("@LIST_ID", SqlDbType.Int, id));
                ExecuteNonQuery(SQL_DELETE_DATELIST, Param("@LIST_ID", SqlDbType.Int, id));
            }
            projectCache = null;
            return true;
        }

        /// <summary>
        /// The own lists and school holiday lists, with their dates and users.
        /// </summary>
        public DateListCollection GetUserDefinedDateLists()
        {
            DateListCollection result = new DateListCollection();
            // Reads all lists with dates and users and keeps kinds UserDefined and Ferien. A list
            // whose type ID is neither 1 nor 2 has the kind UserDefined, so it passes this filter.
            result.AddRange(ReadDateLists(true, true).Where(l => l.DateListType == DateListType.UserDefined || l.DateListType == DateListType.Ferien));
            return result;
        }

        /// <summary>
        /// The own lists assigned to the unit.
        /// </summary>
        public DateListCollection GetUserDefinedDateListsOfOrganisationalUnit(OrganisationalUnit orgUnit)
        {
            // A set, so a list assigned to the unit more than once counts once.
            HashSet<int> ids = new HashSet<int>();
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(SQL_SELECT_LISTS_OF_UNIT, connection);
                command.Parameters.Add("@UNIT_ID", SqlDbType.Int).Value = orgUnit.ID;
                // This connection is used only for the ID query and is closed in finally, even if
                // reading throws. The lists themselves are read afterwards over another connection
                // inside GetUserDefinedDateLists.
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    ids.Add((int)reader["dateListID"]);
                }
            }
            finally
            {
                connection.Close();
            }
            DateListCollection result = new DateListCollection();
            // Only assigned lists that GetUserDefinedDateLists returns are kept, so a holiday list
            // assigned to the unit is left out. With no assignments, the result is empty.
            result.AddRange(GetUserDefinedDateLists().Where(l => ids.Contains(l.DateListID)));
            return result;
        }

        public void SetDateListToOrganisationalUnit(OrganisationalUnit unit, Datelist dl)
        {
            // Deleting the pair before inserting it means a repeated call leaves one row, not
            // duplicates.
            ExecuteNonQuery(SQL_DELETE_LIST_OF_UNIT, Param("@UNIT_ID", SqlDbType.Int, unit.ID), Param("@LIST_ID", SqlDbType.Int, dl.DateListID));
            ExecuteNonQuery(SQL_INSERT_LIST_OF_UNIT, Param("@UNIT_ID", SqlDbType.Int, unit.ID), Param("@LIST_ID", SqlDbType.Int, dl.DateListID));
        }

        public void ClearOrganisationalUnitDateLists(OrganisationalUnit unit)
        {
            // Removes only the unit's assignments; the lists and their dates remain.
            ExecuteNonQuery(SQL_DELETE_LISTS_OF_UNIT, Param("@UNIT_ID", SqlDbType.Int, unit.ID));
        }

        /// <summary>
        /// The projects (date lists of kind PROJECT) with the users working on them; read once
        /// and kept until forceReload or a list changes.
        /// </summary>
        public DateListCollection GetProjects(bool forceReload)
        {
            // Until it is reset, the same collection object is returned on every call, so changes
            // a caller makes to it are seen by later callers.
            DateListCollection projects = projectCache;
            if (projects == null || forceReload)
            {
                projects = new DateListCollection();
                // Filtering by type ID 4 happens after parents are linked, so a project's Parent
                // may be a list of another type.
                projects.AddRange(ReadDateLists(true, true, DATELIST_TYPE_PROJECT));
                projectCache = projects;
            }
            return projects;
        }

        private static int TypeIdOf(DateListType type)
        {
            // The reverse of the mapping in ReadDateLists, except that every kind besides Region
            // and Ferien maps to 3.
            switch (type)
            {
                case DateListType.Region: return DATELIST_TYPE_HOLIDAY;
                case DateListType.Ferien: return DATELIST_TYPE_VACATION;
                default: return DATELIST_TYPE_USERDEFINED;
            }
        }

        private static int ParentIdOf(Datelist list)
        {
            // 0 stands for no parent, both when saving and when ReadDateLists links lists, because
            // no list is linked to an ID that has no row.
            return list.Parent != null ? list.Parent.DateListID : 0;
        }

        private int SaveDateList(Datelist dl, int typeId)
        {
            // Nulls are replaced before writing: a missing name becomes an empty string, a missing
            // owner becomes 0 (read back as Owner null), and a missing region code becomes DBNull.
            List<SqlParameter> values = new List<SqlParameter>
            {
                Param("@TYPE_ID", SqlDbType.Int, typeId),
                Param("@PARENT_ID", SqlDbType.Int, ParentIdOf(dl)),
                Param("@NAME", SqlDbType.NVarChar, dl.DateListName ?? ""),
                Param("@OWNER_ID", SqlDbType.BigInt, dl.Owner != null ? (long)dl.Owner.ID : 0L),
                Param("@BACK", SqlDbType.Int, dl.BackColor),
                Param("@FORE", SqlDbType.Int, dl.ForeColor),
                Param("@REGION_CODE", SqlDbType.NVarChar, (object)dl.LaenderRegionCode ?? DBNull.Value)
            };
            // An ID of 0 or below marks an unsaved list. The insert's identity is written into dl,
            // so calling again with the same object updates it instead of inserting twice.
            if (dl.DateListID <= 0)
            {
                dl.DateListID = Convert.ToInt32(ExecuteScalar(SQL_INSERT_DATELIST, values.ToArray()));
            }
            else
            {
                // @LIST_ID is added only for the update, because the insert statement has no such
                // parameter.
                values.Add(Param("@LIST_ID", SqlDbType.Int, dl.DateListID));
                ExecuteNonQuery(SQL_UPDATE_DATELIST, values.ToArray());
            }
            return dl.DateListID;
        }

        private ulong SaveDate(CalendarDate date)
        {
            // The date is stored without its time part. A missing RelatedCalendarDate is written
            // as 0, which ReadDateLists treats as no relation when no date has ID 0.
            List<SqlParameter> values = new List<SqlParameter>
            {
                Param("@LIST_ID", SqlDbType.Int, date.DateListID),
                Param("@DATE", SqlDbType.DateTime, date.DateValue.Date),
                Param("@NAME", SqlDbType.NVarChar, date.Name),
                Param("@DATE_TYPE", SqlDbType.Int, (int)date.CalendarDateType),
                Param("@SUBTRACTION", SqlDbType.Decimal, date.VacationSubtractionValue),
                Param("@RELATED_ID", SqlDbType.BigInt, date.RelatedCalendarDate != null ? (long)date.RelatedCalendarDate.ID : 0L),
                Param("@OFFSET", SqlDbType.Int, date.OffsetDays),
                Param("@WEEK_OFFSET", SqlDbType.Int, date.CalendarWeekOffset),
                Param("@MONTH", SqlDbType.Int, date.ComplexMonth),
                Param("@WEEKDAY1", SqlDbType.Int, (int)date.SwitchWeekDay1),
                Param("@WEEKDAY2", SqlDbType.Int, (int)date.SwitchWeekDay2),
                Param("@OFFSET1", SqlDbType.Int, date.OffsetDaysSWD1),
                Param("@OFFSET2", SqlDbType.Int, date.OffsetDaysSWD2)
            };
            // ID is unsigned, so only exactly 0 means new. SCOPE_IDENTITY's numeric result is
            // converted to ulong.
            if (date.ID == 0)
            {
                date.ID = Convert.ToUInt64(ExecuteScalar(SQL_INSERT_DATE, values.ToArray()));
            }
            else
            {
                values.Add(Param("@DATE_ID", SqlDbType.BigInt, (long)date.ID));
                ExecuteNonQuery(SQL_UPDATE_DATE, values.ToArray());
            }
            return date.ID;
        }

        /// <summary>
        /// The user's holiday list with the lists above it as parents.
        /// </summary>
        private Datelist RegionOf(ulong userId, bool withDates)
        {
            // Reads users for every holiday list. Lists come ordered by ID, so a user assigned to
            // several holiday lists gets the one with the lowest ID. UserList is never null
            // because ReadDateLists always sets it.
            List<Datelist> all = ReadDateLists(withDates, true, DATELIST_TYPE_HOLIDAY);
            return all.FirstOrDefault(l => l.UserList.Any(u => u.ID == userId));
        }

        private Datelist DefaultHolidayList()
        {
            int id;
            // The global parameter is looked up by the enum value's Description. A value that does
            // not parse as an int, or that is 0 or negative, means no default.
            if (!int.TryParse(GetGlobalParameter(UM4GlobaleEinstellung.DefaultHolidayDateList.Description(), true), out id) || id <= 0)
            {
                return null;
            }
            // Also null when no holiday list has that ID. Users are not read, because only the
            // dates are needed.
            return ReadDateLists(true, false, DATELIST_TYPE_HOLIDAY).FirstOrDefault(l => l.DateListID == id);
        }

        /// <summary>
        /// All date lists (of the kind typeId when given) linked to their parents and children,
        /// with their dates and users as asked.
        /// </summary>
        private List<Datelist> ReadDateLists(bool withDates, bool withUsers, int typeId = 0)
        {
            // All three dictionaries are keyed by dateListID. types keeps the raw type ID, because
            // the kind cannot tell project lists apart from own lists.
            Dictionary<int, Datelist> lists = new Dictionary<int, Datelist>();
            Dictionary<int, int> parents = new Dictionary<int, int>();
            Dictionary<int, int> types = new Dictionary<int, int>();
            SqlConnection connection = GetConnection();
            try
            {
                connection.Open();
                // All lists are read whatever typeId is, so parent links can resolve to lists of
                // any type before the filter at the end.
                SqlDataReader reader = NewCommand(SQL_SELECT_DATELISTS, connection).ExecuteReader();
                while (reader.Read())
                {
                    int id = (int)reader["dateListID"];
                    int type = (int)reader["dateListTypeID"];
                    // Type ID 1 becomes Region and 2 becomes Ferien; every other ID, including
                    // project type 4, becomes UserDefined.
                    DateListType kind = type == DATELIST_TYPE_HOLIDAY ? DateListType.Region : type == DATELIST_TYPE_VACATION ? DateListType.Ferien : DateListType.UserDefined;
                    Datelist list = new Datelist(id, (string)reader["dateListName"], kind);
                    // ownerUserID is a bigint read as long and then cast to ulong. 0 means no
                    // owner; otherwise the owner is a User carrying only the ID, with empty names.
                    ulong owner = (ulong)(long)reader["ownerUserID"];
                    list.Owner = owner > 0 ? new User(owner, "", "") : null;
                    list.BackColor = (int)reader["backColor"];
                    list.ForeColor = (int)reader["foreColor"];
                    list.LaenderRegionCode = reader["laenderRegionCode"] as string;
                    // Every list gets an empty user list even when withUsers is false, so callers
                    // can always enumerate UserList.
                    list.UserList = new List<User>();
                    lists[id] = list;
                    parents[id] = (int)reader["parentDateListID"];
                    types[id] = type;
                }
                // Each reader is closed before the next command runs on the same connection, since
                // a SqlConnection allows only one open reader by default.
                reader.Close();
                if (withDates)
                {
                    // A rule refers to its holiday by ID; linked once all dates are read.
                    Dictionary<ulong, CalendarDate> dates = new Dictionary<ulong, CalendarDate>();
                    Dictionary<CalendarDate, ulong> relations = new Dictionary<CalendarDate, ulong>();
                    reader = NewCommand(SQL_SELECT_DATES, connection).ExecuteReader();
                    while (reader.Read())
                    {
                        Datelist list;
                        // Dates of a list that has no DateList row are skipped.
                        if (lists.TryGetValue((int)reader["dateListID"], out list))
                        {
                            CalendarDate date = new CalendarDate();
                            date.ID = (ulong)(long)reader["calendarDateID"];
                            date.DateListID = list.DateListID;
                            date.DateValue = (DateTime)reader["calendarDate"];
                            date.Name = reader["name"] as string;
                            date.CalendarDateType = (DateListEntryType)(int)reader["calendarDateType"];
                            date.VacationSubtractionValue = Convert.ToDecimal(reader["vacationSubtractionValue"]);
                            date.OffsetDays = (int)reader["offsetDays"];
                            date.CalendarWeekOffset = (int)reader["calendarWeekOffset"];
                            date.ComplexMonth = (int)reader["complexMonth"];
                            date.SwitchWeekDay1 = (DayOfWeek)(int)reader["switchWeekDay1"];
                            date.SwitchWeekDay2 = (DayOfWeek)(int)reader["switchWeekDay2"];
                            date.OffsetDaysSWD1 = (int)reader["offsetDaysSWD1"];
                            date.OffsetDaysSWD2 = (int)reader["offsetDaysSWD2"];
                            list.Dates.Add(date);
                            dates[date.ID] = date;
                            // The related ID is only noted here and resolved after every date has
                            // been read, since the related date can come later in date order or
                            // belong to another list.
                            relations[date] = (ulong)(long)reader["relatedCalendarDateID"];
                        }
                    }
                    reader.Close();
                    foreach (KeyValuePair<CalendarDate, ulong> relation in relations)
                    {
                        CalendarDate related;
                        // Relations with ID 0, or whose date was not read, leave
                        // RelatedCalendarDate unset.
                        if (dates.TryGetValue(relation.Value, out related))
                        {
                            relation.Key.RelatedCalendarDate = related;
                        }
                    }
                }
                if (withUsers)
                {
                    reader = NewCommand(SQL_SELECT_DATELIST_USERS, connection).ExecuteReader();
                    while (reader.Read())
                    {
                        Datelist list;
                        // Assignments to lists that have no DateList row are ignored.
                        if (lists.TryGetValue((int)reader["dateListID"], out list))
                        {
                            list.UserList.Add(new User((ulong)(long)reader["userID"], reader["surname"] as string, reader["firstname"] as string));
                        }
                    }
                    reader.Close();
                }
            }
            finally
            {
                connection.Close();
            }
            // Linking happens in memory after the connection is closed. Parent ID 0, an unknown
            // ID, or the list's own ID leaves the list without a parent. Otherwise the list is set
            // as a child of its parent, so both directions are available.
            foreach (KeyValuePair<int, int> link in parents)
            {
                Datelist parent;
                if (lists.TryGetValue(link.Value, out parent) && link.Value != link.Key)
                {
                    lists[link.Key].Parent = parent;
                    parent.Children.Add(lists[link.Key]);
                }
            }
            // typeId 0 returns every list. The filter uses the raw type ID, and the result is
            // ordered by dateListID. Children and parents outside the requested type stay linked
            // even though they are not in the returned list.
            return lists.Values.Where(l => typeId == 0 || types[l.DateListID] == typeId).OrderBy(l => l.DateListID).ToList();
        }
    }
}
