/*
 * Handles the main window's ribbon: tab-switch buttons, toolbar links, logout, the unit-alias
 * picker and routed-command pairs. Most commands come as a CanExecute/Executed pair: CanExecute
 * combines permission flags (mayAdmGS, mayAdmZEGS, mayPrintReports and others), login state and
 * tab visibility. Executed either opens a modal dialog owned by this window or brings a tab
 * forward with TabSelect, in some cases after calling that tab's load method. Changes that touch
 * planning data are pushed to masterTabUM through GridReloadDispatcher.ReloadFlexGridControl with
 * a reload type. Nearly every handler catches all exceptions and passes them to
 * AppLogManager.Error instead of letting them escape the handler.
 */
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data;
using EvroLor.Utils.Data.BL;
using Evrolor.Common;
using Evrolor.Common.WPF;
using Evrolor.Suite.Core;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;
using Evrolor.Zeiterfassung.Data;
using QuavaTor.Businnes;
using QuavaTor.DataFlexGrid;
using QuavaTor.MWTabs;
using Microsoft.Exchange.WebServices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Effects;
using ClosedXML.Excel;
using QuavaTor.Common;
using System.ServiceProcess;
using System.Windows.Media.Animation;
using System.Text.Json;
using QuavaTor.DataFlexGrid;
using QuavaTor.Common;
using System.Windows.Documents;
using System.Windows.Ink;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow
    {

        #region ToolsControle

        /// <summary>
        /// Benuzter Mitarbeiter ALIAS wurde ausgewählt;
        /// der Mitarbeiter wird der selektierten Abteilung hinzugfügt
        /// Vor dem hinzufügen, wird geprüft ob der Mitarbeiter in der Selektierten Abteilung existiert.
        /// Ist dies der fall, wird der Mitarbeiter nicht erneut hinzugefügt und der Benutzer wird darauf hingewiesen.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolsControlListUnit_IsSelectedUnit(object sender, RoutedEventArgs e)
        {

            try
            {
                // The WaitCursor object lives for the whole block and is disposed when the block
                // ends, including when an exception leaves it.
                using (new WaitCursor())
                {
                    // With no unit selected the alias step is skipped, but the tool list is still
                    // collapsed and the delete check below still runs.
                    if (toolsControlListUnit.selectedUnitVM != null)
                    {
                        // The selected list item is cast to Mitarbeiter. A non-Mitarbeiter item
                        // throws InvalidCastException. An empty selection gives null, which throws
                        // at the first ID access below. The outer catch logs both cases.
                        Mitarbeiter tmpMitarbeiter = (Mitarbeiter)tabAbteilungenRessourcen.lstUserList.SelectedItem;

                        //Trage für die ausgwählteOrgaUnit einen Alias ein.

                        bool userExistsLocal = false;
                        // A duplicate needs both the same user ID and the same org unit ID. For
                        // example, if user 7 already has an alias in unit 3, picking unit 5 adds a
                        // new one, while picking unit 3 again only shows the message.
                        foreach (Mitarbeiter tmpUser in GlobalCache.Instance.mitarbeiterAlias)
                        {
                            if (tmpUser.ID == tmpMitarbeiter.ID &&
                                tmpUser.OrgUnit.ID == toolsControlListUnit.selectedUnitVM.UnitID)
                            {
                                userExistsLocal = true;
                                break;
                            }
                        }

                        if (userExistsLocal == false)
                        {
                            // The new alias is first stored through Facade as a Flexible
                            // assignment with level None. It is then added to GlobalCache and to
                            // the tree visual, and only after that is the grid reloaded, so the
                            // reload runs once the cache already holds the entry.
                            Facade.Instance.SetUserOrganisationalUnit(tmpMitarbeiter.ID, toolsControlListUnit.selectedUnitVM.UnitID, UnitUserType.Flexible, (int)UnitLevelType.None, 0, true);

                            //Abteilungsbenutzer in globalen Cache hinzufügen, für Ressourcendarstellung
                            GlobalCache.Instance.AddMitarbeiter(tmpMitarbeiter.ID, toolsControlListUnit.selectedUnitVM.UnitID, true);

                            tabAbteilungenRessourcen.addUserToVisual(tmpMitarbeiter.ID, toolsControlListUnit.selectedUnitVM.UnitID, true);

                            // The list carries only ExterneChangedVariant.All, unlike the holiday
                            // handler further down, which passes FeiertageChanged alone.
                            List<ExterneChangedVariant> tmpListExterneChangedVariant = new List<ExterneChangedVariant>();
                            tmpListExterneChangedVariant.Add(ExterneChangedVariant.All);

                            GridReloadDispatcher.ReloadFlexGridControl(masterTabUM, ReloadTyp.ExterneEventRefresh, tmpListExterneChangedVariant);
                        }
                        else
                        {
                            // Both the dialog title and the message text come from SuiteI18N
                            // resource keys.
                            string controlTitel = SuiteI18N.Res("UMTitleSuite");
                            MessageBox.Show(SuiteI18N.Res("DialogMitarbeiterMessageAliasExistiertBereits"), controlTitel, MessageBoxButton.OK, MessageBoxImage.Information);
                        }

                    }
                    //Sichtbarkeit aktualisieren
                    toolsControlListUnit.Visibility = Visibility.Collapsed;
                    // Runs whether or not an alias was added. The tree control passes itself as
                    // the argument to its own delete check.
                    tabAbteilungenRessourcen.abteilungenTreeControl.CheckUnitForDelete(tabAbteilungenRessourcen.abteilungenTreeControl);
                }
            }
            catch (Exception ex)
            {
                // An exception before the Visibility line skips it, so the tool list then stays
                // visible.
                AppLogManager.Error(ex);
            }
        } 
        #endregion

        #region Toolbar: Wawi, Twitter, LinkedIn, YouTube

        /// <summary>
        /// The web address is handed to Process.Start. A failure such as no handler for the address
        /// is only logged.
        /// </summary>
        private void btnWAWIKaufen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("https://shop.vendor.example/");
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        #endregion

        #region RibbonWindow

        /// <summary>
        /// Runs after the window's first render, in two independent try blocks. A failed NFC init
        /// is logged and does not stop the version check that follows.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            try
            {
                InitNFC();
            }
            catch (System.Exception ex)
            {
                // The log text adds the exception's own message after a fixed hint.
                string noNfcInfo = "no NFC driver found...; Windows message:" + ex.Message;
                AppLogManager.Error(ex,noNfcInfo);
            }
            //Compatibility DB-Update
            //Auf neueste Veröffentlichung aktualisieren, falls die eigenen Daten veraltet sind

            try
            {
                // A false result logs at Important level, shuts the application down and closes
                // this window. An exception thrown by the check is only logged, and the
                // application keeps running.
                if (UpdateVersionPruefen() == false)
                {
                    AppLogManager.Important("UpdateVersionPrüfen ist false. Application Shutdown!");
                    Application.Current.Shutdown();
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }

        }

        /// <summary>
        /// Setting SelectedItem switches the ribbon to that tab. RibbonMenu_SelectionChanged below,
        /// which reacts to the Ribbon's selection, then decides which content tab to show.
        /// </summary>
        private void BtnTabQuavaTor_Click(object sender, RoutedEventArgs e)
        {
            this.RibbonMenu.SelectedItem = RTabQuavaTor;
        }
        private void BtnTabPersonalplanung_Click(object sender, RoutedEventArgs e)
        {
            this.RibbonMenu.SelectedItem = RTabPersonalPlanung;
        }
        private void BtnTabUrlaubsmanager_Click(object sender, RoutedEventArgs e)
        {
            this.RibbonMenu.SelectedItem = RTabUrlaubsManager;

        }
        private void BtnTabZeiterfassung_Click(object sender, RoutedEventArgs e)
        {
            this.RibbonMenu.SelectedItem = RTabZeiterfassung;
        }
        private void BtnTabWarenwirtschaft_Click(object sender, RoutedEventArgs e)
        {
        }
        private void BtnTabProjektManager_Click(object sender, RoutedEventArgs e)
        {
        }
        private void BtnTabQuavaTorInformationen_Click(object sender, RoutedEventArgs e)
        {
            // Only brings the tab forward. Unlike the three information tabs below, this one gets
            // no Init call.
            TabSelect(TabQuavaTorInformationen);
        }
        private void BtnTabPPInformationen_Click(object sender, RoutedEventArgs e)
        {
            // Init receives zePath and infoBoardPath again on every click, before the tab is
            // selected.
            tabPPInformationen.Init(zePath, infoBoardPath);
            TabSelect(TabPPInformationen);
        }
        private void BtnTabUMInformationen_Click(object sender, RoutedEventArgs e)
        {
            tabUMInformationen.Init(zePath, infoBoardPath);
            TabSelect(TabUMInformationen);
        }
        private void BtnTabZEInformationen_Click(object sender, RoutedEventArgs e)
        {
            tabZEInformationen.Init(zePath, infoBoardPath);
            // The same Init for this tab also runs from RibbonMenu_SelectionChanged, but there
            // only when the tab was hidden, and after selecting it.
            TabSelect(TabZEInformationen);
        }
        #endregion

        #region Toolbar: Abmelden, Hilfe
        /// <summary>
        /// Internal, so other classes can start a logout. The steps run in sequence and an
        /// exception stops the rest, leaving only the steps already done applied.
        /// </summary>
        internal void MenuLogout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Einstellungen werden gespeichert
                if (Facade.Instance != null)
                {
                    // The settings are saved before li and loggedUser are set to null below. The
                    // whole block only runs while Facade.Instance exists.
                    SaveSettingsAfterLogout();

                    // Permission checks such as EigeneEinstellungenRibbon_CanExecute and
                    // UpdateRibbon_CanExecute test li for null, so from here on those commands
                    // report false.
                    li = null;

                    //Solange wir noch keinen allgemeingültigen NEWUSER in der UserTabelle haben, Instanz auf null kippen.
                    loggedUser = null;

                    // The edit-mode visibility is collapsed only inside the Facade check, together
                    // with the user references.
                    editiermodusVisibility = Visibility.Collapsed;
                }

                // The sync timer is stopped outside the Facade check, so it stops even when no
                // Facade instance exists.
                calculationWorksSyncTimer.Stop();

                // This flag is set to true here and is not reset anywhere in this handler.
                isInLogoutProcess = true;

                // The logout menu item stays disabled when this handler ends. Nothing here enables
                // it again.
                MenuLogout.IsEnabled = false;

                //StatusBar muss restlos geleer werden
                txtStatusMessage.Text = string.Empty;

                toolsControlListUser.Visibility = Visibility.Collapsed;

                // The per-user resets run in this order: the department tree, the vacation-year
                // worker, the resources tab, the master tab, and finally the window's own state.
                masterTabUM.abteilungenTreeControl.ResetAllInstances();

                GlobalCache.Instance.globalWorkers.workerEnsureVacationYear_Stop();

                tabAbteilungenRessourcen.ResetToNewLoginUser();
                masterTabUM.ResetToNewLoginUser();

                ResetToNewLoginUser();

                //SyncServices Settings werden aus der DB nachgeladen
                tabSyncServicesEinstellungen.LogoutRefresh();

                //Alle Tabs schließen.
                SetAllTabs(Visibility.Collapsed);
            }
            catch (Exception ex)
            {
                // An exception here leaves every later step undone, including closing the tabs.
                AppLogManager.Error(ex);
            }
        }

        private void MenuTwitter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The follow link is passed to Process.Start. Failures are only logged.
                Process.Start("https://twitter.com/intent/follow?ref_src=twsrc%5Etfw&region=follow_link&screen_name=VendorNews&tw_p=followbutton");
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void MenuLinkedIn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The profile page is opened through Process.Start. Failures are only logged.
                Process.Start("https://www.linkedin.com/in/example-vendor/");
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void MenuYouTube_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The video page is opened through Process.Start. Failures are only logged.
                Process.Start("https://www.youtube.com/user/ExampleVendor/videos");
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void MenuFacebook_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The page is opened through Process.Start. Failures are only logged.
                Process.Start("https://www.facebook.com/ExampleVendor/");
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void MenuSupport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ShowDialog blocks this handler until the support window closes. Its Owner is the
                // window that contains this control.
                WndSupport tmpWndSupport = new WndSupport();
                tmpWndSupport.Owner = Window.GetWindow(this);
                tmpWndSupport.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void MenuUeber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The "about" entry opens a web page through Process.Start instead of a dialog.
                Process.Start("https://www.vendor.example/");
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void panelHilfe_LostFocus(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        #region Ribbon stuff
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Forwards the sender and the arguments unchanged to the master tab's own search
            // handler.
            this.masterTabUM.btnSearch_Click(sender, e);
        }

        private void btnSearchClear_Click(object sender, RoutedEventArgs e)
        {
            // The ribbon clear button reuses the master tab's clear handler.
            this.masterTabUM.btnClear_Click(sender, e);
        }

        private void RibbonTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only marks the search text as changed. The search itself runs when btnSearch is
            // clicked.
            this.masterTabUM.txtSearchIsChanged = true;
        }

        private void RibbonTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // While the ribbon text box has focus, Enter triggers btnSearch because it is the
            // default button. LostFocus below undoes this.
            this.btnSearch.IsDefault = true;
        }

        private void RibbonTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            this.btnSearch.IsDefault = false;
        }

        private void RibbonBtnTerminLeisten_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // && binds tighter than ||, so this reads: masterTabUM set, AND (worker finished
                // AND tab visible, OR tab hidden), AND datebar administration enabled. For
                // example, a visible tab with the worker still running gives false, while a hidden
                // tab ignores the worker.
                e.CanExecute = masterTabUM != null && (FillHistorischeArbeitszeitenWorkerIsFinished && MasterTabUMIsVisible || MasterTabUMIsVisible == false) && IsEnableDatebarsAdministration;
            }
            catch (Exception ex)
            {
                // If an exception is thrown, e.CanExecute keeps its default of false, so the
                // command stays disabled. The same holds for every CanExecute handler below.
                AppLogManager.Error(ex);
            }
        }

        private void RibbonBtnTerminLeisten_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                WndTerminLeisten wndTerminLeisten = new WndTerminLeisten();
                wndTerminLeisten.Owner = GetWindow(this);
                wndTerminLeisten.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void RibbonBtnSyncNow_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Unlike the datebar command, synchronising needs the master tab to be visible and
                // the historical-hours worker to be finished.
                e.CanExecute = masterTabUM != null && MasterTabUMIsVisible && FillHistorischeArbeitszeitenWorkerIsFinished;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void RibbonBtnSyncNow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Only a Synchronize reload of the master grid, with no list of changed variants.
                GridReloadDispatcher.ReloadFlexGridControl(masterTabUM, ReloadTyp.Synchronize);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void RibbonBtnShowUMTab_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Enabled once the worker has finished, or whenever no full grid reload is
                // pending.
                e.CanExecute = FillHistorischeArbeitszeitenWorkerIsFinished || NeedReloadFlexGridAll == false;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void RibbonBtnShowUMTab_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // This handler has no try/catch. TabSelect runs only when the vacation tab is not
            // already visible.
            if (TabUM != null && TabUM.IsVisible == false)
            {
                TabSelect(TabUM);
            }
        }

        public void SelectTabSyncService()
        {
            // Two selections in sequence: the sync services tab first, then its settings tab last.
            this.TabSelect(this.TabQuavaTorSyncDienste);
            this.TabSelect(this.tabSyncServicesEinstellungen);
        }

        private void galleryStartDialogs_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Unlike the other handlers, this has no try/catch. loggedUser and
            // ersteDialog.SelectedErsteDialog must both be set whenever the gallery selection
            // changes. The dialog id is stored as a string under the ErsteDialog key, which UserIsLogged reads.
            Facade.Instance.SetUserSettings(loggedUser.ID, UserSettingsEnum.ErsteDialog.ToString(), ersteDialog.SelectedErsteDialog.id.ToString());
        }



        private void MitarbeiterHinzufuegenRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Requires the resources tab to be visible, the global admin right, a selected
                // unit node, and unit administration rights on that node.
                e.CanExecute = tabAbteilungenRessourcen != null && tabAbteilungenRessourcen.IsVisible && mayAdmGS && tabAbteilungenRessourcen.SelectedNodeVM != null && tabAbteilungenRessourcen.canUnitAdministrate;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void MitarbeiterHinzufuegenRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {

                // The upper-case member is tested and selected, while the lower-case one is loaded
                // first. Both steps are skipped when the tab is already visible.
                if (TabAbteilungenRessourcen != null && TabAbteilungenRessourcen.IsVisible == false)
                {
                    tabAbteilungenRessourcen.TabAbteilungenRessourcenLoaded();
                    this.TabSelect(TabAbteilungenRessourcen);
                }
                // The employee dialog opens for the UnitID of the currently selected tree node.
                WndMitarbeiter tmpWndMitarbeiter = new WndMitarbeiter(tabAbteilungenRessourcen.SelectedNodeVM.UnitID);
                tmpWndMitarbeiter.Owner = this;
                tmpWndMitarbeiter.ShowDialog();

                //Prüfe auf Löschmöglichkeit und Editierbarkeit 
                tabAbteilungenRessourcen.UeberpruefeBearbeitenRecht_Unit();
                tabAbteilungenRessourcen.abteilungenTreeControl.CheckUnitForDelete(tabAbteilungenRessourcen.abteilungenTreeControl);
                tabAbteilungenRessourcen.UeberpruefeBearbeitenRecht_User();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void AbteilungenRessourcenRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Depends only on the tab's CanEditGS value and not on its visibility.
                e.CanExecute = tabAbteilungenRessourcen != null && tabAbteilungenRessourcen.CanEditGS;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void AbteilungenRessourcenRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Loads and shows the resources tab only when it is hidden. A visible tab is left
                // as it is.
                if (TabAbteilungenRessourcen != null && TabAbteilungenRessourcen.IsVisible == false)
                {
                    tabAbteilungenRessourcen.TabAbteilungenRessourcenLoaded();
                    TabSelect(TabAbteilungenRessourcen);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void GlobaleEinstellungenRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = mayAdmGS;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void GlobaleEinstellungenRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                WndGlobaleEinstellungenPP tmpWndGlobaleEinstellungenPP = new WndGlobaleEinstellungenPP();
                tmpWndGlobaleEinstellungenPP.Owner = Window.GetWindow(this);
                tmpWndGlobaleEinstellungenPP.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void ZEEinstellungenRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = mayAdmZEGS;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void ZEEinstellungenRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The settings control is loaded before its tab is selected.
                this.tabUcZeGlobaleEinstellungen.UcZeGlobaleEinstellungenLoaded();
                this.TabSelect(TabZEGlobaleEinstellungenLoaded);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void GruppenRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = mayAdmGS;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void GruppenRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                TabSelect(TabGruppen);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }

        }

        private void BerichteRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = mayPrintReports;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void BerichteRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The report window opens with BerichtContext.Mein.
                WndBerichte tmpBerichte = new WndBerichte(BerichtContext.Mein);
                tmpBerichte.Owner = Window.GetWindow(this);
                tmpBerichte.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }

        }

        private void BerichtePlanungRibbonCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Planning reports use their own right, mayReportPlanung, separate from
                // mayPrintReports above.
                e.CanExecute = mayReportPlanung;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void BerichtePlanungRibbonCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                WndBerichtePlanung tmpWndBerichtePlanung = new WndBerichtePlanung();
                tmpWndBerichtePlanung.Owner = Window.GetWindow(this);
                tmpWndBerichtePlanung.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void AbwesenheitenKonfigurierenRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = mayAdmGS;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void AbwesenheitenKonfigurierenRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                WndAbwesenheiten tmpWndAbwesenheiten = new WndAbwesenheiten();
                tmpWndAbwesenheiten.Owner = Window.GetWindow(this);

                tmpWndAbwesenheiten.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void FeiertageKonfigurierenRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = mayAdmGS;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void FeiertageKonfigurierenRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                WndFeiertage tmpWndFeiertage = new WndFeiertage();
                tmpWndFeiertage.Owner = Window.GetWindow(this);
                tmpWndFeiertage.ShowDialog();
                // The grid reload with FeiertageChanged runs after every close of the holiday
                // dialog. Unlike the request dialog below, no check for saved changes comes first.
                GridReloadDispatcher.ReloadFlexGridControl(masterTabUM, ReloadTyp.ExterneEventRefresh, new List<ExterneChangedVariant> { ExterneChangedVariant.FeiertageChanged });
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void AntragNeuRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Needs li set and a LoggedUser.ID above zero, so ID 0 is excluded here. The
                // update, license and admin password commands, by contrast, accept ID 0.
                e.CanExecute = li != null && li.LoggedUser.ID > 0 && masterTabUM != null && masterTabUM.IsVisible;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void AntragNeuRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The entry dialog gets a one-element list holding the logged user's ID, with
                // start and end both set to the current time.
                var tmpCalendarEntry = new WndCalendarEntry(new List<ulong> { li.LoggedUser.ID }, System.DateTime.Now, System.DateTime.Now);
                tmpCalendarEntry.Owner = Window.GetWindow(this);
                tmpCalendarEntry.ShowDialog();
                // The grid reloads only when the dialog reports a save, and then only the
                // temporary cache entries.
                if (tmpCalendarEntry.IsSavedSomething)
                {
                    using (new WaitCursor())
                    {
                        GridReloadDispatcher.ReloadFlexGridControl(masterTabUM, ReloadTyp.GlobalCacheTemporaryEntrys);
                    }
                }

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }

        }

        #endregion

        #region RibbonMenu

        private void RibbonMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The sender is cast to Ribbon and its selection to RibbonTab. A null selection
                // matches no branch, and a non-RibbonTab selection throws an exception that is
                // logged below.
                RibbonTab tmpTab = (RibbonTab)((Ribbon)sender).SelectedItem;
                if (tmpTab == RTabPersonalPlanung)
                {
                    // The planning ribbon tab loads and shows the resources tab, but only when it
                    // is hidden.
                    if (TabAbteilungenRessourcen != null && TabAbteilungenRessourcen.IsVisible == false)
                    {
                        tabAbteilungenRessourcen.TabAbteilungenRessourcenLoaded();
                        TabSelect(TabAbteilungenRessourcen);
                    }
                }
                else if (tmpTab == RTabUrlaubsManager)
                {
                    if (TabUM != null && TabUM.IsVisible == false)
                    {
                        TabSelect(TabUM);
                    }
                }
                else if (tmpTab == RTabZeiterfassung)
                {
                    // The order here is select first, then Init. Init only runs when the
                    // information tab was hidden.
                    if (TabZEInformationen != null && TabZEInformationen.IsVisible == false)
                    {
                        TabSelect(TabZEInformationen);
                        tabZEInformationen.Init(zePath, infoBoardPath);
                    }
                }
                else if (tmpTab == RTabQuavaTor)
                {
                    // The main ribbon tab shows its information tab without any Init call.
                    if (TabQuavaTorInformationen != null && TabQuavaTorInformationen.IsVisible == false)
                    {
                        TabSelect(TabQuavaTorInformationen);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void ZeitprofileRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Time profiles and shifts both need the time-tracking admin right and the active
                // shift module.
                e.CanExecute = mayAdmZEGS && ModulSchichtenAktiv;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void ZeitprofileRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                TabSelect(TabZeitProfile);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void SchichtenRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = mayAdmZEGS && ModulSchichtenAktiv;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void SchichtenRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                TabSelect(TabSchichten);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void EigeneEinstellungenRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Personal settings only need li to be set, with no further right.
                e.CanExecute = li != null;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void EigeneEinstellungenRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                WndLokalEinstellungen wndLokalEinstellungen = new WndLokalEinstellungen();
                wndLokalEinstellungen.Owner = Window.GetWindow(this);
                wndLokalEinstellungen.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void AbteilungHinzufuegenRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Same conditions as adding an employee, except that the global admin right
                // mayAdmGS is not required.
                e.CanExecute = tabAbteilungenRessourcen != null && tabAbteilungenRessourcen.IsVisible && tabAbteilungenRessourcen.SelectedNodeVM != null && tabAbteilungenRessourcen.canUnitAdministrate;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void AbteilungHinzufuegenRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The dialog receives the selected node's UnitID together with the fixed text
                // "NEWUNIT".
                WndAbteilung wndAbteilung = new WndAbteilung(this.tabAbteilungenRessourcen.SelectedNodeVM.UnitID, "NEWUNIT");
                // The tree control's handler is subscribed before ShowDialog, so an add event
                // raised while the modal dialog is open reaches the tree.
                wndAbteilung.EventAddAbteilung += tabAbteilungenRessourcen.abteilungenTreeControl.fensterAbteilungsdaten_EventAddAbteilung;
                wndAbteilung.Owner = Window.GetWindow(this);
                wndAbteilung.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void SchichtenEinstellungenRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = mayAdmZEGS;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void SchichtenEinstellungenRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The settings tab is loaded first and then selected.
                tabZEEinstellungen.TabZEEinstellungenLoaded();
                TabSelect(TabZEEinstellungen);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void SyncDiensteRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // WPF's CommandManager re-queries CanExecute on input and focus changes, so each
                // requery reads this global parameter through Facade. Only the exact text "1"
                // enables the command.
                e.CanExecute = mayAdmGS && Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.SyncDiensteAktiv), true) == "1";
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void SyncDiensteRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                TabSelect(TabQuavaTorSyncDienste);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void UpdateRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Examples: li with ID 0 enables the command without mayAdmGS; ID 5 needs
                // mayAdmGS; li null gives false.
                e.CanExecute = li != null && (li.LoggedUser.ID == 0 || mayAdmGS);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void UpdateRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The administration tab is selected before the update settings are loaded through
                // the static TabSuiteEinstellungenStatic holder.
                TabSelect(TabQuavaTorAdministration);
                TabSuiteEinstellungenStatic.tabSuiteEinstellungen.LoadSuiteUpdateSettings();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void LizenzenRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Same rule as the update command, but with the license right mayAdmLicenses
                // instead of mayAdmGS.
                bool tmpCanExecute = false;
                if (li != null)
                {
                    if (li.LoggedUser.ID == 0 || mayAdmLicenses)
                    {
                        tmpCanExecute = true;
                    }
                }

                e.CanExecute = tmpCanExecute;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void LizenzenRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The license window is created with the argument true and shown as a modal
                // dialog.
                WndLizenzen wndLizenzen = new WndLizenzen(true);
                wndLizenzen.Owner = Window.GetWindow(this);
                wndLizenzen.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void AdminPasswortRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // This check tests loggedUser rather than li. Either user ID 0 or mayAdmGS enables
                // the command, and mayAdmGS alone is enough even with no logged user.
                e.CanExecute = (loggedUser != null && loggedUser.ID == 0) || mayAdmGS;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        #endregion
    }
}
