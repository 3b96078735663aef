/*
 * Shows a read-only preview of the occurrences of a calendar entry series, where each date in the
 * series definition becomes a from/to pair spanning the series' entry length in days. The list is
 * built and bound to the list view only when the window loads outside the designer, while the main
 * window reports a connection and a logged-in user. In any other case the list view stays unbound.
 * Errors during loading are logged rather than shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

using QuavaTor.Core;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using System.Windows.Controls;

namespace QuavaTor
{
    /// <summary>
    /// Interaction logic for WndSerienVorschau.xaml
    /// </summary>
    public partial class WndSerienVorschau : Window
    {
        MainWindow mainWindow;

        /// <summary>
        /// Filled once per Loaded event and only ever appended to, never cleared.
        /// </summary>
        List<ZweiDatums> listEntryVonBis = new List<ZweiDatums>();

        private Evrolor.Common.Core.Serie.CalendarEntrySeriaDefinition serialEntry;

        public WndSerienVorschau(Evrolor.Common.Core.Serie.CalendarEntrySeriaDefinition serialEntry)
        {
            this.InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;
            this.serialEntry = serialEntry;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //Wird der Designer ausgeführt? Wenn ja dann kommt hier nix mehr!
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }

                // Any exception here, including a null main window, is caught below and only
                // logged.
                if (!mainWindow.connected)
                    return;

                if (!mainWindow.IsLoggedIn())
                    return;

                FillListEntryVonBis();

                // The list is bound after it is complete, so the view shows all entries at once.
                this.listViewEntries.ItemsSource = listEntryVonBis;

            }
            catch (System.Exception ex)
            {
                AppLogManager.Error(ex);
            }

        }

        private void FillListEntryVonBis()
        {
            foreach (var datum in serialEntry.Dates)
            {
                ZweiDatums entryVonBis = new ZweiDatums();
                entryVonBis.Von = datum;
                // The end is the start plus EntryLength days, e.g. a date on the 10th with
                // EntryLength 2 gives the 12th.
                entryVonBis.Bis = datum.AddDays(serialEntry.EntryLength);

                listEntryVonBis.Add(entryVonBis);
            }
        }

        private void mybtnBezeihnung_myClick(object sender, RoutedEventArgs e)
        {
        }
    }
}
