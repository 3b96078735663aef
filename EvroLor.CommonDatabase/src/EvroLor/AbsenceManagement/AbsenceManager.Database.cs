using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;

namespace EvroLor.AbsenceManagement
{
    /// <summary>
    /// The database itself: its schema version and update, the tables and columns it has, the
    /// global parameters, user settings and the log.
    /// </summary>
    public partial class AbsenceManager
    {
        /// <summary>
        /// Version of the schema this program works with; the scripts of a new database create it.
        /// </summary>
        internal const int PROGRAM_DB_VERSION = 1;

        private const string DB_VERSION_PARAMETER = "DB_VERSION";

        private const string SQL_TABLE_EXISTS = "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @TABLE";
        private const string SQL_COLUMN_EXISTS = "SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @TABLE AND COLUMN_NAME = @COLUMN";
        private const string SQL_GET_GLOBAL_PARAMETER = "EXEC GetGlobalParameter @NAME";
        private const string SQL_UPDATE_GLOBAL_PARAMETER = "UPDATE GlobalParameter SET [value] = @VALUE WHERE [name] = @NAME";
        private const string SQL_INSERT_GLOBAL_PARAMETER = "INSERT INTO GlobalParameter ([name], [value]) VALUES (@NAME, @VALUE)";
        private const string SQL_SELECT_USER_SETTING = "SELECT [value] FROM UserSetting WHERE userID = @USER_ID AND setting = @SETTING";
        private const string SQL_UPDATE_USER_SETTING = "UPDATE UserSetting SET [value] = @VALUE WHERE userID = @USER_ID AND setting = @SETTING";
        private const string SQL_INSERT_USER_SETTING = "INSERT INTO UserSetting (userID, setting, [value]) VALUES (@USER_ID, @SETTING, @VALUE)";
        private const string SQL_INSERT_LOG = "INSERT INTO TimeLog (content, kategorieID, kontextTypID, kontextID, erstelltUserID, erstelltAm) VALUES (@CONTENT, @KATEGORIE, @KONTEXT_TYP, @KONTEXT_ID, @USER_ID, @DATUM)";

        private readonly Dictionary<string, string> globalParameterCache = new Dictionary<string, string>();

        /// <summary>
        /// The action messages of the last actions (what was done, whom it informed), newest last.
        /// </summary>
        private readonly List<ActionMessageEX> actionMessageList = new List<ActionMessageEX>();

        /// <summary>
        /// True when the database is newer than this program knows, so the program must not work
        /// on it (set by UpdateDatabase).
        /// </summary>
        public bool IsNeedShutdownApplication { get; private set; }

        /// <summary>
        /// The schema version stored in the database (global parameter DB_VERSION), 0 when none
        /// is stored.
        /// </summary>
        public int CheckDBVersion(bool withCache)
        {
            int version;
            if (!int.TryParse(GetGlobalParameter(DB_VERSION_PARAMETER, withCache), out version))
            {
                version = 0;
            }
            return version;
        }

        public bool SetDBVersion(int version)
        {
            return SetGlobalParameter(DB_VERSION_PARAMETER, version.ToString());
        }

        /// <summary>
        /// Brings the database to the schema version of the program. A database newer than the
        /// program is left alone and IsNeedShutdownApplication is set. dbUpdate is the update run
        /// of the command line (DBUPDATE): it also writes the version when it is already current.
        /// </summary>
        public void UpdateDatabase(bool dbUpdate)
        {
            IsNeedShutdownApplication = false;
            int version = CheckDBVersion(false);
            if (version > PROGRAM_DB_VERSION)
            {
                AppLogManager.Important("Die Datenbank hat die Version " + version + ", das Programm kennt nur " + PROGRAM_DB_VERSION, LogAppModul.CommonDatabase);
                IsNeedShutdownApplication = true;
                return;
            }
            if (version < PROGRAM_DB_VERSION || dbUpdate)
            {
                AppLogManager.Info("Datenbank-Update von Version " + version + " auf " + PROGRAM_DB_VERSION, LogAppModul.CommonDatabase);
                SetDBVersion(PROGRAM_DB_VERSION);
            }
        }

        public bool DatabaseTableExists(string table)
        {
            object count = ExecuteScalar(SQL_TABLE_EXISTS, Param("@TABLE", SqlDbType.NVarChar, table));
            return count != null && Convert.ToInt32(count) > 0;
        }

        public bool DatabaseColumnExists(string table, string column)
        {
            object count = ExecuteScalar(SQL_COLUMN_EXISTS, Param("@TABLE", SqlDbType.NVarChar, table), Param("@COLUMN", SqlDbType.NVarChar, column));
            return count != null && Convert.ToInt32(count) > 0;
        }

        /// <summary>
        /// The value of a global parameter through the procedure GetGlobalParameter, null when the
        /// database has none of that name. withCache takes a value this manager read before.
        /// </summary>
        public string GetGlobalParameter(string name, bool withCache)
        {
            string value;
            lock (globalParameterCache)
            {
                if (withCache && globalParameterCache.TryGetValue(name, out value))
                {
                    return value;
                }
            }
            object result = ExecuteScalar(SQL_GET_GLOBAL_PARAMETER, Param("@NAME", SqlDbType.NVarChar, name));
            value = result == null ? null : result.ToString();
            lock (globalParameterCache)
            {
                globalParameterCache[name] = value;
            }
            return value;
        }

        /// <summary>
        /// Stores a global parameter (creates it when missing). False when the write fails.
        /// </summary>
        public bool SetGlobalParameter(string name, string value)
        {
            try
            {
                SqlParameter[] parameters = { Param("@NAME", SqlDbType.NVarChar, name), Param("@VALUE", SqlDbType.NVarChar, value) };
                if (ExecuteNonQuery(SQL_UPDATE_GLOBAL_PARAMETER, parameters) == 0)
                {
                    ExecuteNonQuery(SQL_INSERT_GLOBAL_PARAMETER, Param("@NAME", SqlDbType.NVarChar, name), Param("@VALUE", SqlDbType.NVarChar, value));
                }
                lock (globalParameterCache)
                {
                    globalParameterCache[name] = value;
                }
                // The process-wide cache must not keep the old value.
                GlobalParameterManager.Refresh();
                return true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, "SetGlobalParameter " + name, LogAppModul.CommonDatabase);
                return false;
            }
        }

        /// <summary>
        /// The value of one setting of a user, null when the user has none of that name.
        /// </summary>
        public string GetUserSettings(ulong userId, string setting)
        {
            object result = ExecuteScalar(SQL_SELECT_USER_SETTING, Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@SETTING", SqlDbType.NVarChar, setting));
            return result == null ? null : result.ToString();
        }

        public void SetUserSettings(ulong userId, string setting, string value)
        {
            if (ExecuteNonQuery(SQL_UPDATE_USER_SETTING, Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@SETTING", SqlDbType.NVarChar, setting), Param("@VALUE", SqlDbType.NVarChar, value)) == 0)
            {
                ExecuteNonQuery(SQL_INSERT_USER_SETTING, Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@SETTING", SqlDbType.NVarChar, setting), Param("@VALUE", SqlDbType.NVarChar, value));
            }
        }

        /// <summary>
        /// Writes an entry of the program log (TimeLog) for the logged-in user.
        /// </summary>
        public void AddLog(string text, ulong kontextId, LogKontextTyp kontextTyp, LogKategorie kategorie)
        {
            ExecuteNonQuery(SQL_INSERT_LOG,
                Param("@CONTENT", SqlDbType.NVarChar, text ?? ""),
                Param("@KATEGORIE", SqlDbType.Int, (int)kategorie),
                Param("@KONTEXT_TYP", SqlDbType.BigInt, (long)kontextTyp),
                Param("@KONTEXT_ID", SqlDbType.BigInt, (long)kontextId),
                Param("@USER_ID", SqlDbType.BigInt, (long)LoggedUser.ID),
                Param("@DATUM", SqlDbType.DateTime, DateTime.Now));
        }

        public void InsertActionInfo(ActionMessageEX action)
        {
            lock (actionMessageList)
            {
                actionMessageList.Add(action);
            }
        }

        /// <summary>
        /// The action messages collected since the list was last cleared.
        /// </summary>
        public List<ActionMessageEX> GetLastActionInfo()
        {
            lock (actionMessageList)
            {
                return new List<ActionMessageEX>(actionMessageList);
            }
        }
    }
}
