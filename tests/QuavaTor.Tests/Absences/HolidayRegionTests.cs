using System;
using System.Linq;
using Evrolor.Common;
using EvroLor.CommonDatabase;
using EvroLor.UserManagement;
using EvroLor.Utils;
using QuavaTor.Businnes;
using Xunit;

namespace QuavaTor.Tests.Absences
{
    /// <summary>
    /// Holiday lists as the holiday window saves them, the default list of the global settings and
    /// the list the employee window chooses, read by the calls that use an employee's holidays.
    /// </summary>
    [Collection("Database")]
    public class HolidayRegionTests
    {
        private readonly DatabaseFixture db;

        public HolidayRegionTests(DatabaseFixture db)
        {
            this.db = db;
        }

        /// <summary>
        /// WndFeiertage: NewRegion_Executed below the selected node, NewHoliday in it, then SaveAll
        /// (RecursiveSearchAll → SaveDatelist: the list, then its changed holidays).
        /// </summary>
        private static DatelistVM SaveList(DatelistVM parent, string name, string holiday, DateTime date)
        {
            DatelistVM list = new DatelistVM(0, name, DateListType.Region) { ParentVM = parent, isSomethingChanged = true };
            list.DatesVM.Add(new CalendarDateVM { Name = holiday, DateValue = date, isSomethingChanged = true });
            parent.ChildrenVM.Add(list);
            list.DateListID = Facade.Instance.SetRegionDateList(list);
            foreach (CalendarDateVM dtVM in list.DatesVM)
            {
                dtVM.ID = Facade.Instance.SetRegionHoliday(dtVM, list.DateListID);
            }
            return list;
        }

        [Fact]
        public void ACountryAndARegionHolidayReachAnEmployeeOfTheRegion()
        {
            ulong id = QuavaTor.Tests.UserManagement.Employees.Create("Kuestenkraft", "pw");
            DateTime tagDesLandes = new DateTime(2043, 5, 12);
            DateTime hafenfest = new DateTime(2043, 8, 21);
            // The grid has shown the employee's days before (no holidays yet).
            Assert.Empty(Facade.Instance.GetHolidaysOfUser(id, tagDesLandes));

            DatelistVM root = Facade.Instance.GetHolidaysDateListVM();
            DatelistVM nordland = SaveList(root, "Nordland", "Tag des Landes", tagDesLandes);
            DatelistVM kreis = SaveList(nordland, "Küstenkreis", "Hafenfest", hafenfest);
            // MainWindow after WndFeiertage: GridReloadDispatcher FeiertageChanged.
            GlobalCache.Instance.FeiertageDerBenutzer.Clear();
            GlobalCache.Instance.HolidaysCache = null;

            DatelistVM read = Facade.Instance.GetHolidaysDateListVM().ChildrenVM.Single(l => l.DateListID == nordland.DateListID);
            Assert.Equal(kreis.DateListID, read.ChildrenVM.Single().DateListID);

            // WndMitarbeiter: the region chosen in the information tab's list, saved.
            Datelist chosen = Facade.Instance.GetHolidays().Single(l => l.DateListID == kreis.DateListID);
            Assert.True(Facade.Instance.SetUserHolidayList(id, chosen));

            Assert.Equal("Tag des Landes", Facade.Instance.GetHolidaysOfUser(id, tagDesLandes).Single().Name);
            Assert.Equal("Hafenfest", Facade.Instance.GetHolidaysOfUser(id, hafenfest).Single().Name);
        }

        [Fact]
        public void TheDefaultListOfTheGlobalSettingsReachesAnEmployeeWithoutAList()
        {
            Staff staff = Staff.NewDepartment("Vorgabe");
            DatelistVM vorgabeland = SaveList(Facade.Instance.GetHolidaysDateListVM(), "Vorgabeland", "Vorgabetag", new DateTime(2044, 6, 16));
            string key = EnumUtil.Description(UM4GlobaleEinstellung.HOLYDAY_LIST);
            Assert.True(Facade.Instance.SetAnnualLeave(staff.EmployeeId, 2044, 30m, true));
            try
            {
                // WndGlobaleEinstellungenPP: the list chosen as the holiday list.
                Facade.Instance.SetGlobalParameter(key, vorgabeland.DateListID.ToString());

                // The employee window offers it to an employee without a list.
                Assert.Equal(vorgabeland.DateListID.ToString(), Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.DefaultHolidayDateList), true));
                Staff.LoginAs(staff.LeaderId);
                // Monday 13 to Friday 17 June 2044, the holiday on Thursday.
                ulong entry = Staff.Book(staff.EmployeeId, "LEAVESUB_ABSENCE", new DateTime(2044, 6, 13), new DateTime(2044, 6, 17), "APPROVAL");
                Assert.Equal(4m, CalendarEntryDB.GetCalendarEntryByID(entry).TotalLengthInWorkDays);
            }
            finally
            {
                Staff.LoginAs(0);
                Facade.Instance.SetGlobalParameter(key, "0");
            }
        }

        [Fact]
        public void TheEmployeeWindowsHolidayListIsReadBack()
        {
            ulong id = QuavaTor.Tests.UserManagement.Employees.Create("Listenwahl", "pw");
            DatelistVM wahlland = SaveList(Facade.Instance.GetHolidaysDateListVM(), "Wahlland", "Wahltag", new DateTime(2045, 3, 3));
            GlobalCache.Instance.HolidaysCache = null;

            // WndMitarbeiter.Speichern with the list chosen, then the window opened again
            // (LoadUser, the information tab's list selects the user's DefaultHolidayDateList).
            Assert.True(Facade.Instance.SetUserHolidayList(id, Facade.Instance.GetHolidays().Single(l => l.DateListID == wahlland.DateListID)));
            AbsenceUser user = Facade.Instance.GetUser(id, true, true, true, true, true);
            Assert.Equal(wahlland.DateListID, user.DefaultHolidayDateList.DateListID);

            // "No selection" (the first entry) takes the list away.
            Assert.True(Facade.Instance.SetUserHolidayList(id, Facade.Instance.GetHolidays()[0]));
            Assert.Null(Facade.Instance.GetUser(id, true, true, true, true, true).DefaultHolidayDateList);
        }
    }
}
