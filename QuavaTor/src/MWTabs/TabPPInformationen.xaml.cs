/*
 * Hosts the product-info control and a purchase button. Init passes both paths straight to
 * ucProduktInfo. The button opens a fixed web address and logs any exception rather than letting
 * it leave the click handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Evrolor.WPF.Controls;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils;
using System.Diagnostics;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaction logic for TabPPInformationen.xaml
    /// </summary>
    public partial class TabPPInformationen : UserControl
    {
        private MainWindow mainWindow;

        public TabPPInformationen()
        {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;
        }

        public void Init(string zeiterfassungPath, string infoBoardPath)
        {
            this.ucProduktInfo.UcProduktInfoEinstellungenLoaded(zeiterfassungPath, infoBoardPath);
        }

        private void bntPPKaufen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Process.Start is given a web address rather than a program path; anything it
                // throws is logged below, and nothing is shown to the user.
                Process.Start("https://shop.example/personalplanung/");
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
    }
}
