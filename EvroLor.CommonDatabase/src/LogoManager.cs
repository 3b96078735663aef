using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using EvroLor.CommonDatabase;
using EvroLor.Utils;

namespace Evrolor.CommonDatabase
{
    /// <summary>
    /// The customer logo and other stored files (pictures of the users) in the Reports table,
    /// where BerichteDB keeps the reports: the logo is the row with context MANDANT.
    /// </summary>
    public static class LogoManager
    {
        private const string SQL_SELECT_LARGE_DATA = "SELECT * FROM Reports WHERE reportId = @REPORT_ID";

        private const string SQL_INSERT_LARGE_DATA = "INSERT INTO Reports (typ, name, data, contextTyp, ownerId, formatFileTyp, erstelltUserID, erstelltAm) "
            + "VALUES (@TYP, @NAME, @DATA, @CONTEXT_TYP, @OWNER_ID, @FORMAT_TYP, @ERSTELLT_USER_ID, @ERSTELLT_DATUM);SELECT SCOPE_IDENTITY()";

        private const string SQL_UPDATE_LARGE_DATA = "UPDATE Reports SET typ = @TYP, name = @NAME, data = @DATA, contextTyp = @CONTEXT_TYP, ownerId = @OWNER_ID, "
            + "formatFileTyp = @FORMAT_TYP WHERE reportId = @REPORT_ID";

        /// <summary>
        /// The stored logo, null when there is none.
        /// </summary>
        public static LargeData ErmittleKundenLogo()
        {
            return BerichteDB.GetLogoLargeData();
        }

        /// <summary>
        /// Stores the logo in place of the one stored before.
        /// </summary>
        public static void KundenLogoSpeichern(LargeData kundenLogo, ulong userId)
        {
            LargeData vorhanden = BerichteDB.GetLogoLargeData();
            kundenLogo.dataId = vorhanden != null ? vorhanden.dataId : 0;
            kundenLogo.ContextTyp = BericteContextTyp.MANDANT;
            kundenLogo.OwnerId = 0;
            LargeDataAendern(kundenLogo, userId);
        }

        /// <summary>
        /// The stored file with its data, null when there is none with that ID.
        /// </summary>
        public static LargeData ErmittleLargeData(ulong largeDataId)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_SELECT_LARGE_DATA);
            cmd.Parameters.Add("@REPORT_ID", SqlDbType.BigInt).Value = (long)largeDataId;
            List<LargeData> result = DbBefehl.Read(cmd, "FehlerDbGetLargeData", r => new LargeData
            {
                dataId = (ulong)(long)r["reportId"],
                name = (string)r["name"],
                BerichtTyp = (int)r["typ"],
                data = r["data"] == DBNull.Value ? null : (byte[])r["data"],
                ContextTyp = (BericteContextTyp)(byte)r["contextTyp"],
                OwnerId = (ulong)(long)r["ownerId"],
                FileTyp = (BerichteFileTyp)(byte)r["formatFileTyp"],
                ErstelltAm = r["erstelltAm"] == DBNull.Value ? default(DateTime) : ((DateTimeOffset)r["erstelltAm"]).LocalDateTime
            });
            return result.Count > 0 ? result[0] : null;
        }

        /// <summary>
        /// Stores the file over the one with its dataId, or as a new one when there is none (dataId
        /// 0), saved by userId; returns its ID.
        /// </summary>
        public static ulong LargeDataAendern(LargeData largeData, ulong userId)
        {
            if (largeData.dataId > 0)
            {
                SqlCommand update = Befehl(SQL_UPDATE_LARGE_DATA, largeData);
                update.Parameters.Add("@REPORT_ID", SqlDbType.BigInt).Value = (long)largeData.dataId;
                if ((int)DbBefehl.Execute(update, "FehlerDbLargeDataAendern", false) > 0)
                {
                    return largeData.dataId;
                }
            }
            SqlCommand insert = Befehl(SQL_INSERT_LARGE_DATA, largeData);
            insert.Parameters.Add("@ERSTELLT_USER_ID", SqlDbType.BigInt).Value = (long)userId;
            insert.Parameters.Add("@ERSTELLT_DATUM", SqlDbType.DateTimeOffset).Value = DateTimeOffset.Now;
            largeData.dataId = (ulong)Convert.ToInt64(DbBefehl.Execute(insert, "FehlerDbLargeDataHinzufuegen", true));
            return largeData.dataId;
        }

        private static SqlCommand Befehl(string sql, LargeData largeData)
        {
            SqlCommand cmd = DbBefehl.Command(sql);
            cmd.Parameters.Add("@TYP", SqlDbType.Int).Value = largeData.BerichtTyp;
            cmd.Parameters.Add("@NAME", SqlDbType.NVarChar).Value = largeData.name ?? string.Empty;
            cmd.Parameters.Add("@DATA", SqlDbType.VarBinary).Value = (object)largeData.data ?? DBNull.Value;
            cmd.Parameters.Add("@CONTEXT_TYP", SqlDbType.TinyInt).Value = (byte)largeData.ContextTyp;
            cmd.Parameters.Add("@OWNER_ID", SqlDbType.BigInt).Value = (long)largeData.OwnerId;
            cmd.Parameters.Add("@FORMAT_TYP", SqlDbType.TinyInt).Value = (byte)largeData.FileTyp;
            return cmd;
        }
    }
}
