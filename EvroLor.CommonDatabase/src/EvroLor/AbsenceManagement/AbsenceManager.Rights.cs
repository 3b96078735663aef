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
    /// Rights: those the program knows, those granted to or withheld from a user and those a
    /// unit gives its members (level 0), assistants (1) or leaders (2). A user has the rights of
    /// its unit for its level (with the global parameter PERMISSION_INHERITANCE = "1" also those
    /// of the units above) and its own; a right withheld from the user wins.
    /// </summary>
    public partial class AbsenceManager
    {
        private const string PERMISSION_INHERITANCE = "PERMISSION_INHERITANCE";

        private const string SQL_SELECT_RIGHTS = "SELECT * FROM Authorisation ORDER BY authorisationID";
        private const string SQL_SELECT_USER_RIGHTS = "SELECT authorisationID, allowed FROM User_Has_Authorisation WHERE userID = @USER_ID";
        private const string SQL_UPDATE_USER_RIGHT = "UPDATE User_Has_Authorisation SET allowed = @ALLOWED WHERE userID = @USER_ID AND authorisationID = @RIGHT_ID";
        private const string SQL_INSERT_USER_RIGHT = "INSERT INTO User_Has_Authorisation (userID, authorisationID, allowed) VALUES (@USER_ID, @RIGHT_ID, @ALLOWED)";
        private const string SQL_SELECT_UNIT_RIGHTS = "SELECT authorisationID, allowed FROM OrganisationalUnit_Has_Authorisation WHERE organisationalUnitID = @UNIT_ID AND unitUserLevelID = @LEVEL";
        private const string SQL_UPDATE_UNIT_RIGHT = "UPDATE OrganisationalUnit_Has_Authorisation SET allowed = @ALLOWED WHERE organisationalUnitID = @UNIT_ID AND unitUserLevelID = @LEVEL AND authorisationID = @RIGHT_ID";
        private const string SQL_INSERT_UNIT_RIGHT = "INSERT INTO OrganisationalUnit_Has_Authorisation (organisationalUnitID, unitUserLevelID, authorisationID, allowed) VALUES (@UNIT_ID, @LEVEL, @RIGHT_ID, @ALLOWED)";

        /// <summary>
        /// All rights the program knows, none of them granted.
        /// </summary>
        public AuthorisationList GetRightsList()
        {
            AuthorisationList rights = new AuthorisationList();
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(SQL_SELECT_RIGHTS, connection);
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    string id = ((string)reader["authorisationID"]).Trim();
                    rights.Add(new Authorisation { ID = id, Description = reader["description"] as string ?? id, Allowed = false });
                }
            }
            finally
            {
                connection.Close();
            }
            return rights;
        }

        /// <summary>
        /// The rights the user has (see the class).
        /// </summary>
        public AuthorisationList GetUserAuthorisation(User user)
        {
            AbsenceUser absenceUser = user as AbsenceUser ?? GetUser(user.ID, false, false, false, false, true, 1);
            if (absenceUser != null && absenceUser.OrgUnit == null)
            {
                SetHomeUnit(absenceUser, ReadMemberships(user.ID), LoadUnitIndex());
            }
            return ReadEffectiveAuthorisations(absenceUser ?? new AbsenceUser { ID = user.ID });
        }

        /// <summary>
        /// Grants (allowed) or withholds a right for the user.
        /// </summary>
        public bool SetUserAuthorisation(ulong userId, Authorisation right, bool allowed)
        {
            SqlParameter[] keys = { Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@RIGHT_ID", SqlDbType.VarChar, right.ID), Param("@ALLOWED", SqlDbType.Bit, allowed) };
            if (ExecuteNonQuery(SQL_UPDATE_USER_RIGHT, keys) == 0)
            {
                ExecuteNonQuery(SQL_INSERT_USER_RIGHT, keys);
            }
            AbsenceUserManagerStatic.RemoveItem(userId);
            if (LoggedUser.ID == userId)
            {
                LoggedUser.Authorisations = ReadEffectiveAuthorisations(LoggedUser);
            }
            return true;
        }

        /// <summary>
        /// The rights the unit gives its users of the level; inheritance adds those of the units
        /// above; withWithheld also returns the rights stored as withheld (Allowed false).
        /// </summary>
        public AuthorisationList GetOrgUnitAuthorisation(OrganisationalUnit unit, int level, bool inheritance, bool withWithheld)
        {
            AuthorisationList rights = new AuthorisationList();
            if (unit == null)
            {
                return rights;
            }
            OrganisationalUnit current = inheritance ? GetOrganisationalUnitByID(unit.ID) : unit;
            for (; current != null; current = inheritance ? current.Parent : null)
            {
                foreach (Authorisation right in ReadRights(SQL_SELECT_UNIT_RIGHTS, Param("@UNIT_ID", SqlDbType.Int, current.ID), Param("@LEVEL", SqlDbType.TinyInt, (byte)level)))
                {
                    // The unit nearest to the given one decides.
                    if ((right.Allowed || withWithheld) && !rights.Any(r => r.ID == right.ID))
                    {
                        rights.Add(right);
                    }
                }
            }
            return rights;
        }

        /// <summary>
        /// Grants (allowed) or withholds a right for the users of the level in the unit.
        /// </summary>
        public bool SetOrgUnitAuthorisation(OrganisationalUnit unit, Authorisation right, int level, bool allowed)
        {
            SqlParameter[] keys =
            {
                Param("@UNIT_ID", SqlDbType.Int, unit.ID), Param("@LEVEL", SqlDbType.TinyInt, (byte)level),
                Param("@RIGHT_ID", SqlDbType.VarChar, right.ID), Param("@ALLOWED", SqlDbType.Bit, allowed)
            };
            if (ExecuteNonQuery(SQL_UPDATE_UNIT_RIGHT, keys) == 0)
            {
                ExecuteNonQuery(SQL_INSERT_UNIT_RIGHT, keys);
            }
            AbsenceUserManagerStatic.Refresh();
            return true;
        }

        /// <summary>
        /// The rights the user has: those of its unit for level 0 and for its own level, then its
        /// own grants; its own withheld rights are removed.
        /// </summary>
        private AuthorisationList ReadEffectiveAuthorisations(AbsenceUser user)
        {
            AuthorisationList rights = new AuthorisationList();
            if (user.ID == 0)
            {
                // The administrator has every right (RechteDB.HatRecht answers true for user 0).
                rights.AddRange(GetRightsList());
                rights.ForEach(r => r.Allowed = true);
                return rights;
            }
            if (user.OrgUnit != null)
            {
                bool inheritance = GetGlobalParameter(PERMISSION_INHERITANCE, true) == "1";
                rights.AddRange(GetOrgUnitAuthorisation(user.OrgUnit, 0, inheritance, false));
                if (user.OrgUnitLevel > 0)
                {
                    rights.AddRange(GetOrgUnitAuthorisation(user.OrgUnit, user.OrgUnitLevel, inheritance, false).Where(r => !rights.Any(x => x.ID == r.ID)));
                }
            }
            foreach (Authorisation own in ReadRights(SQL_SELECT_USER_RIGHTS, Param("@USER_ID", SqlDbType.BigInt, (long)user.ID)))
            {
                rights.RemoveAll(r => r.ID == own.ID);
                if (own.Allowed)
                {
                    rights.Add(own);
                }
            }
            return rights;
        }

        private List<Authorisation> ReadRights(string sql, params SqlParameter[] parameters)
        {
            List<Authorisation> rights = new List<Authorisation>();
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(sql, connection);
                command.Parameters.AddRange(parameters);
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    string id = ((string)reader["authorisationID"]).Trim();
                    rights.Add(new Authorisation { ID = id, Description = id, Allowed = (bool)reader["allowed"] });
                }
                command.Parameters.Clear();
            }
            finally
            {
                connection.Close();
            }
            return rights;
        }
    }
}
