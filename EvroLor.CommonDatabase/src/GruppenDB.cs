/*
 * Reads and writes rows of the Gruppe table, and adapts employee-to-group assignment calls to the
 * inherited GruppeKontextDB helpers. Each table method builds its own SqlCommand and SqlConnection
 * from the SingletoneDBConnection connection string, opens the connection, runs one statement and
 * closes it in finally. Any failure inside the try is logged through AppLogManager and rethrown as
 * the data-layer SystemException with a message key. Deleting only sets geloescht: the default
 * listing hides such rows, but the lookup by id does not. The Mitarbeiter methods only cast the
 * generic Kontext results to Mitarbeiter or GruppenMitarbeiter, or copy them back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data.Exceptions;
using EvroLor.Common.Core;
using EvroLor.Utils.Data.BL;
using ICore = Evrolor.Common.Core;
using Data = Evrolor.Zeiterfassung.Data;

namespace EvroLor.CommonDatabase
{
    /// <summary>
    /// All members are static. SQL_COMMAND_TIME_OUT, the tracking-parameter helpers and the Kontext
    /// assignment methods are not declared here, so they come from the base class chain.
    /// </summary>
    public class GruppenDB : GruppeKontextDB
    {

        #region sql statements
        /// <summary>
        /// Erstellen einer Gruppe
        /// </summary>
        private const string SQL_GRUPPE_ERSTELLEN =
            "INSERT INTO Gruppe (typId, bezeichnung, kommentar, vFarbe, hFarbe, erstelltUserID, erstelltAm, geaendertUserID, geaendertAm) "
          + "VALUES (@TYPID, @BEZEICHNUNG, @KOMMENTAR, @VFARBE, @HFARBE, @ERSTELLT_USER_ID, @ERSTELLT_DATUM, @GEAENDERT_USER_ID, @GEAENDERT_DATUM);SELECT SCOPE_IDENTITY()";

        /// <summary>
        /// Ändern einer Gruppe
        /// </summary>
        private const string SQL_GRUPPE_AENDERN =
            "UPDATE Gruppe SET typId = @TYPID, bezeichnung = @BEZEICHNUNG, kommentar = @KOMMENTAR, vFarbe = @VFARBE, hFarbe = @HFARBE, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM "
          + "WHERE id = @GRP_ID";

        /// <summary>
        /// Löschen einer Gruppe
        /// </summary>
        private const string SQL_GRUPPE_LOESCHEN =
            "UPDATE Gruppe SET geloescht = 1, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM "
              + "WHERE id = @GRP_ID";

        /// <summary>
        /// Ermitteln aller Gruppen
        /// </summary>
        private const string SQL_SELECT_ALLE_GRUPPEN =
            "SELECT * FROM Gruppe WHERE id > 0 AND geloescht = 0";

        /// <summary>
        /// Ermitteln aller Gruppen inklusive gelöschten
        /// </summary>
        private const string SQL_SELECT_ALLE_GRUPPEN_AUCH_GELOESCHTE =
            "SELECT * FROM Gruppe WHERE id > 0";

        /// <summary>
        /// Ermitteln einer Gruppe
        /// </summary>
        private const string SQL_SELECT_GRUPPE =
            "SELECT * FROM Gruppe WHERE id = @ID";

        #endregion

        #region public static member methods (Gruppe)

        /// <summary>
        /// Erstellen oder Ändern einer Gruppe
        /// </summary>
        /// <param name="gruppe">Die Gruppe</param>
        /// <returns>GruppenID oder 0</returns>
        public static ulong GruppeErstellenAendern(ICore.Gruppe gruppe)
        {
            // Stays 0 unless a save returns a value, and on insert it stays 0 when
            // SCOPE_IDENTITY() yields NULL.
            ulong grpId = 0;
            SqlCommand cmdAddGrp = new SqlCommand();
            cmdAddGrp.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection addConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmdAddGrp.Connection = addConnection;

                // Id is unsigned, so this test separates 0 (a new group, insert) from every other
                // value (an existing row, update). The same test is repeated for the tracking data
                // and for the execution, so all three decisions always agree.
                if (gruppe.Id > 0)
                {   //Update
                    cmdAddGrp.CommandText = SQL_GRUPPE_AENDERN;
                }
                else
                {   //Insert
                    cmdAddGrp.CommandText = SQL_GRUPPE_ERSTELLEN;
                }

                //Parameter mit Werten setzen.
                cmdAddGrp.Parameters.Add("@GRP_ID", SqlDbType.BigInt).Value = gruppe.Id;
                // The enum is stored as its underlying int in typId. ErmittleAlleGruppen and
                // ErmittleGruppe cast it back the same way, so the enum values and the stored
                // numbers must stay in step.
                cmdAddGrp.Parameters.Add("@TYPID", SqlDbType.Int).Value = (int)gruppe.Typ;
                cmdAddGrp.Parameters.Add("@BEZEICHNUNG", SqlDbType.NVarChar).Value = gruppe.Bezeichnung;
                cmdAddGrp.Parameters.Add("@KOMMENTAR", SqlDbType.NVarChar).Value = gruppe.Kommentar;
                // Both colour columns of the group row are written as 0 on every insert and
                // update, whatever the Gruppe object holds.
                cmdAddGrp.Parameters.Add("@VFARBE", SqlDbType.Int).Value = 0;
                cmdAddGrp.Parameters.Add("@HFARBE", SqlDbType.Int).Value = 0;
                // The statements reference @ERSTELLT_USER_ID, @ERSTELLT_DATUM, @GEAENDERT_USER_ID
                // and @GEAENDERT_DATUM, and none of them is added elsewhere in this method. The
                // update text uses only the two GEAENDERT placeholders, while the insert text uses
                // all four.
                if (gruppe.Id > 0)
                {
                    AddTrackingDataUpdate(cmdAddGrp);
                }
                else
                {
                    AddTrackingDataInsert(cmdAddGrp);
                }

                // Verbindung öffnen
                addConnection.Open();

                //Änderungen in die Datenbank übernehmen
                if (gruppe.Id > 0)
                {
                    // The affected-row count is ignored, so an Id that matches no row still
                    // returns that Id.
                    cmdAddGrp.ExecuteNonQuery();
                    grpId = gruppe.Id;
                }
                else
                {
                    // The insert text ends with SELECT SCOPE_IDENTITY(), so the scalar is the
                    // identity value of the new row, delivered as a numeric value.
                    object grpResult = cmdAddGrp.ExecuteScalar();
                    if (grpResult != DBNull.Value)
                    {
                        // Convert.ToInt64 accepts the decimal that SCOPE_IDENTITY() arrives as.
                        // For example, 42m becomes 42L and then 42UL.
                        grpId = (ulong)Convert.ToInt64(grpResult);
                    }
                }

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                // Failures at Open, at execution or while converting the result reach the caller
                // only as this wrapped exception, after they have been logged.
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbGruppeErstellen", ex);
            }
            finally
            {
                // Verbindung schließen
                addConnection.Close();
            }
            return grpId;
        }

        /// <summary>
        /// Löschen einer Gruppe
        /// </summary>
        /// <returns>Die gelöschte GruppenID oder 0</returns>
        public static ulong GruppeLoeschen(ulong gruppeId)
        {
            ulong grpId = 0;
            SqlCommand cmdDelGrp = new SqlCommand();
            cmdDelGrp.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection delConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmdDelGrp.Connection = delConnection;

                // Soft delete: the row stays in Gruppe with geloescht = 1. SQL_SELECT_ALLE_GRUPPEN
                // then hides it, but ErmittleGruppe has no geloescht filter and still finds it by
                // id.
                cmdDelGrp.CommandText = SQL_GRUPPE_LOESCHEN;
                cmdDelGrp.Parameters.Add("@GRP_ID", SqlDbType.BigInt).Value = gruppeId;
                // Only the modification tracking is stamped, the same as for an update.
                AddTrackingDataUpdate(cmdDelGrp);

                // Verbindung öffnen
                delConnection.Open();

                //Änderungen in die Datenbank übernehmen
                cmdDelGrp.ExecuteNonQuery();
                // The argument is echoed back whether or not a row matched. Any failure throws
                // before this line, so a returned value is always gruppeId, including 0 when 0 was
                // passed.
                grpId = gruppeId;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbGruppeLoeschen", ex);
            }
            finally
            {
                // Verbindung schließen
                delConnection.Close();
            }
            return grpId;
        }

        /// <summary>
        /// Ermittelt alle Gruppen
        /// </summary>
        /// <returns>Liste von Gruppen</returns>
        public static ObservableCollection<ICore.Gruppe> ErmittleAlleGruppen(bool AuchGeloeschte = false)
        {
            // Start time for the slowness check below. The measured span covers opening the
            // connection, running the query and reading all rows.
            var start = DateTime.Now;
            ObservableCollection<ICore.Gruppe> gruppen = new ObservableCollection<ICore.Gruppe>();
            SqlCommand cmdMaList = new SqlCommand();
            cmdMaList.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection getConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmdMaList.Connection = getConnection;
                // AuchGeloeschte widens the filter to include rows with geloescht = 1. Both
                // variants exclude ids of 0 and below.
                if (AuchGeloeschte)
                {
                    cmdMaList.CommandText = SQL_SELECT_ALLE_GRUPPEN_AUCH_GELOESCHTE;
                }
                else
                {
                    cmdMaList.CommandText = SQL_SELECT_ALLE_GRUPPEN;
                }

                // Verbindung öffnen
                getConnection.Open();

                // Neither query has an ORDER BY, so the collection follows whatever row order SQL
                // Server returns.
                SqlDataReader grpReader = cmdMaList.ExecuteReader();
                if (grpReader.HasRows)
                {
                    while (grpReader.Read())
                    {
                        var g = new ICore.Gruppe();
                        // Columns are unboxed directly, so aktiv must be bit, id bigint and typId
                        // int. A NULL in any of these, or in bezeichnung or kommentar, makes a
                        // cast throw, and that ends the whole read with the wrapped exception.
                        var aktiv = (bool)grpReader["aktiv"];
                        // A bigint arrives as long and is converted to ulong. The WHERE id > 0
                        // filter keeps the value positive.
                        g.Id = (ulong)((long)grpReader["id"]);
                        g.Typ = (ICore.GruppenTyp)((int)grpReader["typId"]);
                        g.Aktiv = aktiv;
                        g.Bezeichnung = (string)grpReader["bezeichnung"];
                        g.Kommentar = (string)grpReader["kommentar"];

                        gruppen.Add(g);
                    }
                }

                // Elapsed milliseconds are truncated to int before the comparison. For example,
                // 812.7 ms becomes 812 and is logged only if it exceeds
                // GlobalConstants.ARBEITSZEIT_SQL_METHODE. The check is skipped when an exception
                // occurs.
                if ((int)(DateTime.Now - start).TotalMilliseconds > GlobalConstants.ARBEITSZEIT_SQL_METHODE)
                {
                    AppLogManager.Important("Methode ist langsam und muss verbessert werden!!!");
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbErmittleAlleGruppen", ex);
            }
            finally
            {
                getConnection.Close();
            }
            // Returns an empty collection, not null, when no rows match.
            return gruppen;
        }

        /// <summary>
        /// Gruppe ermitteln
        /// </summary>
        /// <param name="gId">Die Gruppen-ID</param>
        /// <returns>Gruppe</returns>
        public static ICore.Gruppe ErmittleGruppe(ulong gId)
        {
            // Stays null when no row has the given id, and that null is what the caller receives.
            ICore.Gruppe gruppe = null;
            SqlCommand cmdGetGrp = new SqlCommand();
            cmdGetGrp.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection getConnection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmdGetGrp.Connection = getConnection;
                cmdGetGrp.CommandText = SQL_SELECT_GRUPPE;
                // Unlike the listing queries, this query has neither a geloescht filter nor an id
                // > 0 filter, so deleted groups and id 0 are found too.
                cmdGetGrp.Parameters.Add("@ID", SqlDbType.BigInt).Value = gId;

                // Verbindung öffnen
                getConnection.Open();

                SqlDataReader grpReader = cmdGetGrp.ExecuteReader();
                if (grpReader.HasRows)
                {
                    // Only the first row is used, because the break leaves the loop after it.
                    while (grpReader.Read())
                    {
                        gruppe = new ICore.Gruppe();
                        var aktiv = (bool)grpReader["aktiv"];
                        // Id is taken from the argument, not from the id column, which the WHERE
                        // clause makes equal to it.
                        gruppe.Id = gId;
                        gruppe.Typ = (ICore.GruppenTyp)((int)grpReader["typId"]);
                        gruppe.Aktiv = aktiv;
                        gruppe.Bezeichnung = (string)grpReader["bezeichnung"];
                        gruppe.Kommentar = (string)grpReader["kommentar"];
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbErmittleGruppe", ex);
            }
            finally
            {
                getConnection.Close();
            }
            return gruppe;
        }
        #endregion

        #region public static members methods (mitarbeiter gruppe zuordnen)

        /// <summary>
        /// Liste von Mitarbeiter, die noch keiner Gruppe zugeordnet sind.
        /// </summary>
        /// <param name="gruppenId">gruppenId</param>
        /// <returns>Liste von Mitarbeiter</returns>
        public static ObservableCollection<Data.Mitarbeiter> ErmittleNichtZugeordneteMitarbeiter(ulong gruppenId)
        {
            // Every Kontext returned for KontextTyp.Mitarbeiter is cast to Data.Mitarbeiter. An
            // element of any other runtime type throws InvalidCastException here.
            ObservableCollection<Data.Mitarbeiter> kontexte = new ObservableCollection<Data.Mitarbeiter>();
            var lstKontexte = ErmittleNichtZugeordneteKontexte(gruppenId, Data.KontextTyp.Mitarbeiter);
            foreach (ICore.IKontext k in lstKontexte)
            {
                kontexte.Add((Data.Mitarbeiter)k);
            }
            return kontexte;
        }

        /// <summary>
        /// Does the same for assigned rows: each IGruppenKontext is cast to GruppenMitarbeiter and
        /// added to a new collection.
        /// </summary>
        public static ObservableCollection<ICore.GruppenMitarbeiter> ErmittleZugeordneteMitarbeiter(ulong gruppenId)
        {
            ObservableCollection<ICore.GruppenMitarbeiter> gruppenkontexte = new ObservableCollection<ICore.GruppenMitarbeiter>();
            var lstGkontexte = ErmittleZugeordneteKontexte(gruppenId, Data.KontextTyp.Mitarbeiter);
            foreach (ICore.IGruppenKontext gk in lstGkontexte)
            {
                gruppenkontexte.Add((ICore.GruppenMitarbeiter)gk);
            }
            return gruppenkontexte;
        }

        /// <summary>
        /// Passes all arguments unchanged to the inherited KontexteGruppeZuordnen and returns its
        /// list of ulong values.
        /// </summary>
        public static List<ulong> MitarbeiterGruppeZuordnen(ulong gruppenId, ObservableCollection<ICore.IKontext> kontexte, DateTimeOffset von,
            DateTimeOffset? bis, bool aktiv, int? vFarbe, int? hFarbe, int versatzEnde, int prioritaet)
        {
            return KontexteGruppeZuordnen(gruppenId, kontexte, von, bis, aktiv, vFarbe, hFarbe, versatzEnde, prioritaet);
        }

        /// <summary>
        /// The items are copied into a new ObservableCollection&lt;IGruppenKontext&gt; because
        /// generic classes are invariant. An ObservableCollection&lt;GruppenMitarbeiter&gt; cannot
        /// be passed where an ObservableCollection&lt;IGruppenKontext&gt; is expected.
        /// </summary>
        public static bool MitarbeiterGruppeNichtZuordnen(ObservableCollection<ICore.GruppenMitarbeiter> mitarbeiterNichtZuordnen)
        {
            ObservableCollection<ICore.IGruppenKontext> gruppenkontexte = new ObservableCollection<ICore.IGruppenKontext>();
            foreach (ICore.GruppenMitarbeiter gma in mitarbeiterNichtZuordnen)
            {
                gruppenkontexte.Add(gma);
            }
            return GruppenkontexteLoeschen(gruppenkontexte);
        }

        /// <summary>
        /// Passes the single assignment unchanged to the inherited GruppenkontextAendern and
        /// returns its result.
        /// </summary>
        public static bool MitarbeiterGruppeAendern(ICore.GruppenMitarbeiter gruppenMitarbeiter)
        {
            return GruppenkontextAendern(gruppenMitarbeiter);
        }

        #endregion

        #region public static member methods (ermittle gruppen des Mitarbeiters)

        /// <summary>
        /// Ermittelt die Gruppen des Mitarbeiters
        /// </summary>
        /// <param name="ma">Der Mitarbeiter</param>
        /// <returns>Liste von Gruppenkontexte</returns>
        public static List<ICore.GruppenMitarbeiter> ErmittleGruppenDesMitarbeiters(Data.Mitarbeiter ma)
        {
            // Returns a List, not an ObservableCollection. Each IGruppenKontext from
            // ErmittleGruppenkontexte is cast to GruppenMitarbeiter, so any other runtime type
            // throws InvalidCastException.
            List<ICore.GruppenMitarbeiter> gruppen = new List<ICore.GruppenMitarbeiter>();
            var gruppenkontexte = ErmittleGruppenkontexte(ma);
            foreach (ICore.IGruppenKontext gk in gruppenkontexte)
            {
                gruppen.Add((ICore.GruppenMitarbeiter)gk);
            }
            return gruppen;
        }
        #endregion

    }
}
