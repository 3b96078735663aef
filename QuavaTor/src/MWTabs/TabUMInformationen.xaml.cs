/*
 * Backs the information tab. Init passes two paths on to the embedded product info control, and a
 * button opens the shop page in a new process. Any exception from starting that process is written
 * to the application log, so the click never raises an error to the UI.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using EvroLor.Utils.Data.BL;

namespace QuavaTor.MWTabs
{
    public partial class TabUMInformationen : System.Windows.Controls.UserControl
    {
        private MainWindow mainWindow; 
        
        #region Constructor
        public TabUMInformationen()
        {
            InitializeComponent();
            // The as-cast leaves mainWindow null when the application's main window is not a
            // MainWindow.
            mainWindow = Application.Current.MainWindow as MainWindow;
        }
        #endregion

        /// <summary>
        /// Must be called before the embedded product info control has its paths; the constructor
        /// does not supply them.
        /// </summary>
        public void Init(string zeiterfassungPath, string infoBoardPath)
        {
            ucProduktInfo.UcProduktInfoEinstellungenLoaded(zeiterfassungPath, infoBoardPath);
        }

        private void btnUM4Kaufen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("https://shop.example/personalplanung/aber-gerne-auch-bis-100-mitarbeiter/urlaubsmanager/");
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
    }
}
