/*
 * Checks the vacation-year account kept per employee against the database: carried leave into a
 * new year, expiry of carried leave, carried leave set by hand, the text-file and table backups of
 * annual leave, the vacation account window's save and the pro rata entitlement. Each database
 * test makes its own department through Staff, so its employee starts with no years or entries.
 * Bookings go through Staff.Book as the department leader, and login is set back to user 0 in a
 * finally block. The results are read back through Account, always as of a chosen calculation
 * date.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using EvroLor.AbsenceManagement;
using EvroLor.Utils;
using Evrolor.CommonDatabase;
using QuavaTor.Businnes;
using Xunit;

namespace QuavaTor.Tests.Absences
{
    [Collection("Database")]
    public class VacationYearTests
    {
        /// <summary>
        /// The leave class that every booking in these tests uses, so each booked weekday counts
        /// against the vacation account.
        /// </summary>
        private const string Leave = "LEAVESUB_ABSENCE";

        private readonly DatabaseFixture db;

        public VacationYearTests(DatabaseFixture db)
        {
            this.db = db;
        }

        /// <summary>
        /// Reads the account as of calcDate, so one year can be inspected before and after a date
        /// such as the carried-leave expiry.
        /// </summary>
        private static VacationYearStatistics Account(ulong userId, int year, DateTime calcDate)
        {
            return MitarbeiterDB.GetVacationYearStatisticsForUserWithID(userId, year, calcDate);
        }

        [Fact]
        public void ANewVacationYearGetsTheLeaveLeftAsCarriedLeave()
        {
            Staff staff = Staff.NewDepartment("Buchhaltung");
            // Year 0 carries the 28 days that the test later expects as the 2032 annual leave,
            // while 2031 gets 30 days of its own.
            Assert.True(MitarbeiterDB.SetAnnualLeave(staff.EmployeeId, 0, 28m, true));
            Assert.True(MitarbeiterDB.SetAnnualLeave(staff.EmployeeId, 2031, 30m, true));
            try
            {
                Staff.LoginAs(staff.LeaderId);
                // 4 to 8 August 2031 runs Monday to Friday, so five leave days are used out of 30
                // and 25 remain.
                Staff.Book(staff.EmployeeId, Leave, new DateTime(2031, 8, 4), new DateTime(2031, 8, 8), "APPROVAL");
            }
            finally
            {
                Staff.LoginAs(0);
            }

            bool isCancel = false;
            // Makes the 2032 year exist for the employee. Its carried leave comes from what 2031
            // left: 30 − 5 = 25, giving an entitlement of 28 + 25 = 53.
            MitarbeiterDB.EnsureVacationYearForUser(MitarbeiterDB.GetUser(staff.EmployeeId), 2032, ref isCancel);

            Assert.Equal(new[] { 2031, 2032 }, MitarbeiterDB.GetUsersYearsList(MitarbeiterDB.GetUser(staff.EmployeeId)).ToArray());
            VacationYearStatistics account = Account(staff.EmployeeId, 2032, AbsenceManagementUtil.EndOfYear(2032));
            Assert.Equal(28m, account.AnnualLeave);
            Assert.Equal(25m, account.CarriedLeave);
            Assert.Equal(53m, account.LeaveEntitlement);
        }

        [Fact]
        public void CarriedLeaveNotTakenByItsExpiryDateIsLost()
        {
            Staff staff = Staff.NewDepartment("Einkauf2");
            Assert.True(MitarbeiterDB.SetAnnualLeave(staff.EmployeeId, 2033, 30m, true));
            // Ten days are carried into 2033, and they expire on 31 March.
            MitarbeiterDB.SetRemainingLeaveOfPrevYear(MitarbeiterDB.GetUser(staff.EmployeeId), 2033, 10m, true);
            Assert.True(MitarbeiterDB.SetAnnualLeaveExpiration(staff.EmployeeId, 2033, new DateTime(2033, 3, 31)));
            try
            {
                Staff.LoginAs(staff.LeaderId);
                // Four days before the expiry date use up carried leave.
                Staff.Book(staff.EmployeeId, Leave, new DateTime(2033, 2, 1), new DateTime(2033, 2, 4), "APPROVAL");
            }
            finally
            {
                Staff.LoginAs(0);
            }

            // 1 to 4 February 2033 is Tuesday to Friday, four days. Before the expiry the account
            // holds 30 + 10 − 4 = 36.
            VacationYearStatistics before = Account(staff.EmployeeId, 2033, new DateTime(2033, 3, 1));
            Assert.Equal(36m, before.LeaveRemainingOnDueDate);
            // After the expiry the six carried days not taken (10 − 4) are lost, so 30 remain.
            VacationYearStatistics after = Account(staff.EmployeeId, 2033, AbsenceManagementUtil.EndOfYear(2033));
            Assert.Equal(6m, after.ExpiredLeave);
            Assert.Equal(30m, after.LeaveRemaining);
            Assert.True(MitarbeiterDB.IsManualVacationExpiryDate(staff.EmployeeId, 2033));
        }

        [Fact]
        public void CarriedLeaveSetByHandIsNotRecalculated()
        {
            Staff staff = Staff.NewDepartment("Revision");
            Assert.True(MitarbeiterDB.SetAnnualLeave(staff.EmployeeId, 2034, 20m, true));
            Assert.True(MitarbeiterDB.SetAnnualLeave(staff.EmployeeId, 2035, 20m, true));
            // Three days carried into 2035 are set by hand, although 2034's full 20 days went
            // unused.
            MitarbeiterDB.SetRemainingLeaveOfPrevYear(MitarbeiterDB.GetUser(staff.EmployeeId), 2035, 3m, true);

            // A recalculation for this one user keeps the hand-set 3.
            MitarbeiterDB.UpdateCarriedLeaveForUser(MitarbeiterDB.GetUser(staff.EmployeeId), 2034);
            Assert.Equal(3m, Account(staff.EmployeeId, 2035, AbsenceManagementUtil.EndOfYear(2035)).CarriedLeave);

            // A recalculation over all users with true replaces it with the 20 left over from 2034
            // and clears the hand-set mark.
            MitarbeiterDB.RecalculateAllCarriedLeave(2035, true);
            Assert.Equal(20m, Account(staff.EmployeeId, 2035, AbsenceManagementUtil.EndOfYear(2035)).CarriedLeave);
            Assert.False(MitarbeiterDB.IstUebertragswertDesVorjahresManuelModifiziert(staff.EmployeeId, 2035));
        }

        [Fact]
        public void TheAnnualLeaveWrittenToTheTextFileIsSetBackFromIt()
        {
            // MainWindow.Window_PreviewKeyDown: Shift+F8 writes the annual leave of every employee
            // and year to a text file (CopyJahresUrlaubDatenToTxt), Shift+F9 sets it back from
            // there and deletes the file (RestoreyJahresUrlaubDatenFromTxt).
            Staff staff = Staff.NewDepartment("Sicherung");
            Assert.True(MitarbeiterDB.SetAnnualLeave(staff.EmployeeId, 2036, 27m, true));
            Facade.Instance.FillGlobalCache();
            // The file that CopyJahresUrlaubDatenToTxt writes and RestoreyJahresUrlaubDatenFromTxt
            // reads, under the user's application-data folder.
            string datei = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "QuavaTor", "UrlaubsDaten.txt");

            Facade.Instance.CopyJahresUrlaubDatenToTxt();
            // Each line holds the user id, the year and the annual leave, separated by semicolons.
            Assert.Contains(staff.EmployeeId + ";2036;27", File.ReadAllText(datei));
            // The value is changed to 5 so that the restore has something visible to undo.
            Assert.True(MitarbeiterDB.SetAnnualLeave(staff.EmployeeId, 2036, 5m, true));
            Facade.Instance.RestoreyJahresUrlaubDatenFromTxt();

            Assert.Equal(27m, Account(staff.EmployeeId, 2036, AbsenceManagementUtil.EndOfYear(2036)).AnnualLeave);
            Assert.False(File.Exists(datei));
        }

        [Fact]
        public void TheVacationAccountWindowSavesCarriedLeaveExpiryAndExtraLeave()
        {
            Staff staff = Staff.NewDepartment("Lohnbuero");
            ulong id = staff.EmployeeId;
            Assert.True(Facade.Instance.SetAnnualLeave(id, 2039, 30m, true));
            Assert.True(Facade.Instance.SetAnnualLeave(id, 2040, 30m, true));

            // WndMitarbeiterInformationen: loaded, then btnSpeichern_Click with a carried leave of
            // its own, an expiry date and extra leave.
            Facade.Instance.EnsureVacationYearForUser(id, 2039);
            // The statistics object is loaded as the window loads it. Both CarriedLeave and its
            // cache are set, and the modified flag marks the value as set by hand.
            VacationYearStatistics stats = Facade.Instance.GetVacationYearStatisticsForUserWithIDAddMissing(id, 2039);
            stats.CarriedLeave = 4m;
            stats.CarriedLeaveCache = 4m;
            stats.CarriedLeaveIsModified = true;
            stats.Zusatzurlaub = 2m;
            Facade.Instance.SaveVacationYearStatistics(stats, true);
            Assert.True(Facade.Instance.SetAnnualLeaveExpiration(id, 2040, new DateTime(2040, 3, 31)));
            // With the expiry date set on 2040, 2040's carried leave is worked out again from
            // 2039.
            Facade.Instance.UpdateCarriedLeaveForUser(id, 2040);
            Assert.True(Facade.Instance.SetZusatzurlaub(id, 2039, 2m));

            VacationYearStatistics read = Account(id, 2039, AbsenceManagementUtil.EndOfYear(2039));
            Assert.Equal(4m, read.CarriedLeave);
            Assert.Equal(2m, read.Zusatzurlaub);
            // 2039 leaves 30 + 4 + 2 = 36 unused, and that figure is what 2040 carries.
            Assert.Equal(36m, read.LeaveRemaining);
            Assert.Equal(36m, Account(id, 2040, AbsenceManagementUtil.EndOfYear(2040)).CarriedLeave);
            Assert.True(MitarbeiterDB.IsManualVacationExpiryDate(id, 2040));
        }

        [Fact]
        public void TheAnnualLeaveBackupIsTakenAndRestoredWithARowNotSetByHand()
        {
            // The test runs on a database of its own, so the backup list holds only the one backup
            // made here.
            db.OnFreshDatabase("QuavaTorUrlaubSicherung", conn =>
            {
                // A stored year whose manuallySet column is NULL.
                Staff staff = Staff.NewDepartment("Sicherung2");
                // Written with false for the hand-set flag; the UPDATE below then sets the column
                // to NULL.
                Assert.True(MitarbeiterDB.SetAnnualLeave(staff.EmployeeId, 2037, 26m, false));
                using (SqlConnection sql = new SqlConnection(conn))
                using (SqlCommand cmd = new SqlCommand("UPDATE VacationLimit SET manuallySet = NULL WHERE userId = @USER_ID", sql))
                {
                    // The unsigned id is cast to long to fit the BigInt parameter.
                    cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)staff.EmployeeId;
                    sql.Open();
                    cmd.ExecuteNonQuery();
                }

                // WndGlobaleEinstellungenPP: CreateBackup, then btnBackupSave_Click on that backup.
                Assert.True(Facade.Instance.CreateAnnualLeaveBackup("Sicherung"));
                // Single() relies on the fresh database holding no other backup.
                int backupId = Facade.Instance.GetAllAnnualLeaveBackupItems().Single().backupId;
                // The value is overwritten so that the restore must bring back 26.
                Assert.True(MitarbeiterDB.SetAnnualLeave(staff.EmployeeId, 2037, 5m, true));
                Assert.True(Facade.Instance.AnnualLeaveRestorFromBackup(backupId));

                Assert.Equal(26m, Account(staff.EmployeeId, 2037, AbsenceManagementUtil.EndOfYear(2037)).AnnualLeave);
            });
        }

        /// <summary>
        /// A pure calculation with an empty work-day list and no user or login, so no database
        /// state is needed.
        /// </summary>
        [Fact]
        public void AnEntryInTheYearGivesProRataLeaveWhenAsked()
        {
            // Entry on 1 March 2031: nine full months to the year's end, six or more give the
            // whole leave unless pro rata is asked for (9 * 30 / 12 = 22.5, rounded up).
            DateTime entry = new DateTime(2031, 3, 1);
            // The trailing true is left out here, so the full 30 days are expected.
            Assert.Equal(30m, Facade.Instance.ErmittleUrlaubsanspruchNachAenderung(2031, new WorkDayList(), 30m, entry, DateTime.MinValue, entry, DateTime.MinValue));
            Assert.Equal(23m, Facade.Instance.ErmittleUrlaubsanspruchNachAenderung(2031, new WorkDayList(), 30m, entry, DateTime.MinValue, entry, DateTime.MinValue, true));
        }
    }
}
