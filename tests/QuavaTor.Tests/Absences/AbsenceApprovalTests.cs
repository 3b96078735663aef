/*
 * Tests the absence workflow against the shared database. Each test makes a fresh department with
 * Staff.NewDepartment and switches between its employee and leader with the static Staff.LoginAs.
 * As each user, it books, decides, cancels or imports entries through Staff, CalendarEntryDB or
 * Facade.Instance. It then reads the entry and the yearly leave account back to check status,
 * change history, workdays and deducted days. Every test that logs in resets the login to 0 in its
 * finally block, and tests that change a year lock, a global parameter or a temporary file undo
 * that there too.
 */
using System;
using System.IO;
using System.Linq;
using Evrolor.Common;
using System.Collections.Generic;
using System.Threading;
using Evrolor.Common.Core.Serie;
using EvroLor.AbsenceManagement;
using Evrolor.CommonDatabase;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using QuavaTor.Businnes;
using QuavaTor.Businnes.Service;
using Xunit;

namespace QuavaTor.Tests.Absences
{
    /// <summary>
    /// Runs these tests one at a time with the other classes of the "Database" collection, so the
    /// static login and global settings they change are not touched by another test at the same
    /// moment.
    /// </summary>
    [Collection("Database")]
    public class AbsenceApprovalTests
    {
        /// <summary>
        /// Entry class code passed to Staff.Book and Staff.TypeOfClass; the tests expect entries of
        /// this class to be taken off the leave account once approved.
        /// </summary>
        private const string Leave = "LEAVESUB_ABSENCE";

        private readonly DatabaseFixture db;

        public AbsenceApprovalTests(DatabaseFixture db)
        {
            this.db = db;
        }

        /// <summary>
        /// Reads a user's leave statistics for a year, taking AbsenceManagementUtil.EndOfYear(year)
        /// as the reference date.
        /// </summary>
        private static VacationYearStatistics Account(ulong userId, int year)
        {
            return MitarbeiterDB.GetVacationYearStatisticsForUserWithID(userId, year, AbsenceManagementUtil.EndOfYear(year));
        }

        [Fact]
        public void AnAbsenceApprovedByTheLeaderIsReadBackApprovedAndCountsAgainstTheAccount()
        {
            Staff staff = Staff.NewDepartment("Lager");
            Assert.True(MitarbeiterDB.SetAnnualLeave(staff.EmployeeId, 2030, 30m, true));
            try
            {
                Staff.LoginAs(staff.EmployeeId);
                // Monday 3 to Friday 7 June 2030: five work days.
                ulong id = Staff.Book(staff.EmployeeId, Leave, new DateTime(2030, 6, 3), new DateTime(2030, 6, 7), "APPLICATION");
                Assert.Equal("APPLICATION", CalendarEntryDB.GetCalendarEntryByID(id).ActualStatus);
                // A pending application is expected not to reduce the 30 days yet.
                Assert.Equal(30m, Account(staff.EmployeeId, 2030).LeaveRemaining);

                Staff.LoginAs(staff.LeaderId);
                string message = "";
                // Staff.Decide returns the entry id when the action is taken; the refusal tests
                // below expect 0.
                Assert.Equal(id, Staff.Decide(id, "APPROVAL", ref message));

                CalendarEntry read = CalendarEntryDB.GetCalendarEntryByID(id);
                Assert.True(read.IsCompleted);
                // The history holds the two steps the booking wrote and the leader's approval, in
                // that order.
                Assert.Equal(new[] { "CREATE", "APPLICATION", "APPROVAL" }, read.ChangeEntries.Select(c => c.ChangeID).ToArray());
                Assert.Equal(staff.LeaderId, read.ChangeEntries.Last().ChangerUser.ID);
                Assert.Equal(5m, read.TotalLengthInWorkDays);

                VacationYearStatistics account = Account(staff.EmployeeId, 2030);
                Assert.Equal(5m, account.LeaveSubtractionsApprovedEndYear);
                // Monday to Friday gives 5 workdays, so 30 - 5 = 25 days remain.
                Assert.Equal(25m, account.LeaveRemaining);
            }
            finally
            {
                // Logs out again so later tests do not start with this test's user.
                Staff.LoginAs(0);
            }
        }

        [Fact]
        public void TheEntryDialogWritesANewApplicationThroughTheFacade()
        {
            Staff staff = Staff.NewDepartment("Poststelle");
            try
            {
                // WndCalendarEntry: LoadStatuses, createUsersCalendarEntryList, SaveCalendarEntry.
                Staff.LoginAs(staff.EmployeeId);
                // Loads the user as the entry dialog does, with only the last flag set.
                AbsenceUser user = Facade.Instance.GetUser(staff.EmployeeId, false, false, false, false, true);
                CalendarEntry ce = new CalendarEntry(new DateTime(2030, 11, 4), new DateTime(2030, 11, 6))
                {
                    User = user,
                    UserID = user.ID,
                    Type = Staff.TypeOfClass(Leave),
                    EntryDayTime = new CalendarEntryDayTime("ALL_DAY", "ALL_DAY")
                };
                string message = "";
                // The check's message is the assertion text, so a failure shows why the action was
                // refused.
                Assert.True(Facade.Instance.CheckCalendarEntryAction(ce, "APPLICATION", ref message, false), message);
                Assert.Equal(EntryCreationWarningLevel.OK, Facade.Instance.TestForDeputyCollisions(ce, user));
                // CREATE stores the entry and returns its new id. The APPLICATION write that
                // follows must return the same id.
                ce.ID = Facade.Instance.SetCalendarEntry(ce, "CREATE", ref message, true, false, "", null, false);
                Thread.Sleep(20);
                Assert.Equal(ce.ID, Facade.Instance.SetCalendarEntry(ce, "APPLICATION", ref message, true, false, "", new Dictionary<CustomField, string>(), false));

                CalendarEntry read = Facade.Instance.GetCalendarEntryByID(ce.ID);
                Assert.Equal("APPLICATION", read.ActualStatus);
                // 4 to 6 November 2030 is Monday to Wednesday: 3 workdays.
                Assert.Equal(3m, read.TotalLengthInWorkDays);
                // A range inside the entry counts it too.
                Assert.Equal(1, Facade.Instance.CountCalendarEntriesOfUser(user.ID, new DateTime(2030, 11, 5), new DateTime(2030, 11, 6)));
            }
            finally
            {
                Staff.LoginAs(0);
            }
        }

        [Fact]
        public void ASeriesFromTheSeriesDialogIsWrittenAsOneEntryPerDate()
        {
            Staff staff = Staff.NewDepartment("Schulung");
            // WndSerialEntries.btnOK_Click: three Mondays from 7 January 2030.
            CalendarEntrySeriaDefinition serial = new CalendarEntrySeriaDefinition
            {
                SerienMuster = SerienMusterEnum.WEEK,
                EndDateTypCalculate = EndDateTypCalculateEnum.CountRepeats,
                StartDate = new DateTime(2030, 1, 7),
                Repeats = 3,
                NumEveryXWeek = 1,
                EntryLength = 1,
                DayList = new List<DayOfWeek> { DayOfWeek.Monday }
            };
            // Passed by ref; CreateSerials fills serial.Dates from the pattern. Every week, on
            // Monday, 3 repeats from Monday 7 January gives 7, 14 and 21 January.
            Facade.Instance.CreateSerials(ref serial);
            Assert.Equal(new[] { new DateTime(2030, 1, 7), new DateTime(2030, 1, 14), new DateTime(2030, 1, 21) }, serial.Dates.ToArray());

            // WndCalendarEntry.SaveCalendarEntry, series branch.
            AbsenceUser user = Facade.Instance.GetUser(staff.EmployeeId, false, false, false, false, true);
            // Stores the series definition first so its id can be set on every entry as SerialID.
            serial.ID = Facade.Instance.SetSerialCalendarEntry(serial);
            foreach (DateTime day in serial.Dates)
            {
                // The end is day + EntryLength - 1, so with EntryLength 1 each entry starts and
                // ends on its date.
                CalendarEntry ce = new CalendarEntry(day, day.AddDays(serial.EntryLength - 1))
                {
                    User = user,
                    UserID = user.ID,
                    Type = Staff.TypeOfClass(Leave),
                    EntryDayTime = new CalendarEntryDayTime("ALL_DAY", "ALL_DAY"),
                    SerialID = serial.ID
                };
                string message = "";
                // Each date is created, then approved directly, then linked to the series again
                // with SetCalendarEntrySerialID.
                ce.ID = Facade.Instance.SetCalendarEntry(ce, "CREATE", ref message, true, false, "", null, false);
                Thread.Sleep(20);
                Facade.Instance.SetCalendarEntry(ce, "APPROVAL", ref message, true, false, "", null, false);
                Facade.Instance.SetCalendarEntrySerialID(ce, serial.ID);
            }

            List<CalendarEntry> series = Facade.Instance.GetCalendarEntrysInySerial(serial.ID);
            // The entries are ordered by start date before the comparison, so the order the query
            // returns them in does not matter.
            Assert.Equal(serial.Dates, series.Select(e => e.EntryStart.Date).OrderBy(d => d));
            Assert.All(series, e => Assert.Equal("APPROVAL", e.ActualStatus));
        }

        [Fact]
        public void ALeaderApprovesByTheMailLinkAndRejectsTheLaterCancelRequest()
        {
            Staff staff = Staff.NewDepartment("Pforte");
            try
            {
                Staff.LoginAs(staff.EmployeeId);
                ulong id = Staff.Book(staff.EmployeeId, Leave, new DateTime(2030, 12, 2), new DateTime(2030, 12, 3), "APPLICATION");

                // App.OnStartup with um://ENTRYID=..&ACTION=APPROVAL, then MainWindow.CheckRunningCmdParas.
                Staff.LoginAs(staff.LeaderId);
                // The link arrives in lower case, as the command line would pass it.
                CommandParameterService.Init(new[] { "um://entryid=" + id + "&action=approval" });
                CommandParameterService.absenceManager = Facade.Instance.um.am;
                // The link is expected to ask a yes/no question before SetCalendarEntry carries
                // out the action.
                Assert.Equal(ButtonTypeEnum.YESNO, CommandParameterService.CheckCalendarEntry().ButtonType);
                Thread.Sleep(20);
                Assert.True(CommandParameterService.SetCalendarEntry());
                Assert.Equal("APPROVAL", Facade.Instance.GetCalendarEntryByID(id).ActualStatus);

                // MasterTabUM.CancelEntry_2 by the employee, ToDisapproveEntry by the leader.
                Staff.LoginAs(staff.EmployeeId);
                string error = "";
                Thread.Sleep(20);
                // The employee asks to cancel the approved entry; the write returns the same id
                // and leaves the entry in CANCELAPPLICATION.
                Assert.Equal(id, Facade.Instance.SetCalendarEntry(Facade.Instance.GetCalendarEntryByID(id), CalendarEntryChangeTypes.CANCELAPPLICATION, ref error, isAlwaysAllowed: false, sendMails: true));
                Staff.LoginAs(staff.LeaderId);
                CalendarEntry entry = Facade.Instance.GetCalendarEntryByID(id);
                Assert.Equal("CANCELAPPLICATION", entry.ActualStatus);
                Thread.Sleep(20);
                // The leader refuses the cancel request by going back one status, which must
                // restore APPROVAL without deleting the entry.
                Assert.Equal(id, Facade.Instance.SetCalendarEntryToPreviousStatus(entry, ref error));

                CalendarEntry read = Facade.Instance.GetCalendarEntryByID(id);
                Assert.Equal("APPROVAL", read.ActualStatus);
                Assert.False(read.IsDeleted);
            }
            finally
            {
                // Clears the entry id the link left in the static service, so a later test does
                // not see it.
                CommandParameterService.CalendarEntryId = 0;
                Staff.LoginAs(0);
            }
        }

        [Fact]
        public void ARefusedAbsenceIsDeletedAndLeavesTheAccountAlone()
        {
            Staff staff = Staff.NewDepartment("Versand");
            // Gives the employee 30 days for 2030, so the final check can show the refusal took
            // nothing off.
            Assert.True(MitarbeiterDB.SetAnnualLeave(staff.EmployeeId, 2030, 30m, true));
            try
            {
                Staff.LoginAs(staff.EmployeeId);
                ulong id = Staff.Book(staff.EmployeeId, Leave, new DateTime(2030, 7, 1), new DateTime(2030, 7, 5), "APPLICATION");

                Staff.LoginAs(staff.LeaderId);
                string message = "";
                // A refusal, like an approval, returns the entry id.
                Assert.Equal(id, Staff.Decide(id, "DISAPPROVAL", ref message));

                CalendarEntry read = CalendarEntryDB.GetCalendarEntryByID(id);
                Assert.Equal("DISAPPROVAL", read.ActualStatus);
                // A refused entry is expected to be both in DISAPPROVAL and marked deleted.
                Assert.True(read.IsDeleted);
                VacationYearStatistics account = Account(staff.EmployeeId, 2030);
                Assert.Equal(0m, account.LeaveSubtractionsApprovedEndYear);
                // With no approved subtraction, all 30 days remain.
                Assert.Equal(30m, account.LeaveRemaining);
                // A refused entry is not decided a second time.
                Assert.False(CalendarEntryDB.CheckCalendarEntryAction(read, "APPROVAL", ref message, false));
            }
            finally
            {
                Staff.LoginAs(0);
            }
        }

        [Fact]
        public void AnEmployeeMayNotApproveTheOwnApplication()
        {
            Staff staff = Staff.NewDepartment("Kasse");
            try
            {
                Staff.LoginAs(staff.EmployeeId);
                ulong id = Staff.Book(staff.EmployeeId, Leave, new DateTime(2030, 8, 5), new DateTime(2030, 8, 6), "APPLICATION");
                string message = "";
                // The employee's own approval is refused with a return of 0 and an explanatory
                // message, and the entry stays an application.
                Assert.Equal(0UL, Staff.Decide(id, "APPROVAL", ref message));
                Assert.False(string.IsNullOrEmpty(message));
                Assert.Equal("APPLICATION", CalendarEntryDB.GetCalendarEntryByID(id).ActualStatus);
            }
            finally
            {
                Staff.LoginAs(0);
            }
        }

        [Fact]
        public void AnApprovedAbsenceIsCancelledByTheLeaderButOnlyRequestedForCancelByTheEmployee()
        {
            Staff staff = Staff.NewDepartment("Empfang");
            try
            {
                Staff.LoginAs(staff.EmployeeId);
                ulong id = Staff.Book(staff.EmployeeId, Leave, new DateTime(2030, 9, 2), new DateTime(2030, 9, 3), "APPLICATION");
                CalendarEntry applied = CalendarEntryDB.GetCalendarEntryByID(id);
                // While the entry is only applied for, a cancel by its owner is expected to be a
                // direct cancellation.
                Assert.Equal("CANCELATION", CalendarEntryDB.CheckIfCancelOrCancelApplication(applied));

                Staff.LoginAs(staff.LeaderId);
                string message = "";
                Staff.Decide(id, "APPROVAL", ref message);

                Staff.LoginAs(staff.EmployeeId);
                CalendarEntry approved = CalendarEntryDB.GetCalendarEntryByID(id);
                // Once approved, the owner may only ask for cancellation. A direct CANCELATION
                // returns 0, and the request leaves the entry pending.
                Assert.Equal("CANCELAPPLICATION", CalendarEntryDB.CheckIfCancelOrCancelApplication(approved));
                Assert.Equal(0UL, Staff.Decide(id, "CANCELATION", ref message));
                Assert.Equal(id, Staff.Decide(id, "CANCELAPPLICATION", ref message));
                Assert.True(CalendarEntryDB.GetCalendarEntryByID(id).IsPending);

                Staff.LoginAs(staff.LeaderId);
                // The leader's CANCELAPPROVAL completes the cancellation and deletes the entry.
                Assert.Equal(id, Staff.Decide(id, "CANCELAPPROVAL", ref message));
                Assert.True(CalendarEntryDB.GetCalendarEntryByID(id).IsDeleted);
            }
            finally
            {
                Staff.LoginAs(0);
            }
        }

        [Fact]
        public void NoChangeIsAllowedInALockedYear()
        {
            Staff staff = Staff.NewDepartment("Archiv");
            // The entry is only checked, never saved. A year far from the other tests' years is
            // locked, so no other entry is affected.
            CalendarEntry entry = new CalendarEntry
            {
                User = MitarbeiterDB.GetUser(staff.EmployeeId),
                UserID = staff.EmployeeId,
                Type = Staff.TypeOfClass(Leave),
                EntryStart = new DateTime(2041, 3, 4),
                EntryEnd = new DateTime(2041, 3, 4)
            };
            string message = "";
            // Before the lock, the same CREATE check passes, so the later refusal comes from the
            // lock alone.
            Assert.True(CalendarEntryDB.CheckCalendarEntryAction(entry, "CREATE", ref message, false));
            Assert.True(MitarbeiterDB.SetYearLock(2041, true));
            try
            {
                Assert.False(CalendarEntryDB.CheckCalendarEntryAction(entry, "CREATE", ref message, false));
                // The check reports the lock by the text key "LockedYearErr", and SetCalendarEntry
                // then returns 0.
                Assert.Equal("LockedYearErr", message);
                Assert.Equal(0UL, CalendarEntryDB.SetCalendarEntry(entry, "CREATE", ref message, false));
            }
            finally
            {
                // Unlocks 2041 even when an assertion fails, so the lock does not remain in the
                // database.
                MitarbeiterDB.SetYearLock(2041, false);
            }
        }

        [Fact]
        public void AHolidayInTheWeekIsNotTakenOffTheAccount()
        {
            Staff staff = Staff.NewDepartment("Werkstatt");
            // A list saved with id 0 is expected to come back with its new id, which the holiday
            // and the user's list then use.
            int country = DateListDB.SetRegionDateList(new Datelist(0, "Land Werkstatt", DateListType.Region));
            // A holiday with a subtraction value of 0 takes nothing off the account.
            DateListDB.SetRegionHoliday(new CalendarDate { Name = "Feiertag", DateValue = new DateTime(2030, 10, 3), VacationSubtractionValue = 0m }, country);
            Assert.True(MitarbeiterDB.SetUserHolidayList(staff.EmployeeId, new Datelist(country, "Land Werkstatt", DateListType.Region)));
            Assert.True(MitarbeiterDB.SetAnnualLeave(staff.EmployeeId, 2030, 30m, true));
            try
            {
                Staff.LoginAs(staff.LeaderId);
                // Monday 30 September to Friday 4 October 2030, with the holiday on Thursday.
                ulong id = Staff.Book(staff.EmployeeId, Leave, new DateTime(2030, 9, 30), new DateTime(2030, 10, 4), "APPROVAL");
                // Monday 30 September to Friday 4 October has 5 weekdays; without the Thursday
                // holiday that is 4 workdays, and 30 - 4 = 26.
                Assert.Equal(4m, CalendarEntryDB.GetCalendarEntryByID(id).TotalLengthInWorkDays);
                Assert.Equal(26m, Account(staff.EmployeeId, 2030).LeaveRemaining);
            }
            finally
            {
                Staff.LoginAs(0);
            }
        }

        [Fact]
        public void AnEAUFileBooksTheSicknessTypeOfTheGlobalSettingsApproved()
        {
            // WndGlobaleEinstellungenPP.SaveImporteAuKrank stores the sickness type to import as;
            // MainWindow.ImporteAU imports the chosen file (personnel number in column 3, from
            // and to in columns 6 and 7).
            Staff staff = Staff.NewDepartment("Versand");
            // Gives the employee the personnel number the CSV row uses, so the import can find
            // them.
            AbsenceUser user = MitarbeiterDB.GetUser(staff.EmployeeId, false, false, false, false, true);
            user.PersonalNumber = "eAU-4711";
            MitarbeiterDB.SetUser(user, Staff.Password);
            // Refreshes the facade's global cache after the user change.
            Facade.Instance.FillGlobalCache();
            CalendarEntryType eau = new CalendarEntryType { AbsName = "Krank laut eAU", CalClass = "SICKNESS", VisibleInApp = true, IsAbsence = true, prioritaet = 5 };
            eau.ID = Facade.Instance.SetCalendarEntryType(eau);
            string einstellung = UM4GlobaleEinstellung.IMPORT_AU_KRANK.Description();
            // Keeps the current value of the import setting so the finally block can restore it; a
            // null value is restored as "".
            string vorher = Facade.Instance.GetGlobalParameter(einstellung, true);
            string datei = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            // The file has a semicolon-separated header and one row for the employee, spanning 1
            // to 3 March 2032.
            File.WriteAllLines(datei, new[]
            {
                "Kasse;Eingang;Name;Personalnummer;Vorname;Art;AU seit;AU bis",
                "AOK;2032-03-01;Kraft;eAU-4711;Test;Erstbescheinigung;2032-03-01;2032-03-03"
            });
            try
            {
                // The setting holds the type id as text.
                Facade.Instance.SetGlobalParameter(einstellung, eau.ID + string.Empty);
                StringHashMap result = Facade.Instance.ImporteAU(datei, "de-DE");

                // The import returns a map whose "excel" entry is the path of a file it wrote.
                Assert.True(File.Exists((string)result.Value("excel")));
                // Single requires exactly one entry in the imported span.
                CalendarEntry krank = Facade.Instance.GetCalendarEntriesOfUser(staff.EmployeeId, new DateTime(2032, 3, 1), new DateTime(2032, 3, 3)).Single();
                Assert.Equal(eau.ID, krank.Type.ID);
                // The imported entry takes the configured type and is booked as approved.
                Assert.Equal("APPROVAL", krank.ActualStatus);
            }
            finally
            {
                Facade.Instance.SetGlobalParameter(einstellung, vorher ?? "");
                // Removes the test's entry type and temporary file after restoring the setting.
                Facade.Instance.DeleteCalendarEntryType(eau.ID);
                File.Delete(datei);
            }
        }
    }
}
