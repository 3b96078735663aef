using EvroLor.Common.Core;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using System;

namespace EvroLor.CommonDatabase
{
    public class MailMessageDB : Evrolor.CommonDatabase.BaseDB
    {
        #region public methods (benutzer)

        /// <summary>
        /// Inbox Nachrichten ermitteln - nur Mitarbeiter Nachrichten
        /// </summary>
        /// <param name="userId">Die userId</param>
        /// <param name="creationDate">Nachrichten ab diesem Datum ermitteln</param>
        /// <returns>Die Nachrichten</returns>
        public static UserMessageList GetUserInboxMessagesLight(ulong userId, DateTime? creationDate = null)
        {
            // A null date becomes 1900-01-01, so all messages from that date on are returned. The
            // cast below therefore always has a value.
            if (creationDate == null)
            {
                creationDate = new DateTime(1900, 1, 1);
            }
            return SingletoneUM.Instance.am.GetUserInboxMessagesLight(userId, (DateTime)creationDate);
        }

        /// <summary>
        /// Outbox Nachrichten ermitteln - nur Mitarbeiter Nachrichten
        /// </summary>
        /// <param name="userId">Die userId</param>
        /// <param name="creationDate">Nachrichten ab diesem Datum ermitteln</param>
        /// <returns>Die Nachrichten</returns>
        public static UserMessageList GetUserOutboxMessagesLight(ulong userId, DateTime? creationDate = null)
        {
            // Same default as the inbox: a null date means all messages from 1900-01-01 on.
            if (creationDate == null)
            {
                creationDate = new DateTime(1900, 1, 1);
            }
            return SingletoneUM.Instance.am.GetUserOutboxMessagesLight(userId, (DateTime)creationDate);
        }

        /// <summary>
        /// delAs is passed through unchanged; its meaning is defined by am.DeleteUserMailMessage.
        /// </summary>
        public static bool DeleteUserMailMessage(UserMessage msg, int delAs = 0)
        {
            return SingletoneUM.Instance.am.DeleteUserMailMessage(msg, delAs);
        }
        #endregion
    }
}
