using EvroLor.UserManagement;

namespace EvroLor.Utils
{
    /// <summary>
    /// A message of the absence management to a user about a calendar entry, to be sent as mail.
    /// </summary>
    public class UserMessage
    {
        public ulong ID { get; set; }

        public User FromUser { get; set; }

        public User ToUser { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public CalendarEntry CalEntry { get; set; }

        /// <summary>
        /// The first entry of the series the message is about, 0 for none.
        /// </summary>
        public ulong firstEntryId { get; set; }

        /// <summary>
        /// Whether the mail offers links to approve or refuse.
        /// </summary>
        public bool ShowActionLinks { get; set; }
    }
}
