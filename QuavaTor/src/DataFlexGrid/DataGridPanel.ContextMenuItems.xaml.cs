/*
 * Handles mouse, button and scroll events for the grid panel and builds the menu items of the
 * calendar entry context menu. A right-click on the top header turns the click position into a
 * column, selects that column in the top and entry areas, and picks a context menu by how many
 * rows the selection covers. The month navigation buttons and the today button move
 * EntryStartDate, update the picker and ask GridReloadDispatcher to reload the grid. Every menu
 * item built by the Add_* factories sends its click to AnyMenuItem_Click. That method either
 * repeats the action for each entry in the master tab's sync list or runs it once through
 * AnyMenuItemClick, keyed on the item's Uid. Each factory sets the Uid as the dispatch key, stores
 * in Tag the id the handler will read, and enables the item from a Facade permission check.
 */
using Evrolor.Common;
using Evrolor.Common.WPF;
using Evrolor.Suite.Core.Services;
using EvroLor.UserManagement;
using QuavaTor.Businnes;
using QuavaTor.Common;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using EvroLor.Utils.Data.BL;

namespace QuavaTor.DataFlexGrid
{
    /// <summary>
    /// Interaktionslogik für DataGridPanel.xaml
    /// </summary>
    public partial class DataGridPanel : System.Windows.Controls.UserControl
    {
        #region ---  events of top header  ---
        /// <summary>
        /// Sets the header canvas's context menu from the column under the cursor. If the X
        /// coordinate maps to no column, neither the selection nor the menu changes, so the menu
        /// set by an earlier click stays in place.
        /// </summary>
        private void topHeaderCanvas_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Point pointClick = Mouse.GetPosition(this.topHeaderCanvas);
                int? colNo = FlexGridUtil.GetColNoOfCoordinateX(pointClick.X);
                if (colNo != null)
                {
                    // The top area is the single header cell in row 0 of the clicked column.
                    selectedManager.SetTopArea(new CellRange(0, (int) colNo, 0, (int) colNo));
                    // Needed because with no rows the end row would be -1. With 5 rows and column
                    // 3, the entry area becomes CellRange(0, 3, 4, 3), the whole column.
                    if (leftHeader.Count > 0)
                        selectedManager.SetEntryArea(new CellRange(0, (int) colNo, leftHeader.Count - 1, (int) colNo));
                    if (selectedManager.SelectedEntryCells != null)
                    {
                        // Row equals Row2 only when the selected entry area covers one row. In
                        // that case the single-entry menu is chosen; otherwise the group-entry
                        // menu is used.
                        if (selectedManager.SelectedEntryCells.Row == selectedManager.SelectedEntryCells.Row2)
                            topHeaderCanvas.ContextMenu = ChooseContextMenu(PanelPartEnum.EntryPanel, pointClick);
                        else
                            topHeaderCanvas.ContextMenu = ChooseContextMenu(PanelPartEnum.GroupEntry, pointClick);
                    }
                }
            }
            catch (Exception exception)
            {
                // Exceptions are logged and swallowed, so a failure here leaves the previous
                // context menu attached.
                AppLogManager.Error(exception);
            }
        }
        #endregion

        #region ---  events of left Resources ---
        private void labelInPicker_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }
        #endregion

        #region --- build up infrastructure panel ---

        /// <summary>
        /// The button's Tag string picks the direction and step size, and the match is
        /// case-sensitive. The "Several" variants move by numberOfMonthsForDisplay and the "One"
        /// variants by a single month. An unknown Tag leaves changed false, so nothing reloads.
        /// </summary>
        void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button iconButton = (Button) sender;
                bool changed = false;
                DateTime newEntryStartDate;
                switch (iconButton.Tag as string)
                {
                    case "leftSeveral":
                        // With EntryStartDate on 1 March and numberOfMonthsForDisplay set to 3,
                        // the new start date is 1 December of the previous year.
                        newEntryStartDate = EntryStartDate.AddMonths(-numberOfMonthsForDisplay);
                        // If the date is rejected, EntryStartDate keeps its old value and no
                        // reload happens for this click.
                        if (PruefenNeueStartDatum(newEntryStartDate))
                        {
                            EntryStartDate = newEntryStartDate;
                            changed = true;
                        }
                        break;
                    case "leftOne":
                        newEntryStartDate = EntryStartDate.AddMonths(-1);
                        if (PruefenNeueStartDatum(newEntryStartDate))
                        {
                            EntryStartDate = newEntryStartDate;
                            changed = true;
                        }
                        break;
                    case "RightSeveral":
                        // Forward moves go through the same check, which can only reject a date
                        // earlier than the global start date.
                        newEntryStartDate = EntryStartDate.AddMonths(numberOfMonthsForDisplay);
                        if (PruefenNeueStartDatum(newEntryStartDate))
                        {
                            EntryStartDate = newEntryStartDate;
                            changed = true;
                        }
                        break;
                    case "RightOne":
                        newEntryStartDate = EntryStartDate.AddMonths(1);
                        if (PruefenNeueStartDatum(newEntryStartDate))
                        {
                            EntryStartDate = newEntryStartDate;
                            changed = true;
                        }
                        break;
                }
                // The picker and the grid are updated only when a move was accepted, and the
                // reload is flagged as a period change.
                if (changed)
                {
                    picker.SelectedDate = EntryStartDate;
                    GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.PeriodChanged);
                }
            }
            catch (Exception ex)
            { AppLogManager.Error(ex); }
        }

        /// <summary>
        /// Returns false only when all three conditions hold: GlobalStartDatum is set,
        /// FrueherPeriodAnzeigen is off, and the candidate date is earlier than GlobalStartDatum.
        /// In every other case it returns true.
        /// </summary>
        bool PruefenNeueStartDatum(DateTime newEntryStartDate)
        {
            bool allowed = true;
            if (GlobalCache.Instance.GlobalStartDatum != null && !GlobalCache.Instance.FrueherPeriodAnzeigen && newEntryStartDate < GlobalCache.Instance.GlobalStartDatum)
            {
                allowed = false;
            }

            return allowed;
        }

        private void btnHeute_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Keeps only the date part of the current time, so the range checks below compare
                // whole days.
                DateTime today = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                // When today lies outside the displayed range, the start jumps to the first day of
                // the current month, the picker is synced and the grid is reloaded. This happens
                // before the scroll, so scrolling works on the new period.
                if (today < EntryStartDate || today > EntryEndDate)
                {
                    DateTime newEntryStartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                    EntryStartDate = newEntryStartDate;
                    picker.SelectedDate = EntryStartDate;
                    GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.PeriodChanged);
                }
                // scroll to Today
                int days = -4;
                // By default the scroll target is four days before today, so a few past days stay
                // in view. If the period starts less than four days before today, the target is
                // moved to the period start instead. For example, with today on the 3rd and the
                // start on the 1st, the difference is -2, which is greater than -4, so the target
                // becomes the 1st.
                if ((EntryStartDate - today).TotalDays > days)
                    days = (int)(EntryStartDate - today).TotalDays;
                DateTime tagHeute = today.AddDays(days);
                ScrollTooDate(tagHeute);
            }
            catch (Exception ex)
            { AppLogManager.Error(ex); }
        }

        /// <summary>
        /// Copies the left scroll viewer's vertical offset to the entry area, so the resource rows
        /// and the entry rows stay aligned.
        /// </summary>
        private void scrLeft_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            try
            {
                this.scrEntry.ScrollToVerticalOffset(e.VerticalOffset);
            }
            catch (Exception ex)
            { AppLogManager.Error(ex); }
        }

        /// <summary>
        /// Copies the top header's horizontal offset to the entry area, so the date columns stay
        /// aligned with the entries.
        /// </summary>
        private void scrTop_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            try
            {
                this.scrEntry.ScrollToHorizontalOffset(e.HorizontalOffset);
            }
            catch (Exception ex)
            { AppLogManager.Error(ex); }
        }

        /// <summary>
        /// When the sync list has entries, the clicked item only serves as a template. For each
        /// synced entry a fresh context menu is built and searched for the item with the same Uid.
        /// That item runs only if it is enabled for that entry, so each entry's own permission
        /// checks apply. Passing false suppresses the cancel confirmation question for every entry
        /// in the batch.
        /// </summary>
        private void AnyMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                System.Windows.Controls.MenuItem item = (System.Windows.Controls.MenuItem) sender;
                var syncList = mainWindow.masterTabUM.SyncList;
                if (syncList.Count > 0)
                {
                    foreach (var calendarEntry in syncList)
                    {
                        System.Windows.Controls.ContextMenu contextMenu = new System.Windows.Controls.ContextMenu();
                        AddEntryContextMenu(ref contextMenu, calendarEntry);
                        for (int i = 0; i < contextMenu.Items.Count; i++)
                        {
                            // Comparing the type name skips children that are not MenuItem, such
                            // as separators, before the cast.
                            if (contextMenu.Items[i].GetType().Name == "MenuItem")
                            {
                                MenuItem itemInContext = (MenuItem) contextMenu.Items[i];
                                if (item.Uid == itemInContext.Uid && itemInContext.IsEnabled)
                                {
                                    AnyMenuItemClick(itemInContext, false);
                                    // The break stops the search after the first item with a
                                    // matching Uid, so each synced entry is handled at most once
                                    // per click.
                                    break;
                                }
                            }
                        }
                    }
                    // Only the batch path clears the checked state and refills the pending lists,
                    // after all synced entries have been handled.
                    mainWindow.masterTabUM.ClearChecked();
                    mainWindow.masterTabUM.FillPendingListInBottomList(true);
                    mainWindow.masterTabUM.RefreshListPendingCalendarEntryForBinding();
                }
                else
                    AnyMenuItemClick(item);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Stops the entries sync timer first if it is running, and this method does not restart
        /// it. Then it dispatches on the item's Uid, so each Uid must match the one set by its
        /// factory method. An unknown Uid only stops the timer.
        /// </summary>
        private void AnyMenuItemClick(System.Windows.Controls.MenuItem item, bool stornoQuestion = true)
        {
            if (mainWindow.entriesSyncTimer.IsEnabled)
                mainWindow.entriesSyncTimer.Stop();
            switch (item.Uid)
            {
                case "Add_MailNochmalSenden":
                    HendlerMailNochmalSenden(item);
                    break;
                case "Add_AddEntryItem":
                    HendlerAddEntryItem();
                    break;
                // The group entry Uid uses the same handler as adding a single entry.
                case "AddGropuEntrys":
                    HendlerAddEntryItem();
                    break;
                case "Add_EditEntryItem_Normal":
                    HendlerEditEntry(item);
                    break;
                case "Add_EditEntryItem_Gruppe":
                    HendlerEditGruppe(item);
                    break;
                case "Add_EditEntryItem_Serien":
                    HendlerEditSerien(item);
                    break;
                case "Add_EigenschaftenItem":
                    HendlerPropertiesSelected(item);
                    break;
                case "Add_Eintragsuebersicht":
                    HendlerOverviewSelected(item);
                    break;
                case "Add_GenehmigenItem":
                    HendlerToApproveEntry(item);
                    break;
                case "Add_AblehnenItem":
                    HendlerToDisapprovalEntry(item);
                    break;
                // stornoQuestion is passed only to the three direct cancel handlers. The batch
                // path in AnyMenuItem_Click sets it to false.
                case "Add_StornierenItemNormal":
                    HendlerCancelEntry(item, stornoQuestion);
                    break;
                case "Add_StornierenItemGruppe":
                    HendlerCancelEntryGruppe(item, stornoQuestion);
                    break;
                case "Add_StornierenItemSerien":
                    HendlerCancelEntrySerien(item, stornoQuestion);
                    break;
                case "Add_StornierenBeantragtItemNormal":
                    HendlerApplicationCancelEntry_Normal(item);
                    break;
                case "Add_StornierenBeantragtItemGruppe":
                    HendlerApplicationCancelEntry_Gruppe(item);
                    break;
                case "Add_StornierenBeantragtItemSerien":
                    HendlerApplicationCancelEntry_Serien(item);
                    break;
                case "Add_TerminLeistenEintragHinzufuegen":
                    HendlerTerminLeistenEintragHinzufuegen(item);
                    break;
                case "Add_TerminLeistenEintragBearbeiten":
                    HendlerTerminLeistenEintragBearbeiten(item);
                    break;
                case "Add_TerminLeistenEintragAusblenden":
                    HendlerTerminLeistenEintragAusblenden(item);
                    break;
                case "Add_TerminLeistenHinzufuegen":
                    HendlerTerminLeistenHinzufuegen(item);
                    break;
                case "Add_TerminLeistenBearbeiten":
                    HendlerTerminLeistenBearbeiten(item);
                    break;
                case "Add_TerminLeistenAusblenden":
                    HendlerTerminLeistenAusblenden(item);
                    break;
                case "MitarbeiterHinzufuegen":
                    // Unboxing needs the exact stored type, so Tag must hold a boxed int here. Any
                    // other type throws InvalidCastException, which AnyMenuItem_Click logs.
                    int minutsSelectedPos = (int) item.Tag;
                    HendlerMitarbeiterHinzufuegen(minutsSelectedPos);
                    break;
                case "MitarbeiterBearbeiten":
                    // Tag must hold a boxed long. It is unboxed as long first and then converted
                    // to ulong.
                    ulong contactID = (ulong) (long) item.Tag;
                    HendlerMitarbeiterBearbeiten(contactID);
                    break;
                case "Add_SchicteItem":
                    HendlerSchichte(item);
                    break;
                case "Add_AntragAbschickenItem":
                    HendlerAntragAbschickenItem(item);
                    break;
                case "Add_StellvertretungAnnehmenItem":
                    HendlerDeputyAccept(item);
                    break;
                case "Add_StellvertrtungAbnehmenItem":
                    // The Uid for rejecting a deputy request reuses the disapproval handler, with
                    // its second argument set to true.
                    HendlerToDisapprovalEntry(item, true);
                    break;
            }
        }

        /// <summary>
        /// opcion 1 gives the header for a standalone entry. opcion 2 gives the header for editing
        /// only this entry, used when a group or series edit item is offered next to it. Any other
        /// value leaves Header unset. Tag carries the entry Id.
        /// </summary>
        private System.Windows.Controls.MenuItem Add_EditEntryItem_Normal(CalendarEntryLight entry, int opcion)
        {
            System.Windows.Controls.MenuItem menuItem = new System.Windows.Controls.MenuItem();
            System.Windows.Shapes.Path path = new System.Windows.Shapes.Path
            {
                Style = menuItemStyle
            };
            path.Data = (Geometry)path.FindResource("Edit");
            if (opcion == 1)
            {
                menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuEditEntry");
            }
            else if (opcion == 2)
            {
                menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuEditEntryOpcion2");
            }
            menuItem.Icon = path;
            menuItem.Click += AnyMenuItem_Click;
            menuItem.Cursor = Cursors.Hand;
            menuItem.Uid = "Add_EditEntryItem_Normal";
            menuItem.Tag = entry.Id;
            string error = string.Empty;// Keine Fehlermeldungsausgabe
            menuItem.IsEnabled = Facade.Instance.MayEditEntry(entry.Id, false);
            // When editing is not allowed, the item stays visible but disabled, and its icon gets
            // a fixed alternate fill through the Path just assigned as Icon.
            if (!menuItem.IsEnabled)
                ((Path) menuItem.Icon).Fill = (SolidColorBrush) new BrushConverter().ConvertFrom("#500078D7");
            return menuItem;
        }

        /// <summary>
        /// Tag carries the GroupId, so the group edit handler receives the group rather than the
        /// entry. The permission check is still made on the clicked entry's Id.
        /// </summary>
        private System.Windows.Controls.MenuItem Add_EditEntryItem_Gruppe(CalendarEntryLight entry)
        {
            System.Windows.Controls.MenuItem menuItem = new System.Windows.Controls.MenuItem();
            Path path = new Path
            {
                Style = menuItemStyle
            };
            path.Data = (System.Windows.Media.Geometry) path.FindResource("Edit");
            menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuGruppeEditEntry");
            menuItem.Icon = path;
            menuItem.Click += AnyMenuItem_Click;
            menuItem.Cursor = Cursors.Hand;
            menuItem.Uid = "Add_EditEntryItem_Gruppe";
            menuItem.Tag = entry.GroupId;
            string error = string.Empty;// Keine Fehlermeldungsausgabe
            menuItem.IsEnabled = Facade.Instance.MayEditEntry(entry.Id, false);
            if (!menuItem.IsEnabled)
                ((Path) menuItem.Icon).Fill = (SolidColorBrush) new BrushConverter().ConvertFrom("#500078D7");
            return menuItem;
        }

        /// <summary>
        /// Tag carries the SerialID for the series edit handler, and permission is again checked on
        /// the clicked entry's Id.
        /// </summary>
        private System.Windows.Controls.MenuItem Add_EditEntryItem_Serien(CalendarEntryLight entry)
        {
            System.Windows.Controls.MenuItem menuItem = new System.Windows.Controls.MenuItem();
            Path path = new Path
            {
                Style = menuItemStyle
            };
            path.Data = (Geometry)path.FindResource("Edit");
            menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuSerienEditEntry");
            menuItem.Icon = path;
            menuItem.Click += AnyMenuItem_Click;
            menuItem.Cursor = Cursors.Hand;
            menuItem.Uid = "Add_EditEntryItem_Serien";
            menuItem.Tag = entry.SerialID;
            string error = string.Empty;// Keine Fehlermeldungsausgabe
            menuItem.IsEnabled = Facade.Instance.MayEditEntry(entry.Id, false);
            if (!menuItem.IsEnabled)
                ((Path) menuItem.Icon).Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#500078D7");
            return menuItem;
        }

        /// <summary>
        /// GroupId is checked before SerialID. An entry that has both gets the group edit item and
        /// no series edit item.
        /// </summary>
        private void Add_EditEntryItem(System.Windows.Controls.ItemCollection cMenu, CalendarEntryLight entry)
        {
            if (entry.GroupId > 0)
            {
                cMenu.Add(Add_EditEntryItem_Normal(entry, 2));
                cMenu.Add(Add_EditEntryItem_Gruppe(entry));
            }
            else if (entry.SerialID > 0)
            {
                cMenu.Add(Add_EditEntryItem_Normal(entry, 2));
                cMenu.Add(Add_EditEntryItem_Serien(entry));
            }
            else
            {
                cMenu.Add(Add_EditEntryItem_Normal(entry, 1));
            }   
        }

        /// <summary>
        /// Carries no Tag and is never disabled here.
        /// </summary>
        private System.Windows.Controls.MenuItem Add_AddEntryItem()
        {
            System.Windows.Controls.MenuItem menuItem = new System.Windows.Controls.MenuItem();
            Path path = new Path
            {
                Style = menuItemStyle,
                Fill = System.Windows.Media.Brushes.Green
            };
            path.Data = (Geometry)path.FindResource("IconPlus");
            menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuAddEntry");
            menuItem.Icon = path;
            menuItem.Click += AnyMenuItem_Click;
            menuItem.Cursor = Cursors.Hand;
            menuItem.Uid = "Add_AddEntryItem";
            return menuItem;
        }

        /// <summary>
        /// Enabled only when the logged-in user's ID, cast to User, equals the entry's UserId. The
        /// icon fill is set for both outcomes.
        /// </summary>
        private System.Windows.Controls.MenuItem Add_AntragAbschickenItem(CalendarEntryLight entry)
        {
            System.Windows.Controls.MenuItem menuItem = new System.Windows.Controls.MenuItem();
            Path path = new Path
            {
                Style = menuItemStyle,
                Fill = System.Windows.Media.Brushes.Blue
            };
            path.Data = (Geometry)path.FindResource("eMailIcon");
            menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuAntragAbschicken");
            menuItem.Icon = path;
            menuItem.Tag = entry.Id;
            string error = string.Empty;// Keine Fehlermeldungsausgabe
            menuItem.IsEnabled = ((User)Facade.Instance.GetLoggedUser()).ID == entry.UserId;
            if (menuItem.IsEnabled)
                ((Path) menuItem.Icon).Fill = System.Windows.Media.Brushes.Blue;
            else
                ((Path) menuItem.Icon).Fill = (SolidColorBrush) new BrushConverter().ConvertFrom("#500078D7");
            menuItem.Click += AnyMenuItem_Click;
            menuItem.Cursor = Cursors.Hand;
            menuItem.Uid = "Add_AntragAbschickenItem";
            return menuItem;
        }

        /// <summary>
        /// Tag holds the shift id as a boxed ulong. The Uid spelling must match the case in
        /// AnyMenuItemClick exactly for the click to be dispatched.
        /// </summary>
        private System.Windows.Controls.MenuItem Add_SchichteItem(ulong schichteId)
        {
            System.Windows.Controls.MenuItem menuItem = new System.Windows.Controls.MenuItem();
            Path path = new Path
            {
                Style = menuItemStyle,
                Fill = System.Windows.Media.Brushes.Green
            };
            path.Data = (Geometry)path.FindResource("Timer");
            menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenSchichteBearbeiten");
            menuItem.Icon = path;
            menuItem.Click += AnyMenuItem_Click;
            menuItem.Cursor = Cursors.Hand;
            menuItem.Uid = "Add_SchicteItem";
            menuItem.Tag = schichteId;
            return menuItem;
        }

        /// <summary>
        /// The Uid "AddGropuEntrys" must keep this exact spelling because the dispatcher matches on
        /// it.
        /// </summary>
        private System.Windows.Controls.MenuItem Add_AddGroupEntryItems()
        {
            System.Windows.Controls.MenuItem menuItem = new System.Windows.Controls.MenuItem();
            Path path = new Path
            {
                Style = menuItemStyle,
                Fill = System.Windows.Media.Brushes.Green
            };
            path.Data = (Geometry)path.FindResource("Multipluss");
            menuItem.Header = SuiteI18N.Res("DialogTimeLineLblGruppeneintrag");
            menuItem.Icon = path;
            menuItem.Click += AnyMenuItem_Click;
            menuItem.Cursor = Cursors.Hand;
            menuItem.Uid = "AddGropuEntrys";
            return menuItem;
        }

        /// <summary>
        /// The header is chosen by GroupId first and SerialID second, matching the edit items. Tag
        /// carries the entry Id.
        /// </summary>
        private System.Windows.Controls.MenuItem Add_GenehmigenItem(CalendarEntryLight entry)
        {
            System.Windows.Controls.MenuItem menuItem = new System.Windows.Controls.MenuItem();
            Path path = new Path
            {
                Style = menuItemStyle,
                Fill = System.Windows.Media.Brushes.Green
            };
            path.Data = (Geometry)path.FindResource("ButtonOK");
            if (entry.GroupId > 0)
            {
                menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenu_GruppeGenehmigen");
            }
            else
            {
                if (entry.SerialID > 0)
                    menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenu_SerienGenehmigen");
                else
                    menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenu_Genehmigen");
            }

            menuItem.Icon = path;
            menuItem.Click += AnyMenuItem_Click;
            menuItem.Cursor = Cursors.Hand;
            menuItem.Uid = "Add_GenehmigenItem";
            menuItem.Tag = entry.Id;
            string error = string.Empty;// Keine Fehlermeldungsausgabe
            // Entries waiting on a cancellation request are not offered a normal approval. The
            // item is still built, but it is collapsed.
            if (entry.ActualStatus.StringId == "CANCELAPPLICATION")
                menuItem.Visibility = Visibility.Collapsed;
            // An entry already in APPROVAL is disabled without calling Facade. Otherwise the
            // Facade check runs under a wait cursor and its error text is not shown.
            if (entry.ActualStatus.StringId != "APPROVAL")
            {
                using (new WaitCursor())
                    menuItem.IsEnabled = Facade.Instance.CheckCalendarEntryAction(entry, "APPROVAL", ref error, false);
            }
            else
                menuItem.IsEnabled = false;
            // The icon fill shows the enabled state, with a fixed alternate color when disabled.
            if (menuItem.IsEnabled)
                ((Path) menuItem.Icon).Fill = System.Windows.Media.Brushes.Green;
            else
                ((Path) menuItem.Icon).Fill = (SolidColorBrush) new BrushConverter().ConvertFrom("#50008000");
            return menuItem;
        }

        /// <summary>
        /// Mirrors the approval item for DISAPPROVAL. An entry already disapproved is disabled
        /// without calling Facade, and the header follows the same group, then series, then single
        /// order.
        /// </summary>
        private System.Windows.Controls.MenuItem Add_AblehnenItem(CalendarEntryLight entry)
        {
            System.Windows.Controls.MenuItem menuItem = new System.Windows.Controls.MenuItem();
            Path path = new Path
            {
                Style = menuItemStyle,
                Fill = System.Windows.Media.Brushes.Red
            };
            path.Data = (Geometry)path.FindResource("ButtonCancel");
            if (entry.GroupId > 0)
            {
                menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuGruppeAblehnen");
            }
            else
            {
                if (entry.SerialID > 0)
                    menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuSerialAblehnen");
                else
                    menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuAblehnen");
            }

            menuItem.Icon = path;
            menuItem.Click += AnyMenuItem_Click;
            menuItem.Cursor = Cursors.Hand;
            menuItem.Uid = "Add_AblehnenItem";
            menuItem.Tag = entry.Id;
            string error = string.Empty;// Keine Fehlermeldungsausgabe
            if (entry.ActualStatus.StringId != "DISAPPROVAL")
            {
                using (new WaitCursor())
                    menuItem.IsEnabled = Facade.Instance.CheckCalendarEntryAction(entry, "DISAPPROVAL", ref error, false);
            }
            else
                menuItem.IsEnabled = false;
            if (menuItem.IsEnabled)
                ((Path) menuItem.Icon).Fill = System.Windows.Media.Brushes.Red;
            else
                ((Path) menuItem.Icon).Fill = (SolidColorBrush) new BrushConverter().ConvertFrom("#50ff0000");
            return menuItem;
        }

        /// <summary>
        /// Uses the same Uid as the plain reject item, so a click runs the same disapproval
        /// handler. It is enabled only when the status is CANCELAPPLICATION and the DISAPPROVAL
        /// check passes; any other status disables it.
        /// </summary>
        private System.Windows.Controls.MenuItem Add_StornierungAblehnenItem(
          CalendarEntryLight entry)
        {
            System.Windows.Controls.MenuItem menuItem = new System.Windows.Controls.MenuItem();
            Path path = new Path
            {
                Style = menuItemStyle,
                Fill = System.Windows.Media.Brushes.Red
            };
            path.Data = (Geometry)path.FindResource("ButtonCancel");
            if (entry.GroupId > 0)
            {
                menuItem.Header = SuiteI18N.Res("DialogTimeLinebtnGruppeRejectCancelation");
            }
            else
            {
                if (entry.SerialID > 0)
                    menuItem.Header = SuiteI18N.Res("DialogTimeLinebtnSerienRejectCancelation");
                else
                    menuItem.Header = SuiteI18N.Res("DialogTimeLinebtnRejectCancelation");
            }

            menuItem.Icon = path;
            menuItem.Click += AnyMenuItem_Click;
            menuItem.Cursor = Cursors.Hand;
            menuItem.Uid = "Add_AblehnenItem";
            menuItem.Tag = entry.Id;
            string error = string.Empty; // Keine Fehlermeldungsausgabe
            if (entry.ActualStatus.StringId == "CANCELAPPLICATION")
            {
                using (new WaitCursor())
                    menuItem.IsEnabled = Facade.Instance.CheckCalendarEntryAction(entry, "DISAPPROVAL", ref error, false);
            }
            else
                menuItem.IsEnabled = false;
            if (menuItem.IsEnabled)
                ((Path) menuItem.Icon).Fill = System.Windows.Media.Brushes.Red;
            else
                ((Path) menuItem.Icon).Fill = (SolidColorBrush) new BrushConverter().ConvertFrom("#50ff0000");
            return menuItem;
        }

        /// <summary>
        /// Adds the cancel items straight into cMenu, chosen by the CANCELATION permission and the
        /// status. If cancellation is allowed, CANCELAPPLICATION gets the approve-cancellation
        /// items and any other status gets direct cancel items. If it is not allowed,
        /// CANCELAPPLICATION still gets the approve-cancellation items and any other status gets
        /// request-cancellation items.
        /// </summary>
        private void Add_Ein_Stornieren_Item(
          System.Windows.Controls.ItemCollection cMenu,
          CalendarEntryLight entry)
        {
            string error = string.Empty;
            using (new WaitCursor())
            {
                if (Facade.Instance.CheckCalendarEntryAction(entry, "CANCELATION", ref error, false))
                {
                    if (entry.ActualStatus.StringId == "CANCELAPPLICATION")
                        Add_StornierenBeantragGenehmigenItem(cMenu, entry);
                    else
                        Add_StornierenItem(cMenu, entry);
                }
                else if (entry.ActualStatus.StringId == "CANCELAPPLICATION")
                    Add_StornierenBeantragGenehmigenItem(cMenu, entry);
                else
                    Add_StornierenBeantragtItem(cMenu, entry);
            }
        }

        /// <summary>
        /// Returns the reject-cancellation variant when the status is CANCELAPPLICATION and the
        /// plain reject item otherwise. Both run the disapproval handler when clicked.
        /// </summary>
        private System.Windows.Controls.MenuItem Add_Ein_AblehnenItem_Item(CalendarEntryLight entry)
        {
            System.Windows.Controls.MenuItem menuItem = null;
            string error = string.Empty;
            using (new WaitCursor())
            {
                menuItem = entry.ActualStatus.StringId != "CANCELAPPLICATION"
                    ? Add_AblehnenItem(entry)
                    : Add_StornierungAblehnenItem(entry);
            }
            return menuItem;
        }

        #endregion

    }
}
