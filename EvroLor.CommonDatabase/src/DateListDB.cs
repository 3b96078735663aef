/*
 * Reads and writes date lists, region holidays and user date-list assignments through static
 * methods. The write, delete and organisational-unit methods hand each call to the AbsenceManager
 * held by SingletoneUM. The three read methods instead open their own SqlConnection from the
 * shared connection string, run one fixed query and copy selected columns into new objects. Every
 * read logs a failure, rethrows it wrapped in SystemException and closes its connection in
 * finally. GetUser_has_DateList keeps only rows whose list ID appears in the collection the caller
 * passes in, so that collection must be filled before the call.
 */
using EvroLor.AbsenceManagement;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data.Exceptions;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace EvroLor.CommonDatabase
{
    public class DateListDB : BaseDB
    {
        //--------------SQL -------------
        private const string SQL_SELECT_CALENDARDATE_ALL = "SELECT * FROM CalendarDate";
        /// <summary>
        /// Rows with a NULL dateListTypeID are left out as well, because a &lt;&gt; comparison with
        /// NULL is never true in SQL.
        /// </summary>
        private const string SQL_SELECT_ADTELIST_OHNE_EIN_ID = "SELECT * FROM DateList WHERE dateListTypeID <> @TYPID";
        /// <summary>
        /// Every assignment row is read unfiltered, and the matching against known date lists
        /// happens in C# afterwards.
        /// </summary>
        private const string SQL_SELECT_USER_HAS_DATELIST = "SELECT * FROM User_Has_DateList";


        /// <summary>
        /// The write and assignment methods here all pass straight through to the shared
        /// AbsenceManager.
        /// </summary>
        public static int SetRegionDateList(Datelist dl)
        {
            // SingletoneUM.Instance builds its AbsenceManager on first access, so the database
            // connection string must be set before any of these delegating methods is called.
            return SingletoneUM.Instance.am.SetRegionDateList(dl);
        }

        public static ulong SetRegionHoliday(CalendarDate cal, int regionID)
        {
            return SingletoneUM.Instance.am.SetRegionHoliday(cal, regionID);
        }

        public static bool DeleteDateList(Datelist dl)
        {
            return SingletoneUM.Instance.am.DeleteDateList(dl);
        }
        public static bool DeleteRegionHoliday(ulong calendarDateID)
        {
            return SingletoneUM.Instance.am.DeleteRegionHoliday(calendarDateID);
        }

        public static DateListCollection GetUserDefinedDateLists()
        {
            return SingletoneUM.Instance.am.GetUserDefinedDateLists();
        }

        public static DateListCollection GetUserDefinedDateListsOfOrganisationalUnit(OrganisationalUnit orgUnit)
        {
            return SingletoneUM.Instance.am.GetUserDefinedDateListsOfOrganisationalUnit(orgUnit);
        }
        public static void ClearOrganisationalUnitDateLists(OrganisationalUnit unit)
        {
            SingletoneUM.Instance.am.ClearOrganisationalUnitDateLists(unit);
        }

        public static void SetDateListToOrganisationalUnit(OrganisationalUnit unit, Datelist dl)
        {
            SingletoneUM.Instance.am.SetDateListToOrganisationalUnit(unit, dl);
        }
        public static int SetDateList(Datelist dl)
        {
            return SingletoneUM.Instance.am.SetDateList(dl);
        }
        // Alle CalendarDates
        public static List<CalendarDate> ErmittleAlleCalendarDate()
        {
            // Only the ID and the list ID are filled in for each calendar date.
            var liste = new List<CalendarDate>();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            // Each call creates its own connection and does not open it until the command is set
            // up.
            SqlConnection connDB = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = connDB;
                cmd.CommandText = SQL_SELECT_CALENDARDATE_ALL;
                // Open sits inside the try block, so a failed connection is also logged and
                // wrapped like a query error.
                connDB.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                // With no rows the method returns an empty list, never null.
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        CalendarDate obj = new CalendarDate();
                        // The boxed value is unboxed as Int64 before the ulong conversion, because
                        // casting a boxed long straight to ulong throws InvalidCastException.
                        obj.ID = (ulong)(Int64)reader["calendarDateID"];
                        obj.DateListID = (Int32)reader["dateListID"];
                        liste.Add(obj);
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, EvroLor.Utils.LogAppModul.CommonDB);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("ErmittleAlleCalendarDate", e);

            }
            finally
            {
                // This runs after a normal return and after the rethrow, and closing the
                // connection also ends the open reader.
                connDB.Close();
            }

            return liste;
        }
        // Datelist ohne Business, Land, Bundesland 
        public static List<Datelist> ErmittleDatelistOhneId(int ohneTypId)
        {
            var liste = new List<Datelist>();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connDB = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmd.Connection = connDB;
                cmd.CommandText = SQL_SELECT_ADTELIST_OHNE_EIN_ID;
                // The excluded type is sent as a typed Int parameter rather than built into the
                // SQL text.
                cmd.Parameters.Add("@TYPID", System.Data.SqlDbType.Int).Value = ohneTypId;
                connDB.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        Datelist obj = new Datelist();
                        obj.DateListID = (Int32)reader["dateListID"];
                        // Parent is a new placeholder holding only the parent ID, so rows that
                        // share a parent each get their own separate Parent object.
                        obj.Parent = new Datelist();
                        // A DBNull parentDateListID makes this cast throw, so the whole call fails
                        // with the exception below.
                        obj.Parent.DateListID = (Int32)reader["parentDateListID"];
                        liste.Add(obj);
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, EvroLor.Utils.LogAppModul.CommonDB);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("ErmittleDatelistOhneId", e);
            }
            finally
            {
                connDB.Close();
            }

            return liste;
        }

        #region UserHasDateLists
        // User_Has_DateLists auf Variable ziehen
        // Auf Performance optimiert mit Dictionary für Suche
        public static Dictionary<ulong, int> GetUser_has_DateList(ref DateListCollection holidays)
        {
            // Maps each user ID to a single date-list ID, so a user has at most one entry.
            Dictionary<ulong, int> liste = new Dictionary<ulong, int>();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection connDB = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {

                cmd.Connection = connDB;
                cmd.CommandText = SQL_SELECT_USER_HAS_DATELIST;
                connDB.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    ulong userId;
                    int dateListId;
                    while (reader.Read())
                    {
                        // userID is unboxed as Int64 first and then converted, just as
                        // calendarDateID is in ErmittleAlleCalendarDate.
                        userId = (UInt64)(Int64)reader["userID"];
                        dateListId = (Int32)reader["dateListID"];
                        // Exists scans the whole collection for each row, so the cost grows with
                        // rows times lists.
                        if (holidays.Exists(h => h.DateListID == dateListId))
                        {
                            // If a user has several matching lists, the first row read wins and
                            // the rest are only logged. With no ORDER BY, which row comes first is
                            // not fixed.
                            if (!liste.Keys.Contains(userId))
                            {
                                // Only the first matching row for a user is stored here.
                                liste.Add(userId, dateListId);
                            }
                            else
                            {
                                // A duplicate is only logged at Info level, and reading goes on
                                // with the next row.
                                AppLogManager.Info("Doppelte FeiertageEinstellung für userId: " + userId.ToString(), EvroLor.Utils.LogAppModul.CommonDB);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, EvroLor.Utils.LogAppModul.CommonDB);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("GetUser_has_DateList ", e);
            }
            finally
            {
                connDB.Close();
            }
            // Users with no matching list are missing from the dictionary, so callers need to
            // check for the key rather than index into it directly.
            return liste;
        }
        #endregion




    }
}
