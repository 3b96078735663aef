/*
 * Builds the WPF MenuItem objects that DataGridPanel's right-click context menus offer in three
 * places: calendar entries on the grid, the left row header and the bottom date header. Each
 * builder creates an item with a Path icon styled by the shared menuItemStyle field, a localized
 * header from SuiteI18N, the common AnyMenuItem_Click handler, a Uid naming the action and a Tag
 * carrying the id or object that action needs. Whether an item is enabled comes from the entry's
 * current status plus permission queries on Facade.Instance, and disabled items stay in the menu
 * with a translucent icon fill. For the cancellation actions, dispatcher methods choose group,
 * series or single-entry variants from GroupId and SerialID and append them to the caller's
 * ItemCollection. The other builders return a single item for the caller to place.
 */
using Evrolor.Common;
using Evrolor.Common.WPF;
using QuavaTor.Businnes;
using EvroLor.CommonDatabase;
using EvroLor.UserManagement;
using EvroLor.Utils;
using Evrolor.Suite.Core.Services;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using KhFreigabeMeldungStatusID = EvroLor.AbsenceManagement.CalendarEntryChangeTypes;

namespace QuavaTor.DataFlexGrid
{
    public partial class DataGridPanel
    {
        #region CALENDAR ENTRIES ON THE GRID



        /// <summary>
        /// Builds the "apply for cancellation" item for an entry that belongs to a group. It is
        /// enabled only when the entry is neither cancelled nor already awaiting cancellation and
        /// Facade.CheckCalendarEntryAction allows a CANCELAPPLICATION for it. Otherwise the item is
        /// still returned, but greyed out.
        /// </summary>
        private MenuItem Add_StornierenBeantragtItem_Gruppe(CalendarEntryLight entry)
        {
            MenuItem menuItem = new MenuItem();

            System.Windows.Shapes.Path pathIcon6 = new System.Windows.Shapes.Path();
            // menuItemStyle is a field shared by every builder in this file, so changing it
            // restyles all context-menu icons at once.
            pathIcon6.Style = menuItemStyle;
            pathIcon6.Fill = System.Windows.Media.Brushes.Red;
            // The Path is not yet in a visual tree, so FindResource resolves the "Close" geometry
            // from application-level resources. It throws if the key is missing, so every icon key
            // used in this file must exist there.
            pathIcon6.Data = (System.Windows.Media.Geometry)pathIcon6.FindResource("Close");

            menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuGruppeStornierenBeantragt");
            menuItem.Icon = pathIcon6;
            // Every item in this file shares the AnyMenuItem_Click handler; apart from the header,
            // the Uid and Tag set here are what differ between the items.
            menuItem.Click += new RoutedEventHandler(AnyMenuItem_Click);
            menuItem.Cursor = System.Windows.Input.Cursors.Hand;
            menuItem.Uid = "Add_StornierenBeantragtItemGruppe";
            // The Tag carries the entry's own Id rather than its GroupId, unlike the group
            // approval and group cancel items, which are tagged with GroupId.
            menuItem.Tag = entry.Id;

            string error = string.Empty;
            // Both cancellation states short-circuit to disabled without calling the Facade, so
            // the Facade check only runs for entries that could still move into CANCELAPPLICATION.
            if ((entry.ActualStatus.StringId != KhFreigabeMeldungStatusID.CANCELATION)
                && (entry.ActualStatus.StringId != KhFreigabeMeldungStatusID.CANCELAPPLICATION)
                )
            {
                // The WaitCursor object lives only for the duration of the Facade check and is
                // disposed when the block exits, even if the check throws.
                using (new Evrolor.Common.WPF.WaitCursor())
                {
                    menuItem.IsEnabled = Facade.Instance.CheckCalendarEntryAction(entry, KhFreigabeMeldungStatusID.CANCELAPPLICATION, ref error);
                }
            }
            else
            {
                menuItem.IsEnabled = false;
            }

            // The fill was already red from above, so this step only changes the disabled case.
            // There the icon gets the same red in #AARRGGBB form with a 0x50 alpha, so it reads as
            // dimmed.
            if (menuItem.IsEnabled)
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = System.Windows.Media.Brushes.Red;
            else
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#50ff0000");

            return menuItem;
        }


        /// <summary>
        /// Series variant of the cancellation request. It uses the same status gate and Facade
        /// check as the group variant, but the Tag holds SerialID, so the series rather than a
        /// single entry travels with the click.
        /// </summary>
        private MenuItem Add_StornierenBeantragtItem_Serien(CalendarEntryLight entry)
        {
            MenuItem menuItem = new MenuItem();

            System.Windows.Shapes.Path pathIcon6 = new System.Windows.Shapes.Path();
            pathIcon6.Style = menuItemStyle;
            pathIcon6.Fill = System.Windows.Media.Brushes.Red;
            pathIcon6.Data = (System.Windows.Media.Geometry)pathIcon6.FindResource("Close");

            menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuSerienStornierenBeantragt");
            menuItem.Icon = pathIcon6;
            menuItem.Click += new RoutedEventHandler(AnyMenuItem_Click);
            menuItem.Cursor = System.Windows.Input.Cursors.Hand;
            menuItem.Uid = "Add_StornierenBeantragtItemSerien";
            // SerialID is stored here without a cast, whereas the direct series cancel item boxes
            // it as ulong. Code that unboxes the Tag must use the exact boxed type of the item it
            // came from.
            menuItem.Tag = entry.SerialID;

            string error = string.Empty;
            if ((entry.ActualStatus.StringId != KhFreigabeMeldungStatusID.CANCELATION) && (entry.ActualStatus.StringId != KhFreigabeMeldungStatusID.CANCELAPPLICATION))
            {
                using (new Evrolor.Common.WPF.WaitCursor())
                {
                    menuItem.IsEnabled = Facade.Instance.CheckCalendarEntryAction(entry, KhFreigabeMeldungStatusID.CANCELAPPLICATION, ref error);
                }
            }
            else
            {
                menuItem.IsEnabled = false;
            }

            if (menuItem.IsEnabled)
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = System.Windows.Media.Brushes.Red;
            else
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#50ff0000");

            return menuItem;
        }

        /// <summary>
        /// Single-entry variant of the cancellation request. Besides applying the status gate, it
        /// picks one of two header texts depending on whether the logged-in user is the entry's
        /// deputy-and-approver.
        /// </summary>
        private MenuItem Add_StornierenBeantragtItem_Normal(CalendarEntryLight entry)
        {
            MenuItem menuItem = new MenuItem();

            System.Windows.Shapes.Path pathIcon6 = new System.Windows.Shapes.Path();
            pathIcon6.Style = menuItemStyle;
            pathIcon6.Fill = System.Windows.Media.Brushes.Red;
            pathIcon6.Data = (System.Windows.Media.Geometry)pathIcon6.FindResource("Close");

            menuItem.Icon = pathIcon6;
            menuItem.Click += new RoutedEventHandler(AnyMenuItem_Click);
            menuItem.Cursor = System.Windows.Input.Cursors.Hand;
            menuItem.Uid = "Add_StornierenBeantragtItemNormal";
            menuItem.Tag = entry.Id;

            string error = string.Empty;
            if ((entry.ActualStatus.StringId != KhFreigabeMeldungStatusID.CANCELATION) && (entry.ActualStatus.StringId != KhFreigabeMeldungStatusID.CANCELAPPLICATION))
            {
                using (new Evrolor.Common.WPF.WaitCursor())
                {
                    // The header is assigned only on this branch, so an entry already in
                    // CANCELATION or CANCELAPPLICATION yields a disabled item without header text.
                    // The logged user is cast to User, and the cast throws if GetLoggedUser
                    // returns any other type.
                    if (entry.isDeputyAndApproval(((EvroLor.UserManagement.User)Facade.Instance.GetLoggedUser()).ID))
                        menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuStellvertretungStornierenBeantragt");
                    else
                        menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuStornierenBeantragt");
                    menuItem.IsEnabled = Facade.Instance.CheckCalendarEntryAction(entry, KhFreigabeMeldungStatusID.CANCELAPPLICATION, ref error);
                }
            }
            else
            {
                menuItem.IsEnabled = false;
            }

            if (menuItem.IsEnabled)
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = System.Windows.Media.Brushes.Red;
            else
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#50ff0000");

            return menuItem;
        }

        /// <summary>
        /// Chooses which cancellation-request item to append. GroupId is tested before SerialID, so
        /// an entry with GroupId 5 and SerialID 9 gets only the group item. Only entries with
        /// neither id above zero get the single-entry item.
        /// </summary>
        private void Add_StornierenBeantragtItem(System.Windows.Controls.ItemCollection cMenu, CalendarEntryLight entry)
        {
            if (entry.GroupId>0)
            {
                cMenu.Add(Add_StornierenBeantragtItem_Gruppe(entry));
            }
            else if (entry.SerialID > 0)
            {
                cMenu.Add(Add_StornierenBeantragtItem_Serien(entry));
            }
            else
            {
                cMenu.Add(Add_StornierenBeantragtItem_Normal(entry));
            }
        }

        /// <summary>
        /// Builds the item that approves a pending cancellation for a whole group. Unlike the
        /// request items, it is enabled only while the entry is exactly in CANCELAPPLICATION and
        /// the Facade allows CANCELAPPROVAL.
        /// </summary>
        private MenuItem Add_StornierenBeantragGenehmigenItem_Gruppe(CalendarEntryLight entry)
        {
            MenuItem menuItem = new MenuItem();

            System.Windows.Shapes.Path pathIcon6 = new System.Windows.Shapes.Path();
            pathIcon6.Style = menuItemStyle;
            pathIcon6.Fill = System.Windows.Media.Brushes.Red;
            pathIcon6.Data = (System.Windows.Media.Geometry)pathIcon6.FindResource("Close");

            menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuGruppeStornierenGenehmigen");
            menuItem.Icon = pathIcon6;
            menuItem.Click += new RoutedEventHandler(AnyMenuItem_Click);
            menuItem.Cursor = System.Windows.Input.Cursors.Hand;
            // This Uid and the GroupId Tag are identical to those of Add_StornierenItem_Gruppe.
            // Anything that branches on Uid alone therefore treats approving a pending group
            // cancellation and cancelling the group directly the same way.
            menuItem.Uid = "Add_StornierenItemGruppe";
            menuItem.Tag = entry.GroupId;

            string error = string.Empty;
            // Any other status, CANCELATION included, disables the item without asking the Facade.
            if (entry.ActualStatus.StringId == KhFreigabeMeldungStatusID.CANCELAPPLICATION)
            {
                using (new Evrolor.Common.WPF.WaitCursor())
                {
                    menuItem.IsEnabled = Facade.Instance.CheckCalendarEntryAction(entry, KhFreigabeMeldungStatusID.CANCELAPPROVAL, ref error);
                }
            }
            else
            {
                menuItem.IsEnabled = false;
            }
            
            if (menuItem.IsEnabled)
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = System.Windows.Media.Brushes.Red;
            else
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#50ff0000");

            return menuItem;
        }




        /// <summary>
        /// Series counterpart of the group approval item. The Tag holds SerialID, and the Uid again
        /// matches the one used by the direct series cancel item.
        /// </summary>
        private MenuItem Add_StornierenBeantragGenehmigenItem_Serien(CalendarEntryLight entry)
        {
            MenuItem menuItem = new MenuItem();

            System.Windows.Shapes.Path pathIcon6 = new System.Windows.Shapes.Path();
            pathIcon6.Style = menuItemStyle;
            pathIcon6.Fill = System.Windows.Media.Brushes.Red;
            pathIcon6.Data = (System.Windows.Media.Geometry)pathIcon6.FindResource("Close");

            menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuSerialStornierenGenehmigen");
            menuItem.Icon = pathIcon6;
            menuItem.Click += new RoutedEventHandler(AnyMenuItem_Click);
            menuItem.Cursor = System.Windows.Input.Cursors.Hand;
            menuItem.Uid = "Add_StornierenItemSerien";
            menuItem.Tag = entry.SerialID;

            string error = string.Empty;
            if (entry.ActualStatus.StringId == KhFreigabeMeldungStatusID.CANCELAPPLICATION)
            {
                using (new Evrolor.Common.WPF.WaitCursor())
                {
                    menuItem.IsEnabled = Facade.Instance.CheckCalendarEntryAction(entry, KhFreigabeMeldungStatusID.CANCELAPPROVAL, ref error);
                }
            }
            else
            {
                menuItem.IsEnabled = false;
            }
            
            if (menuItem.IsEnabled)
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = System.Windows.Media.Brushes.Red;
            else
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#50ff0000");

            return menuItem;
        }


        /// <summary>
        /// Single-entry approval item. It is tagged with the entry Id and shares its Uid with the
        /// single-entry direct cancel item.
        /// </summary>
        private MenuItem Add_StornierenBeantragGenehmigenItem_Normal(CalendarEntryLight entry)
        {
            MenuItem menuItem = new MenuItem();

            System.Windows.Shapes.Path pathIcon6 = new System.Windows.Shapes.Path();
            pathIcon6.Style = menuItemStyle;
            pathIcon6.Fill = System.Windows.Media.Brushes.Red;
            pathIcon6.Data = (System.Windows.Media.Geometry)pathIcon6.FindResource("Close");

            menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuStornierenGenehmigen");
            menuItem.Icon = pathIcon6;
            menuItem.Click += new RoutedEventHandler(AnyMenuItem_Click);
            menuItem.Cursor = System.Windows.Input.Cursors.Hand;
            menuItem.Uid = "Add_StornierenItemNormal";
            menuItem.Tag = entry.Id;
            string error = string.Empty;
            if (entry.ActualStatus.StringId == KhFreigabeMeldungStatusID.CANCELAPPLICATION)
            {
                using (new Evrolor.Common.WPF.WaitCursor())
                {
                    menuItem.IsEnabled = Facade.Instance.CheckCalendarEntryAction(entry, KhFreigabeMeldungStatusID.CANCELAPPROVAL, ref error);
                }
            }
            else
            {
                menuItem.IsEnabled = false;
            }
            if (menuItem.IsEnabled)
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = System.Windows.Media.Brushes.Red;
            else
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#50ff0000");

            return menuItem;
        }

        /// <summary>
        /// Appends approval items. Group entries get only the group item, and plain entries get
        /// only the single-entry item. Series entries get two: first the one approving this single
        /// occurrence, then the one for the whole series. The order of the Add calls decides the
        /// order in the menu.
        /// </summary>
        private void Add_StornierenBeantragGenehmigenItem(System.Windows.Controls.ItemCollection cMenu, CalendarEntryLight entry)
        {
            if (entry.GroupId > 0)
            {
                cMenu.Add(Add_StornierenBeantragGenehmigenItem_Gruppe(entry));
            }
            else if (entry.SerialID > 0)
            {
                cMenu.Add(Add_StornierenBeantragGenehmigenItem_Normal(entry));
                cMenu.Add(Add_StornierenBeantragGenehmigenItem_Serien(entry));
            }
            else
            {
                cMenu.Add(Add_StornierenBeantragGenehmigenItem_Normal(entry));
            }
        }

        /// <summary>
        /// Direct cancellation of a whole group. The status gate matches the request items, but the
        /// Facade is asked about CANCELATION rather than CANCELAPPLICATION.
        /// </summary>
        private MenuItem Add_StornierenItem_Gruppe(CalendarEntryLight entry)
        {
            MenuItem menuItem = new MenuItem();

            System.Windows.Shapes.Path pathIcon6 = new System.Windows.Shapes.Path();
            pathIcon6.Style = menuItemStyle;
            pathIcon6.Fill = System.Windows.Media.Brushes.Red;
            pathIcon6.Data = (System.Windows.Media.Geometry)pathIcon6.FindResource("Close");

            menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuGruppeStornieren");
            menuItem.Icon = pathIcon6;
            menuItem.Click += new RoutedEventHandler(AnyMenuItem_Click);
            menuItem.Cursor = System.Windows.Input.Cursors.Hand;
            menuItem.Uid = "Add_StornierenItemGruppe";
            menuItem.Tag = entry.GroupId;

            string error = string.Empty;
            if ((entry.ActualStatus.StringId != KhFreigabeMeldungStatusID.CANCELATION)
                && (entry.ActualStatus.StringId != KhFreigabeMeldungStatusID.CANCELAPPLICATION)
                )
            {
                using (new Evrolor.Common.WPF.WaitCursor())
                {
                    menuItem.IsEnabled = Facade.Instance.CheckCalendarEntryAction(entry, KhFreigabeMeldungStatusID.CANCELATION, ref error);
                }
            }
            else
            {
                menuItem.IsEnabled = false;
            }

            if (menuItem.IsEnabled)
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = System.Windows.Media.Brushes.Red;
            else
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#50ff0000");

            return menuItem;
        }




        /// <summary>
        /// Direct cancellation of a whole series, tagged with SerialID. It uses the same status
        /// gate as the group version and asks the Facade about CANCELATION.
        /// </summary>
        private MenuItem Add_StornierenItem_Serien(CalendarEntryLight entry)
        {
            MenuItem menuItem = new MenuItem();

            System.Windows.Shapes.Path pathIcon6 = new System.Windows.Shapes.Path();
            pathIcon6.Style = menuItemStyle;
            pathIcon6.Fill = System.Windows.Media.Brushes.Red;
            pathIcon6.Data = (System.Windows.Media.Geometry)pathIcon6.FindResource("Close");

            menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuSerienStornieren");
            menuItem.Icon = pathIcon6;
            menuItem.Click += new RoutedEventHandler(AnyMenuItem_Click);
            menuItem.Cursor = System.Windows.Input.Cursors.Hand;
            menuItem.Uid = "Add_StornierenItemSerien";
            // The Tag is boxed as ulong here, so a consumer must unbox it as ulong. The series
            // request and approval items box SerialID without this cast.
            menuItem.Tag = (ulong)entry.SerialID;

            string error = string.Empty;
            if ((entry.ActualStatus.StringId != KhFreigabeMeldungStatusID.CANCELATION) && (entry.ActualStatus.StringId != KhFreigabeMeldungStatusID.CANCELAPPLICATION))
            {
                using (new Evrolor.Common.WPF.WaitCursor())
                {
                    menuItem.IsEnabled = Facade.Instance.CheckCalendarEntryAction(entry, KhFreigabeMeldungStatusID.CANCELATION, ref error);
                }
            }
            else
            {
                menuItem.IsEnabled = false;
            }

            if (menuItem.IsEnabled)
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = System.Windows.Media.Brushes.Red;
            else
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#50ff0000");

            return menuItem;
        }


        /// <summary>
        /// Direct cancellation of the single entry, tagged with its Id, with opcion selecting the
        /// header text.
        /// </summary>
        private MenuItem Add_StornierenItem_Normal(CalendarEntryLight entry, int opcion)
        {
            MenuItem menuItem = new MenuItem();

            System.Windows.Shapes.Path pathIcon6 = new System.Windows.Shapes.Path();
            pathIcon6.Style = menuItemStyle;
            pathIcon6.Fill = System.Windows.Media.Brushes.Red;
            pathIcon6.Data = (System.Windows.Media.Geometry)pathIcon6.FindResource("Close");

            // The dispatcher passes 1 for standalone entries and 2 when this item sits next to a
            // group or series cancel item. Any other value leaves the header unset.
            if(opcion == 1)
                menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuStornieren");
            else if(opcion == 2)
                menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuStornierenOpcion2");

            menuItem.Icon = pathIcon6;
            menuItem.Click += new RoutedEventHandler(AnyMenuItem_Click);
            menuItem.Cursor = System.Windows.Input.Cursors.Hand;
            menuItem.Uid = "Add_StornierenItemNormal";
            menuItem.Tag = entry.Id;

            string error = string.Empty;
            if ((entry.ActualStatus.StringId != KhFreigabeMeldungStatusID.CANCELATION)
                && (entry.ActualStatus.StringId != KhFreigabeMeldungStatusID.CANCELAPPLICATION)
                )
            {
                using (new Evrolor.Common.WPF.WaitCursor())
                {
                    menuItem.IsEnabled = Facade.Instance.CheckCalendarEntryAction(entry, KhFreigabeMeldungStatusID.CANCELATION, ref error);
                }
            }
            else
            {
                menuItem.IsEnabled = false;
            }

            if (menuItem.IsEnabled)
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = System.Windows.Media.Brushes.Red;
            else
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#50ff0000");

            return menuItem;
        }

        /// <summary>
        /// Appends direct-cancel items. For a group or series member, the single-entry item (header
        /// variant 2) comes first, followed by the group or series item. A standalone entry gets
        /// only the single-entry item with header variant 1. GroupId wins over SerialID, as in the
        /// other dispatchers.
        /// </summary>
        private void Add_StornierenItem(System.Windows.Controls.ItemCollection cMenu, CalendarEntryLight entry)
        {
            if (entry.GroupId > 0)
            {
                cMenu.Add(Add_StornierenItem_Normal(entry, 2));
                cMenu.Add(Add_StornierenItem_Gruppe(entry));
            }
            else if (entry.SerialID>0)
            {
                cMenu.Add(Add_StornierenItem_Normal(entry, 2 ));
                cMenu.Add(Add_StornierenItem_Serien(entry));
            }
            else
            {
                cMenu.Add(Add_StornierenItem_Normal(entry, 1 ));
            }
        }

        /// <summary>
        /// Item for accepting a deputy assignment on the entry. It is tagged with the entry Id,
        /// uses a green ButtonOK icon and is set enabled without any status or permission check.
        /// </summary>
        private MenuItem Add_StellvertretungAnnehmenItem(CalendarEntryLight entry)
        {
            MenuItem menuItem = new MenuItem();

            System.Windows.Shapes.Path pathIcon6 = new System.Windows.Shapes.Path();
            pathIcon6.Style = menuItemStyle;
            pathIcon6.Fill = System.Windows.Media.Brushes.Green;
            pathIcon6.Data = (System.Windows.Media.Geometry)pathIcon6.FindResource("ButtonOK");

            menuItem.Header = SuiteI18N.Res("DialogTimeLinebtnDeputyAccept");
            menuItem.Icon = pathIcon6;
            menuItem.Click += new RoutedEventHandler(AnyMenuItem_Click);
            menuItem.Cursor = System.Windows.Input.Cursors.Hand;
            menuItem.Uid = "Add_StellvertretungAnnehmenItem";
            menuItem.Tag = entry.Id;
            menuItem.IsEnabled = true;
            if (!menuItem.IsEnabled)
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#500078D7");

            return menuItem;
        }


        /// <summary>
        /// Item for declining a deputy assignment, tagged with the entry Id and set enabled without
        /// any check. No Fill is assigned, so the icon's colour comes from menuItemStyle if that
        /// style defines one.
        /// </summary>
        private MenuItem Add_StellvertretungAblehmenItem(CalendarEntryLight entry)
        {
            MenuItem menuItem = new MenuItem();

            System.Windows.Shapes.Path pathIcon6 = new System.Windows.Shapes.Path();
            pathIcon6.Style = menuItemStyle;
            pathIcon6.Data = (System.Windows.Media.Geometry)pathIcon6.FindResource("ButtonCancel");

            menuItem.Header = SuiteI18N.Res("DialogTimeLinebtnDeputyDisapprove");
            menuItem.Icon = pathIcon6;
            menuItem.Click += new RoutedEventHandler(AnyMenuItem_Click);
            menuItem.Cursor = System.Windows.Input.Cursors.Hand;
            menuItem.Uid = "Add_StellvertrtungAbnehmenItem";
            menuItem.Tag = entry.Id;
            menuItem.IsEnabled = true;
            if (!menuItem.IsEnabled)
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#500078D7");

            return menuItem;
        }

        /// <summary>
        /// Item to send the entry's notification mail again, tagged with the entry Id and shown
        /// with the eMailIcon geometry.
        /// </summary>
        private MenuItem Add_MailNochmalSenden(CalendarEntryLight entry)
        {
            MenuItem menuItem = new MenuItem();

            System.Windows.Shapes.Path pathIcon6 = new System.Windows.Shapes.Path();
            pathIcon6.Style = menuItemStyle;
            pathIcon6.Data = (System.Windows.Media.Geometry)pathIcon6.FindResource("eMailIcon");

            menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuMailMochmalSenden");
            menuItem.Icon = pathIcon6;
            menuItem.Click += new RoutedEventHandler(AnyMenuItem_Click);
            menuItem.Cursor = System.Windows.Input.Cursors.Hand;
            menuItem.Uid = "Add_MailNochmalSenden";
            menuItem.Tag = entry.Id;

            // Enabled when any of four conditions holds: the logged-in user owns the entry; the
            // logged-in user's ID is 0; or the user is leader or assistant for the entry's owner
            // in the Planung function or in the Freigabe function. Because || stops at the first
            // true term, the Facade leader queries run only if both id comparisons fail, and the
            // Freigabe query only if Planung fails.
            menuItem.IsEnabled = (entry.UserId == ((EvroLor.UserManagement.User)Facade.Instance.GetLoggedUser()).ID) || (((EvroLor.UserManagement.User)Facade.Instance.GetLoggedUser()).ID == 0) ||
                Facade.Instance.IsLeaderOrAssistent(entry.UserId, (int)Helpers.Funktion.Planung) ||
                Facade.Instance.IsLeaderOrAssistent(entry.UserId, (int)Helpers.Funktion.Freigabe);

            // A disabled item remains in the menu; only its icon fill changes, to a translucent
            // colour in #AARRGGBB form with a 0x50 alpha.
            if (!menuItem.IsEnabled)
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#500078D7");

            return menuItem;
        }



        /// <summary>
        /// Properties item, tagged with the entry Id. It is enabled only when the Facade reports
        /// that the logged-in user may view the entries of the entry's owner.
        /// </summary>
        private MenuItem Add_EigenschaftenItem(CalendarEntryLight entry)
        {
            MenuItem menuItem = new MenuItem();

            System.Windows.Shapes.Path pathIcon6 = new System.Windows.Shapes.Path();
            pathIcon6.Style = menuItemStyle;
            pathIcon6.Data = (System.Windows.Media.Geometry)pathIcon6.FindResource("Properties");

            menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuEigenschaften");
            menuItem.Icon = pathIcon6;
            menuItem.Click += new RoutedEventHandler(AnyMenuItem_Click);
            menuItem.Cursor = System.Windows.Input.Cursors.Hand;
            menuItem.Uid = "Add_EigenschaftenItem";
            menuItem.Tag = entry.Id;

            menuItem.IsEnabled = Facade.Instance.MayViewEntriesOfUser(entry.UserId);

            if (!menuItem.IsEnabled)
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#500078D7");

            return menuItem;
        }

        /// <summary>
        /// Builds a header-only title item naming the clicked thing, with no click handler, icon or
        /// Uid attached. For Entry, IsDisaproval and IsCancelEntry it shows the absence type name
        /// followed by the current status in parentheses. For example, a type named "Vacation" with
        /// status "Requested" gives "Vacation (Requested)". Any enum value not listed returns an
        /// item with no header.
        /// </summary>
        private MenuItem Add_EntryName(CalendarEntryLight entry, TypOfSometingInCellEnum type)
        {
            MenuItem menuItem = new MenuItem();

            switch (type)
            {
                case TypOfSometingInCellEnum.Entry:
                case TypOfSometingInCellEnum.IsDisaproval:
                case TypOfSometingInCellEnum.IsCancelEntry:
                    menuItem.Header = entry.LightType.AbsName + " (" + entry.ActualStatus.DisplayName + ")";
                    break;
                case TypOfSometingInCellEnum.Deputy:
                    {
                    // For a deputy cell, the title names the entry's owner. A Kontext of type
                    // Mitarbeiter carrying the owner's UserId is resolved to a full name by the
                    // Facade, and that name is inserted into the localized tooltip format string.
                    Evrolor.Zeiterfassung.Data.Kontext kontext = new Evrolor.Zeiterfassung.Data.Kontext();
                    kontext.Typ = Evrolor.Zeiterfassung.Data.KontextTyp.Mitarbeiter;
                    kontext.Id = entry.UserId;

                    string info = Facade.Instance.GetKontextObjectFullName(kontext);

                    menuItem.Header = string.Format(SuiteI18N.Res("DialogTimeLineDeputyToolTip"), info);
                }
                break;
            }

            return menuItem;
        }

        #endregion


        #region HEADER EN LA IZQUIERDA

        /// <summary>
        /// Left-header item that opens the entry overview for the row. The whole header object is
        /// the Tag, and enablement treats ContextId, cast to ulong, as the user id for the
        /// view-permission check.
        /// </summary>
        private MenuItem Add_Eintragsuebersicht(FlexGrid_LeftHeader left)
        {
            MenuItem menuItem = new MenuItem();

            System.Windows.Shapes.Path pathIcon1 = new System.Windows.Shapes.Path();
            pathIcon1.Style = menuItemStyle;
            pathIcon1.Data = (System.Windows.Media.Geometry)pathIcon1.FindResource("All");
            menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuEintraguebersicht");
            menuItem.Icon = pathIcon1;
            menuItem.Click += new RoutedEventHandler(AnyMenuItem_Click);
            menuItem.Cursor = System.Windows.Input.Cursors.Hand;
            menuItem.Uid = "Add_Eintragsuebersicht";
            menuItem.Tag = left;

            menuItem.IsEnabled = Facade.Instance.MayViewEntriesOfUser((ulong)left.ContextId);

            if (!menuItem.IsEnabled)
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#500078D7");

            return menuItem;
        }
        /// <summary>
        /// Left-header item for editing the row's employee, with ContextId as the Tag. The edit
        /// right is checked on the parent unit, so UnitParentId must have a value: reading Value of
        /// an empty nullable throws InvalidOperationException.
        /// </summary>
        private MenuItem Add_MitarbeiterBearbeiten(FlexGrid_LeftHeader left)
        {
            MenuItem menuItem = new MenuItem();

            System.Windows.Shapes.Path pathIcon2 = new System.Windows.Shapes.Path();
            pathIcon2.Style = menuItemStyle;
            pathIcon2.Data = (System.Windows.Media.Geometry)pathIcon2.FindResource("Mitarbeiter");
            menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuMitarbeiterBearbeiten");
            menuItem.Icon = pathIcon2;
            menuItem.Click += new RoutedEventHandler(AnyMenuItem_Click);
            menuItem.Cursor = System.Windows.Input.Cursors.Hand;
            menuItem.Uid = "MitarbeiterBearbeiten";
            menuItem.Tag = left.ContextId;

            // Only the denied case sets anything. Otherwise IsEnabled keeps the MenuItem default
            // of true, and the icon keeps whatever fill its style gives it.
            if (!Facade.Instance.UeberpruefeBearbeitenRecht_Unit(left.UnitParentId.Value))
            {
                menuItem.IsEnabled = false;
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#500078D7");
            }

            return menuItem;
        }
        /// <summary>
        /// Left-header item for adding an employee to a unit row. Here ContextId is treated as the
        /// unit id and cast to int, both for the Tag and for the edit-right check, so the Tag is a
        /// boxed int.
        /// </summary>
        private MenuItem Add_MitarbeiteHinzufuegen(FlexGrid_LeftHeader left)
        {
            MenuItem menuItem = new MenuItem();

            System.Windows.Shapes.Path pathIcon3 = new System.Windows.Shapes.Path();
            pathIcon3.Style = menuItemStyle;
            pathIcon3.Data = (System.Windows.Media.Geometry)pathIcon3.FindResource("BenutzerHinzufugen");
            menuItem.Header = SuiteI18N.Res("DialogMainTabAbteilungenTooltipHeadMitarbeiterHinzufuegen");
            menuItem.Icon = pathIcon3;
            menuItem.Click += new RoutedEventHandler(AnyMenuItem_Click);
            menuItem.Cursor = System.Windows.Input.Cursors.Hand;
            menuItem.Uid = "MitarbeiterHinzufuegen";
            menuItem.Tag = (int)left.ContextId;

            if (!Facade.Instance.UeberpruefeBearbeitenRecht_Unit((int)left.ContextId))
            {
                menuItem.IsEnabled = false;
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#500078D7");
            }

            return menuItem;
        }

        #endregion

        #region HEADER UNTEN
        /// <summary>
        /// Bottom-header item for adding a date-bar entry. Enablement follows the main window's
        /// IsEnableDatebarsAdministration flag. The disabled icon uses a translucent form of the
        /// green fill set above, in #AARRGGBB form with a 0x50 alpha.
        /// </summary>
        private MenuItem Add_TerminLeistenEintragHinzufuegen(Datelist datelist)
        {
            MenuItem menuItem = new MenuItem();

            System.Windows.Shapes.Path pathIcon3 = new System.Windows.Shapes.Path();
            pathIcon3.Style = menuItemStyle;
            pathIcon3.Fill = System.Windows.Media.Brushes.Green;
            pathIcon3.Data = (System.Windows.Media.Geometry)pathIcon3.FindResource("IconPlus");
            pathIcon3.Height = 10;

            menuItem.Header = SuiteI18N.Res("DialogTimeLineCtxMenuTerminLeistenEintragHinzufuegen");
            menuItem.Icon = pathIcon3;
            menuItem.Click += new RoutedEventHandler(AnyMenuItem_Click);
            menuItem.Cursor = System.Windows.Input.Cursors.Hand;
            menuItem.Uid = "Add_TerminLeistenEintragHinzufuegen";

            menuItem.IsEnabled = this.mainWindow.IsEnableDatebarsAdministration;
            if (!menuItem.IsEnabled)
                ((System.Windows.Shapes.Path)menuItem.Icon).Fill = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#50008000");

            // The Tag is a StringHashMap holding the start and end dates currently selected in
            // topHeader, plus the clicked Datelist under the key "datelist". The click receives
            // the date range and the target list together in one object.
            StringHashMap hm = selectedManager.GetSelectedStartEndDate(topHeader);
            hm.Add("datelist", datelist);
            menuItem.Tag = hm;

            return menuItem;
        }
        #endregion HEADER UNTEN
    }
}
