/*
 * Authenticates users and reads the logged-in user through the shared SingletoneUM instance, and
 * runs one SQL update on the User table. LoggedUser is converted into a Benutzer, a Mitarbeiter or
 * the lighter Data.User, depending on the method called. AdminLoginNameAktivieren is the only
 * method that opens a database connection itself.
 */
using System;
using System.Data.SqlClient;
using System.Security.Principal;
using Evrolor.Zeiterfassung.Data;
using EvroLor.Common;
using EvroLor.Common.Core;
using EvroLor.Utils.Data.BL;
using Data = Evrolor.Zeiterfassung.Data;

namespace EvroLor.CommonDatabase
{
    public class LoginDB : Evrolor.CommonDatabase.BaseDB
    {
        #region sql statements

        /// <summary>
        /// 'admin' als Loginname setzen
        /// </summary>
        private static string SQL_UPDATE_ADMIN_LOGIN_NAME_AKTTIVIEREN =
            @"UPDATE [User] " +
            @"SET loginName = 'admin' " +
            @"WHERE userID = 0";

        #endregion

        #region public methods (benutzer)


        /// <summary>
        /// Den Benutzer authentifizieren
        /// </summary>
        /// <param name="ident">Die Windows-Identität</param>
        /// <returns>Erfolgreich-Flag</returns>
        public static bool authentifiziereAktuellenBenutzer(WindowsIdentity ident)
        {
            // The message filled in through ref is discarded, so a caller of this method learns
            // only the boolean outcome.
            String msg = "";
            return SingletoneUM.Instance.am.AuthenticateUserOverWinID(ident, ref msg, false);
        }

        /// <summary>
        /// Eingeloggter Mitarbeiter ermitteln
        /// </summary>
        /// <returns>Der Mitarbeiter</returns>
        public static Data.Mitarbeiter ErmittleEingeloggtenMitarbeiter()
        {
            // Both this method and ErmittleEingeloggtenBenutzer convert through
            // ObjektKonverter.BenutzerAusOldAbsenceUser. This one also wraps the resulting
            // Benutzer in a new Data.Mitarbeiter.
            return new Data.Mitarbeiter(ObjektKonverter.BenutzerAusOldAbsenceUser(SingletoneUM.Instance.am.LoggedUser));
        }

        /// <summary>
        /// Eingeloggter Benutzer ermitteln
        /// </summary>
        /// <returns>Der Benutzer</returns>
        public static Benutzer ErmittleEingeloggtenBenutzer()
        {
            return (ObjektKonverter.BenutzerAusOldAbsenceUser(SingletoneUM.Instance.am.LoggedUser));
        }

        /// <summary>
        /// Eingeloggter User ermitteln
        /// </summary>
        /// <returns>Der User</returns>
        public static Data.User ErmittleEingeloggtenUser()
        {
            var currUser = SingletoneUM.Instance.am.LoggedUser;
            // Only ID, SurName and FirstName are copied. If LoggedUser is null, reading
            // currUser.ID throws NullReferenceException.
            return new Data.User(currUser.ID, currUser.SurName, currUser.FirstName);
        }

        /// <summary>
        /// Benutzer authentifizieren
        /// </summary>
        /// <param name="uID">Die Benutzer-ID</param>
        /// <param name="passwort">Das Passwort</param>
        /// <param name="errorMessage">Die Fehlermeldung</param>
        /// <returns>Das Authentifizierungsergebnis</returns>
        public static bool AuthentifiziereBenutzer(ulong uID, string passwort, ref string errorMessage)
        {
            bool useEncryptedPassword = true;

            // The IN and OUT entries bracket the call in the log. An exception from
            // AuthenticateUser skips the OUT entry.
            AppLogManager.Info("AuthentifiziereBenutzer IN");
            // errorMessage is passed through by ref, so whatever AuthenticateUser writes into it
            // reaches the caller.
            bool result = SingletoneUM.Instance.am.AuthenticateUser(uID, passwort, ref errorMessage, useEncryptedPassword, false, false);
            AppLogManager.Info("AuthentifiziereBenutzer OUT");

            return result;
        }
        #endregion

        #region public methods (user)
        /// <summary>
        /// Admin Loginname aktivieren
        /// </summary>
        public static void AdminLoginNameAktivieren()
        {
            SqlCommand cmdUpdate = new SqlCommand();
            cmdUpdate.CommandTimeout = SQL_COMMAND_TIME_OUT;
            SqlConnection Connection = new SqlConnection(SingletoneDBConnection.Instance.connectionString);

            try
            {
                cmdUpdate.Connection = Connection;
                // Sets loginName to 'admin' on the row with userID 0. If no such row exists,
                // nothing changes and no error is raised.
                cmdUpdate.CommandText = SQL_UPDATE_ADMIN_LOGIN_NAME_AKTTIVIEREN;

                // Verbindung zur Datenbank öffnen
                Connection.Open();

                //Änderungen in die Datenbank übernehmen
                cmdUpdate.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                // Unlike the methods of the other database classes here, this one logs the
                // exception and rethrows it without wrapping it in a data-layer exception type.
                throw ex;
            }
            finally
            {
                // Verbindung zur Datenbank schließen
                Connection.Close();
            }
        }
        #endregion
    }
}
