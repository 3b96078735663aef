/*
 * Reads and writes the surcharge rates in table TimeZuschlag, where a row is identified by its
 * combination and the day it starts to apply. ErmittleZuschlaege loads every row into a settings
 * list, while ZuschlagSpeichern first looks up the rows for the combination and day, then deletes
 * them for a rate of 0, updates the first one found, or inserts a new row when none exists. Start
 * dates are cut to the day both in the lookup and in the insert, so a stored row is always found
 * again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using EvroLor.Utils;

namespace EvroLor.CommonDatabase
{
    public partial class ZuschlagDB
    {
        /// <summary>
        /// Sorting by gueltigVon makes the list come back with the earliest start date first.
        /// </summary>
        private const string SQL_SELECT_ZUSCHLAEGE = "SELECT * FROM TimeZuschlag ORDER BY gueltigVon";

        private const string SQL_SELECT_ZUSCHLAG = "SELECT id FROM TimeZuschlag WHERE comb = @COMB AND gueltigVon = @GUELTIG_VON";

        private const string SQL_INSERT_ZUSCHLAG = "INSERT INTO TimeZuschlag (comb, prozent, isTaxFree, gueltigVon, erstelltUserID, erstelltAm, geaendertUserID, geaendertAm) "
            + "VALUES (@COMB, @PROZENT, @TAX_FREE, @GUELTIG_VON, @ERSTELLT_USER_ID, @ERSTELLT_DATUM, @GEAENDERT_USER_ID, @GEAENDERT_DATUM)";

        private const string SQL_UPDATE_ZUSCHLAG = "UPDATE TimeZuschlag SET prozent = @PROZENT, isTaxFree = @TAX_FREE, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE id = @ID";

        private const string SQL_DELETE_ZUSCHLAG = "DELETE FROM TimeZuschlag WHERE id = @ID";

        public static ZuschlagEinstellungen ErmittleZuschlaege()
        {
            ZuschlagEinstellungen result = new ZuschlagEinstellungen();
            // Only combination, rate, tax flag and start date are read; the row id and the
            // tracking columns stay in the database.
            result.AddRange(DbBefehl.Read(DbBefehl.Command(SQL_SELECT_ZUSCHLAEGE), "FehlerDbGetZuschlag", r => new Zuschlag
            {
                Comb = (ZuschlagComb)(int)r["comb"],
                Prozent = (int)r["prozent"],
                IsTaxFree = (bool)r["isTaxFree"],
                GueltigVon = (DateTime)r["gueltigVon"]
            }));
            return result;
        }

        /// <summary>
        /// Sets the rate of the combination from its date on; a rate of 0 percent removes it.
        /// </summary>
        public static void ZuschlagSpeichern(Zuschlag zuschlag)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_SELECT_ZUSCHLAG);
            cmd.Parameters.Add("@COMB", SqlDbType.Int).Value = (int)zuschlag.Comb;
            // Cutting to the day means a start of 14:30 and one of 00:00 on the same day look for
            // the same row.
            cmd.Parameters.Add("@GUELTIG_VON", SqlDbType.DateTime).Value = zuschlag.GueltigVon.Date;
            List<long> ids = DbBefehl.Read(cmd, "FehlerDbGetZuschlag", r => (long)r["id"]);

            // A rate of 0 deletes every row found for the combination and day; when none is found
            // nothing happens.
            if (zuschlag.Prozent == 0)
            {
                foreach (long id in ids)
                {
                    cmd = DbBefehl.Command(SQL_DELETE_ZUSCHLAG);
                    cmd.Parameters.Add("@ID", SqlDbType.BigInt).Value = id;
                    DbBefehl.Execute(cmd, "FehlerDbSaveZuschlag", false);
                }
                return;
            }

            // The update changes only ids[0], keeping its combination and start date, and sets the
            // rate, the tax flag and who changed it when.
            cmd = DbBefehl.Command(ids.Count > 0 ? SQL_UPDATE_ZUSCHLAG : SQL_INSERT_ZUSCHLAG);
            cmd.Parameters.Add("@PROZENT", SqlDbType.Int).Value = zuschlag.Prozent;
            cmd.Parameters.Add("@TAX_FREE", SqlDbType.Bit).Value = zuschlag.IsTaxFree;
            if (ids.Count > 0)
            {
                cmd.Parameters.Add("@ID", SqlDbType.BigInt).Value = ids[0];
                AddTrackingDataUpdate(cmd);
            }
            else
            {
                cmd.Parameters.Add("@COMB", SqlDbType.Int).Value = (int)zuschlag.Comb;
                // The same day-cut value as in the lookup, so that the next save for this day
                // finds the row and updates it.
                cmd.Parameters.Add("@GUELTIG_VON", SqlDbType.DateTime).Value = zuschlag.GueltigVon.Date;
                AddTrackingDataInsert(cmd);
            }
            DbBefehl.Execute(cmd, "FehlerDbSaveZuschlag", false);
        }
    }
}
