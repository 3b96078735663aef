using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using EvroLor.CommonDatabase;

namespace Evrolor.Zeiterfassung.Database.SyncWawi
{
    /// <summary>
    /// The customers (TimeKunde) as they are written from the program or from the merchandise
    /// management (Wawi): new customers get their id back in Kunde.ID.
    /// </summary>
    public class WawiSyncDB : BaseDB
    {
        private const string SQL_INSERT_KUNDE = "INSERT INTO TimeKunde (wawiID, bezeichnung, aktiv) VALUES (@WAWI_ID, @BEZEICHNUNG, @AKTIV);SELECT SCOPE_IDENTITY()";

        private const string SQL_UPDATE_KUNDE_OHNE_WAWI = "UPDATE TimeKunde SET bezeichnung = @BEZEICHNUNG, aktiv = @AKTIV WHERE id = @ID";

        public static void InsertKunden(List<Kunde> kunden)
        {
            foreach (Kunde kunde in kunden)
            {
                SqlCommand cmd = DbBefehl.Command(SQL_INSERT_KUNDE);
                cmd.Parameters.Add("@WAWI_ID", SqlDbType.BigInt).Value = kunde.WawiID;
                cmd.Parameters.Add("@BEZEICHNUNG", SqlDbType.NVarChar).Value = kunde.Bezeichnung ?? "";
                cmd.Parameters.Add("@AKTIV", SqlDbType.Bit).Value = kunde.Aktiv;
                kunde.ID = Convert.ToInt64(DbBefehl.Execute(cmd, "FehlerDbInsertKunde", true));
            }
        }

        /// <summary>
        /// Changes name and active flag; the Wawi number of the customer stays as it is.
        /// </summary>
        public static void UpdateKundenOhneWaWi(List<Kunde> kunden)
        {
            foreach (Kunde kunde in kunden)
            {
                SqlCommand cmd = DbBefehl.Command(SQL_UPDATE_KUNDE_OHNE_WAWI);
                cmd.Parameters.Add("@ID", SqlDbType.BigInt).Value = kunde.ID;
                cmd.Parameters.Add("@BEZEICHNUNG", SqlDbType.NVarChar).Value = kunde.Bezeichnung ?? "";
                cmd.Parameters.Add("@AKTIV", SqlDbType.Bit).Value = kunde.Aktiv;
                DbBefehl.Execute(cmd, "FehlerDbUpdateKunde", false);
            }
        }
    }
}
