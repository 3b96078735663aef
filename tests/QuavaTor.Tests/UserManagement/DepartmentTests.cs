/*
 * Exercises organisational units against a shared database. Helpers create a unit under a parent,
 * create an employee and place it into a unit at a level. Each test then reads the results back
 * through AbteilungDB, MitarbeiterDB or the Facade. The level given to PutInto separates plain
 * members (0) from leaders (2), and the tests check how leaders are found for a member, including
 * the climb to the parent unit when the member's own unit has none. Further tests cover moving a
 * user, unit-scoped notification rules and deleting units.
 */
using System.Drawing;
using System.Linq;
using Evrolor.CommonDatabase;
using EvroLor.AbsenceManagement;
using EvroLor.CommonDatabase;
using EvroLor.UserManagement;
using EvroLor.Utils;
using QuavaTor.Businnes;
using Xunit;

namespace QuavaTor.Tests.UserManagement
{
    /// <summary>
    /// In xUnit, classes in the same named collection are run one after another rather than in
    /// parallel, which matters because they all write to the same database.
    /// </summary>
    [Collection("Database")]
    public class DepartmentTests
    {
        private readonly DatabaseFixture db;

        public DepartmentTests(DatabaseFixture db)
        {
            this.db = db;
        }

        /// <summary>
        /// ID -1 marks the unit as new, and SetOrganisationalUnit's return value is taken as its
        /// id. The parent is read from the database first, so parentId must name an existing unit,
        /// such as the top unit 0.
        /// </summary>
        private static int NewUnit(string name, int parentId)
        {
            AbsenceOrganisationalUnit unit = new AbsenceOrganisationalUnit
            {
                ID = -1,
                Name = name,
                Parent = AbteilungDB.GetAbteilung(parentId),
                ForeColor = Color.Black,
                BackColor = Color.White
            };
            return AbteilungDB.SetOrganisationalUnit(unit);
        }

        private static ulong NewUser(string surname)
        {
            return Employees.Create(surname);
        }

        /// <summary>
        /// Only the ID and level are filled on the user, and the unit is given by id alone. The
        /// assertion fails the test at once if the placement is refused.
        /// </summary>
        private static void PutInto(ulong userId, int unitId, int level)
        {
            Assert.True(MitarbeiterDB.SetUserOrganisationalUnit(new User { ID = userId, OrgUnitLevel = level, UserType = UnitUserType.None }, new OrganisationalUnit { ID = unitId }));
        }

        [Fact]
        public void ADepartmentGetsALeaderWhoLeadsItsMembers()
        {
            int unitId = NewUnit("Einkauf", 0);
            ulong leader = NewUser("Leiterin");
            ulong member = NewUser("Mitglied");
            PutInto(member, unitId, 0);
            PutInto(leader, unitId, 2);

            AbsenceOrganisationalUnit unit = AbteilungDB.GetAbteilung(unitId);
            Assert.Equal("Einkauf", unit.Name);
            Assert.Equal(0, unit.Parent.ID);
            // The id list for level 2 is keyed by user id and is expected to hold the leader.
            Assert.Contains(leader, AbteilungDB.GetUserIDListFromOrgUnit(unitId, 2).Keys);
            Assert.Equal(unitId, MitarbeiterDB.GetUser(member).OrgUnit.ID);
            // The member's leaders are exactly the one level-2 user of its own unit.
            Assert.Equal(new[] { leader }, MitarbeiterDB.GetLeadersForUser(new User { ID = member }).Select(u => u.ID).ToArray());
            Assert.Contains(MitarbeiterDB.GetLeaderOrgUnitOfUser(leader, 2), u => u.ID == unitId);
            Assert.Contains(MitarbeiterDB.GetSubordinateUsersForUser(leader, true), u => u.ID == member);
            // The unit-only list holds the member but not the leader placed at level 2.
            Assert.Equal(new[] { member }, AbteilungDB.GetUserListOnlyInOrgUnit(unit).Select(u => u.ID).ToArray());
        }

        [Fact]
        public void WithoutALeaderInItsUnitTheLeaderAboveIsTaken()
        {
            int upper = NewUnit("Vertrieb Süd", 0);
            int lower = NewUnit("Vertrieb Bayern", upper);
            ulong boss = NewUser("Bereichsleiter");
            ulong member = NewUser("Außendienst");
            PutInto(boss, upper, 2);
            PutInto(member, lower, 0);

            // The lower unit has no level-2 user, so the member's leader is taken from the parent
            // unit.
            Assert.Equal(new[] { boss }, MitarbeiterDB.GetLeadersForUser(new User { ID = member }).Select(u => u.ID).ToArray());
            // The leader of the upper unit sees the members of the units below it.
            Assert.Contains(MitarbeiterDB.GetSubordinateUsersForUser(boss, false), u => u.ID == member);
            // With true, only the boss's own unit is searched, so the member of the child unit is
            // left out.
            Assert.DoesNotContain(MitarbeiterDB.GetSubordinateUsersForUser(boss, true), u => u.ID == member);
        }

        [Fact]
        public void MovingAUserToAnotherUnitLeavesTheFormerOne()
        {
            int first = NewUnit("Lager", 0);
            int second = NewUnit("Versand", 0);
            ulong user = NewUser("Wechsler");
            PutInto(user, first, 0);
            // Placing the same user a second time replaces the first unit rather than adding a
            // second membership.
            PutInto(user, second, 0);

            Assert.Equal(second, MitarbeiterDB.GetUser(user).OrgUnit.ID);
            Assert.Equal(new[] { second }, MitarbeiterDB.GetOrganisationalUnitListOfUser(user).Select(u => u.ID).ToArray());
        }

        [Fact]
        public void ANotificationRuleSavedWithTheUnitIsListedWithTheOtherEventsOff()
        {
            int unitId = NewUnit("Empfang", 0);
            ulong user = NewUser("Benachrichtigt");
            // First throws if the database holds no non-deleted type of this class, so one has to
            // be present.
            CalendarEntryType leave = CalendarEntryDB.GetCalendarEntryTypes().First(t => t.CalClass == "LEAVESUB_ABSENCE" && !t.IsDeleted);

            // WndAbteilung.SaveAbteilung writes each rule of WndExtendedNotificationRules.
            Assert.True(Facade.Instance.SetExtendedNotification(user, unitId, leave, "APPLICATION", true));

            // WndAbteilung loads the rules grouped per user, every type and status present.
            var rules = Facade.Instance.GetExtendedNotificationList(unitId).Single(r => r.userID == user);
            // The saved APPLICATION status carries SendMail. APPROVAL was never saved, yet it is
            // listed with SendMail off.
            Assert.True(rules.notifications.Single(n => n.Type.ID == leave.ID && n.Status == "APPLICATION").SendMail);
            Assert.False(rules.notifications.Single(n => n.Type.ID == leave.ID && n.Status == "APPROVAL").SendMail);
        }

        [Fact]
        public void AUnitWithUnitsBelowItIsNotDeletedAndAnEmptyOneHandsItsMembersUp()
        {
            int upper = NewUnit("Produktion", 0);
            int lower = NewUnit("Montage", upper);
            ulong user = NewUser("Monteur");
            PutInto(user, lower, 0);

            // A unit that still has a child unit is refused, and the delete returns false.
            Assert.False(AbteilungDB.DeleteOrganisationalUnit(AbteilungDB.GetAbteilung(upper)));
            Assert.True(AbteilungDB.DeleteOrganisationalUnit(AbteilungDB.GetAbteilung(lower)));
            Assert.Null(AbteilungDB.GetAbteilung(lower));
            // The member of the deleted unit ends up in its parent unit.
            Assert.Equal(upper, MitarbeiterDB.GetUser(user).OrgUnit.ID);
        }
    }
}
