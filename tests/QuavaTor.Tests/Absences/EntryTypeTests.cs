using System;
using System.Linq;
using EvroLor.Utils;
using QuavaTor.Businnes;
using Xunit;

namespace QuavaTor.Tests.Absences
{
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

            // The type is read back through the full type list, as the entry dialog reads it.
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
            // Cancelling the approved entry deletes it, which is the condition for deleting the
            // type.
            Staff.Decide(id, "CANCELATION", ref message);
            Assert.All(Facade.Instance.GetCalendarEntrysOfTyp(type.ID), e => Assert.True(e.IsDeleted));
            Assert.True(Facade.Instance.DeleteCalendarEntryType(type.ID));
            // A deleted type may still be listed, but only when marked IsDeleted.
            Assert.DoesNotContain(Facade.Instance.GetCalendarEntryTypes(), t => t.ID == type.ID && !t.IsDeleted);
        }
    }
}
