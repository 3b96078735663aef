/*
 * Reads summaries of a user's inbox and outbox messages, and deletes messages, through
 * MailMessageDB.
 */
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using System;

namespace QuavaTor.Businnes.Service
{
    public class MailMessageService
    {
        public static UserMessageList GetUserInboxMessagesLight(ulong userId, DateTime? creationDate = null)
        {
            // A null date becomes 1 January 1900 before the query, so callers may leave it out;
            // the outbox method follows the same rule.
            if (creationDate == null)
                creationDate = new DateTime(1900, 1, 1);
            return EvroLor.CommonDatabase.MailMessageDB.GetUserInboxMessagesLight(userId, creationDate);
        }

        public static UserMessageList GetUserOutboxMessagesLight(ulong userId, DateTime? creationDate = null)
        {
            if (creationDate == null)
                creationDate = new DateTime(1900, 1, 1);

            return EvroLor.CommonDatabase.MailMessageDB.GetUserOutboxMessagesLight(userId, creationDate);
        }

        public static bool DeleteUserMailMessage(UInt64 msgId, int delAs = 0)
        {
            // Only the ID is set on the message, and delAs is passed on as given, defaulting to 0.
            UserMessage usermsg = new UserMessage();
            usermsg.ID = msgId;
            return MailMessageDB.DeleteUserMailMessage(usermsg, delAs);
        }
    }


}
