/*
 * Tests the Exchange jobs against an EWS server on a test host. The constructor stores settings
 * for Exchange server 1. Each test approves an absence, queues an immediate job and runs one
 * service cycle. It then reads the result from the server with the EWS managed API: an appointment
 * in the employee's calendar, or a scheduled out-of-office reply.
 */
using System;
using System.Linq;
using EvroLor.Utils;
using EvroLor.Utils.SyncService;
using Microsoft.Exchange.WebServices.Data;
using QuavaTor.Businnes;
using QuavaTor.Tests.Absences;
using Xunit;

namespace QuavaTor.Tests.SyncService
{
    [Collection("Database")]
    public class ExchangeJobTests : IDisposable
    {
        /// <summary>
        /// Used both for the stored server setting and for the client URL in Exchange(), so the job
        /// and the checks reach the same server.
        /// </summary>
        private const string EwsServer = "ews.firma.test";

        private readonly ServiceHost host;

        public ExchangeJobTests(DatabaseFixture db)
        {
            host = new ServiceHost(db);
            // Exchange server 1 as the sync settings tab stores it.
            ServiceHost.Setting(SyncSettingsTyp.exchangeSettings, SyncSettingsEnum.exchangeService_1_Activation, "True");
            ServiceHost.Setting(SyncSettingsTyp.exchangeSettings, SyncSettingsEnum.exchangeService_1_ServerIP, EwsServer);
            ServiceHost.Setting(SyncSettingsTyp.exchangeSettings, SyncSettingsEnum.exchangeService_1_Domain, "dienst@firma.test");
            ServiceHost.Setting(SyncSettingsTyp.exchangeSettings, SyncSettingsEnum.exchangeImpersonation, "True");
            ServiceHost.Setting(SyncSettingsTyp.exchangeSettings, SyncSettingsEnum.exchangeService_1_Update, "True");
        }

        public void Dispose()
        {
            host.Dispose();
        }

        /// <summary>The Exchange server as a mail client reads it back.</summary>
        private static ExchangeService Exchange()
        {
            // A client for the standard EWS path on the test host, fixed to the Exchange 2010 SP2
            // schema; no credentials are set on it.
            return new ExchangeService(ExchangeVersion.Exchange2010_SP2) { Url = new Uri("https://" + EwsServer + "/ews/Exchange.asmx") };
        }

        /// <summary>
        /// Same flow as in the mail tests, but it takes the entry type as an object instead of a
        /// class name.
        /// </summary>
        private static ulong ApprovedEntry(Staff staff, CalendarEntryType type, DateTime start, DateTime end)
        {
            try
            {
                Staff.LoginAs(staff.EmployeeId);
                ulong id = Staff.Book(staff.EmployeeId, type, start, end, "APPLICATION");
                string message = "";
                Staff.LoginAs(staff.LeaderId);
                Assert.Equal(id, Staff.Decide(id, "APPROVAL", ref message));
                return id;
            }
            finally
            {
                Staff.LoginAs(0);
            }
        }

        [Fact]
        public void AnEwsSyncJobPutsAnApprovedAbsenceIntoTheCalendarOfTheEmployee()
        {
            ServiceHost.Setting(SyncSettingsTyp.exchangeSettings, SyncSettingsEnum.exchangeExchangeSyncPersCalendar, "True");
            Staff staff = Staff.NewDepartment("Montage");
            MailJobTests.SetEmail(staff.EmployeeId, "montage.kraft@firma.test");
            // Personal calendar sync is enabled both in the settings and for this one employee.
            Assert.True(Facade.Instance.SetUserPersonalCalendarSync(staff.EmployeeId, true));
            ulong id = ApprovedEntry(staff, Staff.TypeOfClass("LEAVESUB_ABSENCE"), new DateTime(2030, 10, 7), new DateTime(2030, 10, 9));

            Facade.Instance.AddEWSSofortJob_Sofort("de-DE");
            host.Cycle();

            ExchangeService exchange = Exchange();
            // Binds the Calendar folder of the employee's mailbox by address, not the service
            // account's own calendar.
            CalendarFolder calendar = CalendarFolder.Bind(exchange, new FolderId(WellKnownFolderName.Calendar, "montage.kraft@firma.test"));
            // Searches appointments from the start of that year, at most ten; Single fails unless
            // the job wrote exactly one.
            Item item = Assert.Single(calendar.FindItems(new SearchFilter.IsGreaterThanOrEqualTo(AppointmentSchema.Start, new DateTime(2030, 1, 1)), new ItemView(10)).Items);
            Appointment appointment = Appointment.Bind(exchange, item.Id);
            Assert.Contains("Test MontageKraft", appointment.Subject);
            Assert.Equal(new DateTime(2030, 10, 7), appointment.Start.Date);
            // OOF is the free/busy status for out of office, expected for an approved absence.
            Assert.Equal(LegacyFreeBusyStatus.OOF, appointment.LegacyFreeBusyStatus);
            // Once synced, the entry must no longer be listed as unsynced.
            Assert.DoesNotContain(Facade.Instance.GetUnsyncedCalendarEntries().Cast<CalendarEntry>(), e => e.ID == id);
        }

        [Fact]
        public void AnOutOfOfficeJobSetsTheReplyOfAnEmployeeAbsentToday()
        {
            ServiceHost.Setting(SyncSettingsTyp.exchangeSettings, SyncSettingsEnum.exchangeOutOfOfficeActivation, "True");
            // The template holds placeholders; the assert checks only the text before the date
            // that replaces <NEXTINOFFICE>, since that date depends on today.
            ServiceHost.Setting(SyncSettingsTyp.exchangeSettings, SyncSettingsEnum.OOOmsgForInternals, "<USERNAME> ist abwesend und ab <NEXTINOFFICE> wieder da.");
            CalendarEntryType trip = Staff.TypeOfClass("LEAVESUB_ABSENCE");
            // The ID is cleared before saving and the returned id is stored back, giving a new
            // type with the out-of-office mail flag set.
            trip.ID = 0;
            trip.AbsName = "Dienstreise";
            trip.OutOfOfficeMail = true;
            trip.ID = Facade.Instance.SetCalendarEntryType(trip);
            Staff staff = Staff.NewDepartment("Messe");
            MailJobTests.SetEmail(staff.EmployeeId, "messe.kraft@firma.test");
            // The absence runs from today's midnight over four more days, so it covers the moment
            // the job runs.
            DateTime today = DateTime.Today;
            ApprovedEntry(staff, trip, today, today.AddDays(4));

            Facade.Instance.AddOutOfOfficeDayJob_Sofort();
            host.Cycle();

            OofSettings oof = Exchange().GetUserOofSettings("messe.kraft@firma.test");
            Assert.Equal(OofState.Scheduled, oof.State);
            Assert.Equal(today, oof.Duration.StartTime);
            // The reply must end strictly after midnight of the last absent day.
            Assert.True(oof.Duration.EndTime > today.AddDays(4));
            Assert.StartsWith("Test MesseKraft ist abwesend und ab ", oof.InternalReply.Message);
            // The external option left at its first choice (no reply outside the company).
            Assert.Equal(OofExternalAudience.None, oof.ExternalAudience);
            // The run by hand (context 3) is gone; the daily pass queued at the start stays.
            Assert.DoesNotContain(Facade.Instance.GetJobOfTyp_All(SyncServiceJobs.OutOfOfficeDay), j => j.ContextTyp == 3);
        }
    }
}
