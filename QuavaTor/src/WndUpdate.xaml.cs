/*
 * Lets the user check for and install an update of the product passed to the constructor, which
 * picks the update feed that an UpdateChecker reads. When the window loads, the check runs and
 * reports through Updatecheck_OnUpdate, which fills in the installed and available version numbers
 * and shows the save button only when there is something to install. Clicking save downloads the
 * installer into the temp folder, with progress shown on a bar, and the completion handler starts
 * the downloaded file. The target file path is kept in a field because the click handler sets it
 * and the completion handler later reads it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Reflection;
using EvroLor.Common;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;


namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndUpdate.xaml
    /// </summary>
    public partial class WndUpdate : Window
    {
        /// <summary>
        /// Full temp path of the installer, set by btnSave_Click and read again by
        /// wc_DownloadFileCompleted to launch the file.
        /// </summary>
        private string tmpDownloadFilename = string.Empty;

        /// <summary>
        /// Stays null for any product without a feed and is set to null if construction throws;
        /// Window_Loaded then skips the check.
        /// </summary>
        private UpdateChecker updatecheck;
        private EvroLor.Utils.ProduktList produkt;
        
        public WndUpdate(EvroLor.Utils.ProduktList p)
        {
            InitializeComponent();
            produkt = p;

            try
            {
                // Only UM4 and ZEITERFASSUNG get a checker; any other value leaves updatecheck
                // null.
                switch (produkt)
                {
                    case EvroLor.Utils.ProduktList.UM4:
                        updatecheck = new UpdateChecker("http://updates.example/Download/Update/Update_Suite.xml");
                        break;
                    case EvroLor.Utils.ProduktList.ZEITERFASSUNG:
                        updatecheck = new UpdateChecker("http://updates.example/Download/Update/Update_ZE-Client.xml");
                        break;
                }
            }
            catch (Exception)
            {
                updatecheck = null;
            }

            // Hide Save button
            btnSave.Visibility = Visibility.Hidden;
        }

        // WindowLoaded event: run update-check
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The product label is set before the null check, so it shows even when no update
            // check can run.
            switch (produkt)
            {
                case EvroLor.Utils.ProduktList.UM4:
                    txtProduktName.Text = SuiteI18N.Res("LblQuavaTor");
                    break;
                case EvroLor.Utils.ProduktList.ZEITERFASSUNG:
                    txtProduktName.Text = SuiteI18N.Res("LblZeiterfassung");
                    break;
                default:
                    txtProduktName.Text = "";
                    break;
            }

            // Check update-info exist 
            if (updatecheck == null)
                return;
            
            // Hole die Updateinfo
            updatecheck.OnUpdate += new UpdateChecker.UpdateHandler(Updatecheck_OnUpdate);
            // The handler is attached before the check starts, so a result reported during
            // RunUpdateCheck still reaches it.
            updatecheck.RunUpdateCheck();
        }

        /// <summary>
        /// Receives the check result and sets the status text, both version fields and whether the
        /// save button is shown; for unknown products only the version grid is made visible.
        /// </summary>
        private void Updatecheck_OnUpdate(Boolean update)
        {
            // Update is available
            gridVersionInfo.Visibility = Visibility.Visible;

            switch (produkt)
            {
                case EvroLor.Utils.ProduktList.UM4:
                    if (update == true)
                    {
                        txtUpdateStatus.Text = SuiteI18N.Res("TxtUpdateAvailable");
                        // For UM4 the installed version is taken from the running assembly itself.
                        txtInstallVersion.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                        txtUpdateVersion.Text = updatecheck.g_sUpdateVersion;
                        btnSave.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        txtUpdateStatus.Text = SuiteI18N.Res("TxtNoUpdate");
                        txtInstallVersion.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                        // With no update, both fields show the running version, since nothing
                        // newer is offered.
                        txtUpdateVersion.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                        btnSave.Visibility = Visibility.Hidden;
                    }
                    break;
                case EvroLor.Utils.ProduktList.ZEITERFASSUNG:

                    // ZEITERFASSUNG is a separate program, so its version is read from its
                    // executable in the install folder taken from the registry.
                    string installedZEFile = String.Format(@"{0}\{1}", RegistryService.GetZEInstallPath(), "Zeiterfassung.DesktopClient.exe");
                    string installedZEVersion = "not installed";
                    bool ZEinstalled = false;
                    if (System.IO.File.Exists(installedZEFile))
                    {
                        // Loads the executable as an assembly just to read its version number.
                        installedZEVersion = Assembly.LoadFile(installedZEFile).GetName().Version.ToString();
                        ZEinstalled = true;
                    }

                    if (update == true)
                    {
                        txtUpdateStatus.Text = SuiteI18N.Res("TxtUpdateAvailable");
                        txtInstallVersion.Text = installedZEVersion;

                        // An update is offered for download only when the client is already
                        // installed; otherwise the new version is shown as "-".
                        if (ZEinstalled)
                        {
                            txtUpdateVersion.Text = updatecheck.g_sUpdateVersion;
                            btnSave.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            txtUpdateVersion.Text = "-";
                            btnSave.Visibility = Visibility.Hidden;
                        }
                    }
                    else
                    {
                        txtUpdateStatus.Text = SuiteI18N.Res("TxtNoUpdate");
                        txtInstallVersion.Text = installedZEVersion;
                        btnSave.Visibility = Visibility.Hidden;

                        if (ZEinstalled)
                        {
                            txtUpdateVersion.Text = installedZEVersion;
                        }
                        else
                        {
                            txtUpdateVersion.Text = "-";
                        }
                    }
                    break;
                default:
                    break;

            }            
        }

        /// <summary>
        /// Starts an asynchronous download of the update link; errors while preparing it are shown
        /// in a message box and the button is enabled again.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Download the install file and execute this file
            try
            {
                // Generate the download-file
                string tmpPath = System.IO.Path.GetTempPath();
                Uri uri1 = new Uri(updatecheck.g_sUpdateLink);
                string tmpFilename = System.IO.Path.GetFileName(uri1.AbsolutePath);
                // The file name comes from the link's path, so an AbsolutePath ending in
                // /Setup.exe gives Setup.exe inside the temp folder.
                tmpDownloadFilename = System.IO.Path.Combine(tmpPath, tmpFilename);

                // Delete file is exist
                if (System.IO.File.Exists(tmpDownloadFilename))
                {
                    // An older file of the same name is removed first, so a leftover from an
                    // earlier download is not launched.
                    System.IO.File.Delete(tmpDownloadFilename);
                }
                
                // Generate new Downloadfile
                System.Net.WebClient webc = new System.Net.WebClient();
                // The button stays disabled until the completion handler or the catch block
                // enables it again, which prevents a second download from starting.
                btnSave.IsEnabled = false;
                updateDownloadProgress.Visibility = Visibility.Visible;
                //downloading
                webc.DownloadFileAsync(uri1, tmpDownloadFilename);
                webc.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);
                webc.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(wc_DownloadFileCompleted);
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message.ToString(), SuiteI18N.Res("WndUpdateDownloadFailedTitle"));
                btnSave.IsEnabled = true;
            }
        }

        void wc_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            updateDownloadProgress.Value = e.ProgressPercentage;
            // When the bar reaches its maximum, for example 100 of 100, it is set back to zero.
            if (updateDownloadProgress.Value == updateDownloadProgress.Maximum)
                updateDownloadProgress.Value = 0;
        }
        void wc_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // The bar is hidden whether the download succeeded or failed.
            updateDownloadProgress.Visibility = Visibility.Hidden;

            // The installer is started only when the download finished without an error; otherwise
            // a localized failure message is shown.
            if (e.Error == null)
            {
                // Start downloadet file
                System.Diagnostics.Process.Start(tmpDownloadFilename);
            }
            else
            {
                MessageBox.Show(SuiteI18N.Res("WndUpdateDownloadFailedText"), SuiteI18N.Res("WndUpdateDownloadFailedTitle"));
            }

            // enable save button
            btnSave.IsEnabled = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
