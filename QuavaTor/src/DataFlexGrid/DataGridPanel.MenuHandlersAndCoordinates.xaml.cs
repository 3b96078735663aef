/*
 * Context-menu and mouse handling for the grid panel, plus shared sizing values and coordinate
 * math for the grid. Most handlers read an id from the clicked MenuItem's Tag and either pass it
 * to masterTabUM or the Facade singleton, or open a modal dialog owned by the panel's window.
 * After a dialog reports a save, they reload the grid under a wait cursor. FlexGridUtil converts
 * between pixels, row or column numbers and dates, using a pitch of cellWidthNetto plus
 * strokeThickness. Changing those mutable FlexGridConstants fields therefore shifts every
 * conversion at once.
 */
using EvroLor;
using EvroLor.AbsenceManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;
using QuavaTor.Common;
using Evrolor.Common;
using QuavaTor.Businnes;
using Evrolor.Common.WPF;
using Evrolor.WPF.Controls;
using Evrolor.Zeiterfassung.Data;

namespace QuavaTor.DataFlexGrid
{
    /// <summary>
    /// Interaktionslogik für DataGridPanel.xaml
    /// </summary>
    public partial class DataGridPanel : UserControl
    {
       
        /// <summary>
        /// ApplicationCancelEntrySerie
        /// </summary>
        /// <param name="item"></param>
        private void HendlerApplicationCancelEntry_Serien(MenuItem item)
        {
            // Tag must hold a boxed ulong here; unboxing a boxed value of any other type throws
            // InvalidCastException.
            ulong serieId = (ulong)item.Tag;
            mainWindow.masterTabUM.ApplicationCancelEntry_Serien(serieId, true, true);
        }

        /// <summary>
        /// Ablehunge all
        /// </summary>
        /// <param name="item"></param>
        private void HendlerToDisapprovalEntry(MenuItem item, bool stellvertretung = false)
        {
            ulong serieId = (ulong)item.Tag;
            // stellvertretung defaults to false and is passed through unchanged, so callers that
            // omit it disapprove as the regular approver.
            mainWindow.masterTabUM.ToDisapproveEntry(serieId, stellvertretung);
        }

        /// <summary>
        /// Genehme selected & related
        /// </summary>
        /// <param name="item"></param>
        private void HendlerToApproveEntry(MenuItem item)
        {
            ulong serieId = (ulong)item.Tag;
            mainWindow.masterTabUM.ToApproveEntry(serieId, true);
        }

        private void HendlerOverviewSelected(MenuItem item)
        {
            // Tag holds a left-header row object, not an id; setting Owner keeps the modal dialog
            // in front of the panel's window.
            WndEntryOverview wndEntryOverview = new WndEntryOverview((Evrolor.Common.FlexGrid_LeftHeader)item.Tag);
            wndEntryOverview.Owner = Window.GetWindow(this);
            wndEntryOverview.ShowDialog();
        }

        private void HendlerPropertiesSelected(MenuItem item)
        {
            ulong id = (ulong)item.Tag;
            mainWindow.masterTabUM.PropertiesSelected(id);
        }

        private void HendlerMailNochmalSenden(MenuItem item)
        {
            List<ActionMessageEX> list = Facade.Instance.GetLastActionInfo();
            ulong id = (ulong)item.Tag;
            Facade.Instance.MailNochmalSenden(id);
            // Messages are read again after MailNochmalSenden so the dialog shows what this send
            // produced; a null or empty list shows no dialog at all.
            list = Facade.Instance.GetLastActionInfo();
            if (list != null && list.Any())
            {
                WndActionMessages wndActionMessages = new WndActionMessages(list);
                wndActionMessages.SetTitle("");
                wndActionMessages.Owner = Window.GetWindow(this);
                wndActionMessages.ShowDialog();
            }
        }
        /// <summary>
        /// Builds the dialog input from the current selection: the date span comes from the
        /// selected columns and the user ids from the selected rows. With no selection it returns
        /// without showing anything.
        /// </summary>
        private void HendlerAddEntryItem()
        {
            List<ulong> l_userIds = new List<ulong>();
            if (selectedManager == null || selectedManager.SelectedEntryCells == null)
            {
                return;
            }

            // Columns are day offsets from EntryStartDate; for example, a start of 1 March with
            // Column 2 and Column2 4 gives 3 March to 5 March.
            DateTime dateFrom = EntryStartDate.AddDays(selectedManager.SelectedEntryCells.Column);
            DateTime dateTo = EntryStartDate.AddDays(selectedManager.SelectedEntryCells.Column2);
            ulong userId = 0;

            // Row through Row2 inclusive; if Row were greater than Row2 the loop would not run and
            // the list would stay empty.
            for (int i = selectedManager.SelectedEntryCells.Row; i <= selectedManager.SelectedEntryCells.Row2; i++)
            {
                if (leftHeader[i].IsMitarbeiter())
                {
                    userId = (ulong)leftHeader[i].ContextId;

                    // Several selected rows can share one ContextId, so the check keeps each
                    // employee id only once; rows that are not employees are skipped above.
                    if (!l_userIds.Exists(u => u == userId))
                        l_userIds.Add((ulong)leftHeader[i].ContextId);
                }
            }


            WndCalendarEntry wndCalendarEntry = new WndCalendarEntry(l_userIds, dateFrom, dateTo);
            // The dialog is shown only when it still has users, so a selection of only
            // non-employee rows opens nothing.
            if (!wndCalendarEntry.UsersIsEmpty)
            {

                wndCalendarEntry.Owner = Window.GetWindow(this);
                wndCalendarEntry.ShowDialog();
                // The reload is skipped when the dialog was closed without saving, which avoids a
                // costly grid rebuild.
                if (wndCalendarEntry.IsSavedSomething)
                {

                    using (new WaitCursor())
                    {
                        GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.GlobalCacheTemporaryEntrys);
                    }
                }
            }
        }

        private void HendlerDeputyAccept(MenuItem item)
        {

            ulong id = (ulong)item.Tag;
            mainWindow.masterTabUM.DeputyAccept(id);
        }




        private void HendlerAntragAbschickenItem(MenuItem item)
        {
            string errMsg = "";
            ulong id = (ulong)item.Tag;
            // The entry is loaded by id and submitted with the "APPLICATION" action under a wait
            // cursor.
            CalendarEntry ce = Facade.Instance.GetCalendarEntryByID(id);
            using (var wc = new WaitCursor())
                Facade.Instance.SetCalendarEntry(ce, "APPLICATION", ref errMsg, true);

            // SetCalendarEntry leaves its outcome messages in the facade, and they are shown here
            // before the grid is refreshed.
            List<ActionMessageEX> list = Facade.Instance.GetLastActionInfo();
            if (list.Any())
            {
                WndActionMessages form2 = new WndActionMessages(list);
                form2.Owner = Window.GetWindow(this);
                form2.ShowDialog();                
            }

            // Unlike the edit handlers, this reload runs whether or not anything was reported,
            // since the submit itself changes the entry.
            using (var wc = new WaitCursor())
                GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.GlobalCacheTemporaryEntrys);

            
        }






        private void HendlerEditEntry(MenuItem item)
        {
            // EdityTyp selects what the shared dialog edits; the group and series handlers below
            // follow the same show, check and reload steps.
            WndCalendarEntry wce = new WndCalendarEntry((ulong)item.Tag, EdityTyp.Entry);
            wce.Owner = Window.GetWindow(this);
            wce.ShowDialog();

            if (wce.IsSavedSomething)
            {
                using (new WaitCursor())
                {
                GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.GlobalCacheTemporaryEntrys);
                }
            }
        }

        /// <summary>
        /// Hendler EditGruppe
        /// </summary>
        /// <param name="item"></param>
        private void HendlerEditGruppe(MenuItem item)
        {
            // For groups the Tag holds a boxed int, so it is unboxed as int first and then
            // converted; a direct ulong unbox would throw.
            WndCalendarEntry wce = new WndCalendarEntry((ulong)(int)item.Tag, EdityTyp.Group);
            wce.Owner = Window.GetWindow(this);
            wce.ShowDialog();

            if (wce.IsSavedSomething)
            {
                using (new WaitCursor())
                {
                    GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.GlobalCacheTemporaryEntrys);
                }
            }
        }

        private void HendlerEditSerien(MenuItem item)
        {
            WndCalendarEntry wce = new WndCalendarEntry((ulong)item.Tag, EdityTyp.Serie);
            wce.Owner = Window.GetWindow(this);
            wce.ShowDialog();

            if (wce.IsSavedSomething)
            {
                using (new WaitCursor())
                {
                    GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.GlobalCacheTemporaryEntrys);
                }
            }
        }

        private void HendlerSchichte(MenuItem item)
        {
            WndSchicht wnd = new WndSchicht((ulong)item.Tag);
            wnd.Owner = Window.GetWindow(this);
            wnd.ShowDialog();

            if (wnd.IsSomethingChanged)
            {
                using (new WaitCursor())
                {
                    // Shift changes reload with EntrysReload rather than
                    // GlobalCacheTemporaryEntrys, and only when the dialog reports a change.
                    GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.EntrysReload);
                }
            }

        }

        private void scrLeft_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            try
            {
                // The row number only confirms the click fell below the top border strokes. The
                // employee opened is the one held in mitarbeiterInformationenenUserId, and only if
                // the current user may edit that employee's org unit. Any exception is logged
                // instead of propagating.
                int? rowNo = FlexGridUtil.GetRowNoOfCoordinateY(Mouse.GetPosition(this.leftHeaderCanvas).Y);
                if (rowNo != null && mainWindow.masterTabUM.mitarbeiterInformationenenUserId.HasValue)
                {

                    Mitarbeiter mitarbeiter1 = ((AbstractFacade)Facade.Instance).GetMitarbeiter(mainWindow.masterTabUM.mitarbeiterInformationenenUserId.Value, false, false, false);
                    if (((AbstractFacade)Facade.Instance).UeberpruefeBearbeitenRecht_Unit(((User)mitarbeiter1).OrgUnit.ID))
                      HendlerMitarbeiterBearbeiten((ulong)mainWindow.masterTabUM.mitarbeiterInformationenenUserId);
                }

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        public void scrEntry_LayoutUpdated(object sender, EventArgs e)
        {
            try
            {
                // ExtentWidth stays 0 until layout has measured the content, so scrolling earlier
                // would have nothing to scroll. Unsubscribing afterwards makes the jump to
                // startViewDate happen once, so later layout passes do not reset the user's scroll
                // position.
                if (scrEntry.ExtentWidth > 0)
                {
                    this.ScrollTooDate(this.startViewDate);
                    this.scrEntry.LayoutUpdated -= scrEntry_LayoutUpdated;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }


        private void entryCanvas_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Only a multi-cell selection opens the add dialog here. A single-cell click,
                // where Row equals Row2 and Column equals Column2, does nothing. Exceptions are
                // logged at debug level with the message only.
                if (quickEntryDialogOpening)
                {

                    if (selectedManager.SelectedEntryCells.Row != selectedManager.SelectedEntryCells.Row2 || selectedManager.SelectedEntryCells.Column != selectedManager.SelectedEntryCells.Column2)
                    {
                        this.HendlerAddEntryItem();
                    }

                }

            }
            catch (Exception ex)
            {
                AppLogManager.Debug(ex.Message);
            }
            
        }
    }


    /// <summary>
    /// The readonly *Default fields keep the starting sizes, while their non-readonly counterparts
    /// can be changed at runtime; FlexGridUtil reads only the mutable ones.
    /// </summary>
    public static class FlexGridConstants
    {
        public static readonly double fontSizeDefault = 10;
        public static readonly double cellWidthNettoDefault = 18;
        public static readonly double strokeThicknessDefault = 1.0;
        public static readonly double leftHeaderWidthDefault = 240;

        public static double fontSize = 10.0;
        public static double cellWidthNetto = 18;
        public static double strokeThickness = 1.0;
        public static double leftHeaderWidth = 240;
        /// <summary>
        /// Top header row heights in pixels, consumed by GetTopHeaderRowNoOfCoordinateY to tell the
        /// month, week and day rows apart.
        /// </summary>
        public static readonly int topHeaderRowMonthHeight = 26;
        public static readonly int topHeaderRowKWHeight = 26;
        public static readonly int topHeaderRowDayHeight = 35;

        public static readonly string FlexGridTopHeadre_TopLine = "#D3E4FB";
        public static readonly string FlexGridTopHeadre_BottomLine = "#97BAEA";
        public static readonly string FlexGridTopHeadre_DaysLine = "#E4ECF7";
        public static readonly string FlexGridTopHeadre_HeuteTagColor = "#b3b3b3";

        public static readonly string FlexGridUnsichtbarMitarbeiterForeground = "Gray";

        public static readonly Color LineColorDefault = (Color)ColorConverter.ConvertFromString("#AAAAAA");
        public static readonly Color FreeDayColorDefault = Colors.LemonChiffon;
        public static readonly Color WorkDayColorDefault = Colors.Beige;
        public static readonly Color SelectionLineColorDefault = Colors.Blue;
        public static readonly SolidColorBrush STANDARD_FLEXGRID_BACKGROUND_COLOR_SELECTED_CELL = Brushes.Yellow;
    }

    public static class FlexGridUtil
    {
        public static int RandNumber(int Low, int High)
        {
            // The seed is the first 8 hex digits of a new Guid parsed as an int, so calls in quick
            // succession still get different seeds. The result is in the range Low inclusive to
            // High exclusive.
            Random r = new Random(int.Parse(Guid.NewGuid().ToString().Substring(0, 8), System.Globalization.NumberStyles.HexNumber));
            return r.Next(Low, High);
        }

        /// <summary>
        /// Returns null when either coordinate falls outside the grid (x below 0 or y inside the
        /// top border), otherwise the single cell under the point.
        /// </summary>
        public static CellRange GetCellRangeOfCoordinate(Point p)
        {
            CellRange result = null;

            int? rowNo = GetRowNoOfCoordinateY(p.Y);
            bool convertOk = true;
            if (rowNo == null) convertOk = false;
            int? colNo = GetColNoOfCoordinateX(p.X);
            if (colNo == null) convertOk = false;

            if (convertOk) result = new CellRange(rowNo.Value, colNo.Value);

            return result;
        }
        public static int? GetColNoOfCoordinateX(double x)
        {
            if (x < 0) return null;
            // With the defaults the pitch is 19, so any x from 38 up to but not including 57
            // truncates to column 2.
            return (int)(x / (FlexGridConstants.cellWidthNetto + FlexGridConstants.strokeThickness));

        }
        public static int? GetRowNoOfCoordinateY(double y)
        {
            if (y < FlexGridConstants.strokeThickness * 2) return null;
            // Two stroke widths at the top are skipped first. With the defaults, y from 2 up to 21
            // gives row 0, and y = 21 gives (21 - 2) / 19 = row 1.
            return (int)((y - FlexGridConstants.strokeThickness * 2) / (FlexGridConstants.cellWidthNetto + FlexGridConstants.strokeThickness));
        }
        public static int? GetTopHeaderRowNoOfCoordinateY(double y)
        {
            int? result = null;
            if (y < FlexGridConstants.strokeThickness * 2) return null;
            // With the defaults, y up to 25 is row 0, up to 50 is row 1, up to 83 is row 2, and
            // anything lower returns null.
            if (y <= (FlexGridConstants.topHeaderRowMonthHeight - FlexGridConstants.strokeThickness)) result = 0;
            else if (y <= (FlexGridConstants.topHeaderRowMonthHeight + FlexGridConstants.topHeaderRowKWHeight - FlexGridConstants.strokeThickness * 2)) result = 1;
            else if (y <= (FlexGridConstants.topHeaderRowMonthHeight + FlexGridConstants.topHeaderRowKWHeight + FlexGridConstants.topHeaderRowDayHeight - FlexGridConstants.strokeThickness * 4)) result = 2;

            return result;
        }

        public static DateTime? GetDateOfCoordinateX(double x, DateTime date)
        {
            if (x < 0) return null;
            // Uses the same pitch and truncation as GetColNoOfCoordinateX, so a column and its
            // date always agree.
            int dayDifference = (int)(x / (FlexGridConstants.cellWidthNetto + FlexGridConstants.strokeThickness));
            return date.AddDays(dayDifference);
        }

        public static double GetStartCoordinateX(DateTime date, DateTime EntryStartDate)
        {
            DateTime first = EntryStartDate;

            // TimeSpan.Days counts whole days only, so a time-of-day difference under 24 hours is
            // dropped; a date before EntryStartDate yields a negative x.
            return (date - first).Days * (FlexGridConstants.cellWidthNetto + FlexGridConstants.strokeThickness);
        }

        public static int GetColOfDate(DateTime date, DateTime EntryStartDate)
        {
            DateTime first = EntryStartDate;
            

            // The column index can be negative for dates before EntryStartDate; callers must
            // range-check it before indexing.
            return (date - first).Days;
        }

        /// <summary>
        /// Mutates and returns the same list. All replaces every queued variant. Once the list is
        /// exactly [All], other variants are ignored, because All already covers them, and a
        /// variant already queued is not added twice.
        /// </summary>
        public static List<ExterneChangedVariant> AddNewAction(List<ExterneChangedVariant> actions, ExterneChangedVariant newItem)
        {
            bool isAllreadyExist = false;
            if (newItem == ExterneChangedVariant.All)
            {
                actions.Clear();
                actions.Add(newItem);
            }
            else if (!(actions.Count == 1 && actions[0] == ExterneChangedVariant.All))
            {
                foreach (ExterneChangedVariant item in actions)
                {
                    if (item == newItem)
                    {
                        isAllreadyExist = true;
                        break;
                    }
                }

                if (!isAllreadyExist)
                {
                    actions.Add(newItem);
                }
            }



            return actions;
        }
       
    }



}
