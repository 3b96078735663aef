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
    /// The month closing of the time accounts: the balance of a month (TimeUeberstunden, month as
    /// its first day, in hours; closed when it has an abschlussdatum), the release of a month
    /// (TimeMonatsfreigabe), the surcharges saved with a closing (TimeZuschlagMonat) and the stored
    /// working-time balance of an employee (TimeShadowUeberstunden).
    /// </summary>
    public class MonatsabschlussDB : BaseDB
    {
        private const string SQL_SELECT_STAENDE = "SELECT * FROM TimeUeberstunden WHERE userID = @USER_ID AND kontoTyp = @KONTO_TYP ORDER BY monat";

        private const string SQL_INSERT_STAND = "INSERT INTO TimeUeberstunden (userID, monat, kontoTyp, kontostand, kommentar, abschlussdatum, erstelltUserID, erstelltAm, geaendertUserID, geaendertAm) "
            + "VALUES (@USER_ID, @MONAT, @KONTO_TYP, @KONTOSTAND, @KOMMENTAR, @ABSCHLUSSDATUM, @ERSTELLT_USER_ID, @ERSTELLT_DATUM, @GEAENDERT_USER_ID, @GEAENDERT_DATUM)";

        private const string SQL_UPDATE_STAND = "UPDATE TimeUeberstunden SET kontostand = @KONTOSTAND, kommentar = @KOMMENTAR, abschlussdatum = @ABSCHLUSSDATUM, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM "
            + "WHERE id = @ID";

        private const string SQL_SELECT_FREIGABE = "SELECT COUNT(*) FROM TimeMonatsfreigabe WHERE userID = @USER_ID AND monat = @MONAT";

        private const string SQL_INSERT_FREIGABE = "INSERT INTO TimeMonatsfreigabe (userID, monat, kommentar, erstelltUserID, erstelltAm) VALUES (@USER_ID, @MONAT, @KOMMENTAR, @ERSTELLT_USER_ID, @ERSTELLT_DATUM)";

        private const string SQL_DELETE_ZUSCHLAEGE = "DELETE FROM TimeZuschlagMonat WHERE userID = @USER_ID AND monat = @MONAT";

        private const string SQL_INSERT_ZUSCHLAG_MONAT = "INSERT INTO TimeZuschlagMonat (userID, monat, tag, comb, period, isTaxFree, wert) VALUES (@USER_ID, @MONAT, @TAG, @COMB, @PERIOD, @TAX_FREE, @WERT)";

        private const string SQL_SELECT_SHADOW = "SELECT * FROM TimeShadowUeberstunden WHERE userID = @USER_ID";

        private const string SQL_INSERT_SHADOW = "INSERT INTO TimeShadowUeberstunden (userID, needRecalculation, saldo, berechnetAm) VALUES (@USER_ID, @NEED, @SALDO, @BERECHNET_AM)";

        private const string SQL_UPDATE_SHADOW_NEED = "UPDATE TimeShadowUeberstunden SET needRecalculation = 1 WHERE userID = @USER_ID";

        private const string SQL_UPDATE_SHADOW_SALDO = "UPDATE TimeShadowUeberstunden SET needRecalculation = 0, saldo = @SALDO, berechnetAm = @BERECHNET_AM WHERE userID = @USER_ID";

        /// <summary>
        /// The first day of the month of the date.
        /// </summary>
        public static DateTime Monatsanfang(DateTime datum)
        {
            return new DateTime(datum.Year, datum.Month, 1);
        }

        /// <summary>
        /// All stored balances of the employee's account, oldest month first.
        /// </summary>
        public static List<Kontostand> ErmittleKontostaende(ulong userId, UeberstundenkontoTyp kontoTyp = UeberstundenkontoTyp.Standardkonto)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_SELECT_STAENDE);
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
            cmd.Parameters.Add("@KONTO_TYP", SqlDbType.Int).Value = (int)kontoTyp;
            return DbBefehl.Read(cmd, "FehlerDbGetUeberstundenkontoStand", r => new Kontostand
            {
                Id = (long)r["id"],
                Monat = (DateTime)r["monat"],
                Stand = (double)r["kontostand"],
                Kommentar = r["kommentar"] == DBNull.Value ? null : (string)r["kommentar"],
                Abschlussdatum = r["abschlussdatum"] == DBNull.Value ? (DateTime?)null : (DateTime)r["abschlussdatum"]
            });
        }

        /// <summary>
        /// The balance stored for the month of monat, or null.
        /// </summary>
        public static Kontostand ErmittleKontostand(ulong userId, DateTime monat)
        {
            DateTime anfang = Monatsanfang(monat);
            return ErmittleKontostaende(userId).Find(k => k.Monat == anfang);
        }

        /// <summary>
        /// Stores the balance of the month; an existing row of the month is overwritten. With an
        /// abschlussdatum the month counts as closed.
        /// </summary>
        public static void KontostandSpeichern(ulong userId, DateTime monat, double stand, string kommentar, DateTime? abschlussdatum)
        {
            Kontostand vorhanden = ErmittleKontostand(userId, monat);
            SqlCommand cmd = DbBefehl.Command(vorhanden == null ? SQL_INSERT_STAND : SQL_UPDATE_STAND);
            cmd.Parameters.Add("@KONTOSTAND", SqlDbType.Float).Value = stand;
            cmd.Parameters.Add("@KOMMENTAR", SqlDbType.NVarChar).Value = (object)kommentar ?? DBNull.Value;
            cmd.Parameters.Add("@ABSCHLUSSDATUM", SqlDbType.DateTime).Value = (object)abschlussdatum ?? DBNull.Value;
            if (vorhanden == null)
            {
                cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
                cmd.Parameters.Add("@MONAT", SqlDbType.DateTime).Value = Monatsanfang(monat);
                cmd.Parameters.Add("@KONTO_TYP", SqlDbType.Int).Value = (int)UeberstundenkontoTyp.Standardkonto;
                AddTrackingDataInsert(cmd);
            }
            else
            {
                cmd.Parameters.Add("@ID", SqlDbType.BigInt).Value = vorhanden.Id;
                AddTrackingDataUpdate(cmd);
            }
            DbBefehl.Execute(cmd, "FehlerDbSaveUeberstundenkontoStand", false);
        }

        public static bool IstFreigegeben(ulong userId, DateTime monat)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_SELECT_FREIGABE);
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
            cmd.Parameters.Add("@MONAT", SqlDbType.DateTime).Value = Monatsanfang(monat);
            return Convert.ToInt32(DbBefehl.Execute(cmd, "FehlerDbGetMonatsfreigabe", true)) > 0;
        }

        public static void FreigabeSpeichern(ulong userId, DateTime monat, string kommentar)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_INSERT_FREIGABE);
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
            cmd.Parameters.Add("@MONAT", SqlDbType.DateTime).Value = Monatsanfang(monat);
            cmd.Parameters.Add("@KOMMENTAR", SqlDbType.NVarChar).Value = (object)kommentar ?? DBNull.Value;
            AddTrackingDataInsertOnly(cmd);
            DbBefehl.Execute(cmd, "FehlerDbSaveMonatsfreigabe", false);
        }

        /// <summary>
        /// Replaces the surcharges saved for the month.
        /// </summary>
        public static void ZuschlaegeSpeichern(ulong userId, DateTime monat, IEnumerable<ZuschlagProTag> zuschlaege)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_DELETE_ZUSCHLAEGE);
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
            cmd.Parameters.Add("@MONAT", SqlDbType.DateTime).Value = Monatsanfang(monat);
            DbBefehl.Execute(cmd, "FehlerDbSaveZuschlaege", false);
            foreach (ZuschlagProTag z in zuschlaege)
            {
                cmd = DbBefehl.Command(SQL_INSERT_ZUSCHLAG_MONAT);
                cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
                cmd.Parameters.Add("@MONAT", SqlDbType.DateTime).Value = Monatsanfang(monat);
                cmd.Parameters.Add("@TAG", SqlDbType.DateTime).Value = z.Tag.Date;
                cmd.Parameters.Add("@COMB", SqlDbType.Int).Value = (int)z.Comb;
                cmd.Parameters.Add("@PERIOD", SqlDbType.Int).Value = (int)z.Period;
                cmd.Parameters.Add("@TAX_FREE", SqlDbType.Bit).Value = z.IsTaxFree;
                cmd.Parameters.Add("@WERT", SqlDbType.BigInt).Value = z.Value.Ticks;
                DbBefehl.Execute(cmd, "FehlerDbSaveZuschlaege", false);
            }
        }

        /// <summary>
        /// The stored working-time balance of the employee (hours), or null when there is none or
        /// it is marked out of date.
        /// </summary>
        public static double? ErmittleGueltigenSaldo(ulong userId)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_SELECT_SHADOW);
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
            List<double?> liste = DbBefehl.Read(cmd, "FehlerDbGetSchattensaldo", r =>
                (bool)r["needRecalculation"] || r["saldo"] == DBNull.Value ? (double?)null : (double)r["saldo"]);
            return liste.Count > 0 ? liste[0] : null;
        }

        public static void SaldoAlsVeraltetMarkieren(ulong userId)
        {
            if (!ShadowVorhanden(userId))
            {
                ShadowEinfuegen(userId, true, null);
                return;
            }
            SqlCommand cmd = DbBefehl.Command(SQL_UPDATE_SHADOW_NEED);
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
            DbBefehl.Execute(cmd, "FehlerDbSaveSchattensaldo", false);
        }

        public static void SaldoSpeichern(ulong userId, double saldo)
        {
            if (!ShadowVorhanden(userId))
            {
                ShadowEinfuegen(userId, false, saldo);
                return;
            }
            SqlCommand cmd = DbBefehl.Command(SQL_UPDATE_SHADOW_SALDO);
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
            cmd.Parameters.Add("@SALDO", SqlDbType.Float).Value = saldo;
            cmd.Parameters.Add("@BERECHNET_AM", SqlDbType.DateTimeOffset).Value = DateTimeOffset.Now;
            DbBefehl.Execute(cmd, "FehlerDbSaveSchattensaldo", false);
        }

        private static bool ShadowVorhanden(ulong userId)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_SELECT_SHADOW);
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
            return DbBefehl.Read(cmd, "FehlerDbGetSchattensaldo", r => true).Count > 0;
        }

        private static void ShadowEinfuegen(ulong userId, bool need, double? saldo)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_INSERT_SHADOW);
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
            cmd.Parameters.Add("@NEED", SqlDbType.Bit).Value = need;
            cmd.Parameters.Add("@SALDO", SqlDbType.Float).Value = (object)saldo ?? DBNull.Value;
            cmd.Parameters.Add("@BERECHNET_AM", SqlDbType.DateTimeOffset).Value = saldo.HasValue ? (object)DateTimeOffset.Now : DBNull.Value;
            DbBefehl.Execute(cmd, "FehlerDbSaveSchattensaldo", false);
        }

        /// <summary>
        /// A stored balance of an account month.
        /// </summary>
        public class Kontostand
        {
            public long Id { get; set; }

            public DateTime Monat { get; set; }

            public double Stand { get; set; }

            public string Kommentar { get; set; }

            public DateTime? Abschlussdatum { get; set; }

            public bool IstAbgeschlossen
            {
                get { return Abschlussdatum.HasValue; }
            }
        }
    }
}
