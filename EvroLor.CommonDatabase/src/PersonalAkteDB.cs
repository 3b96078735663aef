using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Evrolor.Common.PersonalAkte;

namespace EvroLor.CommonDatabase
{
    /// <summary>
    /// The personnel files: the folder trees (user 0: the shared tree), the document properties
    /// with their values, and the permission groups (own group of a user, shared groups with
    /// their members) with the permissions each group holds on areas, folders, properties and
    /// document types. The loaded state lives in the static lists of the model classes.
    /// </summary>
    public class PersonalAkteDB : Evrolor.CommonDatabase.BaseDB
    {
        private const string SQL_SELECT_FOLDERS = "SELECT * FROM PersonalAkteFolder WHERE typ = @TYP AND userId = @USER_ID ORDER BY folderId";

        private const string SQL_SELECT_PROPERTIES = "SELECT * FROM PersonalAkteProperty ORDER BY propertyId";

        private const string SQL_SELECT_PROPERTY_WERTE = "SELECT * FROM PersonalAktePropertyWerte ORDER BY propertyWerteId";

        private const string SQL_INSERT_PROPERTY = "INSERT INTO PersonalAkteProperty (name, systemTyp, dataTyp) VALUES (@NAME, @SYSTEM_TYP, @DATA_TYP)" + SQL_SELECT_SCOPE_IDENTITY;

        private const string SQL_UPDATE_PROPERTY = "UPDATE PersonalAkteProperty SET name = @NAME, systemTyp = @SYSTEM_TYP WHERE propertyId = @ID";

        private const string SQL_INSERT_PROPERTY_WERT = "INSERT INTO PersonalAktePropertyWerte (propertyId, name) VALUES (@PROPERTY_ID, @NAME)" + SQL_SELECT_SCOPE_IDENTITY;

        private const string SQL_UPDATE_PROPERTY_WERT = "UPDATE PersonalAktePropertyWerte SET propertyId = @PROPERTY_ID, name = @NAME WHERE propertyWerteId = @ID";

        private const string SQL_SELECT_GRUPPEN_DES_USERS = "SELECT * FROM PersonalAkteSicherGruppe WHERE (typ = @EIGEN AND userId = @USER_ID) "
            + "OR sicherGruppeId IN (SELECT sicherGruppeId FROM PersonalAkteSicherGruppe_User WHERE userId = @USER_ID) ORDER BY typ, sicherGruppeId";

        private const string SQL_SELECT_GRUPPEN_GEMEINSAM = "SELECT * FROM PersonalAkteSicherGruppe WHERE typ = @GEMEINSAM ORDER BY sicherGruppeId";

        private const string SQL_INSERT_GRUPPE = "INSERT INTO PersonalAkteSicherGruppe (typ, name, userId) VALUES (@TYP, @NAME, @USER_ID)" + SQL_SELECT_SCOPE_IDENTITY;

        private const string SQL_UPDATE_GRUPPE = "UPDATE PersonalAkteSicherGruppe SET name = @NAME WHERE sicherGruppeId = @ID";

        private const string SQL_DELETE_GRUPPE = "DELETE FROM PersonalAkteBerechtigung WHERE sicherGruppeId = @ID "
            + "DELETE FROM PersonalAkteSicherGruppe_User WHERE sicherGruppeId = @ID "
            + "DELETE FROM PersonalAkteSicherGruppe WHERE sicherGruppeId = @ID";

        private const string SQL_DELETE_MITGLIEDSCHAFTEN = "DELETE FROM PersonalAkteSicherGruppe_User WHERE userId = @USER_ID";

        private const string SQL_INSERT_MITGLIEDSCHAFT = "INSERT INTO PersonalAkteSicherGruppe_User (sicherGruppeId, userId) VALUES (@ID, @USER_ID)";

        private const string SQL_SELECT_BERECHTIGUNGEN = "SELECT * FROM PersonalAkteBerechtigung";

        private const string SQL_DELETE_BERECHTIGUNGEN = "DELETE FROM PersonalAkteBerechtigung WHERE sicherGruppeId = @ID";

        private const string SQL_INSERT_BERECHTIGUNG = "INSERT INTO PersonalAkteBerechtigung (sicherGruppeId, property, kontextId, berechtigung) "
            + "VALUES (@ID, @PROPERTY, @KONTEXT_ID, @BERECHTIGUNG)";

        /// <summary>
        /// The folders of one tree, roots without ParentId.
        /// </summary>
        public static List<Folder> GetFolders(FolderTyp typ, ulong userId)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_SELECT_FOLDERS);
            cmd.Parameters.Add("@TYP", SqlDbType.Int).Value = (int)typ;
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
            return DbBefehl.Read(cmd, "FehlerDbGetFolders", r => new Folder
            {
                FolderId = (int)r["folderId"],
                Name = (string)r["name"],
                Typ = (FolderTyp)(int)r["typ"],
                ParentId = r["parentId"] == DBNull.Value ? (int?)null : (int)r["parentId"]
            });
        }

        /// <summary>
        /// Fills Property.AllPropertys.
        /// </summary>
        public static void LoadProperties()
        {
            Property.AllPropertys.AddRange(DbBefehl.Read(DbBefehl.Command(SQL_SELECT_PROPERTIES), "FehlerDbLoadProperties", r => new Property
            {
                PropertyId = (int)r["propertyId"],
                Name = (string)r["name"],
                SystemTyp = (SystemDocTyp)(int)r["systemTyp"],
                DataTyp = (PropertyDataTyp)(int)r["dataTyp"]
            }));
        }

        /// <summary>
        /// Fills PropertyWerte.propertyWerte.
        /// </summary>
        public static void LoadPropertyWerte()
        {
            PropertyWerte.propertyWerte.AddRange(DbBefehl.Read(DbBefehl.Command(SQL_SELECT_PROPERTY_WERTE), "FehlerDbLoadPropertyWerte", r => new PropertyWerte
            {
                PropertyWerteId = (int)r["propertyWerteId"],
                PropertyId = (int)r["propertyId"],
                Name = (string)r["name"]
            }));
        }

        /// <summary>
        /// Loads the own group of the user and the shared groups he is a member of, into the groups
        /// of the logged-in user (furLogged) or of the user being edited.
        /// </summary>
        public static void LoadSicherGruppen(ulong userId, bool furLogged)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_SELECT_GRUPPEN_DES_USERS);
            cmd.Parameters.Add("@EIGEN", SqlDbType.Int).Value = (int)SicherGruppeTyp.Eigen;
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
            DbBefehl.Read(cmd, "FehlerDbLoadSicherGruppen", r => NeueGruppe(r, furLogged));
        }

        /// <summary>
        /// Fills SicherGruppe.AllSicherGruppen with the shared groups.
        /// </summary>
        public static void LoadSicherGruppenAll()
        {
            SqlCommand cmd = DbBefehl.Command(SQL_SELECT_GRUPPEN_GEMEINSAM);
            cmd.Parameters.Add("@GEMEINSAM", SqlDbType.Int).Value = (int)SicherGruppeTyp.Gemeinsam;
            List<SicherGruppe> gruppen = DbBefehl.Read(cmd, "FehlerDbLoadSicherGruppenAll", r => NeueGruppe(r, false));
            // A new group joins the groups of the user being edited; these belong to the full list.
            SicherGruppe.UserSicherGruppen?.RemoveAll(g => gruppen.Contains(g));
            SicherGruppe.AllSicherGruppen.Clear();
            SicherGruppe.AllSicherGruppen.AddRange(gruppen);
        }

        /// <summary>
        /// All stored permissions of all groups.
        /// </summary>
        public static List<BerechtigungenTemp> GetAllBerechtigungen()
        {
            return DbBefehl.Read(DbBefehl.Command(SQL_SELECT_BERECHTIGUNGEN), "FehlerDbGetAllBerechtigungen", r => new BerechtigungenTemp
            {
                SicherGruppeId = (int)r["sicherGruppeId"],
                Property = (SicherProperty)(int)r["property"],
                KontextId = (int)r["kontextId"],
                Berechtigung = (Berechtigungen)(int)r["berechtigung"]
            });
        }

        /// <summary>
        /// Deletes the group with its members and permissions.
        /// </summary>
        public static void DeleteGruppe(int gruppeId)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_DELETE_GRUPPE);
            cmd.Parameters.Add("@ID", SqlDbType.Int).Value = gruppeId;
            DbBefehl.Execute(cmd, "FehlerDbDeleteGruppe", false);
        }

        /// <summary>
        /// Stores the document properties and their values, and the shared groups (the full list
        /// and those added to the user being edited) with the permissions their contexts hold. New
        /// entries (ID 0) get their ID.
        /// </summary>
        public static void SaveGlobalSicherEinstellungen()
        {
            foreach (Property property in Property.AllPropertys)
            {
                int alteId = property.PropertyId;
                SqlCommand cmd = DbBefehl.Command(alteId == 0 ? SQL_INSERT_PROPERTY : SQL_UPDATE_PROPERTY);
                cmd.Parameters.Add("@ID", SqlDbType.Int).Value = alteId;
                cmd.Parameters.Add("@NAME", SqlDbType.NVarChar).Value = property.Name ?? string.Empty;
                cmd.Parameters.Add("@SYSTEM_TYP", SqlDbType.Int).Value = (int)property.SystemTyp;
                // Only a new property gets its data type; it is not changed afterwards.
                cmd.Parameters.Add("@DATA_TYP", SqlDbType.Int).Value = (int)property.DataTyp;
                object id = DbBefehl.Execute(cmd, "FehlerDbSaveProperty", alteId == 0);
                if (alteId == 0)
                {
                    property.PropertyId = Convert.ToInt32(id);
                    // The values of the new property still carry ID 0.
                    PropertyWerte.propertyWerte.FindAll(w => w.PropertyId == 0).ForEach(w => w.PropertyId = property.PropertyId);
                }
            }
            foreach (PropertyWerte wert in PropertyWerte.propertyWerte)
            {
                SqlCommand cmd = DbBefehl.Command(wert.PropertyWerteId == 0 ? SQL_INSERT_PROPERTY_WERT : SQL_UPDATE_PROPERTY_WERT);
                cmd.Parameters.Add("@ID", SqlDbType.Int).Value = wert.PropertyWerteId;
                cmd.Parameters.Add("@PROPERTY_ID", SqlDbType.Int).Value = wert.PropertyId;
                cmd.Parameters.Add("@NAME", SqlDbType.NVarChar).Value = wert.Name ?? string.Empty;
                object id = DbBefehl.Execute(cmd, "FehlerDbSavePropertyWerte", wert.PropertyWerteId == 0);
                if (wert.PropertyWerteId == 0)
                {
                    wert.PropertyWerteId = Convert.ToInt32(id);
                }
            }
            foreach (SicherGruppe gruppe in SicherGruppe.AllSicherGruppen.Union(SicherGruppe.UserSicherGruppen ?? new List<SicherGruppe>()).Where(g => g.Typ == SicherGruppeTyp.Gemeinsam).ToList())
            {
                GruppeSpeichern(gruppe);
            }
        }

        /// <summary>
        /// Stores the groups of the user being edited: his own group with its permissions, and his
        /// membership in exactly the shared groups of the list.
        /// </summary>
        public static void SaveSicherGruppeForUser()
        {
            SicherGruppe eigene = SicherGruppe.UserSicherGruppen.Find(g => g.Typ == SicherGruppeTyp.Eigen && g.UserId.HasValue);
            if (eigene == null)
            {
                return;
            }
            GruppeSpeichern(eigene);
            SqlCommand cmd = DbBefehl.Command(SQL_DELETE_MITGLIEDSCHAFTEN);
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)eigene.UserId.Value;
            DbBefehl.Execute(cmd, "FehlerDbSaveSicherGruppeForUser", false);
            foreach (SicherGruppe gruppe in SicherGruppe.UserSicherGruppen.Where(g => g.Typ == SicherGruppeTyp.Gemeinsam && g.SicherGruppeId > 0))
            {
                cmd = DbBefehl.Command(SQL_INSERT_MITGLIEDSCHAFT);
                cmd.Parameters.Add("@ID", SqlDbType.Int).Value = gruppe.SicherGruppeId;
                cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)eigene.UserId.Value;
                DbBefehl.Execute(cmd, "FehlerDbSaveSicherGruppeForUser", false);
            }
        }

        private static SicherGruppe NeueGruppe(SqlDataReader r, bool furLogged)
        {
            ulong? userId = r["userId"] == DBNull.Value ? (ulong?)null : (ulong)(long)r["userId"];
            return new SicherGruppe((SicherGruppeTyp)(int)r["typ"], r["name"] == DBNull.Value ? null : (string)r["name"], userId, furLogged)
            {
                SicherGruppeId = (int)r["sicherGruppeId"]
            };
        }

        /// <summary>
        /// Stores the group (a new one gets its ID) and replaces its permissions by those checked in
        /// its contexts; the contexts of a group built before it was stored carry ID 0.
        /// </summary>
        private static void GruppeSpeichern(SicherGruppe gruppe)
        {
            int alteId = gruppe.SicherGruppeId;
            SqlCommand cmd = DbBefehl.Command(alteId == 0 ? SQL_INSERT_GRUPPE : SQL_UPDATE_GRUPPE);
            cmd.Parameters.Add("@ID", SqlDbType.Int).Value = alteId;
            cmd.Parameters.Add("@TYP", SqlDbType.Int).Value = (int)gruppe.Typ;
            cmd.Parameters.Add("@NAME", SqlDbType.NVarChar).Value = gruppe.Typ == SicherGruppeTyp.Eigen ? (object)DBNull.Value : gruppe.Name ?? string.Empty;
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = gruppe.UserId.HasValue ? (object)(long)gruppe.UserId.Value : DBNull.Value;
            object id = DbBefehl.Execute(cmd, "FehlerDbSaveSicherGruppe", alteId == 0);
            if (alteId == 0)
            {
                gruppe.SicherGruppeId = Convert.ToInt32(id);
            }
            cmd = DbBefehl.Command(SQL_DELETE_BERECHTIGUNGEN);
            cmd.Parameters.Add("@ID", SqlDbType.Int).Value = gruppe.SicherGruppeId;
            DbBefehl.Execute(cmd, "FehlerDbSaveSicherGruppe", false);
            foreach (KontextItem kontext in KontextItem.AllKontext.Where(k => k.SicherGruppeId == alteId))
            {
                foreach (BerechtigungenItem berechtigung in kontext.BerechtigungenValue.Where(b => b.IsChecked))
                {
                    cmd = DbBefehl.Command(SQL_INSERT_BERECHTIGUNG);
                    cmd.Parameters.Add("@ID", SqlDbType.Int).Value = gruppe.SicherGruppeId;
                    cmd.Parameters.Add("@PROPERTY", SqlDbType.Int).Value = (int)kontext.Property;
                    cmd.Parameters.Add("@KONTEXT_ID", SqlDbType.Int).Value = kontext.KontextId;
                    cmd.Parameters.Add("@BERECHTIGUNG", SqlDbType.Int).Value = (int)berechtigung.Item;
                    DbBefehl.Execute(cmd, "FehlerDbSaveSicherGruppe", false);
                }
            }
        }
    }
}
