/*
 * Covers the employee lifecycle through MitarbeiterDB, the AbsenceManager reached via
 * SingletoneUM, and the Facade. It checks creating an empty user, saving its data and password,
 * deleting and restoring it, hiding it from lists, aliases in other units, and saving work days.
 * Several tests repeat the calls the program's windows make, in the same order, such as filling
 * the global cache before the steps that follow it. Each test builds its own users, mostly through
 * the Employees helper, and checks what reads back from the shared database.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Evrolor.Common;
using Evrolor.CommonDatabase;
using EvroLor.AbsenceManagement;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using QuavaTor.Businnes;
using Xunit;

namespace QuavaTor.Tests.UserManagement
{
    [Collection("Database")]
    public class EmployeeTests
    {
        private readonly DatabaseFixture db;

        public EmployeeTests(DatabaseFixture db)
        {
            this.db = db;
        }

        /// <summary>
        /// Reads the absence manager from the SingletoneUM instance on every access.
        /// </summary>
        private static AbsenceManager Am
        {
            get { return SingletoneUM.Instance.am; }
        }

        [Fact]
        public void AnEmployeeIsCreatedReadBackAndDeleted()
        {
            // AddEmtyUser returns the new id. The default unit is set before the user is read
            // back, and the later read expects unit 0.
            ulong id = MitarbeiterDB.AddEmtyUser("Berg", "Anna");
            Assert.True(MitarbeiterDB.SetDefaultUserOrganisationalUnit(id));
            // The five flags choose what GetUser loads. This read sets only the last one, while
            // the read-back below also sets the fourth.
            AbsenceUser user = MitarbeiterDB.GetUser(id, false, false, false, false, true);
            user.Email = "anna.berg@example.org";
            user.EntryDate = new DateTime(2021, 4, 1);
            user.NTSID = "S-1-5-21-1000-2000-3000-1117";
            // SetUser returns the saved user's id and stores the given password, which
            // GetUserPassword later returns unchanged.
            Assert.Equal(id, MitarbeiterDB.SetUser(user, "Start123"));

            AbsenceUser read = MitarbeiterDB.GetUser(id, false, false, false, true, true);
            Assert.Equal("Berg", read.SurName);
            Assert.Equal("Anna", read.FirstName);
            Assert.Equal("anna.berg@example.org", read.Email);
            Assert.Equal(new DateTime(2021, 4, 1), read.EntryDate);
            Assert.Equal(0, read.OrgUnit.ID);
            Assert.True(read.IsActive);
            Assert.Equal("S-1-5-21-1000-2000-3000-1117", read.NTSID);
            Assert.Equal("Start123", MitarbeiterDB.GetUserPassword(id));
            // GetUserList(1, 0) lists the new, visible user.
            Assert.Contains(Am.GetUserList(1, 0), u => u.ID == id);

            // Deleting keeps the user record. The user stays readable with Visible false, drops
            // out of GetUserList(1, 0) and appears among the deleted users until restored.
            Assert.True(MitarbeiterDB.DeleteUser(id));
            Assert.False(MitarbeiterDB.GetUser(id).Visible);
            Assert.DoesNotContain(Am.GetUserList(1, 0), u => u.ID == id);
            Assert.Contains(MitarbeiterDB.GetDeletedUserList(), u => u.ID == id);

            MitarbeiterDB.RestorDeletedUser(id);
            Assert.True(MitarbeiterDB.GetUser(id, false, false, false, false, true).Visible);
        }

        [Fact]
        public void ANewEmployeeIsSavedInTheDialogsUnitAndGetsAnAliasInAnother()
        {
            Facade f = Facade.Instance;
            // The unit is created with ID -1 under unit 0, and the Facade returns the new unit's
            // id.
            int unitId = f.SetOrganisationalUnit(new AbsenceOrganisationalUnit { ID = -1, Name = "Zentrale", Parent = f.GetAbteilung(0), ForeColor = System.Drawing.Color.Black, BackColor = System.Drawing.Color.White });
            int other = f.SetOrganisationalUnit(new AbsenceOrganisationalUnit { ID = -1, Name = "Aussenstelle", Parent = f.GetAbteilung(0), ForeColor = System.Drawing.Color.Black, BackColor = System.Drawing.Color.White });

            // WndMitarbeiter.Speichern for a new employee of the unit.
            ulong id = f.AddEmtyUser("Neumann", "Nina");
            // With the last flag false the user's unit becomes unitId. With true, as below, the
            // unit stays the same and the user appears as an alias in the other unit.
            Assert.True(f.SetUserOrganisationalUnit(id, unitId, EvroLor.UserManagement.UnitUserType.User, 0, 0, false));
            AbsenceUser user = f.GetUser(id, false, false, false, false, true);
            Assert.Equal(unitId, user.OrgUnit.ID);
            user.LoginName = "nneumann";
            Assert.Equal(id, f.SetUser(user, "pw"));
            // The card number is saved apart from SetUser and read back by user id.
            Assert.True(f.SaveISOCardId(id, 4711));
            Assert.Equal(4711, f.GetISOCardId(id));

            // MainWindow.toolsControlListUnit_IsSelectedUnit (the cache filled at login): the employee
            // as an alias in another unit.
            f.FillGlobalCache();
            Assert.True(f.SetUserOrganisationalUnit(id, other, EvroLor.UserManagement.UnitUserType.Flexible, 0, 0, true));
            // Adding the alias leaves the home unit unchanged.
            Assert.Equal(unitId, f.GetUser(id, false, false, false, false, true).OrgUnit.ID);
            Assert.Contains(f.GetUserListOnlyInOrgUnitWithAlias(f.GetAbteilung(other)), u => u.ID == id);
        }

        [Fact]
        public void SavingWithoutPasswordKeepsTheStoredOneAndAnUnknownUserIsNotSaved()
        {
            ulong id = Employees.Create("Keller", "alt");
            AbsenceUser user = MitarbeiterDB.GetUser(id, false, false, false, false, true);
            user.FirstName = "Jonas";

            // A null password saves the other fields and leaves the stored password in place.
            Assert.Equal(id, MitarbeiterDB.SetUser(user, null));
            Assert.Equal("Jonas", MitarbeiterDB.GetUser(id).FirstName);
            Assert.Equal("alt", MitarbeiterDB.GetUserPassword(id));

            // Saving an id that has no user returns 0 instead of an id and creates nothing, so
            // reading that id afterwards throws UnknownUserException.
            Assert.Equal(0UL, MitarbeiterDB.SetUser(new AbsenceUser { ID = 987654321, SurName = "Niemand" }, "x"));
            Assert.Throws<EvroLor.Common.Exceptions.UnknownUserException>(() => MitarbeiterDB.GetUser(987654321));
        }

        [Fact]
        public void HiddenUsersAreListedOnlyWhenAskedFor()
        {
            // Created with AppVisible false.
            ulong id = Employees.Create("Versteckt", null, null, false);

            // The first argument of GetUserList decides whether hidden users are left out: 1
            // excludes this user and 0 includes it.
            Assert.DoesNotContain(Am.GetUserList(1, 0), u => u.ID == id);
            Assert.Contains(Am.GetUserList(0, 0), u => u.ID == id);
            // The light list for unit -1 at level 2 with false still contains the hidden user,
            // while the licence statistics leave it out.
            Assert.Contains(AbteilungDB.GetUserListLight(new EvroLor.UserManagement.OrganisationalUnit { ID = -1 }, 2, false), u => u.ID == id);
            Assert.DoesNotContain(Am.GetUsersForLicenseStatistics(), u => u.ID == id);
        }

        [Fact]
        public void WorkDaysOfAUserReplaceTheFormerOnes()
        {
            ulong id = Employees.Create("Teilzeit");
            AbsenceUser user = MitarbeiterDB.GetUser(id);
            user.WorkDays = new WorkDayList { new WorkDay(WorkWeekDay.Monday, 480), new WorkDay(WorkWeekDay.Tuesday, 480) };
            Assert.True(Am.SetUserWorkDays(user));
            user.WorkDays = new WorkDayList { new WorkDay(WorkWeekDay.Wednesday, 240) };
            // The second save replaces the whole list, so only Wednesday with 240 is read back and
            // Monday and Tuesday are gone.
            Assert.True(Am.SetUserWorkDays(user));

            WorkDayList days = Am.GetUserWorkDays(user);
            Assert.Equal(new[] { WorkWeekDay.Wednesday }, days.Select(d => d.WeekDay).ToArray());
            Assert.Equal(240, days[0].WorkTime);
            // Saving plain work days does not switch on historic working-time definitions.
            Assert.False(Am.IstHistorischeArbeitszeitAktiv(id));
        }

        [Fact]
        public void SwitchedToHistoricDefinitionsTheWeekIsKeptAndALaterDefinitionAdded()
        {
            Facade f = Facade.Instance;
            ulong id = Employees.Create("Historie");
            AbsenceUser user = f.GetUser(id, false, false, false, false, true);
            user.WorkDays = new WorkDayList { new WorkDay(WorkWeekDay.Monday, 480) };
            Assert.True(f.SetUserWorkDays(user));

            // TabBenutzerInformation.chkErwTagesdefinitionenAktiv_Click (the cache filled at login),
            // then WndMitarbeiter.Speichern (SetUserWorkDays with historic definitions).
            f.FillGlobalCache();
            Assert.True(f.IsHistorischeArbeitszeitenModulAktiviert());
            // Copies the current work days into historic definitions, so Monday starts with one
            // definition taken from the 480 saved above. The added entry is then appended to that
            // same collection.
            f.CloneWorkDaysToHistArbeitszeitDef(id);
            ObservableCollection<ArbeitszeitDefinition> montag = f.GetPartTimesForOneDay(id, WorkWeekDay.Monday);
            montag.Add(new ArbeitszeitDefinition { ValidFrom = new DateTime(2025, 1, 1), WorkTime = 4 });
            // This setting switches the user to historic definitions. The save that follows writes
            // the whole Monday collection, including the added entry.
            f.SetUserSettings(id, UserSettingsEnum.HISTORISCHE_ARBEITSZEITDEFINITIONEN.ToString(), "1");
            f.SaveUserPartWorkDays(montag, id, WorkWeekDay.Monday);

            Assert.True(f.IstHistorischeArbeitszeitAktiv(id));
            // Ordered by ValidFrom, the cloned definition (8) comes before the added one (4),
            // which shows both survived the save.
            Assert.Equal(new double[] { 8, 4 }, f.GetPartTimesForOneDay(id, WorkWeekDay.Monday).OrderBy(d => d.ValidFrom).Select(d => d.WorkTime).ToArray());
        }

        [Fact]
        public void TheApprovalChoicesOfTheDependenciesTabAreKept()
        {
            ulong id = Employees.Create("Vogt");
            // As WndMitarbeiter.Speichern takes them from TabBenutzerAbhaengigkeiten.
            AbsenceUser user = Facade.Instance.GetUser(id, true, true, true, true, true);
            user.EntryApprovalCount = 2;
            user.UserDefinedApproval = true;
            // The null password keeps the stored one, so only the edited approval fields change.
            Assert.Equal(id, Facade.Instance.SetUser(user, null));

            AbsenceUser read = Facade.Instance.GetUser(id, true, true, true, true, true);
            Assert.Equal(2, read.EntryApprovalCount);
            Assert.True(read.UserDefinedApproval);
        }
    }
}

