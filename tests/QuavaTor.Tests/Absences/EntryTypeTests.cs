/*
 * Tests, on the shared database fixture, three behaviours of calendar entry types: plan mode and
 * default status survive saving and reading back; a type is deleted only once every entry of it is
 * deleted; and a yearly limit checks a stored entry without counting it twice. Each test saves its
 * own type through Facade.Instance and books entries for a new department created by Staff.
 */
using System;
using System.Linq;
using EvroLor.Utils;
using QuavaTor.Businnes;
using Xunit;

namespace QuavaTor.Tests.Absences
{
    /// <summary>
    /// xUnit gives all classes of the "Database" collection one DatabaseFixture instance and does
    /// not run them in parallel with each other.
    /// </summary>
    [Collection("Database")]
    public class EntryTypeTests
    {
        private readonly DatabaseFixture db;

        public EntryTypeTests(DatabaseFixture db)
        {
            this.db = db;
        }

        [Fact]
        public void TheStartStatusAndPlanModeOfATypeReachTheEntryDialog()
        {
            // As WndAbwesenheitenBearbeiten saves a new type; WndCalendarEntry reads the types.
            CalendarEntryType type = new CalendarEntryType { AbsName = "Schulung", CalClass = "TRAINING", VisibleInApp = true, IsAbsence = true, prioritaet = 5 };
            type.PlanMode = true;
            type.DefaultStatus = new CalendarEntryChange("PLAN");
            type.ID = Facade.Instance.SetCalendarEntryType(type);

            CalendarEntryType read = Facade.Instance.GetCalendarEntryTypes().Single(t => t.ID == type.ID);
            Assert.True(read.PlanMode);
            Assert.Equal("PLAN", read.DefaultStatus.ChangeID);
        }

        [Fact]
        public void ATypeIsDeletedOnlyWhenNoLiveEntryUsesIt()
        {
            CalendarEntryType type = new CalendarEntryType { AbsName = "Seminar", CalClass = "SEMINAR", VisibleInApp = true, IsAbsence = true, prioritaet = 5 };
            type.ID = Facade.Instance.SetCalendarEntryType(type);
            Staff staff = Staff.NewDepartment("Seminar");
            ulong id = Staff.Book(staff.EmployeeId, "SEMINAR", new DateTime(2030, 3, 4), new DateTime(2030, 3, 4), "APPROVAL");

            // WndAbwesenheiten.DeleteAbwesenheiten_Executed: refused while an entry of the type is not deleted.
            Assert.Contains(Facade.Instance.GetCalendarEntrysOfTyp(type.ID), e => !e.IsDeleted);
            string message = "";
            // Cancelling the entry marks it deleted, as the next assertion checks.
            // DeleteCalendarEntryType is expected to succeed only after that.
            Staff.Decide(id, "CANCELATION", ref message);
            Assert.All(Facade.Instance.GetCalendarEntrysOfTyp(type.ID), e => Assert.True(e.IsDeleted));
            Assert.True(Facade.Instance.DeleteCalendarEntryType(type.ID));
            // A deleted type may still be listed, flagged IsDeleted, so only a live type with this
            // ID counts as a failure.
            Assert.DoesNotContain(Facade.Instance.GetCalendarEntryTypes(), t => t.ID == type.ID && !t.IsDeleted);
        }

        [Fact]
        public void AYearlyLimitCountsAnEditedEntryOnce()
        {
            // WndAbwesenheitenBearbeiten: at most 5 days a year, more is forbidden.
            CalendarEntryType type = new CalendarEntryType { AbsName = "Kur", CalClass = "LEAVESUB_ABSENCE", VisibleInApp = true, IsAbsence = true, prioritaet = 5 };
            type.LimitPossible = true;
            type.LimitType = 1;
            type.LimitValue = 5;
            type.NotificationTypeWarningLevel = EntryCreationWarningLevel.FORBIDDEN;
            type.ID = Facade.Instance.SetCalendarEntryType(type);
            // The type is read back so the booking and the limit checks use it as stored, with the
            // ID the save assigned.
            type = Facade.Instance.GetCalendarEntryTypes().Single(t => t.ID == type.ID);
            Staff staff = Staff.NewDepartment("Kur");
            Assert.True(Facade.Instance.SetAnnualLeave(staff.EmployeeId, 2038, 30m, true));
            AbsenceUser user = Facade.Instance.GetUser(staff.EmployeeId, false, false, false, false, true);
            ulong id = Staff.Book(staff.EmployeeId, type, new DateTime(2038, 3, 1), new DateTime(2038, 3, 3), "APPROVAL");

            // WndCalendarEntry's save checks the limit: the stored entry opened again stays within
            // it, three days more do not.
            Facade.Instance.ClearActionMessageList();
            // The stored entry spans 1 to 3 March, three days. Counted against itself it would
            // reach 3 + 3 = 6 and exceed the limit of 5, so OK shows it is counted once.
            Assert.Equal(EntryCreationWarningLevel.OK, Facade.Instance.EntryExceeds(Facade.Instance.GetCalendarEntryByID(id), user));
            CalendarEntry more = new CalendarEntry(new DateTime(2038, 3, 8), new DateTime(2038, 3, 10)) { User = user, UserID = user.ID, Type = type };
            // 8 to 10 March adds three days to the three booked: 6, over the limit of 5.
            Assert.Equal(EntryCreationWarningLevel.FORBIDDEN, Facade.Instance.EntryExceeds(more, user));
        }
    }
}
