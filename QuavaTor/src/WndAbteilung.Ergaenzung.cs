using System;
using System.Windows;
using System.Windows.Controls;
using Evrolor.Suite.Core.Services;
using EvroLor.Utils.Data.BL;
using Microsoft.Exchange.WebServices.Data;

namespace QuavaTor
{
    /// <summary>
    /// Members of WndAbteilung that its parts use and none of them holds.
    /// </summary>
    public partial class WndAbteilung
    {
        /// <summary>
        /// Columns of the colour grid in the two colour combo boxes (Grid_Loaded).
        /// </summary>
        private const int colorCOLUMS = 8;

        /// <summary>
        /// The help texts of the break and net-time settings.
        /// </summary>
        private void HelpEinblenden()
        {
            AutoPausenHelpText.ToolTip = string.Format(SuiteI18N.Res("DialogEinstellungenAutoPausenHelpText"), Environment.NewLine);
            NettoZeitHelText.ToolTip = string.Format(SuiteI18N.Res("NettoZeitFunktioniertHelpText"), Environment.NewLine);
        }

        /// <summary>
        /// Offers the calendar folders of the Exchange public folders the main window has read.
        /// While it is still reading them (status below 100) the list shows the progress.
        /// </summary>
        private void FillExchangeFolders(int status)
        {
            lblExchangeCalendar.Visibility = Visibility.Visible;
            cboPublicFolders.Visibility = Visibility.Visible;
            cboPublicFolders.Items.Clear();

            if (status < 100 && mainWindow.bgGetPublicFolders != null)
            {
                cboPublicFolders.Items.Add(new ComboBoxItem { Content = status + " %" });
                cboPublicFolders.SelectedIndex = 0;
                return;
            }

            ComboBoxItem none = new ComboBoxItem { Content = string.Empty };
            cboPublicFolders.Items.Add(none);
            cboPublicFolders.SelectedItem = none;

            string selectedId = null;
            if (!string.IsNullOrEmpty(abteilung.ExchangeCalendar))
            {
                try
                {
                    selectedId = HexIDToEwsID(abteilung.ExchangeCalendar);
                }
                catch (Exception ex)
                {
                    AppLogManager.Error(ex);
                }
            }

            foreach (Folder folder in mainWindow.ExchangePublicFolders)
            {
                ComboBoxItem item = new ComboBoxItem { Content = folder.DisplayName, Tag = folder };
                cboPublicFolders.Items.Add(item);
                if (selectedId != null && folder.Id.UniqueId == selectedId)
                    cboPublicFolders.SelectedItem = item;
            }
        }
    }
}
