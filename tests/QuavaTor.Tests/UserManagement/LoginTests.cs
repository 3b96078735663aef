/*
 * Checks login through LoginDB and the AbsenceManager: password login by user id, login by Windows
 * SID, refusal of deleted users, and the admin password. A successful login changes the logged-in
 * user that later calls read, such as ErmittleEingeloggtenBenutzer and Am.LoggedUser. For that
 * reason each test that logs someone in ends by logging the admin (id 0) back in within a finally
 * block, so later tests in the shared collection run as admin again.
 */
using System.Security.Principal;
using Evrolor.CommonDatabase;
using EvroLor.AbsenceManagement;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using Xunit;

namespace QuavaTor.Tests.UserManagement
{
    [Collection("Database")]
    public class LoginTests
    {
        private readonly DatabaseFixture db;

        public LoginTests(DatabaseFixture db)
        {
            this.db = db;
        }

        private static AbsenceManager Am
        {
            get { return SingletoneUM.Instance.am; }
        }

        /// <summary>
        /// Logs in user 0 with an empty password. This succeeds only while no admin password is
        /// set, which is why the admin-password test clears it before calling here.
        /// </summary>
        private static void LoginAdmin()
        {
            string message = "";
            Assert.True(LoginDB.AuthentifiziereBenutzer(0, "", ref message));
        }

        [Fact]
        public void LoginWithTheRightPasswordSucceedsAndWithAWrongOneIsRefused()
        {
            ulong id = Employees.Create("Login", "Sommer2024");
            try
            {
                string message = "";
                // The password check is case-sensitive. The lowercase variant is refused with the
                // message key MsgLoginFailPassword, and the logged-in user stays 0.
                Assert.False(LoginDB.AuthentifiziereBenutzer(id, "sommer2024", ref message));
                Assert.Equal("MsgLoginFailPassword", message);
                Assert.Equal(0UL, LoginDB.ErmittleEingeloggtenBenutzer().ID);

                Assert.True(LoginDB.AuthentifiziereBenutzer(id, "Sommer2024", ref message));
                Assert.Equal(id, LoginDB.ErmittleEingeloggtenBenutzer().ID);
                Assert.True(Am.LoggedUser.Authenticated);
                // Employees.Create set the login name to the lowercased surname, so the user is
                // found under that name.
                Assert.Equal(id, MitarbeiterDB.GetUserIDByLoginName("login"));
            }
            finally
            {
                LoginAdmin();
            }
        }

        [Fact]
        public void AWindowsAccountLogsInTheUserWithItsSid()
        {
            const string sid = "S-1-5-21-4000-5000-6000-1234";
            ulong id = Employees.Create("Domain", null, sid);
            try
            {
                string message = "";
                // An unknown SID is refused with MsgLoginFailUser, and the same message variable
                // is reused for the next call.
                Assert.False(Am.AuthenticateUserOverWinID(new SecurityIdentifier("S-1-5-21-4000-5000-6000-9999"), ref message, false));
                Assert.Equal("MsgLoginFailUser", message);

                Assert.True(Am.AuthenticateUserOverWinID(new SecurityIdentifier(sid), ref message, false));
                Assert.Equal(id, Am.LoggedUser.ID);
            }
            finally
            {
                LoginAdmin();
            }
        }

        [Fact]
        public void ADeletedUserCannotLogIn()
        {
            ulong id = Employees.Create("Ausgetreten", "pw");
            Assert.True(MitarbeiterDB.DeleteUser(id));

            string message = "";
            // A deleted user is refused as unknown even with the right password, and the lookup by
            // login name throws.
            Assert.False(LoginDB.AuthentifiziereBenutzer(id, "pw", ref message));
            Assert.Equal("MsgLoginFailUser", message);
            Assert.Throws<EvroLor.Common.Exceptions.UnknownUserException>(() => MitarbeiterDB.GetUserIDByLoginName("ausgetreten"));
        }

        [Fact]
        public void TheAdminPasswordIsAskedForOnceSet()
        {
            try
            {
                Am.SetAdminPassword("Chef!");
                Assert.Equal("Chef!", Am.GetAdminPassword());

                string message = "";
                // Once an admin password is set, the empty password that LoginAdmin relies on no
                // longer logs in the admin.
                Assert.False(LoginDB.AuthentifiziereBenutzer(0, "", ref message));
                Assert.True(LoginDB.AuthentifiziereBenutzer(0, "Chef!", ref message));
            }
            finally
            {
                // The password is cleared first, because LoginAdmin would fail while it is set.
                Am.SetAdminPassword("");
                LoginAdmin();
            }
        }
    }
}
