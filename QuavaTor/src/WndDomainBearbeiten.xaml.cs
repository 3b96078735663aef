/*
 * Dialog that collects a directory server name and logon credentials, reads that server's RootDSE
 * and fills in the ADDomainEntry passed to the constructor. The constructor prefills the fields
 * from ADTool.CurrentDomain, and on load the server combo box is filled from a network scan. On OK
 * the credentials go to ADTool, the RootDSE attributes are copied into Result, and isResultOk
 * tells the caller whether the read worked; the window closes either way. The other handlers drive
 * the language-edit buttons and the password field's select-all and press-to-reveal behaviour.
 */
using System;
using System.Windows;
using UMLib;
using System.Collections;
using Evrolor.Common;
using Evrolor.Common.WPF;
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.WPF.Controls;
using QuavaTor.Services;
using System.DirectoryServices;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndDomainBearbeiten.xaml
    /// </summary>
    public partial class WndDomainBearbeiten : Window
    {
        /// <summary>
        /// Assigned only in Window_Loaded, so the IsLanguageEditMode getter needs the window to
        /// have loaded first.
        /// </summary>
        MainWindow mainWindow;
        ArrayList AList;
        /// <summary>
        /// The object passed to the constructor; btnOK_Click writes into it instead of replacing
        /// it, so the caller sees the changes through its own reference.
        /// </summary>
        public ADDomainEntry Result;
        /// <summary>
        /// Stays false unless the RootDSE read in btnOK_Click completes; the caller checks it after
        /// the dialog closes.
        /// </summary>
        public bool isResultOk;

        /// <summary>
        /// Button anzeigen /ausblenden
        /// </summary>
        public Visibility IsLanguageEditMode
        {

            get
            {
                // Reports the main window's mode, not the current visibility of this window's
                // buttons.
                return mainWindow.IsLanguageEditMode;
            }
            set
            {
                // Setting walks the logical tree and applies the value to every ButtonLanguageEdit
                // found, so all translation buttons are shown or hidden together.
                var buttons = GUIServices.GetLogicalChildCollection<ButtonLanguageEdit>(this);
                foreach (ButtonLanguageEdit b in buttons)
                {
                    b.Visibility = value;
                }
            }
        }

        public WndDomainBearbeiten(ADDomainEntry item)
        {
            InitializeComponent();

            // With a current domain on ADTool the server, user and password are prefilled from it;
            // otherwise the fields keep their XAML defaults.
            if (ADTool.CurrentDomain != null)
            {
                cmbServers.Text = ADTool.CurrentDomain.ServerName;
                TextBox1.Text = ADTool.CurrentDomain.UserName;
                pwdPasswordUser.Password = ADTool.CurrentDomain.Password;
            }
            this.Result = item;


        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                return;

            mainWindow = Application.Current.MainWindow as MainWindow;
            // Pushes the main window's mode onto this window's language buttons.
            this.IsLanguageEditMode = mainWindow.IsLanguageEditMode;

            using (new WaitCursor())
            {
                // The network scan blocks the UI thread, so it runs inside the wait cursor scope.
                this.AList = NetworkBrowser.GetNetworkComputers(true);
            }
            this.cmbServers.ItemsSource = this.AList;

        }



        /// <summary>
        /// XAML-Bulk-Serienänderung --> Aufruf mit Tag steht im xaml-Code
        /// - Eventhandleranweisung anpassen bzw. einfügen in xaml-Code in jedem xaml-Label 
        ///   <ci:ButtonLanguageEdit ... myClick="mybtnBezeihnung_myClick">
        /// - TextBlock gegen Button austauschen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mybtnBezeihnung_myClick(object sender, RoutedEventArgs e)
        {
            // The language editor opens only when this setting is 0; any other value shows a
            // message instead. The button's Tag holds the resource key handed to
            // BearbeitenSprache.
            if (UserSettings.onloneEditLanguagWnd == 0)
            {
                BearbeitenSprache wnd = new BearbeitenSprache((string)(sender as ButtonLanguageEdit).Tag);
                wnd.ShowDialog();
            }
            else
            {
                MessageBox.Show(Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnen"), Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnenTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            /* Legitimierten User an Klasse übergeben */
            ADTool.CurrentDomainUserName = TextBox1.Text;
            ADTool.CurrentDomainPassword = pwdPasswordUser.Password;
            // Each attribute stays an empty string when the RootDSE does not publish it.
            string dnshostName = string.Empty;
            string ldapserviceName = string.Empty;
            string defaultnamingContext = string.Empty;
            try
            {
                string rootPath = string.IsNullOrEmpty(cmbServers.Text) ? "LDAP://RootDSE" : "LDAP://" + cmbServers.Text + "/RootDSE";
                // With no user name the entry binds under the current process's security context;
                // otherwise the typed user and password are used.
                DirectoryEntry rootDSE = string.IsNullOrEmpty(TextBox1.Text)
                    ? new DirectoryEntry(rootPath)
                    : new DirectoryEntry(rootPath, TextBox1.Text, pwdPasswordUser.Password);

                // Reading Properties forces the bind, so an unreachable server or wrong
                // credentials throws here and ends in the catch.
                if (rootDSE.Properties.Contains("dnshostname"))
                {
                    dnshostName = rootDSE.Properties["dnshostname"][0].ToString();
                }
                if (rootDSE.Properties.Contains("ldapservicename"))
                {
                    ldapserviceName = rootDSE.Properties["ldapservicename"][0].ToString();
                }
                if (rootDSE.Properties.Contains("defaultNamingContext"))
                {
                    defaultnamingContext = rootDSE.Properties["defaultNamingContext"][0].ToString();
                }
                this.Result.DNSHostName = dnshostName;
                this.Result.LDAPServiceName = ldapserviceName;
                this.Result.DefaultNamingContext = defaultnamingContext;
                this.Result.ServerName = cmbServers.Text;
                this.Result.IsrootDSE = true;
                this.Result.UserName = TextBox1.Text;
                this.Result.Password = pwdPasswordUser.Password;
                // ldapServiceName has the form "corp.local:dc01$@CORP.LOCAL", so ar[0] is
                // "corp.local"; an empty value splits to one empty element and Domain becomes "".
                string[] ar = ldapserviceName.Split(':');
                Result.Domain = ar[0];
                this.isResultOk = true;
            }
            catch
            {
                // Any exception marks the outcome as failed; the dialog still closes below.
                this.isResultOk = false;
            }
            Close();
        }

        private void pwdPasswordUser_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Selecting everything on keyboard focus lets new typing overwrite the stored
                // password.
                pwdPasswordUser.SelectAll();
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex);
            }
        }

        private void pwdPasswordUser_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                // Same select-all when focus arrives by mouse.
                pwdPasswordUser.SelectAll();
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex);
            }
        }

        private void btnShowPW_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Press-and-hold reveal: the password is copied into the plain TextBox on each
                // press, and the two controls swap visibility.
                txtPassword.Text = pwdPasswordUser.Password;
                txtPassword.Visibility = Visibility.Visible;
                pwdPasswordUser.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex);
            }
        }

        private void btnShowPW_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // On release the PasswordBox is shown again in place of the plain text.
                txtPassword.Visibility = Visibility.Hidden;
                pwdPasswordUser.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex);
            }
        }
    }
}
