/*
 * Stores, reads and updates messages to users about calendar entries. A change to an entry goes
 * through WriteMessagesForChange, which chooses the recipients by change type; WriteMessage then
 * builds the subject and body and inserts each message as unsent. Informed records every informed
 * name in informedUsers and adds an information notice. GetUnsentMessages reads the rows still
 * flagged unsent, and SetUserMailMessageSent sets or clears that flag; MailNochmalSenden clears it
 * again for an entry's latest messages. All reads go through ReadMessages, which joins the base
 * select with one of the WHERE fragments and the fixed order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Evrolor.Common;
using EvroLor.UserManagement;
using EvroLor.Utils;

namespace EvroLor.AbsenceManagement
{
    /// <summary>
    /// Messages to users about calendar entries: written when an entry changes, sent as mail by
    /// the sync service, read in the program's inbox and outbox.
    /// </summary>
    public partial class AbsenceManager
    {
        /// <summary>
        /// Both User joins are outer, so a message whose sender or recipient has no User row is
        /// still read; its names then come back null.
        /// </summary>
        private const string SQL_SELECT_MESSAGES = "SELECT UserMessage.userMessageID, UserMessage.fromUserID, UserMessage.toUserID, UserMessage.subject, UserMessage.body, UserMessage.calendarEntryID, UserMessage.firstEntryID, UserMessage.showActionLinks, UserMessage.creationDate, FromUser.surname AS fromSurname, FromUser.firstname AS fromFirstname, ToUser.surname AS toSurname, ToUser.firstname AS toFirstname FROM UserMessage LEFT OUTER JOIN [User] FromUser ON FromUser.userID = UserMessage.fromUserID LEFT OUTER JOIN [User] ToUser ON ToUser.userID = UserMessage.toUserID";
        /// <summary>
        /// The date bound is inclusive, and deletedByReceiver hides a message only from the
        /// recipient's inbox, not from the sender's outbox.
        /// </summary>
        private const string SQL_WHERE_INBOX = " WHERE UserMessage.toUserID = @USER_ID AND UserMessage.deletedByReceiver = 0 AND UserMessage.creationDate >= @DATE";
        private const string SQL_WHERE_OUTBOX = " WHERE UserMessage.fromUserID = @USER_ID AND UserMessage.deletedBySender = 0 AND UserMessage.creationDate >= @DATE";
        private const string SQL_WHERE_ENTRY = " WHERE UserMessage.calendarEntryID = @ENTRY_ID";
        private const string SQL_WHERE_UNSENT = " WHERE UserMessage.isSent = 0";
        private const string SQL_ORDER_MESSAGES = " ORDER BY UserMessage.creationDate, UserMessage.userMessageID";
        /// <summary>
        /// Every message starts with isSent 0, so it waits for GetUnsentMessages. SCOPE_IDENTITY
        /// returns the new row's ID, which WriteMessage does not use.
        /// </summary>
        private const string SQL_INSERT_MESSAGE = "INSERT INTO UserMessage (fromUserID, toUserID, subject, body, calendarEntryID, firstEntryID, showActionLinks, creationDate, isSent) VALUES (@FROM_ID, @TO_ID, @SUBJECT, @BODY, @ENTRY_ID, @FIRST_ENTRY_ID, @LINKS, @DATE, 0);SELECT SCOPE_IDENTITY()";
        /// <summary>
        /// SetUserMailMessageSent passes the current time as the date when marking sent and null
        /// when marking unsent.
        /// </summary>
        private const string SQL_UPDATE_MESSAGE_SENT = "UPDATE UserMessage SET isSent = @SENT, sentDate = @DATE WHERE userMessageID = @MESSAGE_ID";
        /// <summary>
        /// The two soft deletes set separate flags, so the row stays until the hard delete below
        /// removes it.
        /// </summary>
        private const string SQL_DELETE_MESSAGE_AS_RECEIVER = "UPDATE UserMessage SET deletedByReceiver = 1 WHERE userMessageID = @MESSAGE_ID";
        private const string SQL_DELETE_MESSAGE_AS_SENDER = "UPDATE UserMessage SET deletedBySender = 1 WHERE userMessageID = @MESSAGE_ID";
        private const string SQL_DELETE_MESSAGE = "DELETE FROM UserMessage WHERE userMessageID = @MESSAGE_ID";

        /// <summary>
        /// The messages to the user since the date, not deleted by the user; sender, recipient
        /// and entry with their IDs (and the users' names) only.
        /// </summary>
        public UserMessageList GetUserInboxMessagesLight(ulong userId, DateTime creationDate)
        {
            return ReadMessages(SQL_WHERE_INBOX, false, Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@DATE", SqlDbType.DateTime, creationDate));
        }

        /// <summary>
        /// The messages from the user since the date, not deleted by the user.
        /// </summary>
        public UserMessageList GetUserOutboxMessagesLight(ulong userId, DateTime creationDate)
        {
            return ReadMessages(SQL_WHERE_OUTBOX, false, Param("@USER_ID", SqlDbType.BigInt, (long)userId), Param("@DATE", SqlDbType.DateTime, creationDate));
        }

        /// <summary>
        /// Deletes the message for one side: 1 as its recipient, 2 as its sender (the other side
        /// keeps it), 0 for both.
        /// </summary>
        public bool DeleteUserMailMessage(UserMessage msg, int delAs)
        {
            // Any delAs other than 1 or 2 (0, but also 3 or -1) takes the hard delete. The result
            // is true when at least one row was changed.
            string sql = delAs == 1 ? SQL_DELETE_MESSAGE_AS_RECEIVER : delAs == 2 ? SQL_DELETE_MESSAGE_AS_SENDER : SQL_DELETE_MESSAGE;
            return ExecuteNonQuery(sql, Param("@MESSAGE_ID", SqlDbType.BigInt, (long)msg.ID)) > 0;
        }

        /// <summary>
        /// All messages written about the entry, oldest first.
        /// </summary>
        public UserMessageList GetUserMessagesByCalEntry(CalendarEntry calEntry)
        {
            return ReadMessages(SQL_WHERE_ENTRY, false, Param("@ENTRY_ID", SqlDbType.BigInt, (long)calEntry.ID));
        }

        /// <summary>
        /// The messages still to be sent, with their entries; needUsers reads sender and
        /// recipient in full.
        /// </summary>
        public UserMessageList GetUnsentMessages(bool needUsers)
        {
            // The true flag makes ReadMessages load each message's full calendar entry.
            UserMessageList messages = ReadMessages(SQL_WHERE_UNSENT, true);
            if (needUsers)
            {
                // Caches users by ID for this call, so a leader who receives ten messages is
                // loaded once, not ten times.
                Dictionary<ulong, AbsenceUser> users = new Dictionary<ulong, AbsenceUser>();
                foreach (UserMessage message in messages)
                {
                    message.FromUser = FullUser(message.FromUser.ID, users);
                    message.ToUser = FullUser(message.ToUser.ID, users);
                }
            }
            return messages;
        }

        public ulong SetUserMailMessageSent(UserMessage userMsg, bool isSent)
        {
            // Clearing the sent flag also clears sentDate, so a message that is to be sent again
            // carries no old send time.
            ExecuteNonQuery(SQL_UPDATE_MESSAGE_SENT, Param("@SENT", SqlDbType.Bit, isSent), Param("@DATE", SqlDbType.DateTime, isSent ? (object)DateTime.Now : null),
                Param("@MESSAGE_ID", SqlDbType.BigInt, (long)userMsg.ID));
            return userMsg.ID;
        }

        /// <summary>
        /// Sends the messages of the entry's last change once more.
        /// </summary>
        public void MailNochmalSenden(ulong entryId)
        {
            // Clearing the list first leaves only the notices of this call in the action messages.
            ClearActionMessageList();
            UserMessageList messages = ReadMessages(SQL_WHERE_ENTRY, false, Param("@ENTRY_ID", SqlDbType.BigInt, (long)entryId));
            if (messages.Count == 0)
            {
                string none = Text("Zu diesem Eintrag gibt es keine Nachricht.", "There is no message about this entry.");
                InsertActionInfo(new ActionMessageEX { ActionType = AType.INFORMATION, ShortText = none, LongText = none });
                return;
            }
            // Only messages whose creation date equals the latest one are reset. If an entry has
            // one message at 10:00 and two at 11:30, only the two from 11:30 go back to unsent.
            DateTime last = messages.Max(m => m.MsgDate);
            foreach (UserMessage message in messages.Where(m => m.MsgDate == last))
            {
                // Once the flag is cleared, GetUnsentMessages returns the message again for
                // sending.
                SetUserMailMessageSent(message, false);
                Informed(message.ToUser);
            }
        }

        /// <summary>
        /// Writes the messages a change of the entry causes: an application or cancel application
        /// goes to the first available leader (and the deputies, when they have to approve), a
        /// decision goes to the entry's user (and the deputies, when they are to be told).
        /// Nobody gets a message about his own change. exceeds notes in a request that the entry
        /// takes more leave than is left.
        /// </summary>
        private void WriteMessagesForChange(CalendarEntry entry, string change, CalendarEntry firstEntry, bool exceeds)
        {
            // Recipients in withLinks get messages with action links set; those in withoutLinks
            // get plain messages.
            List<User> withLinks = new List<User>();
            List<User> withoutLinks = new List<User>();
            AbsenceUser owner = entry.User;
            List<AbsenceUser> deputies = DeputiesOf(entry).ToList();
            switch (change)
            {
                case CalendarEntryChangeTypes.APPLICATION:
                case CalendarEntryChangeTypes.CANCELAPPLICATION:
                    // When no leader is found as available, every leader of the owner gets the
                    // request instead.
                    AbsenceUser leader = GetFirstAvailableLeaderForUserEntryMail(owner, entry, false, true);
                    if (leader != null)
                    {
                        withLinks.Add(leader);
                    }
                    else
                    {
                        withLinks.AddRange(GetLeadersForUser(owner));
                    }
                    // Deputies are added only for an APPLICATION. A cancel application goes to the
                    // leaders alone.
                    if (change == CalendarEntryChangeTypes.APPLICATION && GetGlobalParameter(UM4GlobaleEinstellung.DEPUTY_MUST_APPROVE.Description(), true) == "1")
                    {
                        withLinks.AddRange(deputies);
                    }
                    break;
                case CalendarEntryChangeTypes.APPROVAL:
                case CalendarEntryChangeTypes.PARTIALAPPROVAL:
                case CalendarEntryChangeTypes.DISAPPROVAL:
                case CalendarEntryChangeTypes.DEPUTYAPPROVAL:
                case CalendarEntryChangeTypes.DEPUTYDISAPPROVAL:
                case CalendarEntryChangeTypes.CANCELAPPROVAL:
                case CalendarEntryChangeTypes.CANCELATION:
                    // Every decision goes to the entry's owner. Deputies are added only for a full
                    // APPROVAL when the global setting is "1".
                    withoutLinks.Add(owner);
                    if (change == CalendarEntryChangeTypes.APPROVAL && GetGlobalParameter(UM4GlobaleEinstellung.InformStellVertreterUeberDieEntscheidung.Description(), true) == "1")
                    {
                        withoutLinks.AddRange(deputies);
                    }
                    break;
                default:
                    // Any other change type writes no message and informs nobody.
                    return;
            }
            // Seeding the set with the logged-in user keeps that user from getting a message.
            // HashSet.Add returns false for an ID already present, so a user in both lists (a
            // leader who is also a deputy) gets one message. Because withLinks is processed first,
            // that message has links.
            HashSet<ulong> done = new HashSet<ulong> { LoggedUser.ID };
            foreach (User to in withLinks)
            {
                if (done.Add(to.ID))
                {
                    WriteMessage(entry, change, to, true, firstEntry, exceeds);
                }
            }
            foreach (User to in withoutLinks)
            {
                if (done.Add(to.ID))
                {
                    // The over-the-leave note is never added to decision messages, because exceeds
                    // is forced to false here.
                    WriteMessage(entry, change, to, false, firstEntry, false);
                }
            }
        }

        private void WriteMessage(CalendarEntry entry, string change, User to, bool showActionLinks, CalendarEntry firstEntry, bool exceeds)
        {
            string typeName = entry.Type != null ? entry.Type.AbsName : "";
            // A one-day entry gives a single date in dd.MM.yyyy form. A longer entry gives "start
            // - end"; only the date parts are compared.
            string period = entry.EntryStart.ToString("dd.MM.yyyy") + (entry.EntryEnd.Date != entry.EntryStart.Date ? " - " + entry.EntryEnd.ToString("dd.MM.yyyy") : "");
            // The subject reads, for example, "Approval: <type name> <owner's full name>
            // <period>". It is empty of a type name when the entry has no type.
            string subject = ChangeName(change) + ": " + typeName + " " + entry.User.UserFullName + " " + period;
            string body = string.Format(Text("{0} hat den Eintrag {1} von {2} ({3}) geändert: {4}.", "{0} changed the entry {1} of {2} ({3}): {4}."),
                LoggedUser.ID == 0 ? "Administrator" : LoggedUser.UserFullName, typeName, entry.User.UserFullName, period, ChangeName(change));
            if (!string.IsNullOrWhiteSpace(entry.Comment))
            {
                body += Environment.NewLine + Text("Kommentar: ", "Comment: ") + entry.Comment;
            }
            if (exceeds)
            {
                body += Environment.NewLine + Text("Der Eintrag überschreitet den verbleibenden Urlaub.", "The entry exceeds the leave left.");
            }
            // A missing firstEntry is stored as 0, which ReadMessages later reads back as
            // firstEntryId 0.
            ExecuteScalar(SQL_INSERT_MESSAGE, Param("@FROM_ID", SqlDbType.BigInt, (long)LoggedUser.ID), Param("@TO_ID", SqlDbType.BigInt, (long)to.ID),
                Param("@SUBJECT", SqlDbType.NVarChar, subject), Param("@BODY", SqlDbType.NVarChar, body), Param("@ENTRY_ID", SqlDbType.BigInt, (long)entry.ID),
                Param("@FIRST_ENTRY_ID", SqlDbType.BigInt, firstEntry != null ? (long)firstEntry.ID : 0L), Param("@LINKS", SqlDbType.Bit, showActionLinks),
                Param("@DATE", SqlDbType.DateTime, DateTime.Now));
            // Called once per inserted message, so a user's name is recorded once for each message
            // written to them.
            Informed(to);
        }

        private void Informed(User to)
        {
            string name = to.ID == 0 ? "Administrator" : to.UserFullName;
            // informedUsers is locked while a name is added.
            lock (informedUsers)
            {
                informedUsers.Add(name);
            }
            string text = string.Format(Text("{0} wurde benachrichtigt.", "{0} has been informed."), name);
            // AssociatedUser becomes null when the recipient is a plain User rather than an
            // AbsenceUser.
            InsertActionInfo(new ActionMessageEX { ActionType = AType.INFORMATION, ShortText = text, LongText = text, AssociatedUser = to as AbsenceUser });
        }

        private string ChangeName(string change)
        {
            switch (change)
            {
                case CalendarEntryChangeTypes.APPLICATION: return Text("Antrag", "Application");
                case CalendarEntryChangeTypes.APPROVAL: return Text("Genehmigung", "Approval");
                case CalendarEntryChangeTypes.PARTIALAPPROVAL: return Text("Teilgenehmigung", "Partial approval");
                case CalendarEntryChangeTypes.DEPUTYAPPROVAL: return Text("Zustimmung der Vertretung", "Approval of the deputy");
                case CalendarEntryChangeTypes.DISAPPROVAL: return Text("Ablehnung", "Refusal");
                case CalendarEntryChangeTypes.DEPUTYDISAPPROVAL: return Text("Ablehnung der Vertretung", "Refusal of the deputy");
                case CalendarEntryChangeTypes.CANCELAPPLICATION: return Text("Stornierungsantrag", "Cancel application");
                case CalendarEntryChangeTypes.CANCELAPPROVAL: return Text("Stornierung genehmigt", "Cancellation approved");
                case CalendarEntryChangeTypes.CANCELATION: return Text("Stornierung", "Cancellation");
                // An unknown change type is shown by its own code string.
                default: return change;
            }
        }

        /// <summary>
        /// Also caches whatever GetUserOrDefault returns for an ID, so each ID is looked up at most
        /// once per dictionary.
        /// </summary>
        private AbsenceUser FullUser(ulong userId, Dictionary<ulong, AbsenceUser> users)
        {
            AbsenceUser user;
            if (!users.TryGetValue(userId, out user))
            {
                user = GetUserOrDefault(userId, false);
                users[userId] = user;
            }
            return user;
        }

        private UserMessageList ReadMessages(string condition, bool withEntries, params SqlParameter[] parameters)
        {
            UserMessageList messages = new UserMessageList();
            SqlConnection connection = GetConnection();
            try
            {
                // Each WHERE fragment begins with a space, so it joins cleanly between the select
                // and the ORDER BY.
                SqlCommand command = NewCommand(SQL_SELECT_MESSAGES + condition + SQL_ORDER_MESSAGES, connection);
                command.Parameters.AddRange(parameters);
                connection.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    UserMessage message = new UserMessage();
                    // The bigint columns are read as long and then converted to ulong.
                    message.ID = (ulong)(long)reader["userMessageID"];
                    message.FromUser = new User((ulong)(long)reader["fromUserID"], reader["fromSurname"] as string, reader["fromFirstname"] as string);
                    message.ToUser = new User((ulong)(long)reader["toUserID"], reader["toSurname"] as string, reader["toFirstname"] as string);
                    message.Subject = reader["subject"] as string;
                    message.Body = reader["body"] as string;
                    // Here the entry carries only its ID; with withEntries set it is replaced by
                    // the loaded entry after the read.
                    message.CalEntry = new CalendarEntry((ulong)(long)reader["calendarEntryID"]);
                    // A value of 0 means no first entry, matching what WriteMessage stores.
                    message.firstEntryId = (ulong)(long)reader["firstEntryID"];
                    message.ShowActionLinks = (bool)reader["showActionLinks"];
                    message.MsgDate = (DateTime)reader["creationDate"];
                    messages.Add(message);
                }
            }
            finally
            {
                connection.Close();
            }
            if (withEntries)
            {
                Dictionary<ulong, CalendarEntry> entries = new Dictionary<ulong, CalendarEntry>();
                // Messages with entry ID 0 keep the ID-only placeholder. Each distinct entry ID is
                // loaded once, after the connection above has been closed.
                foreach (UserMessage message in messages.Where(m => m.CalEntry.ID > 0))
                {
                    CalendarEntry entry;
                    if (!entries.TryGetValue(message.CalEntry.ID, out entry))
                    {
                        entry = GetCalendarEntryByID(message.CalEntry.ID, false);
                        entries[message.CalEntry.ID] = entry;
                    }
                    message.CalEntry = entry;
                }
            }
            return messages;
        }
    }
}
