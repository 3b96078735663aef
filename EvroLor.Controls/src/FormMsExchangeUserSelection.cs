/*
 * A dialog that searches the Exchange directory for entries matching typed text and hands back the
 * mailboxes the user picks. The constructor prepares a connection, which ExService can replace,
 * and wires the search button. A search refills ndOrganisation with one node per match, each
 * carrying its mailbox in Tag. OK gathers the selected nodes' mailboxes into SelectedUsers and
 * closes with DialogResult.OK; before that, SelectedUsers is null.
 */
using System;
using System.Windows.Forms;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Microsoft.Exchange.WebServices.Data;
using DevComponents.DotNetBar;

using EvroLor.Common;

namespace EvroLor.Controls
{
    public partial class FormMsExchangeUserSelection : Office2007Form
    {
        #region FormMsExchangeUserSelection(): Constructor des Formulars

        public FormMsExchangeUserSelection()
        {
            InitializeComponent();

            // This callback is process-wide, so it governs every HTTPS certificate check in the
            // application, not only this dialog's, and each new instance assigns it again.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(EvroLor.Utils.Cryptor.CertificateValidationCallBack);
            // This default connection is replaced entirely once a caller assigns ExService.
            _service = new ExchangeService(ExchangeVersion.Exchange2007_SP1);
            // Authenticates as the logged-on Windows user; no explicit credentials are needed.
            _service.UseDefaultCredentials = true;
            // The handler reads _service at click time, so assigning ExService after construction
            // still takes effect for searches.
            btnSearchUser.Click += new EventHandler(btnSearchUser_Click);
        }

        #endregion

        #region btnOK_Click(sender, e): Ereignisbehandlung der OK-Schaltfläche

        private void btnOK_Click(object sender, EventArgs e)
        {
            // A new list on each OK, so picks from an earlier confirmation never accumulate.
            SelectedUsers = new System.Collections.Generic.List<EmailAddress>();
            foreach (DevComponents.AdvTree.Node node in tvResults.SelectedNodes)
            {
                // Nodes whose Tag is not an EmailAddress are skipped, so selecting a non-result
                // node adds nothing.
                if (node.Tag is EmailAddress user)
                    SelectedUsers.Add(user);
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        #endregion

        #region btnSearchUser_Click(sender, e): Sucht den Filtertext im Exchange-Adressbuch und listet die Benutzer

        private void btnSearchUser_Click(object sender, EventArgs e)
        {
            // Clearing comes before the empty-filter check, so a blank search leaves no stale
            // results behind.
            ndOrganisation.Nodes.Clear();
            string filter = txtSearchUser.Text.Trim();
            if (filter.Length == 0)
                return;
            int uid = 0;
            // DirectoryOnly limits the lookup to the directory, and true asks for contact details,
            // which supply the department cell below.
            foreach (NameResolution user in _service.ResolveName(filter, ResolveNameSearchLocation.DirectoryOnly, true))
            {
                // The counter keys rows by result order in fixed width: the third match gets
                // "00000003".
                var node = new DevComponents.AdvTree.Node { Text = (++uid).ToString("D8"), ImageIndex = 2, Tag = user.Mailbox };
                node.Cells.Add(new DevComponents.AdvTree.Cell { Text = user.Mailbox.Name });
                // Contact can be null, which leaves the department cell empty.
                node.Cells.Add(new DevComponents.AdvTree.Cell { Text = user.Contact?.Department });
                node.Cells.Add(new DevComponents.AdvTree.Cell { Text = user.Mailbox.Address });
                ndOrganisation.Nodes.Add(node);
            }
            ndOrganisation.Expanded = true;
        }

        #endregion

        #region SelectedUsers: Die mit OK übernommenen Benutzer

        public System.Collections.Generic.List<EmailAddress> SelectedUsers { get; private set; }

        #endregion

        #region btnClose_Click(sender, e): Schließt das Benutzerauswahl-Formular ohne eine Auswahl anzunehmen

        private void btnClose_Click(object sender, EventArgs e)
        {
            // SelectedUsers is left as it was, so it still holds an earlier OK's list, or null.
            this.Close();
        }

        #endregion

        #region ExService: Übergibt dem Benutzerauswahlformular eine bereits geöffnete Exchangeverbindung

        /// <summary>
        /// The setter accepts null without checking and discards the connection built in the
        /// constructor, including its credentials.
        /// </summary>
        public ExchangeService ExService
        {
            set
            {
                _service = value;
            }
            get
            {
                return _service;
            }
        }

        #endregion

    }
}
