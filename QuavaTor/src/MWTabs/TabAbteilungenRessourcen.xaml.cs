using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using EvroLor.Common;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using Evrolor.Common;
using Evrolor.Common.WPF;
using Evrolor.Zeiterfassung.Data;
using QuavaTor.Businnes;
using QuavaTor.MWTabs.Tools;
using QuavaTor.Services;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// The departments-and-resources tab: the unit tree (new, edit and delete unit for users who
    /// may administrate the global settings) and the employees of the unit chosen in it, which
    /// can be searched, opened in the employee editor or given an alias in another unit.
    /// </summary>
    public partial class TabAbteilungenRessourcen : UserControl
    {
        private readonly MainWindow mainWindow;

        /// <summary>
        /// The employees of the chosen unit as loaded; the list shows them filtered.
        /// </summary>
        private List<Mitarbeiter> mitarbeiterDerAbteilung = new List<Mitarbeiter>();

        private GridViewColumnHeader lstUserListSortCol;
        private SortAdorner lstUserListSortAdorner;

        /// <summary>
        /// Whether the tab was set up for the logged-in user; cleared on logout and on a new
        /// database.
        /// </summary>
        public bool isLoaded;

        /// <summary>
        /// False after the database changed: the next load builds the unit tree again.
        /// </summary>
        public bool CurrentStateIsOk { get; set; }

        /// <summary>
        /// Whether the logged-in user may administrate the global settings: only then the unit
        /// tree offers new, edit and delete.
        /// </summary>
        public bool CanEditGS { get; set; }

        /// <summary>
        /// The unit chosen in the tree (null: none).
        /// </summary>
        public OrgUnitVM SelectedNodeVM { get; private set; }

        /// <summary>
        /// Whether the logged-in user may administrate the chosen unit (add employees to it).
        /// </summary>
        public bool canUnitAdministrate { get; private set; }

        /// <summary>
        /// Whether the logged-in user may edit the employee chosen in the list.
        /// </summary>
        public bool canUserAdministrate { get; private set; }

        public TabAbteilungenRessourcen()
        {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;

            // The tree lists units only; choosing one raises SelectedChanged, which must be
            // switched on before the tree is built.
            abteilungenTreeControl.WayUsing = EnumSelectUnitUserTyp.ABTEILUNGEN_SELECT;
            abteilungenTreeControl.IsActivatedSelectedChangeUnitEvent = true;
            abteilungenTreeControl.AbteilungCheckIsVisible = false;
            abteilungenTreeControl.isAnzeigenButtonsVisible = true;
            abteilungenTreeControl.abtAuswahlHierarchischVisible = EnumAbtAuswahlHierarchischVisible.Off;
            abteilungenTreeControl.SelectedChanged += abteilungenTreeControl_SelectedChanged;
        }

        /// <summary>
        /// Sets the tab up before it is shown: the unit buttons follow CanEditGS, and after a
        /// database change the unit tree is built anew when it becomes visible.
        /// </summary>
        public void TabAbteilungenRessourcenLoaded()
        {
            abteilungenTreeControl.buttonsVisible = CanEditGS ? EnumButtonsVisible.On : EnumButtonsVisible.Off;
            if (isLoaded && CurrentStateIsOk)
            {
                return;
            }
            if (!CurrentStateIsOk)
            {
                abteilungenTreeControl.ResetAllInstances();
                SelectedNodeVM = null;
            }
            ReloadMitarbeiterList();
            isLoaded = true;
            CurrentStateIsOk = true;
        }

        /// <summary>
        /// Builds the unit tree anew (e.g. after the organisation was renamed); a visible tree at
        /// once, the others when they are shown next.
        /// </summary>
        public void fillTreeViewOfAbteilung()
        {
            abteilungenTreeControl.ResetAllInstances();
            SelectedNodeVM = null;
            if (abteilungenTreeControl.IsVisible)
            {
                abteilungenTreeControl.AbteilungenTreeControl_IsVisibleChanged(abteilungenTreeControl,
                    new DependencyPropertyChangedEventArgs(UIElement.IsVisibleProperty, false, true));
            }
            ReloadMitarbeiterList();
        }

        /// <summary>
        /// Forgets the state of the previous user (called on logout).
        /// </summary>
        public void ResetToNewLoginUser()
        {
            isLoaded = false;
            SelectedNodeVM = null;
            canUnitAdministrate = false;
            canUserAdministrate = false;
            mitarbeiterDerAbteilung = new List<Mitarbeiter>();
            lstUserList.ItemsSource = null;
            txtSearch.Text = string.Empty;
        }

        /// <summary>
        /// Loads the employees of the chosen unit again and shows them filtered and sorted.
        /// </summary>
        public void ReloadMitarbeiterList()
        {
            if (SelectedNodeVM == null)
            {
                mitarbeiterDerAbteilung = new List<Mitarbeiter>();
            }
            else
            {
                mitarbeiterDerAbteilung = Facade.Instance.GetMitarbeiterListe(SelectedNodeVM.UnitID, false) ?? new List<Mitarbeiter>();
            }
            MitarbeiterListeFilter();
            SetInitialSortingMitarbeiter();
            UeberpruefeBearbeitenRecht_User();
        }

        /// <summary>
        /// Shows the loaded employees whose name or personnel number contains the search text;
        /// deactivated ones only while the main window shows deactivated employees.
        /// </summary>
        public void MitarbeiterListeFilter()
        {
            string suche = txtSearch.Text ?? string.Empty;
            bool showDeactivated = mainWindow != null && mainWindow.showDeactivated;
            lstUserList.ItemsSource = mitarbeiterDerAbteilung
                .Where(m => showDeactivated || m.IsActive)
                .Where(m => VariousServices.ContainsAny(suche, m.FullName ?? string.Empty)
                    || VariousServices.ContainsAny(suche, m.PersonnelNumber ?? string.Empty))
                .ToList();
        }

        /// <summary>
        /// Sorts the list as the program sorts employees (GlobalSortBy).
        /// </summary>
        public void SetInitialSortingMitarbeiter()
        {
            string sortBy;
            switch (GlobalCache.Instance.GlobalSortBy)
            {
                case MitarbeiterSortEnum.Firstname:
                    sortBy = "FirstName";
                    break;
                case MitarbeiterSortEnum.PersonalNumber:
                    sortBy = "PersonnelNumber";
                    break;
                case MitarbeiterSortEnum.JobTitle:
                    sortBy = "AbsUser.Position";
                    break;
                default:
                    sortBy = "SurName";
                    break;
            }
            SortingUserList(ListSortDirection.Ascending, sortBy);
        }

        /// <summary>
        /// The new employee (or alias) is shown when the list shows its unit, and is chosen.
        /// </summary>
        public void addUserToVisual(ulong userId, int unitId, bool isAlias)
        {
            if (SelectedNodeVM == null || SelectedNodeVM.UnitID != unitId)
            {
                return;
            }
            ReloadMitarbeiterList();
            Mitarbeiter neu = mitarbeiterDerAbteilung.FirstOrDefault(m => m.ID == userId && m.IsAlias == isAlias)
                ?? mitarbeiterDerAbteilung.FirstOrDefault(m => m.ID == userId);
            if (neu != null)
            {
                lstUserList.SelectedItem = neu;
                lstUserList.ScrollIntoView(neu);
            }
        }

        /// <summary>
        /// Whether the logged-in user may administrate the chosen unit.
        /// </summary>
        public void UeberpruefeBearbeitenRecht_Unit()
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            canUnitAdministrate = SelectedNodeVM != null && Facade.Instance.UeberpruefeBearbeitenRecht_Unit(SelectedNodeVM.UnitID);
        }

        /// <summary>
        /// Whether the logged-in user may edit the chosen employee: a user administrator, or one
        /// who may administrate the employee's unit.
        /// </summary>
        public void UeberpruefeBearbeitenRecht_User()
        {
            Mitarbeiter mitarbeiter = lstUserList.SelectedItem as Mitarbeiter;
            canUserAdministrate = mitarbeiter != null
                && ((mainWindow != null && mainWindow.CanAdministrate)
                    || (mitarbeiter.OrgUnit != null && Facade.Instance.UeberpruefeBearbeitenRecht_Unit(mitarbeiter.OrgUnit.ID)));
            menuMitarbeiterBearbeiten.IsEnabled = canUserAdministrate;
            menuAliasHinzufuegen.IsEnabled = canUserAdministrate;
        }

        private void abteilungenTreeControl_SelectedChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                OrgUnitVM node = sender as OrgUnitVM;
                if (node == null || node.TypeNode != NodeType.Abteilung)
                {
                    return;
                }
                using (new WaitCursor())
                {
                    SelectedNodeVM = node;
                    UeberpruefeBearbeitenRecht_Unit();
                    ReloadMitarbeiterList();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MitarbeiterListeFilter();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void txtSearch_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    MitarbeiterListeFilter();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void lstUserList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                UeberpruefeBearbeitenRecht_User();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void lstUserList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            MitarbeiterBearbeiten();
        }

        private void menuMitarbeiterBearbeiten_Click(object sender, RoutedEventArgs e)
        {
            MitarbeiterBearbeiten();
        }

        /// <summary>
        /// Opens the chosen employee (or alias) in the employee editor, then loads the list again.
        /// </summary>
        private void MitarbeiterBearbeiten()
        {
            try
            {
                Mitarbeiter mitarbeiter = lstUserList.SelectedItem as Mitarbeiter;
                if (mitarbeiter == null || !canUserAdministrate)
                {
                    return;
                }
                WndMitarbeiter wndMitarbeiter = new WndMitarbeiter(mitarbeiter.ID, mitarbeiter.IsAlias)
                {
                    Owner = Window.GetWindow(this)
                };
                wndMitarbeiter.ShowDialog();
                ReloadMitarbeiterList();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Shows the main window's unit choice; choosing a unit there gives the employee chosen
        /// here an alias in it.
        /// </summary>
        private void menuAliasHinzufuegen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lstUserList.SelectedItem == null || mainWindow == null)
                {
                    return;
                }
                mainWindow.toolsControlListUnit.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void lstUserList_Header_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GridViewColumnHeader headerClicked = sender as GridViewColumnHeader;
                if (headerClicked == null)
                {
                    return;
                }
                if (lstUserListSortCol != null)
                {
                    AdornerLayer.GetAdornerLayer(lstUserListSortCol).Remove(lstUserListSortAdorner);
                }
                ListSortDirection sortDir = ListSortDirection.Ascending;
                if (lstUserListSortCol == headerClicked && lstUserListSortAdorner.Direction == sortDir)
                {
                    sortDir = ListSortDirection.Descending;
                }
                lstUserListSortCol = headerClicked;
                lstUserListSortAdorner = new SortAdorner(lstUserListSortCol, sortDir);
                AdornerLayer.GetAdornerLayer(lstUserListSortCol).Add(lstUserListSortAdorner);
                SortingUserList(sortDir, headerClicked.Tag.ToString());
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void SortingUserList(ListSortDirection sortDir, string sortBy)
        {
            lstUserList.Items.SortDescriptions.Clear();
            lstUserList.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }
    }
}
