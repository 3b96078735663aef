/*
 * Reads and writes the master data of time types and projects through DbBefehl, and guards the
 * deletion of both. Every write builds an SqlCommand from one of the SQL constants, fills its
 * shared fields through TypParameter or ProjektParameter, runs it and then calls
 * DBCache.ResetZEGlobalcacheDB. The delete methods first turn away reserved ids and ids still
 * referenced in TimeTable, checked through InBenutzung. Only after that do they remove the link
 * rows and then the master row. Inserts return the new id that the batched SELECT SCOPE_IDENTITY()
 * yields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using EvroLor.CommonDatabase;
using EvroLor.Utils.Data.BL;
using SystemException = Evrolor.Zeiterfassung.Data.Exceptions.SystemException;

namespace Evrolor.Zeiterfassung.Database
{
    /// <summary>
    /// The time types (TimeTableType) and projects (TimeTableProject) as master data: read all,
    /// create, change and delete. Type 0 (working time), type 1 (break) and project 0 ("no
    /// project") belong to the program and are never deleted.
    /// </summary>
    public class StammdatenDB : BaseDB
    {
        /// <summary>
        /// Ordered by id, so callers get the types in the same order on every read.
        /// </summary>
        private const string SQL_SELECT_ALLE_TYPEN = "SELECT * FROM TimeTableType ORDER BY timeTableTypeID";

        private const string SQL_SELECT_ALLE_PROJEKTE = "SELECT * FROM TimeTableProject ORDER BY timeTableProjectID";

        private const string SQL_INSERT_TYP = "INSERT INTO TimeTableType (timeTableType, timeTableType_DE, isAbsence, isOutOfOffice, isEnabled, isVisible, isCustom, syncExchange, sendMail, BackColor, ForeColor) "
            + "VALUES (@NAME, @NAME, @IS_ABSENCE, @IS_OUT_OF_OFFICE, @IS_ENABLED, @IS_VISIBLE, 1, @SYNC_EXCHANGE, @SEND_MAIL, @BACK_COLOR, @FORE_COLOR);SELECT SCOPE_IDENTITY()";

        /// <summary>
        /// Writes the same fields as the insert except isCustom, which keeps its stored value, so
        /// editing never turns a program type into a custom one or back.
        /// </summary>
        private const string SQL_UPDATE_TYP = "UPDATE TimeTableType SET timeTableType = @NAME, timeTableType_DE = @NAME, isAbsence = @IS_ABSENCE, isOutOfOffice = @IS_OUT_OF_OFFICE, isEnabled = @IS_ENABLED, "
            + "isVisible = @IS_VISIBLE, syncExchange = @SYNC_EXCHANGE, sendMail = @SEND_MAIL, BackColor = @BACK_COLOR, ForeColor = @FORE_COLOR WHERE timeTableTypeID = @ID";

        private const string SQL_INSERT_PROJEKT = "INSERT INTO TimeTableProject (timeTableProject, timeTableProject_DE, isAbsence, isOutOfOffice, isEnabled, isVisible, isCustom, syncExchange, sendMail, BackColor, ForeColor) "
            + "VALUES (@NAME, @NAME, @IS_ABSENCE, @IS_OUT_OF_OFFICE, @IS_ENABLED, @IS_VISIBLE, 1, @SYNC_EXCHANGE, @SEND_MAIL, @BACK_COLOR, @FORE_COLOR);SELECT SCOPE_IDENTITY()";

        private const string SQL_UPDATE_PROJEKT = "UPDATE TimeTableProject SET timeTableProject = @NAME, timeTableProject_DE = @NAME, isAbsence = @IS_ABSENCE, isOutOfOffice = @IS_OUT_OF_OFFICE, isEnabled = @IS_ENABLED, "
            + "isVisible = @IS_VISIBLE, syncExchange = @SYNC_EXCHANGE, sendMail = @SEND_MAIL, BackColor = @BACK_COLOR, ForeColor = @FORE_COLOR WHERE timeTableProjectID = @ID";

        /// <summary>
        /// Counts every TimeTable row with this type, including rows with isDeleted = 1, so a type
        /// that was ever booked cannot be deleted here.
        /// </summary>
        private const string SQL_TYP_IN_BENUTZUNG = "SELECT COUNT(*) FROM TimeTable WHERE timeTableTypeID = @ID";

        private const string SQL_PROJEKT_IN_BENUTZUNG = "SELECT COUNT(*) FROM TimeTable WHERE projectID = @ID";

        /// <summary>
        /// One batch of four statements: the assignment rows in Time_User_Type, Time_Kunde_Type and
        /// Time_Projekt_Type go before the type row itself, so no link row is left pointing at the
        /// removed id.
        /// </summary>
        private const string SQL_DELETE_TYP = "DELETE FROM Time_User_Type WHERE typeId = @ID;DELETE FROM Time_Kunde_Type WHERE typeId = @ID;DELETE FROM Time_Projekt_Type WHERE typeId = @ID;"
            + "DELETE FROM TimeTableType WHERE timeTableTypeID = @ID";

        private const string SQL_DELETE_PROJEKT = "DELETE FROM Time_Kunde_Projekt WHERE projektId = @ID;DELETE FROM Time_Projekt_User WHERE projektId = @ID;DELETE FROM Time_Projekt_Type WHERE projektId = @ID;"
            + "DELETE FROM TimeTableProject WHERE timeTableProjectID = @ID";

        public static List<TimeTableType> ErmittleAlleTypen()
        {
            // The flag columns are cast straight to bool, so a NULL in any of them throws
            // InvalidCastException. Only the two colour columns may be NULL, and as int? turns
            // DBNull into null.
            return DbBefehl.Read(DbBefehl.Command(SQL_SELECT_ALLE_TYPEN), "FehlerDbZeittypGet", r => new TimeTableType
            {
                ID = (int)r["timeTableTypeID"],
                Name = (string)r["timeTableType"],
                IsAbsence = (bool)r["isAbsence"],
                IsOutOfOffice = (bool)r["isOutOfOffice"],
                IsEnabled = (bool)r["isEnabled"],
                IsVisible = (bool)r["isVisible"],
                IsCustom = (bool)r["isCustom"],
                SyncExchange = (bool)r["syncExchange"],
                SendMail = (bool)r["sendMail"],
                BackColor = r["BackColor"] as int?,
                ForeColor = r["ForeColor"] as int?
            });
        }

        public static List<TimeTableProject> ErmittleAlleProjekte()
        {
            // Unlike types, isAbsence, isOutOfOffice and isCustom are read as bool?, so NULL there
            // arrives as null. isEnabled, isVisible, syncExchange and sendMail are cast directly
            // and must not be NULL.
            return DbBefehl.Read(DbBefehl.Command(SQL_SELECT_ALLE_PROJEKTE), "FehlerDbGetProjekt", r => new TimeTableProject
            {
                ID = (int)r["timeTableProjectID"],
                Name = (string)r["timeTableProject"],
                IsAbsence = r["isAbsence"] as bool?,
                IsOutOfOffice = r["isOutOfOffice"] as bool?,
                IsEnabled = (bool)r["isEnabled"],
                IsVisible = (bool)r["isVisible"],
                IsCustom = r["isCustom"] as bool?,
                SyncExchange = (bool)r["syncExchange"],
                SendMail = (bool)r["sendMail"],
                BackColor = r["BackColor"] as int?,
                ForeColor = r["ForeColor"] as int?
            });
        }

        /// <summary>
        /// Creates the type as a custom one and returns its new id.
        /// </summary>
        public static int TypEinfuegen(TimeTableType typ)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_INSERT_TYP);
            TypParameter(cmd, typ);
            // Convert.ToInt32 turns the scalar from SELECT SCOPE_IDENTITY() into the new id.
            int id = Convert.ToInt32(DbBefehl.Execute(cmd, "FehlerDbInsertZeittyp", true));
            // If Execute throws, this reset is not reached.
            DBCache.ResetZEGlobalcacheDB();
            return id;
        }

        public static void TypAendern(TimeTableType typ)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_UPDATE_TYP);
            TypParameter(cmd, typ);
            // @ID is added after the shared parameters because only the UPDATE's WHERE clause
            // needs it; TypParameter serves the insert too and leaves it out.
            cmd.Parameters.Add("@ID", SqlDbType.Int).Value = typ.ID;
            DbBefehl.Execute(cmd, "FehlerDbUpdateZeittyp", false);
            DBCache.ResetZEGlobalcacheDB();
        }

        public static int ProjektEinfuegen(TimeTableProject projekt)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_INSERT_PROJEKT);
            ProjektParameter(cmd, projekt);
            int id = Convert.ToInt32(DbBefehl.Execute(cmd, "FehlerDbInsertProjekt", true));
            DBCache.ResetZEGlobalcacheDB();
            return id;
        }

        public static void ProjektAendern(TimeTableProject projekt)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_UPDATE_PROJEKT);
            ProjektParameter(cmd, projekt);
            cmd.Parameters.Add("@ID", SqlDbType.Int).Value = projekt.ID;
            DbBefehl.Execute(cmd, "FehlerDbUpdateProjekt", false);
            DBCache.ResetZEGlobalcacheDB();
        }

        /// <summary>
        /// Deletes the type with its assignments. A type of the program or one that time has been
        /// booked on stays, and false is returned.
        /// </summary>
        public static bool TypLoeschen(int typId)
        {
            // Ids up to 1 are turned away before any query, negative ones included. Example: typId
            // 1 returns false at once. typId 7 with three TimeTable rows gives a count of 3, which
            // is above 0, so it also returns false. typId 7 with no rows goes on to the delete.
            if (typId <= 1 || InBenutzung(SQL_TYP_IN_BENUTZUNG, typId))
            {
                return false;
            }
            SqlCommand cmd = DbBefehl.Command(SQL_DELETE_TYP);
            cmd.Parameters.Add("@ID", SqlDbType.Int).Value = typId;
            DbBefehl.Execute(cmd, "FehlerDbDeleteZeittyp", false);
            DBCache.ResetZEGlobalcacheDB();
            return true;
        }

        /// <summary>
        /// Deletes the project with its assignments; project 0 and projects time has been booked
        /// on stay, and false is returned.
        /// </summary>
        public static bool ProjektLoeschen(int projektId)
        {
            // Only ids above 0 are checked for bookings; project 0 and negative ids return false
            // without touching the database.
            if (projektId <= 0 || InBenutzung(SQL_PROJEKT_IN_BENUTZUNG, projektId))
            {
                return false;
            }
            SqlCommand cmd = DbBefehl.Command(SQL_DELETE_PROJEKT);
            cmd.Parameters.Add("@ID", SqlDbType.Int).Value = projektId;
            DbBefehl.Execute(cmd, "FehlerDbDeleteProjekt", false);
            DBCache.ResetZEGlobalcacheDB();
            return true;
        }

        private static bool InBenutzung(string sql, int id)
        {
            SqlCommand cmd = DbBefehl.Command(sql);
            cmd.Parameters.Add("@ID", SqlDbType.Int).Value = id;
            // Any count above 0 means in use. The same error key is passed for both the type query
            // and the project query.
            return Convert.ToInt32(DbBefehl.Execute(cmd, "FehlerDbZeittypGet", true)) > 0;
        }

        private static void TypParameter(SqlCommand cmd, TimeTableType typ)
        {
            // A null name is stored as an empty string, not as NULL.
            cmd.Parameters.Add("@NAME", SqlDbType.NVarChar).Value = typ.Name ?? "";
            cmd.Parameters.Add("@IS_ABSENCE", SqlDbType.Bit).Value = typ.IsAbsence;
            cmd.Parameters.Add("@IS_OUT_OF_OFFICE", SqlDbType.Bit).Value = typ.IsOutOfOffice;
            cmd.Parameters.Add("@IS_ENABLED", SqlDbType.Bit).Value = typ.IsEnabled;
            cmd.Parameters.Add("@IS_VISIBLE", SqlDbType.Bit).Value = typ.IsVisible;
            cmd.Parameters.Add("@SYNC_EXCHANGE", SqlDbType.Bit).Value = typ.SyncExchange;
            cmd.Parameters.Add("@SEND_MAIL", SqlDbType.Bit).Value = typ.SendMail;
            // A null colour is written as DBNull, matching the read side, where a NULL colour
            // comes back as null.
            cmd.Parameters.Add("@BACK_COLOR", SqlDbType.Int).Value = (object)typ.BackColor ?? DBNull.Value;
            cmd.Parameters.Add("@FORE_COLOR", SqlDbType.Int).Value = (object)typ.ForeColor ?? DBNull.Value;
        }

        private static void ProjektParameter(SqlCommand cmd, TimeTableProject projekt)
        {
            cmd.Parameters.Add("@NAME", SqlDbType.NVarChar).Value = projekt.Name ?? "";
            // The project's nullable flags fall back to false. A flag that ErmittleAlleProjekte
            // read as null is therefore stored as 0 the next time the project is saved.
            cmd.Parameters.Add("@IS_ABSENCE", SqlDbType.Bit).Value = projekt.IsAbsence ?? false;
            cmd.Parameters.Add("@IS_OUT_OF_OFFICE", SqlDbType.Bit).Value = projekt.IsOutOfOffice ?? false;
            cmd.Parameters.Add("@IS_ENABLED", SqlDbType.Bit).Value = projekt.IsEnabled;
            cmd.Parameters.Add("@IS_VISIBLE", SqlDbType.Bit).Value = projekt.IsVisible;
            cmd.Parameters.Add("@SYNC_EXCHANGE", SqlDbType.Bit).Value = projekt.SyncExchange ?? false;
            cmd.Parameters.Add("@SEND_MAIL", SqlDbType.Bit).Value = projekt.SendMail ?? false;
            cmd.Parameters.Add("@BACK_COLOR", SqlDbType.Int).Value = (object)projekt.BackColor ?? DBNull.Value;
            cmd.Parameters.Add("@FORE_COLOR", SqlDbType.Int).Value = (object)projekt.ForeColor ?? DBNull.Value;
        }
    }
}
