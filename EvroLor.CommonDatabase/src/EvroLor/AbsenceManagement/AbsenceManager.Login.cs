using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Security.Principal;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;

namespace EvroLor.AbsenceManagement
{
    /// <summary>
    /// Log in by password or Windows account. Passwords and SIDs are stored encrypted (Cryptor);
    /// user 0 is the administrator, who logs in with the admin password (empty at first).
    /// </summary>
    public partial class AbsenceManager
    {
        private const string SQL_SELECT_PASSWORD = "SELECT loginPassword FROM [User] WHERE userID = @USER_ID";
        private const string SQL_UPDATE_PASSWORD = "UPDATE [User] SET loginPassword = @PASSWORD WHERE userID = @USER_ID";
        private const string SQL_SELECT_USER_ID_BY_LOGIN = "SELECT userID FROM [User] WHERE loginName = @LOGIN_NAME AND visible = 1 ORDER BY userID";
        private const string SQL_SELECT_NTSIDS = "SELECT userID, ntsid FROM [User] WHERE ntsid IS NOT NULL AND visible = 1 ORDER BY userID";

        /// <summary>
        /// Checks the password of a user and makes the user the logged-in one. useEncryptedPassword
        /// compares with the decrypted stored password, otherwise with the stored text as it is.
        /// checkOnly leaves the logged-in user as it was; allowDeleted also lets a deleted user in.
        /// errorMessage gets the text key of the failure.
        /// </summary>
        public bool AuthenticateUser(ulong userId, string password, ref string errorMessage, bool useEncryptedPassword, bool checkOnly, bool allowDeleted)
        {
            AbsenceUser user = GetUser(userId, false, false, false, false, true);
            if (user == null || (!user.Visible && !allowDeleted))
            {
                errorMessage = "MsgLoginFailUser";
                return false;
            }
            string stored = ReadStoredPassword(userId, useEncryptedPassword) ?? "";
            if (stored != (password ?? ""))
            {
                errorMessage = "MsgLoginFailPassword";
                AppLogManager.Info("Anmeldung fehlgeschlagen (falsches Passwort), Benutzer " + userId, LogAppModul.CommonDatabase);
                return false;
            }
            if (!checkOnly)
            {
                SetLoggedUser(user);
            }
            return true;
        }

        /// <summary>
        /// Logs in the user whose stored Windows SID is that of the identity.
        /// </summary>
        public bool AuthenticateUserOverWinID(WindowsIdentity identity, ref string errorMessage, bool checkOnly)
        {
            if (identity == null || identity.User == null)
            {
                errorMessage = "MsgLoginFailUser";
                return false;
            }
            return AuthenticateUserOverWinID(identity.User, ref errorMessage, checkOnly);
        }

        public bool AuthenticateUserOverWinID(SecurityIdentifier sid, ref string errorMessage, bool checkOnly)
        {
            ulong? userId = FindUserIdBySid(sid.Value);
            AbsenceUser user = userId.HasValue ? GetUser(userId.Value, false, false, false, false, true) : null;
            if (user == null)
            {
                errorMessage = "MsgLoginFailUser";
                AppLogManager.Info("Anmeldung fehlgeschlagen, unbekannte SID " + sid.Value, LogAppModul.CommonDatabase);
                return false;
            }
            if (!checkOnly)
            {
                SetLoggedUser(user);
            }
            return true;
        }

        /// <summary>
        /// The ID of the (not deleted) user with that login name, null when there is none.
        /// </summary>
        public ulong? GetUserIDByLoginName(string loginName)
        {
            object id = ExecuteScalar(SQL_SELECT_USER_ID_BY_LOGIN, Param("@LOGIN_NAME", SqlDbType.NVarChar, loginName));
            return id == null ? (ulong?)null : (ulong)Convert.ToInt64(id);
        }

        /// <summary>
        /// The password of a user in clear text ("" when none is set), null for an unknown user.
        /// </summary>
        public string GetUserPassword(ulong userId)
        {
            return ReadStoredPassword(userId, true);
        }

        public string GetUserPassword(User user)
        {
            return GetUserPassword(user.ID);
        }

        /// <summary>
        /// The password of the administrator (user 0).
        /// </summary>
        public string GetAdminPassword()
        {
            return GetUserPassword(0) ?? "";
        }

        public void SetAdminPassword(string password)
        {
            SaveUserPassword(0, password);
        }

        private void SetLoggedUser(AbsenceUser user)
        {
            user.Authenticated = true;
            LoggedUser = user;
            LoadAuthOrgUnits();
        }

        /// <summary>
        /// The stored password, decrypted when asked; "" for none, null for an unknown user.
        /// </summary>
        private string ReadStoredPassword(ulong userId, bool decrypt)
        {
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(SQL_SELECT_PASSWORD, connection);
                command.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                if (!reader.Read())
                {
                    return null;
                }
                string stored = reader["loginPassword"] as string ?? "";
                return decrypt ? new Cryptor().Decrypt(stored) : stored;
            }
            finally
            {
                connection.Close();
            }
        }

        private void SaveUserPassword(ulong userId, string password)
        {
            ExecuteNonQuery(SQL_UPDATE_PASSWORD,
                Param("@USER_ID", SqlDbType.BigInt, (long)userId),
                Param("@PASSWORD", SqlDbType.NVarChar, new Cryptor().Encrypt(password ?? "")));
        }

        /// <summary>
        /// The user whose stored (encrypted) SID is the given one. Each SID is encrypted with its
        /// own IV, so the stored values are decrypted one by one.
        /// </summary>
        private ulong? FindUserIdBySid(string sid)
        {
            List<KeyValuePair<ulong, string>> sids = new List<KeyValuePair<ulong, string>>();
            SqlConnection connection = GetConnection();
            try
            {
                SqlCommand command = NewCommand(SQL_SELECT_NTSIDS, connection);
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    sids.Add(new KeyValuePair<ulong, string>((ulong)(long)reader["userID"], (string)reader["ntsid"]));
                }
            }
            finally
            {
                connection.Close();
            }
            Cryptor cryptor = new Cryptor();
            foreach (KeyValuePair<ulong, string> entry in sids)
            {
                if (string.Equals(cryptor.Decrypt(entry.Value), sid, StringComparison.OrdinalIgnoreCase))
                {
                    return entry.Key;
                }
            }
            return null;
        }
    }
}
