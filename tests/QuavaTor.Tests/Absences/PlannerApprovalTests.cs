/*
 * Tests two planner actions against the shared database. The first has an employee apply for leave
 * and the leader approve it as the planner grid does for a single entry. Before approving, the
 * test checks that the entry belongs to no group or series and collides with none of the user's
 * other entries in its span. After approving, the entry must be completed, with the leader as its
 * last changer. The second test builds weekly series every two weeks, ending by count and by end
 * date and starting on a Monday and on a Sunday, and expects the same three dates 14 days apart
 * each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Evrolor.Common.Core.Serie;
using EvroLor.AbsenceManagement;
using EvroLor.Utils;
using QuavaTor.Businnes;
using Xunit;

namespace QuavaTor.Tests.Absences
{
    [Collection("Database")]
    public class PlannerApprovalTests
    {
        private readonly DatabaseFixture db;

        public PlannerApprovalTests(DatabaseFixture db)
        {
            this.db = db;
        }

        [Fact]
        public void ALeaderApprovesASingleApplicationFromThePlannerGrid()
        {
            Staff staff = Staff.NewDepartment("Planung");
            try
            {
                Staff.LoginAs(staff.EmployeeId);
                ulong id = Staff.Book(staff.EmployeeId, "LEAVESUB_ABSENCE", new DateTime(2031, 3, 3), new DateTime(2031, 3, 7), "APPLICATION");

                // MasterTabUM.ToApproveEntry, logged in as the leader.
                Staff.LoginAs(staff.LeaderId);
                string error = "";
                CalendarEntry entry = Facade.Instance.GetCalendarEntryByID(id);
                // The requested status is set on the entry before the save with change type
                // APPROVAL.
                entry.BeatragtStatus = "APPROVAL";
                Assert.Equal(0, entry.GroupId);
                // A group id of 0 and no serial id mark a single entry, not one of a group or
                // series.
                Assert.False(entry.SerialID > 0);
                // CalendarEntryLocalService.CheckCalenderEntryPrio: the user's entries in the span,
                // less the entry itself and deleted ones; none collides, so the check answers go_on.
                CalendarEntryList inSpan = Facade.Instance.GetCalendarEntriesOfUser(entry.User.ID, entry.EntryStart, entry.EntryEnd, true, true, false);
                Assert.DoesNotContain(inSpan, e => e.ID != entry.ID && !e.IsDeleted && entry.collidesWith(e, true));
                // go_on approves as Prio_Split_Antrag does.
                Thread.Sleep(20);
                Assert.Equal(id, Facade.Instance.SetCalendarEntry(entry, CalendarEntryChangeTypes.APPROVAL, ref error));
                Facade.Instance.GetLastActionInfo();

                CalendarEntry read = Facade.Instance.GetCalendarEntryByID(id);
                Assert.True(read.IsCompleted);
                // The last change entry records the leader who was logged in when approving.
                Assert.Equal(staff.LeaderId, read.ChangeEntries.Last().ChangerUser.ID);
            }
            finally
            {
                Staff.LoginAs(0);
            }
        }

        [Fact]
        public void AWeeklySeriesEveryTwoWeeksSkipsTheWeekBetween()
        {
            // WndSerialEntries.btnOK_Click: every 2 weeks, three times and up to the third date,
            // on Mondays from Monday 6 September 2027 and on Sundays from Sunday 5 September.
            foreach (DateTime start in new[] { new DateTime(2027, 9, 6), new DateTime(2027, 9, 5) })
            foreach (EndDateTypCalculateEnum end in new[] { EndDateTypCalculateEnum.CountRepeats, EndDateTypCalculateEnum.EndDate })
            {
                // Three dates two weeks apart: for Monday 6 September 2027, that is 6 and 20
                // September and 4 October.
                DateTime[] expected = { start, start.AddDays(14), start.AddDays(28) };
                CalendarEntrySeriaDefinition serial = new CalendarEntrySeriaDefinition
                {
                    SerienMuster = SerienMusterEnum.WEEK,
                    EndDateTypCalculate = end,
                    StartDate = start,
                    EndDate = start.AddDays(28),
                    Repeats = 3,
                    NumEveryXWeek = 2,
                    EntryLength = 1,
                    DayList = new List<DayOfWeek> { start.DayOfWeek }
                };
                // CreateSerials fills the Dates of the definition passed by ref.
                Facade.Instance.CreateSerials(ref serial);
                Assert.Equal(expected, serial.Dates.ToArray());
            }
        }
    }
}
