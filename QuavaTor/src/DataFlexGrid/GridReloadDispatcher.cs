/*
 * Routes reload requests for a master tab's grid panel to a fixed sequence of panel refresh steps
 * chosen by the reload kind. ReloadFlexGridControl suppresses the grid tooltip and pauses both
 * sync timers. It then runs the matching private routine, most of them under a wait cursor, and
 * afterwards restarts the timers. Change-driven reloads carry a list of change variants, which are
 * sorted and routed one by one through OneLocalPropertyChanged to a narrower refresh. While the
 * tab is hidden, external changes are queued on the tab and a main-window flag is raised instead
 * of redrawing. Many routines share the order: reset objects, update cache, refresh strength data,
 * display entry panel.
 */
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.Services;
using Evrolor.Common;
using Evrolor.Common.WPF;
using System;
using System.Collections.Generic;
using System.Windows;

namespace QuavaTor.DataFlexGrid
{
    /// <summary>
    /// Stateless dispatcher: every member is static and works only on the MasterTabUM or
    /// DataGridPanel passed in, plus the Facade and GlobalCache singletons.
    /// </summary>
    public class GridReloadDispatcher
    {
        /// <summary>
        /// Entry point for every grid reload. actions is read only by LocalPropertyChanged and
        /// ExterneEventRefresh, and parametar only by ExterneEventRefresh. Other reload kinds
        /// ignore both.
        /// </summary>
        public static void ReloadFlexGridControl(MasterTabUM masterTab, ReloadTyp reloadTyp, List<ExterneChangedVariant> actions = null, object parametar = null)
        {
            try
            {
                DataGridPanel gridPanel = masterTab.dataGridPanel;
                // The tooltip stays suppressed for the whole reload and is switched back on after
                // the switch.
                masterTab.mainWindow.FlexGridToolTipIsStop = true;
                // Both sync timers are paused here so they stay stopped while the grid is being
                // rebuilt. They are started again after the switch.
                if (gridPanel.mainWindow.calculationWorksSyncTimer.IsEnabled)
                {
                    masterTab.mainWindow.calculationWorksSyncTimer.Stop();
                }
                if (gridPanel.mainWindow.entriesSyncTimer.IsEnabled)
                {
                    gridPanel.mainWindow.entriesSyncTimer.Stop();
                }

                // Start time for the elapsed-milliseconds trace printed once the routine finishes.
                DateTime t0;
                t0 = DateTime.Now;
                Console.WriteLine("*********** ReloadFlexGridControl ({0}), NEW START  *************", reloadTyp.ToString());
                // FirstLoad manages its own wait cursors, and SynchronizeNew runs without one. Any
                // value not listed falls to default, which does nothing, but the timers and
                // tooltip are still restored afterwards.
                switch (reloadTyp)
                {
                    case ReloadTyp.FirstLoad:
                        FirstLoad(masterTab);
                        break;
                    case ReloadTyp.NewLogin:
                        // The using block disposes the WaitCursor when NewLogin returns or throws.
                        using (new WaitCursor())
                        {
                            NewLogin(masterTab);
                        }
                        break;
                    case ReloadTyp.PeriodChanged:
                        using (new WaitCursor())
                        {
                            PeriodChanged(masterTab);
                        }
                        break;
                    case ReloadTyp.ChangedAbteilungSelection:
                        using (new WaitCursor())
                        {
                            ChangedAbteilungSelection(gridPanel);
                        }
                        break;
                    case ReloadTyp.EntrysReload:
                        using (new WaitCursor())
                        {
                            EntryReload(gridPanel);
                        }
                        break;
                    case ReloadTyp.FilterChanged:
                        using (new WaitCursor())
                        {
                            FilterChanged(gridPanel);
                        }
                        break;
                    case ReloadTyp.LocalPropertyChanged:
                        using (new WaitCursor())
                        {
                            LocalPropertyChanged(masterTab, actions);
                        }
                        break;
                    case ReloadTyp.Synchronize:
                        using (new WaitCursor())
                        {
                            Synchronize(gridPanel);
                        }
                        break;
                    case ReloadTyp.SynchronizeNew:
                        SynchronizeNew(masterTab);
                        break;                    
                    case ReloadTyp.FullDialogReload:
                        using (new WaitCursor())
                        {
                            FullDialogReload(masterTab);
                        }
                        break;
                    case ReloadTyp.EntryTypeCheckChanged:
                        using (new WaitCursor())
                        {
                            EntryTypeCheckChanged(masterTab);
                        }
                        break;                   
                    case ReloadTyp.TerminLeistenChanged:
                        using (new WaitCursor())
                        {
                            TerminLeistenChanged(masterTab);
                        }
                        break;
                    case ReloadTyp.ExterneEventRefresh:
                        using (new WaitCursor())
                        {
                            ExterneEventRefresh(masterTab, actions, parametar);
                        }
                        break;
                    case ReloadTyp.GlobalCacheTemporaryEntrys:
                        using (new WaitCursor())
                        {
                            GlobalCacheTemporaryEntrys(masterTab);
                        }
                        break;
                    default:
                        break;
                }

                // Reached only when the chosen routine did not throw.
                masterTab.mainWindow.FlexGridToolTipIsStop = false;
                // The calculation timer is started regardless of whether it was running before the
                // reload.
                masterTab.mainWindow.calculationWorksSyncTimer.Start();
                // The setting string is compared exactly to "True", so any other value, including
                // "true", leaves the entries timer stopped.
                if (Facade.Instance.GetUserSettings(UserSettingsEnum.ISENTRYSYNC) == "True")
                {
                    masterTab.mainWindow.entriesSyncTimer.Start();
                }
                // The elapsed time is rounded to whole milliseconds. For example, 1234.6 ms prints
                // as 1235, and the {0} placeholder receives the reload kind.
                Console.WriteLine ("ReloadFlexGridControl ({0})  END: " + Math.Round((DateTime.Now - t0).TotalMilliseconds).ToString (), reloadTyp.ToString());
            }
            catch (Exception e)
            {
                // On an exception the restore steps above are skipped. The tooltip flag stays true
                // and both timers stay stopped until a later reload completes.
                AppLogManager.Error(e, LogAppModul.PlugIn);
            }
        }

        #region Privat Methoden

        /// <summary>
        /// Empties the per-user holiday list and drops the holiday cache. FullDialogReload runs
        /// right after this, so the grid does not redraw from the previous holiday data.
        /// </summary>
        private static void FeiertageChanged()
        {
            GlobalCache.Instance.FeiertageDerBenutzer.Clear();
            GlobalCache.Instance.HolidaysCache = null;
        }

        /// <summary>
        /// Full entry rebuild: reset, cache update, strength data and entry panel. It then
        /// refreshes the pending list, the pending and all-entry bindings, and the employee
        /// information panel.
        /// </summary>
        private static void GlobalCacheTemporaryEntrys(MasterTabUM masterTab)
        {
            masterTab.dataGridPanel.ResetAllObjects();
            masterTab.dataGridPanel.UpdateDataGridCache();
            masterTab.dataGridPanel.RefreshPersonalstaerkeDatten();
            masterTab.dataGridPanel.DisplayEntryPanel(true);
            masterTab.FillPendingListInBottomList(true);
            masterTab.RefreshListPendingCalendarEntryForBinding();
            masterTab.SetMitarbeiterInformationenenPanel(0, true);
            masterTab.mainWindow.masterTabUM.RefreshlistAllCalendarEntryForBinding();
        }

        /// <summary>
        /// Keeps only the logged-in user's sync objects of type neuerKalendereintrag. With none,
        /// nothing is touched. Otherwise those entries are merged into the grid before the
        /// dependent panels are refreshed.
        /// </summary>
        private static void SynchronizeNew(MasterTabUM masterTab)
        {
            List<SyncObject> syncListCalendars = SyncManager.GetAllSyncObjects(Facade.Instance.GetLoggedUser().ID).FindAll(s => s.SyncTyp == SyncTypEnum.neuerKalendereintrag);
            if (syncListCalendars.Count > 0)
            {
                masterTab.dataGridPanel.SyncEntrysInGrid(syncListCalendars);
                masterTab.dataGridPanel.RefreshPersonalstaerkeDatten();
                masterTab.FillPendingListInBottomList(true);
                masterTab.RefreshListPendingCalendarEntryForBinding();
                masterTab.SetMitarbeiterInformationenenPanel(0, true);
            }
        }

        /// <summary>
        /// Applies external changes at once when the tab is visible, or defers them when it is not.
        /// </summary>
        private static void ExterneEventRefresh(MasterTabUM masterTab, List<ExterneChangedVariant> actions, object parametar)
        {
            if (masterTab.IsVisible)
            {
                // Sorts the caller's list in place by the enum's own comparison. The variants
                // therefore run in ascending enum value order, whatever order the caller supplied.
                actions.Sort((a1, a2) => a1.CompareTo(a2));
                foreach (var actionOne in actions)
                {
                    OneLocalPropertyChanged(masterTab, actionOne, parametar);
                }
                // Everything has just been applied, so no pending full reload is signalled.
                masterTab.mainWindow.NeedReloadFlexGridAll = false;
            }
            else
            {
                // Hidden tab: NeedUserListRefresh is applied immediately and never queued. Every
                // other variant is merged into reloadActions through FlexGridUtil.AddNewAction.
                // Only the variant is kept, not parametar.
                foreach (var actionOne in actions)
                {
                    if (actionOne == ExterneChangedVariant.NeedUserListRefresh)
                    {
                        NeedUserListRefresh(masterTab);
                        continue;
                    }
                    masterTab.reloadActions = FlexGridUtil.AddNewAction(masterTab.reloadActions, actionOne);
                }
                // Signals the main window that queued reload actions are waiting for this tab.
                masterTab.mainWindow.NeedReloadFlexGridAll = true;
            }
        }

        /// <summary>
        /// Redraws the left header and strength data inside its own wait cursor, nested in the
        /// dispatcher's. The entry panel is redrawn afterwards with false. The data cache is not
        /// rebuilt.
        /// </summary>
        private static void FilterChanged(DataGridPanel gridPanel)
        {
            using (new WaitCursor())
            {
                gridPanel.DisplayLeftHeaderPanel();
                gridPanel.RefreshPersonalstaerkeDatten();
            }
            gridPanel.DisplayEntryPanel(false);
        }

        /// <summary>
        /// Saves settings, reloads the date lists from the tree control's authorised org-unit view
        /// model, and then performs a full dialog reload.
        /// </summary>
        private static void TerminLeistenChanged(MasterTabUM masterTab)
        {
            masterTab.mainWindow.SaveSettingsAfterLogout();
            masterTab.abteilungenTreeControl.GetDatelists(masterTab.abteilungenTreeControl._authOrgUnitsVM);
            FullDialogReload(masterTab);
        }

        /// <summary>
        /// Refreshes only the entry filter lists and the pending and all-entry bindings. The grid
        /// panel itself is not redrawn.
        /// </summary>
        private static void EntryTypeCheckChanged(MasterTabUM masterTab)
        {
            masterTab.RefreshFilterEntryLists();
            masterTab.RefreshListPendingCalendarEntryForBinding();
            masterTab.RefreshlistAllCalendarEntryForBinding();
        }

        /// <summary>
        /// Reached only through the KalendarView change variant.
        /// </summary>
        private static void SetKalendarView(MasterTabUM masterTab)
        {
            masterTab.dataGridPanel.SetCalendarView();
        }

        /// <summary>
        /// Complete rebuild of the grid. View settings must be loaded before SetCalendarView
        /// applies them. The headers are drawn before objects are reset and the cache is rebuilt,
        /// and strength data and the entry panel follow the cache. Unlike NewLogin, it passes false
        /// to ReloadWithOldUser.
        /// </summary>
        private static void FullDialogReload(MasterTabUM masterTab)
        {
            masterTab.dataGridPanel.LoadAnsichtEinstellungen();
            masterTab.dataGridPanel.SetCalendarView();
            masterTab.dataGridPanel.ReloadWithOldUser(false);
            masterTab.dataGridPanel.DisplayTopHeaderPanel();
            masterTab.dataGridPanel.DisplayLeftHeaderPanel();
            masterTab.dataGridPanel.ResetAllObjects();
            masterTab.dataGridPanel.UpdateDataGridCache();
            masterTab.dataGridPanel.RefreshPersonalstaerkeDatten();
            masterTab.dataGridPanel.DisplayEntryPanel(true);
            masterTab.RefreshlistAllCalendarEntryForBinding();
            masterTab.dataGridPanel.CornerEinsteleln();
            VariousServices.ResetTheme();

            // Ends by calling ChangeValue on the tree control's single-selection field.
            masterTab.abteilungenTreeControl.janain_AuswahlEinzeln.ChangeValue();
        }

        /// <summary>
        /// Redraws the left header, the strength data and the entry panel (with false) without
        /// rebuilding the data cache.
        /// </summary>
        private static void ChangedAbteilungSelection(DataGridPanel gridPanel)
        {
            gridPanel.DisplayLeftHeaderPanel();
            gridPanel.RefreshPersonalstaerkeDatten();
            gridPanel.DisplayEntryPanel(false);
        }

        /// <summary>
        /// Rebuilds objects and cache, redraws strength data and the entry panel, then resets the
        /// information panel through the main window's master tab.
        /// </summary>
        private static void EntryReload(DataGridPanel gridPanel)
        {
            gridPanel.ResetAllObjects();
            gridPanel.UpdateDataGridCache();
            gridPanel.RefreshPersonalstaerkeDatten();
            gridPanel.DisplayEntryPanel(true);
            gridPanel.mainWindow.masterTabUM.SetMitarbeiterInformationenenPanel(0, true);
        }

        /// <summary>
        /// Same rebuild as EntryReload, but it finishes by refreshing the all-entry binding instead
        /// of the information panel.
        /// </summary>
        private static void Synchronize(DataGridPanel gridPanel)
        {

            gridPanel.ResetAllObjects();
            gridPanel.UpdateDataGridCache();
            gridPanel.RefreshPersonalstaerkeDatten();
            gridPanel.DisplayEntryPanel(true);
            gridPanel.mainWindow.masterTabUM.RefreshlistAllCalendarEntryForBinding();
        }

        /// <summary>
        /// Same sequence as FullDialogReload, with true passed to ReloadWithOldUser. Console
        /// timings A to K are all measured from t0, so each value is cumulative.
        /// </summary>
        private static void NewLogin(MasterTabUM masterTab)
        {
            Console.WriteLine("NewLogin START");
            DateTime t0 = DateTime.Now;
            masterTab.dataGridPanel.LoadAnsichtEinstellungen();
            masterTab.dataGridPanel.SetCalendarView();
            Console.WriteLine("NewLogin A: " + Math.Round((DateTime.Now - t0).TotalMilliseconds).ToString());
            masterTab.dataGridPanel.ReloadWithOldUser(true);
            Console.WriteLine("NewLogin B: " + Math.Round((DateTime.Now - t0).TotalMilliseconds).ToString());
            masterTab.dataGridPanel.DisplayTopHeaderPanel();
            Console.WriteLine("NewLogin C: " + Math.Round((DateTime.Now - t0).TotalMilliseconds).ToString());
            masterTab.dataGridPanel.DisplayLeftHeaderPanel();
            Console.WriteLine("NewLogin D: " + Math.Round((DateTime.Now - t0).TotalMilliseconds).ToString());
            masterTab.dataGridPanel.ResetAllObjects();
            Console.WriteLine("NewLogin E: " + Math.Round((DateTime.Now - t0).TotalMilliseconds).ToString());
            masterTab.dataGridPanel.UpdateDataGridCache();
            Console.WriteLine("NewLogin F: " + Math.Round((DateTime.Now - t0).TotalMilliseconds).ToString());
            masterTab.dataGridPanel.RefreshPersonalstaerkeDatten();
            Console.WriteLine("NewLogin G: " + Math.Round((DateTime.Now - t0).TotalMilliseconds).ToString());
            masterTab.dataGridPanel.DisplayEntryPanel(true);
            Console.WriteLine("NewLogin H: " + Math.Round((DateTime.Now - t0).TotalMilliseconds).ToString());
            masterTab.RefreshlistAllCalendarEntryForBinding();
            Console.WriteLine("NewLogin I: " + Math.Round((DateTime.Now - t0).TotalMilliseconds).ToString());
            masterTab.dataGridPanel.CornerEinsteleln();
            Console.WriteLine("NewLogin J: " + Math.Round((DateTime.Now - t0).TotalMilliseconds).ToString());

            // For calendar start type 3, the theme is not reset here; instead a LayoutUpdated
            // handler is attached to scrEntry. The += adds one more subscription on each call that
            // takes this branch.
            if (masterTab.dataGridPanel.tempKalendarStartTyp == 3)
            {
              masterTab.dataGridPanel.scrEntry.LayoutUpdated += masterTab.dataGridPanel.scrEntry_LayoutUpdated;
            }
            else
            {
               VariousServices.ResetTheme();
            }

            masterTab.abteilungenTreeControl.janain_AuswahlEinzeln.ChangeValue();
            Console.WriteLine("NewLogin K: " + Math.Round((DateTime.Now - t0).TotalMilliseconds).ToString());

            // The vacation-year worker starts only when the logged-in user's ID is not 0. The
            // change handler is attached before the worker is started for the current year.
            if (Facade.Instance.GetLoggedUser().ID != 0)
            {
                GlobalCache.Instance.globalWorkers.InfoEnsureVacationYearChanged += masterTab.mainWindow.globalWorkers_InfoEnsureVacationYearChanged;
                GlobalCache.Instance.globalWorkers.workerEnsureVacationYear_Start(Facade.Instance.GetLoggedUser(), DateTime.Now.Year);
            }
            Console.WriteLine("NewLogin END: " + Math.Round((DateTime.Now - t0).TotalMilliseconds).ToString());
        }

        /// <summary>
        /// Initial build, split into two wait-cursor blocks with the entry panel drawn between
        /// them. Unlike NewLogin, it calls the panel's FirstLoad, OnceSetParameter and
        /// UserIsLogedWork, and it does not reset objects. It updates the cache before drawing the
        /// headers, and it neither resets the theme nor calls ChangeValue.
        /// </summary>
        private static void FirstLoad(MasterTabUM masterTab)
        {
            using (new WaitCursor())
            {
                masterTab.dataGridPanel.LoadAnsichtEinstellungen();

                masterTab.dataGridPanel.FirstLoad();

                masterTab.dataGridPanel.SetCalendarView();

                masterTab.dataGridPanel.OnceSetParameter();
                masterTab.dataGridPanel.UserIsLogedWork();
                // The calendar entry sync time is recorded before the cache is filled.
                SyncManager.SetLastSyncTimeCalendarEntry();
                masterTab.dataGridPanel.UpdateDataGridCache();
                masterTab.dataGridPanel.DisplayTopHeaderPanel();
                masterTab.dataGridPanel.DisplayLeftHeaderPanel();
                masterTab.dataGridPanel.RefreshPersonalstaerkeDatten();
            }

            masterTab.dataGridPanel.DisplayEntryPanel(true);
            using (new WaitCursor())
            {
                masterTab.RefreshlistAllCalendarEntryForBinding();
                masterTab.dataGridPanel.CornerEinsteleln();
                if (masterTab.dataGridPanel.tempKalendarStartTyp == 3)
                {
                    masterTab.dataGridPanel.scrEntry.LayoutUpdated += masterTab.dataGridPanel.scrEntry_LayoutUpdated;
                }
                if (Facade.Instance.GetLoggedUser().ID != 0)
                {
                    GlobalCache.Instance.globalWorkers.InfoEnsureVacationYearChanged += masterTab.dataGridPanel.mainWindow.globalWorkers_InfoEnsureVacationYearChanged;
                    GlobalCache.Instance.globalWorkers.workerEnsureVacationYear_Start(Facade.Instance.GetLoggedUser(), DateTime.Now.Year);
                }
            }
        }

        /// <summary>
        /// A period change rebuilds the cache and redraws the top header, but not the left header.
        /// The entry panel and the information panel are both refreshed with false.
        /// </summary>
        private static void PeriodChanged(MasterTabUM masterTab)
        {
            masterTab.dataGridPanel.UpdateDataGridCache();
            masterTab.dataGridPanel.DisplayTopHeaderPanel();
            masterTab.dataGridPanel.RefreshPersonalstaerkeDatten();
            masterTab.dataGridPanel.DisplayEntryPanel(false);
            masterTab.RefreshlistAllCalendarEntryForBinding();
            masterTab.mitarbeiterInformationenen.MitarbeiterInfoPanel_Refresh(false);
        }

        /// <summary>
        /// Sorts the list in place and applies each variant in ascending enum order. No parametar
        /// is forwarded, so variants that read it receive null.
        /// </summary>
        private static void LocalPropertyChanged(MasterTabUM masterTab, List<ExterneChangedVariant> actions)
        {
            actions.Sort((a1, a2) => a1.CompareTo(a2));
            foreach (var actionOne in actions)
            {
                OneLocalPropertyChanged(masterTab, actionOne);
            }
        }

        /// <summary>
        /// Availability is recalculated after the left header changes and before the strength data
        /// is redrawn from it.
        /// </summary>
        private static void AusgeblendeteChanged(MasterTabUM masterTab)
        {
            masterTab.dataGridPanel.DisplayLeftHeaderPanel();
            masterTab.RecalculationAvailabilityForAll();
            masterTab.dataGridPanel.RefreshPersonalstaerkeDatten();
            masterTab.dataGridPanel.DisplayEntryPanel(true);
        }

        /// <summary>
        /// Reloads the employee list on the main window's departments and resources tab.
        /// </summary>
        private static void NeedUserListRefresh(MasterTabUM masterTab)
        {
            masterTab.mainWindow.tabAbteilungenRessourcen.ReloadMitarbeiterList();
        }

        /// <summary>
        /// Performs a full entry reload, then refreshes the master tab's absences list.
        /// </summary>
        private static void CalendarEntryTypChanged(DataGridPanel gridPanel)
        {
            GridReloadDispatcher.EntryReload(gridPanel);
            gridPanel.mainWindow.masterTabUM.SetAbsencesList();
        }

        /// <summary>
        /// parametar must be a boxed ulong; any other boxed type throws InvalidCastException, which
        /// the dispatcher's catch logs. Nothing happens unless the ID matches the logged-in user.
        /// In that case rights are re-read and applied, settings are saved, and the dialog is fully
        /// reloaded.
        /// </summary>
        private static void LoggedUserRightsChanged(MasterTabUM masterTab, object parametar)
        {
            if ((ulong)parametar == Facade.Instance.GetLoggedUser().ID)
            {
                Facade.Instance.GetLoggedUser().Authorisations = Facade.Instance.GetUserAuthorisation(Facade.Instance.GetLoggedUser().ID);
                masterTab.mainWindow.setLoggedUserRights();
                masterTab.mainWindow.SaveSettingsAfterLogout();
                GridReloadDispatcher.FullDialogReload(masterTab);
            }
        }

        /// <summary>
        /// Updates the global sort order and the employee tab's initial sorting, then redraws the
        /// left header, strength data and entry panel in the new order.
        /// </summary>
        private static void MitarbeiterSortierungChanged(MasterTabUM masterTab)
        {
            Facade.Instance.SetGlobalSortBy();
            masterTab.mainWindow.tabAbteilungenRessourcen.SetInitialSortingMitarbeiter();
            masterTab.dataGridPanel.DisplayLeftHeaderPanel();
            masterTab.dataGridPanel.RefreshPersonalstaerkeDatten();
            masterTab.dataGridPanel.DisplayEntryPanel(false);
        }

        /// <summary>
        /// Maps one change variant to its refresh routine.
        /// </summary>
        private static void OneLocalPropertyChanged(MasterTabUM masterTab, ExterneChangedVariant changedVariant, object parametar = null)
        {
            // Every variant except NewMitarbeiterCache marks the settings as changed first,
            // including variants that fall to default.
            if (changedVariant != ExterneChangedVariant.NewMitarbeiterCache)
            {
                masterTab.dataGridPanel.EinstellungenIsChanged();
            }
            switch (changedVariant)
            {
                case ExterneChangedVariant.NewMitarbeiterCache:
                    // Only the global cache is refilled; no panel is redrawn for this variant.
                    GlobalCache.Instance.FillGlobalCache();
                    break;
                case ExterneChangedVariant.All:
                    GridReloadDispatcher.FullDialogReload(masterTab);
                    break;
                case ExterneChangedVariant.AfterLogout:
                    masterTab.mainWindow.SaveSettingsAfterLogout();
                    break;
                case ExterneChangedVariant.Corner:
                    masterTab.dataGridPanel.CornerEinsteleln();
                    break;
                case ExterneChangedVariant.TopHeader:
                    masterTab.dataGridPanel.DisplayTopHeaderPanel();
                    break;
                case ExterneChangedVariant.LeftHeader:
                    // parametar is handed to UpdateLeftHeaderDate before the left header is
                    // redrawn, so it arrives as null on the LocalPropertyChanged path.
                    masterTab.dataGridPanel.UpdateLeftHeaderDate(parametar);
                    masterTab.dataGridPanel.DisplayLeftHeaderPanel();
                    break;
                case ExterneChangedVariant.EnryPanel:
                    // Uses CacheUpdate without ResetAllObjects, a lighter path than the full entry
                    // reloads above.
                    masterTab.dataGridPanel.CacheUpdate();
                    masterTab.dataGridPanel.RefreshPersonalstaerkeDatten();
                    masterTab.dataGridPanel.DisplayEntryPanel(true);
                    break;
                case ExterneChangedVariant.MitarbeiterInformationenenPanel:
                    // Clears the stored employee ID so the information panel is rebuilt by
                    // SetMitarbeiterInformationenenPanel(0, false).
                    masterTab.mitarbeiterInformationenenUserId = null;
                    masterTab.SetMitarbeiterInformationenenPanel(0, false);
                    break;
                case ExterneChangedVariant.FeiertageChanged:
                    // Holiday caches are cleared and settings saved before the full reload, so the
                    // rebuilt grid reads both fresh.
                    FeiertageChanged();
                    masterTab.mainWindow.SaveSettingsAfterLogout();
                    FullDialogReload(masterTab);
                    break;
                case ExterneChangedVariant.Ausgeblendete:
                    AusgeblendeteChanged(masterTab);
                    break;
                case ExterneChangedVariant.NeedUserListRefresh:
                    NeedUserListRefresh(masterTab);
                    break;
                case ExterneChangedVariant.CalendarEntryTypChanged:
                    CalendarEntryTypChanged(masterTab.dataGridPanel);
                    break;
                case ExterneChangedVariant.LoggedUserRightsChanged:
                    LoggedUserRightsChanged(masterTab, parametar);
                    break;
                case ExterneChangedVariant.TerminLeistenChanged:
                    TerminLeistenChanged(masterTab);
                    break;
                case ExterneChangedVariant.MitarbeiterSortierungChanged:
                    MitarbeiterSortierungChanged(masterTab);
                    break;
                case ExterneChangedVariant.PeriodChanged:
                    PeriodChanged(masterTab);
                    break;
                case ExterneChangedVariant.KalendarView:
                    SetKalendarView(masterTab);
                    break;
                // Unlisted variants get only the settings-changed mark from the start of this
                // method.
                default:
                    break;
            }
        }
        #endregion
    }
}
