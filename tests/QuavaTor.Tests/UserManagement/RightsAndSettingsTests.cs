/*
 * Covers rights and settings. It checks rights granted to a user or to its unit, how unit rights
 * reach members and the rights tab, user settings and global parameters, renaming the
 * organisation, a skill and an attribute, the employee sort order, and the database version check.
 * Tests that change state read by later tests restore it in a finally block. That state includes
 * the logged-in user, the organisation name, the sort order and the database version.
 */
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using Evrolor.Common;
using Evrolor.CommonDatabase;
using Evrolor.Common.Core;
using EvroLor.AbsenceManagement;
using EvroLor.CommonDatabase;
using EvroLor.UserManagement;
using EvroLor.Utils;
using QuavaTor.Businnes;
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

        /// <summary>
        /// Goes through Employees, so the login name is the lowercased surname.
        /// </summary>
        private static ulong NewUser(string surname, string password = null)
        {
            return Employees.Create(surname, password);
        }

        [Fact]
        public void ARightGrantedToAUserIsReadBackAndHeldAfterLogin()
        {
            ulong id = NewUser("Personalchefin", "pw");
            Authorisation right = AuthorisationDB.GetRightsList().Single(r => r.ID == "ADMINISTRATE_USERS");
            // The right comes from the full rights list with Allowed false, and that same object
            // is then granted to the user.
            Assert.False(right.Allowed);

            // With a user id, HatRecht checks that user. Without one, as after the login below, it
            // checks the logged-in user.
            Assert.False(RechteDB.HatRecht(UM4Right.ADMINISTRATE_USERS, id));
            Assert.True(MitarbeiterDB.SetUserAuthorisation(id, right, true));

            Assert.True(RechteDB.HatRecht(UM4Right.ADMINISTRATE_USERS, id));
            Assert.Contains(MitarbeiterDB.GetUserAuthorisation(new User { ID = id }), r => r.ID == "ADMINISTRATE_USERS" && r.Allowed);
            try
            {
                string message = "";
                Assert.True(LoginDB.AuthentifiziereBenutzer(id, "pw", ref message));
                Assert.True(RechteDB.HatRecht(UM4Right.ADMINISTRATE_USERS));
                // Only the granted right is held, and another administrative right stays denied.
                Assert.False(RechteDB.HatRecht(UM4Right.ADMINISTRATE_LICENCES));
            }
            finally
            {
                string message = "";
                // Logs the admin back in, so later tests do not run as this user.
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

            // Level 0 grants the right to the plain members of the unit.
            Assert.True(AbteilungDB.SetOrgUnitAuthorisation(unit, new Authorisation { ID = "PRINT_REPORTS" }, 0, true));
            // A user-level false for the same right applies to this member only.
            MitarbeiterDB.SetUserAuthorisation(other, new Authorisation { ID = "PRINT_REPORTS" }, false);

            Assert.Contains(AuthorisationDB.GetOrgUnitAuthorisation(unit, 0, false), r => r.ID == "PRINT_REPORTS");
            Assert.True(RechteDB.HatRecht(UM4Right.PRINT_REPORTS, member));
            // The user's own refusal wins over the unit right it would otherwise inherit.
            Assert.False(RechteDB.HatRecht(UM4Right.PRINT_REPORTS, other));
            // Leaders' rights (level 2) are not given to plain members.
            AbteilungDB.SetOrgUnitAuthorisation(unit, new Authorisation { ID = "UserView" }, 2, true);
            Assert.False(RechteDB.HatRecht(UM4Right.UserView, member));
        }

        [Fact]
        public void TheRightsTabMarksTheRightsAnEmployeeHasThroughItsUnit()
        {
            // TabBenutzerBerechtigungen.SetAuthorisationList: the employee's rights
            // (GetRightsListUser), marked with those of its unit (GetAuthorisationWithInheritance).
            int unitId = AbteilungDB.SetOrganisationalUnit(new AbsenceOrganisationalUnit { ID = -1, Name = "Einkauf", Parent = AbteilungDB.GetAbteilung(0), ForeColor = Color.Black, BackColor = Color.White });
            ulong member = NewUser("Einkaeufer");
            MitarbeiterDB.SetUserOrganisationalUnit(new User { ID = member }, AbteilungDB.GetAbteilung(unitId));
            Assert.True(Facade.Instance.SetOrgUnitAuthorisation(unitId, new Authorisation { ID = "PRINT_REPORTS" }, 0, true));
            // The unit tree refreshes the units it shows after a change (AbteilungenTreeControl).
            Facade.Instance.GetAuthOrgUnits(false);

            ObservableCollection<AuthorisationVM> rechte = Facade.Instance.GetRightsListUser(member);
            AuthorisationVM geerbt = Facade.Instance.GetAuthorisationWithInheritance(unitId).Single(a => a.ID == "PRINT_REPORTS");
            // The inherited right names the unit it comes from by the unit's name.
            Assert.Equal("Einkauf", geerbt.SourceOfInheritance);
            // In the employee's list the inherited right shows as allowed, and a right granted
            // nowhere shows as not allowed.
            Assert.True(rechte.Single(a => a.ID == "PRINT_REPORTS").Allowed);
            Assert.False(rechte.Single(a => a.ID == "ADMINISTRATE_USERS").Allowed);
        }

        [Fact]
        public void AUserSettingAndAGlobalParameterAreSavedAndRead()
        {
            ulong id = NewUser("Einstellung");
            MitarbeiterDB.SetUserSettings(id, "QuavaTor_LastLogIn", "2024-05-02T08:00:00");
            // The second save for the same key and user overwrites the first value.
            MitarbeiterDB.SetUserSettings(id, "QuavaTor_LastLogIn", "2024-05-03T08:00:00");
            Assert.Equal("2024-05-03T08:00:00", MitarbeiterDB.GetUserSettings("QuavaTor_LastLogIn", id));
            // A key never saved for user 0 reads as null.
            Assert.Null(MitarbeiterDB.GetUserSettings("QuavaTor_LastLogIn", 0));

            // The parameter starts unset, and of the two writes only the last one is read back.
            Assert.Null(SQLResourcesDB.GetGlobalParameter("ALLOW_HALF_DAY_ENTRIES", false));
            Assert.True(SQLResourcesDB.SetGlobalParameter("ALLOW_HALF_DAY_ENTRIES", "1"));
            Assert.True(SQLResourcesDB.SetGlobalParameter("ALLOW_HALF_DAY_ENTRIES", "0"));
            Assert.Equal("0", SQLResourcesDB.GetGlobalParameter("ALLOW_HALF_DAY_ENTRIES", false));
        }

        [Fact]
        public void TheGlobalSettingsRenameTheOrganisationASkillAndACustomAttribute()
        {
            // WndGlobaleEinstellungenPP.AllesSpeichern: SetOrgName, SaveSkills and SaveAttributes
            // with the lists the window loaded and edited. The window adds no skills or
            // attributes (its add commands are bound nowhere): these were stored before.
            int kategorie = MitarbeiterDB.SetSkillCategory(new SkillCategory { Name = "Sprachen" });
            MitarbeiterDB.SetSkill(new Skill { Name = "Englisch", Active = true, Category = new SkillCategory { ID = kategorie } });
            MitarbeiterDB.SetCustomAttribute(new UserAttribute(0, "Kostenstelle", "Kostenstelle", null) { DataType = "STRING", Visible = true });
            // The current name is kept so the finally block can restore it for later tests.
            string organisation = Facade.Instance.GetOrganisationName(0);
            try
            {
                Assert.True(Facade.Instance.SetOrganisationName("Beispiel AG"));
                ObservableCollection<SkillVM> skills = Facade.Instance.GetListOfSkillVM();
                // The rename edits the loaded view-model list in place, and SetSkillVM then saves
                // the whole list.
                skills.Single(k => k.NodeType == NodeTypeSkill.Skill && k.Name == "Englisch").Name = "Englisch C1";
                Facade.Instance.SetSkillVM(skills);
                ObservableCollection<UserAttributeVM> attribute = Facade.Instance.GetAttributeList(false);
                // The attribute is found and renamed by its label, and the whole list is saved.
                attribute.Single(a => a.Label == "Kostenstelle").Label = "Kostenstelle Nord";
                Facade.Instance.SetCustomAttribute(attribute);

                Assert.Equal("Beispiel AG", Facade.Instance.GetOrganisationName(0));
                // The renamed skill keeps its category id.
                Assert.Equal(kategorie, Facade.Instance.GetListOfSkillVM().Single(k => k.Name == "Englisch C1").Category.ID);
                Assert.Contains(Facade.Instance.GetAttributeList(false), a => a.Label == "Kostenstelle Nord");
            }
            finally
            {
                Facade.Instance.SetOrganisationName(organisation);
            }
        }

        [Fact]
        public void TheSortOrderChosenInMyOwnSettingsSortsTheEmployeesOfAUnit()
        {
            // WndLokalEinstellungen.SaveSettings: the four sort flags of the logged-in user, then
            // SetGlobalSortBy; the employees of a unit come sorted by it (GetMitarbeiterListe).
            int unitId = AbteilungDB.SetOrganisationalUnit(new AbsenceOrganisationalUnit { ID = -1, Name = "Sortierung", Parent = AbteilungDB.GetAbteilung(0), ForeColor = Color.Black, BackColor = Color.White });
            // The personnel numbers run opposite to the surnames, with number 2 on the surname
            // that comes first in the alphabet and 1 on the other. This lets the two sort orders
            // give different results.
            foreach (string[] person in new[] { new[] { "Albers", "2" }, new[] { "Zander", "1" } })
            {
                AbsenceUser user = MitarbeiterDB.GetUser(NewUser(person[0]), false, false, false, false, true);
                user.PersonalNumber = person[1];
                MitarbeiterDB.SetUser(user, null);
                MitarbeiterDB.SetUserOrganisationalUnit(new User { ID = user.ID }, AbteilungDB.GetAbteilung(unitId));
            }
            // The cache is filled before GlobalSortBy is read, so the value saved for restoring is
            // the current one.
            Facade.Instance.FillGlobalCache();
            MitarbeiterSortEnum vorher = GlobalCache.Instance.GlobalSortBy;
            ulong ich = Facade.Instance.GetLoggedUser().ID;
            try
            {
                foreach (string sortierung in new[] { "UM4_SortPersNr", "UM4_SortSurname" })
                {
                    foreach (string flag in new[] { "UM4_SortSurname", "UM4_SortLastName", "UM4_SortPersNr", "UM4_SortPosition" })
                    {
                        // In each round exactly one of the four flags is True, written as the text
                        // of a bool.
                        Facade.Instance.SetUserSettings(ich, flag, (flag == sortierung).ToString());
                    }
                    Facade.Instance.SetGlobalSortBy();
                    string[] reihe = Facade.Instance.GetMitarbeiterListe(unitId).Select(m => m.SurName).ToArray();
                    // In round one the number flag is set, so number 1 before 2 gives Zander,
                    // Albers. Round two sorts by surname, which gives Albers, Zander.
                    Assert.Equal(sortierung == "UM4_SortPersNr" ? new[] { "Zander", "Albers" } : new[] { "Albers", "Zander" }, reihe);
                }
            }
            finally
            {
                // Only the surname flag is reset, and the cached sort order is set back directly.
                Facade.Instance.SetUserSettings(ich, "UM4_SortSurname", false.ToString());
                GlobalCache.Instance.GlobalSortBy = vorher;
            }
        }

        [Fact]
        public void ADatabaseNewerThanTheProgramAsksForShutdown()
        {
            // The check is expected to return 1 before the change and again after the restore.
            Assert.Equal(1, Am.CheckDBVersion(false));
            try
            {
                // A higher stored version than the check reports makes UpdateDatabase flag that
                // the application must shut down.
                Assert.True(Am.SetDBVersion(7));
                Am.UpdateDatabase(false);
                Assert.True(Am.IsNeedShutdownApplication);
            }
            finally
            {
                // Setting 1 back and running the update again clears the shutdown flag, which is
                // checked after the finally block.
                Am.SetDBVersion(1);
                Am.UpdateDatabase(false);
            }
            Assert.False(Am.IsNeedShutdownApplication);
            Assert.Equal(1, Am.CheckDBVersion(false));
        }
    }
}
