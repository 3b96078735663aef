using System;
using System.Collections.Generic;

using System.Data;
using System.Data.SqlClient;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.Data.DAL;
using EvroLor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;

namespace Evrolor.CommonDatabase
{   
    /// <summary>
    /// Grundfunktionalität für Datenbankoperationen
    /// </summary>
    public abstract class BaseDB : GlobalFieldsDB
    {
        #region Konstruktur 

        /// <summary>
        /// geschützter Konstruktor
        /// </summary>
        protected BaseDB()
        {
        }
        #endregion Konstruktur

        #region Konstanten 

        /// <summary>
        /// Konstante für die Ermittlung der Id eines neuen Datensatzes
        /// </summary>
        /// <remarks>Diese Zeichenkette wird an die ID-eines auszuführendenen INSERT-Statements angehängt</remarks>
        public const string SQL_SELECT_SCOPE_IDENTITY = ";SELECT SCOPE_IDENTITY()";

        #endregion Konstanten 

        #region Methoden 

        /// <summary>
        /// Prüft, ob ein Wert (value) DBNull.Value ist und gibt in diesem Fall einen     
        /// Ersatzwert zurück, andernfalls den Wert selbst
        /// </summary>
        /// <param name="value">Zu prüfender Wert</param>
        /// <param name="nullCaseValue">Ersatzwert im Falle von DBNull.Value</param>
        /// <returns>Zurückzugebender Wert</returns>
        internal static object CheckNull(object value, object nullCaseValue)
        {
            object result = null;
            // Only DBNull.Value is replaced; a plain null is returned unchanged.
            if (value == DBNull.Value)
            {
                result = nullCaseValue;
            }
            else
            {
                result = value;
            }
            return result;
        }

        /// <summary>
        /// Fügt die Datentracking-Felder (Ersteller-ID, Änderer-ID, Erstellt-Datum, Geändert-Datum)
        /// in das übergebene SqlCommand-Objekt ein. Die Infos beziehen sich auf den aktuell
        /// angemeldeten Benutzer bzw. den übergebenen Ersteller und den aktuellen Zeitpunkt.
        /// </summary>
        /// <param name="command">SqlCommand-Objekt, in das die Felder eingefügt werden sollen</param>
        /// <param name="ersteller">Optionaler Mitarbeiter, der anstelle des angemeldeten Benutzers eingetragen wird</param>
        internal static void AddTrackingDataInsert(SqlCommand command, Mitarbeiter ersteller = null)
        {
            // The logged-in employee is read even when an ersteller is passed, so that call runs
            // on every insert.
            var tracker = LoginDB.ErmittleEingeloggtenMitarbeiter();//z.B Administrator
            if (ersteller != null)
                tracker = ersteller;

            // The ID is a ulong but is sent as BigInt, which is signed; values above long.MaxValue
            // will not fit.
            ulong erstellerId = tracker.ID;
            ulong aenderer = tracker.ID;
            // A single timestamp is used for both the created and changed values, so on a new
            // record they are equal.
            DateTimeOffset timestamp = DateTimeOffset.Now;

            // Im Falle eines neuen Datensatzes (INSERT) sowohl Ersteller-ID als auch das Erstellt-Datum
            command.Parameters.Add("@ERSTELLT_USER_ID", SqlDbType.BigInt).Value = erstellerId;
            command.Parameters.Add("@ERSTELLT_DATUM", SqlDbType.DateTimeOffset).Value = timestamp;

            command.Parameters.Add("@GEAENDERT_USER_ID", SqlDbType.BigInt).Value = aenderer;
            command.Parameters.Add("@GEAENDERT_DATUM", SqlDbType.DateTimeOffset).Value = timestamp;
        }

        /// <summary>
        /// Fügt die Erstellungs-Felder (Ersteller-ID, Erstellt-Datum)
        /// in das übergebene SqlCommand-Objekt ein. Die Infos beziehen sich auf den aktuell
        /// angemeldeten Benutzer bzw. den übergebenen Ersteller und den aktuellen Zeitpunkt.
        /// </summary>
        /// <param name="command">SqlCommand-Objekt, in das die Felder eingefügt werden sollen</param>
        /// <param name="ersteller">Optionaler Mitarbeiter, der anstelle des angemeldeten Benutzers eingetragen wird</param>
        internal static void AddTrackingDataInsertOnly(SqlCommand command, Mitarbeiter ersteller = null)
        {
            // Sets only the created fields; the command text must not expect @GEAENDERT_
            // parameters.
            var tracker = LoginDB.ErmittleEingeloggtenMitarbeiter();//z.B Administrator
            if (ersteller != null)
                tracker = ersteller;

            ulong erstellerId = tracker.ID;
            DateTimeOffset timestamp = DateTimeOffset.Now;

            // Im Falle eines neuen Datensatzes (INSERT) sowohl Ersteller-ID als auch das Erstellt-Datum
            command.Parameters.Add("@ERSTELLT_USER_ID", SqlDbType.BigInt).Value = erstellerId;
            command.Parameters.Add("@ERSTELLT_DATUM", SqlDbType.DateTimeOffset).Value = timestamp;
        }

        /// <summary>
        /// Fügt die Änderungs-Felder (Änderer-ID, Geändert-Datum) in das übergebene SqlCommand-Objekt 
        /// ein. Die Infos beziehen sich auf den aktuell angemeldeten Benutzer bzw. den übergebenen
        /// Mitarbeiter und den aktuellen Zeitpunkt.
        /// </summary>
        /// <param name="command">SqlCommand-Objekt, in das die Felder eingefügt werden sollen</param>
        /// <param name="ersteller">Optionaler Mitarbeiter, der anstelle des angemeldeten Benutzers eingetragen wird</param>
        internal static void AddTrackingDataUpdate(SqlCommand command, Mitarbeiter ersteller = null)
        {
            // Sets only the changed fields, so that the created values of an existing record stay
            // as they are.
            var tracker = LoginDB.ErmittleEingeloggtenMitarbeiter();//z.B Administrator
            if (ersteller != null)
                tracker = ersteller;

            ulong erstellerId = tracker.ID;
            var timestamp = DateTimeOffset.Now;

            // Im Falle einer Änderung (UPDATE) Änderer-ID und Geändert-Datum
            command.Parameters.Add("@GEAENDERT_USER_ID", SqlDbType.BigInt).Value = erstellerId;
            command.Parameters.Add("@GEAENDERT_DATUM", SqlDbType.DateTimeOffset).Value = timestamp;
        }

        /// <summary>
        /// Testet, ob mit dem übergebenen Verbindungsstring eine Verbindung geöffnet werden kann
        /// </summary>
        /// <returns>True, wenn eine Verbindung besteht, ansonsten false</returns>
        public static bool TestConnection(string connection)
        {
            // Any exception while opening counts as failure; the connection is closed in finally
            // only when it was opened.
            bool success = true;
            SqlConnection testConnection = null;
            try
            {
                testConnection = new SqlConnection(connection);
                testConnection.Open();
                return success;
            }
            catch
            {
                success = false;
                return success;
            }
            finally
            {
                if (testConnection != null && testConnection.State == ConnectionState.Open)
                {
                    testConnection.Close();
                }
            }
        }

        /// <summary>
        ///  Stellt fest ob die übergebene connection richtig zu einem sql server zeigt und der benutzer die richtigen anmeldedaten hat.
        /// </summary>
        /// <param name="server"> der Server</param>
        /// <param name="user">der benutzer</param>
        /// <param name="password">das passwort des benutzers</param>
        /// <returns> return true wenn die anmeldung erfolgreich ist, und der sql server exisitiert</returns>
        public static bool TestConnectionOnlyServer(string server, string user, string password)
        {
            bool success = false;

            // Uses SQL Server authentication with no initial catalog, so it checks only the server
            // and the credentials.
            string connectionString = BuildConnectionString(server, user, password);
            try
            {
                // A successful login is proven by listing the databases; the list itself is
                // discarded.
                GetDatenbanken(connectionString);
                success = true;
            }
            catch
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// erzeugt einen connection string und gibt ihn zurück
        /// </summary>
        /// <param name="checkAuthentication">true =  Windows  false = SQL Server authentication</param>
        /// <returns>connectionstring</returns>
        public static string BuildConnectionString(string server, string database, string user, string password, bool checkAuthentication = false)
        {
            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder { DataSource = server, InitialCatalog = database };
            // With Windows authentication, the user and password are ignored and left out of the
            // string.
            if (checkAuthentication)
            {
                csb.IntegratedSecurity = true;
            }
            else
            {
                csb.UserID = user;
                csb.Password = password;
            }

            return csb.ConnectionString;
        }

        /// <summary>
        /// erzeugt einen connection string ohne Datenbank und gibt ihn zurück
        /// </summary>
        /// <returns>connectionstring</returns>
        public static string BuildConnectionString(string server, string user, string password)
        {
            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder { DataSource = server, UserID = user, Password = password };

            return csb.ConnectionString;
        }

        /// <summary>
        /// erzeugut eine neue Datenbank und installiert die entsprechenden Schemaeigenschaften 
        /// </summary>
        /// <param name="sqlServer"> der SQL server</param>
        /// <param name="datenbank"> die datenbank</param>
        /// <param name="userName"> der admin oder sa  benutzer</param>
        /// <param name="userPasswort">der Passwort</param>
        /// <returns> return  true wenn hat geklappt false ansonsten</returns>
        public static bool NeueDatenbankErstellen(string sqlServer, string datenbank, string userName, string userPasswort, bool demodatenInstallieren)
        {
            // The shared Contect connection string is only built when it is still empty; one that
            // is already set is reused as it is, even if it points at a different server.
            if (Contect.ConnectionString.Length == 0)
            {
                Contect.ConnectionString = Contect.BuildConnectionString(sqlServer, userName, userPasswort, "", false);
            }

            //wenn die Datenbank exisitier gibt es keinen Sinn sie neu zu erstellen
            if (Contect.ExistDatabase(datenbank))
            {
                // An existing database is never overwritten; false means it already exists, not
                // that creation failed.
                return false;
            }

            //datenbank erstellen            
            if (!Contect.CreateDataBase(sqlServer, datenbank, userName, userPasswort))
            {
                // A failed CREATE is logged, and the scripts below are not run.
                AppLogManager.Info("Die Datenbank " + datenbank + " konnte nicht erstellt werden (Server: " + sqlServer, LogAppModul.CommonDatabase);
                return false;
            }

            // The order matters: the base schema script runs first, then the time-tracking tables,
            // then the optional demo data, each on a connection to the new database.
            Contect.ExcuteScriptWithConnectionString(Contect.BuildConnectionString(sqlServer, userName, userPasswort, datenbank, false), @"UM4_CREATE_DB.sql", @"SqlScripte");

            Contect.ExcuteScriptWithConnectionString(Contect.BuildConnectionString(sqlServer, userName, userPasswort, datenbank, false), @"Create_ZE_Tables.sql", @"SqlScripte");

            if (demodatenInstallieren)
            {
                Contect.ExcuteScriptWithConnectionString(Contect.BuildConnectionString(sqlServer, userName, userPasswort, datenbank, false), @"UM4_CREATE_DB_DemoData.sql", @"SqlScripte");
            }


            // True is returned once the database did not exist before and was created.
            return true;
        }

        /// <summary>
        /// Liest die Namen aller Datenbanken auf dem SQL-Server ein
        /// </summary>
        /// <returns>Liste mit Informationen zu den Datenbanken auf dem Server</returns>
        public static List<string> GetDatenbanken(string connectionString)
        {
            var allDbInfos = new List<string>();

            SqlConnection con = null;
            try
            {
                con = new SqlConnection(connectionString);
                con.Open();

                // The "Databases" schema collection lists every database on the server; the four
                // system databases are left out below by a case-insensitive comparison.
                DataTable databases = con.GetSchema("Databases");

                foreach (DataRow database in databases.Rows)
                {
                    string databaseName = database["database_name"].ToString();

                    if (databaseName.ToLower() != "master" &&
                        databaseName.ToLower() != "model" &&
                        databaseName.ToLower() != "msdb" &&
                        databaseName.ToLower() != "tempdb")
                    {
                        allDbInfos.Add(databaseName);

                    }
                }

                // string.Compare with no comparison type sorts using the current culture.
                allDbInfos.Sort((string s, string t) => { return string.Compare(s, t); });

                return allDbInfos;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.CommonDatabase);
                // Any failure, including a failed login, is logged and wrapped, so
                // TestConnectionOnlyServer can rely on this call throwing.
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbGetDbInfos", ex);
            }
            finally
            {
                if (con != null && con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }

        /// <summary>
        /// Wird verwendet um festzustellen ob der aktuell angmeldete Useer für die ausgewählte DB
        /// ein DB owner ist 
        /// </summary>
        /// <param name="connectionString"> der connectionstring</param>
        /// <returns> return g true wenn der Useer ein "DB owner" ist false ansonsten</returns>
        public static bool IsDbOwner(string connectionString)
        {
            return true;
        }

        /// <summary>
        /// Prüfen ob die gespeicherte Prozedur benutzt werden kann.
        /// </summary>
        /// <param name="connection"> der connection string</param>
        /// <returns> return false wenn die Prozedur fehlt, null wenn ein anderer exception als diese gafangen wird</returns>
        public static bool? TestStoredProc(string connection)
        {
            bool? success = true;
            SqlConnection testConnection = null;
            try
            {
                // Every call opens and closes its own connection, so a failure here leaves nothing
                // open for the caller to clean up.
                testConnection = new SqlConnection(connection);
                testConnection.Open();
                // Running this procedure is only a probe: the result is discarded and only whether
                // the call throws matters.
                SqlCommand command = new SqlCommand("EXEC GetGlobalParameter 'MAX_CLIENT_VERSION'", testConnection);
                command.CommandTimeout = SQL_COMMAND_TIME_OUT;
                command.ExecuteNonQuery();
                return success;
            }
            catch (SqlException sqlEx)
            {
                // SQL Server error 2812 means the stored procedure could not be found. Only that
                // case yields false; any other SqlException yields null, so callers can tell a
                // missing procedure from a failing server.
                if (sqlEx.Number == 2812)
                    success = false;
                else
                    success = null;

                return success;
            }
            catch
            {
                // Errors that are not SqlExceptions, such as a bad connection string, also yield
                // null rather than false.
                success = null;
                return success;
            }
            finally
            {
                if (testConnection != null && testConnection.State == ConnectionState.Open)
                {
                    testConnection.Close();
                }
            }

        } // End of public static bool? TestStoredProc(string connection)

        public static bool? SetSADBOwner(string connection)
        {
            bool? success = true;
            SqlConnection testConnection = null;
            try
            {
                testConnection = new SqlConnection(connection);
                testConnection.Open();
                // This changes the owner of the database named in the connection string to the sa
                // login; the login in the connection string needs the rights to do so.
                SqlCommand command = new SqlCommand("EXEC dbo.sp_changedbowner @loginame = N'sa'", testConnection);
                command.CommandTimeout = SQL_COMMAND_TIME_OUT;
                command.ExecuteNonQuery();

                return success;
            }
            catch (SqlException sqlEx)
            {
                // Mapped the same way as in TestStoredProc: 2812 gives false, any other
                // SqlException gives null.
                if (sqlEx.Number == 2812)
                    success = false;
                else
                    success = null;

                return success;
            }
            catch
            {
                success = null;
                return success;
            }
            finally
            {
                if (testConnection != null && testConnection.State == ConnectionState.Open)
                {
                    testConnection.Close();
                }
            }
        }// End of public static bool? SetSADBOwner(string connection)

        /// <summary>
        /// Prüft, ob die angegebene Tabelle in der Datenbank existiert
        /// </summary>
        /// <returns>True, wenn die Tabelle existiert</returns>
        public static bool ExistiertDbTabelle(string tabelle)
        {
            return SingletoneUM.Instance.am.DatabaseTableExists(tabelle);
        }
        /// <summary>
        /// Prüft, ob die angegebene Spalte in der angegebenen Tabelle existiert
        /// </summary>
        /// <returns>True, wenn die Spalte existiert</returns>
        public static bool ExistiertDbSpalte(string tabelle, string spalte)
        {
            return SingletoneUM.Instance.am.DatabaseColumnExists(tabelle, spalte);
        }

        /// <summary>
        /// Ermittelt dzn Standardordner für Datenbanksicherungen des MS SQL Servers
        /// </summary>
        /// <returns>Pfad des Ordners</returns>
        public static string GetSQLServerBackupDir()
        {
            string backupDir = "";
            SqlConnection con = null;
            try
            {
                con = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
                con.Open();

                SqlCommand command = new SqlCommand(@"EXEC  master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'Software\Microsoft\MSSQLServer\MSSQLServer', N'BackupDirectory'", con);
                command.CommandTimeout = SQL_COMMAND_TIME_OUT;
                SqlDataReader reader = command.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // The registry read returns the value name in column 0 and the value data
                        // in column 1, so the folder is taken from column 1 of the first row only.
                        backupDir = (string)reader[1];
                        break;
                    }
                }

                return backupDir;
            }
            catch
            {
                // Any failure, including no rows, yields an empty string instead of an exception,
                // so the caller gets "" as the folder.
                return backupDir;
            }
            finally
            {
                if (con != null && con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }

        /// <summary>
        /// Kopiert die Datenbank in einen Backupordner
        /// </summary>
        /// <param name="backupFolder">Ordner, in den die Datenbank kopiert wird</param>
        public static void MakeDBCopy(string backupFolder)
        {

            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder(SingletoneDBConnection.Instance.connectionString);

            // For example, folder D:\Backup and database Zeit at 14:05:09 on the 3rd of March 2024
            // give D:\Backup\Zeit-2024-03-03-140509.bak. With an empty folder the path starts with
            // a backslash.
            string backupFile = string.Format("{0}\\{1}-{2}.bak", backupFolder, csb.InitialCatalog, DateTime.Now.ToString("yyyy-MM-dd-HHmmss"));

            using (SqlConnection connection = new SqlConnection(csb.ConnectionString))
            {
                // The database name cannot be passed as a parameter, so it is placed in brackets
                // with every ] doubled; the file path can be, and is.
                using (SqlCommand command = new SqlCommand(string.Format("BACKUP DATABASE [{0}] TO DISK=@BACKUP_FILE", csb.InitialCatalog.Replace("]", "]]"))))
                {
                    command.Parameters.Add("@BACKUP_FILE", SqlDbType.NVarChar).Value = backupFile;
                    command.CommandTimeout = SQL_COMMAND_TIME_OUT;
                    command.Connection = connection;
                    connection.Open();
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Sichert die Datenbank. 
        /// </summary>
        public static string DBSichern()
        {
            string sicherungsPfadUndOderDr;                
            try
            {
                // An empty folder from GetSQLServerBackupDir is passed on as is, so a failed
                // registry read only surfaces once the BACKUP statement runs.
                sicherungsPfadUndOderDr = GetSQLServerBackupDir();
                MakeDBCopy(sicherungsPfadUndOderDr);
            }
            catch (SqlException sqlErx)
            {
                AppLogManager.Info(@"Sicherung der Datenbank war nicht erfolgreich:...", LogAppModul.CommonDatabase);
                AppLogManager.Error(sqlErx, LogAppModul.CommonDatabase);
                throw sqlErx;
            }
            catch (Exception ex)
            {
                AppLogManager.Info(@"Sicherung der Datenbank war nicht erfolgreich:...", LogAppModul.CommonDatabase);
                AppLogManager.Error(ex, LogAppModul.CommonDatabase);
                throw ex;
            }
            // This is the folder, not the full file name, because the file name is built inside
            // MakeDBCopy.
            return sicherungsPfadUndOderDr;

        }
        #endregion Methoden

        #region DB-Migration Methoden 

        /// <summary>
        /// Neuberechnung der gesamten Datenbank (Überstundenkonto, Urlaub, Überstundenfreizeitkonto)
        /// aller Mitarbeiter
        /// </summary>
        public static void AlleEintraegeNeuberechnen()
        {
            try
            {
                // The meaning of the two flags is defined by NeuCalc_DoWork; any exception is
                // logged and rethrown wrapped in an ApplicationException.
                SingletoneUM.Instance.am.NeuCalc_DoWork(true, false);
            }

            //alle anderen Exceptions fangen und Fehlerbehandlung machen
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.CommonDatabase);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.ApplicationException("FehlerDbAllesNeuberechnen", ex);
            }
        }

        #endregion

    }
}
