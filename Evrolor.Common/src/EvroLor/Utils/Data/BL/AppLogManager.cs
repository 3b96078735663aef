using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using EvroLor.Utils.Data.DAL;

namespace EvroLor.Utils.Data.BL
{
    /// <summary>
    /// The application log. Every entry goes to the log file of the program and, once
    /// Contect.ConnectionString is set, to the table AppLog of the database. Logging never throws
    /// into the caller: a failing write is noted in the file and otherwise ignored.
    /// </summary>
    public static class AppLogManager
    {
        private const string SQL_INSERT_LOG = "INSERT INTO AppLog (logTime, errorTyp, appModul, syncServiceId, kontextTyp, jobId, message, details, skipCheck, userId, userName, hostName) "
            + "VALUES (@LOG_TIME, @ERROR_TYP, @APP_MODUL, @SYNC_SERVICE_ID, @KONTEXT_TYP, @JOB_ID, @MESSAGE, @DETAILS, @SKIP_CHECK, @USER_ID, @USER_NAME, @HOST_NAME)";

        private const string SQL_SELECT_LOGS_SINCE = "SELECT * FROM AppLog WHERE logTime >= @START_TIME ORDER BY logId";

        private const string SQL_SELECT_LOGS_OF_JOB = "SELECT * FROM AppLog WHERE jobId = @JOB_ID ORDER BY logId";

        private static readonly object fileLock = new object();

        private static string userName = "";

        /// <summary>
        /// The log file: &lt;local application data&gt;/EvroLor/Logs/&lt;program&gt;.log.
        /// </summary>
        public static readonly string LogFilePath = GetLogFilePath();

        /// <summary>
        /// Time of the last entry written. Callers measure durations against it.
        /// </summary>
        public static DateTime timeSTamp { get; private set; } = DateTime.Now;

        /// <summary>
        /// Number of calls of MitarbeiterService.GetMitarbeiter, summed by the caller.
        /// </summary>
        public static int GetMitarbeiterCount { get; set; }

        /// <summary>
        /// Time spent in MitarbeiterService.GetMitarbeiter, summed by the caller.
        /// </summary>
        public static TimeSpan GetMitarbeiterTime { get; set; }

        /// <summary>
        /// The user recorded with each entry.
        /// </summary>
        public static ulong LoggedId { get; set; }

        public static string UserName
        {
            get { return userName; }
            set { userName = value ?? ""; }
        }

        /// <summary>
        /// Back to the state before any login: entries are written without a user.
        /// </summary>
        public static void ResetToLogOut()
        {
            LoggedId = 0;
            UserName = "";
        }

        public static void Error(Exception ex)
        {
            Error(ex, null, LogAppModul.Undefined);
        }

        public static void Error(Exception ex, LogAppModul appModul)
        {
            Error(ex, null, appModul);
        }

        public static void Error(Exception ex, string message)
        {
            Error(ex, message, LogAppModul.Undefined);
        }

        public static void Error(Exception ex, string message, LogAppModul appModul)
        {
            string text = ex == null ? message : (string.IsNullOrEmpty(message) ? ex.Message : message + ": " + ex.Message);
            Write(LogErrorTyp.Error, appModul, 0, 0, text, ex?.ToString(), 0, false);
        }

        public static void Error(string message)
        {
            Error(null, message, LogAppModul.Undefined);
        }

        public static void Info(string message)
        {
            Info(message, LogAppModul.Undefined);
        }

        public static void Info(string message, LogAppModul appModul)
        {
            Write(LogErrorTyp.Info, appModul, 0, 0, message, null, 0, false);
        }

        public static void Important(string message)
        {
            Important(message, LogAppModul.Undefined);
        }

        public static void Important(string message, LogAppModul appModul)
        {
            Write(LogErrorTyp.ImortantInfo, appModul, 0, 0, message, null, 0, false);
        }

        public static void Debug(string message)
        {
            Write(LogErrorTyp.Debug, LogAppModul.Undefined, 0, 0, message, null, 0, false);
        }

        public static bool Extended(string message)
        {
            return Extended(message, LogAppModul.Undefined);
        }

        /// <summary>
        /// Writes the message only while extended logging is switched on (global parameter
        /// EXTENDED_LOG = "1"). Returns whether it was written.
        /// </summary>
        public static bool Extended(string message, LogAppModul appModul)
        {
            try
            {
                GlobalParameter parameter = GlobalParameterManager.GetItem("EXTENDED_LOG", true);
                if (parameter == null || parameter.value != "1")
                {
                    return false;
                }
                Write(LogErrorTyp.ExtenedInfo, appModul, 0, 0, message, null, 0, false);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// An entry of the sync service: syncServiceId is the service writing it, kontextTyp what
        /// it is about (a SyncServiceJobs value, or 100 for the service), jobId the job whose log it
        /// belongs to (SyncServiceJob.JobIdForLog). skipCheck marks entries of a run started on
        /// request rather than by its schedule.
        /// </summary>
        public static void AddLog(LogErrorTyp errorTyp, LogAppModul appModul, ulong syncServiceId, int kontextTyp, string message, string details = "", int jobId = 0, bool skipCheck = false)
        {
            Write(errorTyp, appModul, syncServiceId, kontextTyp, message, details, jobId, skipCheck);
        }

        public static void AddLog(LogErrorTyp errorTyp, LogAppModul appModul, int syncServiceId, int kontextTyp, string message, string details = "", int jobId = 0, bool skipCheck = false)
        {
            Write(errorTyp, appModul, syncServiceId < 0 ? 0 : (ulong)syncServiceId, kontextTyp, message, details, jobId, skipCheck);
        }

        /// <summary>
        /// The entries written since startTime, oldest first, of the kinds asked for: errors
        /// (warnings, errors, exceptions), information (everything below a warning except the
        /// important entries) and important entries.
        /// </summary>
        public static List<LogData> GetLogs(DateTimeOffset startTime, bool errorShow, bool infoShow, bool important)
        {
            List<LogData> logs = new List<LogData>();
            foreach (LogData log in Read(SQL_SELECT_LOGS_SINCE, "@START_TIME", SqlDbType.DateTimeOffset, startTime))
            {
                if (IsError(log.ErrorTyp) ? errorShow : (log.ErrorTyp == LogErrorTyp.ImortantInfo ? important : infoShow))
                {
                    logs.Add(log);
                }
            }
            return logs;
        }

        /// <summary>
        /// All entries of one job, oldest first.
        /// </summary>
        public static List<LogData> GetLogsFromJob(int jobId)
        {
            return Read(SQL_SELECT_LOGS_OF_JOB, "@JOB_ID", SqlDbType.Int, jobId);
        }

        /// <summary>
        /// Number of entries written by the sync service (modules Service, SERVICE, SyncService,
        /// SyncServiceCmd). -1 when the database cannot be read.
        /// </summary>
        public static int GetCountSyncServiceLogs()
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(Contect.ConnectionString))
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT COUNT(*) FROM AppLog WHERE appModul IN (@M1, @M2, @M3, @M4)";
                    command.Parameters.Add("@M1", SqlDbType.Int).Value = (int)LogAppModul.Service;
                    command.Parameters.Add("@M2", SqlDbType.Int).Value = (int)LogAppModul.SERVICE;
                    command.Parameters.Add("@M3", SqlDbType.Int).Value = (int)LogAppModul.SyncService;
                    command.Parameters.Add("@M4", SqlDbType.Int).Value = (int)LogAppModul.SyncServiceCmd;
                    connection.Open();
                    return Convert.ToInt32(command.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                WriteFile(LogErrorTyp.Error, LogAppModul.Undefined, "GetCountSyncServiceLogs: " + ex.Message, null);
                return -1;
            }
        }

        /// <summary>
        /// Number of all entries; -1 when the database cannot be read.
        /// </summary>
        public static int GetCountAllLogs()
        {
            return Count("SELECT COUNT(*) FROM AppLog", null);
        }

        /// <summary>
        /// Number of entries older than the given number of days; -1 when the database cannot be
        /// read.
        /// </summary>
        public static int GetCountOlderThan(int days)
        {
            return Count("SELECT COUNT(*) FROM AppLog WHERE logTime < @BEFORE", DateTimeOffset.Now.AddDays(-days));
        }

        /// <summary>
        /// Deletes the entries older than the given number of days.
        /// </summary>
        public static void DeleteLogsOlderThan(int days)
        {
            Execute("DELETE FROM AppLog WHERE logTime < @BEFORE", DateTimeOffset.Now.AddDays(-days));
        }

        /// <summary>
        /// Opens the local log file with the program Windows associates with it.
        /// </summary>
        public static void ShowLogFile()
        {
            if (File.Exists(LogFilePath))
            {
                FileUtil.DefaultLaunch(LogFilePath);
            }
        }

        /// <summary>
        /// Days of log entries the program keeps when an administrator logs in.
        /// </summary>
        public const int SuiteLogDays = 30;

        /// <summary>
        /// Run by the program when an administrator logs in: deletes the entries older than
        /// SuiteLogDays.
        /// </summary>
        public static void DeleteLogsWithSuite()
        {
            DeleteLogsOlderThan(SuiteLogDays);
        }

        /// <summary>
        /// Deletes every entry.
        /// </summary>
        public static void DeleteLogsFull()
        {
            Execute("DELETE FROM AppLog", null);
        }

        /// <summary>
        /// Shrinks the transaction log file of the database after entries were deleted, so that
        /// the space they took is given back.
        /// </summary>
        public static void ShringLogFile()
        {
            Execute("DECLARE @logFileId int; SELECT @logFileId = file_id FROM sys.database_files WHERE type = 1; DBCC SHRINKFILE (@logFileId)", null);
        }

        private static int Count(string sql, DateTimeOffset? before)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(Contect.ConnectionString))
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    if (before.HasValue)
                        command.Parameters.Add("@BEFORE", SqlDbType.DateTimeOffset).Value = before.Value;
                    connection.Open();
                    return Convert.ToInt32(command.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                WriteFile(LogErrorTyp.Error, LogAppModul.Undefined, "Counting the log failed: " + ex.Message, null);
                return -1;
            }
        }

        private static void Execute(string sql, DateTimeOffset? before)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(Contect.ConnectionString))
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    if (before.HasValue)
                        command.Parameters.Add("@BEFORE", SqlDbType.DateTimeOffset).Value = before.Value;
                    connection.Open();
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                WriteFile(LogErrorTyp.Error, LogAppModul.Undefined, "Deleting from the log failed: " + ex.Message, null);
            }
        }

        private static bool IsError(LogErrorTyp errorTyp)
        {
            switch (errorTyp)
            {
                case LogErrorTyp.Warning:
                case LogErrorTyp.Warring:
                case LogErrorTyp.WarningsAndErrors:
                case LogErrorTyp.DataMissingOrIncomplete:
                case LogErrorTyp.Err:
                case LogErrorTyp.Error:
                case LogErrorTyp.error:
                case LogErrorTyp.Exception:
                case LogErrorTyp.ExceptionOccured:
                case LogErrorTyp.Fatal:
                    return true;
                default:
                    return false;
            }
        }

        private static List<LogData> Read(string sql, string parameterName, SqlDbType parameterType, object parameterValue)
        {
            List<LogData> logs = new List<LogData>();
            try
            {
                using (SqlConnection connection = new SqlConnection(Contect.ConnectionString))
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.Parameters.Add(parameterName, parameterType).Value = parameterValue;
                    connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            logs.Add(new LogData
                            {
                                LogdId = Convert.ToInt64(reader["logId"]),
                                LogTime = reader["logTime"].ToDateTimeOffsetOrDefault(),
                                ErrorTyp = (LogErrorTyp)reader["errorTyp"].ToIntOrDefault(),
                                AppModul = (LogAppModul)reader["appModul"].ToIntOrDefault(),
                                SyncServiceId = reader["syncServiceId"].ToULongOrDefault(),
                                KontextTyp = reader["kontextTyp"].ToIntOrDefault(),
                                JobId = reader["jobId"].ToIntOrDefault(),
                                Message = reader["message"].ToStringOrNull(),
                                Details = reader["details"].ToStringOrNull(),
                                SkipCheck = reader["skipCheck"].ToBoolOrDefault(),
                                UserId = reader["userId"].ToULongOrDefault(),
                                UserName = reader["userName"].ToStringOrNull(),
                                HostName = reader["hostName"].ToStringOrNull()
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteFile(LogErrorTyp.Error, LogAppModul.Undefined, "Reading the log failed: " + ex.Message, null);
            }
            return logs;
        }

        private static void Write(LogErrorTyp errorTyp, LogAppModul appModul, ulong syncServiceId, int kontextTyp, string message, string details, int jobId, bool skipCheck)
        {
            try
            {
                timeSTamp = DateTime.Now;
                WriteFile(errorTyp, appModul, message, details);
                if (Contect.ConnectionString.Length == 0)
                {
                    return;
                }
                using (SqlConnection connection = new SqlConnection(Contect.ConnectionString))
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandText = SQL_INSERT_LOG;
                    command.Parameters.Add("@LOG_TIME", SqlDbType.DateTimeOffset).Value = DateTimeOffset.Now;
                    command.Parameters.Add("@ERROR_TYP", SqlDbType.Int).Value = (int)errorTyp;
                    command.Parameters.Add("@APP_MODUL", SqlDbType.Int).Value = (int)appModul;
                    command.Parameters.Add("@SYNC_SERVICE_ID", SqlDbType.BigInt).Value = (long)syncServiceId;
                    command.Parameters.Add("@KONTEXT_TYP", SqlDbType.Int).Value = kontextTyp;
                    command.Parameters.Add("@JOB_ID", SqlDbType.Int).Value = jobId;
                    command.Parameters.Add("@MESSAGE", SqlDbType.NVarChar).Value = (object)message ?? DBNull.Value;
                    command.Parameters.Add("@DETAILS", SqlDbType.NVarChar).Value = (object)details ?? DBNull.Value;
                    command.Parameters.Add("@SKIP_CHECK", SqlDbType.Bit).Value = skipCheck;
                    command.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)LoggedId;
                    command.Parameters.Add("@USER_NAME", SqlDbType.NVarChar).Value = UserName;
                    command.Parameters.Add("@HOST_NAME", SqlDbType.NVarChar).Value = Environment.MachineName;
                    connection.Open();
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                WriteFile(LogErrorTyp.Error, LogAppModul.Undefined, "Writing the log to the database failed: " + ex.Message, null);
            }
        }

        private static void WriteFile(LogErrorTyp errorTyp, LogAppModul appModul, string message, string details)
        {
            try
            {
                string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}\t{1}\t{2}\t{3}\t{4}{5}", DateTime.Now, errorTyp, appModul, UserName, message,
                    string.IsNullOrEmpty(details) ? "" : Environment.NewLine + details);
                lock (fileLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
                    File.AppendAllText(LogFilePath, line + Environment.NewLine);
                }
            }
            catch (Exception)
            {
                // nowhere left to report to
            }
        }

        private static string GetLogFilePath()
        {
            try
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EvroLor", "Logs",
                    Process.GetCurrentProcess().ProcessName + ".log");
            }
            catch (Exception)
            {
                return Path.Combine(Path.GetTempPath(), "EvroLor.log");
            }
        }
    }
}
