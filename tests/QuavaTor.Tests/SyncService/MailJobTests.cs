/*
 * Tests the mail jobs run by the service. A leave application makes the send job mail the leader,
 * and the reminder job mails birthdays, once with the mail settings as they stand and once with
 * only the second mail server enabled. Each test queues an immediate job, runs one ServiceHost
 * cycle and reads the mails caught for an address. SetEmail is also called by the other sync
 * service tests.
 */
using System;
using System.Linq;
using Evrolor.CommonDatabase;
using EvroLor.Utils;
using EvroLor.Utils.SyncService;
using MimeKit;
using QuavaTor.Businnes;
using QuavaTor.Tests.Absences;
using Xunit;

namespace QuavaTor.Tests.SyncService
{
    [Collection("Database")]
    public class MailJobTests : IDisposable
    {
        private const string Leave = "LEAVESUB_ABSENCE";

        private readonly ServiceHost host;

        public MailJobTests(DatabaseFixture db)
        {
            host = new ServiceHost(db);
        }

        public void Dispose()
        {
            host.Dispose();
        }

        /// <summary>
        /// Loads the user, sets only Email and saves it back with SetUser.
        /// </summary>
        internal static void SetEmail(ulong userId, string address)
        {
            AbsenceUser user = MitarbeiterDB.GetUser(userId, false, false, false, false, true);
            user.Email = address;
            MitarbeiterDB.SetUser(user, null);
        }

        [Fact]
        public void AQueuedMailJobSendsTheNotificationOfAnApplicationToTheLeader()
        {
            Staff staff = Staff.NewDepartment("Einkauf");
            SetEmail(staff.LeaderId, "einkauf.leitung@firma.test");
            SetEmail(staff.EmployeeId, "einkauf.kraft@firma.test");
            try
            {
                Staff.LoginAs(staff.EmployeeId);
                // The employee only applies; nothing is approved, so the mail expected is the
                // notification to the leader.
                Staff.Book(staff.EmployeeId, Leave, new DateTime(2030, 9, 2), new DateTime(2030, 9, 4), "APPLICATION");
            }
            finally
            {
                Staff.LoginAs(0);
            }

            Facade.Instance.AddSendMessagesJob_Sofort();
            host.Cycle();

            // After sending, the immediate job must be gone from the queue.
            Assert.False(ServiceHost.Queued(SyncServiceJobs.SendMessages, "SendMessages"));
            MimeMessage mail = Assert.Single(host.MailsTo("einkauf.leitung@firma.test"));
            Assert.Contains("EinkaufKraft", mail.Subject);
            // Subject and body both show the booked range as dd.MM.yyyy - dd.MM.yyyy.
            Assert.Contains("02.09.2030 - 04.09.2030", mail.Subject);
            Assert.Contains("dienst@firma.test", mail.From.ToString());
            Assert.Contains("EinkaufKraft", mail.HtmlBody);
            Assert.Contains("02.09.2030 - 04.09.2030", mail.HtmlBody);
        }

        [Fact]
        public void TheReminderJobMailsABirthdayToTheResponsiblePersons()
        {
            ServiceHost.Setting(SyncSettingsTyp.Reminder, SyncSettingsEnum.REMINDER_BIRTHDAY, "True");
            // Zero days ahead makes today's birthday due on this run.
            ServiceHost.Setting(SyncSettingsTyp.Reminder, SyncSettingsEnum.INPUT_REMINDER_BIRTHDAY_DAYSBEFORE, "0");
            ServiceHost.Setting(SyncSettingsTyp.Reminder, SyncSettingsEnum.OPTION_REMINDER_ADD_ADMIN, "True");
            Staff staff = Staff.NewDepartment("Empfang");
            SetEmail(staff.LeaderId, "empfang.leitung@firma.test");
            AbsenceUser employee = MitarbeiterDB.GetUser(staff.EmployeeId, false, false, false, false, true);
            // Exactly 28 years before today, so the birthday falls on today.
            employee.Birthday = DateTime.Today.AddYears(-28);
            MitarbeiterDB.SetUser(employee, null);

            // WndProtokoll's reminder button: a run by hand (context 1) also runs on a day when
            // the daily reminder queued at the service's start has run already.
            Facade.Instance.AddReminder_Sofort();
            host.Cycle();

            MimeMessage mail = Assert.Single(host.MailsTo("empfang.leitung@firma.test"));
            // The expected day is built with the same month-day format "M" under the current
            // culture.
            Assert.Contains("Test EmpfangKraft (Empfang) hat am " + DateTime.Today.ToString("M") + " Geburtstag", mail.HtmlBody);
            // After it ran, the hand run with context 1 must be gone from the queue.
            Assert.DoesNotContain(Facade.Instance.GetJobOfTyp_All(SyncServiceJobs.SMSErinnern), j => j.ContextTyp == 1);
        }

        [Fact]
        public void WithOnlyTheSecondMailServerOnEachBirthdayIsMailed()
        {
            ServiceHost.Setting(SyncSettingsTyp.Reminder, SyncSettingsEnum.REMINDER_BIRTHDAY, "True");
            ServiceHost.Setting(SyncSettingsTyp.Reminder, SyncSettingsEnum.INPUT_REMINDER_BIRTHDAY_DAYSBEFORE, "0");
            ServiceHost.Setting(SyncSettingsTyp.Reminder, SyncSettingsEnum.OPTION_REMINDER_ADD_ADMIN, "True");
            // Server 1 is switched off and server 2 points at the host's SMTP listener on
            // loopback, so any mail caught went through the second server.
            ServiceHost.Setting(SyncSettingsTyp.SMTP, SyncSettingsEnum.INPUT_ISSMTPENABLED_1, "False");
            ServiceHost.Setting(SyncSettingsTyp.SMTP, SyncSettingsEnum.INPUT_ISSMTPENABLED_2, "True");
            ServiceHost.Setting(SyncSettingsTyp.SMTP, SyncSettingsEnum.INPUT_SMTPSERVER_2, System.Net.IPAddress.Loopback.ToString());
            ServiceHost.Setting(SyncSettingsTyp.SMTP, SyncSettingsEnum.INPUT_SMTPPORT_2, host.SmtpPort.ToString());
            ServiceHost.Setting(SyncSettingsTyp.SMTP, SyncSettingsEnum.INPUT_SMSTPDEFAULTSENDERMAIL_2, "dienst@firma.test");
            try
            {
                Staff staff = Staff.NewDepartment("Pforte");
                SetEmail(staff.LeaderId, "pforte.leitung@firma.test");
                // A second employee in the same unit, so two birthdays fall on today and both must
                // appear in the leader's mails.
                ulong aushilfe = Staff.NewUser("PforteAushilfe", staff.UnitId, 0);
                foreach (ulong id in new[] { staff.EmployeeId, aushilfe })
                {
                    AbsenceUser employee = MitarbeiterDB.GetUser(id, false, false, false, false, true);
                    employee.Birthday = DateTime.Today.AddYears(-40);
                    MitarbeiterDB.SetUser(employee, null);
                }

                Facade.Instance.AddReminder_Sofort();
                host.Cycle();

                MimeMessage[] mails = host.MailsTo("pforte.leitung@firma.test");
                Assert.Contains(mails, m => m.HtmlBody.Contains("Test PforteKraft (Pforte) hat am"));
                Assert.Contains(mails, m => m.HtmlBody.Contains("Test PforteAushilfe (Pforte) hat am"));
            }
            finally
            {
                // Switches server 2 off again even when an assert fails.
                ServiceHost.Setting(SyncSettingsTyp.SMTP, SyncSettingsEnum.INPUT_ISSMTPENABLED_2, "False");
            }
        }
    }
}
