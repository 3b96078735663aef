/*
 * Reads and writes organisational units and their user memberships in two ways: some methods run
 * parameterised SQL directly against the OrganisationalUnit and OrganisationalUnit_has_User
 * tables, and the rest forward to SingletoneUM.Instance.am. Each direct-SQL method builds a new
 * SqlCommand with the inherited SQL_COMMAND_TIME_OUT and a new SqlConnection from
 * SingletoneDBConnection.Instance, opens it only after all parameters are set, and closes it in
 * finally. Any exception is logged through AppLogManager and rethrown as the Zeiterfassung
 * SystemException with a method-specific key. No state lives in this class itself; GetAuthOrgUnits
 * depends on LoadAbteilungsBaum filling the singleton's AuthOrgUnits list. Single-value lookups
 * return the first row read, or a fallback of -1, an empty string or null when nothing matches.
 */
using Evrolor.Common;
using EvroLor.CommonDatabase;
using EvroLor.Utils.Data.BL;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Evrolor.CommonDatabase
{
    /// <summary>
    /// All members are static; the class takes SQL_COMMAND_TIME_OUT and the
    /// AddTrackingDataUpdate/AddTrackingDataInsert helpers from BaseDB.
    /// </summary>
    public class AbteilungDB : BaseDB
    {
        /// <summary>
        /// TOP 1 has no ORDER BY, so when a user has several NORMAL memberships SQL Server chooses
        /// which unit comes back.
        /// </summary>
        private const string SELECT_MAIN_UNIT_OF_USER = "SELECT TOP 1 organisationalUnitID FROM OrganisationalUnit_has_User WHERE userID = @USER_ID AND unitUserTypeID = 'NORMAL'";
        private const string SQL_ABTEILUNG_AENDERN = "UPDATE [OrganisationalUnit] SET  organisationalUnitName = @organisationalUnitName, foreColor = @foreColor, backColor = @backColor, exchangeCalendar = @exchangeCalendar, minPresentUsers = @minPresentUsers, maxAbsentUsers = @maxAbsentUsers, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE organisationalUnitID = @organisationalUnitID";
        private const string SQL_ABTEILUNG_ERSTELLEN = "INSERT INTO [OrganisationalUnit] (organisationalUnitName, foreColor, backColor, exchangeCalendar, minPresentUsers, maxAbsentUsers, parentOrganisationalUnitID, erstelltUserID, erstelltAm, geaendertUserID, geaendertAm) VALUES (@organisationalUnitName, @foreColor, @backColor, @exchangeCalendar, @minPresentUsers, @maxAbsentUsers, @parentOrganisationID, @ERSTELLT_USER_ID, @ERSTELLT_DATUM, @GEAENDERT_USER_ID, @GEAENDERT_DATUM);SELECT SCOPE_IDENTITY()";
        private const string SQL_SELECT_ORGUNIT_IT_WITH_NAME = "SELECT organisationalUnitID FROM OrganisationalUnit WHERE organisationalUnitName = @NAME";
        private const string SQL_SELECT_ORGUNIT_NAME = "SELECT organisationalUnitName FROM OrganisationalUnit WHERE organisationalUnitID = @organisationalUnitID";
        private const string SQL_SELECT_PARENTORGUNIT_ID_FROM_ORGUNIT = "SELECT parentOrganisationalUnitID FROM OrganisationalUnit WHERE organisationalUnitID = @organisationalUnitID";
        private const string SQL_SELECT_USER_ID_FROM_ALL_ORGUNIT = "SELECT * FROM OrganisationalUnit_has_User WHERE unitUserTypeID = @UNIT_USER_TYPE";
        private const string SQL_SELECT_USER_ID_FROM_ORGUNIT = "SELECT * FROM OrganisationalUnit_has_User WHERE organisationalUnitID = @ORG_UNIT_ID AND unitUserTypeID = @UNIT_USER_TYPE AND unitUserLevelID = @UNIT_USER_LEVEL ORDER BY unitUserLevelID DESC";

        /// <summary>
        /// Returns the organisationalUnitID of one NORMAL membership of the user, or -1 when the
        /// user has none.
        /// </summary>
        public static int GetMaintUnitIdOfUser(ulong userId)
        {
            // Stays -1 unless a row is read, so an empty result gives -1 rather than an exception.
            int num = -1;
            SqlCommand myCommand = new SqlCommand();
            myCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection myConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                myCommand.Connection = myConnection;
                myCommand.CommandText = SELECT_MAIN_UNIT_OF_USER;
                myCommand.Parameters.Add("@USER_ID", System.Data.SqlDbType.BigInt).Value = userId;
                myConnection.Open();
                SqlDataReader myReader = myCommand.ExecuteReader();
                if (myReader.HasRows)
                {
                    while (myReader.Read())
                    {
                        // The column must be a non-NULL int; a DBNull here throws
                        // InvalidCastException, which the catch below logs and wraps.
                        num = (int)myReader["organisationalUnitID"];
                        // Returning inside the loop means only the first row is ever read.
                        return num;
                    }
                    return num;
                }
                return num;
            }
            catch (Exception exception)
            {
                AppLogManager.Error(exception, 0);
                // Callers only ever see the wrapped SystemException, never the raw SqlException,
                // because every failure inside the try ends here.
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("GetMaintUnitIdOfUser", exception);
            }
            finally
            {
                // Runs on every exit, including the early returns inside the loop, so the
                // connection never stays open.
                myConnection.Close();
            }
        }

        /// <summary>
        /// ID -1 marks a new unit: it is INSERTed under orgUnit.Parent.ID and the new identity is
        /// returned. Any other ID updates that row's name, colours, calendar and limits, leaving
        /// the parent as stored, and returns the same ID. Example: ID 12 runs the UPDATE and
        /// returns 12; ID -1 with Parent.ID 3 inserts a child of unit 3 and returns the new key.
        /// </summary>
        public static int SetOrganisationalUnit(EvroLor.Utils.AbsenceOrganisationalUnit orgUnit)
        {
            int returnValue = 0;
            SqlCommand myCommand = new SqlCommand();
            myCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection myConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                myCommand.Connection = myConnection;
                // Only the parameter that differs between the two statements is added here; the
                // shared ones follow. Parent is read only on the insert path, so it must be set
                // only for new units.
                if (orgUnit.ID != -1)
                {
                    myCommand.CommandText = "UPDATE [OrganisationalUnit] SET  organisationalUnitName = @organisationalUnitName, foreColor = @foreColor, backColor = @backColor, exchangeCalendar = @exchangeCalendar, minPresentUsers = @minPresentUsers, maxAbsentUsers = @maxAbsentUsers, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE organisationalUnitID = @organisationalUnitID";
                    myCommand.Parameters.Add("@organisationalUnitID", System.Data.SqlDbType.Int).Value = orgUnit.ID;
                }
                else
                {
                    // The batched SELECT SCOPE_IDENTITY() returns the identity created by this
                    // INSERT in this scope, which ExecuteScalar below reads as the first column of
                    // the first row.
                    myCommand.CommandText = "INSERT INTO [OrganisationalUnit] (organisationalUnitName, foreColor, backColor, exchangeCalendar, minPresentUsers, maxAbsentUsers, parentOrganisationalUnitID, erstelltUserID, erstelltAm, geaendertUserID, geaendertAm) VALUES (@organisationalUnitName, @foreColor, @backColor, @exchangeCalendar, @minPresentUsers, @maxAbsentUsers, @parentOrganisationID, @ERSTELLT_USER_ID, @ERSTELLT_DATUM, @GEAENDERT_USER_ID, @GEAENDERT_DATUM);SELECT SCOPE_IDENTITY()";
                    myCommand.Parameters.Add("@parentOrganisationID", System.Data.SqlDbType.Int).Value = orgUnit.Parent.ID;
                }
                myCommand.Parameters.Add("@organisationalUnitName", System.Data.SqlDbType.NVarChar).Value = orgUnit.Name;
                // ToArgb packs alpha, red, green and blue into one signed int, e.g. opaque white
                // is -1; its decimal string is what goes into the Int-typed parameter.
                myCommand.Parameters.Add("@foreColor", System.Data.SqlDbType.Int).Value = orgUnit.ForeColor.ToArgb().ToString();
                myCommand.Parameters.Add("@backColor", System.Data.SqlDbType.Int).Value = orgUnit.BackColor.ToArgb().ToString();
                // A missing calendar is sent as DBNull.Value, because a parameter whose Value is
                // null counts as not supplied and the statement would fail.
                if (orgUnit.ExchangeCalendar != null)
                {
                    myCommand.Parameters.Add("@exchangeCalendar", System.Data.SqlDbType.NVarChar).Value = orgUnit.ExchangeCalendar;
                }
                else
                {
                    myCommand.Parameters.Add("@exchangeCalendar", System.Data.SqlDbType.NVarChar).Value = DBNull.Value;
                }
                myCommand.Parameters.Add("@minPresentUsers", System.Data.SqlDbType.Int).Value = orgUnit.MinPresentPersons;
                myCommand.Parameters.Add("@maxAbsentUsers", System.Data.SqlDbType.Int).Value = orgUnit.MaxAbsentPersons;
                // Update adds only the changed-by tracking values and insert adds both created and
                // changed ones; this branch must match the statement chosen above, since each
                // statement names exactly those parameters.
                if (orgUnit.ID != -1)
                {
                    BaseDB.AddTrackingDataUpdate(myCommand, null);
                }
                else
                {
                    BaseDB.AddTrackingDataInsert(myCommand, null);
                }
                myConnection.Open();
                // The update has no result set, so ExecuteNonQuery is enough and the caller's own
                // ID is returned.
                if (orgUnit.ID != -1)
                {
                    myCommand.ExecuteNonQuery();
                    return orgUnit.ID;
                }
                object myID = myCommand.ExecuteScalar();
                // SCOPE_IDENTITY yields a SQL numeric, which arrives as decimal; Convert.ToInt32
                // handles that where a plain (int) cast would throw. If it comes back NULL, 0 is
                // returned.
                if (myID != DBNull.Value)
                {
                    returnValue = Convert.ToInt32(myID);
                }
                return returnValue;
            }
            catch (Exception exception)
            {
                AppLogManager.Error(exception, 0);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbSetOrganisationalUnit", exception);
            }
            finally
            {
                myConnection.Close();
            }
        }

        public static EvroLor.Utils.AbsenceOrganisationalUnit GetAbteilung(int id)
        {
            // A null result passes through the cast; an object of another type throws
            // InvalidCastException.
            return (EvroLor.Utils.AbsenceOrganisationalUnit)SingletoneUM.Instance.am.GetOrganisationalUnitByID(id);
        }

        /// <summary>
        /// Reloads when the cached list is empty or fromCache is false, then returns the list held
        /// by the singleton itself, not a copy made here. Example: 5 units cached and fromCache
        /// true means no reload.
        /// </summary>
        public static EvroLor.UserManagement.OrganisationalUnitList GetAuthOrgUnits(bool fromCache = true)
        {
            if (SingletoneUM.Instance.am.AuthOrgUnits.Count == 0 || fromCache == false)
            {
                LoadAbteilungsBaum();
            }
            return SingletoneUM.Instance.am.AuthOrgUnits;
        }

        public static EvroLor.UserManagement.OrganisationalUnitList GetOrganisationalUnitListOfUser(EvroLor.Utils.AbsenceUser _loggedUser)
        {
            return SingletoneUM.Instance.am.GetOrganisationalUnitListOfUser(_loggedUser);
        }

        public static List<EvroLor.Utils.AbsenceUser> GetUserListOnlyInOrgUnitWithAlias(EvroLor.UserManagement.OrganisationalUnit orgUnit)
        {
            // Forwards with the fixed arguments 1 and 0.
            return SingletoneUM.Instance.am.GetUserListOnlyInOrgUnitWithAlias(orgUnit, 1, 0);
        }

        public static List<EvroLor.Utils.AbsenceUser> GetUserListOnlyInOrgUnit(EvroLor.UserManagement.OrganisationalUnit orgUnit)
        {
            return SingletoneUM.Instance.am.GetUserListOnlyInOrgUnit(orgUnit, 1, 0);
        }

        /// <summary>
        /// Refills the AuthOrgUnits list that GetAuthOrgUnits returns.
        /// </summary>
        public static void LoadAbteilungsBaum()
        {
            SingletoneUM.Instance.am.LoadAuthOrgUnits();
        }

        public static List<EvroLor.Utils.AbsenceUser> GetUserList(int appVisible = 1)
        {
            // appVisible defaults to 1 and is forwarded together with a fixed 0.
            return SingletoneUM.Instance.am.GetUserList(appVisible, 0);
        }

        public static List<EvroLor.Utils.AbsenceUser> GetUserListLight(EvroLor.UserManagement.OrganisationalUnit unit, int appVisible, bool showOwnOrgunit)
        {
            // The unit user type is fixed to "NORMAL"; only unit, appVisible and showOwnOrgunit
            // vary.
            return SingletoneUM.Instance.am.GetUserListLight(unit, appVisible, showOwnOrgunit, "NORMAL");
        }

        /// <summary>
        /// Converts the children of oUnit, depth first, into Abteilung objects, each carrying its
        /// parent's id and its own converted children; oUnit itself is not part of the result.
        /// Recursion stops at units with no OrganisationalUnits. Example: A with child B, where B
        /// has child C, gives [B(ParentId=parentId, Abteilungen=[C(ParentId=B.ID)])].
        /// </summary>
        private static List<Evrolor.Zeiterfassung.Data.Abteilung> GetAbteilungen(EvroLor.UserManagement.OrganisationalUnit oUnit, ulong parentId)
        {
            List<Evrolor.Zeiterfassung.Data.Abteilung> result = new List<Evrolor.Zeiterfassung.Data.Abteilung>();
            foreach (EvroLor.UserManagement.OrganisationalUnit unit in oUnit.OrganisationalUnits)
            {
                Evrolor.Zeiterfassung.Data.Abteilung unit2 = new Evrolor.Zeiterfassung.Data.Abteilung();
                unit2.ParentId = parentId;
                unit2.Bezeichnung = unit.Name;
                unit2.ID = unit.ID;
                // The child's id, cast to ulong, becomes the ParentId of every unit one level
                // down.
                List<Evrolor.Zeiterfassung.Data.Abteilung> sons = GetAbteilungen(unit, (ulong)unit2.ID);
                unit2.Abteilungen = sons;
                result.Add(unit2);
            }
            return result;
        }

        public static Evrolor.Zeiterfassung.Data.OrganisationalUnit GetZeiterfassungAbteilung(EvroLor.UserManagement.OrganisationalUnit ou)
        {
            return Evrolor.CommonDatabase.Core.AbsenceManagementConversions.ToZeiterfassungOrganisationalUnit(ou);
        }

        /// <summary>
        /// Returns one entry per OrganisationalUnit_has_User row of the given type, across all
        /// units. A user in several units appears several times, and no rows give an empty list,
        /// never null.
        /// </summary>
        public static List<UserLevelAssignmentBasic> GetUserIDListFromAllOrgUnits(EvroLor.UserManagement.UnitUserType userType = 0)
        {
            List<UserLevelAssignmentBasic> list = new List<UserLevelAssignmentBasic>();
            string unitUserType = "NORMAL";
            // Maps the enum to the text stored in unitUserTypeID; the default 0 and any value not
            // listed stay "NORMAL".
            switch (userType)
            {
                case EvroLor.UserManagement.UnitUserType.CONTROL:
                    unitUserType = "CONTROL";
                    break;
                case EvroLor.UserManagement.UnitUserType.ALIAS:
                    unitUserType = "ALIAS";
                    break;
                case EvroLor.UserManagement.UnitUserType.ONLY_PRIORITY:
                    unitUserType = "ONLY_PRIORITY";
                    break;
            }
            SqlCommand myCommand = new SqlCommand();
            myCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection myConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                myCommand.Connection = myConnection;
                myCommand.CommandText = "SELECT * FROM OrganisationalUnit_has_User WHERE unitUserTypeID = @UNIT_USER_TYPE";
                myCommand.Parameters.Add("@UNIT_USER_TYPE", System.Data.SqlDbType.VarChar).Value = unitUserType;
                myConnection.Open();
                SqlDataReader myReader = myCommand.ExecuteReader();
                if (myReader.HasRows)
                {
                    while (myReader.Read())
                    {
                        int orgID = (int)myReader["organisationalUnitID"];
                        // userID is read as a bigint (long) and then converted to ulong, the id
                        // type used throughout this class.
                        ulong userId = (ulong)((long)myReader["userID"]);
                        int priority = (int)myReader["priority"];
                        list.Add(new UserLevelAssignmentBasic(orgID, userId, priority));
                    }
                    return list;
                }
                return list;
            }
            catch (Exception exception)
            {
                AppLogManager.Error(exception, 0);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("GetUserIDListFromAllOrgUnits", exception);
            }
            finally
            {
                myConnection.Close();
            }
        }

        /// <summary>
        /// Keys each matching user to its priority for one unit, type and level. The level is sent
        /// as a TinyInt, so it has to fit 0–255.
        /// </summary>
        public static Dictionary<ulong, int> GetUserIDListFromOrgUnit(int OrgUnitId, int unitUserLevelID, EvroLor.UserManagement.UnitUserType userType = 0)
        {
            Dictionary<ulong, int> list = new Dictionary<ulong, int>();
            string unitUserType = "NORMAL";
            // Same enum-to-text mapping as in GetUserIDListFromAllOrgUnits; unlisted values fall
            // back to "NORMAL".
            switch (userType)
            {
                case EvroLor.UserManagement.UnitUserType.CONTROL:
                    unitUserType = "CONTROL";
                    break;
                case EvroLor.UserManagement.UnitUserType.ALIAS:
                    unitUserType = "ALIAS";
                    break;
                case EvroLor.UserManagement.UnitUserType.ONLY_PRIORITY:
                    unitUserType = "ONLY_PRIORITY";
                    break;
            }
            SqlCommand myCommand = new SqlCommand();
            myCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection myConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                myCommand.Connection = myConnection;
                myCommand.CommandText = SQL_SELECT_USER_ID_FROM_ORGUNIT;
                myCommand.Parameters.Add("@ORG_UNIT_ID", System.Data.SqlDbType.Int).Value = OrgUnitId;
                myCommand.Parameters.Add("@UNIT_USER_TYPE", System.Data.SqlDbType.VarChar).Value = unitUserType;
                myCommand.Parameters.Add("@UNIT_USER_LEVEL", System.Data.SqlDbType.TinyInt).Value = (byte)unitUserLevelID;
                myConnection.Open();
                SqlDataReader myReader = myCommand.ExecuteReader();
                if (myReader.HasRows)
                {
                    while (myReader.Read())
                    {
                        ulong userId = (ulong)((long)myReader["userID"]);
                        int priority = (int)myReader["priority"];
                        // Only the first row seen for a user is kept. Example: rows (7, priority
                        // 2) then (7, priority 5) give {7: 2}.
                        if (!list.ContainsKey(userId))
                        {
                            list.Add(userId, priority);
                        }
                    }
                    return list;
                }
                return list;
            }
            catch (Exception exception)
            {
                AppLogManager.Error(exception, 0);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbGetUserIDListFromOrgUnit", exception);
            }
            finally
            {
                myConnection.Close();
            }
        }

        /// <summary>
        /// Returns the parent id stored for the unit, or -1 when no such unit exists. A NULL parent
        /// column makes the cast throw, which is logged and wrapped.
        /// </summary>
        public static int GetParentOrganisationalUnitID(int OrgUnitId)
        {
            int returnValue = -1;
            SqlCommand myCommand = new SqlCommand();
            myCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection myConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                myCommand.Connection = myConnection;
                myCommand.CommandText = SQL_SELECT_PARENTORGUNIT_ID_FROM_ORGUNIT;
                myCommand.Parameters.Add("@organisationalUnitID", System.Data.SqlDbType.Int).Value = OrgUnitId;
                myConnection.Open();
                SqlDataReader myReader = myCommand.ExecuteReader();
                if (myReader.HasRows)
                {
                    while (myReader.Read())
                    {
                        returnValue = (int)myReader["parentOrganisationalUnitID"];
                        return returnValue;
                    }
                    return returnValue;
                }
                return returnValue;
            }
            catch (Exception exception)
            {
                AppLogManager.Error(exception, 0);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbGetParentOrganisationalUnitID", exception);
            }
            finally
            {
                myConnection.Close();
            }
        }

        public static EvroLor.Utils.ExtendedNotificationRuleList GetExtendedNotificationList(EvroLor.UserManagement.OrganisationalUnit organisationalUnit)
        {
            // Forwards with a fixed true as the second argument.
            return SingletoneUM.Instance.am.GetExtendedNotificationList(organisationalUnit, true);
        }

        public static EvroLor.Utils.ExtendedNotificationRuleList GetExtendedNotificationList_MitInheritance(EvroLor.UserManagement.OrganisationalUnit organisationalUnit)
        {
            return SingletoneUM.Instance.am.GetExtendedNotificationList_MitInheritance(organisationalUnit);
        }

        public static bool DeleteOrganisationalUnit(EvroLor.Utils.AbsenceOrganisationalUnit unit)
        {
            return SingletoneUM.Instance.am.DeleteOrganisationalUnit(unit);
        }

        /// <summary>
        /// Defaults to unit 0. Returns an empty string when no unit has the id; a NULL name makes
        /// the cast throw and end up wrapped.
        /// </summary>
        public static string GetOrganisationName(int OrgUnitId = 0)
        {
            string name = "";
            SqlCommand myCommand = new SqlCommand();
            myCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection myConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                myCommand.Connection = myConnection;
                myCommand.CommandText = SQL_SELECT_ORGUNIT_NAME;
                myCommand.Parameters.Add("@organisationalUnitID", System.Data.SqlDbType.Int).Value = OrgUnitId;
                myConnection.Open();
                SqlDataReader myReader = myCommand.ExecuteReader();
                if (myReader.HasRows)
                {
                    while (myReader.Read())
                    {
                        name = (string)myReader["organisationalUnitName"];
                        return name;
                    }
                    return name;
                }
                return name;
            }
            catch (Exception exception)
            {
                AppLogManager.Error(exception, 0);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbGetOrganisationName", exception);
            }
            finally
            {
                myConnection.Close();
            }
        }

        /// <summary>
        /// Returns null when no unit has that exact name. The query does not require names to be
        /// unique, so with duplicates the first row the server returns wins.
        /// </summary>
        public static int? GetOrganisationIDWithName(string orgUnitName)
        {
            int? orgUnitID = null;
            SqlCommand myCommand = new SqlCommand();
            myCommand.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection myConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                myCommand.Connection = myConnection;
                myCommand.CommandText = SQL_SELECT_ORGUNIT_IT_WITH_NAME;
                myCommand.Parameters.Add("@NAME", System.Data.SqlDbType.NVarChar).Value = orgUnitName;
                myConnection.Open();
                SqlDataReader myReader = myCommand.ExecuteReader();
                if (myReader.HasRows)
                {
                    while (myReader.Read())
                    {
                        // Assigning the int to the nullable local is what tells the caller a match
                        // was found.
                        orgUnitID = (int)myReader["organisationalUnitID"];
                        return orgUnitID;
                    }
                    return orgUnitID;
                }
                return orgUnitID;
            }
            catch (Exception exception)
            {
                AppLogManager.Error(exception, 0);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbGetOrganisationIDWithName", exception);
            }
            finally
            {
                myConnection.Close();
            }
        }

        /// <summary>
        /// This method and the rest below it pass their arguments unchanged to
        /// SingletoneUM.Instance.am and return its result as given.
        /// </summary>
        public static bool SetOrganisationName(string name)
        {
            return SingletoneUM.Instance.am.SetOrganisationName(name);
        }

        /// <summary>
        /// Reads the stored EXSID value of a unit; SetOrgUnitExStoreID below writes it.
        /// </summary>
        public static string GetOrgUnitExStoreID(EvroLor.UserManagement.OrganisationalUnit unit)
        {
            return SingletoneUM.Instance.am.GetOrgUnitExStoreID(unit);
        }

        public static bool SetOrgUnitExStoreID(EvroLor.UserManagement.OrganisationalUnit unit, string EXSID)
        {
            return SingletoneUM.Instance.am.SetOrgUnitExStoreID(unit, EXSID);
        }

        public static bool DeleteUserFromOrganisationalUnit(EvroLor.UserManagement.User user, EvroLor.UserManagement.OrganisationalUnit unit)
        {
            return SingletoneUM.Instance.am.DeleteUserFromOrganisationalUnit(user, unit);
        }

        /// <summary>
        /// level and allowed are passed through as given; nothing here checks their range.
        /// </summary>
        public static bool SetOrgUnitAuthorisation(EvroLor.UserManagement.OrganisationalUnit unit, EvroLor.UserManagement.Authorisation auth, int level, bool allowed)
        {
            return SingletoneUM.Instance.am.SetOrgUnitAuthorisation(unit, auth, level, allowed);
        }

        public static bool SetExtendedNotification(EvroLor.UserManagement.User user, EvroLor.UserManagement.OrganisationalUnit unit, EvroLor.Utils.CalendarEntryType calType, string change, bool sendMail)
        {
            return SingletoneUM.Instance.am.SetExtendedNotification(user, unit, calType, change, sendMail);
        }
    }
}
