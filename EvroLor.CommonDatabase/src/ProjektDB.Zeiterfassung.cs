using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Exceptions;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using SystemException = Evrolor.Zeiterfassung.Data.Exceptions.SystemException;

namespace Evrolor.CommonDatabase
{
    /// <summary>
    /// Datenzugriffsschicht für die Projektverwaltung.
    /// </summary>
    public class ProjektDB : BaseDB
    {
        /// <summary>
        /// SQL-Abfrage zum Ermitteln aller Projektstämme
        /// </summary>
        public const string SQL_SELECT_ALLE_PROJEKTE = "SELECT * FROM TimeTableProject WHERE timeTableProjectID > 0";

        /// <summary>
        /// SQL-Abfrage zum Ermitteln eines Projektstammes
        /// </summary>
        public const string SQL_SELECT_PROJEKT = "SELECT * FROM TimeTableProject WHERE timeTableProjectID = @ID";


        /// <summary>
        /// SQL-Abfrage zum Ermitteln aller Projektstämme, die einem Kunden zugeordnet sind
        /// </summary>
        public const string SQL_SELECT_KUNDEN_ZUGEORDNETE_PROJEKTE = "SELECT projektId FROM Time_Kunde_Projekt WHERE Time_Kunde_Projekt.projektId > 0 " +
                                                                            "AND Time_Kunde_Projekt.kundeId = @KD_ID " +
                                                                            "AND Time_Kunde_Projekt.deleted = 0";

        /// <summary>
        /// SQL-Abfrage zum Ermitteln aller Projektstämme, die nicht einem Kunden zugeordnet sind
        /// </summary>
        public const string SQL_SELECT_KUNDEN_NICHT_ZUGEORDNETE_PROJEKTE = "SELECT TimeTableProject.timeTableProjectID FROM TimeTableProject " +
                                                                           "WHERE TimeTableProject.timeTableProjectID > 0 AND TimeTableProject.isEnabled = 1 " +
                                                                           "EXCEPT SELECT Time_Kunde_Projekt.projektId " +
                                                                           "FROM Time_Kunde_Projekt " +
                                                                           "WHERE Time_Kunde_Projekt.kundeId = @KD_ID " +
                                                                           "AND Time_Kunde_Projekt.deleted = 0";

        /// <summary>
        /// SQL-Abfrage zum Zuordnen eines Projektes am Kunden
        /// </summary>
        public const string SQL_PROJEKT_KUNDE_ZUORDNEN = "INSERT INTO Time_Kunde_Projekt (kundeId, projektId, erstelltUserID, erstelltAm, geaendertUserID, geaendertAm) VALUES (@KD_ID, @PRJ_ID, @ERSTELLT_USER_ID, @ERSTELLT_DATUM, @GEAENDERT_USER_ID, @GEAENDERT_DATUM)";

        /// <summary>
        /// SQL-Abfrage zum Entfernen eines Projektes am Kunden
        /// </summary>
        public const string SQL_PROJEKT_KUNDE_ZUORDNUNG_ENTFERNEN = "UPDATE Time_Kunde_Projekt SET deleted = 1, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE kundeId = @KD_ID AND projektId = @PRJ_ID";



        /// <summary>
        /// SQL-Abfrage zum Ermitteln aller dem Projekt zugeordnete Mitarbeiter
        /// </summary>
        public const string SQL_SELECT_PROJEKT_ZUGEORDNETE_MITARBEITER = "SELECT * FROM Time_Projekt_User WHERE projektId = @PRJ_ID AND deleted = 0";

        /// <summary>
        /// SQL-Abfrage zum Ermitteln aller dem Projekt nicht zugeordnete Mitarbeiter
        /// </summary>
        public const string SQL_SELECT_PROJEKT_NICHT_ZUGEORDNETE_MITARBEITER = "SELECT [User].userID FROM [User] WHERE [User].userID > 0 " +
                                                                               "EXCEPT SELECT Time_Projekt_User.userId " +
                                                                               "FROM Time_Projekt_User " +
                                                                               "WHERE Time_Projekt_User.projektId = @PRJ_ID " +
                                                                               "AND Time_Projekt_User.deleted = 0";

        /// <summary>
        /// SQL-Abfrage zum Zuordnen eines Projektes am Mitarbeiter.
        /// </summary>
        public const string SQL_MITARBEITER_PROJEKT_ZUORDNEN = "INSERT INTO Time_Projekt_User (projektId, userId, erstelltUserID, erstelltAm, geaendertUserID, geaendertAm) VALUES (@PRJ_ID, @USR_ID, @ERSTELLT_USER_ID, @ERSTELLT_DATUM, @GEAENDERT_USER_ID, @GEAENDERT_DATUM)";

        /// <summary>
        /// SQL-Abfrage zum Entfernen einer Zuordnung eines Projektes am Mitarbeiter.
        /// </summary>
        public const string SQL_MITARBEITER_PROJEKT_ZUORDNUNG_ENTFERNEN = "UPDATE Time_Projekt_User SET deleted = 1, geaendertUserID = @GEAENDERT_USER_ID, geaendertAm = @GEAENDERT_DATUM WHERE projektId = @PRJ_ID AND userId = @USR_ID";



        /// <summary>
        /// SQL-Abfrage zum Ermitteln aller Projekte des Users.
        /// </summary>
        public const string SQL_SELECT_PROJEKTE_DES_MITARBEITERS = "SELECT * FROM [TimeTableProject], [Time_Projekt_User] " +
                                                                   "WHERE [TimeTableProject].isEnabled = 1 AND [TimeTableProject].isVisible = 1 " +
                                                                   "AND [Time_Projekt_User].deleted = 0 " +
                                                                   "AND [TimeTableProject].timeTableProjectID = [Time_Projekt_User].projektId " +
                                                                   "AND [Time_Projekt_User].userId = @USR_ID";

        /// <summary>
        /// SQL-Abfrage zum Ermitteln aller Projekte des Users für einen Kunden.
        /// </summary>
        public const string SQL_SELECT_PROJEKTE_DES_MITARBEITERS_MIT_KUNDEN = "SELECT * FROM [TimeTableProject], [Time_Projekt_User], [Time_Kunde_Projekt], [TimeKunde] " +
                                                                              "WHERE [TimeTableProject].isEnabled = 1 AND [TimeTableProject].isVisible = 1 " +
                                                                              "AND [Time_Projekt_User].deleted = 0 " +
                                                                              "AND [TimeTableProject].timeTableProjectID = [Time_Projekt_User].projektId " +
                                                                              "AND [TimeTableProject].timeTableProjectID = [Time_Kunde_Projekt].projektId " +
                                                                              "AND [Time_Kunde_Projekt].deleted = 0 " +
                                                                              "AND [TimeKunde].id = [Time_Kunde_Projekt].kundeId " +
                                                                              "AND [TimeKunde].aktiv = 1 " +
                                                                              "AND [Time_Projekt_User].userId = @USR_ID " +
                                                                              "AND [Time_Kunde_Projekt].kundeId = @KD_ID";



        /// <summary>
        /// Ermittelt alle dem Kunden zugeordneten Projekte.
        /// </summary>
        /// <param name="kunde">der angegebene Kunde</param>
        public static List<Projekt> ErmittleZugeordneteProjekte(Kunde kunde)
        {
            List<Projekt> projekte = new List<Projekt>();

            SqlCommand cmdZugeordneteProjekte = new SqlCommand();
            // Every command in this class allows up to 300 seconds. A caller running on a UI
            // thread may block that long on a slow server.
            cmdZugeordneteProjekte.CommandTimeout = SQL_COMMAND_TIME_OUT;  /* Erhöhung des Timeout für Datenbankbefehl auf 300 Sekunden */

            SqlConnection con = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmdZugeordneteProjekte.Connection = con;

                cmdZugeordneteProjekte.CommandText = SQL_SELECT_KUNDEN_ZUGEORDNETE_PROJEKTE;

                // The customer id is sent as BigInt here, while the link methods send it as Int.
                // Both compare against the same kundeId column.
                cmdZugeordneteProjekte.Parameters.Add("@KD_ID", SqlDbType.BigInt).Value = kunde.ID;

                con.Open();

                // Ausführen des aktuell im Command-Objekt festgelegten Befehls
                SqlDataReader dr = cmdZugeordneteProjekte.ExecuteReader();

                if (dr.HasRows)
                {
                    int projektId;

                    // Einlesen der Werte aus dem DataReader-Objekt und anschließendes Füllen in das Projekt-Objekt 
                    while (dr.Read())
                    {
                        // "projektId" is read with a hard int cast. The column must hold a
                        // non-null int, or the cast throws and the whole call fails with
                        // "FehlerDbGetZugeordneteProjekte".
                        projektId = (int)dr["projektId"];

                        // Each id costs a separate query with its own connection, so n linked
                        // projects mean n + 1 round trips while this reader stays open.
                        Projekt tmpProjekt = ProjektDB.GetProjekt(projektId);
                        // Only active projects are returned. Linked but disabled projects are
                        // skipped, although their link rows still exist.
                        if (tmpProjekt.Aktiv)
                        {
                            projekte.Add(tmpProjekt);
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                AppLogManager.Error(exc);

                throw new SystemException("FehlerDbGetZugeordneteProjekte", exc);
            }
            finally
            {
                // The connection is closed on success and on failure. Closing it also ends the
                // open reader, which is never closed on its own.
                con.Close();
            }

            return projekte;
        }

        /// <summary>
        /// Liefert die TimeTableProjekte die für den aktiven User erlaubt sind.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<TimeTableProject> GetTimeProjects4ActUser(Kunde kunde)
        {
            List<TimeTableProject> projekte = new List<TimeTableProject>();

            SqlCommand cmdZugeordneteProjekte = new SqlCommand();
            cmdZugeordneteProjekte.CommandTimeout = SQL_COMMAND_TIME_OUT;  /* Erhöhung des Timeout für Datenbankbefehl auf 300 Sekunden */

            SqlConnection con = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                // The logged-in employee is resolved on every call. Its ID is the only thing that
                // limits the result to projects that employee may book on.
                ulong userID = LoginDB.ErmittleEingeloggtenMitarbeiter().ID;

                cmdZugeordneteProjekte.Connection = con;
                // With a customer, the query additionally requires an active link to that customer
                // and an active customer row (aktiv = 1). Without one, every enabled and visible
                // project linked to the employee is returned, whatever its customer.
                if (kunde != null)
                {
                    cmdZugeordneteProjekte.CommandText = SQL_SELECT_PROJEKTE_DES_MITARBEITERS_MIT_KUNDEN;
                    cmdZugeordneteProjekte.Parameters.Add("@KD_ID", SqlDbType.BigInt).Value = kunde.ID;
                }
                else
                {
                    cmdZugeordneteProjekte.CommandText = SQL_SELECT_PROJEKTE_DES_MITARBEITERS;
                }
                // "@USR_ID" is added after the branch because both query texts use it. "@KD_ID"
                // exists only on the customer path, and only that query refers to it.
                cmdZugeordneteProjekte.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = userID;

                con.Open();

                // Ausführen des aktuell im Command-Objekt festgelegten Befehls
                SqlDataReader dr = cmdZugeordneteProjekte.ExecuteReader();

                if (dr.HasRows)
                {
                    TimeTableProject tmpProjekt = null;

                    // Einlesen der Werte aus dem DataReader-Objekt und anschließendes Füllen in das Projekt-Objekt 
                    while (dr.Read())
                    {
                        // The query selects * over several joined tables, so the columns are read
                        // by name. The flag and color columns may be NULL: the "as" casts turn
                        // DBNull into null. IsEnabled and IsVisible are cast directly, because the
                        // WHERE clause already requires both to be 1.
                        tmpProjekt = new TimeTableProject()
                        {
                            ID = (int)dr["timeTableProjectID"],
                            Name = (string)dr["timeTableProject"],
                            IsAbsence = dr["isAbsence"] as bool?,
                            IsOutOfOffice = dr["isOutOfOffice"] as bool?,
                            IsEnabled = (bool)dr["isEnabled"],
                            IsVisible = (bool)dr["isVisible"],
                            IsCustom = dr["isCustom"] as bool?,
                            BackColor = dr["BackColor"] as int?,
                            ForeColor = dr["ForeColor"] as int?
                        };
                        projekte.Add(tmpProjekt);
                    }
                }
            }
            catch (System.Exception exc)
            {
                AppLogManager.Error(exc);

                // The error key says "Mitarbeiter" although projects are loaded. Callers that map
                // keys to messages see this key for both kinds of failure.
                throw new SystemException("FehlerDbGetZugeordneteMitarbeiter", exc);
            }
            finally
            {
                con.Close();
            }

            return projekte;
        }

        /// <summary>
        /// Liefert die TimeTableProjekte die für den angegeben User erlaubt sind.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<TimeTableProject> GetTimeProjects4User(Kunde kunde, ulong userId)
        {
            List<TimeTableProject> projekte = new List<TimeTableProject>();

            SqlCommand cmdZugeordneteProjekte = new SqlCommand();
            cmdZugeordneteProjekte.CommandTimeout = SQL_COMMAND_TIME_OUT;  /* Erhöhung des Timeout für Datenbankbefehl auf 300 Sekunden */

            SqlConnection con = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmdZugeordneteProjekte.Connection = con;
                // Same selection rules as GetTimeProjects4ActUser, but for an explicit user id.
                // Nothing here checks that this user exists or is active.
                if (kunde != null)
                {
                    cmdZugeordneteProjekte.CommandText = SQL_SELECT_PROJEKTE_DES_MITARBEITERS_MIT_KUNDEN;
                    cmdZugeordneteProjekte.Parameters.Add("@KD_ID", SqlDbType.BigInt).Value = kunde.ID;
                }
                else
                {
                    cmdZugeordneteProjekte.CommandText = SQL_SELECT_PROJEKTE_DES_MITARBEITERS;
                }
                // The ulong user id is sent as BigInt, which is signed. Ids above long.MaxValue
                // cannot be represented in that column type.
                cmdZugeordneteProjekte.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = userId;

                con.Open();

                // Ausführen des aktuell im Command-Objekt festgelegten Befehls
                SqlDataReader dr = cmdZugeordneteProjekte.ExecuteReader();

                if (dr.HasRows)
                {
                    TimeTableProject tmpProjekt = null;

                    // Einlesen der Werte aus dem DataReader-Objekt und anschließendes Füllen in das Projekt-Objekt 
                    while (dr.Read())
                    {
                        tmpProjekt = new TimeTableProject()
                        {
                            ID = (int)dr["timeTableProjectID"],
                            Name = (string)dr["timeTableProject"],
                            IsAbsence = dr["isAbsence"] as bool?,
                            IsOutOfOffice = dr["isOutOfOffice"] as bool?,
                            IsEnabled = (bool)dr["isEnabled"],
                            IsVisible = (bool)dr["isVisible"],
                            IsCustom = dr["isCustom"] as bool?,
                            BackColor = dr["BackColor"] as int?,
                            ForeColor = dr["ForeColor"] as int?
                        };
                        projekte.Add(tmpProjekt);
                    }
                }
            }
            catch (System.Exception exc)
            {
                AppLogManager.Error(exc);

                throw new SystemException("FehlerDbGetZugeordneteMitarbeiter", exc);
            }
            finally
            {
                con.Close();
            }

            return projekte;
        }
        #region Zuordnung Projekt-Mitarbeiter


        /// <summary>
        /// Entfernt Mitarbeiterzuordnungen vom Projekt.
        /// </summary>
        /// <param name="projekt">Projekt, von dem die Mitarbeiterzuordnungen entfernt werden</param>
        /// <param name="mitarbeiterNichtZuordnen">Liste der Mitarbeiter, deren Zuordnung entfernt wird</param>
        /// <returns>true = Projektzuordnungen wurden am Mitarbeiter erfolgreich entfernt</returns>
        public static bool MitarbeiterProjektNichtZuordnen(Projekt projekt, List<Mitarbeiter> mitarbeiterNichtZuordnen)
        {
            bool notAssigned = false;

            // jede Mitarbeiterzuordnungen mit einem Transaction-Objekt fixieren
            using (SqlConnection con = new SqlConnection(SingletoneDBConnection.Instance.connectionString))
            {
                con.Open();

                SqlCommand cmdDbExec = new SqlCommand();
                cmdDbExec.CommandTimeout = SQL_COMMAND_TIME_OUT;  /* Erhöhung des Timeout für Datenbankbefehl auf 300 Sekunden */

                // All changes in the list run in one transaction, so either every employee link is
                // removed or none is. An empty list commits nothing and still returns true.
                SqlTransaction tx = con.BeginTransaction("X");

                cmdDbExec.Connection = con;
                cmdDbExec.Transaction = tx;

                try
                {
                    foreach (Mitarbeiter mitarbeiter in mitarbeiterNichtZuordnen)
                    {
                        // The same command object is reused for every employee, so the text is set
                        // again and the parameters are cleared before each run. Without the clear,
                        // adding "@PRJ_ID" a second time would give duplicate parameter names.
                        cmdDbExec.CommandText = SQL_MITARBEITER_PROJEKT_ZUORDNUNG_ENTFERNEN;

                        // Zuordnungsdaten als Parameter dem Command-Objekt hinzufügen
                        cmdDbExec.Parameters.Clear();
                        cmdDbExec.Parameters.Add("@PRJ_ID", SqlDbType.Int).Value = projekt.Id;
                        cmdDbExec.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = mitarbeiter.ID;

                        // Tracking-Infos werden anhängt
                        AddTrackingDataUpdate(cmdDbExec);
                        
                        // Ausführen des aktuell im Command-Objekt festgelegten Befehls
                        cmdDbExec.ExecuteNonQuery();
                    }

                    // festschreiben aller Mitarbeiterzuordnungen am Projekt in einer Transaktion
                    tx.Commit();

                    notAssigned = true;
                }
                catch (System.Exception exc)
                {
                    // Rollback der Mitarbeiterzuordnungen am Projekt in einer Transaktion
                    try
                    {
                        AppLogManager.Error(exc, $"Rollback der Löschung aller Mitarbeiterzuordnungen am Projekt '{projekt.Id}' ...");

                        tx.Rollback();
                    }
                    catch (System.Exception exc1)
                    {
                        AppLogManager.Error(exc1);
                    }

                    // This method either returns true or throws. The false initial value is never
                    // returned, because every failure ends here after the rollback attempt.
                    throw new SystemException("FehlerDbInsertProjektzuordnungMitarbeiter", exc);
                }
                finally
                {
                    con.Close();
                }
            }

            return notAssigned;
        }

        /// <summary>
        /// Fügt Mitarbeiterzuordnungen zum Projekt hinzu.
        /// </summary>
        /// <param name="projekt">Projekt, dem die Mitarbeiter zugeordnet werden</param>
        /// <param name="mitarbeiterZuordnen">Liste der zuzuordnden Mitarbeiter</param>
        /// <returns>true = Projektzuordnungen wurden am Mitarbeiter erfolgreich gespeichert</returns>
        public static bool MitarbeiterProjektZuordnen(Projekt projekt, List<Mitarbeiter> mitarbeiterZuordnen)
        {
            bool assigned = false;

            // jede Mitarbeiterzuordnungen mit einem Transaction-Objekt fixieren
            using (SqlConnection con = new SqlConnection(SingletoneDBConnection.Instance.connectionString))
            {
                con.Open();

                SqlCommand cmdDbExec = new SqlCommand();
                cmdDbExec.CommandTimeout = SQL_COMMAND_TIME_OUT;  /* Erhöhung des Timeout für Datenbankbefehl auf 300 Sekunden */

                // All inserts run in one transaction, so a failure on any employee undoes the
                // links already inserted in this batch. An empty list commits nothing and returns
                // true.
                SqlTransaction tx = con.BeginTransaction("X");

                cmdDbExec.Connection = con;
                cmdDbExec.Transaction = tx;

                try
                {
                    foreach (Mitarbeiter mitarbeiter in mitarbeiterZuordnen)
                    {
                        // Each call inserts a new row, even if the pair was linked before and
                        // later soft-deleted. Whether a still-active duplicate is rejected depends
                        // on the table's constraints.
                        cmdDbExec.CommandText = SQL_MITARBEITER_PROJEKT_ZUORDNEN;

                        // Zuordnungsdaten als Parameter dem Command-Objekt hinzufügen
                        cmdDbExec.Parameters.Clear();
                        cmdDbExec.Parameters.Add("@PRJ_ID", SqlDbType.Int).Value = projekt.Id;
                        cmdDbExec.Parameters.Add("@USR_ID", SqlDbType.BigInt).Value = mitarbeiter.ID;

                        // Tracking-Infos werden anhängt
                        AddTrackingDataInsert(cmdDbExec);

                        // Ausführen des aktuell im Command-Objekt festgelegten Befehls
                        cmdDbExec.ExecuteNonQuery();
                    }

                    // festschreiben aller Mitarbeiterzuordnungen am Projekt in einer Transaktion
                    tx.Commit();

                    assigned = true;
                }
                catch (System.Exception exc)
                {
                    // Rollback der Mitarbeiterzuordnungen am Projekt in einer Transaktion
                    try
                    {
                        AppLogManager.Error(exc, $"Rollback aller Mitarbeiterzuordnungen am Projekt '{projekt.Id}' ...");

                        tx.Rollback();
                    }
                    catch (System.Exception exc1)
                    {
                        AppLogManager.Error(exc1);
                    }

                    // The method either returns true or throws; false is never returned. The
                    // caller only sees the wrapped exception with the original as its inner
                    // exception.
                    throw new SystemException("FehlerDbInsertProjektzuordnungMitarbeiter", exc);
                }
                finally
                {
                    con.Close();
                }
            }

            return assigned;
        }

        /// <summary>
        /// Ermittelt alle dem Projekt zugeordneten Mitarbeiter.
        /// </summary>
        /// <param name="projekt">das angegebene Projekt</param>
        public static List<Mitarbeiter> ErmittleZugeordneteMitarbeiter(Projekt projekt)
        {
            List<Mitarbeiter> mitarbeiter = new List<Mitarbeiter>();

            SqlCommand cmdZugeordneteMitarbeiter = new SqlCommand();
            cmdZugeordneteMitarbeiter.CommandTimeout = SQL_COMMAND_TIME_OUT;  /* Erhöhung des Timeout für Datenbankbefehl auf 300 Sekunden */

            SqlConnection con = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmdZugeordneteMitarbeiter.Connection = con;

                cmdZugeordneteMitarbeiter.CommandText = SQL_SELECT_PROJEKT_ZUGEORDNETE_MITARBEITER;

                cmdZugeordneteMitarbeiter.Parameters.Add("@PRJ_ID", SqlDbType.BigInt).Value = projekt.Id;

                con.Open();

                // Ausführen des aktuell im Command-Objekt festgelegten Befehls
                SqlDataReader dr = cmdZugeordneteMitarbeiter.ExecuteReader();

                if (dr.HasRows)
                {
                    ulong mitarbeiterId;

                    // Einlesen der Werte aus dem DataReader-Objekt und anschließendes Füllen in das Mitarbeiter-Objekt 
                    while (dr.Read())
                    {
                        // userID is a bigint in the database and arrives as long. It is cast to
                        // ulong to match the employee id type, so a negative stored value would
                        // wrap to a very large number.
                        mitarbeiterId = (ulong)((long)dr["userID"]);

                        // Every linked user is loaded one by one. Ids for which no employee comes
                        // back are left out silently instead of failing.
                        Mitarbeiter tmpMitarbeiter = MitarbeiterDB.GetMitarbeiter(mitarbeiterId, false);
                        if (tmpMitarbeiter != null)
                        {
                            mitarbeiter.Add(tmpMitarbeiter);
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                AppLogManager.Error(exc);

                throw new SystemException("FehlerDbGetZugeordneteMitarbeiter", exc);
            }
            finally
            {
                con.Close();
            }

            return mitarbeiter;
        }


        /// <summary>
        /// Ermittelt alle dem Projekt nicht zugeordneten Mitarbeiter.
        /// </summary>
        /// <param name="projekt">das angegebene Projekt</param>
        public static List<Mitarbeiter> ErmittleNichtZugeordneteMitarbeiter(Projekt projekt)
        {
            List<Mitarbeiter> mitarbeiter = new List<Mitarbeiter>();

            SqlCommand cmdZugeordneteMitarbeiter = new SqlCommand();
            cmdZugeordneteMitarbeiter.CommandTimeout = SQL_COMMAND_TIME_OUT;  /* Erhöhung des Timeout für Datenbankbefehl auf 300 Sekunden */

            SqlConnection con = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmdZugeordneteMitarbeiter.Connection = con;

                // EXCEPT returns distinct user ids that have no active link to this project,
                // including users whose earlier link was soft-deleted. Ids of 0 or below are
                // excluded.
                cmdZugeordneteMitarbeiter.CommandText = SQL_SELECT_PROJEKT_NICHT_ZUGEORDNETE_MITARBEITER;

                cmdZugeordneteMitarbeiter.Parameters.Add("@PRJ_ID", SqlDbType.BigInt).Value = projekt.Id;

                con.Open();

                // Ausführen des aktuell im Command-Objekt festgelegten Befehls
                SqlDataReader dr = cmdZugeordneteMitarbeiter.ExecuteReader();

                if (dr.HasRows)
                {
                    ulong mitarbeiterId;

                    // Einlesen der Werte aus dem DataReader-Objekt und anschließendes Füllen in das Mitarbeiter-Objekt 
                    while (dr.Read())
                    {
                        // Same conversion as for the linked employees: bigint to long, then to
                        // ulong.
                        mitarbeiterId = (ulong)((long)dr["userID"]);

                        Mitarbeiter tmpMitarbeiter = MitarbeiterDB.GetMitarbeiter(mitarbeiterId, false);
                        if (tmpMitarbeiter != null)
                        {
                            mitarbeiter.Add(tmpMitarbeiter);
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                AppLogManager.Error(exc);

                throw new SystemException("FehlerDbGetNichtZugeordneteMitarbeiter", exc);
            }
            finally
            {
                con.Close();
            }

            return mitarbeiter;
        }

        #endregion

        #region Zuordnung Projekt-Kunde

        /// <summary>
        /// Fügt Kundenzuordnungen zum Projekt hinzu.
        /// </summary>
        /// <param name="kunde">Kunde, dem die Projekte zugeordnet werden</param>
        /// <param name="projekteZuordnen">Liste der zuzuordnden Projekte</param>
        /// <returns>true = Projektzuordnungen wurden am Kunde erfolgreich gespeichert</returns>
        public static bool ProjekteKundenZuordnen(Kunde kunde, List<Projekt> projekteZuordnen)
        {
            bool assigned = false;

            // jede Projektzuordnungen mit einem Transaction-Objekt fixieren
            using (SqlConnection con = new SqlConnection(SingletoneDBConnection.Instance.connectionString))
            {
                con.Open();

                // The transaction is started before the command is built. Any exception while
                // creating or running a command therefore takes the rollback path.
                SqlTransaction tx = con.BeginTransaction("X");
                try
                {
                    SqlCommand cmdDbExec = new SqlCommand();
                    cmdDbExec.CommandTimeout = SQL_COMMAND_TIME_OUT;  /* Erhöhung des Timeout für Datenbankbefehl auf 300 Sekunden */

                    cmdDbExec.Connection = con;
                    cmdDbExec.Transaction = tx;

                    // Every project in the list is inserted as a new customer link within the same
                    // transaction. One failing insert rolls back the whole batch.
                    foreach (Projekt projekt in projekteZuordnen)
                    {
                        cmdDbExec.CommandText = SQL_PROJEKT_KUNDE_ZUORDNEN;

                        // Zuordnungsdaten als Parameter dem Command-Objekt hinzufügen
                        cmdDbExec.Parameters.Clear();
                        cmdDbExec.Parameters.Add("@KD_ID", SqlDbType.Int).Value = kunde.ID;
                        cmdDbExec.Parameters.Add("@PRJ_ID", SqlDbType.Int).Value = projekt.Id;

                        // Tracking-Infos wird anhängen
                        AddTrackingDataInsert(cmdDbExec);

                        // Ausführen des aktuell im Command-Objekt festgelegten Befehls
                        cmdDbExec.ExecuteNonQuery();
                    }

                    // festschreiben aller Projektzuordnungen am Kunden in einer Transaktion
                    tx.Commit();

                    assigned = true;
                }
                catch (System.Exception exc)
                {
                    // Rollback der Projektzuordnungen am Kunden in einer Transaktion
                    try
                    {
                        AppLogManager.Error(exc, $"Rollback aller Projektzuordnungen am Kunden '{kunde.ID}' ...");

                        tx.Rollback();
                    }
                    catch (System.Exception exc1)
                    {
                        AppLogManager.Error(exc1);
                    }

                    // The method either returns true or throws, and an empty list returns true.
                    throw new SystemException("FehlerDbInsertKundenzuordnung", exc);
                }
                finally
                {
                    con.Close();
                }
            }
            return assigned;
        }

        /// <summary>
        /// Löschung von Projektzuordnungen an einem bestimmten Kunden
        /// </summary>
        /// <param name="kunde">Kunde, dem die Projekte zugeordnet werden</param>
        /// <param name="projekteNichtZuordnen">Liste der zu löschenden Zuordnungen</param>
        /// <returns>true = Projektzuordnungen wurden am Kunden erfolgreich gelöscht</returns>
        public static bool ProjektKundenNichtZuordnen(Kunde kunde, List<Projekt> projekteNichtZuordnen)
        {
            bool notAssigned = false;

            // jede Projektzuordnung mit einem Transaction-Objekt absichern
            using (SqlConnection con = new SqlConnection(SingletoneDBConnection.Instance.connectionString))
            {
                con.Open();

                // The removals run in one transaction, so the links to all listed projects are
                // marked deleted together or not at all.
                SqlTransaction tx = con.BeginTransaction("X");
                try
                {
                    SqlCommand cmdDbExec = new SqlCommand();
                    cmdDbExec.CommandTimeout = SQL_COMMAND_TIME_OUT;  /* Erhöhung des Timeout für Datenbankbefehl auf 300 Sekunden */

                    cmdDbExec.Connection = con;
                    cmdDbExec.Transaction = tx;

                    foreach (Projekt projekt in projekteNichtZuordnen)
                    {
                        // Removal sets deleted = 1 instead of deleting the row. The queries for
                        // linked and unlinked projects both ignore such rows, so the project
                        // appears as unlinked again afterwards.
                        cmdDbExec.CommandText = SQL_PROJEKT_KUNDE_ZUORDNUNG_ENTFERNEN;

                        // Zuordnungsdaten als Parameter dem Command-Objekt hinzufügen
                        cmdDbExec.Parameters.Clear();
                        cmdDbExec.Parameters.Add("@KD_ID", SqlDbType.Int).Value = kunde.ID;
                        cmdDbExec.Parameters.Add("@PRJ_ID", SqlDbType.Int).Value = projekt.Id;

                        // Tracking-Infos wird anhängen
                        AddTrackingDataUpdate(cmdDbExec);

                        // Ausführen des aktuell im Command-Objekt festgelegten Befehls
                        cmdDbExec.ExecuteNonQuery();
                    }

                    // festschreiben aller Entfernungen der Projektzuordnungen am Kunden in einer Transaktion
                    tx.Commit();

                    notAssigned = true;
                }
                catch (System.Exception exc)
                {
                    // Rollback der Projektzuordnungsentfernung am Kunden in einer Transaktion
                    try
                    {
                        AppLogManager.Error(exc, $"Rollback aller Löschungen der Projektzuordnungen am Kunden '{kunde.ID}' ...");

                        tx.Rollback();
                    }
                    catch (System.Exception exc1)
                    {
                        AppLogManager.Error(exc1);
                    }

                    // The same error key as the insert method is used here. Callers cannot tell
                    // from the key alone whether adding or removing failed.
                    throw new SystemException("FehlerDbInsertKundenzuordnung", exc);
                }
                finally
                {
                    con.Close();
                }
            }
            return notAssigned;
        }

        /// <summary>
        /// Ermittelt alle dem Kunden nicht zugeordneten Projekte.
        /// </summary>
        /// <param name="kunde">der angegebene Kunde</param>
        public static List<Projekt> ErmittleNichtZugeordneteProjekte(Kunde kunde)
        {
            List<Projekt> projekte = new List<Projekt>();

            SqlCommand cmdZugeordneteProjekte = new SqlCommand();
            cmdZugeordneteProjekte.CommandTimeout = SQL_COMMAND_TIME_OUT;  /* Erhöhung des Timeout für Datenbankbefehl auf 300 Sekunden */

            SqlConnection con = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmdZugeordneteProjekte.Connection = con;

                // Only enabled projects with an id above 0 are candidates. EXCEPT removes those
                // with an active link to this customer and also removes duplicates.
                cmdZugeordneteProjekte.CommandText = SQL_SELECT_KUNDEN_NICHT_ZUGEORDNETE_PROJEKTE;

                cmdZugeordneteProjekte.Parameters.Add("@KD_ID", SqlDbType.BigInt).Value = kunde.ID;

                con.Open();

                // Ausführen des aktuell im Command-Objekt festgelegten Befehls
                SqlDataReader dr = cmdZugeordneteProjekte.ExecuteReader();

                if (dr.HasRows)
                {
                    int projektId;

                    // Einlesen der Werte aus dem DataReader-Objekt und anschließendes Füllen in das Projekt-Objekt 
                    while (dr.Read())
                    {
                        // The column is named timeTableProjectID here, not projektId as in the
                        // linked query, because the EXCEPT result keeps the column name of its
                        // first SELECT.
                        projektId = (int)dr["timeTableProjectID"];

                        Projekt tmpProjekt = ProjektDB.GetProjekt(projektId);
                        // The query already limits the result to isEnabled = 1. This check repeats
                        // that rule based on the freshly loaded project.
                        if (tmpProjekt.Aktiv)
                        {
                            projekte.Add(tmpProjekt);
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                AppLogManager.Error(exc);

                throw new SystemException("FehlerDbGetZugeordneteProjekte", exc);
            }
            finally
            {
                con.Close();
            }

            return projekte;
        }

        #endregion

        /// <summary>
        /// Gibt die Informationen zum angegebenen Projekt in Form eines Projekt-Objektes zurück.
        /// Das angegebene Projekt muss nicht aktiv sein; damit können auch Projekte importiert werden, bei denen nach dem Importvorgang
        /// das Erfassungskennzeichen "IstAktiv" auf "nicht aktiv" gesetzt werden soll.
        /// </summary>
        /// <param name="pId">ID des angeforderten Projektes</param>
        public static Projekt GetProjekt(int pId)
        {
            // If no row matches, projekt stays null and null is returned. Callers that read
            // properties without a check will fail for an unknown id.
            Projekt projekt = null;

            SqlCommand cmdGetProjekt = new SqlCommand();
            cmdGetProjekt.CommandTimeout = SQL_COMMAND_TIME_OUT;  /* Erhöhung des Timeout für Datenbankbefehl auf 300 Sekunden */

            SqlConnection con = new SqlConnection(SingletoneDBConnection.Instance.connectionString);
            try
            {
                cmdGetProjekt.Connection = con;

                cmdGetProjekt.CommandText = SQL_SELECT_PROJEKT;

                cmdGetProjekt.Parameters.Add("@ID", SqlDbType.Int).Value = pId;

                con.Open();

                // Ausführen des aktuell im Command-Objekt festgelegten Befehls
                SqlDataReader dr = cmdGetProjekt.ExecuteReader();

                // The ID is the key, so at most one row is expected. The loop takes the first row
                // and leaves at break.
                if (dr.HasRows)
                {
                    // Es wird nur der erste gefundene Datensatz übernommen
                    while (dr.Read())
                    {
                        // Einlesen der Werte aus dem DataReader-Objekt und anschließendes Füllen in das Projekt-Objekt
                        projekt = new Projekt
                        {
                            Id = pId,
                            Aktiv = (bool)dr["isEnabled"]
                        };

                        // Project 0 gets an empty name instead of its stored name. The list
                        // queries exclude ids of 0 and below, so only a direct call for id 0
                        // reaches this branch.
                        if (pId == 0)
                        {
                            projekt.Bezeichnung = "";
                        }
                        else
                        {
                            // The hard string cast requires a non-null name for every project
                            // other than 0.
                            projekt.Bezeichnung = (string)dr["timeTableProject"];
                        }

                        break;
                    }
                }
            }
            catch (System.Exception exc)
            {
                AppLogManager.Error(exc);

                throw new SystemException("FehlerDbGetProjekt", exc);
            }
            finally
            {
                con.Close();
            }

            return projekt;
        }

    }
}
