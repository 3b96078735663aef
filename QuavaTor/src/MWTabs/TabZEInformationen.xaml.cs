/*
 * Shows the time-tracking information tab. Init passes the two install paths straight to the
 * embedded ucProduktInfo control, which fills its version and license labels from them. The buy
 * button opens a shop page in the default browser.
 */
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using System;
using System.Windows;
using System.Windows.Controls;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaktionslogik für TabZEInformationen.xaml
    /// </summary>
    public partial class TabZEInformationen : UserControl
    {
        MainWindow mainWindow;
        public TabZEInformationen()
        {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;
        }


        public void Init(string zeiterfassungPath, string infoBoardPath)
        {
            ucProduktInfo.UcProduktInfoEinstellungenLoaded(zeiterfassungPath, infoBoardPath);
        }


        private void btnZEKaufen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Process.Start with a web address hands it to the shell; if that fails, for
                // example because no browser is registered, the error is only logged.
                System.Diagnostics.Process.Start("https://shop.example/personalplanung/aber-gerne-auch-bis-100-mitarbeiter/zeiterfassung/");
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
    }
}
