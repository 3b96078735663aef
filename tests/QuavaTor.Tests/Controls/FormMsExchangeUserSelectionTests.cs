/*
 * Drives the Exchange user selection dialog through its named controls against a temporary XML
 * directory of three mailboxes. The test searches, clears with a blank search, selects a user and
 * confirms with OK. It checks the result tree and the selected users.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvroLor.Controls;
using Microsoft.Exchange.WebServices.Data;
using Xunit;

namespace QuavaTor.Tests.Controls
{
    /// <summary>The Exchange user selection dialog (007), shown on an X display, on a directory in the EWS stand-in's store.</summary>
    public class FormMsExchangeUserSelectionTests
    {
        /// <summary>
        /// Finds controls by name through all child controls, so a renamed control makes index 0
        /// throw.
        /// </summary>
        private static void Search(Form form, string text)
        {
            form.Controls.Find("txtSearchUser", true)[0].Text = text;
            ((Button)form.Controls.Find("btnSearchUser", true)[0]).PerformClick();
        }

        [Fact]
        public void TheSearchListsTheDirectoryUsersOfATypedNameAndTheSelectionIsTakenWithOK()
        {
            // A Guid in "N" form gives each run its own file, so runs never share a directory.
            string store = Path.Combine(Path.GetTempPath(), "directory-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(store, "<ExchangeStore>"
                + "<Mailbox Address='anna.meyer@firma.example' DisplayName='Meyer, Anna' Department='Vertrieb'/>"
                + "<Mailbox Address='erik.meyerhoff@firma.example' DisplayName='Meyerhoff, Erik' Department='Einkauf'/>"
                + "<Mailbox Address='max.mustermann@firma.example' DisplayName='Mustermann, Max' Department='Management'/>"
                + "</ExchangeStore>");
            using (var form = new FormMsExchangeUserSelection())
            {
                form.ExService = new ExchangeService(ExchangeVersion.Exchange2007_SP1) { Url = new Uri(store) };
                form.Show();
                var results = (TreeView)form.Controls.Find("tvResults", true)[0];
                // The first root node holds the results, and every assert reads its child nodes.
                TreeNode organisation = results.Nodes[0];

                Search(form, "mey");
                // "mey" matches Meyer and Meyerhoff but not Mustermann. Each node reads an
                // eight-digit number, name, department and address, separated by four spaces.
                Assert.Equal(new[] { "00000001    Meyer, Anna    Vertrieb    anna.meyer@firma.example", "00000002    Meyerhoff, Erik    Einkauf    erik.meyerhoff@firma.example" },
                    organisation.Nodes.Cast<TreeNode>().Select(n => n.Text));

                // A search of only spaces leaves no result nodes.
                Search(form, "  ");
                Assert.Empty(organisation.Nodes);

                Search(form, "Max");
                // "Max" leaves only Mustermann, who becomes the selected node that OK takes.
                results.SelectedNode = organisation.Nodes[0];
                ((Button)form.Controls.Find("btnOK", true)[0]).PerformClick();
                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal("max.mustermann@firma.example", Assert.Single(form.SelectedUsers).Address);
            }
        }
    }
}
