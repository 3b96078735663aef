using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Evrolor.CommonDatabase.Core;
using EvroLor.CommonDatabase;
using EvroLor.Utils;

namespace Evrolor.CommonDatabase
{
    /// <summary>
    /// The stored balances of the overtime accounts (table TimeUeberstunden): one per employee,
    /// account and month, in hours, set by the month closing or by hand.
    /// </summary>
    public class UeberstundenDB : BaseDB
    {
        private const string SQL_SELECT_STAND = "SELECT TOP 1 * FROM " + DBConst.TABLE_UEBERSTUNDEN + " WHERE userID = @USER_ID AND kontoTyp = @KONTO_TYP "
            + "AND monat >= @VON AND monat < @BIS ORDER BY monat DESC";

        /// <summary>
        /// The balance stored for the month of monat ("id" 0 when there is none; "kontostand" as
        /// TimeSpan, "monat", "kommentar", "abschlussdatum"). With nurDiesenMonat false the latest
        /// balance stored up to that month.
        /// </summary>
        public static StringHashMap GetUeberstundenkontoStandDesMitarbeitersZumMonat(ulong mitarbeiterId, DateTime monat, UeberstundenkontoTyp kontoTyp, bool nurDiesenMonat)
        {
            DateTime monatsanfang = new DateTime(monat.Year, monat.Month, 1);
            SqlCommand cmd = DbBefehl.Command(SQL_SELECT_STAND);
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)mitarbeiterId;
            cmd.Parameters.Add("@KONTO_TYP", SqlDbType.Int).Value = (int)kontoTyp;
            cmd.Parameters.Add("@VON", SqlDbType.DateTime).Value = nurDiesenMonat ? monatsanfang : new DateTime(1753, 1, 1);
            cmd.Parameters.Add("@BIS", SqlDbType.DateTime).Value = monatsanfang.AddMonths(1);
            List<StringHashMap> staende = DbBefehl.Read(cmd, "FehlerDbGetUeberstundenkontoStand", r =>
            {
                StringHashMap stand = new StringHashMap();
                stand.Add("id", (long)r["id"]);
                stand.Add("kontostand", TimeSpan.FromHours((double)r["kontostand"]));
                stand.Add("monat", (DateTime)r["monat"]);
                stand.Add("kommentar", r["kommentar"] == DBNull.Value ? null : (string)r["kommentar"]);
                stand.Add("abschlussdatum", r["abschlussdatum"] == DBNull.Value ? (DateTime?)null : (DateTime)r["abschlussdatum"]);
                return stand;
            });
            if (staende.Count > 0)
            {
                return staende[0];
            }
            StringHashMap keiner = new StringHashMap();
            keiner.Add("id", 0L);
            keiner.Add("kontostand", TimeSpan.Zero);
            return keiner;
        }
    }
}
