/*
 * Stores and reads a user's time stamps in TimeTable, the actions recorded against a stamp in
 * TimeTableActions, and the running state of each user in TimeTableUserState. Each public method
 * builds one parameterised command through DbBefehl. The stamp readers share LeseZeitstempel,
 * which attaches type and project objects from DBCache. User ids arrive as ulong and are cast to
 * long for the BigInt columns. ZustandSpeichern reads the state before writing in order to pick
 * between insert and update, and PauseBeenden changes only the pause fields of an existing state
 * row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Evrolor.CommonDatabase;
using EvroLor.CommonDatabase;
using EvroLor.Utils;

namespace Evrolor.Zeiterfassung.Database
{
    /// <summary>
    /// The time stamps (TimeTable), the actions on them (TimeTableActions) and the running state
    /// of a user (TimeTableUserState).
    /// </summary>
    public class ZeitstempelDB : BaseDB
    {
        /// <summary>
        /// New stamps start with isValid = 1 and isDeleted = 0. autoWorktime comes from a parameter
        /// that ZeitstempelEinfuegen sets to false, and the new id is returned by SELECT
        /// SCOPE_IDENTITY().
        /// </summary>
        private const string SQL_INSERT_ZEITSTEMPEL = "INSERT INTO TimeTable (userID, timeTableTypeID, timeStamp, isStart, isValid, isDeleted, isPending, comment, kundeId, autoWorktime, projectID) "
            + "VALUES (@USER_ID, @TYPE_ID, @TIME_STAMP, @IS_START, 1, 0, @IS_PENDING, @COMMENT, @KUNDE_ID, @AUTO_WORKTIME, @PROJECT_ID);SELECT SCOPE_IDENTITY()";

        /// <summary>
        /// SQL Server compares datetimeoffset values by their UTC instant, so a bound given with a
        /// different offset still marks the same moment.
        /// </summary>
        private const string SQL_SELECT_ZEITSTEMPEL_VON_BIS = "SELECT * FROM TimeTable WHERE userID = @USER_ID AND timeStamp >= @VON AND timeStamp <= @BIS AND isDeleted = 0 ORDER BY timeStamp";

        private const string SQL_SELECT_ZEITSTEMPEL_VON_BIS_AUCH_GELOESCHTE = "SELECT * FROM TimeTable WHERE userID = @USER_ID AND timeStamp >= @VON AND timeStamp <= @BIS ORDER BY timeStamp";

        private const string SQL_SELECT_PENDING_VON_BIS = "SELECT * FROM TimeTable WHERE userID = @USER_ID AND timeStamp >= @VON AND timeStamp <= @BIS AND isDeleted = 0 AND isPending = 1 ORDER BY timeStamp";

        private const string SQL_SELECT_ZEITSTEMPEL = "SELECT * FROM TimeTable WHERE timestampID = @ID";

        private const string SQL_SELECT_BENUTZER = "SELECT userID FROM TimeTable WHERE timestampID = @ID";

        private const string SQL_UPDATE_KOMMENTAR = "UPDATE TimeTable SET comment = @COMMENT WHERE timestampID = @ID";

        private const string SQL_UPDATE_ZEITPUNKT = "UPDATE TimeTable SET timeStamp = @TIME_STAMP WHERE timestampID = @ID";

        private const string SQL_INSERT_AKTION = "INSERT INTO TimeTableActions (timestampID, actionType, actionState, timestampNewValue, comment, erstelltUserID, erstelltAm) "
            + "VALUES (@ID, @ACTION_TYPE, @ACTION_STATE, @NEW_VALUE, @COMMENT, @ERSTELLT_USER_ID, @ERSTELLT_DATUM)";

        private const string SQL_SELECT_AKTIONEN = "SELECT * FROM TimeTableActions WHERE timestampID = @ID ORDER BY id";

        private const string SQL_SELECT_ZUSTAND = "SELECT * FROM TimeTableUserState WHERE userID = @USER_ID";

        /// <summary>
        /// Insert and update take the same parameter set, so ZustandSpeichern can fill one command
        /// whichever statement it picked.
        /// </summary>
        private const string SQL_INSERT_ZUSTAND = "INSERT INTO TimeTableUserState (userID, isPaused, currentKundeID, runningProject, pausedType) VALUES (@USER_ID, @IS_PAUSED, @KUNDE_ID, @PROJECT_ID, @PAUSED_TYPE)";

        private const string SQL_UPDATE_ZUSTAND = "UPDATE TimeTableUserState SET isPaused = @IS_PAUSED, currentKundeID = @KUNDE_ID, runningProject = @PROJECT_ID, pausedType = @PAUSED_TYPE WHERE userID = @USER_ID";

        /// <summary>
        /// Leaves currentKundeID and runningProject as they are, so the running customer and
        /// project survive the end of a break. For a user without a state row it changes no row.
        /// </summary>
        private const string SQL_PAUSE_BEENDEN = "UPDATE TimeTableUserState SET isPaused = 0, pausedType = NULL WHERE userID = @USER_ID";

        /// <summary>
        /// Writes a time stamp and returns its id.
        /// </summary>
        public static long ZeitstempelEinfuegen(ulong userId, int typId, DateTimeOffset zeitpunkt, bool istStart, bool istPending, string kommentar, long kundeId, int projektId)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_INSERT_ZEITSTEMPEL);
            // The ulong id is cast to long to fit the BigInt column.
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
            cmd.Parameters.Add("@TYPE_ID", SqlDbType.Int).Value = typId;
            cmd.Parameters.Add("@TIME_STAMP", SqlDbType.DateTimeOffset).Value = zeitpunkt;
            cmd.Parameters.Add("@IS_START", SqlDbType.Bit).Value = istStart;
            cmd.Parameters.Add("@IS_PENDING", SqlDbType.Bit).Value = istPending;
            // A null comment is written as NULL, not as an empty string, and LeseZeitstempel reads
            // it back as null.
            cmd.Parameters.Add("@COMMENT", SqlDbType.NVarChar).Value = (object)kommentar ?? DBNull.Value;
            cmd.Parameters.Add("@KUNDE_ID", SqlDbType.BigInt).Value = kundeId;
            cmd.Parameters.Add("@AUTO_WORKTIME", SqlDbType.Bit).Value = false;
            cmd.Parameters.Add("@PROJECT_ID", SqlDbType.Int).Value = projektId;
            // SCOPE_IDENTITY() comes back as a numeric value, which Convert.ToInt64 turns into the
            // new timestampID.
            return Convert.ToInt64(DbBefehl.Execute(cmd, "FehlerDbInsertZeitstempel", true));
        }

        /// <summary>
        /// The user's time stamps from von to bis (both included) in time order, pending ones
        /// included; deleted ones only with auchGeloeschte.
        /// </summary>
        public static List<TimeTableEntry> ErmittleZeitstempel(ulong userId, DateTimeOffset von, DateTimeOffset bis, bool auchGeloeschte = false)
        {
            // auchGeloeschte only picks between the two statements; both take the same three
            // parameters.
            SqlCommand cmd = DbBefehl.Command(auchGeloeschte ? SQL_SELECT_ZEITSTEMPEL_VON_BIS_AUCH_GELOESCHTE : SQL_SELECT_ZEITSTEMPEL_VON_BIS);
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
            cmd.Parameters.Add("@VON", SqlDbType.DateTimeOffset).Value = von;
            cmd.Parameters.Add("@BIS", SqlDbType.DateTimeOffset).Value = bis;
            return DbBefehl.Read(cmd, "FehlerDbGetZeitstempel", LeseZeitstempel);
        }

        /// <summary>
        /// The booking requests of the user from von to bis that are not approved yet.
        /// </summary>
        public static List<TimeTableEntry> ErmittleOffeneAntraege(ulong userId, DateTimeOffset von, DateTimeOffset bis)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_SELECT_PENDING_VON_BIS);
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
            cmd.Parameters.Add("@VON", SqlDbType.DateTimeOffset).Value = von;
            cmd.Parameters.Add("@BIS", SqlDbType.DateTimeOffset).Value = bis;
            return DbBefehl.Read(cmd, "FehlerDbGetZeitstempel", LeseZeitstempel);
        }

        public static TimeTableEntry ErmittleZeitstempel(long id)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_SELECT_ZEITSTEMPEL);
            cmd.Parameters.Add("@ID", SqlDbType.BigInt).Value = id;
            List<TimeTableEntry> liste = DbBefehl.Read(cmd, "FehlerDbGetZeitstempel", LeseZeitstempel);
            // Only the first row is used, and no row gives null.
            return liste.Count > 0 ? liste[0] : null;
        }

        /// <summary>
        /// The user the time stamp belongs to, 0 when there is no such stamp.
        /// </summary>
        public static ulong ErmittleBenutzer(long id)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_SELECT_BENUTZER);
            cmd.Parameters.Add("@ID", SqlDbType.BigInt).Value = id;
            // userID is unboxed as long first and then cast to ulong. Unboxing the boxed long
            // straight to ulong would throw InvalidCastException.
            List<ulong> liste = DbBefehl.Read(cmd, "FehlerDbGetZeitstempel", r => (ulong)(long)r["userID"]);
            return liste.Count > 0 ? liste[0] : 0;
        }

        public static void KommentarSetzen(long id, string kommentar)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_UPDATE_KOMMENTAR);
            cmd.Parameters.Add("@ID", SqlDbType.BigInt).Value = id;
            cmd.Parameters.Add("@COMMENT", SqlDbType.NVarChar).Value = (object)kommentar ?? DBNull.Value;
            DbBefehl.Execute(cmd, "FehlerDbUpdateZeitstempel", false);
        }

        public static void ZeitpunktSetzen(long id, DateTimeOffset zeitpunkt)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_UPDATE_ZEITPUNKT);
            cmd.Parameters.Add("@ID", SqlDbType.BigInt).Value = id;
            // Changes only the timeStamp column; nothing in this method records the old value.
            cmd.Parameters.Add("@TIME_STAMP", SqlDbType.DateTimeOffset).Value = zeitpunkt;
            DbBefehl.Execute(cmd, "FehlerDbUpdateZeitstempel", false);
        }

        /// <summary>
        /// Records an action on the time stamp, made by the logged-in user now.
        /// </summary>
        public static void AktionEinfuegen(long zeitstempelId, TimeTableActionTypes typ, TimeTableActionStates zustand, DateTimeOffset? neuerWert, string kommentar)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_INSERT_AKTION);
            cmd.Parameters.Add("@ID", SqlDbType.BigInt).Value = zeitstempelId;
            // Both enums are stored as their int values, and ErmittleAktionen casts them back the
            // same way. Renumbering an enum member therefore changes the meaning of rows already
            // stored.
            cmd.Parameters.Add("@ACTION_TYPE", SqlDbType.Int).Value = (int)typ;
            cmd.Parameters.Add("@ACTION_STATE", SqlDbType.Int).Value = (int)zustand;
            // A missing new value is stored as NULL, which ErmittleAktionen turns back into null.
            cmd.Parameters.Add("@NEW_VALUE", SqlDbType.DateTimeOffset).Value = (object)neuerWert ?? DBNull.Value;
            cmd.Parameters.Add("@COMMENT", SqlDbType.NVarChar).Value = (object)kommentar ?? DBNull.Value;
            // The INSERT's @ERSTELLT_USER_ID and @ERSTELLT_DATUM are added only by this call; no
            // other line of the method supplies them.
            AddTrackingDataInsertOnly(cmd);
            DbBefehl.Execute(cmd, "FehlerDbInsertZeitstempelAktion", false);
        }

        /// <summary>
        /// The actions on the time stamp in the order they were made.
        /// </summary>
        public static List<TimeTableAction> ErmittleAktionen(long zeitstempelId)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_SELECT_AKTIONEN);
            cmd.Parameters.Add("@ID", SqlDbType.BigInt).Value = zeitstempelId;
            // The nullable columns are checked against DBNull before the cast: a missing creator
            // becomes 0 and a missing date becomes null. erstelltUserID is unboxed as long before
            // it becomes a ulong.
            return DbBefehl.Read(cmd, "FehlerDbGetZeitstempelAktion", r => new TimeTableAction
            {
                TimeStampID = (long)r["timestampID"],
                ActionType = (TimeTableActionTypes)(int)r["actionType"],
                ActionState = (TimeTableActionStates)(int)r["actionState"],
                TimeStampNewValue = r["timestampNewValue"] == DBNull.Value ? (DateTimeOffset?)null : (DateTimeOffset)r["timestampNewValue"],
                Comment = r["comment"] == DBNull.Value ? null : (string)r["comment"],
                ErstelltUserID = r["erstelltUserID"] == DBNull.Value ? 0 : (ulong)(long)r["erstelltUserID"],
                ErstelltAm = r["erstelltAm"] == DBNull.Value ? (DateTimeOffset?)null : (DateTimeOffset)r["erstelltAm"]
            });
        }

        /// <summary>
        /// Whether the user is on a break and what customer and project run; null when the user has
        /// never booked.
        /// </summary>
        public static Zustand ErmittleZustand(ulong userId)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_SELECT_ZUSTAND);
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
            // currentKundeID and runningProject are cast directly and must not be NULL. pausedType
            // may be NULL and becomes null through as int?.
            List<Zustand> liste = DbBefehl.Read(cmd, "FehlerDbGetZustand", r => new Zustand
            {
                IstPausiert = (bool)r["isPaused"],
                KundeId = (long)r["currentKundeID"],
                ProjektId = (int)r["runningProject"],
                PausenTyp = r["pausedType"] as int?
            });
            // No row means the user has no state yet, which gives null.
            return liste.Count > 0 ? liste[0] : null;
        }

        public static void ZustandSpeichern(ulong userId, Zustand zustand)
        {
            // The existing state decides the statement. For a user who never booked,
            // ErmittleZustand gives null and the INSERT creates the row; the next call finds that
            // row and updates it. A null zustand throws NullReferenceException at its first
            // property access, after this read.
            SqlCommand cmd = DbBefehl.Command(ErmittleZustand(userId) == null ? SQL_INSERT_ZUSTAND : SQL_UPDATE_ZUSTAND);
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
            cmd.Parameters.Add("@IS_PAUSED", SqlDbType.Bit).Value = zustand.IstPausiert;
            cmd.Parameters.Add("@KUNDE_ID", SqlDbType.BigInt).Value = zustand.KundeId;
            cmd.Parameters.Add("@PROJECT_ID", SqlDbType.Int).Value = zustand.ProjektId;
            // A null PausenTyp is written as NULL, the same value PauseBeenden sets.
            cmd.Parameters.Add("@PAUSED_TYPE", SqlDbType.Int).Value = (object)zustand.PausenTyp ?? DBNull.Value;
            DbBefehl.Execute(cmd, "FehlerDbSaveZustand", false);
        }

        public static void PauseBeenden(ulong userId)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_PAUSE_BEENDEN);
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
            DbBefehl.Execute(cmd, "FehlerDbSaveZustand", false);
        }

        private static TimeTableEntry LeseZeitstempel(SqlDataReader r)
        {
            int typId = (int)r["timeTableTypeID"];
            int projektId = (int)r["projectID"];
            // The same value goes to TimeStamp and DBTimeStamp, so both start equal on every entry
            // read.
            DateTimeOffset zeitpunkt = (DateTimeOffset)r["timeStamp"];
            // When DBCache has no type or project for an id, a bare object holding only that ID is
            // used instead. Type and Project are therefore never null on an entry read here.
            return new TimeTableEntry
            {
                ID = (long)r["timestampID"],
                TimeStamp = zeitpunkt,
                DBTimeStamp = zeitpunkt,
                IsStart = (bool)r["isStart"],
                IsPending = (bool)r["isPending"],
                Comment = r["comment"] == DBNull.Value ? null : (string)r["comment"],
                KundeID = (long)r["kundeId"],
                Type = DBCache.GetTyp(typId) ?? new Evrolor.Zeiterfassung.Data.TimeTableType { ID = typId },
                Project = DBCache.GetProjekt(projektId) ?? new Evrolor.Zeiterfassung.Data.TimeTableProject { ID = projektId }
            };
        }

        /// <summary>
        /// A row of TimeTableUserState.
        /// </summary>
        public class Zustand
        {
            public bool IstPausiert { get; set; }

            public long KundeId { get; set; }

            public int ProjektId { get; set; }

            /// <summary>
            /// null when no pause type is set; PauseBeenden clears it to NULL.
            /// </summary>
            public int? PausenTyp { get; set; }
        }
    }
}
