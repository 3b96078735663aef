/*
 * Tests the messages that an application and its decision create, and the sync service's queue of
 * unsent messages. The employee logs in and books an application: the request must reach only the
 * leader's inbox, while the employee keeps a copy in the outbox. The leader then logs in and
 * decides, which sends a second message, without action links, to the employee. Each test sets the
 * logged-in user in turn and resets it to user 0 in a finally block.
 */
using System;
using System.Linq;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using Xunit;

namespace QuavaTor.Tests.Absences
{
    [Collection("Database")]
    public class MessageTests
    {
        /// <summary>
        /// Class of the entry type that Staff.Book looks up for each booking.
        /// </summary>
        private const string Leave = "LEAVESUB_ABSENCE";

        private readonly DatabaseFixture db;

        public MessageTests(DatabaseFixture db)
        {
            this.db = db;
        }

        [Fact]
        public void AnApplicationReachesTheInboxOfTheLeaderAndTheDecisionThatOfTheEmployee()
        {
            Staff staff = Staff.NewDepartment("Vertrieb2");
            // A second user of the same unit at level 0, used to show that the request does not
            // reach every member of the unit.
            ulong colleague = Staff.NewUser("Vertrieb2Kollege", staff.UnitId, 0);
            ulong id;
            try
            {
                Staff.LoginAs(staff.EmployeeId);
                id = Staff.Book(staff.EmployeeId, Leave, new DateTime(2030, 4, 8), new DateTime(2030, 4, 9), "APPLICATION");
                // The action info names the leader, whose surname is the department name followed
                // by "Leitung".
                Assert.Contains(CalendarEntryDB.GetLastActionInfo(), a => a.ShortText.Contains("Vertrieb2Leitung"));

                UserMessage request = MailMessageDB.GetUserInboxMessagesLight(staff.LeaderId).Single(m => m.CalEntry.ID == id);
                Assert.Equal(staff.EmployeeId, request.FromUser.ID);
                Assert.True(request.ShowActionLinks);
                Assert.Contains(MailMessageDB.GetUserOutboxMessagesLight(staff.EmployeeId), m => m.ID == request.ID);
                Assert.DoesNotContain(MailMessageDB.GetUserInboxMessagesLight(colleague), m => m.CalEntry.ID == id);
                // Nor does the application land in the sender's own inbox.
                Assert.DoesNotContain(MailMessageDB.GetUserInboxMessagesLight(staff.EmployeeId), m => m.CalEntry.ID == id);

                Staff.LoginAs(staff.LeaderId);
                string message = "";
                Staff.Decide(id, "APPROVAL", ref message);
                UserMessage decision = MailMessageDB.GetUserInboxMessagesLight(staff.EmployeeId).Single(m => m.CalEntry.ID == id);
                Assert.Equal(staff.LeaderId, decision.FromUser.ID);
                // The request carries action links and the decision does not.
                Assert.False(decision.ShowActionLinks);
                // The entry has exactly two messages, the request and the decision.
                Assert.Equal(2, CalendarEntryDB.GetUserMessagesByCalEntry(new CalendarEntry(id)).Count);
            }
            finally
            {
                // Resets the logged-in user, so that later tests in the collection do not act as
                // this leader.
                Staff.LoginAs(0);
            }
        }

        [Fact]
        public void AMessageDeletedByItsRecipientStaysInTheOutboxAndIsSentOnce()
        {
            Staff staff = Staff.NewDepartment("Technik");
            ulong id;
            try
            {
                Staff.LoginAs(staff.EmployeeId);
                id = Staff.Book(staff.EmployeeId, Leave, new DateTime(2030, 5, 13), new DateTime(2030, 5, 14), "APPLICATION");
            }
            finally
            {
                Staff.LoginAs(0);
            }
            UserMessage request = MailMessageDB.GetUserInboxMessagesLight(staff.LeaderId).Single(m => m.CalEntry.ID == id);

            UserMessage unsent = SyncServiceUnsent().Single(m => m.ID == request.ID);
            Assert.Equal("APPLICATION", unsent.CalEntry.ActualStatus);
            Assert.Equal(staff.EmployeeId, unsent.CalEntry.User.ID);
            // Once marked as sent, the message leaves the unsent queue; MailNochmalSenden then
            // puts it back, as the next two assertions check.
            SyncServiceSettingsDB.SetUserMailMessageSent(unsent, true);
            Assert.DoesNotContain(SyncServiceUnsent(), m => m.ID == request.ID);
            CalendarEntryDB.MailNochmalSenden(id);
            Assert.Contains(SyncServiceUnsent(), m => m.ID == request.ID);

            // The delete removes the message from the leader's inbox, while the sender's outbox
            // keeps it.
            Assert.True(MailMessageDB.DeleteUserMailMessage(request, 1));
            Assert.DoesNotContain(MailMessageDB.GetUserInboxMessagesLight(staff.LeaderId), m => m.ID == request.ID);
            Assert.Contains(MailMessageDB.GetUserOutboxMessagesLight(staff.EmployeeId), m => m.ID == request.ID);
        }

        private static UserMessageList SyncServiceUnsent()
        {
            return SyncServiceSettingsDB.GetUnsentMessages(false);
        }
    }
}
