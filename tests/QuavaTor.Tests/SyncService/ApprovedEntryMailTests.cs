/*
 * Tests the message job for approved absence entries. Each test books an application as the
 * employee, approves it as the leader, queues an immediate send job and runs one service cycle. It
 * then checks the mails caught by ServiceHost, the unsent messages and the log.
 */
using System;
using System.Linq;
using EvroLor.Utils;
using MimeKit;
using QuavaTor.Businnes;
using QuavaTor.Tests.Absences;
using Xunit;

namespace QuavaTor.Tests.SyncService
{
    [Collection("Database")]
    public class ApprovedEntryMailTests : IDisposable
    {
        private const string Leave = "LEAVESUB_ABSENCE";

        private readonly ServiceHost host;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own ServiceHost on the
        /// shared fixture, and Dispose ends it afterwards.
        /// </summary>
        public ApprovedEntryMailTests(DatabaseFixture db)
        {
            host = new ServiceHost(db);
        }

        public void Dispose()
        {
            host.Dispose();
        }

        /// <summary>
        /// Books the application as the employee, then switches to the leader to approve it; Decide
        /// must return the same entry id.
        /// </summary>
        private static ulong ApplyAndApprove(Staff staff, DateTime start, DateTime end)
        {
            try
            {
                Staff.LoginAs(staff.EmployeeId);
                ulong id = Staff.Book(staff.EmployeeId, Leave, start, end, "APPLICATION");
                Staff.LoginAs(staff.LeaderId);
                string message = "";
                Assert.Equal(id, Staff.Decide(id, "APPROVAL", ref message));
                return id;
            }
            finally
            {
                // Runs even when an assert fails, so the next caller starts at login 0.
                Staff.LoginAs(0);
            }
        }

        [Fact]
        public void TheMailsAboutAnApprovedEntryWithoutDeputyAreSent()
        {
            Staff staff = Staff.NewDepartment("Versand");
            MailJobTests.SetEmail(staff.LeaderId, "versand.leitung@firma.test");
            MailJobTests.SetEmail(staff.EmployeeId, "versand.kraft@firma.test");
            // The planner's new entry for both selected (WndCalendarEntry(listUserid, start, end)) takes them.
            foreach (ulong userId in new[] { staff.EmployeeId, staff.LeaderId })
            {
                AbsenceUser user = Facade.Instance.GetUser(userId, false, false, false, false, false);
                // Precondition: the booked week must lie between each user's entry and retirement
                // dates, or the mail checks would fail for an unrelated reason.
                Assert.True(new DateTime(2031, 5, 5) >= user.EntryDate.Date && new DateTime(2031, 5, 9) <= user.RetirementDate.Date);
            }
            ulong id = ApplyAndApprove(staff, new DateTime(2031, 5, 5), new DateTime(2031, 5, 9));
            // The entry is expected to carry deputy id 0, the no-deputy case this test covers.
            Assert.Equal(0UL, Facade.Instance.GetCalendarEntryByID(id).Deputy.ID);

            Facade.Instance.AddSendMessagesJob_Sofort();
            host.Cycle();

            // Single fails on zero or several mails. The one approval must show the range as
            // dd.MM.yyyy - dd.MM.yyyy and an entryID parameter with the entry id.
            MimeMessage approval = Assert.Single(host.MailsTo("versand.kraft@firma.test"));
            Assert.Contains("05.05.2031 - 09.05.2031", approval.HtmlBody);
            Assert.Contains("entryID=" + id, approval.HtmlBody);
            Assert.Single(host.MailsTo("versand.leitung@firma.test"));
            // After the send, no unsent message for this entry may remain.
            Assert.DoesNotContain(Facade.Instance.GetUnsentMessages(false), m => m.CalEntry.ID == id);
        }

        [Fact]
        public void AMessageToALeaderWithoutAddressIsLoggedUnlessTheLeaderIsFlagged()
        {
            Staff blank = Staff.NewDepartment("Lackiererei");
            Staff flagged = Staff.NewDepartment("Schlosserei");
            // WndMitarbeiter.Speichern with chcIsLeerEmail ticked.
            AbsenceUser leader = Facade.Instance.GetUser(flagged.LeaderId, true, true, true, true, true);
            leader.Email = "";
            leader.EmailIstLeer = true;
            Assert.Equal(flagged.LeaderId, Facade.Instance.SetUser(leader, null));
            // One second back, so log lines written within the current second are still read.
            DateTimeOffset since = DateTimeOffset.Now.AddSeconds(-1);
            ApplyAndApprove(blank, new DateTime(2031, 6, 2), new DateTime(2031, 6, 3));
            ApplyAndApprove(flagged, new DateTime(2031, 6, 2), new DateTime(2031, 6, 3));

            Facade.Instance.AddSendMessagesJob_Sofort();
            host.Cycle();

            UserMessageList unsent = Facade.Instance.GetUnsentMessages(false);
            // The unflagged leader keeps an unsent message and gets an "is empty" log line; the
            // flagged leader gets neither.
            Assert.Contains(unsent, m => m.ToUser.ID == blank.LeaderId);
            Assert.DoesNotContain(unsent, m => m.ToUser.ID == flagged.LeaderId);
            string[] logged = Facade.Instance.GetLogs(since, true, true, true).Select(l => l.Message).ToArray();
            Assert.Contains(logged, l => l.EndsWith(": Mail of Test LackierereiLeitung is empty."));
            Assert.DoesNotContain(logged, l => l.Contains("Mail of Test SchlossereiLeitung"));
        }
    }
}
