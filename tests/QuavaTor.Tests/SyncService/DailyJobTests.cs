using System;
using System.Collections.ObjectModel;
using System.Linq;
using Evrolor.CommonDatabase;
using EvroLor.Utils;
using EvroLor.Utils.SyncService;
using MimeKit;
using QuavaTor.Businnes;
using QuavaTor.Tests.Absences;
using Xunit;
using Service = EvroLor.Utils.SyncService.SyncService;

namespace QuavaTor.Tests.SyncService
{
    /// <summary>
    /// The daily jobs that the service queues when it starts (Program.Main → SetServicePath → its
    /// loaders), each on a fresh database: the reminder, the out-of-office pass and the two finger
    /// terminal jobs, and the reminder sent by a cycle with no "sofort" button pressed.
    /// </summary>
    [Collection("Database")]
    public class DailyJobTests
    {
        private readonly DatabaseFixture db;

        public DailyJobTests(DatabaseFixture db)
        {
            this.db = db;
        }

        private void OnFreshDatabase(string name, Action<string> action)
        {
            Assert.True(Facade.Instance.NeueDatenbankErstellen(db.Server, name, DatabaseFixture.User, DatabaseFixture.Password, false));
            string conn = Facade.Instance.BuildConnectionString(db.Server, name, DatabaseFixture.User, DatabaseFixture.Password);
            try
            {
                SuiteInstanceManager.NewConnectionString(conn);
                Staff.LoginAs(0);
                action(conn);
            }
            finally
            {
                SuiteInstanceManager.NewConnectionString(db.ConnectionString);
                Staff.LoginAs(0);
            }
        }

        /// <summary>What the sync tab's SaveSyncServiceSetting stores for a control.</summary>
        private static void Tab(SyncSettingsTyp group, string tag, string value)
        {
            Facade.Instance.SaveSyncServiceSetting(new SyncSetting(group, 0, tag, value));
        }

        [Fact]
        public void EachStartOfTheServiceQueuesItsDailyJobsOnce()
        {
            OnFreshDatabase("DailyJobsQueued", conn =>
            {
                Assert.Empty(Facade.Instance.GetJobOfTyp_All(SyncServiceJobs.SMSErinnern));
                new ServiceHost(conn).Dispose();
                new ServiceHost(conn).Dispose();

                Assert.Equal(Interval.Täglich, Assert.Single(Facade.Instance.GetJobOfTyp_All(SyncServiceJobs.SMSErinnern)).IntervalDaten.Interval);
                // Context 1: the daily pass over all employees (EWSClient.OutOfOfficeStart).
                Assert.Equal(1, Assert.Single(Facade.Instance.GetJobOfTyp_All(SyncServiceJobs.OutOfOfficeDay)).ContextTyp);
                Assert.Equal(new[] { FingerSyncJobKontextTyp.DeleteRecords, FingerSyncJobKontextTyp.Reboot },
                    Facade.Instance.GetJobOfTyp_All(SyncServiceJobs.FingerPeriod).Select(j => j.ContextTyp).OrderBy(c => c));
            });
        }

        [Fact]
        public void TheDailyReminderMailsABirthdayInItsWindowWithNoButtonPressed()
        {
            OnFreshDatabase("DailyJobsReminder", conn =>
            {
                using (ServiceHost host = new ServiceHost(conn))
                {
                    // The first cycle registers the host, stopped; the tab saves and switches it on.
                    host.Cycle();
                    Tab(SyncSettingsTyp.SMTP, "IsSendMessagesActive", "True");
                    Tab(SyncSettingsTyp.SMTP, "PasswordMailServiceSmtpActive", "True");
                    Tab(SyncSettingsTyp.SMTP, "PasswordMailServiceSmtpServer", "127.0.0.1");
                    Tab(SyncSettingsTyp.SMTP, "PasswordMailServiceSmtpPort", host.SmtpPort.ToString());
                    Tab(SyncSettingsTyp.SMTP, "PasswordMailServiceSmtpMail", "dienst@lager.test");
                    Tab(SyncSettingsTyp.BIRTHDAY, "MonitoringBirthday", "True");
                    Tab(SyncSettingsTyp.Reminder, "MonitoringBirthdayDaysBefore", "3");
                    Tab(SyncSettingsTyp.EMAILREMINDER, "MonitoringBirthdayAL", "True");
                    Staff staff = Staff.NewDepartment("Lager");
                    MailJobTests.SetEmail(staff.LeaderId, "lager.leitung@lager.test");
                    AbsenceUser employee = MitarbeiterDB.GetUser(staff.EmployeeId, false, false, false, false, true);
                    employee.Birthday = DateTime.Today.AddDays(3).AddYears(-32);
                    MitarbeiterDB.SetUser(employee, null);
                    ObservableCollection<Service> list = new ObservableCollection<Service>();
                    Facade.Instance.SyncServicesRefreshList(ref list);
                    Service service = Assert.Single(list);
                    service.Activity = SyncServiceActivity.Start;
                    Facade.Instance.UpdateSyncService(service);

                    host.Cycle();

                    MimeMessage mail = Assert.Single(host.MailsTo("lager.leitung@lager.test"));
                    Assert.Contains("Test LagerKraft (Lager) hat am " + employee.Birthday.ToString("M") + " Geburtstag", mail.HtmlBody);
                    Assert.True(Assert.Single(Facade.Instance.GetJobOfTyp_All(SyncServiceJobs.SMSErinnern)).NextTermin > DateTimeOffset.Now);
                }
            });
        }
    }
}
