/*
 * Reads and writes the Gruppe_Kontext table, which links a group to a context of a given type (a
 * Mitarbeiter or a Zeitprofil) with a validity range, active flag, colours, an end offset and a
 * priority. Read methods run a query, then for each row load the base object through MitarbeiterDB
 * or ZeitprofilDB and wrap it as a GruppenMitarbeiter or Schicht that carries the link's columns;
 * rows whose base object comes back null are dropped. Write methods insert, update or soft-delete
 * links, and the two that handle several rows do so inside one transaction. Each method opens its
 * own connection, closes it in finally, and turns any failure into a logged SystemException
 * carrying a key string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;

using EvroLor.Utils;
using EvroLor.Utils.Data.BL;

using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Exceptions;

using SystemException = Evrolor.Zeiterfassung.Data.Exceptions.SystemException;

namespace EvroLor.CommonDatabase
{
    /// <summary>
    /// Stateless static data access for group-to-context links. SQL_COMMAND_TIME_OUT and the
    /// tracking helpers AddTrackingDataInsert and AddTrackingDataUpdate are used unqualified, so
    /// they come from BaseDB. The class keeps no fields of its own, so calls do not depend on each
    /// other's order.
    /// </summary>
    public class GruppeKontextDB : BaseDB
    {
        /// <summary>
        /// Used for Mitarbeiter links. aktiv, vFarbe and hFarbe are taken from the Gruppe row, not
        /// from the link row. Only links that are not deleted and are active are returned.
        /// </summary>
        private const String SQL_SELECT_GRUPPE_ZUGEORDNETE_KONTEXTE_1 = "SELECT Gruppe_Kontext.id as id, kontextId, prioritaet, typId, gueltigVon, gueltigBis, Gruppe.aktiv as aktiv, Gruppe.vFarbe as vFarbe, Gruppe.hFarbe as hFarbe, versatzEnde " +
                                                                        " FROM Gruppe, Gruppe_Kontext WHERE gruppeId = @GRP_ID AND kontextTypId = @KTXTYP_ID AND [Gruppe_Kontext].geloescht = 0 AND [Gruppe_Kontext].aktiv = 1 AND [Gruppe].id = [Gruppe_Kontext].gruppeId";

        /// <summary>
        /// Used for Zeitprofil links. It has the same filter as the query above, but aktiv, vFarbe
        /// and hFarbe come from the Gruppe_Kontext row itself. That column source is the only
        /// difference between the two.
        /// </summary>
        private const String SQL_SELECT_GRUPPE_ZUGEORDNETE_KONTEXTE_2 = "SELECT Gruppe_Kontext.id as id, kontextId, prioritaet, typId, gueltigVon, gueltigBis, Gruppe_Kontext.aktiv as aktiv, Gruppe_Kontext.vFarbe as vFarbe, Gruppe_Kontext.hFarbe as hFarbe, versatzEnde " +
                                                                        " FROM Gruppe, Gruppe_Kontext WHERE gruppeId = @GRP_ID AND kontextTypId = @KTXTYP_ID AND [Gruppe_Kontext].geloescht = 0 AND [Gruppe_Kontext].aktiv = 1 AND [Gruppe].id = [Gruppe_Kontext].gruppeId";

        private const String SQL_SELECT_ALLE_GRUPPE_ZUGEORDNETE_KONTEXTE = "SELECT * FROM Gruppe_Kontext WHERE kontextTypId = @KTXTYP_ID AND geloescht = @GELOESCHT";

        /// <summary>
        /// Returns one row per non-deleted link, so a group id repeats once per link; the caller
        /// removes duplicates.
        /// </summary>
        private const String SQL_SELECT_GRUPPE_MIT_ZUORDNUNGEN = "SELECT gruppeId FROM Gruppe_Kontext WHERE geloescht = 0";
        /// <summary>
        /// Like the query above, but it pairs each group id with its context type, so one group can
        /// appear with several types.
        /// </summary>
        private const String SQL_SELECT_GRUPPE_MIT_KONTEXTTYP = "SELECT gruppeId, kontextTypId FROM Gruppe_Kontext WHERE geloescht = 0";

        private const String SQL_SELECT_GRUPPE_NICHT_ZUGEORDNETE_KONTEXTE = "SELECT @KTX_TABELLE.@KTX_FIELD_ID FROM @KTX_TABELLE WHERE @KTX_TABELLE.@KTX_FIELD_ID > 0 EXCEPT SELECT Gruppe_Kontext.kontextId FROM Gruppe_Kontext WHERE Gruppe_Kontext.gruppeId = @GRP_ID AND Gruppe_Kontext.kontextTypId = @KTXTYP_ID AND Gruppe_Kontext.geloescht = 0";

        /// <summary>
        /// Loads one link by its own id, joined to its group for the group type. Column aliases
        /// such as gkid and gkaktiv are what the reader code indexes by.
        /// </summary>
        private const String SQL_KONTEXT_GRUPPE_ERMITTELN = "SELECT Gruppe.typId as typId, Gruppe_Kontext.kontextTypId as kontextTypId, Gruppe_Kontext.prioritaet as prioritaet, Gruppe_Kontext.gruppeId as gruppeId, Gruppe_Kontext.kontextId as kontextId, Gruppe_Kontext.id as gkid, Gruppe_Kontext.gueltigVon as gueltigVon, Gruppe_Kontext.gueltigBis as gueltigBis, Gruppe_Kontext.aktiv as gkaktiv, Gruppe_Kontext.vFarbe as vFarbe, Gruppe_Kontext.hFarbe as hFarbe, Gruppe_Kontext.versatzEnde as versatzEnde " +
                                                            " FROM Gruppe, Gruppe_Kontext WHERE [Gruppe_Kontext].id = @ID AND [Gruppe].id = [Gruppe_Kontext].gruppeId";

        /// <summary>
        /// The trailing SELECT SCOPE_IDENTITY() returns the identity generated by this INSERT in
        /// the same batch. This is how KontexteGruppeZuordnen gets the new id through
        /// ExecuteScalar.
        /// </summary>
        private const String SQL_KONTEXT_GRUPPE_ZUORDNEN = "INSERT INTO Gruppe_Kontext (gruppeId, kontextTypId, kontextId, gueltigVon, gueltigBis, aktiv, vFarbe, hFarbe, versatzEnde, prioritaet, erstelltUserID, erstelltAm, geaendertUserID, geaendertAm) VALUES (@GRP_ID, @KTXTYP_ID, @KTX_ID, @GUELTIG_VON, @GUELTIG_BIS, @AKTIV, @VFARBE, @HFARBE, @VERSATZ_ENDE, @PRIORITAET, @ERSTELLT_USER_ID, @ERSTELLT_DATUM, @GEAENDERT_USER_ID, @GEAENDERT_DATUM);SELECT SCOPE_IDENTITY()";

        /// <summary>
        /// Overwrites every editable column of one link by id. erstelltUserID and erstelltAm are
        /// left unchanged, so creation tracking survives edits.
        /// </summary>
        private const String SQL_KONTEXT_GRUPPE_ZUORDNUNG_AENDERN = "UPDATE Gruppe_Kontext SET gruppeId = @GRP_ID, kontextTypId = @KTXTYP_ID, kontextId = @KTX_ID, gueltigVon = @GUELTIG_VON, gueltigBis = @GUELTIG_BIS, aktiv = @AKTIV, vFarbe = @VFARBE, hFarbe = @HFARBE, versatzEnde = @VERSATZ_ENDE, prioritaet = @PRIORITAET, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE id = @ID";

        /// <summary>
        /// Deletion is logical: the row stays and geloescht is set to 1. The read queries that
        /// filter geloescht = 0 stop returning it.
        /// </summary>
        private const String SQL_KONTEXT_GRUPPE_ZUORDNUNG_ENTFERNEN = "UPDATE Gruppe_Kontext SET geloescht = 1, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE id = @ID";
        /// <summary>
        /// Finds every link of one specific context. It only includes groups whose Gruppe.aktiv is
        /// 1 and links that are not deleted.
        /// </summary>
        private const String SQL_SELECT_GRUPPEN_DES_KONTEXT = "SELECT Gruppe.typId, Gruppe.id as gid, Gruppe_Kontext.id as gkid, Gruppe_Kontext.gueltigVon as gueltigVon, Gruppe_Kontext.gueltigBis as gueltigBis, Gruppe_Kontext.aktiv as gkaktiv, Gruppe_Kontext.vFarbe as vFarbe, Gruppe_Kontext.hFarbe as hFarbe, Gruppe_Kontext.versatzEnde as versatzEnde, Gruppe_Kontext.prioritaet as prioritaet FROM Gruppe, Gruppe_Kontext WHERE [Gruppe].aktiv = 1 AND [Gruppe_Kontext].geloescht = 0 AND [Gruppe].id = [Gruppe_Kontext].gruppeId AND [Gruppe_Kontext].kontextTypId = @KTXTYP_ID AND [Gruppe_Kontext].kontextId = @KTX_ID";

        /// <summary>
        /// The literals 1 for kontextTypId and typId are fixed here rather than passed in. Any
        /// single matching row is enough for the caller, which only checks whether a row exists.
        /// </summary>
        private const string SQL_SELECT_MITARBEITER_USE_SCHICHTEN = "SELECT * FROM Gruppe_Kontext, Gruppe WHERE Gruppe_Kontext.gruppeId = Gruppe.id AND Gruppe_Kontext.kontextTypId = 1 AND Gruppe_Kontext.geloescht = 0 AND Gruppe.geloescht = 0 AND Gruppe.typId = 1 AND Gruppe_Kontext.gueltigVon >= @FROM_DATE AND Gruppe_Kontext.kontextId = @USER_ID";

        #region Methoden
        
        #region Ermittlung von Gruppenzuordnungen

        /// <summary>
        /// Verfügbare/nicht zugeordnete Kontexte (Mit oder Zeitprofil)  
        /// </summary>
        public static ObservableCollection<IKontext> ErmittleNichtZugeordneteKontexte(UInt64 gruppenId, KontextTyp ktxTyp)
        {
            // Result list for the contexts not yet linked to the group. It stays empty when the
            // query returns no rows.
            ObservableCollection <IKontext> ktxColl = new ObservableCollection<IKontext>();            
            SqlCommand command = new SqlCommand();
            command.CommandTimeout = SQL_COMMAND_TIME_OUT;
            
            // The connection string comes from the shared singleton. The connection is only opened
            // later, after the query text is built.
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                command.Connection = conn;                
                SqlDataReader reader;

                String qry = SQL_SELECT_GRUPPE_NICHT_ZUGEORDNETE_KONTEXTE;

                String ktxTabelle = null;
                String ktxKeyField = null;

                // Only Mitarbeiter and Zeitprofil are mapped to a source table. The chosen table
                // and key column must match the branch used below to load objects by id.
                if (ktxTyp.IsMitarbeiter())
                {
                    ktxTabelle = "[User]";
                    ktxKeyField = "userID";
                }                
                else if (ktxTyp.IsZeitprofil())
                {
                    ktxTabelle = "Zeitprofil";
                    ktxKeyField = "id";
                }
                
                // Textual substitution fills the placeholders. Each Replace swaps every
                // occurrence, so both uses of the table name and key field in the query are
                // filled.
                qry = qry.Replace("@KTX_TABELLE", ktxTabelle);
                qry = qry.Replace("@KTX_FIELD_ID", ktxKeyField);
                // The context type id is also pasted in as text, while the group id further down
                // stays a real parameter.
                qry = qry.Replace("@KTXTYP_ID", ktxTyp.id.ToString());

                command.CommandText = qry;
                command.Parameters.Add("@GRP_ID", SqlDbType.BigInt).Value = gruppenId;                                

                conn.Open();
                reader = command.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // The first column is read by position because the column name depends on
                        // the substituted table. The cast assumes the key column is bigint.
                        Int64 ktxId = (Int64)reader[0];

                        // For each id the full object is loaded with a separate call. A query
                        // returning N ids therefore makes N further lookups while this reader is
                        // still open.
                        if (ktxTyp.IsMitarbeiter())
                        {
                            // The second argument false is passed on unchanged. An id that yields
                            // null is skipped and does not end up in the result.
                            Mitarbeiter ktx = Evrolor.CommonDatabase.MitarbeiterDB.GetMitarbeiter((UInt64)ktxId, false);
                            if (ktx != null)
                            {
                                ktxColl.Add(ktx);
                            }
                        }                        
                        else if (ktxTyp.IsZeitprofil())
                        {
                            // Zeitprofil ids are resolved the same way. Null results are skipped.
                            Zeitprofil ktx = ZeitprofilDB.ErmittleZeitprofil((UInt64)ktxId);
                            if (ktx != null)
                            {
                                ktxColl.Add(ktx);
                            }
                        }                        
                    }
                }
            }
            catch (Exception e)
            {
                // The original exception is logged first and then wrapped, so callers see a single
                // exception type carrying the cause as its inner exception.
                AppLogManager.Error(e);
                throw new SystemException("FehlerDbErmittleNichtZugeordneteMitarbeiter", e);
            }
            finally
            {
                // Runs on success and on error, so the connection is released whichever path
                // returns or throws.
                conn.Close();
            }

            return ktxColl;
        }

        /// <summary>
        /// Liefert alle Gruppenids von Gruppen die Zuordnungen haben zurück
        /// </summary>
        public static ObservableCollection<UInt64> ErmittleGruppenMitZuordnung()
        {
            // Returned in first-seen order. Duplicates are filtered in memory because the query
            // does not use DISTINCT.
            ObservableCollection<UInt64> gruppenColl = new ObservableCollection<UInt64>();
            SqlCommand command = new SqlCommand();
            command.CommandTimeout = SQL_COMMAND_TIME_OUT;

            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                command.Connection = conn;
                
                command.CommandText = SQL_SELECT_GRUPPE_MIT_ZUORDNUNGEN;
                
                conn.Open();

                SqlDataReader reader = command.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // gruppeId is bigint in the database and arrives as Int64. It is unboxed
                        // to Int64 first and then converted, since a boxed Int64 cannot be unboxed
                        // straight to UInt64.
                        UInt64 gruppenId = (UInt64)(Int64)reader["gruppeId"];
                        // Contains does a linear scan, so for example three links of group 5 and
                        // one of group 7 give [5, 7].
                        if (!gruppenColl.Contains(gruppenId))
                        {
                            gruppenColl.Add(gruppenId);
                        }                        
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e);
                throw new SystemException("FehlerDbErmittleGruppenMitZuordnung", e);
            }
            finally
            {
                conn.Close();
            }

            return gruppenColl;
        }

        /// <summary>
        /// Liefert alle Gruppen nummern mit KontextTyp die Zuordnungen haben zurück
        /// </summary>
        public static List<KeyValuePair<UInt64, Int32>> ErmittleGruppenMitKontextTyp()
        {
            // Pairs are group id and context type id, deduplicated below.
            List<KeyValuePair<UInt64, Int32>> gruppenTypColl = new List<KeyValuePair<UInt64, Int32>>();
            SqlCommand command = new SqlCommand();
            command.CommandTimeout = SQL_COMMAND_TIME_OUT;

            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                command.Connection = conn;

                command.CommandText = SQL_SELECT_GRUPPE_MIT_KONTEXTTYP;

                conn.Open();

                SqlDataReader reader = command.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        UInt64 gruppenId = (UInt64)(Int64)reader["gruppeId"];
                        // kontextTypId is read as a 32-bit int, unlike the 64-bit group id.
                        Int32 ktxTypId = (Int32)reader["kontextTypId"];
                        KeyValuePair<UInt64, Int32> items = new KeyValuePair<UInt64, Int32>(gruppenId, ktxTypId);
                        // KeyValuePair compares by key and value, so (5, 1) and (5, 2) are both
                        // kept while a second (5, 1) is dropped.
                        if (!gruppenTypColl.Contains(items))
                        {
                            gruppenTypColl.Add(items);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e);
                throw new SystemException("FehlerDbErmittleGruppenMitKOntextTyp", e);
            }
            finally
            {
                conn.Close();
            }

            return gruppenTypColl;
        }



        /// <summary>
        /// Builds one link object from its Gruppe_Kontext id. It returns null when no row matches,
        /// or when the base object cannot be loaded.
        /// </summary>
        public static IGruppenKontext ErmittleGruppenkontext(UInt64 id)
        {
            IGruppenKontext ktx = null; 

            SqlCommand command = new SqlCommand();
            command.CommandTimeout = SQL_COMMAND_TIME_OUT;
            
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                command.Connection = conn;

                command.CommandText = SQL_KONTEXT_GRUPPE_ERMITTELN;
                // The id is bound as BigInt. ADO.NET must convert the UInt64 value for that type.
                command.Parameters.Add("@ID", SqlDbType.BigInt).Value = id;
                
                conn.Open();


                SqlDataReader reader = command.ExecuteReader();

                if (reader.HasRows)
                {
                    // The query is keyed by one id. If several rows came back anyway, each pass
                    // overwrites ktx and the last one wins.
                    while (reader.Read())
                    {
                        Int64 ktxId = (Int64)reader["kontextId"];
                        Int64 gruppenId = (Int64)reader["gruppeId"];
                        Int32 prio = (Int32)reader["prioritaet"];                        
                        Int32 ktxTypId = (Int32)reader["kontextTypId"];
                        // The numeric column is cast to KontextTyp, and its
                        // IsMitarbeiter/IsZeitprofil checks decide which wrapper to build.
                        KontextTyp ktxTyp = (KontextTyp)ktxTypId;
                        if (ktxTyp.IsMitarbeiter())
                        {
                            Mitarbeiter ktxBasis = Evrolor.CommonDatabase.MitarbeiterDB.GetMitarbeiter((UInt64)ktxId, false);
                            if (ktxBasis != null)
                            {
                                // The wrapper is built around the loaded base object. The link's
                                // own id, group and validity fields are then set on top of it.
                                GruppenMitarbeiter gktx = new GruppenMitarbeiter(ktxBasis);
                                Int64 gkId = (Int64)reader["gkid"];
                                gktx.Id = (UInt64)gkId;                                
                                gktx.GruppeId = (UInt64)gruppenId;
                                gktx.GruppeTyp = (GruppenTyp)(Int32)reader["typId"];
                                // gueltigVon is read without a null check, so the column must
                                // always hold a value. gueltigBis, vFarbe and hFarbe are nullable
                                // and keep their defaults when NULL.
                                gktx.GueltigVon = (DateTimeOffset)reader["gueltigVon"];
                                Object gueltigBis = reader["gueltigBis"];
                                if (gueltigBis != DBNull.Value)
                                {
                                    gktx.GueltigBis = (DateTimeOffset)gueltigBis;
                                }
                                gktx.Aktiv = (Boolean)reader["gkaktiv"];
                                Object vFarbe = reader["vFarbe"];
                                if (vFarbe != DBNull.Value)
                                {
                                    gktx.vFarbe = (Int32)vFarbe;
                                }
                                Object hFarbe = reader["hFarbe"];
                                if (hFarbe != DBNull.Value)
                                {
                                    gktx.hFarbe = (Int32)hFarbe;
                                }
                                ktx = gktx;
                            }
                        }
                        else if (ktxTyp.IsZeitprofil())
                        {
                            Zeitprofil ktxBasis = ZeitprofilDB.ErmittleZeitprofil((UInt64)ktxId);
                            if (ktxBasis != null)
                            {
                                // The Zeitprofil branch sets the same fields as the Mitarbeiter
                                // branch, plus the end offset.
                                Schicht gktx = new Schicht(ktxBasis);
                                Int64 gkId = (Int64)reader["gkid"];
                                gktx.Id = (UInt64)gkId;                                
                                gktx.GruppeId = (UInt64)gruppenId;
                                gktx.GruppeTyp = (GruppenTyp)(Int32)reader["typId"];
                                gktx.GueltigVon = (DateTimeOffset)reader["gueltigVon"];
                                Object gueltigBis = reader["gueltigBis"];
                                if (gueltigBis != DBNull.Value)
                                {
                                    gktx.GueltigBis = (DateTimeOffset)gueltigBis;
                                }
                                gktx.Aktiv = (Boolean)reader["gkaktiv"];
                                Object vFarbe = reader["vFarbe"];
                                if (vFarbe != DBNull.Value)
                                {
                                    gktx.vFarbe = (Int32)vFarbe;
                                }
                                Object hFarbe = reader["hFarbe"];
                                if (hFarbe != DBNull.Value)
                                {
                                    gktx.hFarbe = (Int32)hFarbe;
                                }
                                // versatzEnde is read without a DBNull check, so it must be
                                // non-null for Zeitprofil links.
                                Int32 versatz = (Int32)reader["versatzEnde"];
                                gktx.VersatzAmEnde = versatz;                                
                                ktx = gktx;
                            }
                        }                        
                        // Priority is assigned after the type branch, so both kinds receive it
                        // from the same column.
                        ktx.Prioritaet = prio;                        
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e);
                throw new SystemException("FehlerDbErmittleGruppenkontext", e);
            }
            finally
            {
                conn.Close();
            }

            return ktx;
        }

        /// <summary>
        /// Ermittelt alle Mitarbeiter individuel aufgrund des Typ (Mitarbeiter od. Zeitprofil), der einer speziellen Gruppe zugeordnet ist
        /// </summary>
        public static ObservableCollection<IGruppenKontext> ErmittleZugeordneteKontexte(UInt64 gruppenId, KontextTyp ktxTyp)
        {
            // Returns the links of one group for one context type, each wrapped around its loaded
            // base object.
            ObservableCollection<IGruppenKontext> ktxColl = new ObservableCollection<IGruppenKontext>();
            SqlCommand command = new SqlCommand();            
            command.CommandTimeout = SQL_COMMAND_TIME_OUT;
            
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                command.Connection = conn;
                // The query is chosen per type, which decides whether the active flag and colours
                // come from the group or from the link, as the two constants show.
                if (ktxTyp.IsMitarbeiter())
                {
                    command.CommandText = SQL_SELECT_GRUPPE_ZUGEORDNETE_KONTEXTE_1;
                }
                else if (ktxTyp.IsZeitprofil())
                {                    
                    command.CommandText = SQL_SELECT_GRUPPE_ZUGEORDNETE_KONTEXTE_2;
                }                

                command.Parameters.Add("@GRP_ID", SqlDbType.BigInt).Value = gruppenId;
                // ktxTyp.id is bound as BigInt here, while other methods bind the same value as
                // Int.
                command.Parameters.Add("@KTXTYP_ID", SqlDbType.BigInt).Value = ktxTyp.id;

                conn.Open();
                SqlDataReader reader = command.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        Int64 ktxId = (Int64)reader["kontextId"];
                        Int32 prio = (Int32)reader["prioritaet"];
                        if (ktxTyp.IsMitarbeiter())
                        {
                            Mitarbeiter ktxBasis = Evrolor.CommonDatabase.MitarbeiterDB.GetMitarbeiter((UInt64)ktxId, false);
                            if (ktxBasis != null)
                            {
                                GruppenMitarbeiter ktx = new GruppenMitarbeiter(ktxBasis);
                                // The column aliased id is the link's own key, not the context's.
                                // It becomes the wrapper's Id, which GruppenkontextLoeschen and
                                // GruppenkontextAendern later use.
                                Int64 gkId = (Int64)reader["id"];
                                ktx.Id = (UInt64)gkId;
                                ktx.GruppeTyp = (GruppenTyp)(Int32)reader["typId"];
                                // The group id is taken from the argument rather than the row,
                                // because the query already filters on it.
                                ktx.GruppeId = gruppenId;
                                ktx.GueltigVon = (DateTimeOffset)reader["gueltigVon"];
                                Object gueltigBis = reader["gueltigBis"];
                                if (gueltigBis != DBNull.Value)
                                {
                                    ktx.GueltigBis = (DateTimeOffset)gueltigBis;
                                }
                                // For this branch aktiv comes from Gruppe.aktiv via the first
                                // query's alias.
                                ktx.Aktiv = (Boolean)reader["aktiv"];                               
                                Object vFarbe = reader["vFarbe"];
                                if (vFarbe != DBNull.Value)
                                {
                                    ktx.vFarbe = (Int32)vFarbe;
                                }
                                Object hFarbe = reader["hFarbe"];
                                if (hFarbe != DBNull.Value)
                                {
                                    ktx.hFarbe = (Int32)hFarbe;
                                }                                
                                ktx.Prioritaet = prio;
                                ktxColl.Add(ktx);
                            }
                        }
                        else if (ktxTyp.IsZeitprofil())
                        {
                            Zeitprofil ktxBasis = ZeitprofilDB.ErmittleZeitprofil((UInt64)ktxId);
                            if (ktxBasis != null)
                            {
                                Schicht ktx = new Schicht(ktxBasis);
                                Int64 gkId = (Int64)reader["id"];
                                ktx.Id = (UInt64)gkId;
                                // GruppeId here also comes from the argument.
                                ktx.GruppeId = gruppenId;
                                ktx.GruppeTyp = (GruppenTyp)(Int32)reader["typId"];
                                ktx.GueltigVon = (DateTimeOffset)reader["gueltigVon"];
                                Object gueltigBis = reader["gueltigBis"];
                                if (gueltigBis != DBNull.Value)
                                {
                                    ktx.GueltigBis = (DateTimeOffset)gueltigBis;
                                }
                                // For Zeitprofil links aktiv comes from Gruppe_Kontext.aktiv via
                                // the second query's alias.
                                ktx.Aktiv = (Boolean)reader["aktiv"];
                                Object vFarbe = reader["vFarbe"];
                                if (vFarbe != DBNull.Value)
                                {
                                    ktx.vFarbe = (Int32)vFarbe;
                                }
                                Object hFarbe = reader["hFarbe"];
                                if (hFarbe != DBNull.Value)
                                {
                                    ktx.hFarbe = (Int32)hFarbe;
                                }

                                // The end offset is only copied for Schicht objects.
                                Int32 versatz = (Int32)reader["versatzEnde"];
                                ktx.VersatzAmEnde = versatz;

                                ktx.Prioritaet = prio;                                
                                ktxColl.Add(ktx);
                            }
                        }                        
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e);
                throw new SystemException("FehlerDbErmittleZugeordneteKontexte", e);
            }
            finally
            {
                conn.Close();
            }

            return ktxColl;
        }

        /// <summary>
        /// Ermittelt alle Mitarbeiter, die irgendeiner Gruppe zugeordnet sind
        /// </summary>        
        public static ObservableCollection<IGruppenKontext> ErmittleZugeordneteKontexte(KontextTyp ktxTyp, Boolean auchGeloeschte)
        {
            // Returns links of one type across all groups. Unlike the overload above it sets KtxId
            // and takes the group id from each row.
            ObservableCollection<IGruppenKontext> ktxColl = new ObservableCollection<IGruppenKontext>();
            SqlCommand command = new SqlCommand();            
            command.CommandTimeout = SQL_COMMAND_TIME_OUT;
            
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                command.Connection = conn;
                command.CommandText = SQL_SELECT_ALLE_GRUPPE_ZUGEORDNETE_KONTEXTE;

                // The bool becomes bit 1 or 0 and is compared with geloescht using equality.
                command.Parameters.Add("@GELOESCHT", SqlDbType.Bit).Value = auchGeloeschte ? 1 : 0;
                command.Parameters.Add("@KTXTYP_ID", SqlDbType.BigInt).Value = ktxTyp.id;

                conn.Open();

                SqlDataReader reader = command.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        Int64 ktxId = (Int64)reader["kontextId"];
                        Int32 prio = (Int32)reader["prioritaet"];
                        if (ktxTyp.IsMitarbeiter())
                        {
                            Mitarbeiter ktxBasis = Evrolor.CommonDatabase.MitarbeiterDB.GetMitarbeiter((UInt64)ktxId, false);
                            if (ktxBasis != null)
                            {
                                GruppenMitarbeiter ktx = new GruppenMitarbeiter(ktxBasis);
                                Int64 gkId = (Int64)reader["id"];
                                ktx.Id = (UInt64)gkId;
                                // KtxId is set explicitly here because rows come from many groups
                                // and contexts. The group overload above does not set it.
                                ktx.KtxId = (UInt64)ktxId;
                                // GruppeTyp is not set in this method, because the query reads
                                // only Gruppe_Kontext and has no group type column.
                                ktx.GruppeId = (UInt64)(Int64)reader["gruppeId"];
                                ktx.GueltigVon = (DateTimeOffset)reader["gueltigVon"];

                                Object gueltigBis = reader["gueltigBis"];
                                if (gueltigBis != DBNull.Value)
                                {
                                    ktx.GueltigBis = (DateTimeOffset)gueltigBis;
                                }
                                ktx.Aktiv = (Boolean)reader["aktiv"];
                                Object vFarbe = reader["vFarbe"];
                                if (vFarbe != DBNull.Value)
                                {
                                    ktx.vFarbe = (Int32)vFarbe;
                                }
                                Object hFarbe = reader["hFarbe"];
                                if (hFarbe != DBNull.Value)
                                {
                                    ktx.hFarbe = (Int32)hFarbe;
                                }                                
                                ktx.Prioritaet = prio;                                
                                ktxColl.Add(ktx);
                            }
                        }
                        else if (ktxTyp.IsZeitprofil())
                        {
                            Zeitprofil ktxBasis = ZeitprofilDB.ErmittleZeitprofil((UInt64)ktxId);
                            if (ktxBasis != null)
                            {
                                Schicht ktx = new Schicht(ktxBasis);
                                Int64 gkId = (Int64)reader["id"];
                                ktx.Id = (UInt64)gkId;
                                ktx.KtxId = (UInt64)ktxId;
                                // Each row can belong to a different group, so the id is read per
                                // row.
                                Int64 gruppenId = (Int64)reader["gruppeId"];
                                ktx.GruppeId = (UInt64)gruppenId;
                                ktx.GueltigVon = (DateTimeOffset)reader["gueltigVon"];
                                Object gueltigBis = reader["gueltigBis"];
                                if (gueltigBis != DBNull.Value)
                                {
                                    ktx.GueltigBis = (DateTimeOffset)gueltigBis;
                                }
                                ktx.Aktiv = (Boolean)reader["aktiv"];
                                Object vFarbe = reader["vFarbe"];
                                if (vFarbe != DBNull.Value)
                                {
                                    ktx.vFarbe = (Int32)vFarbe;
                                }
                                Object hFarbe = reader["hFarbe"];
                                if (hFarbe != DBNull.Value)
                                {
                                    ktx.hFarbe = (Int32)hFarbe;
                                }
                                Int32 versatz = (Int32)reader["versatzEnde"];
                                ktx.VersatzAmEnde = versatz;                                
                                ktx.Prioritaet = prio;                                
                                ktxColl.Add(ktx);
                            }
                        }                        
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e);
                throw new SystemException("FehlerDbErmittleZugeordneteKontexte", e);
            }
            finally
            {
                conn.Close();
            }

            return ktxColl;
        }
        #endregion

        #region Behandlung von Gruppenzuordnungen

        /// <summary>
        /// Ordnet einer Gruppe MA Individuel hinzu
        /// </summary>
        public static List<UInt64> KontexteGruppeZuordnen(UInt64 gruppenId, ObservableCollection<IKontext> kontexte, DateTimeOffset von, DateTimeOffset? bis, Boolean aktiv, Int32? vFarbe, Int32? hFarbe, Int32 versatzEnde, Int32 prioritaet)
        {
            // Collects the new link ids in the order of the input collection. On any failure it is
            // cleared before the exception is rethrown.
            List<UInt64> idColl = new List<UInt64>();

            // An empty input returns an empty list without opening a connection or starting a
            // transaction.
            if (kontexte.Count > 0)
            {
                using (SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString))
                {
                    conn.Open();
                    SqlCommand command = new SqlCommand();
                    command.CommandTimeout = SQL_COMMAND_TIME_OUT;
                    // One transaction covers every insert, so either all contexts are linked or
                    // none are.
                    SqlTransaction trans = conn.BeginTransaction("X");
                    command.Connection = conn;
                    // The command must be enlisted in the transaction; SqlClient refuses to run a
                    // command without it on a connection that has a pending local transaction.
                    command.Transaction = trans;

                    try
                    {
                        foreach (IKontext ktx in kontexte)
                        {
                            command.CommandText = SQL_KONTEXT_GRUPPE_ZUORDNEN;

                            // The same command object is reused for each context, so the previous
                            // iteration's parameters are removed before new ones are added.
                            command.Parameters.Clear();

                            command.Parameters.Add("@GRP_ID", SqlDbType.BigInt).Value = gruppenId;
                            // The type and id come from each context. Every other value (dates,
                            // flag, colours, offset, priority) is the same for all rows in this
                            // call.
                            command.Parameters.Add("@KTXTYP_ID", SqlDbType.Int).Value = ktx.KtxTyp.id;                            
                            command.Parameters.Add("@KTX_ID", SqlDbType.BigInt).Value = ktx.KtxId;
                            command.Parameters.Add("@GUELTIG_VON", SqlDbType.DateTimeOffset).Value = von;
                            // A missing end date or colour is sent as DBNull.Value, because a null
                            // Value would leave the parameter without a value.
                            if (bis.HasValue)
                            {
                                command.Parameters.Add("@GUELTIG_BIS", SqlDbType.DateTimeOffset).Value = bis.Value;
                            }
                            else
                            {
                                command.Parameters.Add("@GUELTIG_BIS", SqlDbType.DateTimeOffset).Value = DBNull.Value;                                
                            }
                            command.Parameters.Add("@AKTIV", SqlDbType.Bit).Value = aktiv;
                            if (vFarbe.HasValue)
                            {
                                command.Parameters.Add("@VFARBE", SqlDbType.Int).Value = vFarbe.Value;
                            }
                            else
                            {
                                command.Parameters.Add("@VFARBE", SqlDbType.Int).Value = DBNull.Value;
                            }
                            if (hFarbe.HasValue)
                            {
                                command.Parameters.Add("@HFARBE", SqlDbType.Int).Value = hFarbe.Value;
                            }
                            else
                            {
                                command.Parameters.Add("@HFARBE", SqlDbType.Int).Value = DBNull.Value;
                            }
                            command.Parameters.Add("@VERSATZ_ENDE", SqlDbType.Int).Value = versatzEnde;
                            command.Parameters.Add("@PRIORITAET", SqlDbType.Int).Value = prioritaet;                            

                            // The INSERT also references @ERSTELLT_USER_ID, @ERSTELLT_DATUM,
                            // @GEAENDERT_USER_ID and @GEAENDERT_DATUM, which none of the lines
                            // above add. They are added through this inherited call, after Clear.
                            AddTrackingDataInsert(command);

                            // ExecuteScalar returns the SCOPE_IDENTITY value, which SQL Server
                            // types as numeric. Convert.ToInt64 turns, say, a decimal 42 into 42
                            // before the cast to UInt64.
                            Object result = command.ExecuteScalar();
                            if (result != DBNull.Value)
                            {
                                UInt64 id = (UInt64)Convert.ToInt64(result);
                                idColl.Add(id);
                            }
                        }
                        // Committing only after the loop means any insert failure leaves nothing
                        // written.
                        trans.Commit();
                    }
                    catch (Exception e)
                    {
                        // Rollback gets its own try so that a failure there is only logged and
                        // does not hide the original error thrown just below.
                        try
                        {
                            AppLogManager.Error(e, "Rollback aller Mitarbeiterzuordnungen an der Gruppe '" + gruppenId.ToString() + "' ...");
                            trans.Rollback();
                            // Clearing matters only for the caller's view of idColl. The throw
                            // below means no list is returned on this path.
                            idColl.Clear();
                        }
                        catch (Exception exp)
                        {
                            AppLogManager.Error(exp);
                        }

                        throw new SystemException("FehlerDbMitarbeiterGruppeZuordnen", e);
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }

            return idColl;
        }

        /// <summary>
        /// Von dem Mitarbeiter den es beschreibt wird der Gruppenanteil entfernt
        /// </summary>
        public static Boolean GruppenkontextLoeschen(UInt64 gruppenkontextId)        
        {
            // Returns true whenever the UPDATE runs without an exception, even if no row had that
            // id.
            Boolean result = false;
            using (SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString))
            {
                conn.Open();
                SqlCommand command = new SqlCommand();
                command.CommandTimeout = SQL_COMMAND_TIME_OUT;
                command.Connection = conn;

                try
                {
                    // A soft delete: the row is marked deleted and its change tracking is updated,
                    // but it is not removed.
                    command.CommandText = SQL_KONTEXT_GRUPPE_ZUORDNUNG_ENTFERNEN;
                    command.Parameters.Clear();
                    command.Parameters.Add("@ID", SqlDbType.BigInt).Value = gruppenkontextId;

                    // Adds the change-tracking parameters the UPDATE references
                    // (@GEAENDERT_USER_ID, @GEAENDERT_DATUM).
                    AddTrackingDataUpdate(command);

                    command.ExecuteNonQuery();
                    result = true;
                }
                catch (Exception e)
                {
                    AppLogManager.Error(e);
                    throw new SystemException("FehlerDbGruppenkontextLoeschen", e);
                }
                finally
                {
                    conn.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Von dem Mitarbeiter den es beschreibt wird der Gruppenanteil entfernt
        /// </summary>
        public static Boolean GruppenkontexteLoeschen(ObservableCollection<IGruppenKontext> gruppenkontexte)
        {
            // True only after every link is marked deleted and the transaction is committed. An
            // empty collection commits nothing and still returns true.
            Boolean result = false;
            using (SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString))
            {
                conn.Open();
                SqlCommand command = new SqlCommand();
                command.CommandTimeout = SQL_COMMAND_TIME_OUT;
                SqlTransaction trans = conn.BeginTransaction("X");
                command.Connection = conn;
                command.Transaction = trans;

                try
                {
                    // Only each link's Id is used. The other properties of the passed objects are
                    // ignored.
                    foreach (IGruppenKontext gktx in gruppenkontexte)
                    {
                        command.CommandText = SQL_KONTEXT_GRUPPE_ZUORDNUNG_ENTFERNEN;
                        // Parameters are cleared each time, so the tracking helper re-adds its
                        // values for each row.
                        command.Parameters.Clear();
                        command.Parameters.Add("@ID", SqlDbType.BigInt).Value = gktx.Id;

                        AddTrackingDataUpdate(command);

                        command.ExecuteNonQuery();
                    }
                    // All links are marked deleted together or, after a rollback, none are.
                    trans.Commit();
                    result = true;
                }
                catch (Exception e)
                {
                    try
                    {
                        AppLogManager.Error(e, "Rollback der Löschung aller überg. Gruppenkontexte ...");
                        trans.Rollback();
                    }
                    catch (Exception exp)
                    {
                        AppLogManager.Error(exp);
                    }
                    throw new SystemException("FehlerDbGruppenkontexteLoeschen", e);
                }
                finally
                {
                    conn.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Writes every editable field of the given link back to its row by Id. It returns true
        /// when the UPDATE did not throw.
        /// </summary>
        public static Boolean GruppenkontextAendern(IGruppenKontext gruppenkontext)
        {
            Boolean result = false;
            using (SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString))
            {
                conn.Open();
                SqlCommand command = new SqlCommand();
                command.CommandTimeout = SQL_COMMAND_TIME_OUT;
                command.Connection = conn;

                try
                {
                    command.CommandText = SQL_KONTEXT_GRUPPE_ZUORDNUNG_AENDERN;

                    command.Parameters.Clear();

                    // Id must be the Gruppe_Kontext key that the read methods put into the
                    // wrapper, not the context's own id.
                    command.Parameters.Add("@ID", SqlDbType.BigInt).Value = gruppenkontext.Id;
                    command.Parameters.Add("@GRP_ID", SqlDbType.BigInt).Value = gruppenkontext.GruppeId;
                    command.Parameters.Add("@KTXTYP_ID", SqlDbType.Int).Value = gruppenkontext.KtxTyp.id;                    
                    command.Parameters.Add("@KTX_ID", SqlDbType.BigInt).Value = gruppenkontext.KtxId;
                    // The bool is converted to 1 or 0 explicitly for the bit column.
                    command.Parameters.Add("@AKTIV", SqlDbType.Bit).Value = gruppenkontext.Aktiv ? 1 : 0;

                    command.Parameters.Add("@GUELTIG_VON", SqlDbType.DateTimeOffset).Value = gruppenkontext.GueltigVon;
                    // Optional values go to the database as NULL when empty, the same way as on
                    // insert.
                    if (gruppenkontext.GueltigBis.HasValue)
                    {
                        command.Parameters.Add("@GUELTIG_BIS", SqlDbType.DateTimeOffset).Value = gruppenkontext.GueltigBis.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@GUELTIG_BIS", SqlDbType.DateTimeOffset).Value = DBNull.Value;
                    }
                    if (gruppenkontext.vFarbe.HasValue)
                    {
                        command.Parameters.Add("@VFARBE", SqlDbType.Int).Value = gruppenkontext.vFarbe.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@VFARBE", SqlDbType.Int).Value = DBNull.Value;
                    }
                    if (gruppenkontext.hFarbe.HasValue)
                    {
                        command.Parameters.Add("@HFARBE", SqlDbType.Int).Value = gruppenkontext.hFarbe.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@HFARBE", SqlDbType.Int).Value = DBNull.Value;
                    }
                    // VersatzAmEnde is written for both wrapper kinds, including
                    // GruppenMitarbeiter objects whose read path never sets it.
                    command.Parameters.Add("@VERSATZ_ENDE", SqlDbType.Int).Value = gruppenkontext.VersatzAmEnde;
                    command.Parameters.Add("@PRIORITAET", SqlDbType.Int).Value = gruppenkontext.Prioritaet;                    

                    AddTrackingDataUpdate(command);

                    command.ExecuteNonQuery();
                    result = true;
                }
                catch (Exception e)
                {
                    AppLogManager.Error(e);
                    throw new SystemException("FehlerDbGruppenkontextAendern", e);
                }
                finally
                {
                    conn.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Alle Gruppenverknüpfungen zu einem speziellen Kontext ermitteln
        /// </summary>
        public static ObservableCollection<IGruppenKontext> ErmittleGruppenkontexte(IKontext ktx)
        {
            // Returns every active group link of one given context. It is empty if the context has
            // none.
            ObservableCollection<IGruppenKontext> result = new ObservableCollection<IGruppenKontext>();
            SqlCommand command = new SqlCommand();
            command.CommandTimeout = SQL_COMMAND_TIME_OUT;
            
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                // Shared across iterations, and reassigned to a fresh wrapper in each pass through
                // the loop.
                IGruppenKontext gktx = null;
                command.Connection = conn;

                command.CommandText = SQL_SELECT_GRUPPEN_DES_KONTEXT;

                command.Parameters.Clear();

                // Both type and id come from the passed context, so it must already have its
                // KtxTyp and KtxId set.
                command.Parameters.Add("@KTXTYP_ID", SqlDbType.Int).Value = ktx.KtxTyp.id;
                command.Parameters.Add("@KTX_ID", SqlDbType.BigInt).Value = ktx.KtxId;

                conn.Open();
                SqlDataReader reader = command.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        if (ktx.KtxTyp.IsMitarbeiter())
                        {
                            // Every wrapper in the result is built from the same passed object;
                            // only the link fields differ per row. The casts require the context
                            // to really be a Mitarbeiter or Zeitprofil matching its KtxTyp.
                            gktx = new GruppenMitarbeiter((Mitarbeiter)ktx);
                        }
                        else if (ktx.KtxTyp.IsZeitprofil())
                        {
                            gktx = new Schicht((Zeitprofil)ktx);
                        }
                        gktx.Id = (UInt64)(Int64)reader["gkid"];
                        gktx.GruppeId = (UInt64)(Int64)reader["gid"];
                        // typId is cast to GruppenTyp directly from the boxed value. This only
                        // works if the boxed value already has the enum's underlying type.
                        gktx.GruppeTyp = (GruppenTyp)reader["typId"];
                        gktx.GueltigVon = (DateTimeOffset)reader["gueltigVon"];
                        // Unlike the other readers, this one normalises the start to the beginning
                        // of its day and then truncates it to millisecond precision.
                        gktx.GueltigVon = DateTimeUtil.GetStartOfDateWithOffset(gktx.GueltigVon);
                        gktx.GueltigVon = DateTimeUtil.TruncateToMilliseconds(gktx.GueltigVon);
                        Object gueltigBis = reader["gueltigBis"];
                        if (gueltigBis != DBNull.Value)
                        {
                            gktx.GueltigBis = (DateTimeOffset)gueltigBis;
                            // The end date, when present, is pushed to the end of its day and then
                            // truncated. So a link valid until a given date covers that whole day.
                            gktx.GueltigBis = DateTimeUtil.GetEndOfDateWithOffset(gktx.GueltigBis.Value);
                            gktx.GueltigBis = DateTimeUtil.TruncateToMilliseconds(gktx.GueltigBis.Value);
                        }
                        gktx.Aktiv = (Boolean)reader["gkaktiv"];
                        Object vFarbe = reader["vFarbe"];
                        if (vFarbe != DBNull.Value)
                        {
                            gktx.vFarbe = (Int32)vFarbe;
                        }
                        Object hFarbe = reader["hFarbe"];
                        if (hFarbe != DBNull.Value)
                        {
                            gktx.hFarbe = (Int32)hFarbe;
                        }
                        // versatzEnde and prioritaet are read without DBNull checks, so both
                        // columns must hold values for every matching row.
                        Int32 versatz = (Int32)reader["versatzEnde"];
                        gktx.VersatzAmEnde = versatz;
                        Int32 prioritaet = (Int32)reader["prioritaet"];
                        gktx.Prioritaet = prioritaet;

                        result.Add(gktx);
                    }
                }
            }
            catch (Exception e)
            {
                AppLogManager.Error(e);
                throw new SystemException("FehlerDbErmittleGruppenkontexte", e);
            }
            finally
            {
                conn.Close();
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Tells whether the user has at least one non-deleted link matching the query's fixed type
        /// values whose start date is on or after fromDate.
        /// </summary>
        public static Boolean IsMitarbeiterUseSchichten(UInt64 userId, DateTime? fromDate = null)
        {
            Boolean result = false;

            // A null date is replaced by DateTime.MinValue and then mapped to
            // DateTimeOffset.MinValue. The filter gueltigVon >= MinValue then matches any non-null
            // start date.
            if (!fromDate.HasValue) fromDate = DateTime.MinValue;

            // MinValue is handled separately. For other dates, new DateTimeOffset(DateTime) takes
            // its offset from the value's Kind: local for Local or Unspecified, zero for Utc.
            DateTimeOffset fromDateWithOffset = fromDate.Value == DateTime.MinValue ? DateTimeOffset.MinValue : new DateTimeOffset(fromDate.Value);

            SqlCommand command = new SqlCommand();
            command.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection conn = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                command.Connection = conn;

                command.CommandText = SQL_SELECT_MITARBEITER_USE_SCHICHTEN;

                command.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = userId;
                command.Parameters.Add("@FROM_DATE", SqlDbType.DateTimeOffset).Value = fromDateWithOffset;

                conn.Open();
                SqlDataReader reader = command.ExecuteReader();

                // Only existence matters, so the loop stops after the first row and result stays
                // false when none is found.
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        result = true;
                        break;
                    }
                }

            }
            catch (Exception e)
            {
                AppLogManager.Error(e);
                // Unlike the other methods, the key passed to the exception is the method name
                // itself.
                throw new SystemException("IsMitarbeiterUseSchichten", e);
            } 
            finally
            {
                conn.Close();
            }

            return result;
        }
        #endregion
    }
}
