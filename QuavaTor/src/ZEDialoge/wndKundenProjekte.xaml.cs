/*
 * Window for maintaining which projects belong to which customer. On load it fills the customer
 * list from the business facade. Selecting a customer fills the assigned and unassigned project
 * lists. Every assign or unassign action, by button or double-click, calls the facade and then
 * reloads both lists for that customer. Each of the three lists sorts by its clicked column header
 * on its own, tracking its own header and arrow adorner. The size is restored from user settings
 * at construction and written back on unload only after a resize; errors are logged, not shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using EvroLor.Utils.Data.BL;

using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Logic;
using QuavaTor.Businnes;
using Evrolor.Common;

namespace QuavaTor.ZEDialoge
{
    /// <summary>
    /// Interaktionslogik für wndKundenProjekte.xaml
    /// </summary>
    public partial class wndKundenProjekte : Window
    {
        private MainWindow mainWindow1;
        /// <summary>
        /// Set by Window_SizeChanged and checked by Window_Unloaded, so the size is persisted only
        /// after at least one SizeChanged event.
        /// </summary>
        private bool isSizeScanged;

        /// <summary>
        /// Per-list sort state: the header last clicked and the arrow adorner drawn on it. Both are
        /// null until the first header click and are always replaced together, so a non-null header
        /// implies a non-null adorner.
        /// </summary>
        private GridViewColumnHeader listViewSortCol_Kunden = null;
        private SortAdorner listViewSortAdorner_Kunden = null;

        /// <summary>
        /// Same sort state for the assigned-projects list.
        /// </summary>
        private GridViewColumnHeader listViewSortCol_Zugeordnete = null;
        private SortAdorner listViewSortAdorner_Zugeordnete = null;

        /// <summary>
        /// Same sort state for the unassigned-projects list.
        /// </summary>
        private GridViewColumnHeader listViewSortCol_NichtZugeordnete = null;
        private SortAdorner listViewSortAdorner_NichtZugeordnete = null;

        #region Construction

        /// <summary>
        /// Konstruktor
        /// </summary>
        public wndKundenProjekte()
        {
            this.InitializeComponent();

            this.mainWindow1 = System.Windows.Application.Current.MainWindow as MainWindow;
            // Runs before the window is shown, so the restored size and centered position apply
            // from the first display.
            SetWindowDimensions();
            this.Title = this.Title;
        }
        #endregion

        #region Event Handler

        /// <summary>
        /// Formular geladen
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Customers load on Loaded rather than in the constructor; both project lists stay
            // empty until a customer is selected.
            KundenlisteAktualisieren();
        }

        /// <summary>
        /// Setzt die Fensterdimensionen nach Festplatten- Einstellungen
        /// </summary>
        private void SetWindowDimensions()
        {
            double height = 0;

            // If the stored value is missing or not parseable, TryParse fails and the size from
            // the XAML stays in effect.
            if (double.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.KundenWindowHeight), out height))
            {
                this.Height = height;
            }

            double width = 0;

            if (double.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.KundenWindowWidth), out width))
            {
                this.Width = width;
            }

            // Centers the window in the work area (screen minus taskbar); e.g. a 1040-high work
            // area and a 600-high window give Top = (1040 - 600) / 2 = 220. A window larger than
            // the work area gets a negative offset.
            var workingHeight = System.Windows.SystemParameters.WorkArea.Height;
            var workingWidth = System.Windows.SystemParameters.WorkArea.Width;
            this.Top = (workingHeight - this.Height) / 2;
            this.Left = (workingWidth - this.Width) / 2;
        }

        /// <summary>
        /// Schreibt die Fensterdimensionen in Festplatten-Einstellungen
        /// </summary>
        private void SaveWindowDimensions()
        {
            // ActualHeight and ActualWidth are the rendered sizes; ToString here and
            // double.TryParse in SetWindowDimensions both use the current culture, so the values
            // round-trip as long as the culture stays the same.
            Facade.Instance.SetUserSettings(UserSettingsEnum.KundenWindowHeight.ToString(), this.ActualHeight.ToString());
            Facade.Instance.SetUserSettings(UserSettingsEnum.KundenWindowWidth.ToString(), this.ActualWidth.ToString());
        }

        /// <summary>
        /// Aktualisiert die Liste Kunden
        /// </summary>
        private void KundenlisteAktualisieren()
        {
            try
            {
                // If the facade returns something other than a List<Kunde>, the cast throws and is
                // logged, leaving the previous ItemsSource in place.
                List<Kunde> liste = (List<Kunde>)SingletonBusinessFacade.Instance.ErmittleKunden(true);
                this.ListKunden.ItemsSource = liste;
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a failed load leaves the list unchanged without any
                // message to the user.
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Aktualisiert die Liste ZugewieseneProjekte
        /// </summary>
        private void ZugewieseneProjekteAktualisieren(Kunde kunde)
        {
            try
            {
                // Called on customer change and again after every assign or unassign, so the list
                // always reflects a fresh facade query.
                List<Projekt> liste = (List<Projekt>)SingletonBusinessFacade.Instance.ErmittleZugeordneteProjekte(kunde);
                this.ListZugeordneteProjekte.ItemsSource = liste;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Aktualisiert die Liste NichtZugewieseneProjekte
        /// </summary>
        private void NichtZugewieseneProjekteAktualisieren(Kunde kunde)
        {
            try
            {
                List<Projekt> liste = (List<Projekt>)SingletonBusinessFacade.Instance.ErmittleNichtZugeordneteProjekte(kunde);
                this.ListNichtZugeordneteProjekte.ItemsSource = liste;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Gibt den aktuell selektierten Kunden zurück
        /// </summary>
        /// <returns></returns>
        private Kunde GetSelektierteKunde()
        {
            Kunde kunde = null;

            // With several customers selected, the first entry of SelectedItems is used; no
            // selection yields null.
            if (this.ListKunden.SelectedItems.Count > 0)
            {
                kunde = (Kunde)this.ListKunden.SelectedItems[0];
            }

            return kunde;
        }

        /// <summary>
        /// Wechsel des Kunden
        /// </summary>
        private void ListKunden_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Kunde kunde = GetSelektierteKunde();

            // A cleared selection leaves both project lists showing the previously selected
            // customer's projects.
            if (kunde != null)
            {
                ZugewieseneProjekteAktualisieren(kunde);
                NichtZugewieseneProjekteAktualisieren(kunde);
            }
        }

        /// <summary>
        /// Weist den aktuell links selektierten allen aktuell rechts selektierten Projekten dem selektierten Kunden zu
        /// </summary>
        private void btnZuordnen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Kunde kunde = GetSelektierteKunde();

                if (kunde != null && this.ListNichtZugeordneteProjekte.SelectedItems.Count > 0)
                {
                    // Only the first selected project is assigned, even if several are selected.
                    Projekt projekt = (Projekt)this.ListNichtZugeordneteProjekte.SelectedItems[0];
                    List<Projekt> projs = new List<Projekt>();
                    projs.Add(projekt);

                    // Both lists are reloaded after the facade call so the project shows up in the
                    // assigned list and leaves the unassigned one.
                    SingletonBusinessFacade.Instance.ProjekteKundenZuordnen(kunde, projs);
                    ZugewieseneProjekteAktualisieren(kunde);
                    NichtZugewieseneProjekteAktualisieren(kunde);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Weist den aktuell links selektierten allen aktuell rechts vorhandenen Projekten dem selektierten Kunden zu
        /// </summary>
        private void btnAlleZuordnen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Kunde kunde = GetSelektierteKunde();

                // An empty unassigned list skips the facade call entirely.
                if (kunde != null && this.ListNichtZugeordneteProjekte.Items.Count > 0)
                {
                    List<Projekt> projs = new List<Projekt>();

                    // Items are copied into a new List<Projekt> for the facade; Items enumerates
                    // the list's current view, so the displayed sort order carries into the copy.
                    foreach (Projekt proj in this.ListNichtZugeordneteProjekte.Items)
                    {
                        projs.Add(proj);
                    }

                    SingletonBusinessFacade.Instance.ProjekteKundenZuordnen(kunde, projs);
                    ZugewieseneProjekteAktualisieren(kunde);
                    NichtZugewieseneProjekteAktualisieren(kunde);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Hebt die aktuell links selektierte Zuordnung zu den aktuell rechts selektierten Projekten dem selektierten Kunden auf
        /// </summary>
        private void btnZuordnungEntf_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Kunde kunde = GetSelektierteKunde();

                if (kunde != null && this.ListZugeordneteProjekte.SelectedItems.Count > 0)
                {
                    List<Projekt> projs = new List<Projekt>();

                    // As with assigning, only the first selected assigned project is removed.
                    Projekt projekt = (Projekt)this.ListZugeordneteProjekte.SelectedItems[0];
                    projs.Add(projekt);

                    SingletonBusinessFacade.Instance.ProjektKundenNichtZuordnen(kunde, projs);
                    ZugewieseneProjekteAktualisieren(kunde);
                    NichtZugewieseneProjekteAktualisieren(kunde);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Hebt die aktuell links selektierte Zuordnung zu allen aktuell rechts vorhandenen Projekten dem selektierten Kunden auf
        /// </summary>
        private void btnAlleZuordnungEntf_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Kunde kunde = GetSelektierteKunde();

                // No facade call is made when the customer has no assigned projects.
                if (kunde != null && this.ListZugeordneteProjekte.Items.Count > 0)
                {
                    List<Projekt> projs = new List<Projekt>();

                    // Copies every project currently shown as assigned, then removes all of them
                    // from the customer in one facade call.
                    foreach (Projekt proj in this.ListZugeordneteProjekte.Items)
                    {
                        projs.Add(proj);
                    }

                    SingletonBusinessFacade.Instance.ProjektKundenNichtZuordnen(kunde, projs);
                    ZugewieseneProjekteAktualisieren(kunde);
                    NichtZugewieseneProjekteAktualisieren(kunde);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Schließt das Dialogfenster
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing leads to the Unloaded handler, where a changed size is saved.
            this.Close();
        }

        /// <summary>
        /// Kunden Header Click
        /// </summary>
        private void ListKundenHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clicked header's Tag must hold the property name to sort by; a missing Tag
                // or a sender that is not a header throws and is only logged.
                GridViewColumnHeader column = (sender as GridViewColumnHeader);
                string sortBy = column.Tag.ToString();

                // The old arrow and sort key are removed first, so only one column is sorted and
                // only one arrow is shown at a time.
                if (listViewSortCol_Kunden != null)
                {
                    AdornerLayer.GetAdornerLayer(listViewSortCol_Kunden).Remove(listViewSortAdorner_Kunden);
                    this.ListKunden.Items.SortDescriptions.Clear();
                }

                ListSortDirection newDir = ListSortDirection.Ascending;

                // Toggle rule: the first click on a column sorts ascending, a second click on the
                // same column descending, a third ascending again; clicking another column always
                // restarts ascending.
                if (listViewSortCol_Kunden == column && listViewSortAdorner_Kunden.Direction == newDir)
                {
                    newDir = ListSortDirection.Descending;
                }

                listViewSortCol_Kunden = column;
                listViewSortAdorner_Kunden = new SortAdorner(listViewSortCol_Kunden, newDir);
                AdornerLayer.GetAdornerLayer(listViewSortCol_Kunden).Add(listViewSortAdorner_Kunden);

                // The SortDescription sorts the list's view in place without querying the facade
                // again.
                this.ListKunden.Items.SortDescriptions.Add(new SortDescription(sortBy, newDir));
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// ZugeordneteProjekte Header Click
        /// </summary>
        private void ListZugeordneteProjekteHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same toggle logic as ListKundenHeader_Click, applied to the assigned-projects
                // list and its own sort fields.
                GridViewColumnHeader column = (sender as GridViewColumnHeader);
                string sortBy = column.Tag.ToString();

                if (listViewSortCol_Zugeordnete != null)
                {
                    AdornerLayer.GetAdornerLayer(listViewSortCol_Zugeordnete).Remove(listViewSortAdorner_Zugeordnete);
                    this.ListZugeordneteProjekte.Items.SortDescriptions.Clear();
                }

                ListSortDirection newDir = ListSortDirection.Ascending;

                if (listViewSortCol_Zugeordnete == column && listViewSortAdorner_Zugeordnete.Direction == newDir)
                {
                    newDir = ListSortDirection.Descending;
                }

                listViewSortCol_Zugeordnete = column;
                listViewSortAdorner_Zugeordnete = new SortAdorner(listViewSortCol_Zugeordnete, newDir);
                AdornerLayer.GetAdornerLayer(listViewSortCol_Zugeordnete).Add(listViewSortAdorner_Zugeordnete);

                this.ListZugeordneteProjekte.Items.SortDescriptions.Add(new SortDescription(sortBy, newDir));
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// NichtZugeordneteProjekte Header Click
        /// </summary>
        private void ListNichtZugeordneteProjekteHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same toggle logic as ListKundenHeader_Click, applied to the unassigned-projects
                // list and its own sort fields.
                GridViewColumnHeader column = (sender as GridViewColumnHeader);
                string sortBy = column.Tag.ToString();

                if (listViewSortCol_NichtZugeordnete != null)
                {
                    AdornerLayer.GetAdornerLayer(listViewSortCol_NichtZugeordnete).Remove(listViewSortAdorner_NichtZugeordnete);
                    this.ListNichtZugeordneteProjekte.Items.SortDescriptions.Clear();
                }

                ListSortDirection newDir = ListSortDirection.Ascending;

                if (listViewSortCol_NichtZugeordnete == column && listViewSortAdorner_NichtZugeordnete.Direction == newDir)
                {
                    newDir = ListSortDirection.Descending;
                }

                listViewSortCol_NichtZugeordnete = column;
                listViewSortAdorner_NichtZugeordnete = new SortAdorner(listViewSortCol_NichtZugeordnete, newDir);
                AdornerLayer.GetAdornerLayer(listViewSortCol_NichtZugeordnete).Add(listViewSortAdorner_NichtZugeordnete);

                this.ListNichtZugeordneteProjekte.Items.SortDescriptions.Add(new SortDescription(sortBy, newDir));
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Double-Click in der "Zugeordnete" Liste
        /// </summary>
        private void ListZugeordneteProjekte_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Does the same as btnZuordnungEntf_Click: removes the first selected assigned
                // project and reloads both lists.
                Kunde kunde = GetSelektierteKunde();

                if (kunde != null && this.ListZugeordneteProjekte.SelectedItems.Count > 0)
                {
                    List<Projekt> projs = new List<Projekt>();

                    Projekt projekt = (Projekt)this.ListZugeordneteProjekte.SelectedItems[0];
                    projs.Add(projekt);

                    SingletonBusinessFacade.Instance.ProjektKundenNichtZuordnen(kunde, projs);
                    ZugewieseneProjekteAktualisieren(kunde);
                    NichtZugewieseneProjekteAktualisieren(kunde);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Double-Click in der "Nicht zugeordnete" Liste
        /// </summary>
        private void ListNichtZugeordneteProjekte_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Does the same as btnZuordnen_Click: assigns the first selected unassigned
                // project and reloads both lists.
                Kunde kunde = GetSelektierteKunde();

                if (kunde != null && this.ListNichtZugeordneteProjekte.SelectedItems.Count > 0)
                {
                    Projekt projekt = (Projekt)this.ListNichtZugeordneteProjekte.SelectedItems[0];
                    List<Projekt> projs = new List<Projekt>();
                    projs.Add(projekt);

                    SingletonBusinessFacade.Instance.ProjekteKundenZuordnen(kunde, projs);
                    ZugewieseneProjekteAktualisieren(kunde);
                    NichtZugewieseneProjekteAktualisieren(kunde);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Only a flag is set here, so dragging the border does not write settings on every
                // size step.
                this.isSizeScanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saves only when a resize was seen; otherwise the stored size stays as it was.
                if (this.isSizeScanged)
                {
                    this.SaveWindowDimensions();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        #endregion
    }
}
