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

            CalendarEntryType read = Facade.Instance.GetCalendarEntryTypes().Single(t => t.ID == type.ID);
            Assert.True(read.PlanMode);
            Assert.Equal("PLAN", read.DefaultStatus.ChangeID);
        }
    }
}
