/*
 * Shows and edits one employee's dependencies inside the employee window: which absence types need
 * approval, the approval count, responsible users, users excluded from absences, and skills. On
 * the first Loaded event, DatenLoaded fetches these from Facade.Instance and stores them on
 * mitarbeiterWindow.SpeichernMitarbeiter, then SetUIDataTab binds them to the list views. The
 * skill and exclusion lists are built only once, guarded by isSetAbhaengigkeitenLists. Adding an
 * excluded user opens the embedded toolsSelectUser picker and locks the employee window until the
 * picker reports back through toolsSelectUser_ListUserIsSet.
 */
using EvroLor.Utils;
using QuavaTor.Businnes;
using QuavaTor.MWTabs.Tools;
using QuavaTor.Properties;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaction logic for TabBenutzerAbhaengigkeiten.xaml
    /// </summary>
    public partial class TabBenutzerAbhaengigkeiten : UserControl
    {

        /// <summary>
        /// Taken from Application.Current.MainWindow and used only by the visibility handler.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Every data method goes through this field, so a WndMitarbeiter must already be open when
        /// this control is constructed.
        /// </summary>
        private WndMitarbeiter mitarbeiterWindow;
        /// <summary>
        /// Makes DatenLoaded run only on the first Loaded event, because WPF can raise Loaded again
        /// when the control re-enters the visual tree.
        /// </summary>
        public bool loaded = false;
        /// <summary>
        /// Set by setAbhaengigkeitenLists so that SetUIDataTab calls it only once.
        /// </summary>
        public bool isSetAbhaengigkeitenLists = false;
        private CalendarEntryTypeList _calendarEntryTypes = new CalendarEntryTypeList();

        public bool Test = true;

        /// <summary>
        /// Set by rbtnSelected_Checked and numEntryApprovalCount_ValueChanged, and reset right
        /// after the first load.
        /// </summary>
        public bool isChangeEntryApprovalCount;
        public bool isChangedUserDefinedApproval;

        public TabBenutzerAbhaengigkeiten()
        {
            InitializeComponent();

            // Hauptfenster
            this.mainWindow = Application.Current.MainWindow as MainWindow;

            // Mitarbeiterfenster aus der Fensterlist der App holen
            foreach (var window in Application.Current.Windows.OfType<WndMitarbeiter>())
            {
                // If several WndMitarbeiter windows are open, the last one enumerated is kept.
                this.mitarbeiterWindow = (WndMitarbeiter)window;
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // So nicht im Designer ausführen
                return;
            }

            // Without a connection no login check is made.
            if (!mainWindow.connected)
            {
                return;
            }

            // Runs on every visibility change, in both directions; its return value is ignored
            // here.
            this.mainWindow.IsLoggedIn();
        }

        /// <summary>
        ///  Loaded - Werte initialisieren / Liste laden
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (loaded)
                return;

            this.DatenLoaded();
            this.loaded = true;
            // The reset comes after DatenLoaded because loading sets the radio buttons and the
            // approval count, which can fire the change handlers; clearing the flags afterwards
            // drops those load-time changes.
            isChangeEntryApprovalCount = false;
            isChangedUserDefinedApproval = false;

            // The resource text is used as a format string, with Environment.NewLine as argument
            // {0}.
            EntryApprovalCountHelpText.ToolTip = string.Format(SuiteI18N.Res("EntryApprovalCountHelpText"), Environment.NewLine);
        }

        public void DatenLoaded()
        {
            // Replaces the approval list with a fresh list of all calendar entry types. The user's
            // stored settings are then applied to it.
            mitarbeiterWindow.SpeichernMitarbeiter.ListAbsencesAuthorise = Facade.Instance.GetCalendarEntryTypesVM();

            // Stored settings are matched to the types by ID in a nested loop. A type with no
            // stored setting keeps its default IsChecked, and if several settings share an ID, the
            // last one wins.
            List<CalendarEntryTypeApprovalSetting> ListAbsencesAuthorise = Facade.Instance.GetCalendarEntryApprovalSettingsOfUser(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID);

            foreach (var authorise in ListAbsencesAuthorise)
            {
                foreach (var avatask in mitarbeiterWindow.SpeichernMitarbeiter.ListAbsencesAuthorise)
                {
                    if (authorise.CalEntryType.ID == avatask.ID)
                    {
                        // ListAbsencesAuthorise schon in ListAbsencesAuthorise->vorhanden
                        avatask.IsChecked = authorise.NeedsApproval;
                    }
                }
            }


            // Clears IsCheckedChanged on every entry once the stored values are in place, so the
            // list starts with nothing marked as changed.
            foreach (var avatask in mitarbeiterWindow.SpeichernMitarbeiter.ListAbsencesAuthorise)
            {
                avatask.IsCheckedChanged = false;
            }

            this.SetUIDataTab();
        }

        /// <summary>
        /// Sync list
        /// </summary>
        public void setAbhaengigkeitenLists()
        {
            // The skill tree is reloaded, and its first category gets the localized name for "no
            // category". SkillsVM must therefore contain at least one entry.
            mitarbeiterWindow.SpeichernMitarbeiter.SkillVM = Facade.Instance.GetUserSkillsVM(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID);
            mitarbeiterWindow.SpeichernMitarbeiter.SkillVM.SkillsVM[0].Category.Name = SuiteI18N.Res("DialogMitarbeiterTab3tvSkillCheckItemNoCategory");

            // Null entries and entries with ID 0 or below are skipped. An entry without a full
            // name is replaced by a fresh GetUser lookup. Items are appended; the list is not
            // cleared first.
            foreach (var item in mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ExclusionUsers)
            {
                if (item != null && item.ID > 0)
                {
                    if (string.IsNullOrWhiteSpace(item.UserFullName))
                    {
                        mitarbeiterWindow.SpeichernMitarbeiter.ListExclusionUsers.Add(Facade.Instance.GetUser(item.ID));
                    }
                    else
                    {
                        mitarbeiterWindow.SpeichernMitarbeiter.ListExclusionUsers.Add(item);
                    }
                }
            }

            isSetAbhaengigkeitenLists = true;
        }

        /// <summary>
        /// Set Data to UIDataTab
        /// </summary>
        private void SetUIDataTab()
        {
            try
            {
                // The approval list is bound only in the user-defined case. Otherwise the "like
                // default" button is checked and the list is left as it is.
                if (mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.UserDefinedApproval)
                {
                    rbtnUserDefined.IsChecked = true;
                    RefreshCalendarEntryTypes();
                }
                else
                {
                    rbtnLikeDefault.IsChecked = true;
                }

                // Priorities are numbered from 1 in the order returned. Three users get 1, 2 and
                // 3.
                var list = Facade.Instance.GetResponsibleUsersForUser(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID);
                var i = 1;
                foreach (var item in list)
                {
                    item.Priority = i;
                    i++;
                }

                // Detaching the ItemsSource before replacing the list makes the view rebind to the
                // new list object.
                lstvResponsibilitiesForOrganisationalUnit.ItemsSource = null;
                mitarbeiterWindow.SpeichernMitarbeiter.ListResponsibleUsers = list;
                lstvResponsibilitiesForOrganisationalUnit.ItemsSource = mitarbeiterWindow.SpeichernMitarbeiter.ListResponsibleUsers;

                numEntryApprovalCount.Value = mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.EntryApprovalCount;

                lstvExclusionUser.ItemsSource = null;
                // On the first call this fills SkillVM, which the tree below shows.
                if (!isSetAbhaengigkeitenLists)
                {
                    this.setAbhaengigkeitenLists();
                }

                // The exclusion list that is shown and bound is the one returned by
                // GetExclusionUsers.
                mitarbeiterWindow.SpeichernMitarbeiter.ListExclusionUsers = Facade.Instance.GetExclusionUsers(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID);
                lstvExclusionUser.ItemsSource = mitarbeiterWindow.SpeichernMitarbeiter.ListExclusionUsers;


                // WPF refuses to change Items while an ItemsSource is set. So the items are
                // cleared, ItemsSource is nulled, and the single skill root is then added
                // directly.
                tvSkillCheck.Items.Clear();
                tvSkillCheck.ItemsSource = null;
                tvSkillCheck.Items.Add(mitarbeiterWindow.SpeichernMitarbeiter.SkillVM);
            }
            catch (Exception ex)
            {
                // BeginInvoke shows the error after the current handler returns, and any step
                // after the failing one is skipped.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(ex.Message, SuiteI18N.Res("MsgFehler"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }));
            }
        }

        private void RefreshCalendarEntryTypes()
        {
            // The list is cleared first so that it stays empty unless user-defined is chosen.
            // IsChecked is a nullable bool, so a null state still binds the list.
            lstvAbsencesAuthorise.ItemsSource = null;
            if (rbtnUserDefined.IsChecked == false)
            {
                return;
            }
            lstvAbsencesAuthorise.ItemsSource = mitarbeiterWindow.SpeichernMitarbeiter.ListAbsencesAuthorise;
        }

        #region GridView Sorting

        private void lstResponsibilities_Click(object sender, RoutedEventArgs e)
        {
        }

        private void lstAbsences_Click(object sender, RoutedEventArgs e)
        {
        }

        private void lstAbsenceExclusions_Click(object sender, RoutedEventArgs e)
        {
        }

        private void lstSkills_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region on selection, checked changed
        private void lstvAbsencesAuthorise_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void rbtnSelected_Checked(object sender, RoutedEventArgs e)
        {
            // Before the control is loaded, only the flag is set. Flags set during the first load
            // are reset in UserControl_Loaded.
            if(this.IsLoaded)
            {
                this.RefreshCalendarEntryTypes();
            }
            isChangedUserDefinedApproval = true;
        }

        #endregion

        #region AddUser/DeleteUser
        /// <summary>
        /// SelectUsers öffnen
        /// </summary>
        private void AddUser_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Shows the picker and disables the window's buttons and other tabs. Only
        /// toolsSelectUser_ListUserIsSet enables them again.
        /// </summary>
        private void AddUser_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Auswahl User Control
            this.toolsSelectUser.Visibility = Visibility.Visible;

            // Buttons auf dem Haupfenster deaktiveren
            mitarbeiterWindow.btnUebernehmen.IsEnabled = false;
            mitarbeiterWindow.btnSpeichern.IsEnabled = false;
            mitarbeiterWindow.btnAbbrechen.IsEnabled = false;

            // Tabitems auf dem Hauptfenster deaktiveren
            mitarbeiterWindow.tabInformationen.IsEnabled = false;
            mitarbeiterWindow.tabUrlaubsdaten.IsEnabled = false;
            mitarbeiterWindow.tabBerachtigungen.IsEnabled = false;
            mitarbeiterWindow.tabDatenfelder.IsEnabled = false;
            mitarbeiterWindow.tabMemo.IsEnabled = false;
        }

        /// <summary>
        /// Ausschluss Benutzer löschen aus der AusschlussListe löschen
        /// </summary>
        private void DeleteUser_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Deleting is possible only while an excluded user is selected.
            e.CanExecute = lstvExclusionUser != null && lstvExclusionUser.SelectedItem != null;
        }

        private void DeleteUser_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The selection is copied first, because removing items from the bound list changes
            // SelectedItems while it is being enumerated.
            List<AbsenceUser> list = new List<AbsenceUser>();
            foreach (var item in lstvExclusionUser.SelectedItems)
            {
                list.Add((AbsenceUser)item);
            }
            foreach (AbsenceUser item in list)
            {
                mitarbeiterWindow.SpeichernMitarbeiter.ListExclusionUsers.Remove(item);
            }
        }

        private void toolsSelectUser_ListUserIsSet(object sender, RoutedEventArgs e)
        {

            // Gewählter User der Ausschlussliste hinzu fügen
            if (toolsSelectUser.SelectedUser != null)
            {
                // The chosen user is reloaded by ID before being added. With no selection, the
                // picker just closes and the window is unlocked.
                mitarbeiterWindow.SpeichernMitarbeiter.ListExclusionUsers.Add(Facade.Instance.GetUser(toolsSelectUser.SelectedUser.ID));
            }

            // Auswahl User Control
            toolsSelectUser.Visibility = Visibility.Hidden;

            // Buttons auf dem Haupfenster aktiveren
            mitarbeiterWindow.btnUebernehmen.IsEnabled = true;
            mitarbeiterWindow.btnSpeichern.IsEnabled = true;
            mitarbeiterWindow.btnAbbrechen.IsEnabled = true;

            // Tabitems auf dem Hauptfenster aktiveren
            mitarbeiterWindow.tabInformationen.IsEnabled = true;
            mitarbeiterWindow.tabUrlaubsdaten.IsEnabled = true;
            mitarbeiterWindow.tabBerachtigungen.IsEnabled = true;
            mitarbeiterWindow.tabDatenfelder.IsEnabled = true;
            mitarbeiterWindow.tabMemo.IsEnabled = true;
        }

        #endregion

        private void tvSkillCheck_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {

        }

        private void toolsSelectUser_NewOpenUserControl(object sender, RoutedEventArgs e)
        {
            try
            {
                // The list is rebuilt each time the picker opens: the employee's own ID plus every
                // excluded ID. For employee 7 with exclusions 3 and 9, it holds 7, 3 and 9. Errors
                // are logged, not shown.
                toolsSelectUser.BusyUserIDList.Clear();
                // fremder Benutzer/ aktueller Benutzer
                toolsSelectUser.BusyUserIDList.Add(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID);

                // Alle Ausgeschlossenen Benutzer hinzufügen
                foreach (var item in mitarbeiterWindow.SpeichernMitarbeiter.ListExclusionUsers)
                {
                    toolsSelectUser.BusyUserIDList.Add(item.ID);
                }
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex);
            }
        }

        private void numEntryApprovalCount_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any value change counts, including one back to the original value.
            isChangeEntryApprovalCount = true;
        }
    }
}
