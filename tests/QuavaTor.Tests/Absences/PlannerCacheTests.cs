using System;
using System.Threading;
using Evrolor.Common;
using EvroLor.Utils;
using QuavaTor.Businnes;
using Xunit;

namespace QuavaTor.Tests.Absences
{
    [Collection("Database")]
    public class PlannerCacheTests
    {
        private readonly DatabaseFixture db;

        public PlannerCacheTests(DatabaseFixture db)
        {
            this.db = db;
        }

        /// <summary>
        /// The planner's light entries (MasterTabUM.AddToCache, DataGridPanel's redraw after a save):
        /// a month once marked loaded is not read again, so it must hold all its entries.
        /// </summary>
        [Fact]
        public void ThePlannerShowsEveryEntryOfTheMonthsItHasLoaded()
        {
            Staff staff = Staff.NewDepartment("Planung");
            Staff.LoginAs(0);
            Facade.Instance.FillGlobalCache();
            CalendarEntryType type = Staff.TypeOfClass("ABSENCE_MIT_SOLLZEIT");
            // Under Mono the type's light copy can't be read (its colours are WPF's), so the type
            // cache gets it as its constructor makes it.
            GlobalCache.Instance.globalCalendarEntryTypeLightCache.Add(new CalendarEntryTypeLight(type));
            AbsenceUser user = Facade.Instance.GetMitarbeiter(staff.EmployeeId, false, false, false).AbsUser;
            ulong early = Staff.Book(staff.EmployeeId, type, new DateTime(2037, 6, 3), new DateTime(2037, 6, 4), "APPROVAL");

            // The first view shows part of June, a later one all of it.
            Facade.Instance.GetCalendarEntrieLightFromUser(user.ID, new DateTime(2037, 6, 15), new DateTime(2037, 6, 20));
            Assert.Contains(Facade.Instance.GetCalendarEntrieLightFromUser(user.ID, new DateTime(2037, 6, 1), new DateTime(2037, 6, 30)), e => e.Id == early);

            // With September shown, an entry from 20 August to 4 September is saved.
            Facade.Instance.GetCalendarEntrieLightFromUser(user.ID, new DateTime(2037, 9, 1), new DateTime(2037, 9, 30));
            CalendarEntry across = new CalendarEntry(new DateTime(2037, 8, 20), new DateTime(2037, 9, 4))
            {
                User = user, UserID = user.ID, Type = type, EntryDayTime = new CalendarEntryDayTime("ALL_DAY", "ALL_DAY")
            };
            string message = "";
            across.ID = Facade.Instance.SetCalendarEntry(across, "CREATE", ref message, true, false, "", null, true);
            Thread.Sleep(20);
            Facade.Instance.SetCalendarEntry(across, "APPROVAL", ref message, true, false, "", null, true);
            Assert.Contains(Facade.Instance.GetCalendarEntrieLightFromUser(user.ID, new DateTime(2037, 9, 1), new DateTime(2037, 9, 30)), e => e.Id == across.ID);

            // An id the database does not hold gives no entry, and the cache stays searchable.
            Assert.Null(Facade.Instance.GetCalendarEntryLight(999999901));
            Assert.Null(Facade.Instance.GetCalendarEntryLight(999999902, false));
        }
    }
}
