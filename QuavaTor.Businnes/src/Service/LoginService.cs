/*
 * Forwards login work to LoginDB: AuthenticateUser returns whether the password is accepted for
 * the user id, and LoginDB may set errorMessage through the ref parameter.
 */
using EvroLor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;

namespace QuavaTor.Businnes.Service
{
    public class LoginService
    {
        public static bool AuthenticateUser(ulong uID, string passwort, ref string errorMessage)
        {
            return LoginDB.AuthentifiziereBenutzer(uID, passwort, ref errorMessage);
        }

        public static void AdminLoginNameAktivieren()
        {
            LoginDB.AdminLoginNameAktivieren();
        }

    }
}
