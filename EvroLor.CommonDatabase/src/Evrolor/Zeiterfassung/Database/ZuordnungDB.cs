/*
 * Maintains the many-to-many links between customers and users, customers and types, and projects
 * and types. Each link kind has four statements: an insert, a soft removal and one read from each
 * side. All writes go through Schreiben, which runs one statement per id inside a single
 * transaction and adds the tracking parameters. All reads go through Lesen, which returns the
 * aliased column wert as long. The public methods convert ids between the caller's types and long
 * with Ids and ConvertAll.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Evrolor.CommonDatabase;
using EvroLor.CommonDatabase;
using EvroLor.Utils.Data.BL;
using SystemException = Evrolor.Zeiterfassung.Data.Exceptions.SystemException;

namespace Evrolor.Zeiterfassung.Database
{
    /// <summary>
    /// The assignments of employees and activity types to customers (Time_Kunde_User,
    /// Time_Kunde_Type) and of types to projects (Time_Projekt_Type). Like the project
    /// assignments of ProjektDB a removal sets deleted = 1, and assigning again adds a new row.
    /// </summary>
    public class ZuordnungDB : BaseDB
    {
        /// <summary>
        /// Nothing here checks for an existing active row, and the reads have no DISTINCT, so each
        /// active row for a pair yields one value.
        /// </summary>
        private const string SQL_KUNDE_USER_ZUORDNEN = "INSERT INTO Time_Kunde_User (kundeId, userId, erstelltUserID, erstelltAm, geaendertUserID, geaendertAm) VALUES (@A, @B, @ERSTELLT_USER_ID, @ERSTELLT_DATUM, @GEAENDERT_USER_ID, @GEAENDERT_DATUM)";
        /// <summary>
        /// Only active rows (deleted = 0) are marked. Removing a pair that is not assigned updates
        /// no row and raises no error.
        /// </summary>
        private const string SQL_KUNDE_USER_ENTFERNEN = "UPDATE Time_Kunde_User SET deleted = 1, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE kundeId = @A AND userId = @B AND deleted = 0";
        /// <summary>
        /// The wert alias lets the single reader Lesen serve every select of this class.
        /// </summary>
        private const string SQL_USER_DES_KUNDEN = "SELECT userId AS wert FROM Time_Kunde_User WHERE kundeId = @ID AND deleted = 0";
        private const string SQL_KUNDEN_DES_USERS = "SELECT kundeId AS wert FROM Time_Kunde_User WHERE userId = @ID AND deleted = 0";

        private const string SQL_KUNDE_TYP_ZUORDNEN = "INSERT INTO Time_Kunde_Type (kundeId, typeId, erstelltUserID, erstelltAm, geaendertUserID, geaendertAm) VALUES (@A, @B, @ERSTELLT_USER_ID, @ERSTELLT_DATUM, @GEAENDERT_USER_ID, @GEAENDERT_DATUM)";
        private const string SQL_KUNDE_TYP_ENTFERNEN = "UPDATE Time_Kunde_Type SET deleted = 1, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE kundeId = @A AND typeId = @B AND deleted = 0";
        private const string SQL_TYPEN_DES_KUNDEN = "SELECT typeId AS wert FROM Time_Kunde_Type WHERE kundeId = @ID AND deleted = 0";
        private const string SQL_KUNDEN_DES_TYPS = "SELECT kundeId AS wert FROM Time_Kunde_Type WHERE typeId = @ID AND deleted = 0";

        private const string SQL_PROJEKT_TYP_ZUORDNEN = "INSERT INTO Time_Projekt_Type (projektId, typeId, erstelltUserID, erstelltAm, geaendertUserID, geaendertAm) VALUES (@A, @B, @ERSTELLT_USER_ID, @ERSTELLT_DATUM, @GEAENDERT_USER_ID, @GEAENDERT_DATUM)";
        private const string SQL_PROJEKT_TYP_ENTFERNEN = "UPDATE Time_Projekt_Type SET deleted = 1, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE projektId = @A AND typeId = @B AND deleted = 0";
        private const string SQL_TYPEN_DES_PROJEKTS = "SELECT typeId AS wert FROM Time_Projekt_Type WHERE projektId = @ID AND deleted = 0";
        private const string SQL_PROJEKTE_DES_TYPS = "SELECT projektId AS wert FROM Time_Projekt_Type WHERE typeId = @ID AND deleted = 0";

        public static bool MitarbeiterKundeZuordnen(long kundeId, IEnumerable<ulong> userIds)
        {
            return Schreiben(SQL_KUNDE_USER_ZUORDNEN, kundeId, Ids(userIds), true, "FehlerDbInsertKundenzuordnung");
        }

        public static bool MitarbeiterKundeNichtZuordnen(long kundeId, IEnumerable<ulong> userIds)
        {
            return Schreiben(SQL_KUNDE_USER_ENTFERNEN, kundeId, Ids(userIds), false, "FehlerDbInsertKundenzuordnung");
        }

        public static List<ulong> MitarbeiterDesKunden(long kundeId)
        {
            // Ids come back as long and are cast to ulong here.
            return Lesen(SQL_USER_DES_KUNDEN, kundeId).ConvertAll(w => (ulong)w);
        }

        public static List<long> KundenDesMitarbeiters(ulong userId)
        {
            return Lesen(SQL_KUNDEN_DES_USERS, (long)userId);
        }

        public static bool TypenKundeZuordnen(long kundeId, IEnumerable<int> typIds)
        {
            return Schreiben(SQL_KUNDE_TYP_ZUORDNEN, kundeId, Ids(typIds), true, "FehlerDbInsertTypenzuordnung");
        }

        public static bool TypenKundeNichtZuordnen(long kundeId, IEnumerable<int> typIds)
        {
            return Schreiben(SQL_KUNDE_TYP_ENTFERNEN, kundeId, Ids(typIds), false, "FehlerDbInsertTypenzuordnung");
        }

        public static List<int> TypenDesKunden(long kundeId)
        {
            // typeId values are narrowed from long back to int.
            return Lesen(SQL_TYPEN_DES_KUNDEN, kundeId).ConvertAll(w => (int)w);
        }

        public static List<long> KundenDesTyps(int typId)
        {
            return Lesen(SQL_KUNDEN_DES_TYPS, typId);
        }

        public static bool TypenProjektZuordnen(int projektId, IEnumerable<int> typIds)
        {
            return Schreiben(SQL_PROJEKT_TYP_ZUORDNEN, projektId, Ids(typIds), true, "FehlerDbInsertTypenzuordnung");
        }

        public static bool TypenProjektNichtZuordnen(int projektId, IEnumerable<int> typIds)
        {
            return Schreiben(SQL_PROJEKT_TYP_ENTFERNEN, projektId, Ids(typIds), false, "FehlerDbInsertTypenzuordnung");
        }

        public static List<int> TypenDesProjekts(int projektId)
        {
            return Lesen(SQL_TYPEN_DES_PROJEKTS, projektId).ConvertAll(w => (int)w);
        }

        public static List<int> ProjekteDesTyps(int typId)
        {
            return Lesen(SQL_PROJEKTE_DES_TYPS, typId).ConvertAll(w => (int)w);
        }

        /// <summary>
        /// Convert.ToInt64 accepts both the ulong user ids and the int type ids. A ulong above
        /// long.MaxValue throws OverflowException before any database work starts.
        /// </summary>
        private static List<long> Ids<T>(IEnumerable<T> ids)
        {
            List<long> result = new List<long>();
            foreach (T id in ids)
            {
                result.Add(Convert.ToInt64(id));
            }
            return result;
        }

        private static List<long> Lesen(string sql, long id)
        {
            SqlCommand cmd = DbBefehl.Command(sql);
            cmd.Parameters.Add("@ID", SqlDbType.BigInt).Value = id;
            // Convert.ToInt64 reads the value whether the column behind wert is int or bigint.
            return DbBefehl.Read(cmd, "FehlerDbGetZuordnung", r => Convert.ToInt64(r["wert"]));
        }

        /// <summary>
        /// Runs the statement once per id in one transaction: all or none are written.
        /// </summary>
        private static bool Schreiben(string sql, long a, List<long> ids, bool einfuegen, string fehlerKey)
        {
            using (SqlConnection con = new SqlConnection(SingletoneDBConnection.Instance.connectionString))
            {
                con.Open();
                // One transaction covers every id, so a failure on the third of five ids also
                // undoes the first two.
                SqlTransaction tx = con.BeginTransaction("X");
                try
                {
                    SqlCommand cmd = new SqlCommand();
                    cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;
                    cmd.Connection = con;
                    cmd.Transaction = tx;
                    foreach (long b in ids)
                    {
                        cmd.CommandText = sql;
                        // The one command is reused for every id. Clearing the parameters means
                        // each run carries exactly one @A, one @B and one set of tracking
                        // parameters.
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add("@A", SqlDbType.BigInt).Value = a;
                        cmd.Parameters.Add("@B", SqlDbType.BigInt).Value = b;
                        // The insert statements need both the created and the changed tracking
                        // values, while the soft-removal updates need only the changed ones;
                        // einfuegen picks the matching helper.
                        if (einfuegen)
                        {
                            AddTrackingDataInsert(cmd);
                        }
                        else
                        {
                            AddTrackingDataUpdate(cmd);
                        }
                        cmd.ExecuteNonQuery();
                    }
                    tx.Commit();
                }
                catch (Exception exc)
                {
                    // A failed rollback is only logged. The original exception is then logged too
                    // and rethrown as SystemException, with fehlerKey and the cause attached.
                    try
                    {
                        tx.Rollback();
                    }
                    catch (Exception exc1)
                    {
                        AppLogManager.Error(exc1);
                    }
                    AppLogManager.Error(exc);
                    throw new SystemException(fehlerKey, exc);
                }
                finally
                {
                    con.Close();
                }
            }
            // Reached only after the commit; every failure leaves through the exception, so the
            // method never returns false. An empty id list still opens a connection, commits an
            // empty transaction and returns true.
            return true;
        }
    }
}
