using System.Drawing;
using System.Linq;
using Evrolor.CommonDatabase;
using Evrolor.Common.Core;
using EvroLor.AbsenceManagement;
using EvroLor.CommonDatabase;
using EvroLor.UserManagement;
using EvroLor.Utils;
using Xunit;

namespace QuavaTor.Tests.UserManagement
{
    [Collection("Database")]
    public class RightsAndSettingsTests
    {
        private readonly DatabaseFixture db;

        public RightsAndSettingsTests(DatabaseFixture db)
        {
            this.db = db;
        }

        private static AbsenceManager Am
        {
            get { return SingletoneUM.Instance.am; }
        }

        private static ulong NewUser(string surname, string password = null)
        {
            return Employees.Create(surname, password);
        }

        [Fact]
        public void ARightGrantedToAUserIsReadBackAndHeldAfterLogin()
        {
            ulong id = NewUser("Personalchefin", "pw");
            Authorisation right = AuthorisationDB.GetRightsList().Single(r => r.ID == "ADMINISTRATE_USERS");
            Assert.False(right.Allowed);

            Assert.False(RechteDB.HatRecht(UM4Right.ADMINISTRATE_USERS, id));
            Assert.True(MitarbeiterDB.SetUserAuthorisation(id, right, true));

            Assert.True(RechteDB.HatRecht(UM4Right.ADMINISTRATE_USERS, id));
            Assert.Contains(MitarbeiterDB.GetUserAuthorisation(new User { ID = id }), r => r.ID == "ADMINISTRATE_USERS" && r.Allowed);
            try
            {
                string message = "";
                Assert.True(LoginDB.AuthentifiziereBenutzer(id, "pw", ref message));
                Assert.True(RechteDB.HatRecht(UM4Right.ADMINISTRATE_USERS));
                Assert.False(RechteDB.HatRecht(UM4Right.ADMINISTRATE_LICENCES));
            }
            finally
            {
                string message = "";
                LoginDB.AuthentifiziereBenutzer(0, "", ref message);
            }
        }

        [Fact]
        public void MembersGetTheRightsOfTheirUnitUnlessWithheldFromThem()
        {
            int unitId = AbteilungDB.SetOrganisationalUnit(new AbsenceOrganisationalUnit { ID = -1, Name = "Buchhaltung", Parent = AbteilungDB.GetAbteilung(0), ForeColor = Color.Black, BackColor = Color.White });
            OrganisationalUnit unit = AbteilungDB.GetAbteilung(unitId);
            ulong member = NewUser("Buchhalter");
            ulong other = NewUser("Kassierer");
            MitarbeiterDB.SetUserOrganisationalUnit(new User { ID = member }, unit);
            MitarbeiterDB.SetUserOrganisationalUnit(new User { ID = other }, unit);

            Assert.True(AbteilungDB.SetOrgUnitAuthorisation(unit, new Authorisation { ID = "PRINT_REPORTS" }, 0, true));
            MitarbeiterDB.SetUserAuthorisation(other, new Authorisation { ID = "PRINT_REPORTS" }, false);

            Assert.Contains(AuthorisationDB.GetOrgUnitAuthorisation(unit, 0, false), r => r.ID == "PRINT_REPORTS");
            Assert.True(RechteDB.HatRecht(UM4Right.PRINT_REPORTS, member));
            Assert.False(RechteDB.HatRecht(UM4Right.PRINT_REPORTS, other));
            // Leaders' rights (level 2) are not given to plain members.
            AbteilungDB.SetOrgUnitAuthorisation(unit, new Authorisation { ID = "UserView" }, 2, true);
            Assert.False(RechteDB.HatRecht(UM4Right.UserView, member));
        }

        [Fact]
        public void AUserSettingAndAGlobalParameterAreSavedAndRead()
        {
            ulong id = NewUser("Einstellung");
            MitarbeiterDB.SetUserSettings(id, "QuavaTor_LastLogIn", "2024-05-02T08:00:00");
            MitarbeiterDB.SetUserSettings(id, "QuavaTor_LastLogIn", "2024-05-03T08:00:00");
            Assert.Equal("2024-05-03T08:00:00", MitarbeiterDB.GetUserSettings("QuavaTor_LastLogIn", id));
            Assert.Null(MitarbeiterDB.GetUserSettings("QuavaTor_LastLogIn", 0));

            Assert.Null(SQLResourcesDB.GetGlobalParameter("ALLOW_HALF_DAY_ENTRIES", false));
            Assert.True(SQLResourcesDB.SetGlobalParameter("ALLOW_HALF_DAY_ENTRIES", "1"));
            Assert.True(SQLResourcesDB.SetGlobalParameter("ALLOW_HALF_DAY_ENTRIES", "0"));
            Assert.Equal("0", SQLResourcesDB.GetGlobalParameter("ALLOW_HALF_DAY_ENTRIES", false));
        }

        [Fact]
        public void ADatabaseNewerThanTheProgramAsksForShutdown()
        {
            Assert.Equal(1, Am.CheckDBVersion(false));
            try
            {
                Assert.True(Am.SetDBVersion(7));
                Am.UpdateDatabase(false);
                Assert.True(Am.IsNeedShutdownApplication);
            }
            finally
            {
                Am.SetDBVersion(1);
                Am.UpdateDatabase(false);
            }
            Assert.False(Am.IsNeedShutdownApplication);
            Assert.Equal(1, Am.CheckDBVersion(false));
        }
    }
}
