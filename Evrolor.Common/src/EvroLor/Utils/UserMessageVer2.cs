using System;
using EvroLor.UserManagement;

namespace EvroLor.Utils
{
    /// <summary>
    /// A message as the message log of an entry shows it: sender, receiver, dates and a read text
    /// the view fills in.
    /// </summary>
    public class UserMessageVer2
    {
        public UserMessageVer2(UserMessage message)
        {
            FromUser = message.FromUser;
            ToUser = message.ToUser;
            Subject = message.Subject;
            Body = message.Body;
            MsgDate = message.MsgDate;
            IsUnread = !message.MsgRead.HasValue;
            MsgRead = message.MsgRead ?? DateTime.MinValue;
        }

        public User FromUser { get; private set; }

        public User ToUser { get; private set; }

        public string Subject { get; private set; }

        public string Body { get; private set; }

        public DateTime MsgDate { get; private set; }

        /// <summary>
        /// When the receiver read it; DateTime.MinValue while unread.
        /// </summary>
        public DateTime MsgRead { get; private set; }

        public bool IsUnread { get; private set; }

        /// <summary>
        /// The read column's text, set by the view.
        /// </summary>
        public string StringMsgRead { get; set; }
    }
}
