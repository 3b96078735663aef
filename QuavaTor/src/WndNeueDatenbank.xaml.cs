/*
 * Dialog that creates a new database on a SQL server with credentials handed in by the caller. The
 * constructor stores the connection data. The Loaded handler shows the server and focuses the name
 * box. The create button passes server, name, credentials and the demo-data choice to
 * Facade.Instance.NeueDatenbankErstellen. On success the application gets a connection string
 * built for the new database and the dialog closes with DialogResult true; on failure a warning is
 * shown and the dialog stays open for another try.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QuavaTor.Businnes;
using Evrolor.Common.WPF;
using Evrolor.Zeiterfassung.Data.Exceptions;
using Evrolor.Suite.Core.Services;
using EvroLor.Utils.Data.BL;

namespace QuavaTor
{
    /// <summary>
    /// Interactions logic for WndNeueDatenbank.xaml
    /// </summary>
    public partial class WndNeueDatenbank : Window
    {
        #region Felder

        /// <summary>
        /// Connection data from the caller. Creation uses these fields, not the server text box, so
        /// only the database name and demo-data choice come from the user.
        /// </summary>
        private string sqlServer;
        private string userName;
        private string userPasswort;

        #endregion

        #region Konstruktoren

        public WndNeueDatenbank(string sqlServer, string userName, string userPasswort)
        {
            InitializeComponent();
            this.sqlServer = sqlServer;
            this.userName = userName;
            this.userPasswort = userPasswort;
        }

        #endregion

        #region Ereignisbehandlung

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            TxtSqlServer.Text = sqlServer;
            // The server is already filled in, so input starts at the database name.
            TxtDatenbank.Focus();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // False tells the ShowDialog caller that no database was created.
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Wird aufgerufen, wenn der Button zum Erstellen der Datenbank geklickt wird.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnDBErstellen_Click(object sender, RoutedEventArgs e)
        {
            // The using block keeps the wait cursor object alive for the whole creation, including
            // both catch handlers.
            using (new WaitCursor())
            {
                try
                {
                    // Trimmed, so a name of only spaces counts as empty. An empty name does
                    // nothing: no message appears and the dialog stays open.
                    string database = TxtDatenbank.Text.Trim();

                    if (database.Length > 0)
                    {
                        // IsChecked is bool?. The HasValue && Value test turns an indeterminate
                        // (null) box into false, so demo data are requested only when the box is
                        // ticked.
                        if (!Facade.Instance.NeueDatenbankErstellen(sqlServer, database, userName, userPasswort, ChkDemodatenInstallieren.IsChecked.HasValue && ChkDemodatenInstallieren.IsChecked.Value))
                        {
                            // The database name is the format argument of the localized text. The
                            // return keeps the dialog open so another name can be tried.
                            MessageBox.Show(String.Format(SuiteI18N.Res("MessageNewDataBaseText"), database), SuiteI18N.Res("Programtitle"), MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        else
                        {
                            // Anpassen der Anwendungs-Daten.
                            SuiteInstanceManager.NewConnectionString(Facade.Instance.BuildConnectionString(sqlServer, database, userName, userPasswort, false));

                            // Reached only after NewConnectionString was called for the new
                            // database, so true means creation succeeded and the connection data
                            // were switched.
                            DialogResult = true;
                            Close();
                        }
                    }
                }
                catch (Evrolor.Zeiterfassung.Data.Exceptions.ApplicationException ex)
                {
                    // The exception is told apart by fixed message keys. Any other message of this
                    // type is swallowed without a dialog.
                    if (ex.Message == "TestConnectionFehler")
                    {
                        MessageBox.Show(SuiteI18N.Res("MsgKeineDbVerbindung"), SuiteI18N.Res("MsgTitleDbError"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else if (ex.Message == "DbOwnerFehler")
                    {
                        MessageBox.Show(SuiteI18N.Res("MsgKeineDbVerbindungKeinBesitzer"), SuiteI18N.Res("MsgTitleDbError"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                // Wenn ein ein Fehler auftritt.
                catch (Exception ex)
                {
                    // Any other failure is only logged: the user sees no message and the dialog
                    // stays open.
                    AppLogManager.Error(ex);
                }
            }
        }

        #endregion

    }
}
