/*
 * Reads and writes time profiles in the Zeitprofil table: inserting or updating a profile, marking
 * it as deleted, listing profiles, listing the context ids that groups are assigned to, and
 * building an in-memory default profile. Each database method creates its own SqlCommand with
 * SQL_COMMAND_TIME_OUT and its own SqlConnection from the singleton connection string. It opens
 * the connection only after the parameters are set, logs any exception through AppLogManager,
 * rethrows it wrapped in the Zeiterfassung SystemException with a fixed text, and closes the
 * connection in finally. Saving and reading follow the same rule for time pairs: a pair is stored
 * only when both ends are set, and it is read back as an empty UhrzeitPaar otherwise. The default
 * profile builds all its times on STANDARD_DATUM, which is also handed out to callers so they use
 * the same date part.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Evrolor.Common.Core;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Exceptions;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;

namespace EvroLor.CommonDatabase
{
    /// <summary>
    /// Holds only static members; the base class BaseDB supplies SQL_COMMAND_TIME_OUT and the
    /// tracking helpers AddTrackingDataInsert and AddTrackingDataUpdate used below.
    /// </summary>
    public class ZeitprofilDB : Evrolor.CommonDatabase.BaseDB
    {
        #region Constant

        /// <summary>
        /// Insert statement. It is batched with SELECT SCOPE_IDENTITY() so that ExecuteScalar
        /// returns the identity created by this insert in the same scope. The column list and the
        /// VALUES list must stay in the same order, pair by pair. The parameter names match those
        /// of the update statement, so one parameter block serves both.
        /// </summary>
        private const string SQL_ZEITPROFIL_ERSTELLEN = @"INSERT INTO Zeitprofil (" +
                                                        "bezeichnung, " +
                                                        "kurzbezeichnung, " +
                                                        "kommentar, " +
                                                        "aktiv, " +
                                                        "arbeitszeit, " +
                                                        "vorrangFeiertage, " +
                                                        "vorrangSonntag, " +
                                                        "vFarbe, " +
                                                        "hFarbe, " +
                                                        "vonArbeitZeitMo, " +
                                                        "bisArbeitZeitMo, " +
                                                        "vonArbeitZeitDi, " +
                                                        "bisArbeitZeitDi, " +
                                                        "vonArbeitZeitMi, " +
                                                        "bisArbeitZeitMi, " +
                                                        "vonArbeitZeitDo, " +
                                                        "bisArbeitZeitDo, " +
                                                        "vonArbeitZeitFr, " +
                                                        "bisArbeitZeitFr, " +
                                                        "vonArbeitZeitSa, " +
                                                        "bisArbeitZeitSa, " +
                                                        "vonArbeitZeitSo, " +
                                                        "bisArbeitZeitSo, " +
                                                        "vonPauseZeit, " +
                                                        "bisPauseZeit, " +
                                                        "vonPause2Zeit, " +
                                                        "bisPause2Zeit, " +
                                                        "dauer, " +
                                                        "prioritaet, " +
                                                        "erstelltUserID, " +
                                                        "erstelltAm, " +
                                                        "geaendertUserID, " +
                                                        "geaendertAm" +
                                                        ") VALUES (" +
                                                        "@BEZEICHNUNG, " +
                                                        "@KURZBEZEICHNUNG, " +
                                                        "@KOMMENTAR, " +
                                                        "@AKTIV, " +
                                                        "@ARBEITSZEIT, " +
                                                        "@VORRANG_FEIERTAGE, " +
                                                        "@VORRANG_SONNTAG, " +
                                                        "@VFARBE, " +
                                                        "@HFARBE, " +
                                                        "@VON_AZ_MO, " +
                                                        "@BIS_AZ_MO, " +
                                                        "@VON_AZ_DI, " +
                                                        "@BIS_AZ_DI, " +
                                                        "@VON_AZ_MI, " +
                                                        "@BIS_AZ_MI, " +
                                                        "@VON_AZ_DO, " +
                                                        "@BIS_AZ_DO, " +
                                                        "@VON_AZ_FR, " +
                                                        "@BIS_AZ_FR, " +
                                                        "@VON_AZ_SA, " +
                                                        "@BIS_AZ_SA, " +
                                                        "@VON_AZ_SO, " +
                                                        "@BIS_AZ_SO, " +
                                                        "@VON_PAUSE_ZEIT, " +
                                                        "@BIS_PAUSE_ZEIT, " +
                                                        "@VON_PAUSE2_ZEIT, " +
                                                        "@BIS_PAUSE2_ZEIT, " +
                                                        "@DAUER, " +
                                                        "@PRIORITAET, " +
                                                        "@ERSTELLT_USER_ID, " +
                                                        "@ERSTELLT_DATUM, " +
                                                        "@GEAENDERT_USER_ID, " +
                                                        "@GEAENDERT_DATUM);" +
                                                        "SELECT SCOPE_IDENTITY()";

        private const string SQL_ZEITPROFIL_AENDERN = @"UPDATE Zeitprofil SET " +
                                                      "bezeichnung = @BEZEICHNUNG, " +
                                                      "kurzbezeichnung = @KURZBEZEICHNUNG, " +
                                                      "kommentar = @KOMMENTAR, " +
                                                      "aktiv = @AKTIV, " +
                                                      "arbeitszeit = @ARBEITSZEIT, " +
                                                      "vorrangFeiertage = @VORRANG_FEIERTAGE, " +
                                                      "vorrangSonntag = @VORRANG_SONNTAG, " +
                                                      "vFarbe = @VFARBE, " +
                                                      "hFarbe = @HFARBE, " + 
                                                      "vonArbeitZeitMo = @VON_AZ_MO, " +
                                                      "bisArbeitZeitMo = @BIS_AZ_MO, " +
                                                      "vonArbeitZeitDi = @VON_AZ_DI, " +
                                                      "bisArbeitZeitDi = @BIS_AZ_DI, " +
                                                      "vonArbeitZeitMi = @VON_AZ_MI, " +
                                                      "bisArbeitZeitMi = @BIS_AZ_MI, " +
                                                      "vonArbeitZeitDo = @VON_AZ_DO, " +
                                                      "bisArbeitZeitDo = @BIS_AZ_DO, " +
                                                      "vonArbeitZeitFr = @VON_AZ_FR, " +
                                                      "bisArbeitZeitFr = @BIS_AZ_FR, " +
                                                      "vonArbeitZeitSa = @VON_AZ_SA, " +
                                                      "bisArbeitZeitSa = @BIS_AZ_SA, " +
                                                      "vonArbeitZeitSo = @VON_AZ_SO, " +
                                                      "bisArbeitZeitSo = @BIS_AZ_SO, " +
                                                      "vonPauseZeit = @VON_PAUSE_ZEIT, " +
                                                      "bisPauseZeit = @BIS_PAUSE_ZEIT, " +
                                                      "vonPause2Zeit = @VON_PAUSE2_ZEIT, " +
                                                      "bisPause2Zeit = @BIS_PAUSE2_ZEIT, " +
                                                      "dauer = @DAUER, " +
                                                      "prioritaet = @PRIORITAET, " +
                                                      "geaendertUserID = @GEAENDERT_USER_ID, " +
                                                      "geaendertAm = @GEAENDERT_DATUM " +
                                                      "WHERE id = @ID";
        
        /// <summary>
        /// Soft delete: the row stays in the table with geloescht = 1 and fresh change tracking.
        /// The AuchGeloeschte listing therefore still returns it.
        /// </summary>
        private const string SQL_ZEITPROFIL_LOESCHEN = @"UPDATE Zeitprofil SET geloescht = 1, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE id = @ID";

        /// <summary>
        /// Lists every row with a positive id, including rows marked as deleted; rows with id 0 or
        /// below are never returned by either list query.
        /// </summary>
        private const string SQL_SELECT_ALLE_ZEITPROFILE_AUCH_GELOESCHTE = @"SELECT * FROM Zeitprofil WHERE id > 0";

        /// <summary>
        /// Same as the query above, but limited to rows that are not marked as deleted.
        /// </summary>
        private const string SQL_SELECT_ALLE_ZEITPROFILE = @"SELECT * FROM Zeitprofil WHERE id > 0 AND geloescht = 0";

        private const string SQL_SELECT_ONE_ZEITPROFILE = @"SELECT * FROM Zeitprofil WHERE id = @ID";

        /// <summary>
        /// Returns one kontextId per non-deleted group assignment of the given context type. The
        /// same kontextId can appear in several rows, which is why the reading loop removes
        /// duplicates.
        /// </summary>
        private const string SQL_SELECT_KONTEXT_MIT_ZUORDNUNGEN = @"SELECT kontextId FROM Gruppe_Kontext WHERE kontextTypId = @KTXTYP_ID AND geloescht = 0";

        #endregion

        #region Properties

        /// <summary>
        /// Fixed date that carries the time-of-day values of a profile. ErmittleStandardZeitprofil
        /// builds every time on this date, and GetStandardDatumTeilDesZeitprofils returns it so
        /// callers can build times on the same date.
        /// </summary>
        private static DateTime STANDARD_DATUM = new DateTime(2018, 1, 1, 0, 0, 0, 0);

        #endregion
        #region Methods

        /// <summary>
        ///  Zeitprofildaten in die Datenbank schreiben
        /// </summary>
        /// <param name="zeitprofil"></param>
        /// <returns></returns>
        public static ulong ZeitprofilErstellenAendern(Zeitprofil zeitprofil)
        {
            // Stays 0 if the insert yields no identity (DBNull from ExecuteScalar). On update it
            // becomes the passed id.
            ulong retVal = 0;

            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;

            // A new connection per call, taken from the shared connection string; the finally
            // block closes it on success and on error.
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = conn;

                // The id decides insert versus update. For example, ZeitprofilId 5 runs the UPDATE
                // with @ID = 5 and returns 5, while ZeitprofilId 0 runs the INSERT and returns the
                // new identity.
                if (zeitprofil.ZeitprofilId > 0)
                {
                    cmd.CommandText = SQL_ZEITPROFIL_AENDERN;
                    // Only the update path adds @ID, because only the UPDATE statement references
                    // it.
                    cmd.Parameters.Add("@ID", SqlDbType.BigInt).Value = zeitprofil.ZeitprofilId;
                }
                else
                {
                    cmd.CommandText = SQL_ZEITPROFIL_ERSTELLEN;
                }

                // Text and flag fields are written as they stand on the object, with no conversion
                // or trimming.
                cmd.Parameters.Add("@BEZEICHNUNG", SqlDbType.NVarChar).Value = zeitprofil.Bezeichnung;
                cmd.Parameters.Add("@KURZBEZEICHNUNG", SqlDbType.NVarChar).Value = zeitprofil.Kurzbezeichnung;
                cmd.Parameters.Add("@KOMMENTAR", SqlDbType.NVarChar).Value = zeitprofil.Kommentar;
                cmd.Parameters.Add("@AKTIV", SqlDbType.Bit).Value = zeitprofil.Aktiv;
                cmd.Parameters.Add("@ARBEITSZEIT", SqlDbType.Bit).Value = zeitprofil.Arbeitszeit;
                cmd.Parameters.Add("@VORRANG_FEIERTAGE", SqlDbType.Bit).Value = zeitprofil.VorrangFeiertage;
                cmd.Parameters.Add("@VORRANG_SONNTAG", SqlDbType.Bit).Value = zeitprofil.VorrangSonntag;
                // den Parameter vFarbe brauchen wir derzeit nicht
                cmd.Parameters.Add("@VFARBE", SqlDbType.Int).Value = 0;
                // den Parameter hFarbe brauchen wir derzeit nicht
                cmd.Parameters.Add("@HFARBE", SqlDbType.Int).Value = 0;
                // A day's times are written only when the pair object exists and both Von and Bis
                // have values. Otherwise both columns become NULL, so a half-filled pair such as
                // Von 08:00 with Bis unset is stored as completely empty.
                // ErmittleZeitprofilAusReader reads that back as an empty UhrzeitPaar. The same
                // rule applies to every weekday below.
                if (zeitprofil.AZMontag != null && zeitprofil.AZMontag.Von.HasValue && zeitprofil.AZMontag.Bis.HasValue)
                {
                    // The full DateTime, date part included, is stored; for profiles built from
                    // the default, that date part is STANDARD_DATUM.
                    cmd.Parameters.Add("@VON_AZ_MO", SqlDbType.DateTime).Value = zeitprofil.AZMontag.Von.Value;
                    cmd.Parameters.Add("@BIS_AZ_MO", SqlDbType.DateTime).Value = zeitprofil.AZMontag.Bis.Value;
                }
                else
                {
                    cmd.Parameters.Add("@VON_AZ_MO", SqlDbType.DateTime).Value = DBNull.Value;
                    cmd.Parameters.Add("@BIS_AZ_MO", SqlDbType.DateTime).Value = DBNull.Value;
                }
                if (zeitprofil.AZDienstag != null && zeitprofil.AZDienstag.Von.HasValue && zeitprofil.AZDienstag.Bis.HasValue)
                {
                    cmd.Parameters.Add("@VON_AZ_DI", SqlDbType.DateTime).Value = zeitprofil.AZDienstag.Von.Value;
                    cmd.Parameters.Add("@BIS_AZ_DI", SqlDbType.DateTime).Value = zeitprofil.AZDienstag.Bis.Value;
                }
                else
                {
                    cmd.Parameters.Add("@VON_AZ_DI", SqlDbType.DateTime).Value = DBNull.Value;
                    cmd.Parameters.Add("@BIS_AZ_DI", SqlDbType.DateTime).Value = DBNull.Value;
                }
                if (zeitprofil.AZMittwoch != null && zeitprofil.AZMittwoch.Von.HasValue && zeitprofil.AZMittwoch.Bis.HasValue)
                {
                    cmd.Parameters.Add("@VON_AZ_MI", SqlDbType.DateTime).Value = zeitprofil.AZMittwoch.Von.Value;
                    cmd.Parameters.Add("@BIS_AZ_MI", SqlDbType.DateTime).Value = zeitprofil.AZMittwoch.Bis.Value;
                }
                else
                {
                    cmd.Parameters.Add("@VON_AZ_MI", SqlDbType.DateTime).Value = DBNull.Value;
                    cmd.Parameters.Add("@BIS_AZ_MI", SqlDbType.DateTime).Value = DBNull.Value;
                }
                if (zeitprofil.AZDonnerstag != null && zeitprofil.AZDonnerstag.Von.HasValue && zeitprofil.AZDonnerstag.Bis.HasValue)
                {
                    cmd.Parameters.Add("@VON_AZ_DO", SqlDbType.DateTime).Value = zeitprofil.AZDonnerstag.Von.Value;
                    cmd.Parameters.Add("@BIS_AZ_DO", SqlDbType.DateTime).Value = zeitprofil.AZDonnerstag.Bis.Value;
                }
                else
                {
                    cmd.Parameters.Add("@VON_AZ_DO", SqlDbType.DateTime).Value = DBNull.Value;
                    cmd.Parameters.Add("@BIS_AZ_DO", SqlDbType.DateTime).Value = DBNull.Value;
                }
                if (zeitprofil.AZFreitag != null && zeitprofil.AZFreitag.Von.HasValue && zeitprofil.AZFreitag.Bis.HasValue)
                {
                    cmd.Parameters.Add("@VON_AZ_FR", SqlDbType.DateTime).Value = zeitprofil.AZFreitag.Von.Value;
                    cmd.Parameters.Add("@BIS_AZ_FR", SqlDbType.DateTime).Value = zeitprofil.AZFreitag.Bis.Value;
                }
                else
                {
                    cmd.Parameters.Add("@VON_AZ_FR", SqlDbType.DateTime).Value = DBNull.Value;
                    cmd.Parameters.Add("@BIS_AZ_FR", SqlDbType.DateTime).Value = DBNull.Value;
                }
                if (zeitprofil.AZSamstag != null && zeitprofil.AZSamstag.Von.HasValue && zeitprofil.AZSamstag.Bis.HasValue)
                {
                    cmd.Parameters.Add("@VON_AZ_SA", SqlDbType.DateTime).Value = zeitprofil.AZSamstag.Von.Value;
                    cmd.Parameters.Add("@BIS_AZ_SA", SqlDbType.DateTime).Value = zeitprofil.AZSamstag.Bis.Value;
                }
                else
                {
                    cmd.Parameters.Add("@VON_AZ_SA", SqlDbType.DateTime).Value = DBNull.Value;
                    cmd.Parameters.Add("@BIS_AZ_SA", SqlDbType.DateTime).Value = DBNull.Value;
                }
                if (zeitprofil.AZSonntag != null && zeitprofil.AZSonntag.Von.HasValue && zeitprofil.AZSonntag.Bis.HasValue)
                {
                    cmd.Parameters.Add("@VON_AZ_SO", SqlDbType.DateTime).Value = zeitprofil.AZSonntag.Von.Value;
                    cmd.Parameters.Add("@BIS_AZ_SO", SqlDbType.DateTime).Value = zeitprofil.AZSonntag.Bis.Value;
                }
                else
                {
                    cmd.Parameters.Add("@VON_AZ_SO", SqlDbType.DateTime).Value = DBNull.Value;
                    cmd.Parameters.Add("@BIS_AZ_SO", SqlDbType.DateTime).Value = DBNull.Value;
                }
                // The first break follows the same both-or-nothing rule as the weekdays.
                if (zeitprofil.Pause != null && zeitprofil.Pause.Von.HasValue && zeitprofil.Pause.Bis.HasValue)
                {
                    cmd.Parameters.Add("@VON_PAUSE_ZEIT", SqlDbType.DateTime).Value = zeitprofil.Pause.Von.Value;
                    cmd.Parameters.Add("@BIS_PAUSE_ZEIT", SqlDbType.DateTime).Value = zeitprofil.Pause.Bis.Value;
                }
                else
                {
                    cmd.Parameters.Add("@VON_PAUSE_ZEIT", SqlDbType.DateTime).Value = DBNull.Value;
                    cmd.Parameters.Add("@BIS_PAUSE_ZEIT", SqlDbType.DateTime).Value = DBNull.Value;
                }
                // The second break uses the same rule; a null Pause2, which the default profile
                // leaves unset, is written as two NULL columns.
                if (zeitprofil.Pause2 != null && zeitprofil.Pause2.Von.HasValue && zeitprofil.Pause2.Bis.HasValue)
                {
                    cmd.Parameters.Add("@VON_PAUSE2_ZEIT", SqlDbType.DateTime).Value = zeitprofil.Pause2.Von.Value;
                    cmd.Parameters.Add("@BIS_PAUSE2_ZEIT", SqlDbType.DateTime).Value = zeitprofil.Pause2.Bis.Value;
                }
                else
                {
                    cmd.Parameters.Add("@VON_PAUSE2_ZEIT", SqlDbType.DateTime).Value = DBNull.Value;
                    cmd.Parameters.Add("@BIS_PAUSE2_ZEIT", SqlDbType.DateTime).Value = DBNull.Value;
                }
                
                // A missing duration is stored as NULL rather than 0. When reading, a NULL dauer
                // leaves the profile's Dauer untouched.
                if (zeitprofil.Dauer.HasValue)
                {
                    cmd.Parameters.Add("@DAUER", SqlDbType.Int).Value = zeitprofil.Dauer.Value;
                }
                else
                {
                    cmd.Parameters.Add("@DAUER", SqlDbType.Int).Value = DBNull.Value;
                }
                // The priority is always written. The reader expects a non-null int here, because
                // it casts prioritaet directly.
                cmd.Parameters.Add("@PRIORITAET", SqlDbType.Int).Value = zeitprofil.ZeitprofilPrio;


                // The same id test chooses the tracking helper. The INSERT references
                // @ERSTELLT_USER_ID, @ERSTELLT_DATUM, @GEAENDERT_USER_ID and @GEAENDERT_DATUM, and
                // the UPDATE references the two GEAENDERT ones. None of them is added in this
                // method, so the command depends on these helper calls to supply them.
                if (zeitprofil.ZeitprofilId > 0)
                {
                    // Änderungstracking
                    Evrolor.CommonDatabase.BaseDB.AddTrackingDataUpdate(cmd);
                }
                else
                {
                    // Erstellungstracking
                    Evrolor.CommonDatabase.BaseDB.AddTrackingDataInsert(cmd);
                }



                // The connection opens only after every parameter is in place, so it stays open
                // only for the execution itself.
                conn.Open();

                // On update, the row count from ExecuteNonQuery is not checked. The passed id is
                // returned even if no row with that id exists.
                if (zeitprofil.ZeitprofilId > 0)
                {
                    cmd.ExecuteNonQuery();
                    retVal = zeitprofil.ZeitprofilId;
                }
                else
                {
                    // SCOPE_IDENTITY() returns a SQL numeric value, which arrives as a .NET
                    // decimal. Convert.ToInt64 turns it into a long before the cast to ulong; for
                    // example, 42m becomes 42L and then 42UL.
                    object objectId = cmd.ExecuteScalar();
                    if (objectId != DBNull.Value)
                    {
                        retVal = (ulong)Convert.ToInt64(objectId);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged first and then rethrown wrapped, with the original as the
                // inner exception. The type is fully qualified because both System and the
                // Zeiterfassung exceptions namespace are imported, and both contain a
                // SystemException.
                AppLogManager.Error(ex);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbZeitprofilErstellenAendern", ex);
            }
            finally
            {
                // Close also runs when Open was never reached; calling Close on an unopened
                // SqlConnection does not throw.
                conn.Close();
            }

            return retVal;
        }

        /// <summary>
        ///  Zeitprofil in der Datenbank als gelöscht markieren
        /// </summary>
        /// <param name="zeitprofilId"></param>
        /// <returns></returns>
        public static ulong ZeitprofilLoeschen(ulong zeitprofilId)
        {
            // Whenever the method returns normally, this holds the passed id; failures leave by
            // the rethrown exception instead.
            ulong retVal = 0;

            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;

            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = conn;
                // The row is only flagged, not removed. Its id therefore stays valid for the
                // AuchGeloeschte listing and for lookups by id.
                cmd.CommandText = SQL_ZEITPROFIL_LOESCHEN;
                // The row count is not checked afterwards, so an id with no matching row still
                // counts as a successful delete.
                cmd.Parameters.Add("@ID", SqlDbType.BigInt).Value = zeitprofilId;
                // Statt richtigem löschen nur Löschmarkieren
                Evrolor.CommonDatabase.BaseDB.AddTrackingDataUpdate(cmd);

                // The connection opens after the id and tracking parameters are set.
                conn.Open();
                cmd.ExecuteNonQuery();
                retVal = zeitprofilId;
            }
            catch (Exception ex)
            {
                // Same logging and wrapping pattern as in ZeitprofilErstellenAendern, with its own
                // message text.
                AppLogManager.Error(ex);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbZeitprofilLoeschen", ex);
            }
            finally
            {
                conn.Close();
            }

            return retVal;
        }

        /// <summary>
        /// Alle Zeitprofile ermitteln
        /// Wenn wir Löschen durch Löschmarkierung machen, zählt auha Zeitprofil mit Löschmarkierung als gelöscht 
        /// und wenn man das Zeitprofil mit ungelöschten Daten durchsuchen wolle, man die geloschte Zeitprofil
        /// auch finden kann. 
        /// </summary>
        /// <param name="AuchGeloeschte"></param>
        /// <returns></returns>
        public static ObservableCollection<Zeitprofil> ErmittleAlleZeitprofile(bool AuchGeloeschte = false)
        {
            // With no matching rows the caller gets an empty collection, never null, because
            // errors are rethrown rather than returned.
            ObservableCollection<Zeitprofil> retVal = new ObservableCollection<Zeitprofil>();

            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;

            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = conn;

                // Set AuchGeloeschte to true to include soft-deleted profiles, for example when
                // older data still refers to a profile that has since been deleted.
                if (AuchGeloeschte)
                {
                    cmd.CommandText = SQL_SELECT_ALLE_ZEITPROFILE_AUCH_GELOESCHTE;
                }
                else
                {
                    cmd.CommandText = SQL_SELECT_ALLE_ZEITPROFILE;
                }

                conn.Open();

                // The reader reads rows in the order the database returns them; the SELECT has no
                // ORDER BY.
                SqlDataReader reader = cmd.ExecuteReader();
                // When there are no rows, the loop is skipped and the empty collection is
                // returned.
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        Zeitprofil zp = new Zeitprofil();
                        // Unboxing with (long) requires the id column to arrive as bigint; any
                        // other type throws InvalidCastException, which is then wrapped like every
                        // other error. The id > 0 filter keeps the value positive for the ulong
                        // cast.
                        long tempId = (long)reader["id"];
                        zp.ZeitprofilId = (ulong)tempId;
                        // KtxId is set to the same value as the row id. The default profile
                        // likewise sets both to 0.
                        zp.KtxId = (ulong)tempId;
                        // Fills every remaining column. The id fields are set here, before the
                        // call, because ErmittleZeitprofilAusReader does not read id.
                        ErmittleZeitprofilAusReader(reader, ref zp);
                        retVal.Add(zp);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbErmittleAlleZeitprofile", ex);
            }
            finally
            {
                conn.Close();
            }

            return retVal;
        }

        /// <summary>
        /// ermittelt ein einzelnes Zeitprofil
        /// </summary>
        /// <param name="zpId"></param>
        /// <returns></returns>
        public static Zeitprofil ErmittleZeitprofil(ulong zpId)
        {
            // The single-profile lookup runs in ArbeitszeitUtil, which receives only the
            // connection string. The logging and exception wrapping used by the other methods are
            // not applied here.
            return EvroLor.Utils.ArbeitszeitUtil.ErmittleZeitprofil(zpId, SingletoneDBConnection.Instance.connectionString);
        }

        /// <summary>
        /// ermittelt die Ids aller Zeitprofile, die einer Gruppe zugeordnet sind
        /// </summary> 
        /// <returns></returns>
        public static ObservableCollection<ulong> ErmittleZeitprofileMitZuordnung()
        {
            // Receives the distinct kontextId values in the order they are first seen.
            ObservableCollection<ulong> retVal = new ObservableCollection<ulong>();

            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = SQL_COMMAND_TIME_OUT;

            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmd.Connection = conn;

                cmd.CommandText = SQL_SELECT_KONTEXT_MIT_ZUORDNUNGEN;
                // Restricts the query to assignments whose context type is the time-profile type.
                cmd.Parameters.Add("@KTXTYP_ID", SqlDbType.Int).Value = KontextTyp.Zeitprofil.id;

                conn.Open();

                // With no assignments, the loop is skipped and an empty collection is returned.
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // kontextId must arrive as bigint for the (long) unboxing to succeed; the
                        // value is then converted to ulong.
                        ulong tmpKontextId = (ulong)((long)reader["kontextId"]);
                        // Duplicates are dropped with a linear Contains scan. For example, rows 3,
                        // 7, 3 give the result [3, 7].
                        if (!retVal.Contains(tmpKontextId))
                        {
                            retVal.Add(tmpKontextId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                // The wrapped exception carries the method name as its text.
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("ErmittleZeitprofileMitZuordnung", ex);
            }
            finally
            {
                conn.Close();
            }

            return retVal;
        }

        /// <summary>
        /// Ermittle alle Zeitprofildaten von SQL-Reader
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="zp"></param>
        private static void ErmittleZeitprofilAusReader(SqlDataReader reader, ref Zeitprofil zp)
        {
            // Direct string casts require these columns to be non-null; a NULL arrives as DBNull
            // and makes the cast throw InvalidCastException.
            zp.Bezeichnung = (string)reader["bezeichnung"];
            zp.Kurzbezeichnung = (string)reader["kurzbezeichnung"];
            zp.Kommentar = (string)reader["kommentar"];
            // bit columns arrive as bool and are unboxed directly, so they must not be NULL
            // either.
            zp.Aktiv = (bool)reader["aktiv"];
            zp.Arbeitszeit = (bool)reader["arbeitszeit"];
            zp.VorrangFeiertage = (bool)reader["vorrangFeiertage"];
            zp.VorrangSonntag = (bool)reader["vorrangSonntag"];
            // Verzeiterung Montag
            object vonAZMo = reader["vonArbeitZeitMo"];
            object bisAZMo = reader["bisArbeitZeitMo"];
            // Starts from an empty pair and replaces it only when both columns hold values. The
            // property is therefore never left null, and a day without times gets an empty
            // UhrzeitPaar, which mirrors the both-or-nothing rule used when saving.
            UhrzeitPaar zParAzMo = new UhrzeitPaar();
            if (vonAZMo != DBNull.Value && bisAZMo != DBNull.Value)
            {
                // The stored DateTime is used as it is, date part included.
                DateTime von = (DateTime)vonAZMo;
                DateTime bis = (DateTime)bisAZMo;
                zParAzMo = new UhrzeitPaar(von, bis);
            }
            zp.AZMontag = zParAzMo;
            // Verzeiterung Dienstag
            object vonAZDi = reader["vonArbeitZeitDi"];
            object bisAZDi = reader["bisArbeitZeitDi"];
            // Tuesday follows the same empty-pair-unless-both-set rule as Monday.
            UhrzeitPaar zParAzDi = new UhrzeitPaar();
            if (vonAZDi != DBNull.Value && bisAZDi != DBNull.Value)
            {
                DateTime von = (DateTime)vonAZDi;
                DateTime bis = (DateTime)bisAZDi;
                zParAzDi = new UhrzeitPaar(von, bis);
            }
            zp.AZDienstag = zParAzDi;
            // Verzeiterung Mittwoch
            object vonAZMi = reader["vonArbeitZeitMi"];
            object bisAZMi = reader["bisArbeitZeitMi"];
            // Wednesday uses the same rule.
            UhrzeitPaar zParAzMi = new UhrzeitPaar();
            if (vonAZMi != DBNull.Value && bisAZMi != DBNull.Value)
            {
                DateTime von = (DateTime)vonAZMi;
                DateTime bis = (DateTime)bisAZMi;
                zParAzMi = new UhrzeitPaar(von, bis);
            }
            zp.AZMittwoch = zParAzMi;
            // Verzeiterung Donnerstag
            object vonAZDo = reader["vonArbeitZeitDo"];
            object bisAZDo = reader["bisArbeitZeitDo"];
            // Thursday uses the same rule.
            UhrzeitPaar zParAzDo = new UhrzeitPaar();
            if (vonAZDo != DBNull.Value && bisAZDo != DBNull.Value)
            {
                DateTime von = (DateTime)vonAZDo;
                DateTime bis = (DateTime)bisAZDo;
                zParAzDo = new UhrzeitPaar(von, bis);
            }
            zp.AZDonnerstag = zParAzDo;
            // Verzeiterung Freitag
            object vonAZFr = reader["vonArbeitZeitFr"];
            object bisAZFr = reader["bisArbeitZeitFr"];
            // Friday uses the same rule.
            UhrzeitPaar zParAzFr = new UhrzeitPaar();
            if (vonAZFr != DBNull.Value && bisAZFr != DBNull.Value)
            {
                DateTime von = (DateTime)vonAZFr;
                DateTime bis = (DateTime)bisAZFr;
                zParAzFr = new UhrzeitPaar(von, bis);
            }
            zp.AZFreitag = zParAzFr;
            // Verzeiterung Samtag
            object vonAZSa = reader["vonArbeitZeitSa"];
            object bisAZSa = reader["bisArbeitZeitSa"];
            // Saturday uses the same rule.
            UhrzeitPaar zParAzSa = new UhrzeitPaar();
            if (vonAZSa != DBNull.Value && bisAZSa != DBNull.Value)
            {
                DateTime von = (DateTime)vonAZSa;
                DateTime bis = (DateTime)bisAZSa;
                zParAzSa = new UhrzeitPaar(von, bis);
            }
            zp.AZSamstag = zParAzSa;
            // Verzeiterung Sonntag
            object vonAZSo = reader["vonArbeitZeitSo"];
            object bisAZSo = reader["bisArbeitZeitSo"];
            // Sunday uses the same rule.
            UhrzeitPaar zParAzSo = new UhrzeitPaar();
            if (vonAZSo != DBNull.Value && bisAZSo != DBNull.Value)
            {
                DateTime von = (DateTime)vonAZSo;
                DateTime bis = (DateTime)bisAZSo;
                zParAzSo = new UhrzeitPaar(von, bis);
            }
            zp.AZSonntag = zParAzSo;
            // 1. Pause
            object vonPause = reader["vonPauseZeit"];
            object bisPause = reader["bisPauseZeit"];
            // The first break is read with the same rule, so Pause is never null after reading.
            UhrzeitPaar zParPause = new UhrzeitPaar();
            if (vonPause != DBNull.Value && bisPause != DBNull.Value)
            {
                DateTime von = (DateTime)vonPause;
                DateTime bis = (DateTime)bisPause;
                zParPause = new UhrzeitPaar(von, bis);
            }
            zp.Pause = zParPause;
            // 2. Pause
            object vonPause2 = reader["vonPause2Zeit"];
            object bisPause2 = reader["bisPause2Zeit"];
            // The second break also ends up as an empty pair rather than null when either column
            // is NULL.
            UhrzeitPaar zParPause2 = new UhrzeitPaar();
            if (vonPause2 != DBNull.Value && bisPause2 != DBNull.Value)
            {
                DateTime von = (DateTime)vonPause2;
                DateTime bis = (DateTime)bisPause2;
                zParPause2 = new UhrzeitPaar(von, bis);
            }
            zp.Pause2 = zParPause2;
            // Dauer
            object dauer = reader["dauer"];
            // When dauer is NULL, Dauer keeps whatever value zp already had; for the fresh objects
            // created in ErmittleAlleZeitprofile, that is the new object's initial value.
            if (dauer != DBNull.Value)
            {
                zp.Dauer = (int)dauer;
            }
            // Priorität ermitteln
            int prio = (int)reader["prioritaet"];
            zp.ZeitprofilPrio = prio;
            zp.VorrangFeiertage = (bool)reader["vorrangFeiertage"];
            zp.VorrangSonntag = (bool)reader["vorrangSonntag"];
        }


        /// <summary>
        /// Ermittelt das Standardobjekt für Zeitprofil
        /// </summary>
        /// <returns></returns>
        public static Zeitprofil ErmittleStandardZeitprofil()
        {
            #region Definition

            // The default working time runs from 08:00:00 to 16:30:00.
            int azVontHh = 8;
            int azVontMi = 0;
            int azVontSs = 0;

            int azBisHh = 16;
            int azBisMi = 30;
            int azBisSs = 0;

            // The default break runs from 12:00:00 to 12:30:00, which gives 8 hours of working
            // time after the 30-minute break.
            int pauseZeitVontHh = 12;
            int pauseZeitVontMi = 0;
            int pauseZeitVontSs = 0;

            int pauseZeitBisHh = 12;
            int pauseZeitBisMi = 30;
            int pauseZeitBisSs = 0;
            // No duration by default; saving this profile writes NULL to dauer.
            int? dauer = null;
            int prio = 0;
            #endregion

            #region Ermittlung des StandardObjektes für Zeitprofil

            // Id 0 means that passing this object to ZeitprofilErstellenAendern inserts a new row
            // instead of updating one.
            Zeitprofil retVal = new Zeitprofil()
            {
                ZeitprofilId = 0,
                KtxId = 0,
                Bezeichnung = "",
                Kurzbezeichnung = "",
                Kommentar = "",
                Aktiv = true,
                Arbeitszeit = true,
                VorrangFeiertage = false,
                VorrangSonntag = false
            };

            // Times are placed on STANDARD_DATUM; for example, Monday becomes 2018-01-01 08:00:00
            // to 2018-01-01 16:30:00.
            DateTime von = new DateTime(STANDARD_DATUM.Year, STANDARD_DATUM.Month, STANDARD_DATUM.Day, azVontHh, azVontMi, azVontSs, 0);
            DateTime bis = new DateTime(STANDARD_DATUM.Year, STANDARD_DATUM.Month, STANDARD_DATUM.Day, azBisHh, azBisMi, azBisSs, 0);
            UhrzeitPaar zeitPaar = new UhrzeitPaar(von, bis);
            retVal.AZMontag = zeitPaar;

            // Each day gets a newly built UhrzeitPaar, so the seven weekdays do not share one pair
            // object.
            von = new DateTime(STANDARD_DATUM.Year, STANDARD_DATUM.Month, STANDARD_DATUM.Day, azVontHh, azVontMi, azVontSs, 0);
            bis = new DateTime(STANDARD_DATUM.Year, STANDARD_DATUM.Month, STANDARD_DATUM.Day, azBisHh, azBisMi, azBisSs, 0);
            zeitPaar = new UhrzeitPaar(von, bis);
            retVal.AZDienstag = zeitPaar;

            von = new DateTime(STANDARD_DATUM.Year, STANDARD_DATUM.Month, STANDARD_DATUM.Day, azVontHh, azVontMi, azVontSs, 0);
            bis = new DateTime(STANDARD_DATUM.Year, STANDARD_DATUM.Month, STANDARD_DATUM.Day, azBisHh, azBisMi, azBisSs, 0);
            zeitPaar = new UhrzeitPaar(von, bis);
            retVal.AZMittwoch = zeitPaar;

            von = new DateTime(STANDARD_DATUM.Year, STANDARD_DATUM.Month, STANDARD_DATUM.Day, azVontHh, azVontMi, azVontSs, 0);
            bis = new DateTime(STANDARD_DATUM.Year, STANDARD_DATUM.Month, STANDARD_DATUM.Day, azBisHh, azBisMi, azBisSs, 0);
            zeitPaar = new UhrzeitPaar(von, bis);
            retVal.AZDonnerstag = zeitPaar;

            von = new DateTime(STANDARD_DATUM.Year, STANDARD_DATUM.Month, STANDARD_DATUM.Day, azVontHh, azVontMi, azVontSs, 0);
            bis = new DateTime(STANDARD_DATUM.Year, STANDARD_DATUM.Month, STANDARD_DATUM.Day, azBisHh, azBisMi, azBisSs, 0);
            zeitPaar = new UhrzeitPaar(von, bis);
            retVal.AZFreitag = zeitPaar;

            // Saturday and Sunday receive the same times as the working days.
            von = new DateTime(STANDARD_DATUM.Year, STANDARD_DATUM.Month, STANDARD_DATUM.Day, azVontHh, azVontMi, azVontSs, 0);
            bis = new DateTime(STANDARD_DATUM.Year, STANDARD_DATUM.Month, STANDARD_DATUM.Day, azBisHh, azBisMi, azBisSs, 0);
            zeitPaar = new UhrzeitPaar(von, bis);
            retVal.AZSamstag = zeitPaar;

            von = new DateTime(STANDARD_DATUM.Year, STANDARD_DATUM.Month, STANDARD_DATUM.Day, azVontHh, azVontMi, azVontSs, 0);
            bis = new DateTime(STANDARD_DATUM.Year, STANDARD_DATUM.Month, STANDARD_DATUM.Day, azBisHh, azBisMi, azBisSs, 0);
            zeitPaar = new UhrzeitPaar(von, bis);
            retVal.AZSonntag = zeitPaar;

            // Only the first break is set; Pause2 is not assigned here.
            von = new DateTime(STANDARD_DATUM.Year, STANDARD_DATUM.Month, STANDARD_DATUM.Day, pauseZeitVontHh, pauseZeitVontMi, pauseZeitVontSs, 0);
            bis = new DateTime(STANDARD_DATUM.Year, STANDARD_DATUM.Month, STANDARD_DATUM.Day, pauseZeitBisHh, pauseZeitBisMi, pauseZeitBisSs, 0);
            zeitPaar = new UhrzeitPaar(von, bis);
            retVal.Pause = zeitPaar;

            // Duration and priority are set after the time pairs, from the values defined at the
            // top of the method.
            retVal.Dauer = dauer;
            retVal.ZeitprofilPrio = prio;
            retVal.VorrangFeiertage = false;
            retVal.VorrangSonntag = false;

            #endregion

            return retVal;
        }

        /// <summary>
        /// Returns the fixed date that all default times are built on. DateTime is a value type, so
        /// callers receive a copy of the value.
        /// </summary>
        public static DateTime GetStandardDatumTeilDesZeitprofils()
        {
            return STANDARD_DATUM;
        }
        #endregion
    }
}
