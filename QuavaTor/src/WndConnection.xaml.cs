/*
 * A dialog for choosing SQL Server connection details, testing them, and then either returning the
 * result through LocalConnectionString or saving it through the main window. On load it lists the
 * XML connection files in mainWindow.sqlPathGlobal and fills the fields from a stored or
 * discovered connection string. Every test, save and accept action builds its string from the
 * current field values through BuildConnectionString. The server list is filled by a background
 * worker on the first click, and the database list is read from the server's schema each time its
 * drop-down opens. Saving writes the encrypted string into an XML file and selects that file in
 * the list, with bSkipSelection suppressing the reload.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using System.Data.SqlClient;
using System.ComponentModel;
using QuavaTor.Businnes;
using EvroLor.Common;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;
using System.Data.Common;
using Evrolor.Zeiterfassung.Data.Exceptions;
using Evrolor.Suite.Core.Services;

namespace QuavaTor
{
    public partial class WndConnection : Window
    {
        /// <summary>
        /// Taken from Application.Current.MainWindow by both constructors. If the main window is
        /// not a MainWindow this is null, and handlers that use it fail inside their try blocks.
        /// </summary>
        private MainWindow  mainWindow;
        /// <summary>
        /// Set only in Window_Loaded and used only to prefill the fields. The handlers that test or
        /// save use their own local strings.
        /// </summary>
        private string      connectionString;
        /// <summary>
        /// Lists SQL Server instances off the UI thread. Both constructors attach the same DoWork
        /// and RunWorkerCompleted handlers.
        /// </summary>
        private BackgroundWorker bgSearchSqlServer;
        /// <summary>
        /// True only while the save handler selects its new item, so that
        /// comboSqlConfigFiles_SelectionChanged returns without reloading the file it just wrote.
        /// </summary>
        private bool        bSkipSelection;
        /// <summary>
        /// Chooses the mode. When true, the accepted string goes to LocalConnectionString and the
        /// stored-procedure check is skipped. When false, it is saved through the main window and
        /// passed to SuiteInstanceManager.
        /// </summary>
        private bool        IsLocalString;
        /// <summary>
        /// Assigned only when accept succeeds in local mode, so the caller should read it only
        /// after the dialog reports true.
        /// </summary>
        public String       LocalConnectionString;
        
        /// <summary>
        /// Leaves IsLocalString false, so accept runs the stored-procedure check and saves
        /// globally.
        /// </summary>
        public WndConnection()
        {
            InitializeComponent();

            mainWindow = Application.Current.MainWindow as MainWindow;

            bgSearchSqlServer                   = new BackgroundWorker();
            bgSearchSqlServer.DoWork            += bgSearchSqlServer_DoWork;
            bgSearchSqlServer.RunWorkerCompleted += bgSearchSqlServer_RunWorkerCompleted;
        }

        public WndConnection(bool isLocalString)
        {
            InitializeComponent();

            mainWindow = Application.Current.MainWindow as MainWindow;

            IsLocalString = isLocalString;

            bgSearchSqlServer = new BackgroundWorker();
            bgSearchSqlServer.DoWork += bgSearchSqlServer_DoWork;
            bgSearchSqlServer.RunWorkerCompleted += bgSearchSqlServer_RunWorkerCompleted;
        }

        /// <summary>
        /// Builds an SQL-authentication string from the four fields. For example, server
        /// "srv\inst", database "Db1", user "u" and password "p" give "Data Source=srv\inst;Initial
        /// Catalog=Db1;User ID=u;Password=p".
        /// </summary>
        private string BuildConnectionString()
        {
            var b = new SqlConnectionStringBuilder();
            b.DataSource    = comboSqlServer.Text;
            b.InitialCatalog= comboDatabase.Text; 
            b.UserID        = txtUserName.Text; 
            b.Password      = pwdPassword.Password;
            return b.ConnectionString;
        }


        /// <summary>
        /// Tries the main window's saved connection first. Otherwise it finds another program's
        /// config file through the DefaultIcon path of a ClassesRoot key and decrypts a connection
        /// string from it. Any failure in either stage returns null.
        /// </summary>
        private string FindConnection()
        {
            string conn = mainWindow.LoadSqlConnection();
            if (conn != null)
            {
                return conn;
            }

            string sPath = null;
            try
            {
                // OpenSubKey returns null when the key is absent, so the GetValue call then throws
                // and the catch returns null.
                RegistryKey key = Registry.ClassesRoot.OpenSubKey("um4");
                string sIco = key.GetValue("DefaultIcon").ToString();
                // The DefaultIcon value is treated as a file path, and the config file is expected
                // in the same directory.
                FileInfo fi = new FileInfo(sIco);
                sPath = Path.Combine(fi.DirectoryName, "Urlaubsmanager4.exe.config");
            }
            catch (Exception)
            {
                return null;
            }

            var c = new Cryptor();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(sPath);
                XmlNode listNode = doc.SelectSingleNode("configuration/connectionStrings");
                // The loop does not break, so the last matching add element wins. Attributes are
                // read by position: the first must be the name and the second the value.
                foreach (XmlNode childNode in listNode.ChildNodes)
                {
                    if (childNode.Name != "add")
                    {
                        continue;
                    }

                    if (childNode.Attributes.Count < 2)
                    {
                        continue;
                    }

                    if (childNode.Attributes[0].Value != "Urlaubsmanager4.My.MySettings.UM4_DataConnectionString")
                    {
                        continue;
                    }

                    conn = childNode.Attributes[1].Value;
                }
                // Decrypts whatever conn holds after the loop. Any exception from loading,
                // selecting or decrypting returns null.
                conn = c.Decrypt(conn);
            }
            catch (Exception)
            {
                return null;
            }

            return conn;            
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // In the designer there is no running main window or config directory, so loading
                // stops here.
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }

                // Throws if the directory is missing. Because the prefill below is in the same
                // try, it is skipped in that case and the exception is only logged.
                foreach (var file in System.IO.Directory.EnumerateFiles(mainWindow.sqlPathGlobal, "*.xml"))
                {
                    var item = new ComboBoxItem();
                    // Strips ".xml" to make the label; for example, "Prod.xml" shows as "Prod".
                    // The full path stays in Tag for the selection handler.
                    item.Content = new System.IO.FileInfo(file).Name.Replace(".xml", "");
                    item.Tag = file;
                    comboSqlConfigFiles.Items.Add(item);
                }

                connectionString = FindConnection();
                if (connectionString != null)
                {
                    // A malformed string makes the builder throw, which is logged, and the fields
                    // stay empty.
                    SqlConnectionStringBuilder b = new SqlConnectionStringBuilder(connectionString);
                    comboSqlServer.Text     = b.DataSource;
                    txtUserName.Text        = b.UserID;
                    pwdPassword.Password    = b.Password;
                    // Copies the password into the plain text box so the show-password button has
                    // matching text.
                    txtPassword.Text        = b.Password;
                    comboDatabase.Text      = b.InitialCatalog;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.UM);
            }
        }

        private void Window_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }    


        /// <summary>
        /// Runs on a worker thread and touches no controls. If enumeration throws, e.Result stays
        /// null and the completed handler keeps the current ItemsSource.
        /// </summary>
        private void bgSearchSqlServer_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var sqlInfo = new SQLInfoEnumerator();
                // Sorted with the default string comparer and materialised as a string array,
                // which the completed handler casts back.
                e.Result = sqlInfo.EnumerateSQLServersDatabases().OrderBy(r => r).ToArray();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.UM);
            }
        }


        /// <summary>
        /// Runs on the UI thread after DoWork. It resets the wait cursor set by the mouse-down
        /// handler and opens the drop-down, even if no servers were found.
        /// </summary>
        private void bgSearchSqlServer_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Result != null)
                {
                    // Once ItemsSource holds entries, Items.Count is above zero and later clicks
                    // open the list normally without searching again.
                    comboSqlServer.ItemsSource = (string[])e.Result;
                }

                Mouse.OverrideCursor = null;

                comboSqlServer.IsDropDownOpen = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.UM);
            }
        }

        /// <summary>
        /// Prefills the fields from the chosen XML file, which holds an encrypted string in a
        /// ConnectionString element under the root.
        /// </summary>
        private void comboSqlConfigFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (bSkipSelection)
                {
                    return;
                }

                if (comboSqlConfigFiles.SelectedItem == null)
                {
                    return;
                }

                // Tag holds the full path set in Window_Loaded or btnSaveConfigFile_Click.
                var file = (string)(comboSqlConfigFiles.SelectedItem as ComboBoxItem).Tag;
                XmlElement eDatabase = null;
                try
                {
                    var doc = new System.Xml.XmlDocument();
                    doc.Load(file);
                    eDatabase = doc.DocumentElement;
                }
                catch (Exception)
                {
                    // A file that cannot be loaded as XML is ignored and the fields keep their
                    // values.
                    return;
                }

                var c = new Cryptor();
                string connectionString = null;
                try
                {
                    // If there is no ConnectionString element, indexing gives null and the
                    // InnerText access throws. The inner catch writes to the console and the
                    // fields stay unchanged.
                    string encConnection = eDatabase.GetElementsByTagName("ConnectionString")[0].InnerText;
                    if (encConnection != null && encConnection.Length > 0)
                    {
                        connectionString = c.Decrypt(encConnection);
                    }
                }
                catch (Exception)
                {
                    Console.WriteLine("ERROR: load ConnectionString");
                }

                if (connectionString != null)
                {
                    SqlConnectionStringBuilder b = new SqlConnectionStringBuilder(connectionString);
                    comboSqlServer.Text = b.DataSource;
                    txtUserName.Text = b.UserID;
                    pwdPassword.Password = b.Password;
                    txtPassword.Text = b.Password;
                    comboDatabase.Text = b.InitialCatalog;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.UM);
            }
        }


        /// <summary>
        /// Starts the server search only while the list is empty. Marking the click handled stops
        /// the default drop-down, which the completed handler opens instead.
        /// </summary>
        private void comboSqlServer_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if(comboSqlServer.Items.Count > 0)
                {
                    return;
                }

                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                // A second click during a search does not start another run, but it still sets the
                // wait cursor and swallows the click.
                if (!bgSearchSqlServer.IsBusy)
                {
                    bgSearchSqlServer.RunWorkerAsync();
                }

                e.Handled = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.UM);
            }
        }


        /// <summary>
        /// Press and hold shows the password as plain text. Releasing the button restores the
        /// masked box.
        /// </summary>
        private void btnShowPW_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                txtPassword.Text            = pwdPassword.Password;
                txtPassword.Visibility      = Visibility.Visible;
                pwdPassword.Visibility      = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.UM);
            }
        }

        private void btnShowPW_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Only visibility is swapped back. txtPassword keeps the copied text until the
                // next press or prefill.
                txtPassword.Visibility = Visibility.Hidden;
                pwdPassword.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.UM);
            }
        }

        /// <summary>
        /// The accept steps run in order: test the connection, check database ownership, check the
        /// stored procedure when not in local mode, then store the string and close. A failure at
        /// any step shows a message and keeps the dialog open.
        /// </summary>
        private void btnUebernehmen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string connectionString = BuildConnectionString();
                if (Facade.Instance.TestConnection(connectionString))
                {
                    if (!Facade.Instance.IsUserDbOwner(connectionString))
                    {
                        MessageBox.Show(SuiteI18N.Res("MsgKeineDbVerbindungKeinBesitzer"), SuiteI18N.Res("MsgTitleDbError"), MessageBoxButton.OK, MessageBoxImage.Error);

                        // hier den Admin auf die Datenbank packen
                        mainWindow.DatenbankbesitzerEintragen(connectionString);

                        return;
                    }
                }
                else
                {
                    MessageBox.Show(SuiteI18N.Res("MsgConnectionFail"), SuiteI18N.Res("MsgTitleDbError"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (IsLocalString == false)
                {
                    // Three outcomes are possible: false means the database is not the expected
                    // one, null means the check itself failed, and true continues.
                    bool? bStoredProc = Facade.Instance.TestStoredProc(connectionString);
                    if (bStoredProc == false)
                    {
                        MessageBox.Show(SuiteI18N.Res("MsgDatabaseNotUM4"), SuiteI18N.Res("MsgDatabaseTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    if (!bStoredProc.HasValue)
                    {
                        MessageBox.Show(SuiteI18N.Res("MsgConnectionFail"), SuiteI18N.Res("MsgTitleDbError"), MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }

                if (IsLocalString)
                {
                    LocalConnectionString = connectionString;
                }
                else
                {
                    // Saves first, then hands the same string to SuiteInstanceManager.
                    mainWindow.SaveSqlConnection(connectionString);
                    SuiteInstanceManager.NewConnectionString(connectionString);
                }

                // In WPF, setting DialogResult on a window shown with ShowDialog already closes
                // it. On a window opened with Show it throws InvalidOperationException, which the
                // general catch logs.
                DialogResult = true;
                this.Close();
            }
            catch (Evrolor.Zeiterfassung.Data.Exceptions.ApplicationException aex)
            {
                // Facade calls may throw this type, and its message chooses the localized text.
                // Other messages of this type show nothing.
                if (aex.Message == "TestConnectionFehler")
                {
                    MessageBox.Show(SuiteI18N.Res("MsgKeineDbVerbindung"), SuiteI18N.Res("MsgTitleDbError"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else if (aex.Message == "DbOwnerFehler")
                {
                    MessageBox.Show(SuiteI18N.Res("MsgKeineDbVerbindungKeinBesitzer"), SuiteI18N.Res("MsgTitleDbError"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.UM);
            }     
            
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.UM);
            }
        }

        /// <summary>
        /// Runs the same connection and owner tests as accept, but only to show messages. The save
        /// dialog follows whatever the outcome.
        /// </summary>
        private void btnSaveConfigFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string connectionString = BuildConnectionString();
                if (Facade.Instance.TestConnection(connectionString))
                {
                    if (!Facade.Instance.IsUserDbOwner(connectionString))
                    {
                        MessageBox.Show(SuiteI18N.Res("MsgKeineDbVerbindungKeinBesitzer"), SuiteI18N.Res("MsgTitleDbError"), MessageBoxButton.OK, MessageBoxImage.Error);

                        // hier den Admin auf die Datenbank packen
                        mainWindow.DatenbankbesitzerEintragen(connectionString);
                    }
                }
                else
                {
                    MessageBox.Show(SuiteI18N.Res("MsgConnectionFail"), SuiteI18N.Res("MsgTitleDbError"), MessageBoxButton.OK, MessageBoxImage.Error);
                }

                System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
                sfd.Filter = "XML|*.xml";
                sfd.InitialDirectory = mainWindow.sqlPathGlobal;
                sfd.FileName = "EvroLor SQL-Connection.xml";


                if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                var doc = new System.Xml.XmlDocument();
                System.Xml.XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
                doc.AppendChild(xmldecl);
                doc.AppendChild(doc.CreateElement("Database"));
                // The first save creates the file with only the root element. The second save
                // below overwrites it with the ConnectionString child added, giving the layout the
                // selection handler reads.
                doc.Save(sfd.FileName); 
                
                var eDatabase = doc.DocumentElement;
                
                var cryptor = new Cryptor();
                XmlElement eConnectionString = doc.CreateElement("ConnectionString");
                // The connection string is stored encrypted, and
                // comboSqlConfigFiles_SelectionChanged reverses this with Decrypt.
                eConnectionString.InnerText = cryptor.Encrypt(connectionString);
                eDatabase.AppendChild(eConnectionString);
                doc.Save(sfd.FileName);
                
                var item = new ComboBoxItem();
                item.Content = new System.IO.FileInfo(sfd.FileName).Name.Replace(".xml", "");
                item.Tag = sfd.FileName;
                // Adds a list entry with the same label and Tag layout as Window_Loaded.
                comboSqlConfigFiles.Items.Add(item);
                // SelectionChanged fires synchronously on the next line, so the flag must be set
                // before it and cleared after it to skip reloading the new file.
                bSkipSelection = true;
                comboSqlConfigFiles.SelectedItem = item;
                bSkipSelection = false;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.UM);
            }
        }

        private void btnLogFile_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other handlers this one has no try block, so an exception here is not
            // logged.
            EvroLor.Utils.Data.BL.AppLogManager.ShowLogFile();
        }

        /// <summary>
        /// Only reports the result and stores nothing. Success is shown only when the connection
        /// works and the user owns the database.
        /// </summary>
        private void btnCheck_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string connectionString = BuildConnectionString();
                if(Facade.Instance.TestConnection(connectionString))
                {
                    if(Facade.Instance.IsUserDbOwner(connectionString))
                    {
                        MessageBox.Show(SuiteI18N.Res("MsgConnectionSuccess"));
                    }
                    else
                    {
                        MessageBox.Show(SuiteI18N.Res("MsgKeineDbVerbindungKeinBesitzer"), SuiteI18N.Res("MsgTitleDbError"), MessageBoxButton.OK, MessageBoxImage.Error);

                        // hier den Admin auf die Datenbank packen
                        mainWindow.DatenbankbesitzerEintragen(connectionString);

                        return;
                    }
                }
                else
                {
                    MessageBox.Show(SuiteI18N.Res("MsgConnectionFail"), SuiteI18N.Res("MsgTitleDbError"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.UM);
            }
        }

        /// <summary>
        /// Reloads the database list each time the drop-down opens. Because the text is cleared
        /// before BuildConnectionString, the connection opens with no initial catalog.
        /// </summary>
        private void comboDatabase_DropDownOpened(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(comboSqlServer.Text))
                {
                    MessageBox.Show(SuiteI18N.Res("MsgConnectionFail"), SuiteI18N.Res("MsgTitleDbError"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                comboDatabase.Items.Clear();
                comboDatabase.Text = "";
                var conn = new SqlConnection(BuildConnectionString());
                try
                {
                    conn.Open();
                }
                catch (Exception)
                {
                    // The outer catch does not reset the cursor, so it is cleared here before
                    // rethrowing. The outer catch only logs the message and shows no box.
                    Mouse.OverrideCursor = null;
                    throw new Evrolor.Zeiterfassung.Data.Exceptions.ApplicationException("MsgConnectionFail");
                }

                // The "Databases" schema collection returns one row per database, with its name in
                // database_name.
                DataTable databases = conn.GetSchema("Databases");
                conn.Close();
                List<string> lDatabases = new List<string>();
                foreach (DataRow db in databases.Rows)
                {
                    string dbName = db["database_name"].ToString();
                    // Leaves out the four system databases, ignoring case; for example, "MSDB" is
                    // skipped.
                    if (dbName.ToLower() != "master"
                        && dbName.ToLower() != "model"
                        && dbName.ToLower() != "msdb"
                        && dbName.ToLower() != "tempdb")
                    {
                        lDatabases.Add(dbName);
                    }
                }
                // String.Compare uses culture-sensitive ordering.
                lDatabases.Sort(delegate (string s, string t) { return String.Compare(s, t); });
                lDatabases.ForEach(str => comboDatabase.Items.Add(str));
                Mouse.OverrideCursor = null;
            }
            catch (Exception ex)
            {
                AppLogManager.Important(ex.Message, LogAppModul.UM);
            }
        }

        /// <summary>
        /// Enables database creation only when the server, user name and password are all
        /// non-empty. WPF re-queries this often, so it stays cheap.
        /// </summary>
        private void DatenbankErstellen_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = !string.IsNullOrWhiteSpace(comboSqlServer.Text) && txtUserName.Text.Length > 0 && pwdPassword.Password.Length > 0;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.UM);
            }
        }

        private void DatenbankErstellen_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                // Tests the login against the server alone, with no database. On failure it
                // returns without a message from this handler.
                if(!Facade.Instance.TestConnectionOnlyServer( comboSqlServer.Text, txtUserName.Text, pwdPassword.Password ))
                {
                    return;
                }

                var wndNeue = new WndNeueDatenbank(comboSqlServer.Text, txtUserName.Text, pwdPassword.Password);
                // After the creation dialog succeeds, the new name is added to the list and
                // selected without querying the server again.
                if (wndNeue.ShowDialog() == true)
                {
                    MessageBox.Show(SuiteI18N.Res("MsgDatenbankWurdeErstellt"), SuiteI18N.Res("MsgAktionErfolgreich"), MessageBoxButton.OK, MessageBoxImage.Asterisk);

                    string dbName = wndNeue.TxtDatenbank.Text;
                    comboDatabase.Items.Add(dbName);
                    comboDatabase.SelectedItem = dbName;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.UM);
            }
        }

        private void TxtSQLServerHerunterladen_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Opens the download page with the system's default handler. Failures are logged.
                System.Diagnostics.Process.Start("https://www.microsoft.com/de-de/sql-server/sql-server-downloads");
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.UM);
            }
        }
    }
}
