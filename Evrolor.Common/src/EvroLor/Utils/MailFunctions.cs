using System;
using System.Diagnostics;

namespace EvroLor.Utils
{
    /// <summary>
    /// Opens a new mail in the user's mail program (a mailto: link).
    /// </summary>
    public static class MailFunctions
    {
        public static void OpenEmail(string address, string subject, string body)
        {
            string link = "mailto:" + address
                + "?subject=" + Uri.EscapeDataString(subject ?? string.Empty)
                + "&body=" + Uri.EscapeDataString(body ?? string.Empty);
            Process.Start(link);
        }
    }
}
