using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using EvroLor.CommonDatabase;
using EvroLor.Utils.SyncService;
using SystemException = Evrolor.Zeiterfassung.Data.Exceptions.SystemException;

namespace EvroLor.Utils.Data.BL
{
    /// <summary>
    /// Tells the other running programs what changed (table SyncObject: one row per kind of change
    /// and user, with the server time of the last change and who made it) and writes the jobs of
    /// the sync service (table SyncJobs). Times are the server's, so that programs on several
    /// machines compare them alike.
    /// </summary>
    public static class SyncManager
    {
        private const string SQL_SELECT_SQL_TIME = "SELECT SYSDATETIMEOFFSET()";

        private const string SQL_UPDATE_SYNC_OBJECT =
            "IF EXISTS (SELECT * FROM SyncObject WHERE syncTyp = @SYNC_TYP AND subTyp = @SUB_TYP AND userId = @USER_ID) "
            + "UPDATE SyncObject SET geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = SYSDATETIMEOFFSET() WHERE syncTyp = @SYNC_TYP AND subTyp = @SUB_TYP AND userId = @USER_ID "
            + "ELSE "
            + "INSERT INTO SyncObject (syncTyp, subTyp, userId, geaendertUserID, geaendertAm) VALUES (@SYNC_TYP, @SUB_TYP, @USER_ID, @GEAENDERT_USER_ID, SYSDATETIMEOFFSET())";

        private const string SQL_SELECT_SYNC_OBJECTS = "SELECT syncTyp, subTyp, userId FROM SyncObject WHERE geaendertAm > @SEIT AND geaendertUserID <> @USER_ID";

        private const string SQL_INSERT_SYNC_JOB = "INSERT INTO SyncJobs (name, userID, status, jobTyp, contextTyp, interval, nextTermin, lastTermin, lastTerminIsOk, "
            + "fileTyp, lang, emailTemplateId, istNurEinaml, linkToJobId, erstelltUserID, erstelltAm) VALUES (@NAME, @USER_ID, @STATUS, @JOB_TYP, @CONTEXT_TYP, "
            + "@INTERVAL, @NEXT_TERMIN, @LAST_TERMIN, @LAST_TERMIN_IS_OK, @FILE_TYP, @LANG, @EMAIL_TEMPLATE_ID, @IST_NUR_EINMAL, @LINK_TO_JOB_ID, "
            + "@ERSTELLT_USER_ID, @ERSTELLT_DATUM);SELECT SCOPE_IDENTITY()";

        private const string SQL_UPDATE_SYNC_JOB = "UPDATE SyncJobs SET name = @NAME, userID = @USER_ID, status = @STATUS, jobTyp = @JOB_TYP, "
            + "contextTyp = @CONTEXT_TYP, interval = @INTERVAL, nextTermin = @NEXT_TERMIN, lastTermin = @LAST_TERMIN, lastTerminIsOk = @LAST_TERMIN_IS_OK, "
            + "fileTyp = @FILE_TYP, lang = @LANG, emailTemplateId = @EMAIL_TEMPLATE_ID, istNurEinaml = @IST_NUR_EINMAL, linkToJobId = @LINK_TO_JOB_ID, "
            + "geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE syncId = @SYNC_JOB_ID";

        private const string SQL_UPDATE_JOB_TERMIN = "UPDATE SyncJobs SET status = @STATUS, nextTermin = @NEXT_TERMIN, lastTermin = @LAST_TERMIN, "
            + "lastTerminIsOk = @LAST_TERMIN_IS_OK, emailTemplateId = @EMAIL_TEMPLATE_ID WHERE syncId = @SYNC_JOB_ID";

        /// <summary>
        /// Server time at which this program last loaded the calendar entries; null before the first
        /// load.
        /// </summary>
        private static DateTimeOffset? lastSyncTimeCalendarEntry;

        /// <summary>
        /// The current time of the database server.
        /// </summary>
        public static DateTimeOffset GetSQLTime()
        {
            return (DateTimeOffset)DbBefehl.Execute(DbBefehl.Command(SQL_SELECT_SQL_TIME), "FehlerDbGetSQLTime", true);
        }

        /// <summary>
        /// Records that the change syncObject was made now by changedUserId.
        /// </summary>
        public static void UpdateSyncObject(SyncObject syncObject, ulong changedUserId)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_UPDATE_SYNC_OBJECT);
            cmd.Parameters.Add("@SYNC_TYP", SqlDbType.Int).Value = (int)syncObject.SyncTyp;
            cmd.Parameters.Add("@SUB_TYP", SqlDbType.Int).Value = syncObject.SubTyp;
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)syncObject.UserId;
            cmd.Parameters.Add("@GEAENDERT_USER_ID", SqlDbType.BigInt).Value = (long)changedUserId;
            DbBefehl.Execute(cmd, "FehlerDbUpdateSyncObject", false);
        }

        /// <summary>
        /// The project assignments of the time tracking changed (projektId 0: all of them).
        /// </summary>
        public static void UpdateZEProjektZuweisung(int projektId, ulong changedUserId)
        {
            UpdateSyncObject(new SyncObject { SyncTyp = SyncTypEnum.ZEProjektZuweisung, SubTyp = projektId, UserId = 0 }, changedUserId);
        }

        /// <summary>
        /// The calendar entries are loaded as of now: later changes are the ones to take over.
        /// </summary>
        public static void SetLastSyncTimeCalendarEntry()
        {
            lastSyncTimeCalendarEntry = GetSQLTime();
        }

        /// <summary>
        /// The changes other users made since the calendar entries were loaded (all recorded
        /// changes of other users before the first load).
        /// </summary>
        public static List<SyncObject> GetAllSyncObjects(ulong userId)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_SELECT_SYNC_OBJECTS);
            cmd.Parameters.Add("@SEIT", SqlDbType.DateTimeOffset).Value = lastSyncTimeCalendarEntry ?? DateTimeOffset.MinValue;
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
            return DbBefehl.Read(cmd, "FehlerDbGetAllSyncObjects", r => new SyncObject
            {
                SyncTyp = (SyncTypEnum)(int)r["syncTyp"],
                SubTyp = (int)r["subTyp"],
                UserId = (ulong)(long)r["userId"]
            });
        }

        /// <summary>
        /// The IDs of the user's calendar entries changed since the calendar entries were loaded.
        /// </summary>
        public static List<ulong> GetCalendarEntryId_AfterTime(ulong userId)
        {
            DateTime seit = lastSyncTimeCalendarEntry.HasValue ? lastSyncTimeCalendarEntry.Value.DateTime : new DateTime(1753, 1, 1);
            return AnnualLeaveDB.GetNewCalendarEntry(userId, seit).ConvertAll(c => c.Id);
        }

        /// <summary>
        /// Stores the job (a new one when SyncJobId is 0) as saved by userId and returns its ID;
        /// 0 when it could not be stored.
        /// </summary>
        public static int AddUpdateJob(SyncServiceJob job, ulong userId)
        {
            bool neu = job.SyncJobId <= 0;
            SqlCommand cmd = DbBefehl.Command(neu ? SQL_INSERT_SYNC_JOB : SQL_UPDATE_SYNC_JOB);
            AddJobParameters(cmd, job);
            cmd.Parameters.Add("@NAME", SqlDbType.NVarChar).Value = job.Name ?? string.Empty;
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)job.UserId;
            cmd.Parameters.Add("@JOB_TYP", SqlDbType.Int).Value = (int)job.JobTyp;
            cmd.Parameters.Add("@CONTEXT_TYP", SqlDbType.Int).Value = job.ContextTyp;
            cmd.Parameters.Add("@INTERVAL", SqlDbType.Int).Value = (int)job.IntervalDaten.Interval;
            cmd.Parameters.Add("@FILE_TYP", SqlDbType.TinyInt).Value = (byte)job.FileTyp;
            cmd.Parameters.Add("@LANG", SqlDbType.NVarChar).Value = job.Lang ?? string.Empty;
            cmd.Parameters.Add("@IST_NUR_EINMAL", SqlDbType.Bit).Value = job.IstNurEinaml;
            cmd.Parameters.Add("@LINK_TO_JOB_ID", SqlDbType.Int).Value = job.LinkToJobId.HasValue ? (object)job.LinkToJobId.Value : DBNull.Value;
            try
            {
                if (neu)
                {
                    cmd.Parameters.Add("@ERSTELLT_USER_ID", SqlDbType.BigInt).Value = (long)userId;
                    cmd.Parameters.Add("@ERSTELLT_DATUM", SqlDbType.DateTimeOffset).Value = DateTimeOffset.Now;
                    return Convert.ToInt32(DbBefehl.Execute(cmd, "FehlerDbAddJob", true));
                }
                cmd.Parameters.Add("@GEAENDERT_USER_ID", SqlDbType.BigInt).Value = (long)userId;
                // geaendertAm is a datetime column, read back as DateTime.
                cmd.Parameters.Add("@GEAENDERT_DATUM", SqlDbType.DateTime).Value = DateTime.Now;
                return (int)DbBefehl.Execute(cmd, "FehlerDbUpdateJob", false) > 0 ? job.SyncJobId : 0;
            }
            catch (SystemException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Stores the schedule of a job after a run: status, next and last date, whether the last
        /// run went well, and the e-mail template.
        /// </summary>
        public static void UpdateJob(SyncServiceJob job)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_UPDATE_JOB_TERMIN);
            AddJobParameters(cmd, job);
            DbBefehl.Execute(cmd, "FehlerDbUpdateJob", false);
        }

        private static void AddJobParameters(SqlCommand cmd, SyncServiceJob job)
        {
            cmd.Parameters.Add("@SYNC_JOB_ID", SqlDbType.Int).Value = job.SyncJobId;
            cmd.Parameters.Add("@STATUS", SqlDbType.Int).Value = (int)job.Status;
            cmd.Parameters.Add("@NEXT_TERMIN", SqlDbType.DateTimeOffset).Value = job.NextTermin.HasValue ? (object)job.NextTermin.Value : DBNull.Value;
            cmd.Parameters.Add("@LAST_TERMIN", SqlDbType.DateTimeOffset).Value = job.LastTermin.HasValue ? (object)job.LastTermin.Value : DBNull.Value;
            cmd.Parameters.Add("@LAST_TERMIN_IS_OK", SqlDbType.Bit).Value = job.LastTerminIsOK;
            cmd.Parameters.Add("@EMAIL_TEMPLATE_ID", SqlDbType.Int).Value = job.EmailTemplateId;
        }
    }
}
