/*
 * Builds the right-click context menus for the planning grid and paints overlay shapes onto
 * entryCanvas. ChooseContextMenu maps a click point to a panel part, a row and a day. For entry
 * cells it looks the cell up in FlexGridDataCache, keyed by the row header's No, and passes the
 * context to CreateContextMenu, which assembles items from the Add_* builders. Each builder stores
 * a payload in the item's Tag and routes clicks to AnyMenuItem_Click. The Hendler* methods cast
 * that Tag back to the exact type and forward the call to mainWindow.masterTabUM, so the two sides
 * must agree on the payload type. The Draw* routines share one layout: each leftHeader row is
 * cellWidth tall, and each column is one day counted from EntryStartDate.
 */
using EvroLor.UserManagement;
using EvroLor.Utils;
using QuavaTor.Businnes;
using QuavaTor.Common;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace QuavaTor.DataFlexGrid
{
    public partial class DataGridPanel : UserControl
    {
        /// <summary>
        /// Builds a new menu for the given context, stores it in the contextMenu field and returns
        /// it. For cell contexts obj must be a PreVisualOneCell, and for header contexts a
        /// FlexGrid_LeftHeader. For CalendarDateCell, rowNo must be an index into leftHeader.
        /// Returns null when a date-list row cannot produce its hide item, or when the header is
        /// null or has a negative No; the caller then gets no menu.
        /// </summary>
        private ContextMenu CreateContextMenu(EnumContextMenu context, object obj, int row_col = 0, int rowNo = 0)
        {
            // Collapses the previously built menu before the field is replaced, so the old
            // instance stays hidden once its reference is gone.
            if (contextMenu != null) contextMenu.Visibility = Visibility.Collapsed;
            contextMenu = new ContextMenu();
            switch (context)
            {
                // An empty cell only offers creating an entry; obj is not read here.
                case EnumContextMenu.CellIsEmpty:
                    contextMenu.Items.Add(Add_AddEntryItem());
                    break;
                // GroupEntry and DatumInTopHeader produce the same group item.
                case EnumContextMenu.GroupEntry:
                    contextMenu.Items.Add(Add_AddGroupEntryItems());
                    break;
                case EnumContextMenu.DatumInTopHeader:
                    contextMenu.Items.Add(Add_AddGroupEntryItems());
                    break;
                case EnumContextMenu.EntryIsInCell:
                    // Throws InvalidCastException if obj is not a PreVisualOneCell.
                    PreVisualOneCell idc = (PreVisualOneCell)obj;

                    // A UserNotWorking marker suppresses the add-entry item and raises the
                    // expected count to 2, because the marker takes a slot in ListOfSomething next
                    // to the one real item. The marker matches none of the type branches below, so
                    // it adds no items itself.
                    bool doNotAddEntryItem = false;
                    int countOfEntry = 1;
                    if (idc.ListOfSomething.Any(s => s.TypOfSometingInCell == TypOfSometingInCellEnum.UserNotWorking))
                    {
                        doNotAddEntryItem = true;
                        countOfEntry = 2;
                    }

                    if (!doNotAddEntryItem)
                    {
                        contextMenu.Items.Add(Add_AddEntryItem());
                        contextMenu.Items.Add(new Separator());
                    }

                    // The flat layout is used when the cell holds exactly one real item. For
                    // example, one Entry and no marker gives Count 1 == 1, and a marker plus one
                    // Entry gives 2 == 2. Any other count, such as two entries, takes the else
                    // branch, which nests each item's actions under its own submenu header.
                    if (idc.ListOfSomething.Count == countOfEntry)
                    {
                        foreach (SomethingInCell entry in idc.ListOfSomething)
                        {
                            if (entry.TypOfSometingInCell == TypOfSometingInCellEnum.Entry)
                            {
                                // Delegates to AddEntryContextMenu with the edit item enabled.
                                // When the user is not working, that method adds only the cancel
                                // item.
                                AddEntryContextMenu(ref contextMenu, entry.calendarEntry, true, doNotAddEntryItem);
                            }
                            else if (entry.TypOfSometingInCell == TypOfSometingInCellEnum.Deputy)
                            {
                                // A deputy item gets accept and decline only if the entry is in
                                // the pending binding list. The status checked is that of the
                                // pending copy, not of the cell's own calendarEntry, and it must
                                // have StringId "Stellvertretung".
                                if (mainWindow.masterTabUM.listPendingCalendarEntryForBinding.Any(e => e.Id == entry.calendarEntry.Id))
                                {
                                    // Where returns every match and the first one is used; the Any
                                    // check above guarantees at least one exists.
                                    CalendarEntryLight availableEntry = mainWindow.masterTabUM.listPendingCalendarEntryForBinding.Where(e => e.Id == entry.calendarEntry.Id).ToList()[0];
                                    if (availableEntry.ActualStatus.StringId == "Stellvertretung")
                                    {
                                        contextMenu.Items.Add(Add_StellvertretungAnnehmenItem(availableEntry));
                                        contextMenu.Items.Add(Add_StellvertretungAblehmenItem(availableEntry));
                                    }
                                }
                            }
                            else if (entry.TypOfSometingInCell == TypOfSometingInCellEnum.IsDisaproval ||
                                     entry.TypOfSometingInCell == TypOfSometingInCellEnum.IsCancelEntry)
                            {
                                // Add_GenehmigenItem can return null, so its item is added only
                                // when present.
                                var genehmigenItem = Add_GenehmigenItem(entry.calendarEntry);
                                if (genehmigenItem != null) contextMenu.Items.Add(genehmigenItem);
                                contextMenu.Items.Add(Add_Ein_AblehnenItem_Item(entry.calendarEntry));
                                Add_Ein_Stornieren_Item(contextMenu.Items, entry.calendarEntry);
                                contextMenu.Items.Add(new Separator());
                                Add_EditEntryItem(contextMenu.Items, entry.calendarEntry);
                                contextMenu.Items.Add(new Separator());
                                contextMenu.Items.Add(Add_EigenschaftenItem(entry.calendarEntry));
                            }
                            else if (entry.TypOfSometingInCell == TypOfSometingInCellEnum.Schicte)
                            {
                                // SchichteId is nullable, and .Value throws
                                // InvalidOperationException when it has no value, so a shift item
                                // must carry an id.
                                contextMenu.Items.Add(Add_SchichteItem(entry.SchichteId.Value));
                            }
                        }
                    }
                    else
                    {
                        // Multi-item layout: each item's actions go into a submenu instead of the
                        // top-level menu.
                        foreach (SomethingInCell entry in idc.ListOfSomething)
                        {
                            if (entry.TypOfSometingInCell == TypOfSometingInCellEnum.Entry)
                            {
                                // Add_EntryName produces the submenu header, and all actions for
                                // this entry are added to entryHeader.Items.
                                MenuItem entryHeader = Add_EntryName(entry.calendarEntry, entry.TypOfSometingInCell);
                                // For a not-working user the submenu holds only the cancel action,
                                // matching the isNotWorking path of AddEntryContextMenu.
                                if (doNotAddEntryItem)
                                {
                                    Add_Ein_Stornieren_Item(entryHeader.Items, entry.calendarEntry);
                                }
                                else
                                {
                                    // Only entries still in status PLAN get the submit-application
                                    // item, placed at the top of their submenu.
                                    if (entry.TypOfSometingInCell == TypOfSometingInCellEnum.Entry &&
                                        entry.calendarEntry.ActualStatus.StringId == "PLAN")
                                    {
                                        entryHeader.Items.Add(Add_AntragAbschickenItem(entry.calendarEntry));
                                        entryHeader.Items.Add(new Separator());
                                    }

                                    var genehmigenItem = Add_GenehmigenItem(entry.calendarEntry);
                                    if (genehmigenItem != null) entryHeader.Items.Add(genehmigenItem);
                                    entryHeader.Items.Add(Add_Ein_AblehnenItem_Item(entry.calendarEntry));
                                    Add_Ein_Stornieren_Item(entryHeader.Items, entry.calendarEntry);
                                    entryHeader.Items.Add(new Separator());
                                    Add_EditEntryItem(entryHeader.Items, entry.calendarEntry);
                                    entryHeader.Items.Add(new Separator());
                                    // Entries in this branch also get the resend-mail item, which
                                    // the disapproval and cancel branches do not add.
                                    entryHeader.Items.Add(Add_MailNochmalSenden(entry.calendarEntry));
                                    entryHeader.Items.Add(new Separator());
                                    entryHeader.Items.Add(Add_EigenschaftenItem(entry.calendarEntry));
                                }
                                contextMenu.Items.Add(entryHeader);
                            }
                            else if (entry.TypOfSometingInCell == TypOfSometingInCellEnum.Deputy)
                            {
                            }
                            else if (entry.TypOfSometingInCell == TypOfSometingInCellEnum.IsDisaproval ||
                                     entry.TypOfSometingInCell == TypOfSometingInCellEnum.IsCancelEntry)
                            {
                                // Disapproval and cancel items get the same actions as in the flat
                                // layout, but nested under their own header.
                                MenuItem entryHeader = Add_EntryName(entry.calendarEntry, entry.TypOfSometingInCell);
                                var genehmigenItem = Add_GenehmigenItem(entry.calendarEntry);
                                if (genehmigenItem != null) entryHeader.Items.Add(genehmigenItem);
                                entryHeader.Items.Add(Add_Ein_AblehnenItem_Item(entry.calendarEntry));
                                Add_Ein_Stornieren_Item(entryHeader.Items, entry.calendarEntry);
                                entryHeader.Items.Add(new Separator());
                                Add_EditEntryItem(entryHeader.Items, entry.calendarEntry);
                                entryHeader.Items.Add(new Separator());
                                entryHeader.Items.Add(Add_EigenschaftenItem(entry.calendarEntry));
                                contextMenu.Items.Add(entryHeader);
                            }
                        }
                    }
                    break;
                case EnumContextMenu.LeftHeaderIsMitarbeiter:
                    // An employee header offers the entry overview and employee editing, both
                    // bound to that header.
                    FlexGrid_LeftHeader lefthHeaderIsMitarbeiter = (FlexGrid_LeftHeader)obj;
                    contextMenu.Items.Add(Add_Eintragsuebersicht(lefthHeaderIsMitarbeiter));
                    contextMenu.Items.Add(Add_MitarbeiterBearbeiten(lefthHeaderIsMitarbeiter));
                    break;
                case EnumContextMenu.CalendarDateCell:
                    PreVisualOneCell preVisualOneCell1 = (PreVisualOneCell)obj;
                    // rowNo is the leftHeader row index passed in by ChooseContextMenu, and the
                    // date list is taken from that row's header.
                    Datelist dateList = this.leftHeader[rowNo].DList;
                    contextMenu.Items.Add(this.Add_TerminLeistenEintragHinzufuegen(dateList));
                    // Edit and hide act only on the first item's CalDate. An empty cell offers
                    // just the add action and the list-level actions.
                    if (preVisualOneCell1.ListOfSomething.Count > 0)
                    {
                        contextMenu.Items.Add(Add_TerminLeistenEintragBearbeiten(dateList, preVisualOneCell1.ListOfSomething[0].CalDate));
                        contextMenu.Items.Add(Add_TerminLeistenEintragAusblenden(dateList, preVisualOneCell1.ListOfSomething[0].CalDate));
                    }
                    contextMenu.Items.Add(new Separator());
                    contextMenu.Items.Add(Add_TerminLeistenHinzufuegen());
                    contextMenu.Items.Add(Add_TerminLeistenBearbeiten(dateList));
                    // Add_TerminLeistenAusblenden returns null when building the item throws, for
                    // example when the row has no UnitParentId. The whole menu is then dropped and
                    // null is returned.
                    MenuItem menuItem = Add_TerminLeistenAusblenden(dateList, rowNo);
                    if (menuItem != null)
                    {
                        contextMenu.Items.Add(menuItem);
                    }
                    else
                    {
                        return null;
                    }
                    break;
                case EnumContextMenu.CalendarDateLeftHeaderCell:
                    // A null header or a negative No produces no menu.
                    if (obj == null) return null;

                    FlexGrid_LeftHeader calendarHeader = (FlexGrid_LeftHeader)obj;
                    if (calendarHeader.No < 0)
                        return null;
                    Datelist dateList2 = calendarHeader.DList;
                    contextMenu.Items.Add(this.Add_TerminLeistenEintragHinzufuegen(dateList2));
                    contextMenu.Items.Add(new Separator());
                    contextMenu.Items.Add(Add_TerminLeistenHinzufuegen());
                    contextMenu.Items.Add(this.Add_TerminLeistenBearbeiten(dateList2));
                    // The header's position in leftHeader is passed, and
                    // Add_TerminLeistenAusblenden indexes leftHeader with it.
                    MenuItem menuItem1 = Add_TerminLeistenAusblenden(dateList2, leftHeader.ToList().IndexOf(calendarHeader));
                    // As in the cell case, if no hide item can be built, no menu is shown.
                    if (menuItem1 != null)
                    {
                        contextMenu.Items.Add(menuItem1);
                    }
                    else
                    {
                        return null;
                    }
                    break;
                case EnumContextMenu.LeftHeaderIsAbteilung:
                    // A department header only offers adding an employee to it.
                    FlexGrid_LeftHeader lefthHeader = (FlexGrid_LeftHeader)obj;
                    contextMenu.Items.Add(Add_MitarbeiteHinzufuegen(lefthHeader));
                    break;
                // Unlisted contexts return the new, empty menu.
                default:
                    break;
            }

            // The returned instance is the same one now held in the contextMenu field.
            return contextMenu;
        }

        /// <summary>
        /// Appends the actions for a single calendar entry to menu.Items. The layout depends on the
        /// entry's status StringId and on whether the logged-in user must decide as deputy.
        /// </summary>
        public void AddEntryContextMenu(ref ContextMenu menu, CalendarEntryLight entry, bool withEditMenu = false,
            bool isNotWorking = false)
        {
            // For a not-working user only the cancel item is added, and the trailing mail and
            // properties items are skipped.
            if (isNotWorking)
            {
                Add_Ein_Stornieren_Item(menu.Items, entry);
                return;
            }

            // Loads the entry's employee so that their AbsUser can be checked against
            // mainWindow.masterTabUM.deputyApprovals.
            var mitarbeiter = QuavaTor.Businnes.Facade.Instance.GetMitarbeiter(entry.UserId, false, false, false);

            // The deputy accept/decline path needs all four conditions: the employee requires
            // deputy approval, the status is APPLICATION, the logged user is the deputy of this
            // application, and the logged user id is not 0. If any condition fails, the normal
            // layout in the else branch is used.
            if (entry.isDeputyMustApprove(mainWindow.masterTabUM.deputyApprovals, mitarbeiter.AbsUser) &&
                entry.ActualStatus.StringId == "APPLICATION" &&
                entry.isDeputyAndApplication(QuavaTor.Businnes.Facade.Instance.GetLoggedUser().ID) &&
                QuavaTor.Businnes.Facade.Instance.GetLoggedUser().ID != 0)
            {
                menu.Items.Add(Add_StellvertretungAnnehmenItem(entry));
                menu.Items.Add(Add_StellvertretungAblehmenItem(entry));
            }
            else
            {
                // An entry still in PLAN first gets the submit-application item and a separator.
                if (entry.ActualStatus.StringId == "PLAN")
                {
                    menu.Items.Add(Add_AntragAbschickenItem(entry));
                    menu.Items.Add(new Separator());
                }

                // A Stellvertretung entry whose deputy is mainWindow.loggedUser gets accept and
                // decline; every other case gets approve and reject. The branch above reads the
                // logged user from the Facade instead.
                if (entry.ActualStatus.StringId == "Stellvertretung" &&
                    entry.isDeputyAndApplication(mainWindow.loggedUser.ID))
                {
                    menu.Items.Add(Add_StellvertretungAnnehmenItem(entry));
                    menu.Items.Add(Add_StellvertretungAblehmenItem(entry));
                }
                else
                {
                    menu.Items.Add(Add_GenehmigenItem(entry));
                    menu.Items.Add(Add_Ein_AblehnenItem_Item(entry));
                }

                menu.Items.Add(new Separator());
                // Entries with status Stellvertretung get neither edit nor cancel. For other
                // entries, withEditMenu adds the edit item before cancel.
                if (entry.ActualStatus.StringId != "Stellvertretung")
                {
                    if (withEditMenu)
                    {
                        Add_EditEntryItem(menu.Items, entry);
                        menu.Items.Add(new Separator());
                    }

                    Add_Ein_Stornieren_Item(menu.Items, entry);
                    menu.Items.Add(new Separator());
                }
            }

            // Both branches end with resend-mail, a separator and properties.
            menu.Items.Add(Add_MailNochmalSenden(entry));
            menu.Items.Add(new Separator());
            menu.Items.Add(Add_EigenschaftenItem(entry));
        }

        /// <summary>
        /// Builds the edit-date-entry item. Its Tag pairs the date list with the clicked
        /// CalendarDate, and HendlerTerminLeistenEintragBearbeiten casts it back to exactly
        /// KeyValuePair&lt;Datelist, CalendarDate&gt;.
        /// </summary>
        private MenuItem Add_TerminLeistenEintragBearbeiten(Datelist datelist, CalendarDate cDate)
        {
            MenuItem item = new MenuItem();
            Path p = new Path()
            {
                Style = menuItemStyle,
                Fill = Brushes.Blue
            };
            // FindResource searches the element's resources up to the application resources and
            // throws ResourceNotFoundException if the geometry key is missing.
            p.Data = (Geometry)p.FindResource("Edit");
            p.Height = 10;
            item.Header = SuiteI18N.Res("DialogTimeLineCtxMenuTerminLeistenEintragBearbeiten");
            item.Icon = p;
            // Every item built in this file routes clicks to AnyMenuItem_Click; the Uid string set
            // below differs per builder.
            item.Click += new RoutedEventHandler(this.AnyMenuItem_Click);
            item.Cursor = Cursors.Hand;
            item.Uid = "Add_TerminLeistenEintragBearbeiten";

            // Enabled only when date-bar administration is allowed. A disabled item's icon gets a
            // translucent color with alpha 0x50, about 31% opacity.
            item.IsEnabled = mainWindow.IsEnableDatebarsAdministration;
            if (!item.IsEnabled)
            {
                ((System.Windows.Shapes.Path)item.Icon).Fill = (SolidColorBrush)(new BrushConverter().ConvertFrom("#500078D7"));
            }

            KeyValuePair<Datelist, CalendarDate> listAndCdate = new KeyValuePair<Datelist, CalendarDate>(datelist, cDate);
            item.Tag = listAndCdate;

            return item;
        }

        /// <summary>
        /// Builds the hide-date-entry item. It uses the same Tag shape, which
        /// HendlerTerminLeistenEintragAusblenden casts back.
        /// </summary>
        private MenuItem Add_TerminLeistenEintragAusblenden(Datelist datelist, CalendarDate cDate)
        {
            MenuItem item = new MenuItem();
            Path p = new Path()
            {
                Style = menuItemStyle,
                Fill = Brushes.Red
            };
            p.Data = (Geometry)p.FindResource("ButtonCancel");
            p.Height = 10;
            item.Header = SuiteI18N.Res("DialogTimeLineCtxMenuTerminLeistenEintragAusblenden");
            item.Icon = p;
            item.Click += new RoutedEventHandler(this.AnyMenuItem_Click);
            item.Cursor = Cursors.Hand;
            item.Uid = "Add_TerminLeistenEintragAusblenden";

            item.IsEnabled = mainWindow.IsEnableDatebarsAdministration;
            if (!item.IsEnabled)
            {
                ((System.Windows.Shapes.Path)item.Icon).Fill = (SolidColorBrush)(new BrushConverter().ConvertFrom("#50ff0000"));
            }

            KeyValuePair<Datelist, CalendarDate> listAndCdate = new KeyValuePair<Datelist, CalendarDate>(datelist, cDate);
            item.Tag = listAndCdate;

            return item;
        }

        /// <summary>
        /// Builds the add-date-list item. It sets no Tag, because HendlerTerminLeistenHinzufuegen
        /// needs no payload.
        /// </summary>
        private MenuItem Add_TerminLeistenHinzufuegen()
        {
            MenuItem item = new MenuItem();
            Path p = new Path()
            {
                Style = menuItemStyle,
                Fill = Brushes.Green
            };
            p.Data = (Geometry)p.FindResource("IconPlus");
            item.Header = SuiteI18N.Res("DialogTimeLineCtxMenuTerminLeistenHinzufuegen");
            item.Icon = p;
            item.Click += new RoutedEventHandler(this.AnyMenuItem_Click);
            item.Cursor = Cursors.Hand;
            item.Uid = "Add_TerminLeistenHinzufuegen";

            item.IsEnabled = mainWindow.IsEnableDatebarsAdministration;
            if (!item.IsEnabled)
            {
                ((System.Windows.Shapes.Path)item.Icon).Fill = (SolidColorBrush)(new BrushConverter().ConvertFrom("#50008000"));
            }

            return item;
        }

        /// <summary>
        /// Builds the edit-date-list item. The Tag is the Datelist itself, which
        /// HendlerTerminLeistenBearbeiten casts back.
        /// </summary>
        private MenuItem Add_TerminLeistenBearbeiten(Datelist dalelist)
        {
            MenuItem item = new MenuItem();
            Path p = new Path()
            {
                Style = menuItemStyle,
                Fill = Brushes.Blue
            };
            p.Data = (Geometry)p.FindResource("Edit");
            item.Header = SuiteI18N.Res("DialogTimeLineCtxMenuTerminLeistenBearbeiten");
            item.Icon = p;
            item.Click += new RoutedEventHandler(this.AnyMenuItem_Click);
            item.Cursor = Cursors.Hand;
            item.Uid = "Add_TerminLeistenBearbeiten";

            item.IsEnabled = mainWindow.IsEnableDatebarsAdministration;
            if (!item.IsEnabled)
            {
                ((System.Windows.Shapes.Path)item.Icon).Fill = (SolidColorBrush)(new BrushConverter().ConvertFrom("#500078D7"));
            }

            item.Tag = dalelist;
            return item;
        }

        /// <summary>
        /// Builds the hide-date-list item, whose Tag pairs the row header's UnitParentId with the
        /// list. Any exception, including a row outside leftHeader or a missing resource, makes it
        /// return null, and the callers treat null as no menu.
        /// </summary>
        private MenuItem Add_TerminLeistenAusblenden(Datelist dalelist, int row)
        {
            try
            {
                MenuItem item = new MenuItem();
                Path p = new Path()
                {
                    Style = menuItemStyle,
                    Fill = Brushes.Red
                };
                p.Data = (Geometry)p.FindResource("ButtonCancel");
                item.Header = SuiteI18N.Res("DialogTimeLineCtxMenuTerminLeistenAusblenden");
                item.Icon = p;
                item.Click += new RoutedEventHandler(this.AnyMenuItem_Click);
                item.Cursor = Cursors.Hand;
                item.Uid = "Add_TerminLeistenAusblenden";

                item.IsEnabled = mainWindow.IsEnableDatebarsAdministration;
                if (!item.IsEnabled)
                {
                    ((System.Windows.Shapes.Path)item.Icon).Fill = (SolidColorBrush)(new BrushConverter().ConvertFrom("#50ff0000"));
                }

                // UnitParentId.Value throws when it has no value, and the catch below turns that
                // into a null result.
                int id = leftHeader[row].UnitParentId.Value;
                KeyValuePair<int, Datelist> datalistForDelete = new KeyValuePair<int, Datelist>(id, dalelist);
                item.Tag = datalistForDelete;
                return item;
            }
            catch
            {
                return null;
            }
        }

        #region Handler

        /// <summary>
        /// Opens the employee dialog for the unit modally, owned by the main window. ShowDialog
        /// blocks, so the info panel is reset to user 0 only after the dialog closes.
        /// </summary>
        private void HendlerMitarbeiterHinzufuegen(int unitId)
        {
            WndMitarbeiter wndMitarbeiter = new WndMitarbeiter(unitId)
            {
                Owner = mainWindow
            };
            wndMitarbeiter.ShowDialog();
            mainWindow.masterTabUM.mitarbeiterInformationenenUserId = 0;
            mainWindow.masterTabUM.SetMitarbeiterInformationenenPanel(0);
        }

        /// <summary>
        /// Same flow for editing: once the modal dialog closes, the stored user id is cleared and
        /// the panel is reloaded for the edited userId.
        /// </summary>
        private void HendlerMitarbeiterBearbeiten(ulong userId)
        {
            WndMitarbeiter wndMitarbeiter = new WndMitarbeiter(userId, false)
            {
                Owner = mainWindow
            };
            wndMitarbeiter.ShowDialog();
            mainWindow.masterTabUM.mitarbeiterInformationenenUserId = 0;
            mainWindow.masterTabUM.SetMitarbeiterInformationenenPanel(userId);
        }

        /// <summary>
        /// Each handler unboxes item.Tag to the exact type its builder stored and forwards it to
        /// masterTabUM; a mismatched Tag type throws InvalidCastException.
        /// </summary>
        private void HendlerTerminLeistenAusblenden(MenuItem item)
        {
            KeyValuePair<int, Datelist> listAndDtl = (KeyValuePair<int, Datelist>)item.Tag;
            mainWindow.masterTabUM.TerminLeistenAusblenden(listAndDtl);
        }

        private void HendlerTerminLeistenBearbeiten(MenuItem item)
        {

            Datelist dateList = (Datelist)item.Tag;
            mainWindow.masterTabUM.TerminLeistenBearbeiten(dateList);
        }

        private void HendlerTerminLeistenHinzufuegen(MenuItem item)
        {
            mainWindow.masterTabUM.TerminLeistenHinzufuegen();
        }

        private void HendlerTerminLeistenEintragAusblenden(MenuItem item)
        {
            KeyValuePair<Datelist, CalendarDate> cDateForDelete = (KeyValuePair<Datelist, CalendarDate>)item.Tag;
            mainWindow.masterTabUM.TerminLeistenEintragAusblenden(cDateForDelete);
        }

        private void HendlerTerminLeistenEintragBearbeiten(MenuItem item)
        {
            KeyValuePair<Datelist, CalendarDate> listAndCDate = (KeyValuePair<Datelist, CalendarDate>)item.Tag;
            mainWindow.masterTabUM.TerminLeistenEintragBearbeiten(listAndCDate);
        }

        /// <summary>
        /// Expects Tag to hold a StringHashMap, so the add-entry item must be built with that
        /// payload.
        /// </summary>
        private void HendlerTerminLeistenEintragHinzufuegen(MenuItem item)
        {
            StringHashMap keywords = (StringHashMap)item.Tag;
            mainWindow.masterTabUM.TerminLeistenEintragHinzufuegen(keywords);
        }

        /// <summary>
        /// Entry ids travel as a boxed ulong. Unboxing a Tag that was boxed as int into ulong
        /// throws, so the builder must box this exact type.
        /// </summary>
        private void HendlerCancelEntry(MenuItem item, bool stornoQuestion)
        {
            ulong entryId = (ulong)item.Tag;
            mainWindow.masterTabUM.CancelEntry(entryId, stornoQuestion);
        }

        /// <summary>
        /// Group ids are boxed as int, unlike the entry and series ids, which are ulong.
        /// </summary>
        private void HendlerCancelEntryGruppe(MenuItem item, bool stornoQuestion)
        {
            int groupId = (int)item.Tag;
            mainWindow.masterTabUM.CancelEntryGruppe(groupId, stornoQuestion);
        }

        private void HendlerCancelEntrySerien(MenuItem item, bool stornoQuestion)
        {
            ulong repetitionTemplateId = (ulong)item.Tag;
            mainWindow.masterTabUM.CancelEntrySerien(repetitionTemplateId, stornoQuestion);
        }

        /// <summary>
        /// The application-cancel variants forward only the id and pass no confirmation flag.
        /// </summary>
        private void HendlerApplicationCancelEntry_Normal(MenuItem item)
        {
            ulong entryId = (ulong)item.Tag;
            mainWindow.masterTabUM.ApplicationCancelEntry_Normal(entryId);
        }

        private void HendlerApplicationCancelEntry_Gruppe(MenuItem item)
        {
            int groupId = (int)item.Tag;
            mainWindow.masterTabUM.ApplicationCancelEntry_Gruppe(groupId);
        }

        #endregion

        /// <summary>
        /// Writes each department row's daily availability count onto entryCanvas. It runs only
        /// when availability display is switched on and the personnel module is active.
        /// </summary>
        private void DrawAvailabilityForShownUnits()
        {
            if (!mainWindow.masterTabUM.showAvailability || !Facade.Instance.IsPersonalModulAktiviert())
                return;

            int row = 0;
            int col;
            double top;
            PreVisualOneCell pvOneCell;

            float fontSize = (float)FlexGridConstants.fontSize;

            // row advances for every header, not only departments, so y positions line up with
            // grid rows. Rows are square, so cellWidth also serves as the row height.
            foreach (FlexGrid_LeftHeader lh in leftHeader.ToList())
            {
                if (lh.IsAbteilung())
                {
                    col = 0;

                    // Centers the text vertically: row offset plus stroke plus half the free space
                    // inside the cell, moved up by 1.
                    top = row * cellWidth + FlexGridConstants.strokeThickness + (CellWidthNetto - fontSize) / 2.0 - 1;
                    // One column per day, from EntryStartDate up to but not including
                    // EntryEndDate.
                    for (DateTime date = EntryStartDate; date < EntryEndDate; date = date.AddDays(1))
                    {
                        // The cache is keyed by the header's No, not by its row index.
                        FlexGridDataCache[lh.No].TryGetValue(date, out pvOneCell);
                        var text = pvOneCell.AvailabilityHierarchicalSummingCount.ToString();

                        // Centers horizontally using an estimated text width of half the font size
                        // per character. For example, with cellWidth 20, fontSize 10 and text
                        // "12", the width is 10, giving (20-10)/2 = 5, plus half the stroke, plus
                        // col*20.
                        var left = col * cellWidth + FlexGridConstants.strokeThickness / 2.0 + (cellWidth - text.Length * (fontSize / 2.0f)) / 2.0;

                        TextShape ts = new TextShape(text, fontSize, Colors.Black, left, top);
                        entryCanvas.Children.Add(ts);

                        col++;
                    }
                }
                row++;
            }
        }

        /// <summary>
        /// Zeichnet die Datumsspalten "quer" im Hintergrund der Einträge (Grid).
        /// </summary>
        public void DrawDateList()
        {
            // Nothing is drawn while date bars are hidden.
            if (!mainWindow.IsEnableDatebarsVisible)
                return;

            // count is the length of the current run of consecutive days that hold a calendar
            // date. foundCalendarHeader marks an open run, positionOfTextInCell is its first
            // column and titleCalendarDate is the name shown on it.
            int currentRow = 0;
            int col;
            PreVisualOneCell preVisualOneCell;
            bool foundCalendarHeader = false;
            int count = 0;
            bool isCalendarDateInCell;
            float fontSize = (float)FlexGridConstants.fontSize;
            double top, left;
            int positionOfTextInCell = 0;

            string titleCalendarDate = String.Empty;

            foreach (FlexGrid_LeftHeader lh in leftHeader.ToList())
            {
                if (lh.IsDateList())
                {
                    col = 0;
                    for (DateTime date = EntryStartDate; date < EntryEndDate; date = date.AddDays(1))
                    {
                        FlexGridDataCache[lh.No].TryGetValue(date, out preVisualOneCell);
                        isCalendarDateInCell = false;

                        // Only the first cell of a run sets the title; later cells in the same run
                        // break without changing it. Different dates on adjacent days therefore
                        // merge into one band named after the first.
                        foreach (var something in preVisualOneCell.ListOfSomething)
                        {
                            if (something.IsCalendarDateInCell)
                            {
                                isCalendarDateInCell = true;
                                if (foundCalendarHeader)
                                    break;
                                titleCalendarDate = something.CalDate.Name;
                                break;
                            }
                        }

                        // A day with a date extends the run, and the first day of the run fixes
                        // where the title text goes.
                        if (isCalendarDateInCell)
                        {
                            count++;
                            if (!foundCalendarHeader)
                                positionOfTextInCell = col;
                            foundCalendarHeader = true;
                        }
                        else
                        {
                            // A day without a date closes an open run, and the band covers the
                            // count cells just before col. For example, dates at columns 2, 3 and
                            // 4 close at col 5, giving x = (5-3)*cellWidth + stroke and width =
                            // 3*cellWidth - stroke, with the title at column 2.
                            if (foundCalendarHeader)
                            {
                                Rectangle rect = new Rectangle();
                                rect.Height = CellWidthNetto;
                                // Subtracting the stroke leaves the right gridline of the last
                                // cell visible.
                                rect.Width = count * cellWidth - FlexGridConstants.strokeThickness;
                                rect.StrokeThickness = 0;
                                rect.Fill = new SolidColorBrush(lh.Background);
                                rect.Opacity = 0.7;
                                rect.Margin = new Thickness((col - count) * cellWidth + FlexGridConstants.strokeThickness,
                                                            currentRow * cellWidth + FlexGridConstants.strokeThickness,
                                                            0,
                                                            0);
                                entryCanvas.Children.Add(rect);

                                top = currentRow * cellWidth + FlexGridConstants.strokeThickness + (CellWidthNetto - fontSize) / 2.0 - 1;
                                left = positionOfTextInCell * cellWidth + FlexGridConstants.strokeThickness;
                                TextShape ts = new TextShape(titleCalendarDate, fontSize, Colors.Black, left, top);
                                ts.Opacity = 0.85;
                                entryCanvas.Children.Add(ts);
                            }
                            // Reset on every day without a date, whether or not a run was open.
                            count = 0;
                            foundCalendarHeader = false;
                        }
                        col++;
                    }
                    // A run still open after the last day is drawn from column colCount - count,
                    // with opacity 0.9 instead of 0.7.
                    if (foundCalendarHeader)
                    {
                        Rectangle rect = new Rectangle();
                        rect.Height = CellWidthNetto;
                        rect.Width = count * cellWidth - FlexGridConstants.strokeThickness;
                        rect.StrokeThickness = 0;
                        rect.Fill = new SolidColorBrush(lh.Background);
                        rect.Opacity = 0.9;

                        rect.Margin = new Thickness((colCount - count) * cellWidth + FlexGridConstants.strokeThickness,
                                                    currentRow * cellWidth + FlexGridConstants.strokeThickness,
                                                    0,
                                                    0);
                        entryCanvas.Children.Add(rect);

                        top = currentRow * cellWidth + FlexGridConstants.strokeThickness + (CellWidthNetto - fontSize) / 2.0 - 1;
                        left = positionOfTextInCell * cellWidth + FlexGridConstants.strokeThickness;
                        TextShape ts = new TextShape(titleCalendarDate, fontSize, Colors.Black, left, top);
                        ts.Opacity = 0.85;
                        entryCanvas.Children.Add(ts);
                    }
                    // Reset so that a run never carries over into the next date-list row.
                    count = 0;
                    foundCalendarHeader = false;
                }
                // Counts every header so the next date list is drawn on its true grid row.
                currentRow++;
            }
        }

        /// <summary>
        /// heuteColumn is a nullable column index. When it is set, one faint rectangle (opacity
        /// 0.12) is drawn in that column for every row, marking the whole column.
        /// </summary>
        public void DrawHeuteColummn()
        {
            if (heuteColumn == null)
                return;

            int row = 0;
            int col = (int)heuteColumn;
            foreach (FlexGrid_LeftHeader lh in leftHeader.ToList())
            {
                Rectangle rect = new Rectangle();
                rect.Height = CellWidthNetto;
                rect.Width = cellWidth - FlexGridConstants.strokeThickness;
                rect.StrokeThickness = 0;
                rect.Fill = FlexGridConstants.STANDARD_FLEXGRID_BACKGROUND_COLOR_SELECTED_CELL;
                rect.Opacity = 0.12;
                rect.Margin = new Thickness(col * cellWidth + FlexGridConstants.strokeThickness, row * cellWidth + FlexGridConstants.strokeThickness, 0, 0);
                entryCanvas.Children.Add(rect);
                row++;
            }
        }

        /// <summary>
        /// Maps a click point in a panel part to a context and builds the menu. CM starts as an
        /// empty menu, so unlisted parts, and left-header clicks with no row or with a header of
        /// none of the three kinds, return an empty menu rather than null. Null comes back when the
        /// entry-panel point misses a date, a row or a cache cell, when CellTyp is unhandled, or
        /// when CreateContextMenu returns null.
        /// </summary>
        private ContextMenu ChooseContextMenu(PanelPartEnum panelPart, Point p)
        {
            ContextMenu CM = new ContextMenu();
            switch (panelPart)
            {
                case PanelPartEnum.GroupEntry:
                    CM = CreateContextMenu(EnumContextMenu.GroupEntry, null);
                    break;
                case PanelPartEnum.EntryPanel:
                    // X maps to a date relative to EntryStartDate and Y to a row index; either can
                    // be null when the point lies outside the grid.
                    DateTime? startDate = FlexGridUtil.GetDateOfCoordinateX(p.X, this.EntryStartDate);
                    int? row = FlexGridUtil.GetRowNoOfCoordinateY(p.Y);
                    PreVisualOneCell idc = null;
                    if (startDate != null && row != null)
                    {
                        // The row index selects a header, and that header's No is the
                        // FlexGridDataCache key.
                        if (!FlexGridDataCache[leftHeader[(int)row].No].TryGetValue((DateTime)startDate, out idc))
                            return null;
                    }
                    else
                    {
                        return null;
                    }

                    switch (idc.CellTyp)
                    {
                        case CellTypEnum.Empty:
                            CM = CreateContextMenu(EnumContextMenu.CellIsEmpty, null);
                            break;
                        case CellTypEnum.CalendarDate:
                            // The column is the number of whole days since EntryStartDate; for
                            // example, a start on Jan 1 and a click on Jan 4 give 3.
                            int col = ((DateTime)startDate - EntryStartDate).Days;
                            CM = CreateContextMenu(EnumContextMenu.CalendarDateCell, idc, col, (int)row);
                            break;
                        case CellTypEnum.Something:
                            CM = CreateContextMenu(EnumContextMenu.EntryIsInCell, idc, (int)row);
                            break;
                        default:
                            CM = null;
                            break;
                    }
                    break;
                case PanelPartEnum.LeftHeader:
                    int? rowOfLeftHeaser = FlexGridUtil.GetRowNoOfCoordinateY(p.Y);
                    if (rowOfLeftHeaser != null)
                    {
                        FlexGrid_LeftHeader lefthHeaderIsMitarbeiter = leftHeader[(int)rowOfLeftHeaser];
                        // Checks run in order: employee, then date list, then department. The
                        // first match decides the menu.
                        if (lefthHeaderIsMitarbeiter.IsMitarbeiter())
                        {
                            CM = CreateContextMenu(EnumContextMenu.LeftHeaderIsMitarbeiter, lefthHeaderIsMitarbeiter);
                        }
                        else if (lefthHeaderIsMitarbeiter.IsDateList())
                        {
                            CM = CreateContextMenu(EnumContextMenu.CalendarDateLeftHeaderCell, lefthHeaderIsMitarbeiter);
                        }
                        else if (lefthHeaderIsMitarbeiter.IsAbteilung())
                        {
                            CM = CreateContextMenu(EnumContextMenu.LeftHeaderIsAbteilung, lefthHeaderIsMitarbeiter);
                        }
                    }
                    break;
                default:
                    break;

            }

            return CM;
        }
    }
}
