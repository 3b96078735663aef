/*
 * Shows report types in two lists and the reports the logged-in user has already created, and
 * opens an options dialog for the chosen type. The constructor only stores the context.
 * Window_Loaded uses that context to decide which lists are bound and filled from Facade, which
 * tabs are shown, and whether IsSyncTemplate is set. IsSyncTemplate is then passed to every
 * BerichtOptionen dialog. The created-reports tab reloads its metadata when it becomes visible, or
 * on a selection change while MainWindow.isBerichListeChanged is set, and clears that flag after
 * each reload. Double-clicking a created report writes its bytes to a file and starts it; the
 * delete button removes it from the list and through Facade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using EvroLor.Utils;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using System.Collections.ObjectModel;
using EvroLor.Utils.Data.BL;
using EvroLor.UserManagement;
using QuavaTor.Businnes;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndBerichte.xaml
    /// </summary>
    public partial class WndBerichte : Window
    {
        /// <summary>
        /// Taken from Application.Current.MainWindow and null if that window is not a MainWindow;
        /// the tab handlers read and clear its isBerichListeChanged flag through this field.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Set once in the constructor and read only in Window_Loaded.
        /// </summary>
        private BerichtContext context;
        /// <summary>
        /// The sort column and its adorner are set together on the first header click and stay null
        /// until then; they are kept so the previous arrow can be removed.
        /// </summary>
        private GridViewColumnHeader listViewSortCol = null;
        private SortAdorner listViewSortAdorner = null;
        /// <summary>
        /// Stays false in the Mein context and is set to true by both planning contexts in
        /// Window_Loaded.
        /// </summary>
        private bool IsSyncTemplate { get; set; }

        /// <summary>
        /// Observable, so the bound ListViews see Clear and Add without their ItemsSource being
        /// reset.
        /// </summary>
        private ObservableCollection<Evrolor.Common.Core.BerichtRow> Berichte = new ObservableCollection<Evrolor.Common.Core.BerichtRow>();
        private ObservableCollection<Evrolor.Common.Core.BerichtRow> BerichteZE = new ObservableCollection<Evrolor.Common.Core.BerichtRow>();
        /// <summary>
        /// A plain List, so the created-reports list only shows a change after its ItemsSource is
        /// set to null and back.
        /// </summary>
        List<LargeData> myBericteList = new List<LargeData>();

        public WndBerichte(BerichtContext context)
        {
            InitializeComponent();

            mainWindow = Application.Current.MainWindow as MainWindow;
            this.context = context;
        }

        #region Private Methoden

        /// <summary>
        /// Refills Berichte from Facade and sets the count label: exactly one uses the singular
        /// resource, any other count, zero included, is formatted into the plural resource.
        /// </summary>
        private void BerichteSuchen_UM()
        {
            this.Berichte.Clear();
            var be = Facade.Instance.GetBerichte_UM();

            foreach (var b in be)
            {
                this.Berichte.Add(b);
            }

            if (this.Berichte.Count() == 1)
            {
                lblGefunden.Text = SuiteI18N.Res("DialogBerichtGefunden1");
            }
            else
            {
                lblGefunden.Text = string.Format(SuiteI18N.Res("DialogBerichtGefunden"), Berichte.Count());
            }
        }

        /// <summary>
        /// Counterpart of BerichteSuchen_UM for the ZE list; isEnabled is passed straight to
        /// Facade, and Window_Loaded always passes true.
        /// </summary>
        private void BerichteSuchen_ZE(bool isEnabled)
        {
            this.BerichteZE.Clear();
            var be = Facade.Instance.GetBerichte_ZE(isEnabled);

            foreach (var b in be)
            {
                this.BerichteZE.Add(b);
            }

            if (this.BerichteZE.Count() == 1)
            {
                lblGefundenZE.Text = SuiteI18N.Res("DialogBerichtGefunden1");
            }
            else
            {
                lblGefundenZE.Text = string.Format(SuiteI18N.Res("DialogBerichtGefunden"), BerichteZE.Count());
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Keeps btnBericht enabled only while a row is selected, so its click handler normally
        /// sees a selection.
        /// </summary>
        private void lstvBerichte_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (lstvBerichte != null && lstvBerichte.SelectedItem != null)
                {
                    btnBericht.IsEnabled = true;
                }
                else
                {
                    btnBericht.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void lstvBerichteZE_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (lstvZEBerichte != null && lstvZEBerichte.SelectedItem != null)
                {
                    btnBerichtZE.IsEnabled = true;
                }
                else
                {
                    btnBerichtZE.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Returns early in the designer because Facade is not available there; a context without a
        /// case below leaves both lists unbound.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }

                QuavaTor.Core.WpfScreen.SettingToSmallScreen(this);

                switch (context)
                {
                    // Mein fills both lists and shows the created-reports tab; IsSyncTemplate
                    // keeps its default false.
                    case BerichtContext.Mein:

                        lstvBerichte.ItemsSource = Berichte;
                        lstvZEBerichte.ItemsSource = BerichteZE;
                        this.BerichteSuchen_UM();
                        this.BerichteSuchen_ZE(true);
                        TabMyCreatedReports.Visibility = Visibility.Visible;
                        break;
                    // The planning contexts fill one list each, hide the other tabs and select the
                    // remaining tab, so only one report kind can be picked.
                    case BerichtContext.Planung_UM:

                        lstvBerichte.ItemsSource = Berichte;
                        IsSyncTemplate = true;
                        BerichteSuchen_UM();
                        TabCreateZEReport.Visibility = Visibility.Collapsed;
                        TabMyCreatedReports.Visibility = Visibility.Collapsed;
                        TabCreateReport.IsSelected = true;
                        break;
                    case BerichtContext.Planung_ZE:

                        lstvZEBerichte.ItemsSource = BerichteZE;
                        IsSyncTemplate = true;
                        BerichteSuchen_ZE(true);
                        TabCreateReport.Visibility = Visibility.Collapsed;
                        TabMyCreatedReports.Visibility = Visibility.Collapsed;
                        TabCreateZEReport.IsSelected = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnBericht_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lstvBerichte.SelectedItem != null)
                {
                    Evrolor.Common.Core.BerichtRow bericht = (Evrolor.Common.Core.BerichtRow)lstvBerichte.SelectedItem;
                    Berichtsoptionen(bericht.Id);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// The row Id is cast directly to BerichtTyp, so report Ids must match that enum's values;
        /// ShowDialog blocks until the options dialog closes, and Owner keeps it tied to this
        /// window.
        /// </summary>
        private void Berichtsoptionen(int bericht)
        {
            BerichtOptionen dialog = new BerichtOptionen((Evrolor.Common.Core.BerichtTyp)bericht, IsSyncTemplate);
            dialog.Owner = this;
            dialog.ShowDialog();
        }

        private void Pdf_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Vorschau_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Designer_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Excel_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The sender is taken as the ListViewItem that was double-clicked; if it is not one, item
        /// is null and the resulting exception is caught and logged. This path does not check
        /// btnBericht's state.
        /// </summary>
        private void lstvBerichte_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ListViewItem item = sender as ListViewItem;

                Evrolor.Common.Core.BerichtRow bericht = (Evrolor.Common.Core.BerichtRow)item.Content;

                Berichtsoptionen(bericht.Id);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Sorts lstvBerichte by the property named in the header's Tag. Example: the first click
        /// on a column sorts ascending, a second click on it gives descending, a third gives
        /// ascending again, and clicking another column always starts ascending.
        /// </summary>
        private void LstvBerichteHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GridViewColumnHeader column = sender as GridViewColumnHeader;
                string sortBy = column.Tag.ToString();
                if (listViewSortCol != null)
                {
                    // The old arrow and sort are removed before new ones are added, so only one
                    // column is ever marked and sorted.
                    AdornerLayer.GetAdornerLayer(listViewSortCol).Remove(listViewSortAdorner);
                    lstvBerichte.Items.SortDescriptions.Clear();
                }

                ListSortDirection newDir = ListSortDirection.Ascending;
                // When the same column is clicked again the adorner is non-null, because it was
                // set together with listViewSortCol.
                if (listViewSortCol == column && listViewSortAdorner.Direction == newDir)
                    newDir = ListSortDirection.Descending;

                listViewSortCol = column;
                listViewSortAdorner = new SortAdorner(listViewSortCol, newDir);
                AdornerLayer.GetAdornerLayer(listViewSortCol).Add(listViewSortAdorner);
                lstvBerichte.Items.SortDescriptions.Add(new SortDescription(sortBy, newDir));
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Reloads only when the tab becomes visible; a change to hidden is ignored. ItemsSource is
        /// cleared first so the newly returned list is rebound.
        /// </summary>
        private void TabBerichte_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) 
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }

                if ((bool)e.NewValue == true) 
                {
                    lstvMyReports.ItemsSource = null;
                    myBericteList = Facade.Instance.GetLargeDataMetaDaten(Facade.Instance.GetLoggedUser().ID, BericteContextTyp.UmB);
                    lstvMyReports.ItemsSource = myBericteList;
                    mainWindow.isBerichListeChanged = false;
                } 
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// SelectionChanged bubbles up from the ListViews inside the tabs as well, so the reload is
        /// guarded by both the tab being selected and the flag being set.
        /// </summary>
        private void TabBerichte_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            if (this.TabMyCreatedReports.IsSelected && mainWindow.isBerichListeChanged)
            {
                lstvMyReports.ItemsSource = null;
                myBericteList = Facade.Instance.GetLargeDataMetaDaten(Facade.Instance.GetLoggedUser().ID, BericteContextTyp.UmB);
                lstvMyReports.ItemsSource = myBericteList;
                mainWindow.isBerichListeChanged = false;
            }
        }

        /// <summary>
        /// Path.GetFileName keeps only the name part, so the file is written relative to the
        /// current working directory and overwrites any file of that name there. An empty name
        /// returns before anything is written.
        /// </summary>
        private void lstvMyReports_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (lstvMyReports.SelectedItem == null)
                {
                    return;
                }
                LargeData selected = (LargeData)lstvMyReports.SelectedItem;
                var LargeDataVorschauDaten = Facade.Instance.GetLargeData(selected.dataId);
                string dateiName = Path.GetFileName(selected.name);
                if (string.IsNullOrWhiteSpace(dateiName))
                {
                    return;
                }
                File.WriteAllBytes(dateiName, LargeDataVorschauDaten);
                Process.Start(dateiName);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// The button's Tag must hold a boxed ulong or the cast throws. Single throws when no entry
        /// or several entries match, and the catch then logs it, so nothing is deleted. The local
        /// list is updated and rebound before Facade deletes the stored data.
        /// </summary>
        private void BtnBerichtDelete(object sender, RoutedEventArgs e)
        {
            try
            {
                // Klick in der lstvMyReports
                Button btn = (Button)sender;
                ulong dataId = (ulong)btn.Tag;
                LargeData ld = myBericteList.Single(b => b.dataId == dataId);
                if (ld != null)
                {
                    myBericteList.Remove(ld);
                    lstvMyReports.ItemsSource = null;
                    lstvMyReports.ItemsSource = myBericteList;
                    Facade.Instance.DeleteLargeData(dataId);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        #endregion

        private void lstvMyReports_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Same as btnBericht_Click but for the ZE list; the same IsSyncTemplate is passed.
        /// </summary>
        private void btnBerichtZE_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lstvZEBerichte.SelectedItem != null)
                {
                    Evrolor.Common.Core.BerichtRow bericht = (Evrolor.Common.Core.BerichtRow)lstvZEBerichte.SelectedItem;
                    Berichtsoptionen(bericht.Id);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
    }
}
