/*
 * Shows and edits a user's authorisations and the organisational units that user ranks in, as a
 * tab inside the open WndMitarbeiter window. On the first Loaded, SetUIDataTab calls
 * SetAuthorisationList, which fetches the user's rights into the shared
 * SpeichernMitarbeiter.ListAuthorisations. It then gives the type 1 rights translated descriptions
 * and marks the rights that come through org-unit inheritance, before binding that list to three
 * list views. The button and checkbox handlers change the Allowed flags in that same list and set
 * mitarbeiterWindow.isAuthorisationsChanged. Copying rights from another user disables the
 * window's buttons and other tabs until the user-selection tool reports back.
 */
using Evrolor.Common;
using QuavaTor.Businnes;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UserRank = Evrolor.Common.AbsenceOrganisationalUnitVM;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaktionslogik für TabBenutzerBerechtigungen.xaml
    /// </summary>
    public partial class TabBenutzerBerechtigungen : UserControl
    {
        private MainWindow mainWindow;
        /// <summary>
        /// The owning employee window; every handler here reads and writes its SpeichernMitarbeiter
        /// state and its change flag.
        /// </summary>
        private WndMitarbeiter mitarbeiterWindow;

        /// <summary>
        /// Guards Loaded so the rights are fetched and bound only once, even when the tab raises
        /// Loaded again after being hidden and shown.
        /// </summary>
        private bool loaded = false;

        /// <summary>
        /// Becomes true once SetAuthorisationList has filled ListAuthorisations; nothing in this
        /// class sets it back to false.
        /// </summary>
        public bool isSetAuthorisationList = false;

        public ObservableCollection<AuthorisationVM> listAssignedAuth { get; set; }

        public ObservableCollection<UserRank> listRankUnits { get; set; }

        public TabBenutzerBerechtigungen()
        {
            InitializeComponent();

            mainWindow = Application.Current.MainWindow as MainWindow;

            // If more than one WndMitarbeiter is open, the last one in enumeration order is the
            // one kept.
            foreach (WndMitarbeiter wMitarbeiter in Application.Current.Windows.OfType<WndMitarbeiter>())
            {
                this.mitarbeiterWindow = wMitarbeiter;
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (loaded == true) { return; }

            SetUIDataTab();

            loaded = true;
        }

        public void SetAuthorisationList()
        {
            // Assigns a freshly fetched list to the window, so the objects it held before are no
            // longer the ones the tab and the handlers work on.
            mitarbeiterWindow.SpeichernMitarbeiter.ListAuthorisations = Businnes.Facade.Instance.GetRightsListUser(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID);

            string authExtraDescriptionKey;

            // add Description Key to Authorisations with Typ 1 for i18n
            foreach (AuthorisationVM authExtra in mitarbeiterWindow.SpeichernMitarbeiter.ListAuthorisations.Where(a => a.RightTyp == 1))
            {
                // The i18n key is built from the right's ID, e.g. a right with ID 7 looks up
                // AuthorisationsExtra_7.
                authExtraDescriptionKey = "AuthorisationsExtra_" + authExtra.ID;

                // Read Description with translated string
                authExtra.setDescription(Evrolor.Suite.Core.Services.SuiteI18N.Res(authExtraDescriptionKey, null));
            }

            // Each right inherited through the user's org unit is matched by ID against the user's
            // own list. A matching entry is flagged and gets its inheritance source. Inherited
            // rights missing from the list are ignored, and break stops at the first match, so
            // with repeated IDs only the first entry is marked.
            foreach (var auth in Businnes.Facade.Instance.GetAuthorisationWithInheritance(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.OrgUnit.ID))
            {
                foreach (var tmpauth in mitarbeiterWindow.SpeichernMitarbeiter.ListAuthorisations)
                {
                    if (auth.ID == tmpauth.ID)
                    {
                        tmpauth.ThroughInheritance = true;
                        tmpauth.SourceOfInheritance = auth.SourceOfInheritance;

                        break;
                    }
                }
            }

            isSetAuthorisationList = true;
        }

        public void SetUIDataTab()
        {
            SetAuthorisationList();

            // Nulling ItemsSource first makes the list view drop its old items before it is given
            // the new source.
            lstvAuthorisations.ItemsSource = null;
            // Type 0 and type 1 rights are shown in separate views. Both are LINQ filters over the
            // same AuthorisationVM objects that the full list below shows.
            lstvAuthorisations.ItemsSource = mitarbeiterWindow.SpeichernMitarbeiter.ListAuthorisations.Where(a => a.RightTyp == 0);

            lstvZEAuthorisations.ItemsSource = mitarbeiterWindow.SpeichernMitarbeiter.ListAuthorisations.Where(a => a.RightTyp == 1);

            lstvAssignedAuthForOrgUnit.ItemsSource = null;
            lstvAssignedAuthForOrgUnit.ItemsSource = mitarbeiterWindow.SpeichernMitarbeiter.ListAuthorisations;

            EvroLor.UserManagement.OrganisationalUnitList orgUnitList = Businnes.Facade.Instance.GetOrganisationalUnitListOfUser(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID);

            listRankUnits = new ObservableCollection<UserRank>();

            // Only units where the logged user's level is 1 or 2 become rows. Level 1 is labelled
            // with WORD_Rank_TA and level 2 with WORD_Rank_AL. Units at any other level are
            // skipped.
            foreach (EvroLor.Utils.AbsenceOrganisationalUnit unit in orgUnitList)
            {
                if (unit.OrgUnitLevelOfLoggedUser == 1)
                {
                    UserRank userRank = new UserRank();

                    userRank.ID = unit.ID;
                    userRank.UnitName = unit.Name;
                    userRank.Level = Evrolor.Suite.Core.Services.SuiteI18N.Res("WORD_Rank_TA", null);

                    listRankUnits.Add(userRank);
                }
                else if (unit.OrgUnitLevelOfLoggedUser == 2)
                {
                    UserRank userRank = new UserRank();

                    userRank.ID = unit.ID;
                    userRank.UnitName = unit.Name;
                    userRank.Level = Evrolor.Suite.Core.Services.SuiteI18N.Res("WORD_Rank_AL", null);

                    listRankUnits.Add(userRank);
                }
            }

            lstvUserRanks.ItemsSource = null;
            lstvUserRanks.ItemsSource = listRankUnits;
        }

        /// <summary>
        /// Clearing the selection right away keeps this list and the rank list below display-only.
        /// </summary>
        private void lstvAssignedAuthForOrgUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            lstvAssignedAuthForOrgUnit.SelectedItem = null;
        }

        private void lstvUserRanks_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            lstvUserRanks.SelectedItem = null;
        }

        private void btnRemoveAll_Click(object sender, RoutedEventArgs e)
        {
            // Revokes every right, inherited ones included, and marks each one as changed.
            foreach (AuthorisationVM auth in mitarbeiterWindow.SpeichernMitarbeiter.ListAuthorisations)
            {
                auth.Allowed = false;
                auth.IsChanged = true;
            }

            mitarbeiterWindow.isAuthorisationsChanged = true;
        }

        private void btnFromUser_Click(object sender, RoutedEventArgs e)
        {
            // The other tabs and the save, apply and cancel buttons stay disabled while a user is
            // picked; toolsSelectBenutzer_ListUserIsSet enables them again.
            toolsSelectBenutzer.Visibility = Visibility.Visible;
            mitarbeiterWindow.btnUebernehmen.IsEnabled = false;
            mitarbeiterWindow.btnSpeichern.IsEnabled = false;
            mitarbeiterWindow.btnAbbrechen.IsEnabled = false;
            mitarbeiterWindow.tabInformationen.IsEnabled = false;
            mitarbeiterWindow.tabUrlaubsdaten.IsEnabled = false;
            mitarbeiterWindow.tabAbhangigkeiten.IsEnabled = false;
            mitarbeiterWindow.tabDatenfelder.IsEnabled = false;
            mitarbeiterWindow.tabMemo.IsEnabled = false;
        }

        private void toolsSelectBenutzer_ListUserIsSet(object sender, RoutedEventArgs e)
        {
            // If no user was picked, nothing is copied, but the controls below are still restored.
            if (toolsSelectBenutzer.SelectedUser != null)
            {
                var user = Businnes.Facade.Instance.GetUser(toolsSelectBenutzer.SelectedUser.ID, false, false, false, false, false);

                // Allowed is copied only for rights present in both lists, matched by ID, and
                // rights the other user lacks keep their current value. Example: if the other user
                // has ID 5 allowed and this list has ID 5 denied, ID 5 becomes allowed and is
                // marked changed.
                foreach (var usedauth in mitarbeiterWindow.SpeichernMitarbeiter.ListAuthorisations)
                {
                    foreach (var auth in user.Authorisations)
                    {
                        if (usedauth.ID == auth.ID)
                        {
                            usedauth.Allowed = auth.Allowed;
                            usedauth.IsChanged = true;
                        }
                    }
                }

                mitarbeiterWindow.isAuthorisationsChanged = true;
            }

            // Runs whether or not a user was chosen and undoes each disable done in
            // btnFromUser_Click.
            toolsSelectBenutzer.Visibility = Visibility.Collapsed;
            mitarbeiterWindow.btnUebernehmen.IsEnabled = true;
            mitarbeiterWindow.btnSpeichern.IsEnabled = true;
            mitarbeiterWindow.btnAbbrechen.IsEnabled = true;
            mitarbeiterWindow.tabInformationen.IsEnabled = true;
            mitarbeiterWindow.tabUrlaubsdaten.IsEnabled = true;
            mitarbeiterWindow.tabAbhangigkeiten.IsEnabled = true;
            mitarbeiterWindow.tabDatenfelder.IsEnabled = true;
            mitarbeiterWindow.tabMemo.IsEnabled = true;
        }

        private void btnFullAccess_Click(object sender, RoutedEventArgs e)
        {
            // The window is flagged as changed after the service call, no matter which entries the
            // service altered.
            QuavaTor.Services.VariousServices.SetFullAccessForUser(mitarbeiterWindow.SpeichernMitarbeiter.ListAuthorisations);

            mitarbeiterWindow.isAuthorisationsChanged = true;
        }

        private void btnAdministration_Click(object sender, RoutedEventArgs e)
        {
            QuavaTor.Services.VariousServices.SetAdministrationAccess(mitarbeiterWindow.SpeichernMitarbeiter.ListAuthorisations); ;

            mitarbeiterWindow.isAuthorisationsChanged = true;
        }

        private void CheckBox_ValueChanged(object sender, RoutedEventArgs e)
        {
            // Any checkbox toggle marks the window as having changed authorisations.
            mitarbeiterWindow.isAuthorisationsChanged = true;
        }
    }
}
