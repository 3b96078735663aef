/*
 * Offers support actions: downloading a remote-maintenance program into the temp folder and
 * starting it, opening a mail client, and opening support web pages with the system's default
 * handler. The download runs asynchronously through WebClient. The click handler disables its
 * button and shows the progress bar, the progress handler moves the bar, and the completion
 * handler hides the bar, starts the downloaded file if no error was reported and re-enables the
 * button. Shell-launch failures are logged, and download failures are shown in a message box.
 */
using Evrolor.Suite.Core.Services;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using System.ComponentModel;

namespace QuavaTor
{
    /// <summary>
    /// Interaction logic for WndSupport.xaml
    /// </summary>
    public partial class WndSupport : Window
    {
        MainWindow mainWindow;

        public WndSupport()
        {
            this.InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;

        }

        /// <summary>
        /// The last segment of this address's path becomes the local file name in the temp folder.
        /// </summary>
        const string URL_PC_VISIT = "http://www.vendor.example/Download/Help/pcvisit_Support_15_Kunden_Modul.exe";

        /// <summary>
        /// Set by the download click handler and read later by the completion handler, which runs
        /// after the click handler has returned.
        /// </summary>
        string tmpDownloadFilename = string.Empty;

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnFernwartungDownloadAndStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string tmpDirectoryPath = System.IO.Path.GetTempPath();

                Uri uriX_EvroLor_DLL = new Uri(URL_PC_VISIT);

                string lastPartOfPath = Path.GetFileName(uriX_EvroLor_DLL.AbsolutePath); //pcvisit_Support_15_Kunden_Modul.exe
                // The local target is the user's temp folder joined with the file name taken from
                // the address.
                tmpDownloadFilename = Path.Combine(tmpDirectoryPath, lastPartOfPath);

                //eventuell vorher vorhanden Datei lösen
                if (File.Exists(tmpDownloadFilename))
                    File.Delete(tmpDownloadFilename);

                //Webdownload
                WebClient webClient = new WebClient();
                // Disabling the button keeps a second click from starting another download to the
                // same file while one is running.
                btnFernwartungDownloadAndStart.IsEnabled = false;
                updateDownloadProgress.Visibility = System.Windows.Visibility.Visible;

                webClient.DownloadFileAsync(uriX_EvroLor_DLL, tmpDownloadFilename);
                webClient.DownloadProgressChanged += wc_DownloadProgressChanged;
                webClient.DownloadFileCompleted += wc_DownloadFileCompleted;
            }
            catch (Exception ex)
            {
                // Only errors raised before the download starts land here, and the button is made
                // usable again.
                MessageBox.Show(ex.Message.ToString(), SuiteI18N.Res("TxtFernwartungDownloadFailedTitle"));
                btnFernwartungDownloadAndStart.IsEnabled = true;
            }
        }

        void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Show true percentage
            updateDownloadProgress.Value = e.ProgressPercentage;
            // Once the percentage reaches the bar's maximum, the bar drops back to zero.
            if (updateDownloadProgress.Value == updateDownloadProgress.Maximum)
                updateDownloadProgress.Value = 0;
        }

        void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            updateDownloadProgress.Visibility = System.Windows.Visibility.Hidden;
            // A null Error means the file was fully written to the temp path, so it can be
            // started.
            if (e.Error == null)
            {
                try
                {
                    // Starts the downloaded program through the shell using the path stored by the
                    // click handler.
                    Process.Start(tmpDownloadFilename);
                }
                catch (System.Exception ex)
                {
                    AppLogManager.Error(ex);
                    MessageBox.Show(SuiteI18N.Res("TxtFernwartungFailedText"), SuiteI18N.Res("TxtFernwartungDownloadFailedTitle"));
                }
            }
            else
            {
                MessageBox.Show(SuiteI18N.Res("TxtFernwartungFailedText"), SuiteI18N.Res("TxtFernwartungDownloadFailedTitle"));
            }
            // Runs after both success and failure, so the user can always retry the download.
            btnFernwartungDownloadAndStart.IsEnabled = true;
        }

        private void btnEmailAnSupport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The mailto target is handed to the shell, which opens the default mail client.
                Process.Start(@"mailto:support@vendor.example");
            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnSupportKontaktformular_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The address is handed to the shell, which opens it in the default browser.
                Process.Start("http://www.vendor.example/support-formular.php");
            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
            }

        }

        private void TxtRichtlinieFehlermeldung_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Opens the support help page section in the default browser, with failures only
                // logged.
                Process.Start("https://shop.vendor.example/wiki/index.php?title=Support#Fehlerbeschreibung_an_Support_senden");
            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnDiagnose_Click(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
