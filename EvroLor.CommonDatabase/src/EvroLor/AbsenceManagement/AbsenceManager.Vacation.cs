using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using Evrolor.Common;
using EvroLor.UserManagement;
using EvroLor.Utils;

namespace EvroLor.AbsenceManagement
{
    /// <summary>
    /// Leave accounts: one row of VacationLimit per user and year with the annual leave, the leave
    /// carried from the year before and when it expires, special leave and leave paid out. Year
    /// 0 holds the user's default annual leave. The leave taken comes from the approved entries of
    /// leave types; what is left at the end of a year is carried into the next (unless set by
    /// hand), carried leave not taken by its expiry date is lost.
    /// </summary>
    public partial class AbsenceManager
    {
        private const string SQL_SELECT_VACATION_ROWS = "SELECT userId, vacationYear, vacationLimitInDays, vacationExpiryDate, leaveOfPrevYear, overTimeLeaveOfPrevYear, leavePaid, extraLeave, extraLeaveComment, zusatzurlaub, notes, manuallySet, leavePaidBeforeExpiry, carriedLeaveIsModified FROM VacationLimit WHERE userId = @USER_ID ORDER BY vacationYear";
        private const string SQL_SELECT_VACATION_USERS = "SELECT DISTINCT userId FROM VacationLimit WHERE vacationYear > 0";
        private const string SQL_INSERT_VACATION_ROW = "INSERT INTO VacationLimit (userId, vacationYear, vacationLimitInDays, vacationExpiryDate, leaveOfPrevYear, manuallySet, setByUserID, carriedLeaveIsModified) VALUES (@USER_ID, @YEAR, @LEAVE, @EXPIRY, @CARRIED, 0, @SET_BY, 0)";
        private const string SQL_UPDATE_VACATION_COLUMN = "UPDATE VacationLimit SET {0} = @VALUE, setByUserID = @SET_BY WHERE userId = @USER_ID AND vacationYear = @YEAR";
        private const string SQL_UPDATE_MANUALLY_SET = "UPDATE VacationLimit SET manuallySet = @VALUE WHERE userId = @USER_ID AND vacationYear = @YEAR";
        private const string SQL_UPDATE_CARRIED_LEAVE = "UPDATE VacationLimit SET leaveOfPrevYear = @CARRIED, carriedLeaveIsModified = @MODIFIED WHERE userId = @USER_ID AND vacationYear = @YEAR";
        private const string SQL_SAVE_STATISTICS = "UPDATE VacationLimit SET vacationLimitInDays = @LEAVE, leaveOfPrevYear = @CARRIED, carriedLeaveIsModified = @MODIFIED, extraLeave = @SPECIAL, zusatzurlaub = @ZUSATZ, leavePaid = @PAID, leavePaidBeforeExpiry = @PAID_BEFORE, notes = @NOTES, setByUserID = @SET_BY WHERE userId = @USER_ID AND vacationYear = @YEAR";
        private const string SQL_RESET_CARRIED_MODIFIED = "UPDATE VacationLimit SET carriedLeaveIsModified = 0 WHERE userId = @USER_ID AND vacationYear >= @YEAR";
        private const string SQL_DELETE_VACATION_ROW = "DELETE FROM VacationLimit WHERE userId = @USER_ID AND vacationYear = @YEAR";
        private const string SQL_SELECT_LOCKED_YEAR = "SELECT COUNT(*) FROM LockedYear WHERE lockedYear = @YEAR";
        private const string SQL_INSERT_LOCKED_YEAR = "INSERT INTO LockedYear (lockedYear) VALUES (@YEAR)";
        private const string SQL_DELETE_LOCKED_YEAR = "DELETE FROM LockedYear WHERE lockedYear = @YEAR";
        private const string SQL_SELECT_ACTIVE_USER_IDS = "SELECT userID FROM [User] WHERE userID > 0 AND visible = 1 ORDER BY userID";

        /// <summary>
        /// Flags of VacationLimit.manuallySet.
        /// </summary>
        private const int MANUAL_ANNUAL_LEAVE = 1;
        private const int MANUAL_EXPIRY_DATE = 2;

        internal class VacationRow
        {
            public int Year;
            public decimal AnnualLeave;
            public DateTime? ExpiryDate;
            public decimal? CarriedLeave;
            public int OvertimeCarriedMinutes;
            public decimal LeavePaid;
            public decimal SpecialLeave;
            public string SpecialLeaveComment;
            public decimal Zusatzurlaub;
            public string Notes;
            public int ManuallySet;
            public decimal LeavePaidBeforeExpiry;
            public bool CarriedLeaveIsModified;
        }

        /// <summary>
        /// The leave account of the user for the year as on calcDate. doAsSpan counts the leave
        /// taken only between startDate and endDate (a default date leaves that side open). A year
        /// without an account gives zeros.
        /// </summary>
        public VacationYearStatistics GetVacationYearStatisticsForUserWithID(ulong userId, int year, DateTime calcDate, bool doAsSpan, DateTime startDate, DateTime endDate)
        {
            return Statistics(userId, year, calcDate, doAsSpan, startDate, endDate, ReadVacationRows(userId));
        }

        /// <summary>
        /// As GetVacationYearStatisticsForUserWithID, creating the year's account when it is missing.
        /// </summary>
        public VacationYearStatistics GetVacationYearStatisticsForUserWithIDAddMissing(ulong userId, int year, DateTime calcDate)
        {
            bool isCancel = false;
            EnsureVacationYearForUser(EntryUser(userId, null), year, ref isCancel, null);
            return GetVacationYearStatisticsForUserWithID(userId, year, calcDate, false, new DateTime(), new DateTime());
        }

        /// <summary>
        /// The leave account of the year at its end, read from another database (e.g. a local copy).
        /// </summary>
        public VacationYearStatistics GetResturlaubForUser_LocalDB(ulong userId, int year, string connStr)
        {
            AbsenceManager other = new AbsenceManager(dbEngine, connStr);
            other.Language = Language;
            return other.GetVacationYearStatisticsForUserWithID(userId, year, AbsenceManagementUtil.EndOfYear(year), false, new DateTime(), new DateTime());
        }

        /// <summary>
        /// Writes what the leave dialog edits (annual, carried, special and additional leave, leave
        /// paid, the note) into the account of stats.User and stats.YearNumber;
        /// recalculateCarriedLeave then carries the new rest into the following years. A locked year
        /// is refused with the message the leave dialog shows.
        /// </summary>
        public void SaveVacationYearStatistics(VacationYearStatistics stats, bool recalculateCarriedLeave)
        {
            if (IsLockedYear(stats.YearNumber))
            {
                throw new InvalidOperationException(Text("Jahr ist gesperrt!", "Year is locked!"));
            }
            bool isCancel = false;
            EnsureVacationYearForUser(EntryUser(stats.User.ID, null), stats.YearNumber, ref isCancel, null);
            ExecuteNonQuery(SQL_SAVE_STATISTICS, Param("@LEAVE", SqlDbType.Float, (double)stats.AnnualLeave), Param("@CARRIED", SqlDbType.Float, (double)stats.CarriedLeave),
                Param("@MODIFIED", SqlDbType.Bit, stats.CarriedLeaveIsModified), Param("@SPECIAL", SqlDbType.Float, (double)stats.SpecialLeave),
                Param("@ZUSATZ", SqlDbType.Float, (double)stats.Zusatzurlaub), Param("@PAID", SqlDbType.Float, (double)stats.LeavePaidAfterExpiry),
                Param("@PAID_BEFORE", SqlDbType.Float, (double)stats.LeavePaidBeforeExpiry), Param("@NOTES", SqlDbType.NVarChar, stats.VacationNote),
                Param("@SET_BY", SqlDbType.BigInt, (long)LoggedUser.ID), Param("@USER_ID", SqlDbType.BigInt, (long)stats.User.ID), Param("@YEAR", SqlDbType.Int, stats.YearNumber));
            if (recalculateCarriedLeave)
            {
                UpdateCarriedLeaveForUser(stats.User, stats.YearNumber + 1);
            }
        }

        /// <summary>
        /// Sets the annual leave of the year (0: the user's default); false without a logged-in user.
        /// </summary>
        public bool SetAnnualLeave(ulong userId, int year, decimal leave, bool manuallySet)
        {
            if (!LoggedUser.Authenticated)
            {
                return false;
            }
            SetVacationValue(userId, year, "vacationLimitInDays", SqlDbType.Float, (double)leave);
            SetManualFlag(userId, year, MANUAL_ANNUAL_LEAVE, manuallySet);
            return true;
        }

        public bool SetAnnualSpecialLeave(ulong userId, int year, decimal specialLeave, string comment)
        {
            SetVacationValue(userId, year, "extraLeave", SqlDbType.Float, (double)specialLeave);
            SetVacationValue(userId, year, "extraLeaveComment", SqlDbType.NVarChar, comment);
            return true;
        }

        /// <summary>
        /// Sets when the leave carried into the year expires (null: never), as set by hand.
        /// </summary>
        public bool SetAnnualLeaveExpiration(ulong userId, int year, DateTime? vacationExpiryDate)
        {
            SetVacationValue(userId, year, "vacationExpiryDate", SqlDbType.DateTime, vacationExpiryDate);
            SetManualFlag(userId, year, MANUAL_EXPIRY_DATE, true);
            return true;
        }

        /// <summary>
        /// Sets the leave carried into the year; manuallySet keeps it from being recalculated.
        /// </summary>
        public void SetRemainingLeaveOfPrevYear(User user, int year, decimal remainingLeave, bool manuallySet)
        {
            EnsureVacationRow(user.ID, year);
            ExecuteNonQuery(SQL_UPDATE_CARRIED_LEAVE, Param("@CARRIED", SqlDbType.Float, (double)remainingLeave), Param("@MODIFIED", SqlDbType.Bit, manuallySet),
                Param("@USER_ID", SqlDbType.BigInt, (long)user.ID), Param("@YEAR", SqlDbType.Int, year));
        }

        public bool IsCarriedLeaveModfied(User user, int year)
        {
            VacationRow row = RowOf(user.ID, year);
            return row != null && row.CarriedLeaveIsModified;
        }

        /// <summary>
        /// The leave the user has left at the end of the year before (0 without an account then).
        /// </summary>
        public decimal GetCalculatedCarriedLeaveIntoYear(ulong userId, int year)
        {
            return CarriedInto(userId, year, ReadVacationRows(userId));
        }

        /// <summary>
        /// When the leave carried into the year expires: the year's own date, else the user's
        /// default moved into that year.
        /// </summary>
        public DateTime? GetLeaveExpirationV3(ulong userId, int year)
        {
            VacationRow row = RowOf(userId, year);
            return row != null ? row.ExpiryDate : DefaultExpiryIn(userId, year);
        }

        /// <summary>
        /// The user's default expiry date: that of the latest year with one, else the global one
        /// (GlobaleEinstUrlaubVerfalldatum, "MM-dd", "00-00" for none) in the current year.
        /// </summary>
        public DateTime? GetDefaultVacationExpiryDate(ulong userId)
        {
            VacationRow latest = ReadVacationRows(userId).Where(r => r.Year > 0 && r.ExpiryDate.HasValue).LastOrDefault();
            if (latest != null)
            {
                return latest.ExpiryDate;
            }
            string global = GetGlobalParameter(UM4GlobaleEinstellung.GlobaleEinstUrlaubVerfalldatum.Description(), true);
            DateTime date;
            if (!string.IsNullOrEmpty(global) && global != "00-00" && DateTime.TryParseExact(DateTime.Today.Year + "-" + global, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return date;
            }
            return null;
        }

        public bool IsManualVacationExpiryDate(ulong userId, int year)
        {
            VacationRow row = RowOf(userId, year);
            return row != null && (row.ManuallySet & MANUAL_EXPIRY_DATE) != 0;
        }

        /// <summary>
        /// The user's default annual leave: year 0, else the latest year, else the global
        /// entitlement (GlobaleEinstUrlaubAnspruch).
        /// </summary>
        public decimal GetDefaultAnnualLeave(User user)
        {
            List<VacationRow> rows = ReadVacationRows(user.ID);
            VacationRow row = rows.FirstOrDefault(r => r.Year == 0) ?? rows.LastOrDefault();
            if (row != null)
            {
                return row.AnnualLeave;
            }
            double global;
            if (double.TryParse(GetGlobalParameter(UM4GlobaleEinstellung.GlobaleEinstUrlaubAnspruch.Description(), true), NumberStyles.Number, CultureInfo.InvariantCulture, out global))
            {
                return (decimal)global;
            }
            return 0m;
        }

        public string GetVLVacationNote(ulong userId, int year)
        {
            VacationRow row = RowOf(userId, year);
            return row != null ? row.Notes : null;
        }

        /// <summary>
        /// The years the user has an account for; withCurrentYear adds this year.
        /// </summary>
        public List<int> GetUsersYearsList(User user, bool withCurrentYear)
        {
            List<int> years = ReadVacationRows(user.ID).Where(r => r.Year > 0).Select(r => r.Year).ToList();
            if (withCurrentYear && !years.Contains(DateTime.Today.Year))
            {
                years.Add(DateTime.Today.Year);
            }
            years.Sort();
            return years;
        }

        public bool YearHasEntriesForUser(ulong userId, int year)
        {
            return ReadEntriesOfUser(userId, new DateTime(year, 1, 1), EndOfDay(new DateTime(year, 12, 31))).Count > 0;
        }

        public bool DeleteVacationYear(ulong userId, int year)
        {
            return ExecuteNonQuery(SQL_DELETE_VACATION_ROW, Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@YEAR", SqlDbType.Int, year)) > 0;
        }

        /// <summary>
        /// Whether entries and accounts of the year may no longer change.
        /// </summary>
        public bool IsLockedYear(int year)
        {
            return Convert.ToInt32(ExecuteScalar(SQL_SELECT_LOCKED_YEAR, Param("@YEAR", SqlDbType.Int, year))) > 0;
        }

        public bool SetYearLock(int year, bool isLock)
        {
            ExecuteNonQuery(SQL_DELETE_LOCKED_YEAR, Param("@YEAR", SqlDbType.Int, year));
            if (isLock)
            {
                ExecuteNonQuery(SQL_INSERT_LOCKED_YEAR, Param("@YEAR", SqlDbType.Int, year));
            }
            return true;
        }

        /// <summary>
        /// Creates the missing accounts of the user up to targetYear: after the last existing
        /// one, or the target year alone when it lies before the user's first account. A new year gets the default
        /// annual leave and expiry date and the leave left from the year before. isCancel stops
        /// between two years; a BackgroundWorker as sender gets the progress.
        /// </summary>
        public void EnsureVacationYearForUser(AbsenceUser user, int targetYear, ref bool isCancel, object sender)
        {
            List<VacationRow> rows = ReadVacationRows(user.ID).Where(r => r.Year > 0).ToList();
            int first = rows.Count == 0 || targetYear < rows.Min(r => r.Year) ? targetYear : rows.Max(r => r.Year) + 1;
            BackgroundWorker worker = sender as BackgroundWorker;
            for (int year = first; year <= targetYear && !isCancel; year++)
            {
                if (worker != null && worker.WorkerReportsProgress)
                {
                    worker.ReportProgress((year - first) * 100 / (targetYear - first + 1), Text("Jahr ", "Year ") + year);
                }
                CreateVacationYear(user, year);
            }
        }

        /// <summary>
        /// Creates the accounts of the years firstYear to lastYear that are missing and carries the
        /// leave through them.
        /// </summary>
        public void EnsureVacationYearsForUser(AbsenceUser user, int firstYear, int lastYear)
        {
            HashSet<int> existing = new HashSet<int>(ReadVacationRows(user.ID).Select(r => r.Year));
            for (int year = firstYear; year <= lastYear; year++)
            {
                if (!existing.Contains(year))
                {
                    CreateVacationYear(user, year);
                }
            }
            UpdateCarriedLeaveForUser(user, firstYear);
        }

        /// <summary>
        /// Carries the leave left into each account from firstYear on, in order; carried leave set
        /// by hand and locked years stay as they are.
        /// </summary>
        public void UpdateCarriedLeaveForUser(User user, int firstYear)
        {
            foreach (int year in ReadVacationRows(user.ID).Where(r => r.Year > 0 && r.Year >= firstYear).Select(r => r.Year).ToList())
            {
                List<VacationRow> rows = ReadVacationRows(user.ID);
                VacationRow row = rows.First(r => r.Year == year);
                if (row.CarriedLeaveIsModified || IsLockedYear(year))
                {
                    continue;
                }
                ExecuteNonQuery(SQL_UPDATE_CARRIED_LEAVE, Param("@CARRIED", SqlDbType.Float, (double)CarriedInto(user.ID, year, rows)), Param("@MODIFIED", SqlDbType.Bit, false),
                    Param("@USER_ID", SqlDbType.BigInt, (long)user.ID), Param("@YEAR", SqlDbType.Int, year));
            }
        }

        /// <summary>
        /// Recalculates the carried leave of all users from startYear (null: from their first
        /// year); forceManualOverwrite also replaces carried leave set by hand.
        /// </summary>
        public void RecalculateAllCarriedLeave(int? startYear, bool forceManualOverwrite)
        {
            foreach (ulong userId in ReadIds(SQL_SELECT_VACATION_USERS, "userId"))
            {
                List<VacationRow> rows = ReadVacationRows(userId).Where(r => r.Year > 0).ToList();
                int first = startYear ?? rows.Min(r => r.Year);
                if (forceManualOverwrite)
                {
                    ExecuteNonQuery(SQL_RESET_CARRIED_MODIFIED, Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@YEAR", SqlDbType.Int, first));
                }
                UpdateCarriedLeaveForUser(new User(userId, "", ""), first);
            }
        }

        /// <summary>
        /// Creates the missing accounts of all active users up to the current year, then
        /// recalculates the carried leave (see RecalculateAllCarriedLeave).
        /// </summary>
        public void RecalculateAllCarriedLeaveAndCreateYears(int? startYear, bool forceManualOverwrite)
        {
            foreach (ulong userId in ReadIds(SQL_SELECT_ACTIVE_USER_IDS, "userID"))
            {
                bool isCancel = false;
                EnsureVacationYearForUser(EntryUser(userId, null), DateTime.Today.Year, ref isCancel, null);
            }
            RecalculateAllCarriedLeave(startYear, forceManualOverwrite);
        }

        /// <summary>
        /// The user with the entries of the period (see GetCalculationEntriesOfUser), the holiday
        /// list and, with fillCalculationHolidays, its holidays; unless withoutLeaveFigures also the
        /// default annual leave, the leave carried into the start year and the leave applied for.
        /// </summary>
        public AbsenceUser GetUserWithFullCalculationDetailsEx(ulong userId, DateTime startDate, DateTime endDate, bool fillCalculationHolidays, bool withoutLeaveFigures, bool loadInvisibles)
        {
            AbsenceUser user = GetUser(userId, false, true, true, false, false, 0);
            if (user == null)
            {
                return null;
            }
            user.ActualCalendarEntries = new CalendarEntryList();
            user.ActualCalendarEntries.AddRange(GetCalculationEntriesOfUser(user, startDate, endDate, false, true, loadInvisibles));
            user.DefaultHolidayDateList = RegionOf(userId, true);
            if (fillCalculationHolidays)
            {
                user.ActualRegionHolidays = new CalendarDateList();
                user.ActualRegionHolidays.AddRange(GetHolidayListOfUser(user));
            }
            if (!withoutLeaveFigures)
            {
                user.DefaultAnnualLeave = GetDefaultAnnualLeave(user);
                VacationYearStatistics statistics = GetVacationYearStatisticsForUserWithID(userId, startDate.Year, endDate, false, new DateTime(), new DateTime());
                user.ActualPrevYearLeave = statistics.CarriedLeave;
                user.ActualLeaveInDaysApplied = statistics.LeaveSubtractionsRequestedEndYear;
            }
            return user;
        }

        private VacationYearStatistics Statistics(ulong userId, int year, DateTime calcDate, bool doAsSpan, DateTime spanStart, DateTime spanEnd, List<VacationRow> rows)
        {
            VacationYearStatistics stats = new VacationYearStatistics();
            stats.User = EntryUser(userId, null);
            stats.YearNumber = year;
            stats.YearStartDate = new DateTime(year, 1, 1);
            stats.YearEndDate = EndOfDay(new DateTime(year, 12, 31));
            stats.CalculationDate = calcDate;
            VacationRow row = rows.FirstOrDefault(r => r.Year == year);
            if (row != null)
            {
                stats.AnnualLeave = row.AnnualLeave;
                stats.CarriedLeave = row.CarriedLeave ?? CarriedInto(userId, year, rows);
                stats.CarriedLeaveIsModified = row.CarriedLeaveIsModified;
                stats.SpecialLeave = row.SpecialLeave;
                stats.SpecialLeaveComment = row.SpecialLeaveComment;
                stats.Zusatzurlaub = row.Zusatzurlaub;
                stats.LeavePaidAfterExpiry = row.LeavePaid;
                stats.LeavePaidBeforeExpiry = row.LeavePaidBeforeExpiry;
                stats.ExpiryDate = row.ExpiryDate;
                stats.VacationNote = row.Notes;
            }
            stats.LeaveEntitlement = stats.AnnualLeave + stats.CarriedLeave + stats.SpecialLeave + stats.Zusatzurlaub;

            stats.UserEntries = new CalendarEntryList();
            stats.UserEntries.AddRange(ReadEntriesOfUser(userId, stats.YearStartDate, stats.YearEndDate).Where(e => IsLeaveType(e.Type)));
            DateTime from = doAsSpan && spanStart != default(DateTime) ? spanStart.Date : DateTime.MinValue;
            DateTime to = doAsSpan ? (spanEnd != default(DateTime) ? EndOfDay(spanEnd) : DateTime.MaxValue) : calcDate;
            DateTime due = stats.ExpiryDate.HasValue ? EndOfDay(stats.ExpiryDate.Value) : stats.YearEndDate;
            foreach (CalendarEntry entry in stats.UserEntries)
            {
                bool approved = entry.IsCompleted || entry.ActualStatus == CalendarEntryChangeTypes.CANCELAPPLICATION;
                bool requested = entry.IsApplication;
                if (!approved && !requested)
                {
                    continue;
                }
                foreach (CalendarEntryDay day in entry.EntryDays.Where(d => d.DayDate.Year == year))
                {
                    if (approved)
                    {
                        stats.LeaveSubtractionsApprovedEndYear += day.DayMultiplier;
                        stats.LeaveSubtractionsApproved += day.DayDate >= from && day.DayDate <= to ? day.DayMultiplier : 0m;
                        stats.LeaveSubstractionsApprovedUptoDueDate += day.DayDate <= due ? day.DayMultiplier : 0m;
                    }
                    else
                    {
                        stats.LeaveSubtractionsRequestedEndYear += day.DayMultiplier;
                        stats.LeaveSubtractionsRequested += day.DayDate >= from && day.DayDate <= to ? day.DayMultiplier : 0m;
                        stats.LeaveSubstractionsRequestedUptoDueDate += day.DayDate <= due ? day.DayMultiplier : 0m;
                    }
                }
            }
            if (stats.ExpiryDate.HasValue)
            {
                stats.ExpiredLeave = Math.Max(0m, stats.CarriedLeave - stats.LeavePaidBeforeExpiry - stats.LeaveSubstractionsApprovedUptoDueDate);
            }
            decimal expiredByYearEnd = stats.ExpiryDate.HasValue && stats.ExpiryDate.Value <= stats.YearEndDate ? stats.ExpiredLeave : 0m;
            decimal expiredByCalcDate = stats.ExpiryDate.HasValue && calcDate > due ? stats.ExpiredLeave : 0m;
            decimal paid = stats.LeavePaidBeforeExpiry + stats.LeavePaidAfterExpiry;
            stats.LeaveRemaining = stats.LeaveEntitlement - paid - stats.LeaveSubtractionsApprovedEndYear - expiredByYearEnd;
            stats.LeaveRemainingOnDueDate = stats.LeaveEntitlement - paid - stats.LeaveSubtractionsApproved - expiredByCalcDate;
            if (GetGlobalParameter(UM4GlobaleEinstellung.CALCULATE_LEAVE_REQUESTS.Description(), true) == "1")
            {
                stats.LeaveRemaining -= stats.LeaveSubtractionsRequestedEndYear;
                stats.LeaveRemainingOnDueDate -= stats.LeaveSubtractionsRequested;
            }
            return stats;
        }

        /// <summary>
        /// The leave left at the end of the year before year, 0 when there is no account for it.
        /// </summary>
        private decimal CarriedInto(ulong userId, int year, List<VacationRow> rows)
        {
            if (!rows.Any(r => r.Year == year - 1))
            {
                return 0m;
            }
            return Statistics(userId, year - 1, AbsenceManagementUtil.EndOfYear(year - 1), false, new DateTime(), new DateTime(), rows).LeaveRemaining;
        }

        private void CreateVacationYear(AbsenceUser user, int year)
        {
            if (RowOf(user.ID, year) != null)
            {
                return;
            }
            ExecuteNonQuery(SQL_INSERT_VACATION_ROW, Param("@USER_ID", SqlDbType.BigInt, (long)user.ID), Param("@YEAR", SqlDbType.Int, year),
                Param("@LEAVE", SqlDbType.Float, (double)GetDefaultAnnualLeave(user)), Param("@EXPIRY", SqlDbType.DateTime, DefaultExpiryIn(user.ID, year)),
                Param("@CARRIED", SqlDbType.Float, (double)GetCalculatedCarriedLeaveIntoYear(user.ID, year)), Param("@SET_BY", SqlDbType.BigInt, (long)LoggedUser.ID));
        }

        private DateTime? DefaultExpiryIn(ulong userId, int year)
        {
            DateTime? date = GetDefaultVacationExpiryDate(userId);
            if (!date.HasValue || date.Value.Year >= 2200)
            {
                return null;
            }
            return new DateTime(year, date.Value.Month, Math.Min(date.Value.Day, DateTime.DaysInMonth(year, date.Value.Month)));
        }

        /// <summary>
        /// Creates an empty account for a value to be set in.
        /// </summary>
        private void EnsureVacationRow(ulong userId, int year)
        {
            if (RowOf(userId, year) == null)
            {
                ExecuteNonQuery(SQL_INSERT_VACATION_ROW, Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@YEAR", SqlDbType.Int, year),
                    Param("@LEAVE", SqlDbType.Float, 0.0), Param("@EXPIRY", SqlDbType.DateTime, null), Param("@CARRIED", SqlDbType.Float, null),
                    Param("@SET_BY", SqlDbType.BigInt, (long)LoggedUser.ID));
            }
        }

        private void SetVacationValue(ulong userId, int year, string column, SqlDbType type, object value)
        {
            EnsureVacationRow(userId, year);
            ExecuteNonQuery(string.Format(SQL_UPDATE_VACATION_COLUMN, column), Param("@VALUE", type, value), Param("@SET_BY", SqlDbType.BigInt, (long)LoggedUser.ID),
                Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@YEAR", SqlDbType.Int, year));
        }

        private void SetManualFlag(ulong userId, int year, int flag, bool set)
        {
            VacationRow row = RowOf(userId, year);
            int value = set ? row.ManuallySet | flag : row.ManuallySet & ~flag;
            ExecuteNonQuery(SQL_UPDATE_MANUALLY_SET, Param("@VALUE", SqlDbType.Int, value), Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@YEAR", SqlDbType.Int, year));
        }

        private VacationRow RowOf(ulong userId, int year)
        {
            return ReadVacationRows(userId).FirstOrDefault(r => r.Year == year);
        }

        internal List<VacationRow> ReadVacationRows(ulong userId)
        {
            List<VacationRow> rows = new List<VacationRow>();
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(SQL_SELECT_VACATION_ROWS, connection);
                command.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    VacationRow row = new VacationRow();
                    row.Year = (int)reader["vacationYear"];
                    row.AnnualLeave = Days(reader["vacationLimitInDays"]) ?? 0m;
                    row.ExpiryDate = reader["vacationExpiryDate"] == DBNull.Value ? (DateTime?)null : (DateTime)reader["vacationExpiryDate"];
                    row.CarriedLeave = Days(reader["leaveOfPrevYear"]);
                    row.OvertimeCarriedMinutes = (int)Math.Round(Days(reader["overTimeLeaveOfPrevYear"]) ?? 0m);
                    row.LeavePaid = Days(reader["leavePaid"]) ?? 0m;
                    row.SpecialLeave = Days(reader["extraLeave"]) ?? 0m;
                    row.SpecialLeaveComment = reader["extraLeaveComment"] as string;
                    row.Zusatzurlaub = Days(reader["zusatzurlaub"]) ?? 0m;
                    row.Notes = reader["notes"] as string;
                    row.ManuallySet = reader["manuallySet"] == DBNull.Value ? 0 : (int)reader["manuallySet"];
                    row.LeavePaidBeforeExpiry = Days(reader["leavePaidBeforeExpiry"]) ?? 0m;
                    row.CarriedLeaveIsModified = (bool)reader["carriedLeaveIsModified"];
                    rows.Add(row);
                }
            }
            finally
            {
                connection.Close();
            }
            return rows;
        }

        private static decimal? Days(object value)
        {
            return value == DBNull.Value ? (decimal?)null : Math.Round((decimal)Convert.ToDouble(value), 4);
        }

        private List<ulong> ReadIds(string sql, string column)
        {
            List<ulong> ids = new List<ulong>();
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(sql, connection);
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    ids.Add((ulong)(long)reader[column]);
                }
            }
            finally
            {
                connection.Close();
            }
            return ids;
        }
    }
}
