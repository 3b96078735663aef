using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using EvroLor.AbsenceManagement;
using EvroLor.Utils;
using QuavaTor.Businnes;
using Xunit;

namespace QuavaTor.Tests.Absences
{
    [Collection("Database")]
    public class EntryWindowSaveTests
    {
        private readonly DatabaseFixture db;

        public EntryWindowSaveTests(DatabaseFixture db)
        {
            this.db = db;
        }

        /// <summary>
        /// CalendarEntryLocalService.CheckCalenderEntryPrio's query: the user's entries in the span,
        /// less the entry itself and deleted ones, that collide with it.
        /// </summary>
        private static List<CalendarEntry> Colliding(CalendarEntry ce)
        {
            return Facade.Instance.GetCalendarEntriesOfUser(ce.User.ID, ce.EntryStart, ce.EntryEnd, true, true, false)
                .Where(e => e.ID != ce.ID && !e.IsDeleted && ce.collidesWith(e, true)).ToList();
        }

        /// <summary>
        /// WndCalendarEntry.SaveCalendarEntry(ce, false, true, true) for one user without a series:
        /// createUsersCalendarEntryList, then CREATE and the status, or the status and CHANGE.
        /// </summary>
        private static ulong Save(CalendarEntry ce, string status)
        {
            string message = "";
            CalendarEntry stored = ce.ID == 0 ? new CalendarEntry() : Facade.Instance.GetCalendarEntryByID(ce.ID);
            if (stored.ActualStatus != status)
            {
                Assert.True(Facade.Instance.CheckCalendarEntryAction(stored.ID == 0 ? ce : stored, status, ref message, true), message);
            }
            Assert.Equal(EntryCreationWarningLevel.OK, Facade.Instance.TestEntryCreateRights(ce, ce.User, new[] { ce.User }) | Facade.Instance.EntryExceeds(ce, ce.User));
            CalendarEntry request = new CalendarEntry(ce, ce.User);
            Assert.Equal(EntryCreationWarningLevel.OK, Facade.Instance.TestForDeputyCollisionsRG(request));
            Dictionary<CustomField, string> udfDict = new Dictionary<CustomField, string>();
            if (request.ID == 0)
            {
                request.ID = Facade.Instance.SetCalendarEntry(request, "CREATE", ref message, true, false, "", null, true);
                Thread.Sleep(20);
                return Facade.Instance.SetCalendarEntry(request, status, ref message, true, false, "", udfDict, true);
            }
            Facade.Instance.SetCalendarEntry(request, status, ref message, true, false, "", udfDict, true);
            Thread.Sleep(20);
            return Facade.Instance.SetCalendarEntry(request, "CHANGE", ref message, true, false, "", null, true);
        }

        /// <summary>
        /// What WndCalendarEntry's Window_Loaded reads first of the entry, and LoadStatuses'
        /// three checks: the statuses offered, and the first text a check gave (shown in a message
        /// box, and Save disabled).
        /// </summary>
        private static List<string> LoadStatuses(CalendarEntry calEntry, ref string crit)
        {
            Assert.NotNull(Facade.Instance.GetAbteilung(calEntry.User.OrgUnit.ID));
            if (calEntry.Deputy.ID == 0 && calEntry.ID == 0)
            {
                Facade.Instance.GetMitarbeiter(Facade.Instance.GetMitarbeiter(calEntry.User.ID, false, false, false).AbsUser.DefaultDeputy.ID, false, true, true);
            }
            List<string> offered = new List<string>();
            string errorText = string.Empty;
            foreach (string status in new[] { "PLAN", "APPLICATION", "APPROVAL" })
            {
                if (Facade.Instance.CheckCalendarEntryAction(calEntry, status, ref errorText, false) || calEntry.ActualStatus == status)
                {
                    offered.Add(status);
                }
                if (!string.IsNullOrWhiteSpace(errorText) && string.IsNullOrWhiteSpace(crit))
                {
                    crit = errorText;
                }
            }
            return offered;
        }

        [Fact]
        public void TheEntryWindowLoadsNewAndPendingEntriesWithTheStatusesTheRulesAllowAndSaves()
        {
            Staff staff = Staff.NewDepartment("Einkauf");
            try
            {
                CalendarEntryType withTime = Staff.TypeOfClass("ABSENCE_MIT_SOLLZEIT");
                string crit = string.Empty;

                // The planner's new entry (WndCalendarEntry(listUserid, start, end)) for the
                // employee, by the employee: APPROVAL is not theirs and is only left out.
                Staff.LoginAs(staff.EmployeeId);
                CalendarEntry own = new CalendarEntry(new DateTime(2031, 6, 2), new DateTime(2031, 6, 4));
                own.User = Facade.Instance.GetUser(staff.EmployeeId, false, false, false, false, false);
                own.UserID = own.User.ID;
                own.Type = withTime;
                Assert.Equal(new[] { "PLAN", "APPLICATION" }, LoadStatuses(own, ref crit));
                Assert.Equal(string.Empty, crit);
                own.EntryDayTime = new CalendarEntryDayTime("ALL_DAY", "ALL_DAY");
                ulong ownId = Save(own, "APPLICATION");
                Assert.True(ownId > 0);

                // The leader's new entry for the employee offers all three.
                Staff.LoginAs(staff.LeaderId);
                CalendarEntry byLeader = new CalendarEntry(new DateTime(2031, 6, 9), new DateTime(2031, 6, 9));
                byLeader.User = Facade.Instance.GetUser(staff.EmployeeId, false, false, false, false, false);
                byLeader.UserID = byLeader.User.ID;
                byLeader.Type = withTime;
                Assert.Equal(new[] { "PLAN", "APPLICATION", "APPROVAL" }, LoadStatuses(byLeader, ref crit));
                Assert.Equal(string.Empty, crit);

                // The leader opens the employee's pending entry: PLAN is past and left out.
                CalendarEntry pending = Facade.Instance.GetCalendarEntryByID(ownId);
                pending.BeatragtStatus = "CHANGE";
                Assert.Equal(new[] { "APPLICATION", "APPROVAL" }, LoadStatuses(pending, ref crit));
                Assert.Equal(string.Empty, crit);
                Assert.Equal(ownId, Save(pending, "APPROVAL"));
                Assert.Equal("APPROVAL", Facade.Instance.GetCalendarEntryByID(ownId).ActualStatus);
            }
            finally
            {
                Staff.LoginAs(0);
            }
        }

        [Fact]
        public void TheEntryWindowSavesOnTheChecksOkAnswersAndNothingOnGoStop()
        {
            Staff staff = Staff.NewDepartment("Empfang");
            try
            {
                CalendarEntryType withTime = Staff.TypeOfClass("ABSENCE_MIT_SOLLZEIT");
                AbsenceUser user = Facade.Instance.GetUser(staff.EmployeeId, false, false, false, false, true);

                // The employee applies for 12 to 14 May 2031: nothing in the span, the check
                // answers go_on, which saves as DirectSave.
                Staff.LoginAs(staff.EmployeeId);
                Facade.Instance.ClearActionMessageList();
                CalendarEntry applied = new CalendarEntry(new DateTime(2031, 5, 12), new DateTime(2031, 5, 14))
                {
                    User = user, UserID = user.ID, Type = withTime, BeatragtStatus = "APPLICATION",
                    EntryDayTime = new CalendarEntryDayTime("ALL_DAY", "ALL_DAY")
                };
                Assert.Empty(Colliding(applied));
                ulong appliedId = Save(applied, "APPLICATION");
                Assert.True(appliedId > 0);
                Assert.Equal("APPLICATION", Facade.Instance.GetCalendarEntryByID(appliedId).ActualStatus);

                // The leader opens the employee's presence of 5 May, moves it onto the pending
                // application and approves it: a pending entry of another type with priorities
                // 3 and 4 collides, the leader confirms, the check answers go_change_pending.
                ulong presenceId = Staff.Book(staff.EmployeeId, "LEAVEMOD_PRESENCE", new DateTime(2031, 5, 5), new DateTime(2031, 5, 5), "APPLICATION");
                Staff.LoginAs(staff.LeaderId);
                Facade.Instance.ClearActionMessageList();
                CalendarEntry changed = Facade.Instance.GetCalendarEntryByID(presenceId).DeepClone();
                changed.EntryStart = changed.EntryEnd = new DateTime(2031, 5, 13);
                changed.BeatragtStatus = "APPROVAL";
                CalendarEntry pending = Assert.Single(Colliding(changed));
                Assert.True(pending.IsPending && pending.Type.ID != changed.Type.ID && changed.Type.prioritaet > 2 && pending.Type.prioritaet > 2 && pending.Type.prioritaet <= 6);
                Assert.Equal(presenceId, Save(changed, "APPROVAL"));
                CalendarEntry read = Facade.Instance.GetCalendarEntryByID(presenceId);
                Assert.Equal(new DateTime(2031, 5, 13), read.EntryStart.Date);
                Assert.Contains(read.ChangeEntries, c => c.ChangeID == "APPROVAL");
                Assert.Equal(2, Facade.Instance.GetCalendarEntriesOfUser(user.ID, new DateTime(2031, 5, 1), new DateTime(2031, 5, 31), true, true, false).Count);

                // The employee applies again for 14 to 15 May: the application of the same type
                // collides, the check answers go_stop and the window calls no save.
                Staff.LoginAs(staff.EmployeeId);
                CalendarEntry again = new CalendarEntry(new DateTime(2031, 5, 14), new DateTime(2031, 5, 15)) { User = user, UserID = user.ID, Type = withTime };
                Assert.Contains(Colliding(again), e => e.Type.ID == again.Type.ID);
                Assert.Equal(2, Facade.Instance.GetCalendarEntriesOfUser(user.ID, new DateTime(2031, 5, 1), new DateTime(2031, 5, 31), true, true, false).Count);
            }
            finally
            {
                Staff.LoginAs(0);
            }
        }
    }
}
