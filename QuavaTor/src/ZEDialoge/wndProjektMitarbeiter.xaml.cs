/*
 * A window for assigning employees to projects. It shows the project list, the employees assigned
 * to the selected project, and the employees not yet assigned to it. When a project is selected,
 * both employee lists are loaded from the business facade. Every assign or unassign action,
 * whether from a button or a double-click, sends a list of employees to the facade and then
 * reloads both lists. Each list has clickable column headers that sort it and show a sort arrow.
 * The window size is restored from the user settings on opening and saved on unload if the window
 * was resized.
 */
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Logic;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;


namespace QuavaTor.ZEDialoge
{
    /// <summary>
    /// Interaktionslogik für wndProjektMitarbeiter.xaml
    /// </summary>
    public partial class wndProjektMitarbeiter : Window
    {
        /// <summary>
        /// Set from the application's main window; the result is null if that window is not a
        /// MainWindow.
        /// </summary>
        private MainWindow mainWindow1;
        /// <summary>
        /// Set by Window_SizeChanged and read by Window_Unloaded to decide whether the current size
        /// is written back to the user settings.
        /// </summary>
        private bool isSizeScanged;
        /// <summary>
        /// For each list, the header last clicked and the arrow adorner drawn on it. A header click
        /// uses both to remove the old arrow and to decide whether to reverse the direction.
        /// </summary>
        private GridViewColumnHeader listViewSortCol_ListProjekteHeader = null;
        private Evrolor.Common.SortAdorner listViewSortAdorner_ListProjekteHeader = null;
        private GridViewColumnHeader listViewSortCol_ListProjektmitarbeiter = null;
        private Evrolor.Common.SortAdorner listViewSortAdorner_ListProjektmitarbeiter = null;
        /// <summary>
        /// The employee lists also keep the sort property and direction in fields, so their sort
        /// can be rebuilt from these values by their Sorting methods.
        /// </summary>
        private string sortBy_ListProjektmitarbeiter;
        private ListSortDirection sortDir_ListProjektmitarbeiter;
        private GridViewColumnHeader listViewSortCol_ListMitarbeiter = null;
        private Evrolor.Common.SortAdorner listViewSortAdorner_ListMitarbeiter = null;
        private string sortBy_ListMitarbeiter;
        private ListSortDirection sortDir_ListMitarbeiter;

        /// <summary>
        /// Restores and centres the window before it is shown; the lists are filled later, in
        /// Window_Loaded.
        /// </summary>
        public wndProjektMitarbeiter()
        {
            InitializeComponent();
            this.mainWindow1 = System.Windows.Application.Current.MainWindow as MainWindow;
            SetWindowDimensions();
            this.Title = base.Title;
        }

        #region Events 

        /// <summary>
        /// Only the projects are loaded here. Both employee lists stay empty until a project is
        /// selected.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.ProjektlisteAktualisieren();
        }

        /// <summary>
        /// The saved setting under the WIDTH key goes into Height, and the one under the HEIGHT key
        /// goes into Width. SaveWindowDimensions writes the same pairing, so the stored values
        /// round-trip. If a value is missing or cannot be parsed, the size from the XAML is kept.
        /// </summary>
        private void SetWindowDimensions()
        {
            var height = 0.0;
            if (double.TryParse(Facade.Instance.GetUserSettings(Evrolor.Common.UserSettingsEnum.WIDTH_ProjektMitarbeiterWindow), out height))
            {
                this.Height = height;
            }
            var width = 0.0;
            if (double.TryParse(Facade.Instance.GetUserSettings(Evrolor.Common.UserSettingsEnum.HEIGHT_ProjektMitarbeiterWindow), out width))
            {
                this.Width = width;
            }

            // Centres the window in the work area, which excludes the taskbar. For example, a work
            // area 1080 high and a window 600 high give Top = (1080 - 600) / 2 = 240. A stored
            // size larger than the work area gives a negative offset.
            var screenHeight = SystemParameters.WorkArea.Height;
            var screenWidth = SystemParameters.WorkArea.Width;

            this.Top = (screenHeight - this.Height) / 2;
            this.Left = (screenWidth - this.Width) / 2;
        }

        /// <summary>
        /// The keys are passed as the enum names in text form. Values are formatted with the
        /// current culture, which matches the double.TryParse used when reading them back.
        /// </summary>
        private void SaveWindowDimensions()
        {
            Facade.Instance.SetUserSettings((Evrolor.Common.UserSettingsEnum.WIDTH_ProjektMitarbeiterWindow).ToString(), this.ActualHeight.ToString());
            Facade.Instance.SetUserSettings((Evrolor.Common.UserSettingsEnum.HEIGHT_ProjektMitarbeiterWindow).ToString(), this.ActualWidth.ToString());
        }

        /// <summary>
        /// Fills ListMitarbeiter with every employee, not only the unassigned ones, replacing
        /// whatever it showed. If the facade call fails, the error is logged and the list is left
        /// unchanged.
        /// </summary>
        private void MitarbeiterlisteAktualisieren()
        {
            try
            {
                List<Mitarbeiter> mitarbeiters = SingletonBusinessFacade.Instance.ErmittleMitarbeiter();
                ListMitarbeiter.ItemsSource = mitarbeiters;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Replaces the project list's source with a fresh list from the facade. Any failure is
        /// logged, and the old content stays.
        /// </summary>
        private void ProjektlisteAktualisieren()
        {
            try
            {
                List<Projekt> projekts = SingletonBusinessFacade.Instance.ErmittleProjekte();
                ListProjekte.ItemsSource = projekts;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Returns the first selected project, or null when nothing is selected. Every action on
        /// this window uses this null result to do nothing.
        /// </summary>
        private Projekt GetSelektiertesProjekt()
        {
            Projekt resultProjekt = null;
            if (ListProjekte.SelectedItems.Count > 0)
            {
                resultProjekt = (Projekt)ListProjekte.SelectedItems[0];
            }
            return resultProjekt;
        }
        /// <summary>
        /// When the selection becomes empty, for example after the project list is reloaded, the
        /// two employee lists keep their previous content.
        /// </summary>
        private void ListProjekte_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Projekt selectedProject = this.GetSelektiertesProjekt();
            if (selectedProject != null)
            {
                this.ProjektmitarbeiterAktualisieren(selectedProject);
                this.NichtZugewMitarbeiterlisteAktualisieren(selectedProject);
            }
        }

        /// <summary>
        /// Loads the employees assigned to the given project into the middle list; errors are
        /// logged, and the list is left as it was.
        /// </summary>
        private void ProjektmitarbeiterAktualisieren(Projekt projekt)
        {
            try
            {
                List<Mitarbeiter> mitarbeiters = SingletonBusinessFacade.Instance.ErmittleZugeordneteMitarbeiter(projekt);
                ListProjektmitarbeiter.ItemsSource = mitarbeiters;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Loads the employees not assigned to the given project into ListMitarbeiter, so assigned
        /// and unassigned employees are shown in separate lists.
        /// </summary>
        private void NichtZugewMitarbeiterlisteAktualisieren(Projekt projekt)
        {
            try
            {
                List<Mitarbeiter> mitarbeiters = SingletonBusinessFacade.Instance.ErmittleNichtZugeordneteMitarbeiter(projekt);
                ListMitarbeiter.ItemsSource = mitarbeiters;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Assigns only the first selected employee, even if several are selected. After the facade
        /// call, both lists are reloaded so the employee moves from one list to the other. If the
        /// facade call throws, the reload is skipped and the error is logged.
        /// </summary>
        private void btnZuordnen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Projekt selectedProjekt = this.GetSelektiertesProjekt();
                if (selectedProjekt != null && ListMitarbeiter.SelectedItems.Count > 0)
                {
                    List<Mitarbeiter> mitarbeiters = new List<Mitarbeiter>();
                    Mitarbeiter selectedMitarbeiter = (Mitarbeiter)ListMitarbeiter.SelectedItems[0];
                    mitarbeiters.Add(selectedMitarbeiter);
                    SingletonBusinessFacade.Instance.MitarbeiterProjektZuordnen(selectedProjekt, mitarbeiters);
                    this.ProjektmitarbeiterAktualisieren(selectedProjekt);
                    this.NichtZugewMitarbeiterlisteAktualisieren(selectedProjekt);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Copies every item currently shown in the unassigned list, regardless of selection, into
        /// a new list and assigns them all in one facade call. Nothing happens if no project is
        /// selected or the list is empty.
        /// </summary>
        private void btnAlleZuordnen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Projekt selectedProjekt = this.GetSelektiertesProjekt();
                if (selectedProjekt != null && ListMitarbeiter.Items.Count > 0)
                {
                    List<Mitarbeiter> mitarbeiters = new List<Mitarbeiter>();
                    foreach (Mitarbeiter mitarbeiter in ListMitarbeiter.Items)
                    {
                        mitarbeiters.Add(mitarbeiter);
                    }
                    SingletonBusinessFacade.Instance.MitarbeiterProjektZuordnen(selectedProjekt, mitarbeiters);
                    this.ProjektmitarbeiterAktualisieren(selectedProjekt);
                    this.NichtZugewMitarbeiterlisteAktualisieren(selectedProjekt);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// The reverse of btnZuordnen_Click: removes the first selected assigned employee from the
        /// project and then reloads both lists.
        /// </summary>
        private void btnZuordnungEntf_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Projekt selectedProjekt = this.GetSelektiertesProjekt();
                if (selectedProjekt != null && ListProjektmitarbeiter.SelectedItems.Count > 0)
                {
                    List<Mitarbeiter> mitarbeiters = new List<Mitarbeiter>();
                    Mitarbeiter selectedMitarbeiter = (Mitarbeiter)ListProjektmitarbeiter.SelectedItems[0];
                    mitarbeiters.Add(selectedMitarbeiter);
                    SingletonBusinessFacade.Instance.MitarbeiterProjektNichtZuordnen(selectedProjekt, mitarbeiters);
                    this.ProjektmitarbeiterAktualisieren(selectedProjekt);
                    this.NichtZugewMitarbeiterlisteAktualisieren(selectedProjekt);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Removes every employee in the assigned list from the project in one facade call, then
        /// reloads both lists; the selection is ignored.
        /// </summary>
        private void btnAlleZuordnungEntf_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Projekt selectedProjekt = this.GetSelektiertesProjekt();
                if (selectedProjekt != null && ListProjektmitarbeiter.Items.Count > 0)
                {
                    List<Mitarbeiter> mitarbeiters = new List<Mitarbeiter>();
                    foreach (Mitarbeiter mitarbeiter in ListProjektmitarbeiter.Items)
                    {
                        mitarbeiters.Add(mitarbeiter);
                    }
                    SingletonBusinessFacade.Instance.MitarbeiterProjektNichtZuordnen(selectedProjekt, mitarbeiters);
                    this.ProjektmitarbeiterAktualisieren(selectedProjekt);
                    this.NichtZugewMitarbeiterlisteAktualisieren(selectedProjekt);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Adds a SortDescription to the Items view with the header's Tag as the property name, so
        /// each header's Tag must hold a sortable property name. A missing Tag throws, and the
        /// error is caught and logged.
        /// </summary>
        private void ListProjekteHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The Click event is only on ColumnHeader, so this should no fail
                GridViewColumnHeader headerClicked = sender as GridViewColumnHeader;
                string sortBy = headerClicked.Tag.ToString();

                // if not null remove old sorting column
                if (listViewSortCol_ListProjekteHeader != null)
                {
                    // The old arrow and the old sort are cleared before the new ones are added;
                    // otherwise sorts would pile up, with the first added sort taking priority.
                    AdornerLayer.GetAdornerLayer(listViewSortCol_ListProjekteHeader).Remove(listViewSortAdorner_ListProjekteHeader);
                    ListProjekte.Items.SortDescriptions.Clear();
                }

                // evaluate new sorting direction
                ListSortDirection sortDir = ListSortDirection.Ascending;
                // The direction flips only when the same header is clicked again while its arrow
                // shows ascending. First click on a column: Ascending. Second click: Descending.
                // Third click: the arrow is Descending, so it is Ascending again. Clicking a
                // different header always starts at Ascending.
                if (listViewSortCol_ListProjekteHeader == headerClicked && listViewSortAdorner_ListProjekteHeader.Direction == sortDir)
                    sortDir = ListSortDirection.Descending;

                // set new sorting header
                listViewSortCol_ListProjekteHeader = headerClicked;
                listViewSortAdorner_ListProjekteHeader = new Evrolor.Common.SortAdorner(listViewSortCol_ListProjekteHeader, sortDir);
                AdornerLayer.GetAdornerLayer(listViewSortCol_ListProjekteHeader).Add(listViewSortAdorner_ListProjekteHeader);

                // set sorting list
                ListProjekte.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Works like ListProjekteHeader_Click, but keeps the property and direction in fields and
        /// lets SortingProjektmitarbeiterList rebuild the SortDescriptions.
        /// </summary>
        private void ListProjektmitarbeiterHeader_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                //The Click event is only on ColumnHeader, so this should no fail
                GridViewColumnHeader headerClicked = sender as GridViewColumnHeader;
                this.sortBy_ListProjektmitarbeiter = headerClicked.Tag.ToString();

                //if not null remove old sorting column
                if (listViewSortCol_ListProjektmitarbeiter != null)
                {
                    AdornerLayer.GetAdornerLayer(listViewSortCol_ListProjektmitarbeiter).Remove(listViewSortAdorner_ListProjektmitarbeiter);
                }

                //evaluate new sorting direction
                sortDir_ListProjektmitarbeiter = ListSortDirection.Ascending;
                // Compares against the previous adorner before it is replaced below, so this check
                // must stay ahead of the assignment of the new header.
                if (listViewSortCol_ListProjektmitarbeiter == headerClicked && listViewSortAdorner_ListProjektmitarbeiter.Direction == sortDir_ListProjektmitarbeiter)
                    sortDir_ListProjektmitarbeiter = ListSortDirection.Descending;

                //set new sorting header
                listViewSortCol_ListProjektmitarbeiter = headerClicked;
                listViewSortAdorner_ListProjektmitarbeiter = new Evrolor.Common.SortAdorner(listViewSortCol_ListProjektmitarbeiter, sortDir_ListProjektmitarbeiter);
                AdornerLayer.GetAdornerLayer(listViewSortCol_ListProjektmitarbeiter).Add(listViewSortAdorner_ListProjektmitarbeiter);

                //set sorting list
                this.SortingProjektmitarbeiterList();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// The same flow for the unassigned-employee list, with its own header, arrow and sort
        /// fields.
        /// </summary>
        private void ListMitarbeiterHeader_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                //The Click event is only on ColumnHeader, so this should no fail
                GridViewColumnHeader headerClicked = sender as GridViewColumnHeader;
                this.sortBy_ListMitarbeiter = headerClicked.Tag.ToString();

                //if not null remove old sorting column
                if (listViewSortCol_ListMitarbeiter != null)
                {
                    AdornerLayer.GetAdornerLayer(listViewSortCol_ListMitarbeiter).Remove(listViewSortAdorner_ListMitarbeiter);
                }

                //evaluate new sorting direction
                sortDir_ListMitarbeiter = ListSortDirection.Ascending;
                if (listViewSortCol_ListMitarbeiter == headerClicked && listViewSortAdorner_ListMitarbeiter.Direction == sortDir_ListMitarbeiter)
                    sortDir_ListMitarbeiter = ListSortDirection.Descending;

                //set new sorting header
                listViewSortCol_ListMitarbeiter = headerClicked;
                listViewSortAdorner_ListMitarbeiter = new Evrolor.Common.SortAdorner(listViewSortCol_ListMitarbeiter, sortDir_ListMitarbeiter);
                AdornerLayer.GetAdornerLayer(listViewSortCol_ListMitarbeiter).Add(listViewSortAdorner_ListMitarbeiter);

                //set sorting list
                this.SortingListMitarbeiterList();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Clears and rebuilds the middle list's sort from the stored fields, leaving a single
        /// active SortDescription.
        /// </summary>
        private void SortingProjektmitarbeiterList()
        {
            ListProjektmitarbeiter.Items.SortDescriptions.Clear();
            ListProjektmitarbeiter.Items.SortDescriptions.Add(new SortDescription(sortBy_ListProjektmitarbeiter, sortDir_ListProjektmitarbeiter));
        }

        /// <summary>
        /// Same rebuild for ListMitarbeiter, using sortBy_ListMitarbeiter and
        /// sortDir_ListMitarbeiter.
        /// </summary>
        private void SortingListMitarbeiterList()
        {
            ListMitarbeiter.Items.SortDescriptions.Clear();
            ListMitarbeiter.Items.SortDescriptions.Add(new SortDescription(sortBy_ListMitarbeiter, sortDir_ListMitarbeiter));
        }

        /// <summary>
        /// Splits the list width between its two columns, taking 10 off each. For example, an
        /// ActualWidth of 400 gives each column 190, leaving 20 for the border and scrollbar.
        /// </summary>
        private void ListMitarbeiter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                ListMitarbeiterHeader1.Width = ListMitarbeiter.ActualWidth / 2 - 10;
                ListMitarbeiterHeader2.Width = ListMitarbeiter.ActualWidth / 2 - 10;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Same half-and-half column sizing for the assigned-employee list.
        /// </summary>
        private void ListProjektmitarbeiter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                ListProjektmitarbeiterHeader1.Width = ListProjektmitarbeiter.ActualWidth / 2 - 10;
                ListProjektmitarbeiterHeader2.Width = ListProjektmitarbeiter.ActualWidth / 2 - 10;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// A double-click on an unassigned employee has the same effect as btnZuordnen_Click: the
        /// first selected employee is assigned and both lists reload.
        /// </summary>
        private void ListMitarbeiter_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Projekt selectedProjekt = this.GetSelektiertesProjekt();
                if (selectedProjekt != null && ListMitarbeiter.SelectedItems.Count > 0)
                {
                    List<Mitarbeiter> mitarbeiters = new List<Mitarbeiter>();
                    Mitarbeiter selectedMitarbeiter = (Mitarbeiter)ListMitarbeiter.SelectedItems[0];
                    mitarbeiters.Add(selectedMitarbeiter);
                    SingletonBusinessFacade.Instance.MitarbeiterProjektZuordnen(selectedProjekt, mitarbeiters);
                    this.ProjektmitarbeiterAktualisieren(selectedProjekt);
                    this.NichtZugewMitarbeiterlisteAktualisieren(selectedProjekt);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// A double-click on an assigned employee has the same effect as btnZuordnungEntf_Click:
        /// the first selected employee is removed from the project.
        /// </summary>
        private void ListProjektmitarbeiter_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Projekt selectedProjekt = this.GetSelektiertesProjekt();
                if (selectedProjekt != null && ListProjektmitarbeiter.SelectedItems.Count > 0)
                {
                    List<Mitarbeiter> mitarbeiters = new List<Mitarbeiter>();
                    Mitarbeiter selectedMitarbeiter = (Mitarbeiter)ListProjektmitarbeiter.SelectedItems[0];
                    mitarbeiters.Add(selectedMitarbeiter);
                    SingletonBusinessFacade.Instance.MitarbeiterProjektNichtZuordnen(selectedProjekt, mitarbeiters);
                    this.ProjektmitarbeiterAktualisieren(selectedProjekt);
                    this.NichtZugewMitarbeiterlisteAktualisieren(selectedProjekt);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

      
        /// <summary>
        /// Only records that a size change happened. The actual size is read once, when the window
        /// unloads.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                this.isSizeScanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// The dimensions are written only if a SizeChanged event was seen. Any error while saving
        /// is logged, so closing still proceeds.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (isSizeScanged)
                    this.SaveWindowDimensions();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        #endregion
    }
}
