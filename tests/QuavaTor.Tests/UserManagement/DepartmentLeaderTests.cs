/*
 * Builds a department of two employees plus a leader from the top unit, then adds that leader the
 * way the department window saves it. The tests check the leader's listing and priority, and that
 * the leadership survives a new suite start. They also check that the employee's application
 * reaches the leader's inbox and that the core-time job mails the leader through ServiceHost.
 * NewDepartment and AddLeaderInTheDepartmentWindow are internal static so other test classes build
 * the same setup.
 */
using System;
using System.Linq;
using Evrolor.Common;
using Evrolor.Zeiterfassung.Data;
using EvroLor.UserManagement;
using EvroLor.Utils;
using QuavaTor.Businnes;
using QuavaTor.Tests.Absences;
using QuavaTor.Tests.SyncService;
using Xunit;

namespace QuavaTor.Tests.UserManagement
{
    [Collection("Database")]
    public class DepartmentLeaderTests
    {
        private readonly DatabaseFixture db;

        public DepartmentLeaderTests(DatabaseFixture db)
        {
            this.db = db;
        }

        /// <summary>
        /// A department of two employees, each put there as WndMitarbeiter puts a new employee.
        /// </summary>
        internal static Staff NewDepartment(string name)
        {
            Staff staff = new Staff();
            // ID -1 marks a new unit; SetOrganisationalUnit returns the id it is stored under,
            // with unit 0 as its parent.
            staff.UnitId = Facade.Instance.SetOrganisationalUnit(new AbsenceOrganisationalUnit
            {
                ID = -1,
                Name = name,
                Parent = Facade.Instance.GetAbteilung(0),
                ForeColor = System.Drawing.Color.Black,
                BackColor = System.Drawing.Color.White
            });
            staff.EmployeeId = Employees.Create(name + "Kraft", Staff.Password);
            // A second employee, so the department has another member besides the one the tests
            // book for.
            ulong second = Employees.Create(name + "Kollege", Staff.Password);
            Assert.True(Facade.Instance.SetUserOrganisationalUnit(staff.EmployeeId, staff.UnitId, UnitUserType.User, 0, 0, false));
            Assert.True(Facade.Instance.SetUserOrganisationalUnit(second, staff.UnitId, UnitUserType.User, 0, 0, false));
            // The leader comes from the top unit.
            staff.LeaderId = Employees.Create(name + "Leitung", Staff.Password);
            return staff;
        }

        /// <summary>
        /// WndAbteilung: Window_Loaded reads the leaders, AddLeaders_Executed appends the user the
        /// selection dialog returns, SaveAbteilung writes the unit and its leader rows.
        /// </summary>
        internal static void AddLeaderInTheDepartmentWindow(int unitId, ulong leaderId)
        {
            // The main window has filled the staff cache after the login.
            Facade.Instance.FillGlobalCache();
            AbsenceOrganisationalUnit abteilung = Facade.Instance.GetAbteilung(unitId);
            // The unit's current leader rows; their count sets the new leader's priority.
            var associationsLeaders = Facade.Instance.GetLeadersUserForOrgUnit(abteilung.ID, true);

            int posAssoc = associationsLeaders.Count;
            Mitarbeiter mitaNew = Facade.Instance.GetMitarbeiter(leaderId);
            AbsenceUser userL = new AbsenceUser(leaderId, mitaNew.SurName, mitaNew.FirstName);
            userL.Email = mitaNew.Email;
            userL.OrgUnit.Name = mitaNew.OrgUnit.Name;
            userL.OrgUnit.ID = mitaNew.OrgUnit.ID;
            // The priority is one past the existing count: with no leaders yet, 0 + 1 gives 1,
            // which the first test asserts.
            userL.Priority = posAssoc + 1;
            UserLevelAssignmentVM associa = new UserLevelAssignmentVM(userL, abteilung);
            // Only rows marked changed are written by the save loop below.
            associa.IsChanged = true;
            associationsLeaders.Add(associa);

            // The unit is saved first and must keep its id.
            Assert.Equal(unitId, Facade.Instance.SetOrganisationalUnit(abteilung));
            foreach (var i in associationsLeaders.Where(a => a.ZugewiesenAbteilungId == unitId && a.IsChanged))
            {
                // A leader from another unit becomes an assistant assignment; one already in the
                // unit with an assistant assignment becomes a logon assignment, and any other type
                // is kept.
                if (i.User.OrgUnit.ID != unitId) i.User.UserType = UnitUserType.AssistantAssignment;
                else if (i.User.UserType == UnitUserType.AssistantAssignment) i.User.UserType = UnitUserType.LogonAssignment;
                Assert.True(Facade.Instance.SetUserOrganisationalUnit(i.User.ID, unitId, i.User.UserType, 2, i.Priority, true));
            }
            // Renumbers the priorities and then refreshes the cache, so the leader lookups
            // afterwards see the new row.
            Facade.Instance.UpdateOnlyPriority(unitId);
            Facade.Instance.RefreshCacheForMitarbeiterInAbteilung(unitId);
        }

        [Fact]
        public void ALeaderAddedInTheDepartmentWindowIsListedAndGetsTheApplicationsOfItsEmployees()
        {
            Staff staff = NewDepartment("Lackiererei");
            AddLeaderInTheDepartmentWindow(staff.UnitId, staff.LeaderId);

            UserLevelAssignmentVM shown = Assert.Single(Facade.Instance.GetLeadersUserForOrgUnit(staff.UnitId, true));
            Assert.Equal(staff.LeaderId, shown.User.ID);
            Assert.Equal(1, shown.Priority);
            // The leader was assigned to this unit directly, not inherited from a parent unit.
            Assert.False(shown.IsInherited);
            Assert.Equal(new[] { staff.LeaderId }, Facade.Instance.GetLeadersForUser(staff.EmployeeId).Select(u => u.ID).ToArray());
            // The leader stays a member of its own unit.
            Assert.Equal(0, Facade.Instance.GetMitarbeiter(staff.LeaderId, true, true).OrgUnit.ID);
            // The program's next start runs the suite update again; the leader stays.
            SuiteInstanceManager.AppStart(db.ConnectionString);
            // Logs back in as user 0 after the restart, before the leader lookup is checked again.
            Staff.LoginAs(0);
            Assert.Equal(new[] { staff.LeaderId }, Facade.Instance.GetLeadersForUser(staff.EmployeeId).Select(u => u.ID).ToArray());

            try
            {
                Staff.LoginAs(staff.EmployeeId);
                ulong id = Staff.Book(staff.EmployeeId, "LEAVESUB_ABSENCE", new DateTime(2031, 3, 10), new DateTime(2031, 3, 11), "APPLICATION");
                // Single requires exactly one inbox message for this entry, sent by the employee.
                UserMessage request = Facade.Instance.GetUserInboxMessagesLight(staff.LeaderId).Single(m => m.CalEntry.ID == id);
                Assert.Equal(staff.EmployeeId, request.FromUser.ID);
                // The leader gets the links to decide from the message.
                Assert.True(request.ShowActionLinks);
            }
            finally
            {
                Staff.LoginAs(0);
            }
        }

        [Fact]
        public void AnEmployeeMadeLeaderOfItsOwnDepartmentStaysInItAndLeadsTheOthers()
        {
            Staff staff = NewDepartment("Schreinerei");
            // Putting the leader into the department first makes the save loop see its own unit
            // and keep it out of the assistant assignment.
            Assert.True(Facade.Instance.SetUserOrganisationalUnit(staff.LeaderId, staff.UnitId, UnitUserType.User, 0, 0, false));
            AddLeaderInTheDepartmentWindow(staff.UnitId, staff.LeaderId);

            Assert.Equal(staff.LeaderId, Assert.Single(Facade.Instance.GetLeadersUserForOrgUnit(staff.UnitId, true)).User.ID);
            Assert.Equal(new[] { staff.LeaderId }, Facade.Instance.GetLeadersForUser(staff.EmployeeId).Select(u => u.ID).ToArray());
            Assert.Equal(staff.UnitId, Facade.Instance.GetMitarbeiter(staff.LeaderId, true, true).OrgUnit.ID);
            // A leader of its own department is not listed as its own leader.
            Assert.Empty(Facade.Instance.GetLeadersForUser(staff.LeaderId));
        }

        [Fact]
        public void TheCoreTimeJobMailsTheLeaderAddedInTheDepartmentWindow()
        {
            Staff staff = NewDepartment("Druckerei");
            MailJobTests.SetEmail(staff.LeaderId, "druckerei.leitung@firma.test");
            KernArbeitszeitJobTests.CoreTimeAllDay(staff.UnitId, staff.EmployeeId);
            AddLeaderInTheDepartmentWindow(staff.UnitId, staff.LeaderId);
            // SetTimeTracking returns the previous switch, which the finally block puts back.
            bool zeAktiv = KernArbeitszeitJobTests.SetTimeTracking(true);
            try
            {
                // This constructor points the service's SMTP settings at the loopback host and
                // switches the service on before the job runs.
                using (ServiceHost host = new ServiceHost(db))
                {
                    Facade.Instance.AddKernArbeitsZeit_Sofort();
                    host.Cycle();
                    // The department's core time holds for its other employee too, on its work days.
                    Assert.Contains("Kernarbeitszeit: Test DruckereiKraft", host.MailsTo("druckerei.leitung@firma.test").Select(m => m.Subject));
                }
            }
            finally
            {
                KernArbeitszeitJobTests.SetTimeTracking(zeAktiv);
            }
        }
    }
}
