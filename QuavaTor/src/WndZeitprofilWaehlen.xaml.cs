/*
 * Shows a dialog for choosing a time profile (Zeitprofil). When the window loads, it takes the
 * application's MainWindow, copies its language-edit visibility onto its own edit buttons, runs a
 * search and sorts the list by Bezeichnung. Each search builds criteria from the filter controls,
 * asks Facade.Instance.ErmittleZeitprofile for the matching profiles and binds the result to
 * lstZeitprofile. Column headers sort the list, and the chosen profile is confirmed with the
 * Übernehmen button or a double click, both of which close the window with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.Common.Core;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using Evrolor.Common;
using QuavaTor.Businnes;
using QuavaTor.Services;

namespace QuavaTor {
    /// <summary>
    /// Interaktionslogik für WndZeitProfileWaehlen.xaml
    /// </summary>
    public partial class WndZeitProfileWaehlen : Window {
        /// <summary>
        /// Set only in Window_Loaded, so IsLanguageEditMode and ZeitprofileSuchen need the window
        /// to be loaded before they are used.
        /// </summary>
        private MainWindow mainWindow;





        /// <summary>
        /// The header currently sorted by the user and its arrow adorner; both stay null until the
        /// first header click.
        /// </summary>
        private GridViewColumnHeader listViewSortCol = null;
        private SortAdorner listViewSortAdorner = null;





        /// <summary>
        /// Holds the most recent search result, which is also the list's ItemsSource.
        /// </summary>
        private ObservableCollection<Zeitprofil> listZeizProfile = null;
        /// <summary>
        /// Reading returns the main window's setting. Setting changes only the visibility of every
        /// ButtonLanguageEdit in the logical tree and of the four list-header edit buttons, without
        /// storing the value anywhere.
        /// </summary>
        public Visibility IsLanguageEditMode {
            get {
                return mainWindow.IsLanguageEditMode;
            }
            set {
                foreach (var item in GUIServices.GetLogicalChildCollection<Evrolor.WPF.Controls.ButtonLanguageEdit>(this)) {
                    item.Visibility = value;
                }
                btnDialogZeitProfileWaehlenListBezeichnung.Visibility = value;
                btnDialogZeitProfileWaehlenListKurzbezeichnung.Visibility = value;
                btnDialogZeitProfileWaehlenListAktiv.Visibility = value;
                btnDialogZeitProfileWaehlenListDauer.Visibility = value;

            }
        }

        public WndZeitProfileWaehlen() {
            this.InitializeComponent();
        }
        #region fensterloader

        /// <summary>
        /// In the designer nothing runs. Otherwise the order matters: mainWindow must be set before
        /// IsLanguageEditMode and ZeitprofileSuchen, which both read it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            if (DesignerProperties.GetIsInDesignMode(this)) { return; }

            mainWindow = Application.Current.MainWindow as MainWindow;
            IsLanguageEditMode = mainWindow.IsLanguageEditMode;
            ZeitprofileSuchen();
            SetInitialSortingZeitprofile("Bezeichnung", System.ComponentModel.ListSortDirection.Ascending);

            //focus suchfeld
            TxtSuchtext.Focus();

            // stellt die Position und größe des Fensters auf kleinen Monitor bei Bedarf ein
            Core.WpfScreen.SettingToSmallScreen(this);

        }
        #endregion
        #region methoden

        /// <summary>
        /// sucht Zeitprofile anhand der Suchkriterien und zeigt das ergebnis an
        /// </summary>
        public void ZeitprofileSuchen() {
            // If the main window is not connected or nobody is logged in, the list keeps its
            // previous items.
            if (DesignerProperties.GetIsInDesignMode(this)) { return; }
            if (!mainWindow.connected) return;
            if (!mainWindow.IsLoggedIn()) return;

            Evrolor.Common.Core.ZeitprofilSuchkriterien suchkriterien = GetSuchkriterien();
            //Zeitprofile suchen
            listZeizProfile = Facade.Instance.ErmittleZeitprofile(suchkriterien, false);
            lstZeitprofile.ItemsSource = listZeizProfile;
        }

        /// <summary>
        /// An empty or non-numeric duration field makes int.Parse throw; the empty catch then
        /// leaves VonDauer or BisDauer as the new criteria object has it. For example, "abc" in
        /// TxtDauerVon filters only on BisDauer.
        /// </summary>
        private ZeitprofilSuchkriterien GetSuchkriterien() {
            var suchkriterien = new ZeitprofilSuchkriterien();
            suchkriterien.Text = this.TxtSuchtext.Text;
            suchkriterien.NurInBezeichnung = this.ChkNurInBezeichnung.IsChecked.HasValue ? this.ChkNurInBezeichnung.IsChecked.Value : false;
            try {
                suchkriterien.VonDauer = int.Parse(this.TxtDauerVon.Text);
            } catch (Exception ex) { }
            try {
                suchkriterien.BisDauer = int.Parse(this.TxtDauerBis.Text);
            } catch (Exception ex) { }
            

            // status combobox

            int selectedIndex = int.Parse((string)((ComboBoxItem)CmbAktiv.SelectedItem).Tag);
            // The selected combo item's Tag decides the status: Tag "1" gives Aktiv, "2" gives
            // Inaktiv, and any other number gives None.
            suchkriterien.Status = ZeitprofilStatus.None;
            if (selectedIndex == 1) {
                suchkriterien.Status = ZeitprofilStatus.Aktiv;
            } else if (selectedIndex == 2) {
                suchkriterien.Status = ZeitprofilStatus.Inaktiv;
            }

            return suchkriterien;
        }
        /// <summary>
        /// Clears existing sort descriptions first so the given column becomes the only sort key.
        /// </summary>
        private void SetInitialSortingZeitprofile(string spalte, System.ComponentModel.ListSortDirection richtung) {
            this.lstZeitprofile.Items.SortDescriptions.Clear();
            this.lstZeitprofile.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription(spalte, richtung));

        }


        #endregion
        #region eventhandler

        private void btnUebernehmen_Click(object sender, RoutedEventArgs e) {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Opens the language editor for the resource key stored in the clicked button's Tag, but
        /// only while UserSettings.onloneEditLanguagWnd is 0. Otherwise it shows a message instead,
        /// and any exception is logged.
        /// </summary>
        private void mybtnBezeichnung_myClick(object sender, RoutedEventArgs e) {
            try {
                if (UserSettings.onloneEditLanguagWnd == 0) {
                    BearbeitenSprache dlg = new BearbeitenSprache((string)(sender as Evrolor.WPF.Controls.ButtonLanguageEdit).Tag);
                    dlg.ShowDialog();
                }
                else {
                    System.Windows.MessageBox.Show(Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnen"), Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnenTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }

            }
            catch (Exception ex) { EvroLor.Utils.Data.BL.AppLogManager.Error(ex); }

        }

        /// <summary>
        /// The header's Tag is the property name to sort by. The previous column's arrow is removed
        /// before the new one is added. Clicking the same column while it is ascending switches it
        /// to descending; any other click sorts ascending. For example, clicking Dauer three times
        /// gives ascending, descending, ascending.
        /// </summary>
        private void ZeitprofileListHeader_Click(object sender, RoutedEventArgs e) {
            try {
                System.Windows.Controls.GridViewColumnHeader column = (sender as System.Windows.Controls.GridViewColumnHeader);
                string sortBy = column.Tag.ToString();
                if (listViewSortCol != null) {
                    AdornerLayer.GetAdornerLayer(listViewSortCol).Remove(listViewSortAdorner);
                    this.lstZeitprofile.Items.SortDescriptions.Clear();
                }
                System.ComponentModel.ListSortDirection newDir = System.ComponentModel.ListSortDirection.Ascending;
                if ((listViewSortCol == column) && (listViewSortAdorner.Direction == newDir))
                    newDir = System.ComponentModel.ListSortDirection.Descending;

                listViewSortCol = column;
                listViewSortAdorner = new SortAdorner(listViewSortCol, newDir);
                AdornerLayer.GetAdornerLayer(listViewSortCol).Add(listViewSortAdorner);
                this.lstZeitprofile.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription(sortBy, newDir));
            }
            catch (Exception ex) { EvroLor.Utils.Data.BL.AppLogManager.Error(ex); }
        }

        /// <summary>
        /// Clears the duration and text filters, checks "only in Bezeichnung", selects the combo
        /// item at index 2 and then searches again at once.
        /// </summary>
        private void btnGruppeSuchenReset_Click(object sender, RoutedEventArgs e) {
            this.TxtDauerVon.Text = string.Empty;
            this.TxtDauerBis.Text = string.Empty;
            this.TxtSuchtext.Text = string.Empty;
            this.ChkNurInBezeichnung.IsChecked = true;
            this.CmbAktiv.SelectedIndex = 2;
            this.ZeitprofileSuchen();
        }

        private void btnGruppeSuchen_Click(object sender, RoutedEventArgs e) {
            this.ZeitprofileSuchen();
        }

        /// <summary>
        /// Übernehmen can only be clicked while a list row is selected.
        /// </summary>
        private void lstZeitprofile_SelectionChanged(object sender, SelectionChangedEventArgs e) {

            if (this.lstZeitprofile.SelectedItem != null) {
                this.btnUebernehmen.IsEnabled = true;
            } else {
                this.btnUebernehmen.IsEnabled = false;
            }
        }

        /// <summary>
        /// Ends the dialog the same way as btnUebernehmen_Click.
        /// </summary>
        private void lstZeitprofile_DoubleClick(object sender, MouseButtonEventArgs e) {
            DialogResult = true;
            Close();
        }

        #endregion
    }
}
