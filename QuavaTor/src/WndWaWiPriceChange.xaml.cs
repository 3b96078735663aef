/*
 * Loads five price tables from a database chosen through a connection dialog, lets the user mark
 * single prices or whole columns for change, and writes the marked prices back. A new price is
 * either copied from the old one or raised by a percentage typed into a text box. Each price
 * object carries an old Value, a NewValue and an IsChanges flag. The checkbox handlers and
 * PercentCalculate fill NewValue and SetCheckedStatus counts the flags. Save writes every flagged
 * NewValue and exports all tables to timestamped Excel files, then Reset turns NewValue into
 * Value. The five lists and the connection string are shared window state, replaced together
 * whenever a database is chosen.
 */
using Evrolor.Common;
using Evrolor.Common.WPF;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.Wawi;
using QuavaTor.Businnes;
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace QuavaTor
{
    /// <summary>
    /// Interaction logic for WndWaWiPriceChange.xaml
    /// </summary>
    public partial class WndWaWiPriceChange : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Connection string of the chosen database. It is empty until the connection dialog is
        /// confirmed, and it is set back to empty when choosing or loading fails. IsCorectDB only
        /// checks that it is not blank, and SetNewDB uses that check to choose between loading the
        /// tables and disabling the controls.
        /// </summary>
        string wawiConn = "";

        /// <summary>
        /// Five table descriptors with ids 1 to 5, filled once by the constructor. Every switch in
        /// this window and every IsNotPercent_* lookup matches on these ids, so each id must keep
        /// standing for the same list: 1 artikels, 2 artikelStaffelpreiseels, 3 preislistenArtikel,
        /// 4 kontoArtikelListe, 5 kontoArtikelStaffelpreise.
        /// </summary>
        public List<WawiSqlTable> wawiTebles = new List<WawiSqlTable>();
        /// <summary>
        /// Rows of the five tables. They are null until SetNewDB first loads them and are replaced
        /// on each successful database choice. They are the item sources of the five grids, so
        /// edits made in the grids land in these objects. Counting, percent calculation, saving,
        /// resetting and export all walk these same lists.
        /// </summary>
        public List<WawiArtikel> artikels;
        public List<WawiArtikelStaffelpreise> artikelStaffelpreiseels;
        public List<WawiPreislistenArtikel> preislistenArtikel;
        public List<WawiKontoArtikelListe> kontoArtikelListe;
        public List<WawiKontoArtikelStaffelpreise> kontoArtikelStaffelpreise;

        //SortTableItem
        private GridViewColumnHeader lstArtikelSortCol = null;
        /// <summary>
        /// Each grid keeps the header it was last sorted by and the arrow adorner drawn on that
        /// header; both stay null until the first header click. Its header-click handler removes
        /// the old adorner, compares against the stored header to decide the direction, and then
        /// stores the new pair.
        /// </summary>
        private SortAdorner lstArtikelSortAdorner = null;

        private GridViewColumnHeader lstArtikelStaffelpreiseSortCol = null;
        private SortAdorner lstArtikelStaffelpreiseSortAdorner = null;

        private GridViewColumnHeader lstPreislistenArtikelSortCol = null;
        private SortAdorner lstPreislistenArtikelSortAdorner = null;

        private GridViewColumnHeader lstKontoArtikelListeSortCol = null;
        private SortAdorner lstKontoArtikelListeSortAdorner = null;

        private GridViewColumnHeader lstKontoArtikelStaffelpreiseSortCol = null;
        private SortAdorner lstKontoArtikelStaffelpreiseSortAdorner = null;

        /// <summary>
        /// The table descriptors are built right after InitializeComponent and before Loaded. That
        /// way lstTables has its source ready when Window_Loaded assigns it, and the IsNotPercent_*
        /// getters can find ids 1 to 5 whenever they are read.
        /// </summary>
        public WndWaWiPriceChange()
        {
            InitializeComponent();

            SetWawiSqlTables();

        }

        #region Load

        /// <summary>
        /// All five grids start hidden; lstTables_SelectionChanged later shows the one for the
        /// chosen table. wawiConn is still empty at this point, so SetNewDB takes its disabling
        /// branch: the table list and the toggle are switched off and the counters show a dash
        /// until a database is chosen.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //SortViews
            lstArtikel.Visibility = Visibility.Hidden;
            lstArtikelStaffelpreise.Visibility = Visibility.Hidden;
            lstPreislistenArtikel.Visibility = Visibility.Hidden;
            lstKontoArtikelListe.Visibility = Visibility.Hidden;
            lstKontoArtikelStaffelpreise.Visibility = Visibility.Hidden;

            lstTables.ItemsSource = wawiTebles;

            SetNewDB();
        }
        #endregion

        #region Chenge Event
        /// <summary>
        /// Percent mode is stored on each table descriptor, not on the window, so switching tables
        /// can switch the mode the toggle shows. With nothing selected, the getter reports true and
        /// disables the toggle as a side effect, and the setter disables the toggle and drops the
        /// value. lstTables_SelectionChanged raises a change for this property after each selection
        /// so the new table's mode is read.
        /// </summary>
        public bool IsPercent
        {
            get
            {
                if (lstTables.SelectedItem == null)
                {
                    sbtnIsPercent.IsEnabled = false;
                    return true;
                }
                else
                    return ((WawiSqlTable)lstTables.SelectedItem).IsPercent;
            }

            set
            {
                if (lstTables.SelectedItem == null)
                {
                    sbtnIsPercent.IsEnabled = false;
                    return;
                }
                else
                    ((WawiSqlTable)lstTables.SelectedItem).IsPercent = value;
            }
        }

        /// <summary>
        /// Each of these five getters reads the percent flag of one fixed table by id and inverts
        /// it. Find cannot return null as long as SetWawiSqlTables keeps adding ids 1 to 5.
        /// sbtnIsPercent_ValueChanged raises a change only for the property of the selected table,
        /// so the other four are not re-read at that moment.
        /// </summary>
        public bool IsNotPercent_Artikel
        {
            get
            {
               return  !wawiTebles.Find(t=>t.Id==1).IsPercent;
            }
        }
        public bool IsNotPercent_ArtikelStaffelpreise
        {
            get
            {
                return !wawiTebles.Find(t => t.Id == 2).IsPercent;
            }
        }
        public bool IsNotPercent_PreislistenArtikel
        {
            get
            {
                return !wawiTebles.Find(t => t.Id == 3).IsPercent;
            }
        }
        public bool IsNotPercent_KontoArtikelListe
        {
            get
            {
                return !wawiTebles.Find(t => t.Id == 4).IsPercent;
            }
        }
        public bool IsNotPercent_KontoArtikelStaffelpreise
        {
            get
            {
                return !wawiTebles.Find(t => t.Id == 5).IsPercent;
            }
        }

        /// <summary>
        /// True when any non-whitespace connection string is held. The connection is not opened or
        /// tested here, so a string that parses passes this check even if the later loading calls
        /// fail.
        /// </summary>
        public bool IsCorectDB
        {
            get
            {
                return !string.IsNullOrWhiteSpace(wawiConn);
            }

        }

        #endregion

        #region EventHendler
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name and skips raising when no handler is
        /// attached. The names passed elsewhere are string literals, so renaming IsPercent or an
        /// IsNotPercent_* property also needs the matching literal changed, or listeners stop being
        /// told.
        /// </summary>
        private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #endregion

        #region InitData
        /// <summary>
        /// Fills wawiTebles with the five fixed descriptors. The id is what every switch in this
        /// window matches on, and the name is what lstTables_SelectionChanged shows in
        /// txtWawiTableSelected. A second call would add duplicate ids, and Find in the
        /// IsNotPercent_* getters would then return only the first entry of each.
        /// </summary>
        private void SetWawiSqlTables()
        {
            WawiSqlTable table1 = new WawiSqlTable(1, "WaWi_Artikel");
            WawiSqlTable table2 = new WawiSqlTable(2, "WaWi_ArtikelStaffelpreise");
            WawiSqlTable table3 = new WawiSqlTable(3, "WaWi_PreislistenArtikel");
            WawiSqlTable table4 = new WawiSqlTable(4, "WaWi_KontoArtikelListe");
            WawiSqlTable table5 = new WawiSqlTable(5, "WaWi_KontoArtikelStaffelpreise");

            wawiTebles.Add(table1);
            wawiTebles.Add(table2);
            wawiTebles.Add(table3);
            wawiTebles.Add(table4);
            wawiTebles.Add(table5);

        }

        #endregion


        /// <summary>
        /// Counts the price fields whose IsChanges flag is set, once for the selected table and
        /// once across all five lists, and writes both numbers into the two text boxes. Each
        /// flagged field counts on its own, so an article with ArtikelVK1 and Sonderpreis ticked
        /// adds 2. With no table selected, both counts stay 0. Every list is walked here, so the
        /// lists must have been loaded by SetNewDB before a table can be selected.
        /// </summary>
        private void SetCheckedStatus()
        {
            int changesNummber = 0;
            int changesNummberAllTables = 0;
            if (lstTables.SelectedItem != null)
            {

                // The selected table's id picks the one list that feeds the first count. An id
                // outside 1 to 5 matches no case and leaves that count at 0.
                int tableId = ((WawiSqlTable)lstTables.SelectedItem).Id;
                switch (tableId)
                {
                    case 1:
                        foreach (WawiArtikel artikel in artikels)
                        {
                            if (artikel.ArtikelVK1.IsChanges)
                                changesNummber++;
                            if (artikel.ArtikelVK2.IsChanges)
                                changesNummber++;
                            if (artikel.ArtikelVK3.IsChanges)
                                changesNummber++;
                            if (artikel.Sonderpreis.IsChanges)
                                changesNummber++;
                            if (artikel.ArtikelVK1Brutto.IsChanges)
                                changesNummber++;
                        }
                        break;
                    case 2:
                        foreach (WawiArtikelStaffelpreise artikel in artikelStaffelpreiseels)
                        {
                            if (artikel.VKPreis1.IsChanges)
                                changesNummber++;
                            if (artikel.VKPreis2.IsChanges)
                                changesNummber++;
                            if (artikel.VKPreis3.IsChanges)
                                changesNummber++;
                        }
                        break;
                    case 3:
                        foreach (WawiPreislistenArtikel artikel in preislistenArtikel)
                        {
                            if (artikel.Preis.IsChanges)
                                changesNummber++;

                        }
                        break;
                    case 4:
                        foreach (WawiKontoArtikelListe artikel in kontoArtikelListe)
                        {
                            if (artikel.VKpreis.IsChanges)
                                changesNummber++;
                        }
                        break;
                    case 5:
                        foreach (WawiKontoArtikelStaffelpreise artikel in kontoArtikelStaffelpreise)
                        {
                            if (artikel.VkPreis1.IsChanges)
                                changesNummber++;
                        }
                        break;

                }

                // The total repeats the same per-field checks over all five lists whatever the
                // selection, so it always includes the selected table's own flags. For example, 3
                // flags in the selected table and 4 elsewhere show as 3 and 7.
                foreach (WawiArtikel artikel in artikels)
                {
                    if (artikel.ArtikelVK1.IsChanges)
                        changesNummberAllTables++;
                    if (artikel.ArtikelVK2.IsChanges)
                        changesNummberAllTables++;
                    if (artikel.ArtikelVK3.IsChanges)
                        changesNummberAllTables++;
                    if (artikel.Sonderpreis.IsChanges)
                        changesNummberAllTables++;
                    if (artikel.ArtikelVK1Brutto.IsChanges)
                        changesNummberAllTables++;
                }
                foreach (WawiArtikelStaffelpreise artikel in artikelStaffelpreiseels)
                {
                    if (artikel.VKPreis1.IsChanges)
                        changesNummberAllTables++;
                    if (artikel.VKPreis2.IsChanges)
                        changesNummberAllTables++;
                    if (artikel.VKPreis3.IsChanges)
                        changesNummberAllTables++;
                }
                foreach (WawiPreislistenArtikel artikel in preislistenArtikel)
                {
                    if (artikel.Preis.IsChanges)
                        changesNummberAllTables++;

                }
                foreach (WawiKontoArtikelListe artikel in kontoArtikelListe)
                {
                    if (artikel.VKpreis.IsChanges)
                        changesNummberAllTables++;
                }
                foreach (WawiKontoArtikelStaffelpreise artikel in kontoArtikelStaffelpreise)
                {
                    if (artikel.VkPreis1.IsChanges)
                        changesNummberAllTables++;
                }
            }


            // Both boxes are overwritten on every call. Right after Reset has cleared the flags, a
            // call therefore shows 0 and 0.
            txtSelectedTableChanges.Text = changesNummber.ToString();
            txtAllTablesChanges.Text = changesNummberAllTables.ToString();
        }

        #region  Database
        /// <summary>
        /// Switches the window between a loaded state and an empty state according to IsCorectDB.
        /// With a usable connection it fetches all five tables and binds each to its grid, which
        /// replaces the previous lists and with them any unsaved marks and new values. Without one
        /// it disables the table list and the toggle, clears the selection and shows dashes.
        /// </summary>
        private void SetNewDB()
        {

            if (IsCorectDB)
            {
                // WaitCursor is disposed when the block ends, including when a loading call
                // throws. Exceptions are not caught in this method, so they reach the caller; for
                // btnWawiDB_Click that is its catch block.
                using (new WaitCursor())
                {
                    lstTables.IsEnabled = true;
                    lstArtikel.IsEnabled = true;
                    // The counters are set to 0 directly rather than through SetCheckedStatus,
                    // which needs a selected table before it counts anything.
                    txtSelectedTableChanges.Text = "0";
                    txtAllTablesChanges.Text = "0";
                    txtWawiTableSelected.Text = "-";
                    // The tables are loaded and bound one after another. If one call throws, the
                    // tables loaded before it are already bound, while the fields after it keep
                    // their previous lists.
                    artikels = WawiManager.GetArtikels(wawiConn);
                    lstArtikel.ItemsSource = artikels;
                    artikelStaffelpreiseels = WawiManager.GetArtikelStaffelpreise(wawiConn);
                    lstArtikelStaffelpreise.ItemsSource = artikelStaffelpreiseels;
                    preislistenArtikel = WawiManager.GetPreislistenArtikel(wawiConn);
                    lstPreislistenArtikel.ItemsSource = preislistenArtikel;
                    kontoArtikelListe = WawiManager.GetKontoArtikelListe(wawiConn);
                    lstKontoArtikelListe.ItemsSource = kontoArtikelListe;
                    kontoArtikelStaffelpreise = WawiManager.GetKontoArtikelStaffelpreise(wawiConn);
                    lstKontoArtikelStaffelpreise.ItemsSource = kontoArtikelStaffelpreise;

                }
            }
            else
            {
                lstTables.IsEnabled = false;
                sbtnIsPercent.IsEnabled = false;
                lstArtikel.IsEnabled = false;
                // If a table was selected, clearing the selection fires lstTables_SelectionChanged
                // with no item. That handler hides all five grids and shows a dash for the
                // selected table.
                lstTables.SelectedItem = null;
                txtSelectedTableChanges.Text = "-";
                txtAllTablesChanges.Text = "-";
                txtWawiTableSelected.Text = "-";
            }



        }
        #endregion

        #region Buttons
        /// <summary>
        /// Applies the changes and keeps the window open. The order matters. Save writes and
        /// exports while NewValue and IsChanges are still set. Reset then turns NewValue into the
        /// shown Value and clears the flags. SetCheckedStatus refreshes the counters, which read 0
        /// afterwards. If Save throws, the later steps do not run and the marks remain.
        /// </summary>
        private void btnUebernehmen_Click(object sender, RoutedEventArgs e)
        {
            Save();
            Reset();
            SetCheckedStatus();
        }

        /// <summary>
        /// Runs the same sequence as btnUebernehmen_Click and then closes the window. Because Save
        /// is not wrapped, the window closes only if Save returned without an exception.
        /// </summary>
        private void btnSpeichern_Click(object sender, RoutedEventArgs e)
        {
            Save();
            Reset();
            SetCheckedStatus();
            this.Close();
        }
        /// <summary>
        /// Save All Changes
        /// </summary>
        private void Save()
        {
            // Sends one update for each flagged price field, then exports every table with new
            // values next to old ones. Fields whose IsChanges is false are skipped even if
            // NewValue holds something. If an update throws, the updates already sent stay sent,
            // the export is skipped and the exception leaves through the click handler.
            using (new WaitCursor())
            {
                // WawiArtikel rows are keyed by ID, and the column is named by a literal field
                // name. ArtikelVK1 and ArtikelVK1Brutto flagged on one row therefore result in two
                // separate update calls.
                foreach (WawiArtikel artikel in artikels)
                {
                    if (artikel.ArtikelVK1.IsChanges)
                        WawiManager.PriceUpdate_Artikel(wawiConn, artikel.ID, "ArtikelVK1", artikel.ArtikelVK1.NewValue);
                    if (artikel.ArtikelVK2.IsChanges)
                        WawiManager.PriceUpdate_Artikel(wawiConn, artikel.ID, "ArtikelVK2", artikel.ArtikelVK2.NewValue);
                    if (artikel.ArtikelVK3.IsChanges)
                        WawiManager.PriceUpdate_Artikel(wawiConn, artikel.ID, "ArtikelVK3", artikel.ArtikelVK3.NewValue);
                    if (artikel.Sonderpreis.IsChanges)
                        WawiManager.PriceUpdate_Artikel(wawiConn, artikel.ID, "Sonderpreis", artikel.Sonderpreis.NewValue);
                    if (artikel.ArtikelVK1Brutto.IsChanges)
                        WawiManager.PriceUpdate_Artikel(wawiConn, artikel.ID, "ArtikelVK1Brutto", artikel.ArtikelVK1Brutto.NewValue);
                }
                // ArtikelStaffelpreise rows pass abMenge together with ID, so two rows of the same
                // article with different abMenge are updated independently.
                foreach (WawiArtikelStaffelpreise artikel in artikelStaffelpreiseels)
                {
                    if (artikel.VKPreis1.IsChanges)
                        WawiManager.PriceUpdate_ArtikelStaffelpreise(wawiConn, artikel.ID, artikel.abMenge, "VKPreis1", artikel.VKPreis1.NewValue);
                    if (artikel.VKPreis2.IsChanges)
                        WawiManager.PriceUpdate_ArtikelStaffelpreise(wawiConn, artikel.ID, artikel.abMenge, "VKPreis2", artikel.VKPreis2.NewValue);
                    if (artikel.VKPreis3.IsChanges)
                        WawiManager.PriceUpdate_ArtikelStaffelpreise(wawiConn, artikel.ID, artikel.abMenge, "VKPreis3", artikel.VKPreis3.NewValue);
                }
                // The three remaining tables hand the whole row object to WawiManager, together
                // with the field name and the new value, instead of separate keys.
                foreach (WawiPreislistenArtikel artikel in preislistenArtikel)
                {
                    if (artikel.Preis.IsChanges)
                        WawiManager.PriceUpdate_PreislistenArtikel(wawiConn, "Preis", artikel.Preis.NewValue, artikel);
                }
                foreach (WawiKontoArtikelListe artikel in kontoArtikelListe)
                {
                    if (artikel.VKpreis.IsChanges)
                        WawiManager.PriceUpdate_KontoArtikelListe(wawiConn, "VKpreis", artikel.VKpreis.NewValue, artikel);

                }
                foreach (WawiKontoArtikelStaffelpreise artikel in kontoArtikelStaffelpreise)
                {
                    if (artikel.VkPreis1.IsChanges)
                        WawiManager.PriceUpdate_KontoArtikelStaffelpreise(wawiConn, "VkPreis1", artikel.VkPreis1.NewValue, artikel);
                }
                // The export runs with isAfterChenged true while NewValue and IsChanges are still
                // set, so the files show old and new prices side by side. Running it after Reset
                // would leave the new-value columns empty.
                ExportAllTables(true);
            }
        }

        /// <summary>
        /// Reset All Vlues
        /// </summary>
        private void Reset()
        {

            // Makes the in-memory rows match what Save wrote, without reloading. Every flagged
            // field gets NewValue as its Value, then NewValue is cleared and the flag dropped. A
            // flagged field whose NewValue was null ends with a null Value. Unflagged fields keep
            // whatever NewValue they hold.
            foreach (WawiArtikel artikel in artikels)
            {
                if (artikel.ArtikelVK1.IsChanges)
                {
                    artikel.ArtikelVK1.Value = artikel.ArtikelVK1.NewValue;
                    artikel.ArtikelVK1.NewValue = null;
                    artikel.ArtikelVK1.IsChanges = false;
                }
                if (artikel.ArtikelVK2.IsChanges)
                {
                    artikel.ArtikelVK2.Value = artikel.ArtikelVK2.NewValue;
                    artikel.ArtikelVK2.NewValue = null;
                    artikel.ArtikelVK2.IsChanges = false;
                }
                if (artikel.ArtikelVK3.IsChanges)
                {
                    artikel.ArtikelVK3.Value = artikel.ArtikelVK3.NewValue;
                    artikel.ArtikelVK3.NewValue = null;
                    artikel.ArtikelVK3.IsChanges = false;
                }
                if (artikel.Sonderpreis.IsChanges)
                {
                    artikel.Sonderpreis.Value = artikel.Sonderpreis.NewValue;
                    artikel.Sonderpreis.NewValue = null;
                    artikel.Sonderpreis.IsChanges = false;
                }
                if (artikel.ArtikelVK1Brutto.IsChanges)
                {
                    artikel.ArtikelVK1Brutto.Value = artikel.ArtikelVK1Brutto.NewValue;
                    artikel.ArtikelVK1Brutto.NewValue = null;
                    artikel.ArtikelVK1Brutto.IsChanges = false;
                }
            }
            foreach (WawiArtikelStaffelpreise artikel in artikelStaffelpreiseels)
            {
                if (artikel.VKPreis1.IsChanges)
                {
                    artikel.VKPreis1.Value = artikel.VKPreis1.NewValue;
                    artikel.VKPreis1.NewValue = null;
                    artikel.VKPreis1.IsChanges = false;
                }
                if (artikel.VKPreis2.IsChanges)
                {
                    artikel.VKPreis2.Value = artikel.VKPreis2.NewValue;
                    artikel.VKPreis2.NewValue = null;
                    artikel.VKPreis2.IsChanges = false;
                }
                if (artikel.VKPreis3.IsChanges)
                {
                    artikel.VKPreis3.Value = artikel.VKPreis3.NewValue;
                    artikel.VKPreis3.NewValue = null;
                    artikel.VKPreis3.IsChanges = false;
                }
            }
            foreach (WawiPreislistenArtikel artikel in preislistenArtikel)
            {
                if (artikel.Preis.IsChanges)
                {
                    artikel.Preis.Value = artikel.Preis.NewValue;
                    artikel.Preis.NewValue = null;
                    artikel.Preis.IsChanges = false;
                }
            }
            foreach (WawiKontoArtikelListe artikel in kontoArtikelListe)
            {
                if (artikel.VKpreis.IsChanges)
                {
                    artikel.VKpreis.Value = artikel.VKpreis.NewValue;
                    artikel.VKpreis.NewValue = null;
                    artikel.VKpreis.IsChanges = false;
                }
            }
            foreach (WawiKontoArtikelStaffelpreise artikel in kontoArtikelStaffelpreise)
            {
                if (artikel.VkPreis1.IsChanges)
                {
                    artikel.VkPreis1.Value = artikel.VkPreis1.NewValue;
                    artikel.VkPreis1.NewValue = null;
                    artikel.VkPreis1.IsChanges = false;
                }
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Selecting a Table for work on
        /// </summary>
        private void lstTables_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //SortViews
            lstArtikel.Visibility = Visibility.Hidden;
            // All five grids are hidden first, so exactly one grid, or none, is visible
            // afterwards. With no selection the toggle is disabled. Otherwise the toggle is
            // enabled, the table name is shown, IsPercent is re-announced so the toggle shows this
            // table's own mode, the grid matching the id is made visible and the counters are
            // refreshed.
            lstArtikelStaffelpreise.Visibility = Visibility.Hidden;
            lstPreislistenArtikel.Visibility = Visibility.Hidden;
            lstKontoArtikelListe.Visibility = Visibility.Hidden;
            lstKontoArtikelStaffelpreise.Visibility = Visibility.Hidden;

            if (lstTables.SelectedItem == null)
            {
                sbtnIsPercent.IsEnabled = false;
                txtWawiTableSelected.Text = "-";
            }
            else
            {
                sbtnIsPercent.IsEnabled = true;
                WawiSqlTable wawiTable = (WawiSqlTable)lstTables.SelectedItem;
                txtWawiTableSelected.Text = wawiTable.Name;
                // Raising this change does not run PercentCalculate. New values are recomputed
                // only on a toggle change, when the percent box loses focus, or on a checkbox
                // click.
                NotifyPropertyChanged("IsPercent");
                switch (wawiTable.Id)
                {
                    case 1:
                        lstArtikel.Visibility = Visibility.Visible;
                        break;
                    case 2:
                        lstArtikelStaffelpreise.Visibility = Visibility.Visible;
                        break;
                    case 3:
                        lstPreislistenArtikel.Visibility = Visibility.Visible;
                        break;
                    case 4:
                        lstKontoArtikelListe.Visibility = Visibility.Visible;
                        break;
                    case 5:
                        lstKontoArtikelStaffelpreise.Visibility = Visibility.Visible;
                        break;
                }

                SetCheckedStatus();
                return;

            }
        }

        /// <summary>
        /// Only a confirmed dialog changes the connection, and the name shown is the Initial
        /// Catalog parsed from the connection string. Errors are logged, not shown, and leave no
        /// connection, so the table list stays disabled.
        /// </summary>
        private void btnWawiDB_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WndConnection dlg = new WndConnection(true);
                dlg.Owner = GetWindow(this);
                // ShowDialog returns null, false or true. Closing the dialog or cancelling it
                // yields no true, so wawiConn, the loaded lists and the shown database name stay
                // untouched.
                bool? dlgResult = dlg.ShowDialog();

                if (dlgResult.HasValue && dlgResult.Value == true)
                {
                    wawiConn = dlg.LocalConnectionString;
                    // The builder throws on a malformed string. wawiConn was already overwritten
                    // on the line above, so the catch empties it and nothing of the earlier
                    // database stays selected.
                    SqlConnectionStringBuilder conn = new SqlConnectionStringBuilder(wawiConn);
                    txtSelectedWawiDB.Text = conn.InitialCatalog;
                    // SetNewDB sits inside the try, so a failure while loading any table also
                    // lands in the catch. The catch's own SetNewDB call then sees an empty
                    // connection and disables the controls.
                    SetNewDB();

                }

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                wawiConn = "";
                txtSelectedWawiDB.Text = "-";
                SetNewDB();
            }
        }
        #endregion

       

        #region OnCheckBoxes_Click
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {

        }

        private void ChkIsPriceChenge_Click(object sender, RoutedEventArgs e)
        {
            // The price checkbox carries its WawiPriceChange in Tag; the cast throws if Tag holds
            // anything else. This handler does not set IsChanges. Whichever way the box went, it
            // computes NewValue for that price and then recounts.
            WawiPriceChange price = (WawiPriceChange)((CheckBox)sender).Tag;
            EinValueCalculate(price);
            SetCheckedStatus();
        }
        #endregion

        /// <summary>
        /// Re-announces only the IsNotPercent_* property of the selected table, then lets
        /// PercentCalculate recompute that table's flagged prices. Turning the mode off leaves the
        /// NewValues computed earlier in place, because PercentCalculate returns at once outside
        /// percent mode. Without a selected table nothing happens.
        /// </summary>
        private void sbtnIsPercent_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstTables.SelectedItem == null)
                return;
            WawiSqlTable wawiTable = (WawiSqlTable)lstTables.SelectedItem;

            switch (wawiTable.Id)
            {
                case 1:
                    NotifyPropertyChanged("IsNotPercent_Artikel");
                    break;
                case 2:
                    NotifyPropertyChanged("IsNotPercent_ArtikelStaffelpreise");
                    break;
                case 3:
                    NotifyPropertyChanged("IsNotPercent_PreislistenArtikel");
                    break;
                case 4:
                    NotifyPropertyChanged("IsNotPercent_KontoArtikelListe");
                    break;
                case 5:
                    NotifyPropertyChanged("IsNotPercent_KontoArtikelStaffelpreise");
                    break;
            }

            PercentCalculate(wawiTable);
        }



        #region Price Changes

        /// <summary>
        ///  Change New Price 
        /// </summary>
        private void EinValueCalculate(WawiPriceChange price)
        {
            // Computes NewValue for one price according to the toggle. In percent mode, NewValue =
            // Value + Value * percent / 100: Value 20 with 10 gives 22, and Value 40 with -25
            // gives 30. A null Value leaves NewValue unchanged. In the other mode, Value is copied
            // only when NewValue is null or 0, so a price already typed in is kept. IsChanges is
            // not consulted.
            int aif = 100;
            decimal percentValue;

            // The mode is read from the toggle control at the moment of the call, not from the
            // descriptor's IsPercent.
            if (sbtnIsPercent.Value)
            {
                // Convert.ToDecimal parses with the current culture and throws FormatException on
                // text that is not a number, an empty box included. Nothing in this method catches
                // it, so a bad entry surfaces from the calling click handler.
                percentValue = Convert.ToDecimal(txtPercentValue.Text);

                if (price.Value != null)
                {
                    price.NewValue = price.Value + (Convert.ToDecimal(price.Value * percentValue) / ((decimal)aif));
                }
            }
            else
            {
                // The single & evaluates both sides, which has no side effect here. A NewValue of
                // exactly 0 is treated like an empty one and is overwritten with Value.
                if (((price.Value != null) & (price.NewValue == null || price.NewValue == 0)))
                    price.NewValue = price.Value;
            }

        }

        /// <summary>
        ///  Change New Price 
        /// </summary>
        private void PercentCalculate(WawiSqlTable table)
        {
            // Re-applies the percentage to every flagged price of one table, using the same
            // formula as EinValueCalculate: 12.50 with 8 gives 12.50 + 1.00 = 13.50. Unflagged
            // prices and prices with a null Value are left alone. Outside percent mode nothing
            // happens, so manually entered values survive switching the mode off. Only the table
            // passed in is touched; other tables keep values computed with an older percentage.
            int aif = 100;
            if (!sbtnIsPercent.Value)
                return;

            // The percentage is parsed once per call and shared by all rows. A FormatException
            // therefore comes before any row has changed, so a bad entry leaves the table as it
            // was.
            decimal percentValue = Convert.ToDecimal(txtPercentValue.Text);

            switch (table.Id)
            {
                case 1:
                    // Each price field of a WawiArtikel row is handled on its own, so a row with
                    // two flagged columns gets two recalculations, each from its own old Value.
                    foreach (WawiArtikel price in artikels)
                    {

                        if (price.ArtikelVK1.IsChanges)
                            if (price.ArtikelVK1.Value != null)
                                price.ArtikelVK1.NewValue = price.ArtikelVK1.Value + (Convert.ToDecimal(price.ArtikelVK1.Value * percentValue) / ((decimal)aif));
                        if (price.ArtikelVK2.IsChanges)
                            if (price.ArtikelVK2.Value != null)
                                price.ArtikelVK2.NewValue = price.ArtikelVK2.Value + (Convert.ToDecimal(price.ArtikelVK2.Value * percentValue) / ((decimal)aif));
                        if (price.ArtikelVK3.IsChanges)
                            if (price.ArtikelVK3.Value != null)
                                price.ArtikelVK3.NewValue = price.ArtikelVK3.Value + (Convert.ToDecimal(price.ArtikelVK3.Value * percentValue) / ((decimal)aif));
                        if (price.Sonderpreis.IsChanges)
                            if (price.Sonderpreis.Value != null)
                                price.Sonderpreis.NewValue = price.Sonderpreis.Value + (Convert.ToDecimal(price.Sonderpreis.Value * percentValue) / ((decimal)aif));
                        if (price.ArtikelVK1Brutto.IsChanges)
                            if (price.ArtikelVK1Brutto.Value != null)
                                price.ArtikelVK1Brutto.NewValue = price.ArtikelVK1Brutto.Value + (Convert.ToDecimal(price.ArtikelVK1Brutto.Value * percentValue) / ((decimal)aif));

                    }
                    break;
                case 2:
                    // Recalculation is always from Value and never from the current NewValue.
                    // Applying 10 twice to 100 gives 110 both times, not 121.
                    foreach (WawiArtikelStaffelpreise price in artikelStaffelpreiseels)
                    {
                        if (price.VKPreis1.IsChanges)
                            if (price.VKPreis1.Value != null)
                                price.VKPreis1.NewValue = price.VKPreis1.Value + (Convert.ToDecimal(price.VKPreis1.Value * percentValue) / ((decimal)aif));
                        if (price.VKPreis2.IsChanges)
                            if (price.VKPreis2.Value != null)
                                price.VKPreis2.NewValue = price.VKPreis2.Value + (Convert.ToDecimal(price.VKPreis2.Value * percentValue) / ((decimal)aif));
                        if (price.VKPreis3.IsChanges)
                            if (price.VKPreis3.Value != null)
                                price.VKPreis3.NewValue = price.VKPreis3.Value + (Convert.ToDecimal(price.VKPreis3.Value * percentValue) / ((decimal)aif));
                    }
                    break;
                case 3:
                    foreach (WawiPreislistenArtikel price in preislistenArtikel)
                    {
                        if (price.Preis.IsChanges)
                            if (price.Preis.Value != null)
                                price.Preis.NewValue = price.Preis.Value + (Convert.ToDecimal(price.Preis.Value * percentValue) / ((decimal)aif));
                    }
                    break;
                case 4:
                    foreach (WawiKontoArtikelListe price in kontoArtikelListe)
                    {
                        if (price.VKpreis.IsChanges)
                            if (price.VKpreis.Value != null)
                                price.VKpreis.NewValue = price.VKpreis.Value + (Convert.ToDecimal(price.VKpreis.Value * percentValue) / ((decimal)aif));
                    }
                    break;
                case 5:
                    foreach (WawiKontoArtikelStaffelpreise price in kontoArtikelStaffelpreise)
                    {
                        if (price.VkPreis1.IsChanges)
                            if (price.VkPreis1.Value != null)
                                price.VkPreis1.NewValue = price.VkPreis1.Value + (Convert.ToDecimal(price.VkPreis1.Value * percentValue) / ((decimal)aif));
                    }
                    break;
            }
        }

        /// <summary>
        /// A changed percentage takes effect when the box loses focus, not on each keystroke. Only
        /// the selected table is recalculated, and PercentCalculate ignores the call outside
        /// percent mode.
        /// </summary>
        private void txtPercentValue_LostFocus(object sender, RoutedEventArgs e)
        {
            if (lstTables.SelectedItem == null)
                return;

            WawiSqlTable wawiTable = (WawiSqlTable)lstTables.SelectedItem;


            PercentCalculate(wawiTable);
        }


        #endregion

        #region GridView SelectAll
        /// <summary>
        /// A header checkbox flags or unflags one price column on every row of the selected table,
        /// then runs EinValueCalculate on each row so NewValue follows the current mode. The Tag
        /// string must match a field name under the table's id; an unknown tag changes nothing, but
        /// the counters are still refreshed. Unmarking leaves the computed NewValues behind, but
        /// Save and the counters ignore them because the flags are false.
        /// </summary>
        private void chkAllChecked_Click(object sender, RoutedEventArgs e)
        {
            if (lstTables.SelectedItem == null)
                return;
            CheckBox chk = (CheckBox)sender;
            // Tag is cast to string, so a non-string Tag throws. Further down, IsChecked.Value
            // throws InvalidOperationException when the box is in its indeterminate null state.
            string tag = (string)chk.Tag;
            int tableId = ((WawiSqlTable)lstTables.SelectedItem).Id;
            switch (tableId)
            {
                case 1:


                    switch (tag)
                    {
                        case "ArtikelVK1":
                            foreach (WawiArtikel price in artikels)
                            {
                                price.ArtikelVK1.IsChanges = chk.IsChecked.Value;
                                EinValueCalculate(price.ArtikelVK1);
                            }


                            break;
                        case "ArtikelVK2":
                            foreach (WawiArtikel price in artikels)
                            {
                                price.ArtikelVK2.IsChanges = chk.IsChecked.Value;
                                EinValueCalculate(price.ArtikelVK2);
                            }
                            break;
                        case "ArtikelVK3":
                            foreach (WawiArtikel price in artikels)
                            {
                                price.ArtikelVK3.IsChanges = chk.IsChecked.Value;
                                EinValueCalculate(price.ArtikelVK3);
                            }
                            break;
                        case "Sonderpreis":
                            foreach (WawiArtikel price in artikels)
                            {
                                price.Sonderpreis.IsChanges = chk.IsChecked.Value;
                                EinValueCalculate(price.Sonderpreis);
                            }
                            break;
                        case "ArtikelVK1Brutto":
                            foreach (WawiArtikel price in artikels)
                            {
                                price.ArtikelVK1Brutto.IsChanges = chk.IsChecked.Value;
                                EinValueCalculate(price.ArtikelVK1Brutto);
                            }
                            break;

                    }
                    break;
                case 2:
                    switch (tag)
                    {
                        case "VKPreis1":
                            foreach (WawiArtikelStaffelpreise price in artikelStaffelpreiseels)
                            {
                                price.VKPreis1.IsChanges = chk.IsChecked.Value;
                                EinValueCalculate(price.VKPreis1);
                            }
                            break;
                        case "VKPreis2":
                            foreach (WawiArtikelStaffelpreise price in artikelStaffelpreiseels)
                            {
                                price.VKPreis2.IsChanges = chk.IsChecked.Value;
                                EinValueCalculate(price.VKPreis2);
                            }
                            break;
                        case "VKPreis3":
                            foreach (WawiArtikelStaffelpreise price in artikelStaffelpreiseels)
                            {
                                price.VKPreis3.IsChanges = chk.IsChecked.Value;
                                EinValueCalculate(price.VKPreis3);
                            }
                            break;

                    }
                    break;
                case 3:
                    switch (tag)
                    {
                        case "Preis":
                            foreach (WawiPreislistenArtikel price in preislistenArtikel)
                            {
                                price.Preis.IsChanges = chk.IsChecked.Value;
                                EinValueCalculate(price.Preis);
                            }
                            break;

                    }
                    break;
                case 4:
                    switch (tag)
                    {
                        case "VKpreis":
                            foreach (WawiKontoArtikelListe price in kontoArtikelListe)
                            {
                                price.VKpreis.IsChanges = chk.IsChecked.Value;
                                EinValueCalculate(price.VKpreis);
                            }
                            break;

                    }
                    break;
                case 5:
                    switch (tag)
                    {
                        case "VkPreis1":
                            foreach (WawiKontoArtikelStaffelpreise price in kontoArtikelStaffelpreise)
                            {
                                price.VkPreis1.IsChanges = chk.IsChecked.Value;
                                EinValueCalculate(price.VkPreis1);
                            }
                            break;

                    }
                    break;
            }
            SetCheckedStatus();

            // Marks the routed Click as handled, so it stops bubbling to parent elements once the
            // column has been updated.
            e.Handled = true;
        }
        #endregion


        #region Sortings
        private void lstTables_Header_Click(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Sorts the WawiArtikel grid by the property path in the clicked header's Tag. A click on
        /// the header that is currently sorted ascending switches it to descending. Any other
        /// click, including one on a header already sorted descending, sorts ascending. Exceptions,
        /// such as from a header without Tag, are logged, and the grid keeps its last sort.
        /// </summary>
        private void lstArtikel_Header_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListSortDirection direction = ListSortDirection.Ascending;
                String sortBy;
                // With as, a sender that is not a column header becomes null, and the Tag access
                // on the next line throws; the catch then logs it.
                GridViewColumnHeader gvh = sender as GridViewColumnHeader;
                sortBy = gvh.Tag.ToString();

                // Remove arrow from previously sorted header
                if (lstArtikelSortCol != null)
                    AdornerLayer.GetAdornerLayer(lstArtikelSortCol).Remove(lstArtikelSortAdorner);


                // The direction is decided from the stored header and adorner before they are
                // replaced. Clicking ArtikelVK1 twice in a row therefore gives ascending and then
                // descending, and a third click gives ascending again.
                direction = ListSortDirection.Ascending;
                if (lstArtikelSortCol == gvh && lstArtikelSortAdorner.Direction == direction)
                    direction = ListSortDirection.Descending;


                // The new header and adorner are stored for the next click, and the adorner is
                // added to the header's adorner layer. GetAdornerLayer returns null when no layer
                // is found above the header; the resulting exception is logged.
                lstArtikelSortCol = gvh;
                lstArtikelSortAdorner = new SortAdorner(lstArtikelSortCol, direction);
                AdornerLayer.GetAdornerLayer(lstArtikelSortCol).Add(lstArtikelSortAdorner);
                SortinglstArtikel(direction, sortBy);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Replaces any earlier sort with a single key on the grid's item view. Only the view is
        /// sorted; the artikels list keeps its loaded order, which is also the order used by the
        /// export.
        /// </summary>
        private void SortinglstArtikel(ListSortDirection sortDir, string sortBy)
        {
            lstArtikel.Items.SortDescriptions.Clear();
            lstArtikel.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }

        /// <summary>
        /// Sorts the ArtikelStaffelpreise grid the same way as lstArtikel_Header_Click, using this
        /// grid's own stored header and adorner. Sorting state is therefore kept separately for
        /// each grid, even while the grid is hidden.
        /// </summary>
        private void lstArtikelStaffelpreise_Header_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListSortDirection direction = ListSortDirection.Ascending;
                String sortBy;
                GridViewColumnHeader gvh = sender as GridViewColumnHeader;
                sortBy = gvh.Tag.ToString();

                // Remove arrow from previously sorted header
                if (lstArtikelStaffelpreiseSortCol != null)
                    AdornerLayer.GetAdornerLayer(lstArtikelStaffelpreiseSortCol).Remove(lstArtikelStaffelpreiseSortAdorner);


                // The direction rule is the same as for the WawiArtikel grid: the same header
                // clicked while ascending turns descending, and anything else is ascending.
                direction = ListSortDirection.Ascending;
                if (lstArtikelStaffelpreiseSortCol == gvh && lstArtikelStaffelpreiseSortAdorner.Direction == direction)
                    direction = ListSortDirection.Descending;


                lstArtikelStaffelpreiseSortCol = gvh;
                lstArtikelStaffelpreiseSortAdorner = new SortAdorner(lstArtikelStaffelpreiseSortCol, direction);
                AdornerLayer.GetAdornerLayer(lstArtikelStaffelpreiseSortCol).Add(lstArtikelStaffelpreiseSortAdorner);
                SortinglstArtikelStaffelpreise(direction, sortBy);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Clears and sets one sort key on this grid's item view. artikelStaffelpreiseels itself is
        /// not reordered.
        /// </summary>
        private void SortinglstArtikelStaffelpreise(ListSortDirection sortDir, string sortBy)
        {
            lstArtikelStaffelpreise.Items.SortDescriptions.Clear();
            lstArtikelStaffelpreise.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }


        /// <summary>
        /// Sorts the PreislistenArtikel grid with its own stored header and adorner, following the
        /// same direction rule and logging any exception.
        /// </summary>
        private void lstPreislistenArtikel_Header_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListSortDirection direction = ListSortDirection.Ascending;
                String sortBy;
                GridViewColumnHeader gvh = sender as GridViewColumnHeader;
                sortBy = gvh.Tag.ToString();

                // Remove arrow from previously sorted header
                if (lstPreislistenArtikelSortCol != null)
                    AdornerLayer.GetAdornerLayer(lstPreislistenArtikelSortCol).Remove(lstPreislistenArtikelSortAdorner);


                // Same header and ascending gives descending; any other click gives ascending.
                direction = ListSortDirection.Ascending;
                if (lstPreislistenArtikelSortCol == gvh && lstPreislistenArtikelSortAdorner.Direction == direction)
                    direction = ListSortDirection.Descending;


                lstPreislistenArtikelSortCol = gvh;
                lstPreislistenArtikelSortAdorner = new SortAdorner(lstPreislistenArtikelSortCol, direction);
                AdornerLayer.GetAdornerLayer(lstPreislistenArtikelSortCol).Add(lstPreislistenArtikelSortAdorner);
                SortinglstPreislistenArtikel(direction, sortBy);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Sorts only the view of lstPreislistenArtikel; the order of preislistenArtikel, used by
        /// Save and the export, is unchanged.
        /// </summary>
        private void SortinglstPreislistenArtikel(ListSortDirection sortDir, string sortBy)
        {
            lstPreislistenArtikel.Items.SortDescriptions.Clear();
            lstPreislistenArtikel.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }


        /// <summary>
        /// Sorts the KontoArtikelListe grid with its own stored header and adorner, following the
        /// same direction rule and logging any exception.
        /// </summary>
        private void lstKontoArtikelListe_Header_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListSortDirection direction = ListSortDirection.Ascending;
                String sortBy;
                GridViewColumnHeader gvh = sender as GridViewColumnHeader;
                sortBy = gvh.Tag.ToString();

                // Remove arrow from previously sorted header
                if (lstKontoArtikelListeSortCol != null)
                    AdornerLayer.GetAdornerLayer(lstKontoArtikelListeSortCol).Remove(lstKontoArtikelListeSortAdorner);


                // Same header and ascending gives descending; any other click gives ascending.
                direction = ListSortDirection.Ascending;
                if (lstKontoArtikelListeSortCol == gvh && lstKontoArtikelListeSortAdorner.Direction == direction)
                    direction = ListSortDirection.Descending;


                lstKontoArtikelListeSortCol = gvh;
                lstKontoArtikelListeSortAdorner = new SortAdorner(lstKontoArtikelListeSortCol, direction);
                AdornerLayer.GetAdornerLayer(lstKontoArtikelListeSortCol).Add(lstKontoArtikelListeSortAdorner);
                SortinglstKontoArtikelListe(direction, sortBy);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Sorts only the view of lstKontoArtikelListe; kontoArtikelListe keeps its loaded order.
        /// </summary>
        private void SortinglstKontoArtikelListe(ListSortDirection sortDir, string sortBy)
        {
            lstKontoArtikelListe.Items.SortDescriptions.Clear();
            lstKontoArtikelListe.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }


        /// <summary>
        /// Sorts the KontoArtikelStaffelpreise grid with its own stored header and adorner,
        /// following the same direction rule and logging any exception.
        /// </summary>
        private void lstKontoArtikelStaffelpreise_Header_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListSortDirection direction = ListSortDirection.Ascending;
                String sortBy;
                GridViewColumnHeader gvh = sender as GridViewColumnHeader;
                sortBy = gvh.Tag.ToString();

                // Remove arrow from previously sorted header
                if (lstKontoArtikelStaffelpreiseSortCol != null)
                    AdornerLayer.GetAdornerLayer(lstKontoArtikelStaffelpreiseSortCol).Remove(lstKontoArtikelStaffelpreiseSortAdorner);


                // Same header and ascending gives descending; any other click gives ascending.
                direction = ListSortDirection.Ascending;
                if (lstKontoArtikelStaffelpreiseSortCol == gvh && lstKontoArtikelStaffelpreiseSortAdorner.Direction == direction)
                    direction = ListSortDirection.Descending;


                lstKontoArtikelStaffelpreiseSortCol = gvh;
                lstKontoArtikelStaffelpreiseSortAdorner = new SortAdorner(lstKontoArtikelStaffelpreiseSortCol, direction);
                AdornerLayer.GetAdornerLayer(lstKontoArtikelStaffelpreiseSortCol).Add(lstKontoArtikelStaffelpreiseSortAdorner);
                SortinglstKontoArtikelStaffelpreise(direction, sortBy);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Sorts only the view of lstKontoArtikelStaffelpreise; the underlying list keeps its
        /// loaded order.
        /// </summary>
        private void SortinglstKontoArtikelStaffelpreise(ListSortDirection sortDir, string sortBy)
        {
            lstKontoArtikelStaffelpreise.Items.SortDescriptions.Clear();
            lstKontoArtikelStaffelpreise.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }

        #endregion

        #region Export
        /// <summary>
        /// Exports the five tables without new-value columns. Failures such as an unwritable file
        /// or a missing resource are only logged, so the user sees no message. Files written before
        /// the failure stay on disk.
        /// </summary>
        private void  btnAllTeblesExport_Click(object sender, RoutedEventArgs e)
		{
			try
			{
                ExportAllTables(false);
            }
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
			}
		}


        /// <summary>
        /// Writes five workbooks, one per table, into a fixed subfolder of the roaming
        /// ApplicationData folder. Each file is named by its table plus the current time down to
        /// the second. Every name reads DateTime.Now on its own, so the names of one export can
        /// differ by a second, and two exports within the same second produce the same names. The
        /// paths returned by the per-table methods are not used.
        /// </summary>
        private void ExportAllTables(bool isAfterChenged)
        {
            string fileName = "WaWi_Artikel_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".xlsx";
            // CreateDirectory builds all missing levels at once. It is called only for the first
            // path, because the later paths point to the same folder.
            string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "WaWi", fileName);
            string directoryPath = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(directoryPath))
                Directory.CreateDirectory(directoryPath);
            // The five tables are written strictly in sequence. If one throws, the ones after it
            // are not written.
            using (new WaitCursor())
            {
                WaWi_Artikel_InExcelFormat(filePath, isAfterChenged);
                fileName = "WaWi_ArtikelStaffelpreise_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".xlsx";
                filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "WaWi", fileName);
                WaWi_ArtikelStaffelpreise_InExcelFormat(filePath, isAfterChenged);
                fileName = "WaWi_PreislistenArtikel_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".xlsx";
                filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "WaWi", fileName);
                WaWi_PreislistenArtikel_InExcelFormat(filePath, isAfterChenged);
                fileName = "WaWi_KontoArtikelListe_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".xlsx";
                filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "WaWi", fileName);
                WaWi_KontoArtikelListe_InExcelFormat(filePath, isAfterChenged);
                fileName = "WaWi_KontoArtikelStaffelpreise_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".xlsx";
                filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvroLor Solutions", "WaWi", fileName);
                WaWi_KontoArtikelStaffelpreise_InExcelFormat(filePath, isAfterChenged);
            }
        }

        /// <summary>
        /// Builds one sheet. Rows 1 to 3 hold the organisation name, the print time and the table
        /// name, row 4 is a narrow spacer, row 5 holds the headings, and each article takes one row
        /// from row 6 on. Old prices go to columns 5, 7, 9, 11 and 13. With isAfterChenged, each
        /// flagged price puts its NewValue in the column to its right. A null filename falls back
        /// to a temp path. Returns the path written.
        /// </summary>
        public string WaWi_Artikel_InExcelFormat(string filename, bool isAfterChenged)
		{
			int startRecordsIndex = 5;
			int endRecordsIndex = 14; 
			// countRows is the number of articles. The styled ranges run from row 5 to row 5 +
			// countRows, which is the heading row plus the data rows. With 3 articles the data
			// fill rows 6 to 8 and the ranges end at row 8; with none, only row 5 is styled.
			int countRows = artikels.Count;

			// Path.GetTempFileName creates an empty .tmp file and returns its name. The workbook
			// is saved under that name with .xlsx appended.
			if (filename == null)
				filename = Path.GetTempFileName() + ".xlsx";


			var ws = new XLWorkbook();
			IXLWorksheet workSheetWaWi = ws.Worksheets.Add("WaWi_Artikel");
			workSheetWaWi.Column(1).Width = 10;
			workSheetWaWi.Column(2).Width = 16;
			workSheetWaWi.Column(3).Width = 36;
			workSheetWaWi.Column(4).Width = 40;

			// Columns 5 to 14 all get width 14, which covers the five old/new price pairs.
			workSheetWaWi.Columns(5, 14).Width = 14;

			// Rows 1 to 3 (start - 2) take the title lines, and row 4 (start - 1) is the thin gap
			// above the headings.
			workSheetWaWi.Rows(1, startRecordsIndex - 2).Height = 20;
			workSheetWaWi.Row(startRecordsIndex - 1).Height = 8;
			workSheetWaWi.Rows(startRecordsIndex, countRows + startRecordsIndex).Height = 26;

			workSheetWaWi.PageSetup.PageOrientation = XLPageOrientation.Landscape;
			workSheetWaWi.PageSetup.PaperSize = XLPaperSize.A4Paper;
			workSheetWaWi.PageSetup.Margins.Top = 0.4;
			workSheetWaWi.PageSetup.Margins.Bottom = 0.25;
			workSheetWaWi.PageSetup.Margins.Left = 0.1;
			workSheetWaWi.PageSetup.Margins.Right = 0.1;
			workSheetWaWi.PageSetup.Margins.Footer = 0;
			workSheetWaWi.PageSetup.Margins.Header = 0;
			workSheetWaWi.PageSetup.CenterHorizontally = false;
			workSheetWaWi.PageSetup.CenterVertically = false;


			// j runs from 1 to 3 and styles only column 1 of the title rows.
			for (int j = 1; j < startRecordsIndex - 1; j++)
			{
				IXLRange rng = workSheetWaWi.Range(workSheetWaWi.Cell(j, 1).Address, workSheetWaWi.Cell(j, 1).Address);
				rng.Style.Font.FontSize = 11;
				rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
				rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);

				rng.Style.Font.Bold = false;

			}

			// The border colour comes from the DataGridCellBorderBrush resource. FindResource
			// throws when the key is missing, and the cast throws if the resource is not a Color,
			// so the resource must exist and hold a Color. Its ToString form is handed to
			// FromHtml.
			XLColor colors = XLColor.FromHtml(((Color)FindResource("DataGridCellBorderBrush")).ToString());
			// Column 1 (ID) gets integer format, columns 2 to 4 text format, and columns 5 to 14 a
			// two-decimal number format. Each range includes the heading row, which rng2 later
			// centres.
			var GrpHeader1_rng = workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 1).Address, workSheetWaWi.Cell(countRows + startRecordsIndex, 1).Address);
			GrpHeader1_rng.Style.Font.FontSize = 10;
			GrpHeader1_rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			GrpHeader1_rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
			GrpHeader1_rng.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.LeftBorderColor = colors;
			GrpHeader1_rng.Style.Border.RightBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.RightBorderColor = colors;
			GrpHeader1_rng.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.InsideBorderColor = colors;
			GrpHeader1_rng.Style.Border.TopBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.TopBorderColor = colors;
			GrpHeader1_rng.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.BottomBorderColor = colors;
			GrpHeader1_rng.SetDataType(XLDataType.Number);
			GrpHeader1_rng.Style.NumberFormat.Format = "#";

			var GrpHeader2_rng = workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 2).Address, workSheetWaWi.Cell(countRows + startRecordsIndex, 4).Address);
			GrpHeader2_rng.Style.Font.FontSize = 10;
			GrpHeader2_rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			GrpHeader2_rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
			GrpHeader2_rng.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.LeftBorderColor = colors;
			GrpHeader2_rng.Style.Border.RightBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.RightBorderColor = colors;
			GrpHeader2_rng.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.InsideBorderColor = colors;
			GrpHeader2_rng.Style.Border.TopBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.TopBorderColor = colors;
			GrpHeader2_rng.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.BottomBorderColor = colors;
			GrpHeader2_rng.Style.NumberFormat.Format = "@";
			GrpHeader2_rng.SetDataType(XLDataType.Text);


			var GrpHeader3_rng = workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 5).Address, workSheetWaWi.Cell(countRows + startRecordsIndex, endRecordsIndex).Address);
			GrpHeader3_rng.Style.Font.FontSize = 10;
			GrpHeader3_rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			GrpHeader3_rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
			GrpHeader3_rng.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.LeftBorderColor = colors;
			GrpHeader3_rng.Style.Border.RightBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.RightBorderColor = colors;
			GrpHeader3_rng.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.InsideBorderColor = colors;
			GrpHeader3_rng.Style.Border.TopBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.TopBorderColor = colors;
			GrpHeader3_rng.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.BottomBorderColor = colors;
			GrpHeader3_rng.SetDataType(XLDataType.Number);
			GrpHeader3_rng.Style.NumberFormat.Format = "#,##0.00";

			// rng2 re-aligns only the heading row, columns 2 to 14, to the centre. This overrides
			// the left or right alignment the column ranges set for that row.
			var rng2 = workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 2).Address, workSheetWaWi.Cell(startRecordsIndex, endRecordsIndex).Address);
			rng2.Style.Font.FontSize = 10;
			rng2.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
			rng2.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

			//Hearder
			workSheetWaWi.Cell(1, 1).Value = Businnes.Facade.Instance.GetOrganisationName(0);
			// Cell A1 above gets the organisation name from Facade. The print time uses the fixed
			// pattern dd.MM.yyyy HH:mm.
			workSheetWaWi.Cell(2, 1).Value = string.Format("Druckdatum, {0:dd.MM.yyyy HH:mm}", DateTime.Now);
			workSheetWaWi.Cell(3, 1).Value = "WaWi_Artikel";

			////Collums
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 1).Address, workSheetWaWi.Cell(startRecordsIndex, 1).Address).Value = "ID";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 2).Address, workSheetWaWi.Cell(startRecordsIndex, 2).Address).Value = "Artikelnummer";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 3).Address, workSheetWaWi.Cell(startRecordsIndex, 3).Address).Value = "Bezeichnungkurz";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 4).Address, workSheetWaWi.Cell(startRecordsIndex, 4).Address).Value = "Bezeichnunglang ";
			// Headings name only the old-value columns. The new-value columns to their right (6,
			// 8, 10, 12 and 14) have no heading.
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 5).Address, workSheetWaWi.Cell(startRecordsIndex, 5).Address).Value = "ArtikelVK1";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 7).Address, workSheetWaWi.Cell(startRecordsIndex, 7).Address).Value = "ArtikelVK2";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 9).Address, workSheetWaWi.Cell(startRecordsIndex, 9).Address).Value = "ArtikelVK3";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 11).Address, workSheetWaWi.Cell(startRecordsIndex, 11).Address).Value = "Sonderpreis";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 13).Address, workSheetWaWi.Cell(startRecordsIndex, 13).Address).Value = "ArtikelVK1Brutto";

			// Data start one row below the headings and follow the list order, not the grid's
			// sorted order.
			int i = startRecordsIndex + 1;
			foreach (WawiArtikel item in artikels)
			{
				workSheetWaWi.Cell(i, 1).Value = item.ID;
				// Trim is called on the three text fields, so each must be non-null or the export
				// stops with an exception.
				workSheetWaWi.Cell(i, 2).Value = item.Artikelnummer.Trim();
				workSheetWaWi.Cell(i, 3).Value = item.Bezeichnungkurz.Trim();
				workSheetWaWi.Cell(i, 4).Value = item.bezeichnunglang.Trim();
                // A null old price leaves its cell empty instead of writing 0.
                if (item.ArtikelVK1.Value != null)
                    workSheetWaWi.Cell(i, 5).Value = item.ArtikelVK1.Value.Value;
                if (item.ArtikelVK2.Value != null)
                    workSheetWaWi.Cell(i, 7).Value = item.ArtikelVK2.Value.Value;
                if (item.ArtikelVK3.Value != null)
                    workSheetWaWi.Cell(i, 9).Value = item.ArtikelVK3.Value.Value;
                if (item.Sonderpreis.Value != null)
                    workSheetWaWi.Cell(i, 11).Value = item.Sonderpreis.Value.Value;
                if (item.ArtikelVK1Brutto.Value != null)
                    workSheetWaWi.Cell(i, 13).Value = item.ArtikelVK1Brutto.Value.Value;
                // New values appear only when called from Save with isAfterChenged true, and only
                // for flagged fields. A flagged field with a null NewValue gets the literal text
                // null, which tells a cleared price apart from an untouched, empty cell.
                if (isAfterChenged)
                {
                    if (item.ArtikelVK1.IsChanges)
                        if (item.ArtikelVK1.NewValue != null)
                            workSheetWaWi.Cell(i, 6).Value = item.ArtikelVK1.NewValue.Value;
                        else
                            workSheetWaWi.Cell(i, 6).Value = "null";
                    if (item.ArtikelVK2.IsChanges)
                        if (item.ArtikelVK2.NewValue != null)
                            workSheetWaWi.Cell(i, 8).Value = item.ArtikelVK2.NewValue.Value;
                        else
                            workSheetWaWi.Cell(i, 8).Value = "null";
                    if (item.ArtikelVK3.IsChanges)
                        if (item.ArtikelVK3.NewValue != null)
                            workSheetWaWi.Cell(i, 10).Value = item.ArtikelVK3.NewValue.Value;
                        else
                            workSheetWaWi.Cell(i, 10).Value = "null";
                    if (item.Sonderpreis.IsChanges)
                        if (item.Sonderpreis.NewValue != null)
                            workSheetWaWi.Cell(i, 12).Value = item.Sonderpreis.NewValue.Value;
                        else
                            workSheetWaWi.Cell(i, 12).Value = "null";
                    if (item.ArtikelVK1Brutto.IsChanges)
                        if (item.ArtikelVK1Brutto.NewValue != null)
                            workSheetWaWi.Cell(i, 14).Value = item.ArtikelVK1Brutto.NewValue.Value;
                        else
                            workSheetWaWi.Cell(i, 14).Value = "null";
                }
                i++;
			}

			// The workbook reaches disk only here, so an exception earlier in the method leaves no
			// file behind.
			ws.SaveAs(filename);
			return filename;
		}

		/// <summary>
		/// Same layout as the WaWi_Artikel export, with an abMenge column added. Column 5 holds
		/// abMenge in integer format. Old VKPreis1 to VKPreis3 go to columns 6, 8 and 10, and their
		/// flagged new values to 7, 9 and 11, all with two decimals.
		/// </summary>
		public string WaWi_ArtikelStaffelpreise_InExcelFormat(string filename, bool isAfterChenged)
        {
            int startRecordsIndex = 5;
			int endRecordsIndex = 11;
			int countRows = artikelStaffelpreiseels.Count;

			if (filename == null)
				filename = Path.GetTempFileName() + ".xlsx";


			var ws = new XLWorkbook();
			IXLWorksheet workSheetWaWi = ws.Worksheets.Add("WaWi_ArtikelStaffelpreise");
			workSheetWaWi.Column(1).Width = 10;
			workSheetWaWi.Column(2).Width = 16;
			workSheetWaWi.Column(3).Width = 36;
			workSheetWaWi.Column(4).Width = 40;

			workSheetWaWi.Columns(5, 14).Width = 14;

			workSheetWaWi.Rows(1, startRecordsIndex - 2).Height = 20;
			workSheetWaWi.Row(startRecordsIndex - 1).Height = 8;
			workSheetWaWi.Rows(startRecordsIndex, countRows + startRecordsIndex).Height = 26;

			workSheetWaWi.PageSetup.PageOrientation = XLPageOrientation.Landscape;
			workSheetWaWi.PageSetup.PaperSize = XLPaperSize.A4Paper;
			workSheetWaWi.PageSetup.Margins.Top = 0.4;
			workSheetWaWi.PageSetup.Margins.Bottom = 0.25;
			workSheetWaWi.PageSetup.Margins.Left = 0.1;
			workSheetWaWi.PageSetup.Margins.Right = 0.1;
			workSheetWaWi.PageSetup.Margins.Footer = 0;
			workSheetWaWi.PageSetup.Margins.Header = 0;
			workSheetWaWi.PageSetup.CenterHorizontally = false;
			workSheetWaWi.PageSetup.CenterVertically = false;


			for (int j = 1; j < startRecordsIndex - 1; j++)
			{
				IXLRange rng = workSheetWaWi.Range(workSheetWaWi.Cell(j, 1).Address, workSheetWaWi.Cell(j, 1).Address);
				rng.Style.Font.FontSize = 11;
				rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
				rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);

				rng.Style.Font.Bold = false;
			}

			XLColor colors = XLColor.FromHtml(((Color)FindResource("DataGridCellBorderBrush")).ToString());
			var GrpHeader1_rng = workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 1).Address, workSheetWaWi.Cell(countRows + startRecordsIndex, 1).Address);
			GrpHeader1_rng.Style.Font.FontSize = 10;
			GrpHeader1_rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			GrpHeader1_rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
			GrpHeader1_rng.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.LeftBorderColor = colors;
			GrpHeader1_rng.Style.Border.RightBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.RightBorderColor = colors;
			GrpHeader1_rng.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.InsideBorderColor = colors;
			GrpHeader1_rng.Style.Border.TopBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.TopBorderColor = colors;
			GrpHeader1_rng.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.BottomBorderColor = colors;
			GrpHeader1_rng.SetDataType(XLDataType.Number);
			GrpHeader1_rng.Style.NumberFormat.Format = "#";

			var GrpHeader2_rng = workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 2).Address, workSheetWaWi.Cell(countRows + startRecordsIndex, 4).Address);
			GrpHeader2_rng.Style.Font.FontSize = 10;
			GrpHeader2_rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			GrpHeader2_rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
			GrpHeader2_rng.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.LeftBorderColor = colors;
			GrpHeader2_rng.Style.Border.RightBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.RightBorderColor = colors;
			GrpHeader2_rng.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.InsideBorderColor = colors;
			GrpHeader2_rng.Style.Border.TopBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.TopBorderColor = colors;
			GrpHeader2_rng.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.BottomBorderColor = colors;
			GrpHeader2_rng.Style.NumberFormat.Format = "@";
			GrpHeader2_rng.SetDataType(XLDataType.Text);


			// Column 5 is formatted separately as an integer for abMenge, so the two-decimal price
			// range starts at column 6 and ends at endRecordsIndex 11.
			var GrpHeader3_rng = workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 5).Address, workSheetWaWi.Cell(countRows + startRecordsIndex, 5).Address);
			GrpHeader3_rng.Style.Font.FontSize = 10;
			GrpHeader3_rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			GrpHeader3_rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
			GrpHeader3_rng.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.LeftBorderColor = colors;
			GrpHeader3_rng.Style.Border.RightBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.RightBorderColor = colors;
			GrpHeader3_rng.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.InsideBorderColor = colors;
			GrpHeader3_rng.Style.Border.TopBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.TopBorderColor = colors;
			GrpHeader3_rng.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.BottomBorderColor = colors;
			GrpHeader3_rng.SetDataType(XLDataType.Number);
			GrpHeader3_rng.Style.NumberFormat.Format = "#";

			var GrpHeader4_rng = workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 6).Address, workSheetWaWi.Cell(countRows + startRecordsIndex, endRecordsIndex).Address);
			GrpHeader4_rng.Style.Font.FontSize = 10;
			GrpHeader4_rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			GrpHeader4_rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
			GrpHeader4_rng.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
			GrpHeader4_rng.Style.Border.LeftBorderColor = colors;
			GrpHeader4_rng.Style.Border.RightBorder = XLBorderStyleValues.Thin;
			GrpHeader4_rng.Style.Border.RightBorderColor = colors;
			GrpHeader4_rng.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
			GrpHeader4_rng.Style.Border.InsideBorderColor = colors;
			GrpHeader4_rng.Style.Border.TopBorder = XLBorderStyleValues.Thin;
			GrpHeader4_rng.Style.Border.TopBorderColor = colors;
			GrpHeader4_rng.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
			GrpHeader4_rng.Style.Border.BottomBorderColor = colors;
			GrpHeader4_rng.SetDataType(XLDataType.Number);
			GrpHeader4_rng.Style.NumberFormat.Format = "#,##0.00";

			var rng2 = workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 2).Address, workSheetWaWi.Cell(startRecordsIndex, endRecordsIndex).Address);
			rng2.Style.Font.FontSize = 10;
			rng2.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
			rng2.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

			//Hearder
			workSheetWaWi.Cell(1, 1).Value = Businnes.Facade.Instance.GetOrganisationName(0);
			workSheetWaWi.Cell(2, 1).Value = string.Format("Druckdatum, {0:dd.MM.yyyy HH:mm}", DateTime.Now);
			workSheetWaWi.Cell(3, 1).Value = "WaWi_ArtikelStaffelpreise";

			//Collums
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 1).Address, workSheetWaWi.Cell(startRecordsIndex, 1).Address).Value = "ID";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 2).Address, workSheetWaWi.Cell(startRecordsIndex, 2).Address).Value = "Artikelnummer";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 3).Address, workSheetWaWi.Cell(startRecordsIndex, 3).Address).Value = "Bezeichnungkurz";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 4).Address, workSheetWaWi.Cell(startRecordsIndex, 4).Address).Value = "Bezeichnunglang ";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 5).Address, workSheetWaWi.Cell(startRecordsIndex, 5).Address).Value = "abMenge ";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 6).Address, workSheetWaWi.Cell(startRecordsIndex, 6).Address).Value = "VKPreis1";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 8).Address, workSheetWaWi.Cell(startRecordsIndex, 8).Address).Value = "VKPreis2";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 10).Address, workSheetWaWi.Cell(startRecordsIndex, 10).Address).Value = "VKPreis3";

            // Rows are written in list order from row 6; ID and the trimmed text fields must be
            // non-null as in the WawiArtikel export.
            int i = startRecordsIndex + 1;
			foreach (WawiArtikelStaffelpreise item in artikelStaffelpreiseels)
			{
				workSheetWaWi.Cell(i, 1).Value = item.ID;
				workSheetWaWi.Cell(i, 2).Value = item.Artikelnummer.Trim();
				workSheetWaWi.Cell(i, 3).Value = item.Bezeichnungkurz.Trim();
				workSheetWaWi.Cell(i, 4).Value = item.bezeichnunglang.Trim();
                // abMenge is nullable, and a null leaves its cell empty.
                if (item.abMenge != null)
                    workSheetWaWi.Cell(i, 5).Value = item.abMenge.Value;
                if (item.VKPreis1.Value != null)
                    workSheetWaWi.Cell(i, 6).Value = item.VKPreis1.Value.Value;
                if (item.VKPreis2.Value != null)
                    workSheetWaWi.Cell(i, 8).Value = item.VKPreis2.Value.Value;
                if (item.VKPreis3.Value != null)
                    workSheetWaWi.Cell(i, 10).Value = item.VKPreis3.Value.Value;
                // Same rule as in the WawiArtikel export: only flagged fields, and the text null
                // for a missing new value.
                if (isAfterChenged)
                {
                    if (item.VKPreis1.IsChanges)
                        if (item.VKPreis1.NewValue != null)
                            workSheetWaWi.Cell(i, 7).Value = item.VKPreis1.NewValue.Value;
                        else
                            workSheetWaWi.Cell(i, 7).Value = "null";
                    if (item.VKPreis2.IsChanges)
                        if (item.VKPreis2.NewValue != null)
                            workSheetWaWi.Cell(i, 9).Value = item.VKPreis2.NewValue.Value;
                        else
                            workSheetWaWi.Cell(i, 9).Value = "null";
                    if (item.VKPreis3.IsChanges)
                        if (item.VKPreis3.NewValue != null)
                            workSheetWaWi.Cell(i, 11).Value = item.VKPreis3.NewValue.Value;
                        else
                            workSheetWaWi.Cell(i, 11).Value = "null";
                }
                i++;
			}

			ws.SaveAs(filename);
			return filename;
		}

		/// <summary>
		/// One price per row: column 5 holds the trimmed Preisliste text, column 6 the old Preis,
		/// and column 7 the new Preis after saving. Columns 5 to 7 share one range with the
		/// two-decimal number format.
		/// </summary>
		public string WaWi_PreislistenArtikel_InExcelFormat(string filename, bool isAfterChenged)
        {
            int startRecordsIndex = 5;
			int endRecordsIndex = 7;
			int countRows = preislistenArtikel.Count;

			if (filename == null)
				filename = Path.GetTempFileName() + ".xlsx";


			var ws = new XLWorkbook();
			IXLWorksheet workSheetWaWi = ws.Worksheets.Add("WaWi_PreislistenArtikel");
			workSheetWaWi.Column(1).Width = 10;
			workSheetWaWi.Column(2).Width = 16;
			workSheetWaWi.Column(3).Width = 36;
			workSheetWaWi.Column(4).Width = 40;

			workSheetWaWi.Columns(5, 14).Width = 14;

			workSheetWaWi.Rows(1, startRecordsIndex - 2).Height = 20;
			workSheetWaWi.Row(startRecordsIndex - 1).Height = 8;
			workSheetWaWi.Rows(startRecordsIndex, countRows + startRecordsIndex).Height = 26;

			workSheetWaWi.PageSetup.PageOrientation = XLPageOrientation.Landscape;
			workSheetWaWi.PageSetup.PaperSize = XLPaperSize.A4Paper;
			workSheetWaWi.PageSetup.Margins.Top = 0.4;
			workSheetWaWi.PageSetup.Margins.Bottom = 0.25;
			workSheetWaWi.PageSetup.Margins.Left = 0.1;
			workSheetWaWi.PageSetup.Margins.Right = 0.1;
			workSheetWaWi.PageSetup.Margins.Footer = 0;
			workSheetWaWi.PageSetup.Margins.Header = 0;
			workSheetWaWi.PageSetup.CenterHorizontally = false;
			workSheetWaWi.PageSetup.CenterVertically = false;


			for (int j = 1; j < startRecordsIndex - 1; j++)
			{
				IXLRange rng = workSheetWaWi.Range(workSheetWaWi.Cell(j, 1).Address, workSheetWaWi.Cell(j, 1).Address);
				rng.Style.Font.FontSize = 11;
				rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
				rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);

				rng.Style.Font.Bold = false;

			}

			XLColor colors = XLColor.FromHtml(((Color)FindResource("DataGridCellBorderBrush")).ToString());
			var GrpHeader1_rng = workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 1).Address, workSheetWaWi.Cell(countRows + startRecordsIndex, 1).Address);
			GrpHeader1_rng.Style.Font.FontSize = 10;
			GrpHeader1_rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			GrpHeader1_rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
			GrpHeader1_rng.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.LeftBorderColor = colors;
			GrpHeader1_rng.Style.Border.RightBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.RightBorderColor = colors;
			GrpHeader1_rng.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.InsideBorderColor = colors;
			GrpHeader1_rng.Style.Border.TopBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.TopBorderColor = colors;
			GrpHeader1_rng.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.BottomBorderColor = colors;
			GrpHeader1_rng.SetDataType(XLDataType.Number);
			GrpHeader1_rng.Style.NumberFormat.Format = "#";

			var GrpHeader2_rng = workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 2).Address, workSheetWaWi.Cell(countRows + startRecordsIndex, 4).Address);
			GrpHeader2_rng.Style.Font.FontSize = 10;
			GrpHeader2_rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			GrpHeader2_rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
			GrpHeader2_rng.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.LeftBorderColor = colors;
			GrpHeader2_rng.Style.Border.RightBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.RightBorderColor = colors;
			GrpHeader2_rng.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.InsideBorderColor = colors;
			GrpHeader2_rng.Style.Border.TopBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.TopBorderColor = colors;
			GrpHeader2_rng.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.BottomBorderColor = colors;
			GrpHeader2_rng.Style.NumberFormat.Format = "@";
			GrpHeader2_rng.SetDataType(XLDataType.Text);


			var GrpHeader3_rng = workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 5).Address, workSheetWaWi.Cell(countRows + startRecordsIndex, endRecordsIndex).Address);
			GrpHeader3_rng.Style.Font.FontSize = 10;
			GrpHeader3_rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			GrpHeader3_rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
			GrpHeader3_rng.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.LeftBorderColor = colors;
			GrpHeader3_rng.Style.Border.RightBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.RightBorderColor = colors;
			GrpHeader3_rng.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.InsideBorderColor = colors;
			GrpHeader3_rng.Style.Border.TopBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.TopBorderColor = colors;
			GrpHeader3_rng.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.BottomBorderColor = colors;
			GrpHeader3_rng.SetDataType(XLDataType.Number);
			GrpHeader3_rng.Style.NumberFormat.Format = "#,##0.00";

			var rng2 = workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 2).Address, workSheetWaWi.Cell(startRecordsIndex, endRecordsIndex).Address);
			rng2.Style.Font.FontSize = 10;
			rng2.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
			rng2.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

			//Hearder
			workSheetWaWi.Cell(1, 1).Value = Businnes.Facade.Instance.GetOrganisationName(0);
			workSheetWaWi.Cell(2, 1).Value = string.Format("Druckdatum, {0:dd.MM.yyyy HH:mm}", DateTime.Now);
			workSheetWaWi.Cell(3, 1).Value = "WaWi_PreislistenArtikel";

			////Collums
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 1).Address, workSheetWaWi.Cell(startRecordsIndex, 1).Address).Value = "ID";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 2).Address, workSheetWaWi.Cell(startRecordsIndex, 2).Address).Value = "Artikelnummer";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 3).Address, workSheetWaWi.Cell(startRecordsIndex, 3).Address).Value = "Bezeichnungkurz";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 4).Address, workSheetWaWi.Cell(startRecordsIndex, 4).Address).Value = "Bezeichnunglang ";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 5).Address, workSheetWaWi.Cell(startRecordsIndex, 5).Address).Value = "Preisliste ";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 6).Address, workSheetWaWi.Cell(startRecordsIndex, 6).Address).Value = "Preis";
            int i = startRecordsIndex + 1;
			foreach (WawiPreislistenArtikel item in preislistenArtikel)
			{
				workSheetWaWi.Cell(i, 1).Value = item.ID;
				workSheetWaWi.Cell(i, 2).Value = item.Artikelnummer.Trim();
				workSheetWaWi.Cell(i, 3).Value = item.Bezeichnungkurz.Trim();
				workSheetWaWi.Cell(i, 4).Value = item.bezeichnunglang.Trim();
                // Preisliste is trimmed as well, so it must be non-null like the other text
                // fields.
                workSheetWaWi.Cell(i, 5).Value = item.Preisliste.Trim();
                if (item.Preis.Value != null)
                    workSheetWaWi.Cell(i, 6).Value = item.Preis.Value.Value;
                // Here the flag check sits in the outer condition, with the same outcome as the
                // nested checks in the WawiArtikel export: the new-value cell is written only from
                // Save and only for a flagged price.
                if (isAfterChenged && item.Preis.IsChanges)
                {
                    if (item.Preis.NewValue != null)
                        workSheetWaWi.Cell(i, 7).Value = item.Preis.NewValue.Value;
                    else
                        workSheetWaWi.Cell(i, 7).Value = "null";
                }
                i++;
			}

			// The workbook is saved only after all rows are written; an exception in the loop
			// leaves no file.
			ws.SaveAs(filename);
			return filename;
		}

		/// <summary>
		/// Column 5 holds KontokorrentID in integer format, column 6 the old VKpreis and column 7
		/// its new value after saving. A null KontokorrentID leaves column 5 empty.
		/// </summary>
		public string WaWi_KontoArtikelListe_InExcelFormat(string filename, bool isAfterChenged)
        { 
            int startRecordsIndex = 5;
			int endRecordsIndex = 7;
			int countRows = kontoArtikelListe.Count;

			if (filename == null)
				filename = Path.GetTempFileName() + ".xlsx";


			var ws = new XLWorkbook();
			IXLWorksheet workSheetWaWi = ws.Worksheets.Add("WaWi_KontoArtikelListe");
			workSheetWaWi.Column(1).Width = 10;
			workSheetWaWi.Column(2).Width = 16;
			workSheetWaWi.Column(3).Width = 36;
			workSheetWaWi.Column(4).Width = 40;

			workSheetWaWi.Columns(5, 14).Width = 14;

			workSheetWaWi.Rows(1, startRecordsIndex - 2).Height = 20;
			workSheetWaWi.Row(startRecordsIndex - 1).Height = 8;
			workSheetWaWi.Rows(startRecordsIndex, countRows + startRecordsIndex).Height = 26;

			workSheetWaWi.PageSetup.PageOrientation = XLPageOrientation.Landscape;
			workSheetWaWi.PageSetup.PaperSize = XLPaperSize.A4Paper;
			workSheetWaWi.PageSetup.Margins.Top = 0.4;
			workSheetWaWi.PageSetup.Margins.Bottom = 0.25;
			workSheetWaWi.PageSetup.Margins.Left = 0.1;
			workSheetWaWi.PageSetup.Margins.Right = 0.1;
			workSheetWaWi.PageSetup.Margins.Footer = 0;
			workSheetWaWi.PageSetup.Margins.Header = 0;
			workSheetWaWi.PageSetup.CenterHorizontally = false;
			workSheetWaWi.PageSetup.CenterVertically = false;


			for (int j = 1; j < startRecordsIndex - 1; j++)
			{
				IXLRange rng = workSheetWaWi.Range(workSheetWaWi.Cell(j, 1).Address, workSheetWaWi.Cell(j, 1).Address);
				rng.Style.Font.FontSize = 11;
				rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
				rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);

				rng.Style.Font.Bold = false;

			}

			XLColor colors = XLColor.FromHtml(((Color)FindResource("DataGridCellBorderBrush")).ToString());
			var GrpHeader1_rng = workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 1).Address, workSheetWaWi.Cell(countRows + startRecordsIndex, 1).Address);
			GrpHeader1_rng.Style.Font.FontSize = 10;
			GrpHeader1_rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			GrpHeader1_rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
			GrpHeader1_rng.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.LeftBorderColor = colors;
			GrpHeader1_rng.Style.Border.RightBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.RightBorderColor = colors;
			GrpHeader1_rng.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.InsideBorderColor = colors;
			GrpHeader1_rng.Style.Border.TopBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.TopBorderColor = colors;
			GrpHeader1_rng.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.BottomBorderColor = colors;
			GrpHeader1_rng.SetDataType(XLDataType.Number);
			GrpHeader1_rng.Style.NumberFormat.Format = "#";

			var GrpHeader2_rng = workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 2).Address, workSheetWaWi.Cell(countRows + startRecordsIndex, 4).Address);
			GrpHeader2_rng.Style.Font.FontSize = 10;
			GrpHeader2_rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			GrpHeader2_rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
			GrpHeader2_rng.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.LeftBorderColor = colors;
			GrpHeader2_rng.Style.Border.RightBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.RightBorderColor = colors;
			GrpHeader2_rng.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.InsideBorderColor = colors;
			GrpHeader2_rng.Style.Border.TopBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.TopBorderColor = colors;
			GrpHeader2_rng.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.BottomBorderColor = colors;
			GrpHeader2_rng.Style.NumberFormat.Format = "@";
			GrpHeader2_rng.SetDataType(XLDataType.Text);


			// KontokorrentID gets its own integer range, so the two-decimal range covers only
			// columns 6 and 7.
			var GrpHeader3_rng = workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 5).Address, workSheetWaWi.Cell(countRows + startRecordsIndex, 5).Address);
			GrpHeader3_rng.Style.Font.FontSize = 10;
			GrpHeader3_rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			GrpHeader3_rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
			GrpHeader3_rng.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.LeftBorderColor = colors;
			GrpHeader3_rng.Style.Border.RightBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.RightBorderColor = colors;
			GrpHeader3_rng.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.InsideBorderColor = colors;
			GrpHeader3_rng.Style.Border.TopBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.TopBorderColor = colors;
			GrpHeader3_rng.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.BottomBorderColor = colors;
			GrpHeader3_rng.SetDataType(XLDataType.Number);
			GrpHeader3_rng.Style.NumberFormat.Format = "#";

			var GrpHeader4_rng = workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 6).Address, workSheetWaWi.Cell(countRows + startRecordsIndex, endRecordsIndex).Address);
			GrpHeader4_rng.Style.Font.FontSize = 10;
			GrpHeader4_rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			GrpHeader4_rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
			GrpHeader4_rng.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
			GrpHeader4_rng.Style.Border.LeftBorderColor = colors;
			GrpHeader4_rng.Style.Border.RightBorder = XLBorderStyleValues.Thin;
			GrpHeader4_rng.Style.Border.RightBorderColor = colors;
			GrpHeader4_rng.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
			GrpHeader4_rng.Style.Border.InsideBorderColor = colors;
			GrpHeader4_rng.Style.Border.TopBorder = XLBorderStyleValues.Thin;
			GrpHeader4_rng.Style.Border.TopBorderColor = colors;
			GrpHeader4_rng.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
			GrpHeader4_rng.Style.Border.BottomBorderColor = colors;
			GrpHeader4_rng.SetDataType(XLDataType.Number);
			GrpHeader4_rng.Style.NumberFormat.Format = "#,##0.00";

			var rng2 = workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 2).Address, workSheetWaWi.Cell(startRecordsIndex, endRecordsIndex).Address);
			rng2.Style.Font.FontSize = 10;
			rng2.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
			rng2.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

			//Hearder
			workSheetWaWi.Cell(1, 1).Value = Businnes.Facade.Instance.GetOrganisationName(0);
			workSheetWaWi.Cell(2, 1).Value = string.Format("Druckdatum, {0:dd.MM.yyyy HH:mm}", DateTime.Now);
			workSheetWaWi.Cell(3, 1).Value = "WaWi_KontoArtikelListe";

			////Collums
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 1).Address, workSheetWaWi.Cell(startRecordsIndex, 1).Address).Value = "ID";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 2).Address, workSheetWaWi.Cell(startRecordsIndex, 2).Address).Value = "Artikelnummer";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 3).Address, workSheetWaWi.Cell(startRecordsIndex, 3).Address).Value = "Bezeichnungkurz";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 4).Address, workSheetWaWi.Cell(startRecordsIndex, 4).Address).Value = "Bezeichnunglang";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 5).Address, workSheetWaWi.Cell(startRecordsIndex, 5).Address).Value = "KontokorrentID";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 6).Address, workSheetWaWi.Cell(startRecordsIndex, 6).Address).Value = "VKpreis";


            int i = startRecordsIndex + 1;
			foreach (WawiKontoArtikelListe item in kontoArtikelListe)
			{
				workSheetWaWi.Cell(i, 1).Value = item.ID;
				workSheetWaWi.Cell(i, 2).Value = item.Artikelnummer.Trim();
				workSheetWaWi.Cell(i, 3).Value = item.Bezeichnungkurz.Trim();
				workSheetWaWi.Cell(i, 4).Value = item.bezeichnunglang.Trim();
                if (item.KontokorrentID != null)
                    workSheetWaWi.Cell(i, 5).Value = item.KontokorrentID.Value;
                if (item.VKpreis.Value != null)
                    workSheetWaWi.Cell(i, 6).Value = item.VKpreis.Value.Value;
                // The new VKpreis is written only from Save and only for a flagged row. A null
                // NewValue becomes the text null.
                if (isAfterChenged && item.VKpreis.IsChanges)
                {
                    if (item.VKpreis.NewValue != null)
                        workSheetWaWi.Cell(i, 7).Value = item.VKpreis.NewValue.Value;
                    else
                        workSheetWaWi.Cell(i, 7).Value = "null";
                }
                i++;
			}

			ws.SaveAs(filename);
			return filename;
		}

		/// <summary>
		/// Columns 5 and 6 hold abMenge and KontokorrentID, column 7 the old VkPreis1 and column 8
		/// its new value. Unlike the two exports above, columns 5 to 8 all share the two-decimal
		/// number format, so abMenge and KontokorrentID show with two decimals, e.g. 12 as 12.00.
		/// </summary>
		public string WaWi_KontoArtikelStaffelpreise_InExcelFormat(string filename, bool isAfterChenged)
		{
            int startRecordsIndex = 5;
			int endRecordsIndex = 8;
			int countRows = kontoArtikelStaffelpreise.Count;

			if (filename == null)
				filename = Path.GetTempFileName() + ".xlsx";


			var ws = new XLWorkbook();
			IXLWorksheet workSheetWaWi = ws.Worksheets.Add("WaWi_KontoArtikelStaffelpreise");
			workSheetWaWi.Column(1).Width = 10;
			workSheetWaWi.Column(2).Width = 16;
			workSheetWaWi.Column(3).Width = 36;
			workSheetWaWi.Column(4).Width = 40;

			workSheetWaWi.Columns(5, 14).Width = 14;

			workSheetWaWi.Rows(1, startRecordsIndex - 2).Height = 20;
			workSheetWaWi.Row(startRecordsIndex - 1).Height = 8;
			workSheetWaWi.Rows(startRecordsIndex, countRows + startRecordsIndex).Height = 26;

			workSheetWaWi.PageSetup.PageOrientation = XLPageOrientation.Landscape;
			workSheetWaWi.PageSetup.PaperSize = XLPaperSize.A4Paper;
			workSheetWaWi.PageSetup.Margins.Top = 0.4;
			workSheetWaWi.PageSetup.Margins.Bottom = 0.25;
			workSheetWaWi.PageSetup.Margins.Left = 0.1;
			workSheetWaWi.PageSetup.Margins.Right = 0.1;
			workSheetWaWi.PageSetup.Margins.Footer = 0;
			workSheetWaWi.PageSetup.Margins.Header = 0;
			workSheetWaWi.PageSetup.CenterHorizontally = false;
			workSheetWaWi.PageSetup.CenterVertically = false;


			for (int j = 1; j < startRecordsIndex - 1; j++)
			{
				IXLRange rng = workSheetWaWi.Range(workSheetWaWi.Cell(j, 1).Address, workSheetWaWi.Cell(j, 1).Address);
				rng.Style.Font.FontSize = 11;
				rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
				rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);

				rng.Style.Font.Bold = false;

			}

			XLColor colors = XLColor.FromHtml(((Color)FindResource("DataGridCellBorderBrush")).ToString());
			var GrpHeader1_rng = workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 1).Address, workSheetWaWi.Cell(countRows + startRecordsIndex, 1).Address);
			GrpHeader1_rng.Style.Font.FontSize = 10;
			GrpHeader1_rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			GrpHeader1_rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
			GrpHeader1_rng.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.LeftBorderColor = colors;
			GrpHeader1_rng.Style.Border.RightBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.RightBorderColor = colors;
			GrpHeader1_rng.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.InsideBorderColor = colors;
			GrpHeader1_rng.Style.Border.TopBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.TopBorderColor = colors;
			GrpHeader1_rng.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
			GrpHeader1_rng.Style.Border.BottomBorderColor = colors;
			GrpHeader1_rng.SetDataType(XLDataType.Number);
			GrpHeader1_rng.Style.NumberFormat.Format = "#";

			var GrpHeader2_rng = workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 2).Address, workSheetWaWi.Cell(countRows + startRecordsIndex, 4).Address);
			GrpHeader2_rng.Style.Font.FontSize = 10;
			GrpHeader2_rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			GrpHeader2_rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
			GrpHeader2_rng.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.LeftBorderColor = colors;
			GrpHeader2_rng.Style.Border.RightBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.RightBorderColor = colors;
			GrpHeader2_rng.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.InsideBorderColor = colors;
			GrpHeader2_rng.Style.Border.TopBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.TopBorderColor = colors;
			GrpHeader2_rng.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
			GrpHeader2_rng.Style.Border.BottomBorderColor = colors;
			GrpHeader2_rng.Style.NumberFormat.Format = "@";
			GrpHeader2_rng.SetDataType(XLDataType.Text);


			var GrpHeader3_rng = workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 5).Address, workSheetWaWi.Cell(countRows + startRecordsIndex, endRecordsIndex).Address);
			GrpHeader3_rng.Style.Font.FontSize = 10;
			GrpHeader3_rng.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
			GrpHeader3_rng.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
			GrpHeader3_rng.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.LeftBorderColor = colors;
			GrpHeader3_rng.Style.Border.RightBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.RightBorderColor = colors;
			GrpHeader3_rng.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.InsideBorderColor = colors;
			GrpHeader3_rng.Style.Border.TopBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.TopBorderColor = colors;
			GrpHeader3_rng.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
			GrpHeader3_rng.Style.Border.BottomBorderColor = colors;
			GrpHeader3_rng.SetDataType(XLDataType.Number);
			GrpHeader3_rng.Style.NumberFormat.Format = "#,##0.00";

			var rng2 = workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 2).Address, workSheetWaWi.Cell(startRecordsIndex, endRecordsIndex).Address);
			rng2.Style.Font.FontSize = 10;
			rng2.Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
			rng2.Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

			//Hearder
			workSheetWaWi.Cell(1, 1).Value = Businnes.Facade.Instance.GetOrganisationName(0);
			workSheetWaWi.Cell(2, 1).Value = string.Format("Druckdatum, {0:dd.MM.yyyy HH:mm}", DateTime.Now);
			workSheetWaWi.Cell(3, 1).Value = "WaWi_KontoArtikelStaffelpreise";

			////Collums
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 1).Address, workSheetWaWi.Cell(startRecordsIndex, 1).Address).Value = "ID";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 2).Address, workSheetWaWi.Cell(startRecordsIndex, 2).Address).Value = "Artikelnummer";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 3).Address, workSheetWaWi.Cell(startRecordsIndex, 3).Address).Value = "Bezeichnungkurz";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 4).Address, workSheetWaWi.Cell(startRecordsIndex, 4).Address).Value = "Bezeichnunglang ";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 5).Address, workSheetWaWi.Cell(startRecordsIndex, 5).Address).Value = "abMenge ";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 6).Address, workSheetWaWi.Cell(startRecordsIndex, 6).Address).Value = "KontokorrentID";
			workSheetWaWi.Range(workSheetWaWi.Cell(startRecordsIndex, 7).Address, workSheetWaWi.Cell(startRecordsIndex, 7).Address).Value = "VkPreis1";

            int i = startRecordsIndex + 1;
			foreach (WawiKontoArtikelStaffelpreise item in kontoArtikelStaffelpreise)
			{
				workSheetWaWi.Cell(i, 1).Value = item.ID;
				workSheetWaWi.Cell(i, 2).Value = item.Artikelnummer.Trim();
				workSheetWaWi.Cell(i, 3).Value = item.Bezeichnungkurz.Trim();
				workSheetWaWi.Cell(i, 4).Value = item.bezeichnunglang.Trim();
                // abMenge and KontokorrentID are both nullable; a null leaves its cell empty.
                if (item.abMenge != null)
                    workSheetWaWi.Cell(i, 5).Value = item.abMenge.Value;
                if (item.KontokorrentID != null)
                    workSheetWaWi.Cell(i, 6).Value = item.KontokorrentID.Value;
                if (item.VkPreis1.Value != null)
                    workSheetWaWi.Cell(i, 7).Value = item.VkPreis1.Value.Value;
                // The new VkPreis1 goes to column 8 only when called from Save and only for a
                // flagged row. A null NewValue becomes the text null.
                if (isAfterChenged && item.VkPreis1.IsChanges)
                {
                    if (item.VkPreis1.NewValue != null)
                        workSheetWaWi.Cell(i, 8).Value = item.VkPreis1.NewValue.Value;
                    else
                        workSheetWaWi.Cell(i, 8).Value = "null";
                }
                i++;
			}

			// Saves the finished workbook and returns the path. ExportAllTables does not use the
			// returned path.
			ws.SaveAs(filename);
			return filename;
		}
		#endregion
	
    }
}
