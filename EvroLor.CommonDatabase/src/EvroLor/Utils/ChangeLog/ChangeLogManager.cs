/*
 * Saves one change-log entry per call: SaveChangeLog maps each field of the entry to a parameter
 * of one insert batch, using AlsText for the old and new values, and writes the identity the batch
 * returns back into the entry.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using EvroLor.CommonDatabase;

namespace EvroLor.Utils.ChangeLog
{
    /// <summary>
    /// Writes the change log (table LogChange) that ProtokollDB.GetChangeLogs reads: the property
    /// by its enum name, old and new value as text.
    /// </summary>
    public static class ChangeLogManager
    {
        /// <summary>
        /// The trailing SELECT SCOPE_IDENTITY() returns the identity of the row just inserted in
        /// the same batch, which becomes logId.
        /// </summary>
        private const string SQL_INSERT_CHANGE_LOG = "INSERT INTO LogChange (app, typ, subTyp, property, contextId, parameters, oldValue, newValue, "
            + "changedUserId, changedTime, changedAdress, comment) VALUES (@APP, @TYP, @SUB_TYP, @PROPERTY, @CONTEXT_ID, @PARAMETERS, @OLD_VALUE, "
            + "@NEW_VALUE, @CHANGED_USER_ID, @CHANGED_TIME, @CHANGED_ADRESS, @COMMENT);SELECT SCOPE_IDENTITY()";

        /// <summary>
        /// Stores the entry and sets its logId.
        /// </summary>
        public static void SaveChangeLog(ChangeLog log)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_INSERT_CHANGE_LOG);
            cmd.Parameters.Add("@APP", SqlDbType.Int).Value = (int)log.App;
            cmd.Parameters.Add("@TYP", SqlDbType.Int).Value = (int)log.Typ;
            cmd.Parameters.Add("@SUB_TYP", SqlDbType.Int).Value = (int)log.SubTyp;
            cmd.Parameters.Add("@PROPERTY", SqlDbType.NVarChar).Value = log.Property.ToString();
            // BigInt is signed, so the unsigned IDs are cast to long; an absent context ID is
            // stored as NULL.
            cmd.Parameters.Add("@CONTEXT_ID", SqlDbType.BigInt).Value = log.ContextId.HasValue ? (object)(long)log.ContextId.Value : DBNull.Value;
            cmd.Parameters.Add("@PARAMETERS", SqlDbType.NVarChar).Value = (object)log.Parameters ?? DBNull.Value;
            // Old and new values may be of any type; AlsText makes them culture-independent text,
            // so 1.5 is stored as "1.5" even under a German culture.
            cmd.Parameters.Add("@OLD_VALUE", SqlDbType.NVarChar).Value = AlsText(log.OldValue);
            cmd.Parameters.Add("@NEW_VALUE", SqlDbType.NVarChar).Value = AlsText(log.NewValue);
            cmd.Parameters.Add("@CHANGED_USER_ID", SqlDbType.BigInt).Value = (long)log.ChangedUserId;
            cmd.Parameters.Add("@CHANGED_TIME", SqlDbType.DateTimeOffset).Value = log.ChangedTime;
            cmd.Parameters.Add("@CHANGED_ADRESS", SqlDbType.NVarChar).Value = (object)log.ChangedAdress ?? DBNull.Value;
            cmd.Parameters.Add("@COMMENT", SqlDbType.NVarChar).Value = (object)log.Comment ?? DBNull.Value;
            log.logId = Convert.ToInt32(DbBefehl.Execute(cmd, "FehlerDbSaveChangeLog", true));
        }

        private static object AlsText(object value)
        {
            // Both null and DBNull become SQL NULL, so an unset value stays distinct from an empty
            // string.
            if (value == null || value == DBNull.Value)
            {
                return DBNull.Value;
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
