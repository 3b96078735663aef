/*
 * Tests manual overtime entries: hours made and taken add up to a yearly balance, and a full
 * recalculation carries that balance into the next year. BookOvertime saves an entry with CREATE
 * and then APPROVAL, waiting 20 ms between the two saves as Staff.Book does.
 */
using System;
using Evrolor.CommonDatabase;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using Xunit;

namespace QuavaTor.Tests.Absences
{
    [Collection("Database")]
    public class OvertimeTests
    {
        private readonly DatabaseFixture db;

        public OvertimeTests(DatabaseFixture db)
        {
            this.db = db;
        }

        private static ulong BookOvertime(ulong userId, DateTime day, int minutes, bool made)
        {
            CalendarEntry entry = new CalendarEntry
            {
                User = MitarbeiterDB.GetUser(userId),
                UserID = userId,
                EntryStart = day,
                EntryEnd = day,
                OverTime = minutes,
                EntryDayTime = new CalendarEntryDayTime("ALL_DAY", "ALL_DAY")
            };
            entry.ID = CalendarEntryDB.SetManualOverTimeEntry(entry, made, "CREATE");
            Assert.True(entry.ID > 0);
            System.Threading.Thread.Sleep(20);
            // Returns the id from the approval save, which the cancellation in the test is applied
            // to.
            return CalendarEntryDB.SetManualOverTimeEntry(entry, made, "APPROVAL");
        }

        [Fact]
        public void OvertimeMadeAndTakenGiveTheBalanceWhichTheRecalculationCarriesIntoTheNextYear()
        {
            Staff staff = Staff.NewDepartment("Produktion");
            // Both years are given an annual leave before the entries and the recalculation.
            Assert.True(MitarbeiterDB.SetAnnualLeave(staff.EmployeeId, 2036, 30m, true));
            Assert.True(MitarbeiterDB.SetAnnualLeave(staff.EmployeeId, 2037, 30m, true));
            BookOvertime(staff.EmployeeId, new DateTime(2036, 3, 2), 180, true);
            BookOvertime(staff.EmployeeId, new DateTime(2036, 3, 9), 60, false);
            // 180 minutes made, 60 taken, and 240 made but then cancelled.
            ulong cancelled = BookOvertime(staff.EmployeeId, new DateTime(2036, 3, 16), 240, true);
            string message = "";
            Assert.Equal(cancelled, Staff.Decide(cancelled, "CANCELATION", ref message));

            AbsenceUser user = MitarbeiterDB.GetUser(staff.EmployeeId);
            CalendarEntryList overtime = UMUeberstundenDB.GetOvertimeEntriesOfUser(user, new DateTime(2036, 1, 1), new DateTime(2036, 12, 31));
            // The cancelled entry is left out: two entries, and 180 − 60 = 120 minutes.
            Assert.Equal(2, overtime.Count);
            Assert.Equal(120, overtime.TotalOvertimeMinutes);

            BaseDB.AlleEintraegeNeuberechnen();
            // After the recalculation, 2037 starts with the 120 minutes from 2036.
            Assert.Equal(120, MitarbeiterDB.GetOverTimeLeaveOfPrevYearMinutes(user, 2037));
        }
    }
}
