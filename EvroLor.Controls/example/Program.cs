using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Exchange.WebServices.Data;

namespace EvroLor.Controls.Example
{
    static class Program
    {
        /// <summary>
        /// Opens the Exchange user selection dialog on the Exchange directory of the store file given
        /// (default: directory.xml beside the program) and prints the users taken with OK.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string store = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directory.xml"));
            Application.EnableVisualStyles();
            using (var form = new FormMsExchangeUserSelection())
            {
                form.ExService = new ExchangeService(ExchangeVersion.Exchange2007_SP1) { Url = new Uri(store) };
                if (form.ShowDialog() == DialogResult.OK)
                {
                    foreach (EmailAddress user in form.SelectedUsers)
                        Console.WriteLine(user.Name + " <" + user.Address + ">");
                }
            }
        }
    }
}
