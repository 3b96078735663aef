/*
 * Tests the vacation-year rules against the database. A year lock set with SetYearLock makes
 * SaveVacationYearStatistics throw and leaves the stored carried leave as it was. A replay of the
 * new-year creation loop creates next year's vacation year with the fixed entitlement each
 * employee saved. The first test unlocks the year in a finally block. The second runs on a
 * database of its own, so the years it creates for every visible employee stay out of the shared
 * database.
 */
using System;
using System.Linq;
using Evrolor.Common;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using EvroLor.AbsenceManagement;
using EvroLor.UserManagement;
using EvroLor.Utils;
using QuavaTor.Businnes;
using Xunit;

namespace QuavaTor.Tests.Absences
{
    /// <summary>
    /// The vacation year: the vacation-account window's save into a locked year, and the new-year
    /// check for an employee saved by the employee window (no retirement date).
    /// </summary>
    [Collection("Database")]
    public class VacationYearLockTests
    {
        /// <summary>
        /// The collection fixture that xUnit injects; only the second test uses it, to get a
        /// database of its own.
        /// </summary>
        private readonly DatabaseFixture db;

        public VacationYearLockTests(DatabaseFixture db)
        {
            this.db = db;
        }

        [Fact]
        public void TheVacationAccountWindowsSaveIntoALockedYearIsRefused()
        {
            ulong id = QuavaTor.Tests.UserManagement.Employees.Create("Sperrjahr", "pw");
            Facade.Instance.FillGlobalCache();
            // The annual leave is written while the year is still open, and both setup calls must
            // succeed before the save under test.
            Assert.True(Facade.Instance.SetAnnualLeave(id, 2046, 30m, true));
            Assert.True(Facade.Instance.SetYearLock(2046, true));
            try
            {
                // WndMitarbeiterInformationen: loaded, then btnSpeichern_Click with a carried leave
                // of its own; the handler shows its message for these texts only.
                Facade.Instance.EnsureVacationYearForUser(id, 2046);
                // The AddMissing read follows EnsureVacationYearForUser, so there is a row to
                // modify.
                VacationYearStatistics stats = Facade.Instance.GetVacationYearStatisticsForUserWithIDAddMissing(id, 2046);
                // The value, its cached copy and the modified flag are set together, which is the
                // state the window's edit leaves behind.
                stats.CarriedLeave = 7m;
                stats.CarriedLeaveCache = 7m;
                stats.CarriedLeaveIsModified = true;
                // ThrowsAny accepts any exception type, because only the message is checked below.
                Exception ex = Assert.ThrowsAny<Exception>(() => Facade.Instance.SaveVacationYearStatistics(stats, true));
                // The message must equal one of the three texts, which covers the English and
                // German forms of the lock message.
                Assert.Contains(ex.Message, new[] { "Year is locked!", "Jahr gesperrt!", "Jahr ist gesperrt!" });

                // Read back through the database layer at the year's end rather than from the
                // modified object, so the check sees what was stored.
                VacationYearStatistics read = MitarbeiterDB.GetVacationYearStatisticsForUserWithID(id, 2046, AbsenceManagementUtil.EndOfYear(2046));
                // Nothing of the refused save was stored: the carried leave is still zero and is
                // not marked modified.
                Assert.Equal(0m, read.CarriedLeave);
                Assert.False(read.CarriedLeaveIsModified);
            }
            finally
            {
                // Unlocks even when an assertion fails, so other tests of the collection can still
                // write to that year.
                Facade.Instance.SetYearLock(2046, false);
            }
        }

        [Fact]
        public void TheNewYearCheckAfterTheEmployeeWindowCreatesTheYearWithTheLeaveTheVacationTabSaved()
        {
            // Next year does not exist yet for the new employees, so the creation loop below has
            // work to do.
            int jahr = DateTime.Today.Year + 1;
            db.OnFreshDatabase("QuavaTorNeujahr", conn =>
            {
                // Two employees saved by the employee window (no leaving date).
                Staff staff = Staff.NewDepartment("Neujahr");
                // Refilled after the department is created, so the cache holds the two new
                // employees.
                Facade.Instance.FillGlobalCache();
                ulong[] ids = { staff.EmployeeId, staff.LeaderId };
                // Parallel to ids: 27 days for the employee and 24.5 for the leader, so a mix-up
                // between the two would show.
                decimal[] urlaub = { 27m, 24.5m };
                for (int i = 0; i < ids.Length; i++)
                {
                    // WndMitarbeiter(id, false): LoadUser; the information tab reads the default
                    // holiday list; Speichern, with the vacation tab's fixed entitlement changed
                    // (SaveUrlaubsDaten).
                    AbsenceUser user = Facade.Instance.GetUser(ids[i], true, true, true, true, true);
                    Facade.Instance.GetMitarbeiter(ids[i], true);
                    // The information tab expects the default holiday list parameter to be 0 here;
                    // int.Parse would throw if it were empty.
                    Assert.Equal(0, int.Parse(Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.DefaultHolidayDateList), true)));
                    Assert.NotEqual(0UL, Facade.Instance.SetUser(user, null));
                    // The entitlement is stored as text in the current culture's number format,
                    // for example 24.5 as "24,5" under a German culture.
                    Facade.Instance.SetUserSettings(ids[i], UserSettingsEnum.VactionLeave.ToString(), urlaub[i].ToString());
                    // The per-day and per-hour variants are cleared, so the fixed entitlement is
                    // the value the year is created from.
                    Facade.Instance.SetUserSettings(ids[i], UserSettingsEnum.VactionLeaveAnzahlTag.ToString(), "");
                    Facade.Instance.SetUserSettings(ids[i], UserSettingsEnum.VactionLeaveAnzahlStd.ToString(), "");
                }

                // Support window: NeueJahrPruefen(jahr, needStart: true), its backup, then WndProgress
                // NeuesJahrErstellen.
                int alteJahr;
                // A missing or non-numeric parameter counts as 0, which below also stores each
                // employee's calculated leave under year 0.
                if (!int.TryParse(Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.GS_ErstellungNeuesJahr.Description(), true), out alteJahr))
                {
                    alteJahr = 0;
                }
                // The backup is made before any leave is written.
                Assert.True(Facade.Instance.CreateAnnualLeaveBackup("Backup vor der Erstellung des neuen Jahres (" + jahr + ")"));
                // Only employees visible in the application take part.
                foreach (Mitarbeiter ma in Facade.Instance.GetAllMitarbeiters().FindAll(m => m.AbsUser.AppVisible))
                {
                    if (alteJahr == 0)
                    {
                        Facade.Instance.SetAnnualLeave(ma.ID, 0, Facade.Instance.GetCalculatedAnnualLeave(ma.ID, jahr), false);
                    }
                    // Skips those who join after the target year or leave before it; the two new
                    // employees have neither date, so neither is skipped.
                    if ((ma.EntryDate.HasValue && ma.EntryDate.Value.Year > jahr) || (ma.RetirementDate.HasValue && ma.RetirementDate.Value.Year < jahr))
                    {
                        continue;
                    }
                    // Only missing years are created, so a second run of the loop writes nothing
                    // for employees who already have the year.
                    if (!Facade.Instance.IsYearExist(ma.ID, jahr))
                    {
                        Facade.Instance.SetAnnualLeave(ma.ID, jahr, Facade.Instance.GetCalculatedAnnualLeave(ma.ID, jahr), false);
                        // The carried leave is updated only after the year exists, because it is
                        // written into that year.
                        Facade.Instance.UpdateCarriedLeaveForUser(ma.ID, jahr);
                    }
                }

                for (int i = 0; i < ids.Length; i++)
                {
                    Assert.True(Facade.Instance.IsYearExist(ids[i], jahr));
                    // The created year's annual leave must equal the entitlement saved as a user
                    // setting: 27 and 24.5.
                    Assert.Equal(urlaub[i], MitarbeiterDB.GetVacationYearStatisticsForUserWithID(ids[i], jahr, AbsenceManagementUtil.EndOfYear(jahr)).AnnualLeave);
                }
            });
        }
    }
}
