using System.Collections.Generic;

namespace GalriNex
{
    /// <summary>
    /// The body of a Graph sendMail call: the message, which GraphHelper.SendMail fills.
    /// </summary>
    public class MailContentModel
    {
        public MessageModel message { get; set; }
    }

    public class MessageModel
    {
        public string Subject { get; set; }
        public ItemtBodyModel Body { get; set; } = new ItemtBodyModel();
        public List<RecipientModel> ToRecipients { get; set; } = new List<RecipientModel>();
        public List<FileAttachmentModel> Attachments { get; set; } = new List<FileAttachmentModel>();
    }

    public class EmailAddressModel
    {
        public EmailAddressModel(string address, string name)
        {
            Address = address;
            Name = name;
        }

        public string Address { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// The body of a mailboxSettings PATCH.
    /// </summary>
    public class MailboxSettingsModel
    {
        public AutomaticRepliesSettingModel AutomaticRepliesSetting { get; set; }
    }
}
