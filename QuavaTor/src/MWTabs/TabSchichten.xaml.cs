/*
 * Shows shift records (Schicht) in a sortable list and carries out the shift commands of the main
 * window's tabs. Loaded and the search commands call GetSchichteList, which turns the filter
 * controls into SchichtSuchkriterien through GetSuchkriterien, fetches the matching shifts from
 * Facade.Instance and rebinds the ListView. Header clicks keep the sorted column and its
 * SortAdorner in two shared fields. The IsUebersichtFensterOpened flag, set by the overview
 * window's own events, stops a second overview window from opening. Every event and command
 * handler catches and logs its exceptions through AppLogManager, so a failure never leaves the
 * handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections.ObjectModel;

using Evrolor.Common;
using Evrolor.Common.Core;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using Evrolor.Suite.Core.Services;

using QuavaTor.Businnes;
using QuavaTor.MWTabs.Tools;
using QuavaTor.Schichten;


namespace QuavaTor.MWTabs

{
    /// <summary>
    /// Interaction logic for TabSchichten.xaml
    /// </summary>
    public partial class TabSchichten : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Taken from Application.Current.MainWindow with an as-cast, so it is null when the
        /// application's main window is of another type; its connected flag and IsLoggedIn gate
        /// every list load.
        /// </summary>
        MainWindow mainWindow;
        /// <summary>
        /// The collection last returned by the facade; each search replaces it as a whole instead
        /// of updating it.
        /// </summary>
        private ObservableCollection<Schicht> listSchichten;
        /// <summary>
        /// The sorted header and the adorner drawn on it are always replaced together; the
        /// adorner's Direction is read back to decide whether the next click on the same header
        /// reverses the order.
        /// </summary>
        GridViewColumnHeader listViewSortCol = null;
        SortAdorner listViewSortAdorner = null;

        /// <summary>
        /// Becomes true the first time the control is seen as visible; after that the visibility
        /// handler returns early.
        /// </summary>
        private bool loaded = false;
        private WndSchichtenUebersicht uebersichtFenster = null;
        /// <summary>
        /// Turns true on the overview window's ContentRendered rather than on Show, and false again
        /// on Closed.
        /// </summary>
        private Boolean IsUebersichtFensterOpened = false;

        public TabSchichten()
        {
            try
            {
                // If InitializeComponent throws, the error is only logged and mainWindow stays
                // unset.
                this.InitializeComponent();
                this.mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            }
            catch (Exception e)
            {
                AppLogManager.Error(e, LogAppModul.MainWindow);
            }
        }


        /// <summary>
        /// Puts the overview window 100 units left of the main window's left edge, or, if that
        /// would be negative, 100 units right of its right edge. Example: Left 50 gives 50 - 100 =
        /// -50, so with Width 800 the window goes to 50 + 800 + 100 = 950. Only Left is set; Top
        /// keeps the window's default.
        /// </summary>
        private void OpenUebersichtFensterVersetzt()
        {
            if (this.IsUebersichtFensterOpened) { return; }

            this.uebersichtFenster = new WndSchichtenUebersicht();
            int verschiebungX = 100;

            double mainWindowLeft = Evrolor.WPF.Controls.Util.FensterUtil.GetWindowLeft(this.mainWindow);
            double windowDistanz = mainWindowLeft - verschiebungX;
            if (windowDistanz < 0)
            {
                windowDistanz = (this.mainWindow.Left + this.mainWindow.Width) + verschiebungX;
            }
            this.uebersichtFenster.Left = windowDistanz;

            this.uebersichtFenster.ContentRendered += delegate
            {
                this.IsUebersichtFensterOpened = true;
            };
            this.uebersichtFenster.Closed += delegate
            {
                this.IsUebersichtFensterOpened = false;
            };

            this.uebersichtFenster.Show();
        }


        /// <summary>
        /// Returns without touching the list in the designer, when not connected or when nobody is
        /// logged in. Setting ItemsSource to null first drops the old binding before the new
        /// collection is bound.
        /// </summary>
        public void GetSchichteList()
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this)) { return; }
            if (!this.mainWindow.connected) { return; }
            if (!this.mainWindow.IsLoggedIn()) { return; }

            SchichtSuchkriterien suchkriterien = this.GetSuchkriterien();
            this.listSchichten = Facade.Instance.SchichtenErmitteln(suchkriterien, false);
            this.lstvSchichten.ItemsSource = null;
            this.lstvSchichten.ItemsSource = this.listSchichten;
        }


        /// <summary>
        /// Displays sorted items in the ListView
        /// </summary>
        /// <param name="column">String: Name of Column to be sorted</param>
        /// <param name="direction">String: Sort Direction</param>
        private void SetInitialSortingSchichten(string column, ListSortDirection direction)
        {
            // Leaves exactly one sort description. No adorner is placed here, so listViewSortCol
            // stays null until the first header click.
            this.lstvSchichten.Items.SortDescriptions.Clear();
            this.lstvSchichten.Items.SortDescriptions.Add(new SortDescription(column, direction));
        }


        /// <summary>
        /// True when at least one row is selected; the null check covers command state queried
        /// while the ListView does not exist.
        /// </summary>
        private bool DarfSchichtGeloeschtWerden()
        {
            bool result = false;
            if (this.lstvSchichten != null)
            {
                result = (this.lstvSchichten.SelectedItems.Count > 0);
            }
            return result;
        }
        /// <summary>
        /// Same rule as for deleting: editing is enabled by any selection.
        /// </summary>
        private bool DarfSchichtBearbeitetWerden()
        {
            bool result = false;
            if (this.lstvSchichten != null)
            {
                result = (this.lstvSchichten.SelectedItems.Count > 0);
            }
            return result;
        }

        /// <summary>
        /// Only the first selected shift is edited, even when several are selected. The dialog is
        /// modal and owned by the window that hosts this control.
        /// </summary>
        private void SchichtBearbeiten()
        {
            Schicht Schicht = (Schicht)this.lstvSchichten.SelectedItems[0];
            WndSchicht dialog = new WndSchicht(Schicht);
            dialog.Owner = Window.GetWindow(this);
            dialog.ShowDialog();
        }

        /// <summary>
        /// Reads every filter control into a new criteria object; nothing is cached between
        /// searches.
        /// </summary>
        private SchichtSuchkriterien GetSuchkriterien()
        {
            SchichtSuchkriterien suchkriterien = new SchichtSuchkriterien();
            suchkriterien.Text = this.TxtSuchtext.Text;
            // An indeterminate (null) checkbox counts as false.
            suchkriterien.NurInBezeichnung = this.ChkNurInBezeichnung.IsChecked.HasValue ? this.ChkNurInBezeichnung.IsChecked.Value : false;

            suchkriterien.VonGueltig = this.sucheDatumVon.SelectedDate;
            suchkriterien.BisGueltig = this.sucheDatumBis.SelectedDate;

            suchkriterien.AnzahlMitarbeiter = (int)this.numAnzahl.Value;

            // The selected combo item's Tag must be a numeric string. Tag 1 selects only active
            // shifts, 2 only inactive ones, and any other number all shifts. No selection or a
            // non-numeric Tag throws, which the calling handler logs.
            int stateTag = int.Parse((string)((System.Windows.Controls.ComboBoxItem)this.CmbAktiv.SelectedItem).Tag);
            suchkriterien.Status = SchichtStatus.Alle;
            if (stateTag == 1)
            {
                suchkriterien.Status = SchichtStatus.NurAktive;
            }
            else if (stateTag == 2)
            {
                suchkriterien.Status = SchichtStatus.NurInaktive;
            }

            return suchkriterien;
        }

        /// <summary>
        /// Restores the default filters, with the search limited to names (ChkNurInBezeichnung
        /// checked). The caller reloads the list afterwards.
        /// </summary>
        private void SuchkriterienZuruecksetzen()
        {
            this.TxtSuchtext.Text = "";
            this.ChkNurInBezeichnung.IsChecked = true;
            this.CmbAktiv.SelectedIndex = 0;

            this.sucheDatumVon.SelectedDate = null;
            this.sucheDatumBis.SelectedDate = null;

            this.numAnzahl.Value = 0;

            // Overrides SelectedIndex 0 with the item tagged 0, wherever it sits; items whose Tag
            // does not parse are skipped by the empty catch.
            foreach (System.Windows.Controls.ComboBoxItem item in this.CmbAktiv.Items)
            {
                try
                {
                    int tag = int.Parse((string)item.Tag);
                    if (tag == 0)
                    {
                        this.CmbAktiv.SelectedItem = item;
                        break;
                    }
                }
                catch { }
            }
        }


        /// <summary>
        /// Repeats GetSchichteList's guards so that the initial sort is only set when a list was
        /// actually loaded. WPF can raise Loaded again when the control re-enters the visual tree,
        /// and each time the list is reloaded and sorted by GruppeName ascending.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this)) { return; }
                if (!this.mainWindow.connected) { return; }
                if (!this.mainWindow.IsLoggedIn()) { return; }

                GetSchichteList();
                this.SetInitialSortingSchichten("GruppeName", ListSortDirection.Ascending);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }
        /// <summary>
        /// Tests the Visibility property rather than the event's new value, and its only effect is
        /// setting the loaded flag once.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this)) { return; }

                if (this.Visibility == System.Windows.Visibility.Visible)
                {
                    if (this.loaded) { return; }
                    this.loaded = true;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }


        /// <summary>
        /// Raising the routed command with this control as target lets the command's bindings
        /// decide whether editing runs, instead of calling SchichtBearbeiten directly.
        /// </summary>
        private void lstvSchichten_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
				CustomCommands.EditSchichten.Execute(sender, this);
			}
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }


        /// <summary>
        /// The clicked header's Tag holds the property path to sort by. The previous adorner and
        /// sort are removed first. The order is ascending unless the same header is clicked while
        /// already ascending. Example: the first click on a column sorts ascending, the second
        /// descending, the third ascending again, and a click on another column starts ascending.
        /// The Direction read is only reached when the header matches, so the adorner is set by
        /// then.
        /// </summary>
        private void SchichtenListHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A sender that is not a GridViewColumnHeader gives null here, and the Tag access
                // then throws and is logged.
                GridViewColumnHeader column = (sender as GridViewColumnHeader);
                string sortBy = column.Tag.ToString();

                if (this.listViewSortCol != null)
                {
                    AdornerLayer.GetAdornerLayer(this.listViewSortCol).Remove(this.listViewSortAdorner);
                    this.lstvSchichten.Items.SortDescriptions.Clear();
                }
                ListSortDirection newDir = ListSortDirection.Ascending;
                if (this.listViewSortCol == column && this.listViewSortAdorner.Direction == newDir)
                {
                    newDir = ListSortDirection.Descending;
                }

                this.listViewSortCol = column;
                this.listViewSortAdorner = new SortAdorner(this.listViewSortCol, newDir);
                AdornerLayer.GetAdornerLayer(this.listViewSortCol).Add(this.listViewSortAdorner);
                this.lstvSchichten.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription(sortBy, newDir));
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }


        /// <summary>
        /// Adding is always allowed, whatever the selection.
        /// </summary>
        private void AddSchichten_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }
        private void AddSchichten_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Creating a shift opens a modal WndSchicht without a shift; this handler does not
                // reload the list after it closes.
                WndSchicht dialog = new WndSchicht();
                dialog.Owner = Window.GetWindow(this);
                dialog.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }


        private void DeleteSchicht_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = this.DarfSchichtGeloeschtWerden();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }
        /// <summary>
        /// Deletes only the first selected shift, after a localized Yes/No warning. On Yes the
        /// whole list is fetched again, so the removed row disappears; on No nothing changes.
        /// </summary>
        private void DeleteSchicht_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Schicht Schicht = (Schicht)this.lstvSchichten.SelectedItems[0];

                string caption = SuiteI18N.Res("TabSchichtenMsgLoeschenTitle");
                MessageBoxResult result = MessageBox.Show(SuiteI18N.Res("TabSchichtenMsgLoeschen"), caption, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (result == MessageBoxResult.Yes)
                {
                    Facade.Instance.SchichtLoeschen((Schicht)Schicht);
                    this.GetSchichteList();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }


        /// <summary>
        /// Edit availability follows the selection through DarfSchichtBearbeitetWerden.
        /// </summary>
        private void EditSchicht_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = this.DarfSchichtBearbeitetWerden();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }
        private void EditSchicht_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.SchichtBearbeiten();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }


        /// <summary>
        /// The command stays disabled while an overview window is open; its Closed handler clears
        /// the flag and the command becomes available again.
        /// </summary>
        private void SchichtenUebersicht_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = !this.IsUebersichtFensterOpened;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }
        /// <summary>
        /// Opens the same overview as OpenUebersichtFensterVersetzt but leaves its position to the
        /// window itself; the flag check repeats the CanExecute rule.
        /// </summary>
        private void SchichtenUebersicht_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (this.IsUebersichtFensterOpened) { return; }

                this.uebersichtFenster = new WndSchichtenUebersicht();
                this.uebersichtFenster.ContentRendered += delegate
                {
                    this.IsUebersichtFensterOpened = true;
                };
                this.uebersichtFenster.Closed += delegate
                {
                    this.IsUebersichtFensterOpened = false;
                };

                this.uebersichtFenster.Show();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }


        /// <summary>
        /// Searching is always allowed; the criteria are read from the controls when it runs.
        /// </summary>
        private void SuchenSchichten_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }
        private void SuchenSchichten_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.GetSchichteList();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }


        private void SucheZuruecksetzenSchichten_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }
        /// <summary>
        /// Resetting must come before the reload so that the reload uses the default criteria.
        /// </summary>
        private void SucheZuruecksetzenSchichten_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.SuchkriterienZuruecksetzen();
                this.GetSchichteList();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }


        private void JahrSchichtenPlan_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }
        /// <summary>
        /// Only shows the employee picker; the yearly overview opens once a user is chosen in
        /// toolsSelectMitarbeiter_ListUserIsSet.
        /// </summary>
        private void JahrSchichtenPlan_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.toolsSelectMitarbeiter.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }


        private void WochenSchichtenPlan_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }
        /// <summary>
        /// Goes back one day at a time from today until Monday, so the weekly plan starts on the
        /// current week's Monday. Example: Thursday steps back three days, and Monday stays
        /// unchanged. The time of day from DateTime.Now is kept.
        /// </summary>
        private void WochenSchichtenPlan_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                DateTime datum = DateTime.Now;
                while (datum.DayOfWeek != DayOfWeek.Monday)
                {
                    datum = datum.AddDays(-1);
                }

                QuavaTor.Schichten.TageSchichtenUebersicht dialog = new TageSchichtenUebersicht(datum, null, SchichtuebersichtArt.WocheSchichten);
                dialog.Show();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }


        private void TagesSchichtenPlan_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }
        /// <summary>
        /// Opens a non-modal daily plan for the current date and time, with no owner set.
        /// </summary>
        private void TagesSchichtenPlan_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                QuavaTor.Schichten.TageSchichtenUebersicht dialog = new TageSchichtenUebersicht(DateTime.Now, null, SchichtuebersichtArt.TageSchichten);
                dialog.Show();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }


        /// <summary>
        /// Opens the yearly overview for the chosen user's ID. The picker is hidden whether or not
        /// a user was chosen, so an empty choice just closes it.
        /// </summary>
        private void toolsSelectMitarbeiter_ListUserIsSet(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.toolsSelectMitarbeiter.SelectedUser != null)
                {
                    JahrSchichtenUebersicht dialog = new JahrSchichtenUebersicht(this.toolsSelectMitarbeiter.SelectedUser.ID);
                    dialog.Show();
                }
                this.toolsSelectMitarbeiter.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.MainWindow);
            }
        }
    }
}
