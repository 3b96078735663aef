/*
 * Checks that each setting, saved the way the sync-services tab saves it, is read back by the
 * service under the service's own group and setting name. Each test runs on its own fresh
 * database. The helper Tab writes one row per control with context 0. Nearly every assertion then
 * reads through GetSyncServiceSettings with a default that differs from the stored value, so a
 * passing check shows the row was found rather than defaulted. The end-to-end test wraps the
 * service in ServiceHost, registers it and switches it on, then follows one booking and one
 * birthday through cycles to the SMTP host's mailbox and the Exchange calendar.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Evrolor.CommonDatabase;
using EvroLor.Utils;
using EvroLor.Utils.SyncService;
using Microsoft.Exchange.WebServices.Data;
using MimeKit;
using QuavaTor.Businnes;
using QuavaTor.Tests.Absences;
using Xunit;
using Service = EvroLor.Utils.SyncService.SyncService;

namespace QuavaTor.Tests.SyncService
{
    /// <summary>
    /// The sync-services tab (TabSyncServicesEinstellungen) and the service on a fresh database
    /// each: settings saved as the tab's handlers save them (the control's Tag, in the group the
    /// handler names), read as the service reads them (its group and names).
    /// </summary>
    [Collection("Database")]
    public class SyncTabSettingsTests
    {
        /// <summary>
        /// Host name the Exchange settings point at; the end-to-end test also opens the calendar
        /// store by it, as this name plus ".xml" in the host's ExchangeFolder.
        /// </summary>
        private const string EwsServer = "ews.vertrieb.test";

        /// <summary>
        /// OnFreshDatabase gives each test its own named database, so settings saved in one test
        /// are never read in another.
        /// </summary>
        private readonly DatabaseFixture db;

        public SyncTabSettingsTests(DatabaseFixture db)
        {
            this.db = db;
        }

        /// <summary>What the tab's SaveSyncServiceSetting stores for a control.</summary>
        private static void Tab(SyncSettingsTyp group, string tag, string value)
        {
            // Context 0 is the row the tab's controls write; of all the saves in this class, only
            // the email template below uses another context.
            Facade.Instance.SaveSyncServiceSetting(new SyncSetting(group, 0, tag, value));
        }

        /// <summary>The status sub-tab's Start/Stop command on the service chosen in its list.</summary>
        private static void SetActivity(SyncServiceActivity activity)
        {
            ObservableCollection<Service> list = new ObservableCollection<Service>();
            // The list comes back through the ref parameter, replacing the empty collection passed
            // in.
            Facade.Instance.SyncServicesRefreshList(ref list);
            // Assert.Single needs exactly one registered service, so a cycle must already have run
            // to create that row.
            Service service = Assert.Single(list);
            service.Activity = activity;
            // Only Activity changes; the service checks it on its next cycle, which is how the
            // Stop near the end of the end-to-end test takes effect.
            Facade.Instance.UpdateSyncService(service);
        }

        [Fact]
        public void TheMailServerOfTheTabIsTheOneTheServiceSendsThrough()
        {
            db.OnFreshDatabase("SyncTabSmtp", conn =>
            {
                Tab(SyncSettingsTyp.SMTP, "PasswordMailServiceSmtpServer", "smtp.firma.test");
                Tab(SyncSettingsTyp.SMTP, "PasswordMailServiceSmtpSSL", "True");
                Tab(SyncSettingsTyp.SMTP, "PasswordMailServiceSmtpSSLPort", "465");
                // The authentication switch is saved under MORNING_AFTERNOON, yet the assertion
                // below reads it from the SMTP list as INPUT_SMTPAUTH_1, so that read must find
                // the row by its name across groups.
                Tab(SyncSettingsTyp.MORNING_AFTERNOON, "PasswordMailServiceSmtpAuthentication", "True");
                // The value is stored encrypted; the check decrypts what the service reads, so
                // Cryptor's Encrypt and Decrypt must give back the same text.
                Tab(SyncSettingsTyp.SMTP, "PasswordMailServiceSmtpPassword", new Cryptor().Encrypt("Geheim1"));
                Tab(SyncSettingsTyp.SMTPServer, "ShowAsSender", "True");
                Tab(SyncSettingsTyp.FingerSetting, "EmailBodyShowLogo", "True");
                Tab(SyncSettingsTyp.SMTP, "PasswordMailServiceEWSUrl", "smtp2.firma.test");

                SyncSettingsList smtp = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.SMTP, null);
                Assert.Equal("smtp.firma.test", smtp.ToMyString(SyncSettingsEnum.INPUT_SMTPSERVER_1, ""));
                Assert.True(smtp.ToBool(SyncSettingsEnum.INPUT_ENABLESSL_1, false));
                // The default 587 differs from the stored 465, so this fails if the SSL port row
                // is not found.
                Assert.Equal(465, smtp.ToInt(SyncSettingsEnum.INPUT_SMTPPORTSSL_1, 587));
                Assert.True(smtp.ToBool(SyncSettingsEnum.INPUT_SMTPAUTH_1, false));
                Assert.Equal("Geheim1", new Cryptor().Decrypt(smtp.ToMyString(SyncSettingsEnum.INPUT_SMTPPASSWORD_1, "")));
                Assert.True(smtp.ToBool(SyncSettingsEnum.INPUT_USERMAILFROMSENDER, false));
                Assert.True(smtp.ToBool(SyncSettingsEnum.OPTION_CONFIG_SHOW_SMTP_LOGO_ON_TOP, false));
                // The tab's EWS URL field is expected to come back as the service's second SMTP
                // server name.
                Assert.Equal("smtp2.firma.test", smtp.ToMyString(SyncSettingsEnum.INPUT_SMTPSERVER_2, ""));
            });
        }

        [Fact]
        public void TheRemindersOfTheTabAreTheOnesTheServiceSends()
        {
            db.OnFreshDatabase("SyncTabReminder", conn =>
            {
                Tab(SyncSettingsTyp.BIRTHDAY, "MonitoringBirthday", "True");
                Tab(SyncSettingsTyp.Reminder, "MonitoringBirthdayDaysBefore", "3");
                Tab(SyncSettingsTyp.EMAILREMINDER, "MonitoringBirthdayAL", "True");
                Tab(SyncSettingsTyp.OtherSetting, "MonitoringBirthdayMail", "True");
                Tab(SyncSettingsTyp.EMAILREMINDER, "MonitoringBirthDayEmailVorlage", "4");
                Tab(SyncSettingsTyp.EMAILREMINDER, "MonitoringAnniversary25d", "True");

                SyncSettingsList reminder = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.Reminder);
                Assert.True(reminder.ToBool(SyncSettingsEnum.REMINDER_BIRTHDAY, false));
                // "3" is parsed as an int; the default of 1 shows whether the row was found.
                Assert.Equal(3, reminder.ToInt(SyncSettingsEnum.INPUT_REMINDER_BIRTHDAY_DAYSBEFORE, 1));
                Assert.True(reminder.ToBool(SyncSettingsEnum.OPTION_REMINDER_ADD_ADMIN, false));
                Assert.True(reminder.ToBool(SyncSettingsEnum.OPTION_REMINDER_ADD_EXTRAADDRESS, false));
                // The stored "4" is a template number, read back as an int.
                Assert.Equal(4, reminder.ToInt(SyncSettingsEnum.OPTION_REMINDER_USE_HTMLTEMPLATE, 0));
                Assert.True(reminder.ToBool(SyncSettingsEnum.OPTION_REMINDER_COMPANYANNIVERSARY_TWENTYFIVE, false));
                // Only the 25-year company anniversary was switched on, so the general anniversary
                // reminder keeps its false default.
                Assert.False(reminder.ToBool(SyncSettingsEnum.REMINDER_ANNIVERSARY, false));
            });
        }

        [Fact]
        public void TheExchangeSettingsOfTheTabAreTheOnesTheServiceSyncsWith()
        {
            db.OnFreshDatabase("SyncTabExchange", conn =>
            {
                Tab(SyncSettingsTyp.EWS, "Exchange1IsEnabled", "True");
                Tab(SyncSettingsTyp.EWS, "Exchange1Server", EwsServer);
                Tab(SyncSettingsTyp.EXCHANGE, "Exchange1ServerVersion", "4");
                Tab(SyncSettingsTyp.EXCHANGE, "SyncPersfolder", "True");
                Tab(SyncSettingsTyp.EmployeeSyncNotificationSettings, "SynchronizeDeputy", "True");
                Tab(SyncSettingsTyp.UM4_OFFICE, "Reminder", "True");
                Tab(SyncSettingsTyp.EXCHANGE, "MorningFrom", "8.5");
                // sbtnTemLeaderGroup_Click: the radio button's Tag under TEAM_LEADER_GROUPPLANNER
                Tab(SyncSettingsTyp.EXCHANGE, SyncSettingsEnum.TEAM_LEADER_GROUPPLANNER.ToString(), "1");

                // Rows saved under EWS, EXCHANGE, EmployeeSyncNotificationSettings and UM4_OFFICE
                // are all read here through the one exchangeSettings group.
                SyncSettingsList ews = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.exchangeSettings);
                Assert.True(ews.ToBool(SyncSettingsEnum.exchangeService_1_Activation));
                Assert.Equal(EwsServer, ews.ToMyString(SyncSettingsEnum.exchangeService_1_ServerIP));
                // The stored int is cast to the EWS managed API's ExchangeVersion, where 4 is
                // Exchange2013.
                Assert.Equal(ExchangeVersion.Exchange2013, (ExchangeVersion)ews.ToInt(SyncSettingsEnum.exchangeService_1_ServerVersion, 0));
                Assert.True(ews.ToBool(SyncSettingsEnum.exchangeExchangeSyncPersCalendar));
                Assert.True(ews.ToBool(SyncSettingsEnum.exchangeExchangeDeputySyncRoomFolder));
                Assert.True(ews.ToBool(SyncSettingsEnum.SyncReminder, false));
                // MorningFrom holds decimal hours: 8.5 gives 8 h 30 min, which differs from the
                // 8:00 default.
                Assert.Equal(new TimeSpan(8, 30, 0), ews.ToTimeSpan(SyncSettingsEnum.exchangeMorningFrom, new TimeSpan(8, 0, 0)));
                // The "1" saved under the radio button's Tag must cast to
                // TeamLeaderOptions.sameUnit.
                Assert.Equal(TeamLeaderOptions.sameUnit, (TeamLeaderOptions)ews.ToInt(SyncSettingsEnum.exchangeTeamLeaderOption, 0));
            });
        }

        [Fact]
        public void TheFingerSwitchAndCycleOfTheTabAreTheServices()
        {
            db.OnFreshDatabase("SyncTabFinger", conn =>
            {
                Tab(SyncSettingsTyp.FingerTypes, "Finger_SyncActive", "True");
                Tab(SyncSettingsTyp.FingerTypes, "Finger_SyncTime", "45");

                SyncSettingsList finger = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.Finger);
                Assert.True(finger.ToBool(SyncSettingsEnum.Enabled, false));
                // The stored "45" is read as a double; the default of 30 shows whether the row was
                // found.
                Assert.Equal(45, finger.ToDouble(SyncSettingsEnum.CycleTime, 30));
            });
        }

        [Fact]
        public void TheCoreTimeSwitchAndTheTemplatesOfTheTabAreWhereTheServiceLooks()
        {
            db.OnFreshDatabase("SyncTabTemplates", conn =>
            {
                Tab(SyncSettingsTyp.CORE, "KernArbeitszeitSyncAus", "True");
                // btnSaveEmailTemplate_Click; the tab lists the templates from EmailVorlage
                Facade.Instance.SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.EmailTemplate, 2, SyncSettingsEnum.EmailTemplateName.ToString(), "Geburtstag"));

                // The core-time switch was saved under CORE but is looked up here as an
                // EmailTemplate setting with context 0, and the assertion requires that lookup to
                // return it.
                SyncSetting gate = Facade.Instance.GetSyncServiceSetting(new SyncSetting(SyncSettingsTyp.EmailTemplate, 0, SyncSettingsEnum.KernArbeitszeitSyncAus.ToString()));
                Assert.True(gate.ToBool());
                // On a fresh database the template saved with context 2 is the only one, so
                // Assert.Single holds; it is listed through the EmailVorlage group.
                Assert.Equal("Geburtstag", Assert.Single(Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.EmailVorlage).GetEmailTemplates()).Name);
            });
        }

        [Fact]
        public void OnAFreshDatabaseTheTabAloneMakesTheServiceMailRemindAndFillTheCalendar()
        {
            db.OnFreshDatabase("SyncTabStart", conn =>
            {
                using (ServiceHost host = new ServiceHost(conn))
                {
                    // The service's first cycle registers its host, stopped.
                    host.Cycle();
                    // These tab names, not the SMTP settings the fixture constructor of
                    // ServiceHost writes, carry the mail path here, so a passing mail check proves
                    // the tab's names reach the service.
                    Tab(SyncSettingsTyp.SMTP, "PasswordMailServiceSmtpActive", "True");
                    Tab(SyncSettingsTyp.SMTP, "PasswordMailServiceSmtpServer", "127.0.0.1");
                    Tab(SyncSettingsTyp.SMTP, "PasswordMailServiceSmtpSSL", "False");
                    // The port of the loopback SMTP host, so the service's mails land where
                    // MailsTo reads them.
                    Tab(SyncSettingsTyp.SMTP, "PasswordMailServiceSmtpPort", host.SmtpPort.ToString());
                    Tab(SyncSettingsTyp.SMTP, "PasswordMailServiceSmtpMail", "dienst@vertrieb.test");
                    Tab(SyncSettingsTyp.SMTP, "PasswordMailServiceSmtpUserName", "Sync-Dienst");
                    Tab(SyncSettingsTyp.SMTP, "IsSendMessagesActive", "True");
                    Tab(SyncSettingsTyp.BIRTHDAY, "MonitoringBirthday", "True");
                    // With 0 days before and the birthday set to today, the reminder is due on
                    // today's run.
                    Tab(SyncSettingsTyp.Reminder, "MonitoringBirthdayDaysBefore", "0");
                    Tab(SyncSettingsTyp.EMAILREMINDER, "MonitoringBirthdayAL", "True");
                    Tab(SyncSettingsTyp.EWS, "Exchange1IsEnabled", "True");
                    Tab(SyncSettingsTyp.EWS, "Exchange1Server", EwsServer);
                    Tab(SyncSettingsTyp.EXCHANGE, "SyncPersfolder", "True");
                    // Switching on works only now, after the first cycle registered the service
                    // row.
                    SetActivity(SyncServiceActivity.Start);

                    Staff staff = Staff.NewDepartment("Vertrieb");
                    MailJobTests.SetEmail(staff.LeaderId, "vertrieb.leitung@vertrieb.test");
                    MailJobTests.SetEmail(staff.EmployeeId, "vertrieb.kraft@vertrieb.test");
                    AbsenceUser employee = MitarbeiterDB.GetUser(staff.EmployeeId, false, false, false, false, true);
                    // Exactly 35 years back keeps today's day and month, so the birthday falls
                    // today.
                    employee.Birthday = DateTime.Today.AddYears(-35);
                    MitarbeiterDB.SetUser(employee, null);
                    // The calendar check below looks in this employee's mailbox; the call must
                    // report that the flag was stored.
                    Assert.True(Facade.Instance.SetUserPersonalCalendarSync(staff.EmployeeId, true));
                    try
                    {
                        Staff.LoginAs(staff.EmployeeId);
                        // Dates in 2030 stay in the future and fall after the 1 Jan 2030 start of
                        // the calendar search below.
                        ulong id = Staff.Book(staff.EmployeeId, "LEAVESUB_ABSENCE", new DateTime(2030, 5, 6), new DateTime(2030, 5, 8), "APPLICATION");
                        // WndProtokoll's mail button: the leader is told before deciding.
                        Facade.Instance.AddSendMessagesJob_Sofort();
                        // This cycle runs the SendMessages job while the application is still
                        // undecided, so the leader's mail goes out before the decision.
                        host.Cycle();
                        string message = "";
                        Staff.LoginAs(staff.LeaderId);
                        // Decide returns the entry's id; message is filled through ref.
                        Assert.Equal(id, Staff.Decide(id, "APPROVAL", ref message));
                    }
                    finally
                    {
                        // Runs even when an assertion fails, so later code never stays logged in
                        // as one of these users.
                        Staff.LoginAs(0);
                    }

                    // WndProtokoll's Exchange button; the birthday reminder is the daily job the
                    // service queued at its start.
                    Facade.Instance.AddEWSSofortJob_Sofort("de-DE");
                    // One cycle runs both the Exchange job just queued and the daily birthday
                    // reminder queued when the host started.
                    host.Cycle();

                    MimeMessage[] mails = host.MailsTo("vertrieb.leitung@vertrieb.test");
                    // The subject is matched by the employee's name and the booked range in
                    // dd.MM.yyyy form.
                    Assert.Contains(mails, m => m.Subject.Contains("VertriebKraft") && m.Subject.Contains("06.05.2030 - 08.05.2030"));
                    // ToString("M") is the current culture's month-day pattern, so the expected
                    // text follows the culture the test runs under.
                    Assert.Contains(mails, m => m.HtmlBody.Contains("Test VertriebKraft (Vertrieb) hat am " + DateTime.Today.ToString("M") + " Geburtstag"));
                    // After its run the reminder stays queued with its next date moved into the
                    // future; Assert.Single also shows no second copy was added.
                    Assert.True(Assert.Single(Facade.Instance.GetJobOfTyp_All(SyncServiceJobs.SMSErinnern)).NextTermin > DateTimeOffset.Now);

                    // The Url is a file path, the host's ExchangeFolder plus the server name and
                    // ".xml", so the store is read from the files the service wrote.
                    ExchangeService store = new ExchangeService(ExchangeVersion.Exchange2010_SP2) { Url = new Uri(Path.Combine(host.ExchangeFolder, EwsServer + ".xml")) };
                    CalendarFolder calendar = CalendarFolder.Bind(store, new FolderId(WellKnownFolderName.Calendar, "vertrieb.kraft@vertrieb.test"));
                    // Searching from 1 Jan 2030 with room for ten items, exactly one appointment
                    // must come back: the approved absence.
                    Item item = Assert.Single(calendar.FindItems(new SearchFilter.IsGreaterThanOrEqualTo(AppointmentSchema.Start, new DateTime(2030, 1, 1)), new ItemView(10)).Items);
                    Appointment appointment = Appointment.Bind(store, item.Id);
                    Assert.Contains("Test VertriebKraft", appointment.Subject);
                    Assert.Equal(new DateTime(2030, 5, 6), appointment.Start.Date);
                    // The absence must show as out of office in the calendar.
                    Assert.Equal(LegacyFreeBusyStatus.OOF, appointment.LegacyFreeBusyStatus);

                    // Stopped again, the service leaves a queued job alone.
                    SetActivity(SyncServiceActivity.Stop);
                    Facade.Instance.AddSendMessagesJob_Sofort();
                    host.Cycle();
                    // A stopped service does not take the job, so it is still in SyncJobs after
                    // the cycle.
                    Assert.True(ServiceHost.Queued(SyncServiceJobs.SendMessages, "SendMessages"));
                }
            });
        }

        /// <summary>
        /// The daily jobs that the service queues when it starts (Program.Main → SetServicePath →
        /// its loaders): the reminder, the out-of-office pass and the two finger terminal jobs.
        /// </summary>
        [Fact]
        public void EachStartOfTheServiceQueuesItsDailyJobsOnce()
        {
            db.OnFreshDatabase("DailyJobsQueued", conn =>
            {
                // Nothing is queued before the first start on a fresh database.
                Assert.Empty(Facade.Instance.GetJobOfTyp_All(SyncServiceJobs.SMSErinnern));
                new ServiceHost(conn).Dispose();
                // The second start must not add another copy; each Single below checks that per
                // job type.
                new ServiceHost(conn).Dispose();

                Assert.Equal(Interval.Täglich, Assert.Single(Facade.Instance.GetJobOfTyp_All(SyncServiceJobs.SMSErinnern)).IntervalDaten.Interval);
                // Context 1: the daily pass over all employees (EWSClient.OutOfOfficeStart).
                Assert.Equal(1, Assert.Single(Facade.Instance.GetJobOfTyp_All(SyncServiceJobs.OutOfOfficeDay)).ContextTyp);
                // OrderBy makes the check independent of storage order; the expected array lists
                // the two contexts in the enum's ascending order.
                Assert.Equal(new[] { FingerSyncJobKontextTyp.DeleteRecords, FingerSyncJobKontextTyp.Reboot },
                    Facade.Instance.GetJobOfTyp_All(SyncServiceJobs.FingerPeriod).Select(j => j.ContextTyp).OrderBy(c => c));
            });
        }
    }
}
