using System;
using System.IO;
using System.Net.Mail;

namespace QuavaTor.Common
{
    /// <summary>
    /// Writes a mail message as an .eml file that the user's mail program opens.
    /// </summary>
    public static class MailUtility
    {
        /// <summary>
        /// Saves the message to path (replacing the file). With asDraft the file carries the
        /// header X-Unsent: 1, so the mail program opens it as a new mail ready to send.
        /// </summary>
        public static void Save(MailMessage message, string path, bool asDraft)
        {
            string pickupDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pickupDirectory);
            try
            {
                using (SmtpClient client = new SmtpClient("localhost"))
                {
                    client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                    client.PickupDirectoryLocation = pickupDirectory;
                    client.Send(message);
                }
                string written = Directory.GetFiles(pickupDirectory, "*.eml")[0];
                string content = File.ReadAllText(written);
                if (asDraft)
                {
                    content = "X-Unsent: 1" + Environment.NewLine + content;
                }
                File.WriteAllText(path, content);
            }
            finally
            {
                Directory.Delete(pickupDirectory, true);
            }
        }
    }
}
