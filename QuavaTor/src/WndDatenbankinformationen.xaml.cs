/*
 * Shows which SQL Server, database and user the current connection uses when the window loads. If
 * a connection is set, the loaded handler parses the facade's connection string with
 * SqlConnectionStringBuilder and copies its parts into three text boxes, logging any exception
 * instead of throwing it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.ComponentModel;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;

namespace QuavaTor
{
    /// <summary>
    /// Interaction logic for WndDatenbankinformationen.xaml
    /// </summary>
    public partial class WndDatenbankinformationen : Window
    {
        #region "Constructor"

        public WndDatenbankinformationen()
        {
            this.InitializeComponent();
        }

        #endregion "Constructor"

        #region "Events"

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Returning here keeps the designer from reaching the business layer.
                if (DesignerProperties.GetIsInDesignMode(this))
                    return;

                // With no connection, the text boxes keep whatever the XAML gives them.
                if (!Businnes.SuiteInstanceManager.IsConnEmpty())
                {
                    var csBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder(Businnes.Facade.Instance.ConnectionString);

                    string sqlServer = csBuilder.DataSource;
                    string db = csBuilder.InitialCatalog;

                    txtSQLServer.Text = sqlServer;
                    txtDatenbank.Text = db;
                    // A connection string without a User ID shows an empty string here.
                    txtUser.Text = csBuilder.UserID;
                }
            }
            catch (Exception ex)
            {
                // Logging instead of rethrowing lets the window still open when parsing fails.
                AppLogManager.Error(ex, LogAppModul.Common);
            }
        }

        #endregion "Events"
    }
}
