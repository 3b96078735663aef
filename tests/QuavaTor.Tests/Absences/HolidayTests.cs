/*
 * Tests how region holiday lists, user-defined date bars and their dates are saved, read, assigned
 * and deleted in the shared test database. Region tests build a country list and a child region,
 * add fixed or rule-based holidays, and check what an employee assigned to the region gets back.
 * Every list is made with id 0 and takes the id its save returns; holidays are saved against that
 * id, so a list is always saved before its holidays. Other tests cover deleting a country with its
 * region, assigning a date bar to a unit, and importing one from an iCal file.
 */
using System;
using System.IO;
using System.Linq;
using Evrolor.CommonDatabase;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using QuavaTor.Businnes;
using Xunit;

namespace QuavaTor.Tests.Absences
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another and hands them the same
    /// DatabaseFixture, so these tests never write to the database at the same time.
    /// </summary>
    [Collection("Database")]
    public class HolidayTests
    {
        private readonly DatabaseFixture db;

        public HolidayTests(DatabaseFixture db)
        {
            this.db = db;
        }

        [Fact]
        public void AHolidayOfTheRegionAndOfItsCountryReachTheEmployeesHolidayList()
        {
            Staff staff = Staff.NewDepartment("Filiale");
            Datelist country = new Datelist(0, "Musterland", DateListType.Region);
            country.DateListID = DateListDB.SetRegionDateList(country);
            // The region is built only after the country has its stored id, so its Parent points
            // at a saved list.
            Datelist region = new Datelist(0, "Musterregion", DateListType.Region) { Parent = country };
            region.DateListID = DateListDB.SetRegionDateList(region);
            DateListDB.SetRegionHoliday(new CalendarDate { Name = "Nationalfeiertag", DateValue = new DateTime(2030, 10, 3), CalendarDateType = DateListEntryType.FIXED_DATE }, country.DateListID);
            DateListDB.SetRegionHoliday(new CalendarDate { Name = "Regionalfeiertag", DateValue = new DateTime(2030, 11, 1), CalendarDateType = DateListEntryType.FIXED_DATE }, region.DateListID);

            // Only the region is assigned, not the country.
            Assert.True(MitarbeiterDB.SetUserHolidayList(staff.EmployeeId, region));

            var holidays = MitarbeiterDB.GetHolidaysOfUser(MitarbeiterDB.GetUser(staff.EmployeeId));
            // The country's holiday is expected as well, so a user's holidays include those of the
            // region's parent. Sorting by name makes the check independent of the order they are
            // returned in.
            Assert.Equal(new[] { "Nationalfeiertag", "Regionalfeiertag" }, holidays.Select(h => h.Name).OrderBy(n => n).ToArray());
            // The user's region is the list that was assigned, not its parent country.
            Assert.Equal(region.DateListID, MitarbeiterDB.GetRegionOfUser(MitarbeiterDB.GetUser(staff.EmployeeId)).DateListID);
            Datelist listed = MitarbeiterDB.GetHolidays().Single(l => l.DateListID == country.DateListID);
            // The country has exactly one child, and the employee is in that region's user list.
            Assert.Contains(listed.Children.Single().UserList, u => u.ID == staff.EmployeeId);
            // The leader has no list of his own: no holidays (no global default is set).
            Assert.Empty(MitarbeiterDB.GetHolidaysOfUser(MitarbeiterDB.GetUser(staff.LeaderId)));
        }

        [Fact]
        public void RuleBasedHolidaysSavedInTheEditorFallOnTheirDatesInAnotherYear()
        {
            // As WndFeiertage.SaveDatelist: the list first, then each changed holiday with its rule.
            DatelistVM country = new DatelistVM(0, "Osterland", DateListType.Region);
            country.DateListID = Facade.Instance.SetRegionDateList(country);
            // Easter 2030 is 21 April, so an offset of -2 gives 19 April; in 2031 Easter is 13
            // April, so the same rule must give 11 April.
            CalendarDateVM karfreitag = new CalendarDateVM { Name = "Karfreitag", DateValue = new DateTime(2030, 4, 19), CalendarDateType = "RELATED_TO_EASTER", OffsetDays = -2 };
            // The id is stored before the next holiday is built, so that holiday's
            // RelatedCalendarDate carries a saved id.
            karfreitag.ID = Facade.Instance.SetRegionHoliday(karfreitag, country.DateListID);
            // DateValue is today, yet the 2031 value asserted below is 12 April, one day after
            // that year's Karfreitag, so the value follows the related holiday.
            CalendarDateVM danach = new CalendarDateVM { Name = "Samstag danach", DateValue = DateTime.Today, CalendarDateType = "RELATED_TO_OTHER_HOLIDAY", RelatedCalendarDate = karfreitag, OffsetDays = 1 };
            Facade.Instance.SetRegionHoliday(danach, country.DateListID);

            // The country was saved without a parent, so it is read back among the top-level
            // children.
            DatelistVM read = Facade.Instance.GetHolidaysDateListVM().ChildrenVM.Single(l => l.DateListID == country.DateListID);
            CalendarDateVM readKarfreitag = read.DatesVM.Single(d => d.Name == "Karfreitag");
            Assert.Equal("RELATED_TO_EASTER", readKarfreitag.CalendarDateType);
            Assert.Equal(new DateTime(2031, 4, 11), readKarfreitag.GetHolidayValue(2031));
            CalendarDateVM readDanach = read.DatesVM.Single(d => d.Name == "Samstag danach");
            Assert.Equal(karfreitag.ID, readDanach.RelatedCalendarDate.ID);
            Assert.Equal(new DateTime(2031, 4, 12), readDanach.GetHolidayValue(2031));
        }

        [Fact]
        public void ADeletedCountryTakesItsRegionsAndHolidaysWithIt()
        {
            Datelist country = new Datelist(0, "Altland", DateListType.Region);
            country.DateListID = DateListDB.SetRegionDateList(country);
            Datelist region = new Datelist(0, "Altregion", DateListType.Region) { Parent = country };
            region.DateListID = DateListDB.SetRegionDateList(region);
            ulong holiday = DateListDB.SetRegionHoliday(new CalendarDate { Name = "Alt", DateValue = new DateTime(2030, 5, 5) }, region.DateListID);

            // Only the country is deleted.
            Assert.True(DateListDB.DeleteDateList(country));

            Assert.DoesNotContain(MitarbeiterDB.GetHolidays(), l => l.DateListID == country.DateListID || l.DateListID == region.DateListID);
            // The holiday saved on the region is also gone.
            Assert.DoesNotContain(DateListDB.ErmittleAlleCalendarDate(), d => d.ID == holiday);
        }

        [Fact]
        public void ADateBarIsSavedAssignedToAUnitAndDeleted()
        {
            Staff staff = Staff.NewDepartment("Messe");
            // WndCalendarDateRange and WndTerminleistenBearbeiten.btnSpeichern_Click: two days.
            Datelist messe = new Datelist(0, "Messe", DateListType.UserDefined);
            // Two dates with the same name on consecutive days; the count of 2 asserted below
            // shows they are kept apart.
            messe.Dates.Add(new CalendarDate { Name = "Aufbau", DateValue = new DateTime(2030, 9, 16), CalendarDateType = DateListEntryType.FIXED_DATE });
            messe.Dates.Add(new CalendarDate { Name = "Aufbau", DateValue = new DateTime(2030, 9, 17), CalendarDateType = DateListEntryType.FIXED_DATE });

            // WndTerminLeisten.Save (behind the right notvailableRights).
            messe.DateListID = Facade.Instance.SetDateList(messe);
            // The unit's lists are cleared first, so afterwards it holds only this list, as the
            // exact one-element comparison expects.
            Facade.Instance.ClearOrganisationalUnitDateLists(staff.UnitId);
            Facade.Instance.SetDateListToOrganisationalUnit(staff.UnitId, messe);

            Assert.Equal(2, Facade.Instance.GetUserDefinedDateLists().Single(l => l.DateListID == messe.DateListID).Dates.Count);
            Assert.Equal(new[] { messe.DateListID }, Facade.Instance.GetUserDefinedDateListsOfOrganisationalUnit(staff.UnitId).Select(l => l.DateListID).ToArray());

            Assert.True(Facade.Instance.DeleteDateList(messe));
            Assert.DoesNotContain(Facade.Instance.GetUserDefinedDateLists(), l => l.DateListID == messe.DateListID);
        }

        [Fact]
        public void ADateBarImportedFromAnICalFileHoldsEveryDayOfItsEvent()
        {
            // WndTerminLeisten.btnImportiCal_Click: an all-day event of three days (DTEND is the
            // day after its last day).
            string file = Path.GetTempFileName();
            try
            {
                // For an all-day event, DTEND is the day after its last day, so 16 to 19 September
                // gives the 16th, 17th and 18th.
                File.WriteAllLines(file, new[] { "BEGIN:VCALENDAR", "BEGIN:VEVENT", "DTSTART;VALUE=DATE:20300916",
                    "DTEND;VALUE=DATE:20300919", "SUMMARY:Aufbau", "END:VEVENT", "END:VCALENDAR" });

                Datelist messe = Facade.Instance.importUserDefinedICal(new FileInfo(file));

                Assert.Equal(new[] { new DateTime(2030, 9, 16), new DateTime(2030, 9, 17), new DateTime(2030, 9, 18) },
                    messe.Dates.Select(d => d.DateValue).OrderBy(d => d).ToArray());
            }
            finally
            {
                // The temporary file is deleted even when the import or the assertion throws.
                File.Delete(file);
            }
        }
    }
}
