/*
 * Lists time profiles (Zeitprofil) in a WPF list and lets the user search, add, edit, copy and
 * delete them through routed command handlers. The filter controls are read into a
 * ZeitprofilSuchkriterien, which Facade.Instance.ErmittleZeitprofile turns into the collection
 * bound to lstZeitprofile. Each CanExecute handler asks a Darf… check about the current selection,
 * and each Executed handler runs the matching private action; a confirmed dialog or a deletion
 * re-runs the search so the list matches the facade. Searching happens only when mainWindow
 * reports a connection and a logged-in user, and the handlers log exceptions through AppLogManager
 * rather than rethrowing them.
 */
using EvroLor.Utils.Data.BL;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Common.WPF;
using Evrolor.Suite.Core.Services;
using QuavaTor.Businnes;
using QuavaTor.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaktionslogik für TabZeitProfile.xaml
    /// </summary>
    public partial class TabZeitProfile : UserControl
    {
        /// <summary>
        /// Resource keys passed to SuiteI18N.Res for the delete confirmation; the message is used
        /// as a format string with the profile's Bezeichnung as its single argument.
        /// </summary>
        const string RES_KEY_ZEITPROFIL_LOESCHEN_TITLE = "DialogZeitprofileLoeschenMsgBoxTitle";
        const string RES_KEY_ZEITPROFIL_LOESCHEN_MSG = "DialogZeitprofileLoeschenMsgBoxMessage";

        /// <summary>
        /// Set once in the constructor by casting Application.Current.MainWindow; if the main
        /// window is not a MainWindow, the cast yields null.
        /// </summary>
        private MainWindow mainWindow;

        #region Properties

        private ObservableCollection<Zeitprofil> zpCollection = new ObservableCollection<Zeitprofil>();

        /// <summary>
        /// The property raises no change notification, so ZeitprofileSuchen assigns ItemsSource
        /// directly after replacing the collection.
        /// </summary>
        public ObservableCollection<Zeitprofil> Zeitprofile
        {
            get { return zpCollection; }
            set { zpCollection = value; }
        }
        #endregion

        #region Member Variables  

        /// <summary>
        /// Remember the last clicked header and its arrow adorner, so the next click can remove the
        /// old arrow and toggle the direction; both stay null until the first header click.
        /// </summary>
        private GridViewColumnHeader listViewSortCol = null;
        private SortAdorner listViewSortAdorner = null;
        #endregion

        public TabZeitProfile()
        {
            // InitializeComponent must run first because SuchkriterienZuruecksetzen writes to the
            // named controls it creates.
            InitializeComponent();
            
            mainWindow = Application.Current.MainWindow as MainWindow;
            SuchkriterienZuruecksetzen();
        }

        /// <summary>
        /// Setzt den Sortierungsmechnismus, welche Spalte-Richtung
        /// Die aktuelle Auswahl wird dadurch ersetzt
        /// </summary>
        private void SetInitialSortingZeitprofile(string spalte, ListSortDirection richtung)
        {
            // Clearing first keeps a single sort key. This does not set listViewSortCol, so no
            // arrow is shown and the next header click starts ascending.
            lstZeitprofile.Items.SortDescriptions.Clear();
            lstZeitprofile.Items.SortDescriptions.Add(new SortDescription(spalte, richtung));
        }

        public void ZeitprofileSuchen()
        {
            // Each guard returns silently, leaving the previously bound list unchanged.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            if (mainWindow.connected == false) { return; }
            if (mainWindow.IsLoggedIn() == false) { return; }

            ZeitprofilSuchkriterien suchkriterien = GetSuchkriterien();
            // Replaces the whole collection instead of updating it, so any selection in the list
            // is lost after each search.
            this.Zeitprofile = Facade.Instance.ErmittleZeitprofile(suchkriterien);

            this.lstZeitprofile.ItemsSource = this.Zeitprofile;
        }

        private ZeitprofilSuchkriterien GetSuchkriterien()
        {
            ZeitprofilSuchkriterien suchkriterien = new ZeitprofilSuchkriterien();

            suchkriterien.Text = TxtSuchtext.Text;
            // A checked box means search all properties; unchecked or indeterminate (null)
            // restricts the text search to the designation.
            suchkriterien.NurInBezeichnung = ChkInAllenEigenschaften.IsChecked != true;

            // The selected item's Tag must be a numeric string: "1" gives AKTIV, "2" gives
            // INAKTIV, any other number keeps ALLE. A missing selection or non-numeric tag throws,
            // which the calling command handler logs.
            var filterAktiv = int.Parse((string)(((ComboBoxItem)CmbAktiv.SelectedItem).Tag));
            suchkriterien.Status = ZeitprofilStatus.ALLE;
            if (filterAktiv == 1)
                suchkriterien.Status = ZeitprofilStatus.AKTIV;
            else if (filterAktiv == 2)
                suchkriterien.Status = ZeitprofilStatus.INAKTIV;

            return suchkriterien;
        }

        private bool DarfZeitprofilBearbeitetWerden()
        {
            bool darfBearbeitetWerden = false;
            if (lstZeitprofile != null)
            {
                // Any selection enables editing, but only the first selected item is opened.
                darfBearbeitetWerden = lstZeitprofile.SelectedItems.Count > 0;
            }
            return darfBearbeitetWerden;
        }

        /// <summary>
        /// Asks the facade for the shifts of the first selected profile and allows deletion only
        /// when that list is empty. Because LoeschenZeitprofil_CanExecute calls this, the facade is
        /// queried every time WPF re-evaluates the command.
        /// </summary>
        private bool DarfZeitprofilGeloeschtWerden()
        {
            bool darfGeloeschtWerden = false;
            if (lstZeitprofile != null)
            {
                if (lstZeitprofile.SelectedItems.Count > 0)
                {
                    Zeitprofil selectedZeitprofil = (Zeitprofil)lstZeitprofile.SelectedItems[0];
                    ObservableCollection<Schicht> schichtplanungen = Facade.Instance.SchichtenDesZeitprofilsErmitteln(selectedZeitprofil);
                    darfGeloeschtWerden = schichtplanungen.Count == 0;
                }
            }
            return darfGeloeschtWerden;
        }

        private void ZeitprofilBearbeiten()
        {
            if (DarfZeitprofilBearbeitetWerden())
            {
                // Opens the dialog for the first selected profile with false; the copy action
                // passes true instead. The Owner setting keeps the modal dialog over the
                // containing window.
                WndZeitProfil zeitprofilFenster = new WndZeitProfil((Zeitprofil)lstZeitprofile.SelectedItems[0], false);
                zeitprofilFenster.Owner = Window.GetWindow(this);
                bool? result = zeitprofilFenster.ShowDialog();
                // A null or false dialog result leaves the list as it is; only true triggers a new
                // search.
                if (result != null && (bool)result)
                {
                    this.ZeitprofileSuchen();
                }
            }
        }

        private bool DarfZeitprofilKopiertWerden()
        {
            bool darfKopiertWerden = false;
            if (lstZeitprofile != null)
            {
                darfKopiertWerden = lstZeitprofile.SelectedItems.Count > 0;
            }
            return darfKopiertWerden;
        }

        private void ZeitprofilLoeschen()
        {

            if (DarfZeitprofilGeloeschtWerden())
            {
                // The deletability check just succeeded, so the first selected item exists and has
                // no shifts.
                Zeitprofil selectedZeitprofil = (Zeitprofil)this.lstZeitprofile.SelectedItems[0];
                string caption = SuiteI18N.Res(RES_KEY_ZEITPROFIL_LOESCHEN_TITLE);
                if (MessageBox.Show(string.Format(SuiteI18N.Res(RES_KEY_ZEITPROFIL_LOESCHEN_MSG), selectedZeitprofil.Bezeichnung), caption, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    // Delete by id, then search again so the removed row disappears from the list.
                    Facade.Instance.ZeitprofilLoeschen(selectedZeitprofil.ZeitprofilId);
                    this.ZeitprofileSuchen();
                }
            }
        }

        private void ZeitprofilHinzufuegen()
        {
            // The parameterless dialog is used for a new profile; the list is refreshed only on a
            // true result.
            WndZeitProfil zeitprofilFenster = new WndZeitProfil();
            zeitprofilFenster.Owner = Window.GetWindow(this);
            bool? result = zeitprofilFenster.ShowDialog();
            if (result != null && (bool)result)
            {
                this.ZeitprofileSuchen();
            }
        }

        private void SuchkriterienZuruecksetzen()
        {
            // Restores the defaults: empty text, search in all properties, and the combo item
            // whose Tag parses to 0, which GetSuchkriterien maps to ALLE.
            TxtSuchtext.Text = "";
            ChkInAllenEigenschaften.IsChecked = true;
            foreach (ComboBoxItem item in CmbAktiv.Items)
            {
                try
                {
                    if (int.Parse((string)item.Tag) == 0)
                    {
                        CmbAktiv.SelectedItem = item;
                        return;
                    }
                }
                catch (Exception) { }
            }

        }

        private void ZeitprofilKopieren()
        {
            if (DarfZeitprofilKopiertWerden())
            {
                // Same flow as editing, but the dialog receives true; a true result refreshes the
                // list.
                WndZeitProfil zeitprofilFenster = new WndZeitProfil((Zeitprofil)lstZeitprofile.SelectedItems[0], true);
                zeitprofilFenster.Owner = Window.GetWindow(this);
                bool? result = zeitprofilFenster.ShowDialog();
                if (result != null && (bool)result)
                {
                    this.ZeitprofileSuchen();
                }
            }
        }

        #region Eventhandlers

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(this))
                    return;
                if (mainWindow.connected == false) { return; }
                if (mainWindow.IsLoggedIn() == false) { return; }

                // Search first so there are items, then apply the default ascending sort by
                // Bezeichnung, then put focus in the search box.
                ZeitprofileSuchen();
                SetInitialSortingZeitprofile("Bezeichnung", ListSortDirection.Ascending);

                TxtSuchtext.Focus();
            }
            catch (Exception exp) { AppLogManager.Error(exp); }
        }

        /// <summary>
        /// Only evaluates the design-mode, connection and login guards and performs no further
        /// action.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(this))
                    return;
                if (mainWindow.connected == false) { return; }
                if (mainWindow.IsLoggedIn() == false) { return; }
            }
            catch (Exception exp) { AppLogManager.Error(exp); }

        }

        #endregion

        #region CommandBindings

        private void lstZeitprofile_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ZeitprofilBearbeiten();
            }
            catch (Exception exp) { AppLogManager.Error(exp); }
        }

        private void ZeitprofileListHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var column = sender as GridViewColumnHeader;
                // The header's Tag holds the property name used as the sort key.
                string sortBy = column.Tag.ToString();
                if (listViewSortCol != null)
                {
                    // The old arrow is removed from its own header's adorner layer before the sort
                    // keys are cleared.
                    AdornerLayer.GetAdornerLayer(listViewSortCol).Remove(listViewSortAdorner);
                    lstZeitprofile.Items.SortDescriptions.Clear();
                }
                ListSortDirection newDir = ListSortDirection.Ascending;
                // The direction toggles only on a repeated click of the same column. For example:
                // click A gives ascending; click A again gives descending; a third click gives
                // ascending; then clicking B gives ascending.
                if (listViewSortCol == column && listViewSortAdorner.Direction == newDir)
                    newDir = ListSortDirection.Descending;
                listViewSortCol = column;
                listViewSortAdorner = new SortAdorner(listViewSortCol, newDir);
                AdornerLayer.GetAdornerLayer(listViewSortCol).Add(listViewSortAdorner);
                lstZeitprofile.Items.SortDescriptions.Add(new SortDescription(sortBy, newDir));
            }
            catch (Exception exp) { AppLogManager.Error(exp); }
        }

        private void HinzufuegenZeitprofil_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void HinzufuegenZeitprofil_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.ZeitprofilHinzufuegen();
            }
            catch (Exception exp) { AppLogManager.Error(exp); }
        }

        private void LoeschenZeitprofil_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // In design mode CanExecute keeps its default of false.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            try
            {
                // Enabled only when the first selected profile has no shifts.
                e.CanExecute = DarfZeitprofilGeloeschtWerden();
            }
            catch (Exception exp) { AppLogManager.Error(exp); }
        }

        private void LoeschenZeitprofil_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.ZeitprofilLoeschen();
            }
            catch (Exception exp) { AppLogManager.Error(exp); }
        }

        private void BearbeitenZeitprofil_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = DarfZeitprofilBearbeitetWerden();
            }
            catch (Exception exp) { AppLogManager.Error(exp); }
        }

        private void BearbeitenZeitprofil_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.ZeitprofilBearbeiten();
            }
            catch (Exception exp) { AppLogManager.Error(exp); }
        }

        private void KopierenZeitprofil_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = DarfZeitprofilKopiertWerden();
            }
            catch (Exception exp) { AppLogManager.Error(exp); }
        }

        private void KopierenZeitprofil_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.ZeitprofilKopieren();
            }
            catch (Exception exp) { AppLogManager.Error(exp); }
        }

        #endregion

        #region CommandBindings

        private void SuchenZeitprofile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Searching is always allowed; ZeitprofileSuchen applies its own connection and
                // login guards.
                e.CanExecute = true;
            }
            catch (Exception exp) { AppLogManager.Error(exp); }
        }

        private void SuchenZeitprofile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.ZeitprofileSuchen();
            }
            catch (Exception exp) { AppLogManager.Error(exp); }
        }

        private void SucheZuruecksetzenZeitprofile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch (Exception exp) { AppLogManager.Error(exp); }
        }

        private void SucheZuruecksetzenZeitprofile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Reset before searching so the search uses the default criteria.
                this.SuchkriterienZuruecksetzen();
                this.ZeitprofileSuchen();
            }
            catch (Exception exp) { AppLogManager.Error(exp); }
        }

        #endregion
    }
}
