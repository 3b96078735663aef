/*
 * Manages which Artikel entries are assigned to a Mitarbeiter, using three list views. The
 * employee list is filled when the window loads. Selecting an employee fills the assigned list
 * (ListMitarbeitertypen) and the unassigned list (ListTypen) from SingletonBusinessFacade. Buttons
 * and double-clicks pass one or all entries to the facade, which assigns or unassigns them, and
 * then both lists are reloaded so the entries show up on the other side. Column header clicks sort
 * each list and draw a SortAdorner arrow. The window size is read from user settings at
 * construction and written back on unload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Evrolor.Common;
using EvroLor.Utils.Data.BL;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Logic;
using QuavaTor.Businnes;


namespace QuavaTor.ZEDialoge
{
    public partial class wndMitarbeiterTypen : Window
    {
        private MainWindow mainWindow1;
        /// <summary>
        /// Set by Window_SizeChanged and read in Window_Unloaded, so the size is saved only after a
        /// SizeChanged event has been raised.
        /// </summary>
        private bool isSizeScanged = false;
        /// <summary>
        /// Sort state of the employee list is kept in fields, unlike the other two lists, because
        /// SortingListMitarbeiterList reads the property name and direction from here.
        /// </summary>
        private GridViewColumnHeader listViewSortCol_Mitarbeiter;
        private SortAdorner listViewSortAdorner_ListMitarbeiter;
        private string sortBy_Mitarbeiter;
        private ListSortDirection sortDir_Mitarbeiter;
        /// <summary>
        /// Last clicked header and its arrow for each of the other two lists; the direction is read
        /// back from the adorner instead of being stored separately.
        /// </summary>
        private GridViewColumnHeader listViewSortCol_Mitarbeitertypen;
        private SortAdorner listViewSortAdorner_Mitarbeitertypen;
        private GridViewColumnHeader listViewSortCol_Typen;
        private SortAdorner listViewSortAdorner_Typen;

        #region [init]
        public wndMitarbeiterTypen()
        {
            InitializeComponent();
            // The as-cast leaves mainWindow1 null when the application's main window is not a
            // MainWindow.
            mainWindow1 = Application.Current.MainWindow as MainWindow;
            // Runs after InitializeComponent, so the Height and Width from XAML are already set
            // and stay in place when no stored value can be parsed.
            SetWindowDimensions();
            Title = Title;
        }
        #endregion // init

        #region [ window actions ]

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The employee list is loaded on Loaded, not in the constructor, so no selection
            // exists until then and the two type lists start empty.
            MitarbeiterlisteAktualisieren();
        }
        #endregion // window actions

        #region [ Anzeigeeinstellung Grösse ]
        private void SetWindowDimensions()
        {

            // TryParse returns false for a missing or non-numeric setting, and the XAML size is
            // then kept; both values are parsed with the current culture, matching how
            // SaveWindowDimensions formats them.
            double dHeight;
            if (Double.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.ZEMitarbeitertypenZuordnenHoehe),
                out dHeight))
            {
                Height = dHeight;
            }

            double dWidth;
            if (Double.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.ZEMitarbeitertypenZuordnenBreite),
                out dWidth))
            {
                Width = dWidth;
            }

            // The window is centred in the work area, which excludes the taskbar; with a 1920x1040
            // work area and an 800x600 window, Top = (1040-600)/2 = 220 and Left = (1920-800)/2 =
            // 560, and a window larger than the work area gets negative offsets.
            double dSysParamHeight = SystemParameters.WorkArea.Height;
            double dSysParamWidth = SystemParameters.WorkArea.Width;

            Top = (dSysParamHeight - Height) / 2;
            Left = (dSysParamWidth - Width) / 2;
        }

        private void SaveWindowDimensions()
        {
            // ActualHeight and ActualWidth are the rendered size, not the requested Height and
            // Width; the keys are passed as the enum names as strings, while SetWindowDimensions
            // reads them with the enum values.
            Facade.Instance.SetUserSettings(UserSettingsEnum.ZEMitarbeitertypenZuordnenHoehe.ToString(), ActualHeight.ToString());
            Facade.Instance.SetUserSettings(UserSettingsEnum.ZEMitarbeitertypenZuordnenBreite.ToString(), ActualWidth.ToString());
        }

        #endregion [ Anzeigeeinstellung Grösse ]

        #region [ Mitarbeiterliste ]
        private void MitarbeiterlisteAktualisieren()
        {
            // On failure the exception is only logged and the list keeps its previous ItemsSource.
            try
            {
                List<Mitarbeiter> liste = SingletonBusinessFacade.Instance.ErmittleMitarbeiter();
                ListMitarbeiter.ItemsSource = liste;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private Mitarbeiter GetSelektiertenMitarbeiter()
        {
            Mitarbeiter mitarbeiter = null;

            // Only the first selected item is used; null means no employee is selected, and every
            // action below then does nothing.
            if (ListMitarbeiter.SelectedItems.Count > 0)
            {
                mitarbeiter = (Mitarbeiter)ListMitarbeiter.SelectedItems[0];
            }

            return mitarbeiter;
        }

        private void ListMitarbeiter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Mitarbeiter mitarbeiter = GetSelektiertenMitarbeiter();
            // When the selection is cleared, mitarbeiter is null and both type lists keep showing
            // the previous employee's entries.
            if (mitarbeiter != null)
            {
                // Both lists are reloaded together, so an entry is shown either as assigned or as
                // unassigned for the current employee.
                MitarbeitertypenAktualisieren(mitarbeiter);
                TypenAktualisieren(mitarbeiter);
            }
        }
        #endregion // [ Mitarbeiter Liste ]
        #region [ Mitarbeiter Typen Liste ]
        private void MitarbeitertypenAktualisieren(Mitarbeiter mitarbeiter)
        {
            try
            {
                // A new list replaces ItemsSource on every call, so the view always shows the
                // facade's current state rather than a locally edited list.
                List<Artikel> liste = SingletonBusinessFacade.Instance.ErmittleMitarbeiterZugeordneteTypen(mitarbeiter);
                ListMitarbeitertypen.ItemsSource = liste;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void TypenAktualisieren(Mitarbeiter mitarbeiter)
        {
            try
            {
                // Holds the counterpart of MitarbeitertypenAktualisieren: the entries not yet
                // assigned, which feed the assign buttons and the double-click.
                List<Artikel> liste = SingletonBusinessFacade.Instance.ErmittleMitarbeiterNichtZugeordneteTypen(mitarbeiter);
                ListTypen.ItemsSource = liste;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }



        #endregion // [ Mitarbeiter Typen Liste ]

        #region [ Aktionen ]
        private void btnZuordnen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mitarbeiter mitarbeiter = GetSelektiertenMitarbeiter();
                if (mitarbeiter != null)
                {
                    // Only the first selected entry is assigned even when several are selected;
                    // without a selection nothing is sent to the facade.
                    if (ListTypen.SelectedItems.Count > 0)
                    {
                        Artikel termintyp = (Artikel)ListTypen.SelectedItems[0];
                        List<Artikel> liste = new List<Artikel>()
                        {
                            termintyp
                        };

                        // The reload runs only after the facade call returns; if it throws, the
                        // catch logs the error and both lists stay unchanged.
                        SingletonBusinessFacade.Instance.TypenMitarbeiterZuordnen(mitarbeiter, liste);
                        MitarbeitertypenAktualisieren(mitarbeiter);
                        TypenAktualisieren(mitarbeiter);
                    }


                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnAlleZuordnen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mitarbeiter mitarbeiter = GetSelektiertenMitarbeiter();
                if (mitarbeiter != null)
                {
                    // An empty unassigned list skips the facade call entirely, so it is never
                    // called with an empty list.
                    if (ListTypen.Items.Count > 0)
                    {
                        List<Artikel> liste = new List<Artikel>();
                        // Items is the view, so all entries are copied in their current sort order
                        // into a new List, since the facade takes a List<Artikel>.
                        foreach (Artikel termintyp in ListTypen.Items)
                        {
                            liste.Add(termintyp);
                        }

                        SingletonBusinessFacade.Instance.TypenMitarbeiterZuordnen(mitarbeiter, liste);
                        MitarbeitertypenAktualisieren(mitarbeiter);
                        TypenAktualisieren(mitarbeiter);
                    }


                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnAlleZuordnungEntf_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mitarbeiter mitarbeiter = GetSelektiertenMitarbeiter();
                if (mitarbeiter != null)
                {
                    // Mirrors btnAlleZuordnen_Click in the other direction: every assigned entry
                    // is copied and passed to the facade to be unassigned.
                    if (ListMitarbeitertypen.Items.Count > 0)
                    {
                        List<Artikel> liste = new List<Artikel>();
                        foreach (Artikel termintyp in ListMitarbeitertypen.Items)
                        {
                            liste.Add(termintyp);
                        }

                        SingletonBusinessFacade.Instance.MitarbeiterTypenNichtZuordnen(mitarbeiter, liste);
                        MitarbeitertypenAktualisieren(mitarbeiter);
                        TypenAktualisieren(mitarbeiter);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnZuordnungEntf_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mitarbeiter mitarbeiter = GetSelektiertenMitarbeiter();
                if (mitarbeiter != null)
                {
                    // Like the assigned-list double-click, only the first selected entry is
                    // unassigned.
                    if (ListMitarbeitertypen.SelectedItems.Count > 0)
                    {
                        List<Artikel> liste = new List<Artikel>();
                        Artikel termintyp = (Artikel)ListMitarbeitertypen.SelectedItems[0];
                        liste.Add(termintyp);
                        SingletonBusinessFacade.Instance.MitarbeiterTypenNichtZuordnen(mitarbeiter, liste);
                        MitarbeitertypenAktualisieren(mitarbeiter);
                        TypenAktualisieren(mitarbeiter);
                    }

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
        #endregion // [ Aktionen ]

        #region [ Sortierung ]
        private void ListMitarbeiterHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Tag holds the property name to sort by; a sender that is not a
                // GridViewColumnHeader, or a null Tag, throws here and is only logged.
                GridViewColumnHeader column = (sender as GridViewColumnHeader);
                sortBy_Mitarbeiter = column.Tag.ToString();
                // The old arrow is removed before a new one is added; without this step, each
                // click would leave another arrow in the adorner layer.
                if (listViewSortCol_Mitarbeiter != null)
                {
                    AdornerLayer.GetAdornerLayer(listViewSortCol_Mitarbeiter).Remove(listViewSortAdorner_ListMitarbeiter);
                }

                sortDir_Mitarbeiter = ListSortDirection.Ascending;
                // Clicking the same column while it is ascending switches to descending, and any
                // other case gives ascending: Name, Name, Name gives asc, desc, asc, and a click
                // on a new column starts again at asc. On the first click the column comparison
                // fails, so the still-null adorner is never read.
                if (listViewSortCol_Mitarbeiter == column && listViewSortAdorner_ListMitarbeiter.Direction == sortDir_Mitarbeiter)
                {
                    sortDir_Mitarbeiter = ListSortDirection.Descending;
                }

                listViewSortCol_Mitarbeiter = column;
                // Column and adorner are always assigned together, so the adorner is non-null
                // whenever the column is.
                listViewSortAdorner_ListMitarbeiter = new SortAdorner(listViewSortCol_Mitarbeiter, sortDir_Mitarbeiter);
                AdornerLayer.GetAdornerLayer(listViewSortCol_Mitarbeiter).Add(listViewSortAdorner_ListMitarbeiter);
                SortingListMitarbeiterList();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void ListMitarbeitertypenHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GridViewColumnHeader column = (sender as GridViewColumnHeader);
                string sortBy = column.Tag.ToString();
                if (listViewSortCol_Mitarbeitertypen != null)
                {
                    AdornerLayer.GetAdornerLayer(listViewSortCol_Mitarbeitertypen).Remove(listViewSortAdorner_Mitarbeitertypen);
                    // Clearing ensures only one sort key is active, so the new column replaces the
                    // old sort instead of adding a secondary key.
                    ListMitarbeitertypen.Items.SortDescriptions.Clear();
                }

                ListSortDirection newDir = ListSortDirection.Ascending;
                if (listViewSortCol_Mitarbeitertypen == column && listViewSortAdorner_Mitarbeitertypen.Direction == newDir)
                {
                    newDir = ListSortDirection.Descending;
                }

                listViewSortCol_Mitarbeitertypen = column;
                listViewSortAdorner_Mitarbeitertypen = new SortAdorner(listViewSortCol_Mitarbeitertypen, newDir);
                AdornerLayer.GetAdornerLayer(listViewSortCol_Mitarbeitertypen).Add(listViewSortAdorner_Mitarbeitertypen);
                // Sorting is done on the ItemCollection view, so the List in ItemsSource keeps the
                // facade's order.
                ListMitarbeitertypen.Items.SortDescriptions.Add(new SortDescription(sortBy, newDir));
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }

        }

        private void ListTypenHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GridViewColumnHeader column = (sender as GridViewColumnHeader);
                string sortBy = column.Tag.ToString();
                if (listViewSortCol_Typen != null)
                {
                    AdornerLayer.GetAdornerLayer(listViewSortCol_Typen).Remove(listViewSortAdorner_Typen);
                    ListTypen.Items.SortDescriptions.Clear();
                }

                ListSortDirection newDir = ListSortDirection.Ascending;
                // Same toggle as for the other two lists: descending only when the same header is
                // clicked again while it is ascending.
                if (listViewSortCol_Typen == column && listViewSortAdorner_Typen.Direction == newDir)
                {
                    newDir = ListSortDirection.Descending;
                }

                listViewSortCol_Typen = column;
                listViewSortAdorner_Typen = new SortAdorner(listViewSortCol_Typen, newDir);
                AdornerLayer.GetAdornerLayer(listViewSortCol_Typen).Add(listViewSortAdorner_Typen);
                ListTypen.Items.SortDescriptions.Add(new SortDescription(sortBy, newDir));
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void SortingListMitarbeiterList()
        {
            // Clears before adding so the list is always sorted by exactly one key, taken from the
            // fields set in ListMitarbeiterHeader_Click.
            ListMitarbeiter.Items.SortDescriptions.Clear();
            ListMitarbeiter.Items.SortDescriptions.Add(new SortDescription(sortBy_Mitarbeiter, sortDir_Mitarbeiter));
        }

        private void ListMitarbeiter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Each of the two columns gets half the list width minus 10; with a 500-pixel list
                // each is 240 wide, leaving 20 pixels.
                ListMitarbeiterHeader1.Width = ListMitarbeiter.ActualWidth / 2 - 10;
                ListMitarbeiterHeader2.Width = ListMitarbeiter.ActualWidth / 2 - 10;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }

        }
        #endregion // [ Sortierung ]

        /// <summary>
        /// Double-clicking an assigned entry unassigns it, like btnZuordnungEntf_Click, and then
        /// reloads both lists.
        /// </summary>
        private void ListMitarbeitertypen_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Mitarbeiter mitarbeiter = GetSelektiertenMitarbeiter();
                if (mitarbeiter != null)
                {
                    if (ListMitarbeitertypen.SelectedItems.Count > 0)
                    {
                        List<Artikel> liste = new List<Artikel>();
                        Artikel termintyp = (Artikel)ListMitarbeitertypen.SelectedItems[0];
                        liste.Add(termintyp);
                        SingletonBusinessFacade.Instance.MitarbeiterTypenNichtZuordnen(mitarbeiter, liste);
                        MitarbeitertypenAktualisieren(mitarbeiter);
                        TypenAktualisieren(mitarbeiter);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Double-clicking an unassigned entry assigns it, like btnZuordnen_Click, so the entry
        /// moves to the assigned list.
        /// </summary>
        private void ListTypen_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Mitarbeiter mitarbeiter = GetSelektiertenMitarbeiter();
                if (mitarbeiter != null)
                {

                    if (ListTypen.SelectedItems.Count > 0)
                    {
                        Artikel termintyp = (Artikel)ListTypen.SelectedItems[0];
                        List<Artikel> liste = new List<Artikel>()
                        {
                            termintyp
                        };

                        SingletonBusinessFacade.Instance.TypenMitarbeiterZuordnen(mitarbeiter, liste);
                        MitarbeitertypenAktualisieren(mitarbeiter);
                        TypenAktualisieren(mitarbeiter);
                    }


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
                // Only records that a resize happened; the size itself is read from ActualHeight
                // and ActualWidth when the window unloads.
                isSizeScanged = true;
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
                // When no SizeChanged event was raised, the stored settings are left untouched; a
                // failure writing the settings is only logged.
                if (isSizeScanged)
                {
                    SaveWindowDimensions();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
    }
}
