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
    /// Overtime in the absence calendar (entries of the classes OVERTIME_MADE and OVERTIME_TAKEN
    /// with their minutes), series and groups of entries, their Exchange sync state, the holders
    /// of a qualification and the recalculation of all accounts.
    /// </summary>
    public partial class AbsenceManager
    {
        private const string SQL_INSERT_SERIAL = "INSERT INTO CalendarEntrySerial (createdUserID, createdAt) VALUES (@USER_ID, @DATE);SELECT SCOPE_IDENTITY()";
        private const string SQL_INSERT_GROUP = "INSERT INTO CalendarEntryGroup (createdUserID, createdAt) VALUES (@USER_ID, @DATE);SELECT SCOPE_IDENTITY()";
        private const string SQL_UPDATE_SERIAL_ID = "UPDATE CalendarEntry SET serialCalendarEntryID = @SERIAL_ID WHERE calendarEntryID = @ENTRY_ID";
        private const string SQL_RELEASE_GROUP = "UPDATE CalendarEntry SET groupId = 0 WHERE groupId = @GROUP_ID";
        private const string SQL_UPDATE_SYNC_STATUS = "UPDATE CalendarEntry SET isSynced = @SYNCED WHERE calendarEntryID = @ENTRY_ID";
        private const string SQL_SELECT_SKILL_HOLDERS = "SELECT [User].userID, [User].surname, [User].firstname FROM User_Has_Skill, [User] WHERE User_Has_Skill.userID = [User].userID AND [User].visible = 1 AND User_Has_Skill.skillID = @SKILL_ID ORDER BY [User].surname, [User].firstname";
        private const string SQL_UPDATE_OVERTIME_CARRIED = "UPDATE VacationLimit SET overTimeLeaveOfPrevYear = @MINUTES WHERE userId = @USER_ID AND vacationYear = @YEAR";

        /// <summary>
        /// The overtime entries of the user touching the period, without the cancelled and refused
        /// ones (so that the list's sums are the balance); getdep and getchanger read deputies and
        /// the users who made the changes.
        /// </summary>
        public CalendarEntryList GetOvertimeEntriesOfUser(AbsenceUser user, DateTime startDate, DateTime endDate, bool getdep, bool getchanger, bool adjustDates)
        {
            if (adjustDates)
            {
                startDate = startDate.Date;
                endDate = EndOfDay(endDate);
            }
            CalendarEntryList result = new CalendarEntryList();
            result.AddRange(ReadEntries(" AND userID = @USER_ID" + SQL_WHERE_RANGE, null, getdep, getchanger,
                Param("@USER_ID", SqlDbType.BigInt, (long)user.ID), Param("@START", SqlDbType.DateTime, startDate), Param("@END", SqlDbType.DateTime, endDate))
                .Where(e => e.Type.IsOvertime && !e.IsDeleted));
            return result;
        }

        /// <summary>
        /// Books overtime by hand: the entry gets the type of the class OVERTIME_MADE (overTimeMade)
        /// or OVERTIME_TAKEN and is saved with the change; its minutes are kept positive.
        /// </summary>
        public ulong SetManualOverTimeEntry(CalendarEntry calEntry, bool overTimeMade, string calEntryChange)
        {
            string calClass = overTimeMade ? CalendarEntryList.OvertimeMadeClass : CalendarEntryList.OvertimeTakenClass;
            if (calEntry.Type == null || calEntry.Type.CalClass != calClass)
            {
                CalendarEntryType type = ReadCalendarEntryTypes().Where(t => t.CalClass == calClass && !t.IsDeleted).OrderBy(t => t.ID).FirstOrDefault();
                if (type == null)
                {
                    return 0;
                }
                calEntry.Type = type;
            }
            calEntry.OverTime = Math.Abs(calEntry.OverTime);
            string message = string.Empty;
            return SetCalendarEntry(calEntry, calEntryChange, false, ref message, false, "", null, false, false, null, false);
        }

        /// <summary>
        /// The overtime minutes carried into the year.
        /// </summary>
        public int GetOverTimeLeaveOfPrevYearMinutes(AbsenceUser user, int year)
        {
            VacationRow row = RowOf(user.ID, year);
            return row != null ? row.OvertimeCarriedMinutes : 0;
        }

        /// <summary>
        /// Recalculates all accounts: the leave accounts (createYears: creating the missing years
        /// up to now first; forceManualOverwrite: replacing carried leave set by hand) and the
        /// overtime carried from year to year, then forgets the cached entries.
        /// </summary>
        public void NeuCalc_DoWork(bool createYears, bool forceManualOverwrite)
        {
            if (createYears)
            {
                RecalculateAllCarriedLeaveAndCreateYears(null, forceManualOverwrite);
            }
            else
            {
                RecalculateAllCarriedLeave(null, forceManualOverwrite);
            }
            foreach (ulong userId in ReadIds(SQL_SELECT_VACATION_USERS, "userId"))
            {
                AbsenceUser user = EntryUser(userId, null);
                List<VacationRow> rows = ReadVacationRows(userId).Where(r => r.Year > 0).ToList();
                int carried = rows.Count > 0 ? rows[0].OvertimeCarriedMinutes : 0;
                for (int i = 1; i < rows.Count; i++)
                {
                    if (rows[i].Year != rows[i - 1].Year + 1)
                    {
                        carried = rows[i].OvertimeCarriedMinutes;
                        continue;
                    }
                    int year = rows[i - 1].Year;
                    carried += GetOvertimeEntriesOfUser(user, new DateTime(year, 1, 1), new DateTime(year, 12, 31), false, false, true).TotalOvertimeMinutes;
                    ExecuteNonQuery(SQL_UPDATE_OVERTIME_CARRIED, Param("@MINUTES", SqlDbType.Float, (double)carried), Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@YEAR", SqlDbType.Int, rows[i].Year));
                }
            }
            ResetAMEntryCache(0);
        }

        /// <summary>
        /// The users holding the qualification, each counting 1.
        /// </summary>
        public List<KeyValuePair<User, int>> GetSkillDistribution(Skill skill)
        {
            List<KeyValuePair<User, int>> holders = new List<KeyValuePair<User, int>>();
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(SQL_SELECT_SKILL_HOLDERS, connection);
                command.Parameters.Add("@SKILL_ID", SqlDbType.Int).Value = skill.ID;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    holders.Add(new KeyValuePair<User, int>(new User((ulong)(long)reader["userID"], reader["surname"] as string, reader["firstname"] as string), 1));
                }
            }
            finally
            {
                connection.Close();
            }
            return holders;
        }

        /// <summary>
        /// Registers a new series and returns its ID; its entries are saved with it.
        /// </summary>
        public ulong SetSerialCalendarEntry(CalendarEntrySerial serial)
        {
            return Convert.ToUInt64(ExecuteScalar(SQL_INSERT_SERIAL, Param("@USER_ID", SqlDbType.BigInt, (long)LoggedUser.ID), Param("@DATE", SqlDbType.DateTime, DateTime.Now)));
        }

        /// <summary>
        /// Puts the entry into the series (0: takes it out of its series).
        /// </summary>
        public ulong SetCalendarEntrySerialID(CalendarEntry calEntry, ulong serialID)
        {
            ExecuteNonQuery(SQL_UPDATE_SERIAL_ID, Param("@SERIAL_ID", SqlDbType.BigInt, (long)serialID), Param("@ENTRY_ID", SqlDbType.BigInt, (long)calEntry.ID));
            calEntry.SerialID = serialID;
            CalEntryCache_removeId(calEntry.ID);
            return calEntry.ID;
        }

        public List<CalendarEntry> GetCalendarEntrysInySerial(ulong calendarEntrySerialId)
        {
            if (calendarEntrySerialId == 0)
            {
                return new List<CalendarEntry>();
            }
            return ReadEntries(" AND serialCalendarEntryID = @SERIAL_ID", null, true, true, Param("@SERIAL_ID", SqlDbType.BigInt, (long)calendarEntrySerialId)).ToList();
        }

        /// <summary>
        /// A new group for entries made for several users at once.
        /// </summary>
        public int SetNewCalendarEntryGroup()
        {
            return Convert.ToInt32(ExecuteScalar(SQL_INSERT_GROUP, Param("@USER_ID", SqlDbType.BigInt, (long)LoggedUser.ID), Param("@DATE", SqlDbType.DateTime, DateTime.Now)));
        }

        /// <summary>
        /// Dissolves the group when fewer than two of its entries are left in the calendar.
        /// </summary>
        public void UpdateCalendarEntryGroup(int calendarEntryGroupId)
        {
            if (calendarEntryGroupId > 0 && GetCalendarEntrysInyGroup(calendarEntryGroupId).Count(e => !e.IsDeleted) < 2)
            {
                ExecuteNonQuery(SQL_RELEASE_GROUP, Param("@GROUP_ID", SqlDbType.Int, calendarEntryGroupId));
                ResetAMEntryCache(0);
            }
        }

        public List<CalendarEntry> GetCalendarEntrysInyGroup(int calendarEntryGroupId)
        {
            if (calendarEntryGroupId == 0)
            {
                return new List<CalendarEntry>();
            }
            return ReadEntries(" AND groupId = @GROUP_ID", null, true, true, Param("@GROUP_ID", SqlDbType.Int, calendarEntryGroupId)).ToList();
        }

        /// <summary>
        /// The entries changed since the Exchange sync last took them.
        /// </summary>
        public CalendarEntryList GetUnsyncedCalendarEntries()
        {
            return ReadEntries(" AND isSynced = 0", null, true, false);
        }

        /// <summary>
        /// Marks the entry as taken by the Exchange sync (status) or as still to take; the sync
        /// writes each entry on its own, so skipTrans has nothing to group.
        /// </summary>
        public bool SetCalendarEntrySyncStatus(CalendarEntry calEntry, bool status, bool skipTrans)
        {
            return ExecuteNonQuery(SQL_UPDATE_SYNC_STATUS, Param("@SYNCED", SqlDbType.Bit, status), Param("@ENTRY_ID", SqlDbType.BigInt, (long)calEntry.ID)) > 0;
        }
    }
}
