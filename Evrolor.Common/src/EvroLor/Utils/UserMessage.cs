using System;
using System.ComponentModel;
using EvroLor.UserManagement;

namespace EvroLor.Utils
{
    /// <summary>
    /// A message of the absence management to a user about a calendar entry, to be sent as mail.
    /// </summary>
    public class UserMessage : INotifyPropertyChanged
    {
        private bool isAfterFilterVisible = true;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Whether the message passes the filter of the message list (shown until a filter hides
        /// it).
        /// </summary>
        public bool IsAfterFilterVisible
        {
            get { return isAfterFilterVisible; }
            set
            {
                isAfterFilterVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsAfterFilterVisible)));
            }
        }

        public ulong ID { get; set; }

        public User FromUser { get; set; }

        public User ToUser { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        /// <summary>
        /// When the message was written.
        /// </summary>
        public System.DateTime MsgDate { get; set; }

        public CalendarEntry CalEntry { get; set; }

        /// <summary>
        /// The first entry of the series the message is about, 0 for none.
        /// </summary>
        public ulong firstEntryId { get; set; }

        /// <summary>
        /// Whether the mail offers links to approve or refuse.
        /// </summary>
        public bool ShowActionLinks { get; set; }

        /// <summary>
        /// When the receiver read it; null while unread.
        /// </summary>
        public DateTime? MsgRead { get; set; }
    }
}
