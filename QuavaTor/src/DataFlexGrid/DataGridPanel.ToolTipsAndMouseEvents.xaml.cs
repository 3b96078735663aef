/*
 * Builds and draws the fixed left header column of the planning grid and handles the mouse,
 * tooltip, scrolling and date-picker events of its three canvases: entry, left header and top
 * header. GetLeftHeader_ALL turns the org-unit tree into a flat row list. DrawLeftHeader paints
 * those rows, and later events index into the same list by row number through FlexGridUtil's
 * coordinate helpers. Each canvas has its own ToolTip field and timer: a mouse move opens a
 * tooltip, and the timer tick or a mouse leave closes it again. Clicks and drags pass cell ranges
 * to selectedManager, and changing the picker month or the month count triggers a full grid
 * reload.
 */
using EvroLor.Common;
using EvroLor.UserManagement;
using QuavaTor.Services;
using Evrolor.Common;
using Evrolor.WPF.Controls;
using EvroLor.Utils;
using QuavaTor.Businnes;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Evrolor.Zeiterfassung.Data;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Collections.Concurrent;
using Evrolor.Suite.Core.Services;
using EvroLor.Utils.Data.BL;
using System.Globalization;
using System.Windows.Markup;
using Calendar = System.Windows.Controls.Calendar;

namespace QuavaTor.DataFlexGrid
{
    /// <summary>
    /// Interaktionslogik für DataGridPanel.xaml
    /// </summary>
    public partial class DataGridPanel : UserControl
    {
        /// <summary>
        /// Liefert die Leiste links, die Sichtbar bleiben soll.
        /// </summary>
        /// <param name="unitVM"></param>
        /// <returns></returns>
        private List<FlexGrid_LeftHeader> GetLeftHeader_ALL(OrgUnitVM unitVM, bool isFullOrgUnitPath)
        {
            // The list is built depth-first, so the position of a row here is the row number that
            // later mouse handlers use to index into leftHeader.
            List<FlexGrid_LeftHeader> leftHeaderList = new List<FlexGrid_LeftHeader>();

            // The unit's colours are read once here and copied onto every employee row of this
            // unit, so employees show their department's colours.
            Color unitBackground = unitVM.Background;
            Color unitForeColor = unitVM.ForeColor;

            // The unit's own header row always comes first, before its date lists, employees and
            // subunits.
            FlexGrid_LeftHeader item = new FlexGrid_LeftHeader(unitVM, isFullOrgUnitPath);


            leftHeaderList.Add(item);

            //Normale Datelisten der Orgunit
            if (mainWindow.IsEnableDatebarsVisible)
            {
                // Date list rows are added only while date bars are enabled, so the row count and
                // every row index below depend on that setting.
                foreach (Datelist dList in unitVM.Datelists)
                {
                    // The unit id is passed along so the date list row knows which unit it belongs
                    // to.
                    var test = new FlexGrid_LeftHeader(dList, unitVM.UnitID);
                    test.DList = dList;

                    leftHeaderList.Add(test);

                }
            }


            //Aktive Mitarbeiter dieser Abteilung mit allen weiteren Eigenschaften
            foreach (Mitarbeiter m in Facade.Instance.GetMitarbeiterListe(unitVM.UnitID, true))
            {
                // Employees with ID 0 are skipped and get no row.
                if (m.ID != 0)
                {
                    var test = new FlexGrid_LeftHeader(m);
                    test.Background = unitBackground;
                    test.ForeColor = unitForeColor;
                    // Employees whose user is not app-visible still get a row, but it is flagged
                    // as hidden.
                    test.IsAusgeblendet = !m.AbsUser.AppVisible;

                    leftHeaderList.Add(test);

                }
            }

            // Each subunit adds its own block, built the same way, after this unit's employees.
            // For example, unit A with one date list, two employees and subunit B with one
            // employee gives A, list, emp1, emp2, B, B's emp (with date bars on).
            foreach (OrgUnitVM u in unitVM.vmOrgUnits)
            {
                leftHeaderList.AddRange(GetLeftHeader_ALL(u, isFullOrgUnitPath));
            }

            return leftHeaderList;
        }

        /// <summary>  
        /// aktuliesiern die LeftHeader, ansonsten kann die Hintergrundfarbe der Abteilung nicht in Echtzeit geändert werden.
        /// </summary>
        /// <param name="parametar">obj</param>
        public void UpdateLeftHeaderDate(object parametar)
        {
            // A null parameter is ignored. Any other value must be a boxed Int32, because the cast
            // below throws for other types.
            if (parametar == null)
                return;
            int orgUnitID = (Int32)parametar;
            // The unit is looked up again in the authorised org-unit tree, so the new name and
            // colours come from the current view model rather than from the stored rows.
            OrgUnitVM orgUnitvm = mainWindow.masterTabUM.abteilungenTreeControl._authOrgUnitsVM.FindOrganisationalUnit(orgUnitID);
            // Unit rows are matched by ContextId and employee rows by UnitParentId. Date list rows
            // are left unchanged.
            foreach (FlexGrid_LeftHeader item in leftHeader)
            {
                if (item.RowTyp == LeftHeaderTyp.Abteilung && item.ContextId == orgUnitID)
                {

                    // The name is built with the current full-path setting, so the unit row also
                    // follows that option.
                    item.Name = orgUnitvm.GetOrganisationName(mainWindow.masterTabUM.isFullOrgUnitPath);
                }
                else if (item.RowTyp == LeftHeaderTyp.Mitarbeiter && item.UnitParentId == orgUnitID)
                {
                    item.Background = orgUnitvm.Background;
                    item.ForeColor = orgUnitvm.ForeColor;
                }
            }
            // Runs once after all matching rows are updated, not once per row.
            SetActivLeftHeader();
        }

        private void DrawLeftHeader()
        {
            // The same font size is used for every row's text and also sets the text offset
            // calculated below.
            float fontSize = (float)FlexGridConstants.fontSize;
            // i is the row position and places each row at a fixed pitch of cellWidth.
            int i = 0;
            foreach (FlexGrid_LeftHeader row in leftHeader)
            {
                Rectangle rec;
                // Date list rows and all other rows get different rectangle styles, each filled
                // with the row's own background.
                if (row.IsDateList())
                    rec = VisuelleObjekteErstellen.DateListRectangleErstellen(row.Background);
                else
                    rec = VisuelleObjekteErstellen.AbteilungRectangleErstellen(row.Background);
                // The rectangle is one stroke thicker than the row pitch, so the borders of
                // neighbouring rows overlap instead of doubling.
                rec.Height = cellWidth + FlexGridConstants.strokeThickness;
                rec.Width = FlexGridConstants.leftHeaderWidth + FlexGridConstants.strokeThickness;
                rec.StrokeThickness = FlexGridConstants.strokeThickness;
                rec.Stroke = new SolidColorBrush(borderBrushColor);
                // Rows are stacked by their top margin. For example, with cellWidth 20 the fourth
                // row (i = 3) starts at 60.
                rec.Margin = new Thickness(0, cellWidth * i, 0, 0);

                leftHeaderCanvas.Children.Add(rec);

                if (row.IsMitarbeiter())
                {

                    // The personal-number layout is used only when the option is on and at least
                    // one personal number is set. Otherwise employees get the plain name layout.
                    if (mainWindow.masterTabUM.showPersonalNr && AllPersonalNumberIsEmpty == false)
                    {


                        string personalnummer = row.PersonalNumber;
                        // The offset is the row start plus half the free space left beside the
                        // font, plus the stroke. For example, cellWidth 20, CellWidthNetto 18,
                        // fontSize 12 and stroke 1 at i = 2 give 40 + 3 + 1 = 44.
                        double margLeft = (cellWidth * i) + (CellWidthNetto - fontSize) / 2 + FlexGridConstants.strokeThickness;
                        Color foreColor = row.ForeColor;
                        TextShape txt;
                        txt = new TextShape(personalnummer, fontSize, foreColor, 3, margLeft);
                        leftHeaderCanvas.Children.Add(txt);

                        string name = row.Name;
                        // The name is placed at 63 instead of 3, leaving the first part of the row
                        // for the personal number.
                        txt = new TextShape(name, fontSize, foreColor, 63, margLeft);
                        leftHeaderCanvas.Children.Add(txt);
                    }
                    else
                    {
                        string name = row.Name;
                        double margLeft = (cellWidth * i) + (CellWidthNetto - fontSize) / 2 + FlexGridConstants.strokeThickness;
                        Color foreColor = row.ForeColor;
                        TextShape txt = new TextShape(name, fontSize, foreColor, 3, margLeft);
                        leftHeaderCanvas.Children.Add(txt);
                    }

                }
                else
                {
                    string name = row.Name;
                    double margLeft = (cellWidth * i) + (CellWidthNetto - fontSize) / 2 + FlexGridConstants.strokeThickness;
                    Color foreColor = row.ForeColor;
                    TextShape txt = new TextShape(name, fontSize, foreColor, 3, margLeft);
                    leftHeaderCanvas.Children.Add(txt);
                }
                i++;
            }
        }

        private void PickerEinstellen()
        {
            // The picker's language follows the current UI culture, while the label below is
            // formatted with the control's culture field.
            picker.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentUICulture.IetfLanguageTag);
            picker.SelectedDate = EntryStartDate;
            // The label shows only the month and year of the start date, for example "März 2024"
            // under a German culture.
            labelInPicker.Content = EntryStartDate.ToString("MMMM yyyy", culture);
            picker.DataContext = null;
        }


        /// <summary>
        /// Scrollt den Eintragsbereich zu dem spezifizierten Datum, 
        /// sofern es im angezeigten Zeitraum liegt.
        /// </summary>
        /// <param name="datum">zieldatum welches angesteuerst werden soll, falls nicht im bereich, passiert nichts.</param>
        /// <param name="row">gesetzt: springt zu der spezifizierten Zeile ; null: bleibt wo er eben ist.</param>
        public void ScrollTooDate(DateTime zieldatum, int? row = null)
        {
            // The time of day is removed so the comparison and the day difference below count
            // whole days.
            zieldatum = new DateTime(zieldatum.Year, zieldatum.Month, zieldatum.Day);
            // Dates outside the loaded range are ignored, and nothing scrolls.
            if (EntryStartDate <= zieldatum && zieldatum <= EntryEndDate)
            {
                // Each day is one column of cellWidth. For example, start 1 Jan, target 11 Jan and
                // cellWidth 20 give a horizontal offset of 200.
                int columnIndex = Convert.ToInt32((zieldatum - EntryStartDate).TotalDays)* (int)cellWidth;

                scrEntry.ScrollToHorizontalOffset(columnIndex);
                if (row != null)
                {
                    // The offset is (row - 1) * cellWidth. For example, row 3 with cellWidth 20
                    // scrolls to 40, so two rows lie above the visible top.
                    int rowIndex = row.Value * (int)cellWidth - (int)cellWidth;
                    scrEntry.ScrollToVerticalOffset(rowIndex);
                }
            }
        }

        /// <summary>
        /// Shows the tooltip of the entry cell under point p. It only rebuilds the tooltip when the
        /// pointer moves to another cell, so moving inside one cell keeps the open tooltip. Every
        /// exception is swallowed.
        /// </summary>
        private void ShowToolTip(Point p)
        {
            try
            {
                PreVisualOneCell obj = null;
                int? col = FlexGridUtil.GetColNoOfCoordinateX(p.X);
                int? row = null;
                // When the global tooltip stop flag is set, this acts as if the pointer were
                // outside the grid and closes any open tooltip.
                if (col.HasValue && !mainWindow.FlexGridToolTipIsStop)
                {
                    row = FlexGridUtil.GetRowNoOfCoordinateY(p.Y);
                    if (row.HasValue)
                    {
                        // toolTipX and toolTipY hold the cell of the tooltip now shown. toolTipX
                        // is also written by ShowToolTipTopHeader.
                        if (toolTipX != col || toolTipY != row || toolTip == null)
                        {
                            // The old tooltip is closed, detached from the canvas and dropped
                            // before any new one is built.
                            if (toolTip != null)
                            {
                                toolTip.IsOpen = false;
                                entryCanvas.ToolTip = null;
                                toolTip = null;
                            }

                            // .Value throws if no date is found, and the outer catch then ends the
                            // call silently.
                            DateTime datum = FlexGridUtil.GetDateOfCoordinateX(p.X, EntryStartDate).Value;
                            bool success;
                            try
                            {
                                // The cache is keyed first by the row's No and then by the date. A
                                // missing row key, a bad index or any other error is treated as
                                // "no data".
                                success = FlexGridDataCache[leftHeader[row.Value].No].TryGetValue(datum, out obj);
                            }
                            catch
                            {
                                success = false;
                            }

                            if (success == true)
                            {
                                // A cell with data but no MultiToolTip shows nothing and does not
                                // record its coordinates, so the lookup runs again on every move.
                                if (obj.MultiToolTip != null)
                                {
                                    toolTip = new ToolTip();
                                    entryCanvas.ToolTip = toolTip;
                                    toolTip.Content = obj.MultiToolTip;
                                    toolTipX = col;
                                    toolTipY = row;
                                    toolTip.IsOpen = true;
                                    // The timer closes the tooltip in servicetoolTipTimer_Tick, so
                                    // a tooltip only stays open for one timer interval.
                                    if (!toolTipTimer.IsEnabled)
                                        toolTipTimer.Start();
                                }
                            }
                            else
                            {
                                // The coordinates are cleared so the next move tries the lookup
                                // again, even in the same cell.
                                toolTipX = null;
                                toolTipY = null;
                            }
                        }
                    }
                    else
                    {
                        // The pointer is in a valid column but not on a row, so the open tooltip
                        // is closed.
                        if (toolTip != null)
                        {
                            toolTip.IsOpen = false;
                            entryCanvas.ToolTip = null;
                            toolTip = null;
                        }
                    }
                }
                else
                {
                    if (toolTip != null)
                    {
                        toolTip.IsOpen = false;
                        entryCanvas.ToolTip = null;
                        toolTip = null;
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// tempY is a left-header row index. A new tooltip showing that row's Name is built only
        /// when the row changes or no tooltip is open.
        /// </summary>
        private void ShowToolTipLeftHeader(int? tempY)
        {
            try
            {
                if (tempY.HasValue && !mainWindow.FlexGridToolTipIsStop)
                {
                    if (toolTipLeftY != tempY || toolTipLeft == null)
                    {
                        if (toolTipLeft != null)
                        {
                            toolTipLeft.IsOpen = false;
                            leftHeaderCanvas.ToolTip = null;
                            toolTipLeft = null;
                        }
                        toolTipLeft = new ToolTip();
                        leftHeaderCanvas.ToolTip = toolTipLeft;
                        // A row index outside leftHeader throws here, and the outer catch swallows
                        // it, so no tooltip appears.
                        toolTipLeft.Content = leftHeader[tempY.Value].Name;
                        toolTipLeftY = tempY;
                        toolTipLeft.IsOpen = true;
                        // servicetoolTipTimerLeft_Tick stops the timer and closes the tooltip
                        // after one interval.
                        if (!toolTipTimerLeft.IsEnabled)
                            toolTipTimerLeft.Start();
                    }
                }
                else
                {
                    if (toolTipLeft != null)
                    {
                        toolTipLeft.IsOpen = false;
                        leftHeaderCanvas.ToolTip = null;
                        toolTipLeft = null;
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Shows holiday names for the day under the pointer, but only on top-header row 2. Other
        /// rows, positions off the columns and the stop flag all close the tooltip.
        /// </summary>
        private void ShowToolTipTopHeader(Point p)
        {
            try
            {
                int? col = FlexGridUtil.GetColNoOfCoordinateX(p.X);
                if (col != null && !mainWindow.FlexGridToolTipIsStop)
                {
                    int? row = FlexGridUtil.GetTopHeaderRowNoOfCoordinateY(p.Y);
                    // Only row number 2 of the top header gets holiday tooltips.
                    if (row != null && row == 2)
                    {
                        // toolTipX is shared with the entry tooltip, so which column is "current"
                        // can depend on the last canvas that set it.
                        if (toolTipX != col || toolTipTop == null)
                        {
                            if (toolTipTop != null)
                            {
                                toolTipTop.IsOpen = false;
                                topHeaderCanvas.ToolTip = null;
                                toolTipTop = null;
                            }
                            // The column number is a day offset from the start date. For example,
                            // start 1 Mar and col 4 give 5 Mar.
                            var date = EntryStartDate.AddDays(col.Value);
                            // A holiday matches when its GetHolidayValue for the year of the date
                            // equals that date. If no national or regional holiday matches, no
                            // tooltip is built and toolTipTop stays null.
                            if (nationalCalendarDatelist.Exists(d => d.GetHolidayValue(date.Year) == date) || regionalCalendarDatelist.Exists(d => d.GetHolidayValue(date.Year) == date))
                            {
                                string toolTipText = string.Empty;
                                string day = SuiteI18N.Res("DialogAuswertungMitarbeiterSpalteTage");
                                foreach (var title in nationalCalendarDatelist.FindAll(d => d.GetHolidayValue(date.Year) == date))
                                {
                                    toolTipText = toolTipText + title.Name;
                                    // Only fractions strictly between 0 and 1 are shown. For
                                    // example, 0.5 becomes "Name (0.5 <day label>)", while 0 and 1
                                    // add nothing.
                                    if (title.VacationSubtractionValue > (decimal)0 && title.VacationSubtractionValue < (decimal)1)
                                        toolTipText = toolTipText + " (" + title.VacationSubtractionValue.ToString() + " " + day + ")";
                                    toolTipText = toolTipText + System.Environment.NewLine;
                                }

                                foreach (var title in regionalCalendarDatelist.FindAll(d => d.GetHolidayValue(date.Year) == date))
                                {
                                    // Regional holidays build their text themselves through
                                    // GetFullName, with the same day label.
                                    toolTipText = toolTipText + title.GetFullName(day)+ System.Environment.NewLine;
                                }
                                // Removes the last two characters, which drops the trailing
                                // Environment.NewLine ("\r\n") that every loop pass appends.
                                toolTipText = toolTipText.Substring(0, toolTipText.Length - 2);

                                toolTipTop = new ToolTip();
                                topHeaderCanvas.ToolTip = toolTipTop;
                                toolTipTop.Content = toolTipText;
                                toolTipX = col;
                                toolTipTop.IsOpen = true;
                                // servicetoolTipTimerTop_Tick closes this tooltip after one timer
                                // interval.
                                if (!toolTipTimerTop.IsEnabled)
                                    toolTipTimerTop.Start();
                            }
                        }
                    }
                    else
                    {
                        if (toolTipTop != null)
                        {
                            toolTipTop.IsOpen = false;
                            topHeaderCanvas.ToolTip = null;
                            toolTipTop = null;
                        }
                    }
                }
                else
                {
                    if (toolTipTop != null)
                    {
                        toolTipTop.IsOpen = false;
                        topHeaderCanvas.ToolTip = null;
                        toolTipTop = null;
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// zeigt auf dem Mauscoursor als eine Hand an.
        /// </summary>
        /// <param name="row"></param>
        private void LeftHeaderSetMouseCursor(int? row)
        {
            // The hand cursor is used only while the employee-information feature is visible, and
            // only over employee rows. All other cases show the arrow.
            if (mainWindow.masterTabUM.ShowMitarbeiterInformationenenVisible)
            {
                if (row != null)
                {
                    // row must be a valid index into leftHeader. A bad index throws into the
                    // caller's catch.
                    if (leftHeader[row.Value].IsMitarbeiter())
                        leftHeaderCanvas.Cursor = Cursors.Hand;
                    else
                        leftHeaderCanvas.Cursor = Cursors.Arrow;
                }
                else
                    leftHeaderCanvas.Cursor = Cursors.Arrow;
            }
            else
                leftHeaderCanvas.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Tooltip is unactiv wenn der Mauscursor ausserhalb entryCanvas ist.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EntryCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            // Closes and detaches the entry tooltip when the pointer leaves the canvas, so it does
            // not stay open until the timer fires.
            try
            {
                if (toolTip == null)
                    return;
                else
                {
                    toolTip.IsOpen = false;
                    entryCanvas.ToolTip = null;
                    toolTip = null;
                }
            }
            catch (Exception ee) { AppLogManager.Error(ee, LogAppModul.Default); }
        }

        /// <summary>
        /// Tooltip is unactiv wenn der Mauscursor ausserhalb leftHeaderCanvas ist.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void leftHeaderCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            // Same as the entry canvas: closes the left-header tooltip on leave. Nothing is done
            // if none is open.
            try
            {
                if (toolTipLeft == null)
                    return;
                else
                {
                    toolTipLeft.IsOpen = false;
                    leftHeaderCanvas.ToolTip = null;
                    toolTipLeft = null;
                }
            }
            catch (Exception ee) { AppLogManager.Error(ee, LogAppModul.Default); }

        }
        /// <summary>
        /// Tooltip is unactiv wenn der Mauscursor ausserhalb topHeaderCanvas ist.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TopHeaderCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            // Closes the top-header tooltip on leave. Nothing is done if none is open.
            try
            {
                if (toolTipTop == null)
                    return;
                else
                {
                    toolTipTop.IsOpen = false;
                    topHeaderCanvas.ToolTip = null;
                    toolTipTop = null;
                }
            }
            catch (Exception ee) { AppLogManager.Error(ee, LogAppModul.Default); }
        }

        /// <summary>
        /// bei änderung des DatePickers 
        /// neue Startdatum wird gesetzt.
        /// neue Daten bzw. Bars werden neugeladen.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void picker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs whenever the picker's date changes, including the change made in
            // picker_DisplayModeChanged after a month is picked.
            try
            {
                if (picker.SelectedDate != null)
                {
                    // The chosen date is checked by PruefenNeueStartDatum. If it is rejected, the
                    // picker falls back to the current start date.
                    if (PruefenNeueStartDatum(picker.SelectedDate.Value))
                    {
                        DateTime date = picker.SelectedDate.Value;
                        // The start date is always set to the first of the month. For example, 17
                        // May becomes 1 May, so picking another day of the same month does not
                        // reload.
                        date = new DateTime(date.Year, date.Month, 1);
                        labelInPicker.Content = picker.SelectedDate.Value.ToString("MMMM yyyy", culture);
                        if (EntryStartDate != date)
                        {
                            EntryStartDate = date;
                            // The grid is reloaded only when the month really changes.
                            GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.PeriodChanged);
                        }
                    }
                    else
                    {
                        // The handler is removed while the old date is written back, so resetting
                        // SelectedDate does not run this handler again.
                        picker.SelectedDateChanged -= picker_SelectedDateChanged;
                        picker.SelectedDate = EntryStartDate;
                        picker.SelectedDateChanged += picker_SelectedDateChanged;
                    }
                }
                else
                    labelInPicker.Content = "-";
                // Closes the drop-down after every change, whether it was accepted, rejected or
                // cleared.
                picker.IsDropDownOpen = false;
            }
            catch (Exception ee)
            { AppLogManager.Error(ee, LogAppModul.Default); }
        }

        /// <summary>
        /// schliesst den Kalender nachdem Benutzer ein anderes Fenster anklickt.
        /// und auf den Jahr Auswahl Bereich zurücksetzt.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void picker_CalendarClosed(object sender, RoutedEventArgs e)
        {
            try
            {
                // The popup is found by the template part name PART_Popup, and its child is the
                // Calendar used for month picking.
                var datePicker = sender as DatePicker;
                var popup = datePicker.Template.FindName("PART_Popup", datePicker) as Popup;
                if (popup != null && popup.Child is Calendar)
                {
                    (popup.Child as Calendar).DisplayModeChanged -= picker_DisplayModeChanged;
                    (popup.Child as Calendar).DisplayMode = CalendarMode.Year;
                }
            }
            catch (Exception ee)
            { AppLogManager.Error(ee, LogAppModul.Default); }
        }


        /// <summary>
        /// öffnet den DatePicker und alles im Jahr zeigen und registriert zu event, sodass der Monat ausgewählt kann. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void picker_CalendarOpened(object sender, RoutedEventArgs e)
        {
            try
            {

                // Each opening adds one DisplayModeChanged subscription, and picker_CalendarClosed
                // removes it again, so handlers do not pile up.
                var datePicker = sender as DatePicker;
                if (datePicker != null)
                {
                    var popup = datePicker.Template.FindName("PART_Popup", datePicker) as Popup;
                    if (popup != null && popup.Child is Calendar)
                    {
                        (popup.Child as Calendar).DisplayMode = CalendarMode.Year;
                        (popup.Child as Calendar).DisplayModeChanged += picker_DisplayModeChanged;
                    }
                }
            }
            catch (Exception ee)
            { AppLogManager.Error(ee, LogAppModul.Default); }
        }


        /// <summary>
        /// steuert das Datum von dem picker. hier wird ganze Jahr angezeigt wird das Datum auf ersten Tag gesetzt.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void picker_DisplayModeChanged(object sender, CalendarModeChangedEventArgs e)
        {
            try
            {
                // Only the Year-to-Month switch counts. That switch happens when the user clicks a
                // month in Year view, and it is treated as choosing that month.
                if (e.OldMode == CalendarMode.Year && e.NewMode == CalendarMode.Month)
                {
                    Calendar calendar = sender as Calendar;
                    if (calendar != null)
                    {
                        // DisplayDate is the month just clicked. Setting it runs
                        // picker_SelectedDateChanged, which sets it to the first day and reloads.
                        picker.SelectedDate = calendar.DisplayDate;
                        picker.IsDropDownOpen = false;
                    }
                }
            }
            catch (Exception ee)
            { AppLogManager.Error(ee, LogAppModul.Default); }
        }

        private void numericControl_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The control's value is nullable. Casting it to int drops any fraction, and an
                // empty value throws into the catch below.
                int wert = (int)(sender as NumericUpDownControl).Value.Value;
                // An unchanged count is ignored, so neither a reload nor a settings write happens.
                if (wert == numberOfMonthsForDisplay)
                    return;
                numberOfMonthsForDisplay = wert;

                // The grid is reloaded first, and then the month count is saved as a user setting
                // for the logged-in user.
                GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.PeriodChanged);
                Facade.Instance.SetUserSettings(Facade.Instance.GetLoggedUser().ID, UserSettingsEnum.AnzahlAnzeigeMonate.ToString(), wert.ToString());
            }
            catch (Exception ee)
            { AppLogManager.Error(ee, LogAppModul.Default); }
        }

        private void servicetoolTipTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The timer is stopped first, so it fires only once per tooltip, until ShowToolTip
                // starts it again.
                toolTipTimer.Stop();
                // The tooltip may already be gone after a mouse leave or a cell change, so it is
                // closed only if the canvas still holds one.
                if (entryCanvas.ToolTip != null)
                {
                    toolTip.IsOpen = false;
                    entryCanvas.ToolTip = null;
                    toolTip = null;
                }
            }
            catch (Exception ee) { AppLogManager.Error(ee, LogAppModul.Default); }
        }

        private void servicetoolTipTimerLeft_Tick(object sender, EventArgs e)
        {
            try
            {
                // One-shot: stops the timer, then closes the left-header tooltip if it is still
                // attached.
                toolTipTimerLeft.Stop();
                if (leftHeaderCanvas.ToolTip != null)
                {
                    toolTipLeft.IsOpen = false;
                    leftHeaderCanvas.ToolTip = null;
                    toolTipLeft = null;
                }
            }
            catch (Exception ee) { AppLogManager.Error(ee, LogAppModul.Default); }
        }

        private void servicetoolTipTimerTop_Tick(object sender, EventArgs e)
        {
            try
            {
                // One-shot: stops the timer, then closes the top-header tooltip if it is still
                // attached.
                toolTipTimerTop.Stop();
                if (topHeaderCanvas.ToolTip != null)
                {
                    toolTipTop.IsOpen = false;
                    topHeaderCanvas.ToolTip = null;
                    toolTipTop = null;
                }
            }
            catch (Exception ee) { AppLogManager.Error(ee, LogAppModul.Default); }
        }

        /// <summary>
        /// All three splitter buttons only pass the click to masterTabUM and log any error.
        /// </summary>
        private void btnGridSplitterAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Flexgrid an der Vorgeschlagene calculierte Position lasen
                mainWindow.masterTabUM.GridSplitterAllClick();
            }
            catch (Exception ee) { AppLogManager.Error(ee, LogAppModul.Default); }

        }

        private void btnGridSplitterVertikal_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Flexgrid eine zeile weiter nach unten lasen
                mainWindow.masterTabUM.GridSplitterVertikalClick();
            }
            catch (Exception ee) { AppLogManager.Error(ee, LogAppModul.Default); }
        }

        private void btnGridSplitterHorizontal_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Flexgrid ein Spalte weiter rechts lasen
                mainWindow.masterTabUM.GridSplitterHorizontalClick();
            }
            catch (Exception ee) { AppLogManager.Error(ee, LogAppModul.Default); }
        }

        /// <summary>
        /// Scrolls vertically by the wheel delta, which is 120 per standard notch. Marking the
        /// event handled stops the ScrollViewer's own wheel scrolling.
        /// </summary>
        private void scrEntry_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                ((ScrollViewer)sender).ScrollToVerticalOffset(((ScrollViewer)sender).VerticalOffset - e.Delta);
                e.Handled = true;
            }
            catch (Exception ee) { AppLogManager.Error(ee, LogAppModul.Default); }

        }
        /// <summary>
        /// Keeps the left and top headers in line with the entry area by copying its vertical and
        /// horizontal offsets.
        /// </summary>
        private void scrEntry_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                scrLeft.ScrollToVerticalOffset(e.VerticalOffset);
                scrTop.ScrollToHorizontalOffset(e.HorizontalOffset);
            }
            catch (Exception ee) { AppLogManager.Error(ee, LogAppModul.Default); }

        }

        /// <summary>
        /// Selects the single cell under the pointer. entryCanvas_MouseMove uses
        /// selectedManager.FirstCorner as the anchor when the drag extends this selection.
        /// </summary>
        private void entryCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Point p = Mouse.GetPosition(entryCanvas);
                CellRange selectedArea = FlexGridUtil.GetCellRangeOfCoordinate(p);
                selectedManager.SetEntryArea(selectedArea);
            }
            catch (Exception ee) { AppLogManager.Error(ee, LogAppModul.Default); }

        }

        /// <summary>
        /// Picks the context menu. A click outside the current selection, or on a one-cell or
        /// missing selection, selects just the clicked cell. A click inside a multi-cell selection
        /// keeps it.
        /// </summary>
        private void entryCanvas_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Checked marks in masterTabUM are cleared before every right-click menu.
                mainWindow.masterTabUM.ClearChecked();
                bool falsch = false;
                Point p = Mouse.GetPosition(entryCanvas);
                // falsch means "treat this as a single-cell click": the clicked cell is selected
                // and the plain entry menu is used.
                if (selectedManager.SelectedEntryCells == null || selectedManager.SelectedEntryCells.IsOneCellRange() == true) //wenn noch keine oder nur eine soll neuer rechtsmenu und selectiertenzelle gewählt sein.
                    falsch = true;
                else //wenn dann mehrere Zellen selectiert sind dann soll er im gewählten Bereiche rechtsmenu anzeigen. 
                {
                    int? row = FlexGridUtil.GetRowNoOfCoordinateY(p.Y);
                    int? col = FlexGridUtil.GetColNoOfCoordinateX(p.X);
                    // With a multi-cell selection, a click off the grid returns without changing
                    // the menu, and e.Handled stays false.
                    if (row.HasValue && col.HasValue)
                    {
                        if (selectedManager.SelectedEntryCells.IsPointIn(col.Value, row.Value))
                        {
                            // A selection within one row uses the entry menu, and one over several
                            // rows uses the group menu.
                            if (selectedManager.SelectedEntryCells.Row == selectedManager.SelectedEntryCells.Row2)
                                entryCanvas.ContextMenu = ChooseContextMenu(PanelPartEnum.EntryPanel, p);
                            else
                                entryCanvas.ContextMenu = ChooseContextMenu(PanelPartEnum.GroupEntry, p);
                        }
                        else
                            falsch = true;
                    }
                    else
                        return;
                }
                if (falsch)
                {
                    CellRange range = FlexGridUtil.GetCellRangeOfCoordinate(p);
                    selectedManager.SetEntryArea(range);
                    entryCanvas.ContextMenu = ChooseContextMenu(PanelPartEnum.EntryPanel, p);
                }

                // Marking the event handled stops the right-click from being handled further along
                // its route.
                e.Handled = true;
            }
            catch (Exception ee) { AppLogManager.Error(ee, LogAppModul.Default); }

        }

        /// <summary>
        /// Selects the clicked left-header row as a one-cell range in column 0, then tells
        /// masterTabUM which employee is at the point and updates its information panel.
        /// </summary>
        private void leftHeaderCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var point = Mouse.GetPosition(leftHeaderCanvas);
                int? row = FlexGridUtil.GetRowNoOfCoordinateY(point.Y);
                if (row != null)
                    selectedManager.SetLeftArea(new CellRange(row.Value, 0, row.Value, 0));
                // This runs even when the point is not on a row, so masterTabUM decides what a
                // click off the rows means.
                mainWindow.masterTabUM.SetmitarbeiterInformationenenUserId(point);
                mainWindow.masterTabUM.SetMitarbeiterInformationenenPanel(0, false);
            }
            catch (Exception ee) { AppLogManager.Error(ee, LogAppModul.Default); }

        }

        /// <summary>
        /// Selects the clicked row (if any) and then sets the left-header context menu for that
        /// point.
        /// </summary>
        private void leftHeaderCanvas_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Point p = Mouse.GetPosition(leftHeaderCanvas);
                int? row = FlexGridUtil.GetRowNoOfCoordinateY(p.Y);
                if (row != null)
                    selectedManager.SetLeftArea(new CellRange(row.Value, 0, row.Value, 0));
                leftHeaderCanvas.ContextMenu = ChooseContextMenu(PanelPartEnum.LeftHeader, p);
            }
            catch (Exception ee) { AppLogManager.Error(ee, LogAppModul.Default); }
        }

        /// <summary>
        /// While the left button is held after a press, moving extends the selection from
        /// FirstCorner to the current cell. Otherwise the move only updates the entry tooltip.
        /// </summary>
        private void entryCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                Point p = Mouse.GetPosition(entryCanvas);
                if (e.LeftButton == MouseButtonState.Pressed && selectedManager.FirstCorner != null)
                {
                    CellRange range = FlexGridUtil.GetCellRangeOfCoordinate(p);
                    // The range is built from the anchor and the current cell, so dragging up or
                    // left gives Row or Column greater than Row2 or Column2.
                    CellRange totalrange = new CellRange(selectedManager.FirstCorner.Row, selectedManager.FirstCorner.Column, range.Row, range.Column);
                    selectedManager.SetEntryArea(totalrange);
                }
                else
                    ShowToolTip(p);

            }
            catch (Exception ee) { AppLogManager.Error(ee, LogAppModul.Default); }
        }

        /// <summary>
        /// A drag with the left button extends the left-header selection from FirstLeftCell to the
        /// current row. Otherwise the row tooltip and the cursor are updated.
        /// </summary>
        private void leftHeaderCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                Point p = Mouse.GetPosition(leftHeaderCanvas);
                int? row = FlexGridUtil.GetRowNoOfCoordinateY(p.Y);
                if (e.LeftButton == MouseButtonState.Pressed && selectedManager.FirstLeftCell != null)
                {
                    // Positions outside the rows keep the last selection instead of clearing it.
                    if (row != null)
                        selectedManager.SetLeftArea(new CellRange(selectedManager.FirstLeftCell.Row, 0, row.Value, 0));
                }
                else
                {
                    ShowToolTipLeftHeader(row);
                    LeftHeaderSetMouseCursor(row);
                }
            }
            catch (Exception ee) { AppLogManager.Error(ee, LogAppModul.Default); }

        }

        /// <summary>
        /// A drag extends the top-header column selection from FirstTopCell. Without a drag, the
        /// holiday tooltip is updated.
        /// </summary>
        private void TopHeaderCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                Point p = Mouse.GetPosition(topHeaderCanvas);
                if (e.LeftButton == MouseButtonState.Pressed && selectedManager.FirstTopCell != null)
                {
                    int? col = FlexGridUtil.GetColNoOfCoordinateX(p.X);
                    if (col != null)
                        selectedManager.SetTopArea(new CellRange(0, selectedManager.FirstTopCell.Column, 0, col.Value));
                }
                else
                    ShowToolTipTopHeader(p);

            }
            catch (Exception ee) { AppLogManager.Error(ee, LogAppModul.Default); }
        }
        /// <summary>
        /// Selects the clicked day column in the top header and also selects the whole column in
        /// the entry area, from row 0 to the last left-header row.
        /// </summary>
        private void topHeaderCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var point = Mouse.GetPosition(topHeaderCanvas);
                int? col = FlexGridUtil.GetColNoOfCoordinateX(point.X);
                if (col != null)
                {
                    selectedManager.SetTopArea(new CellRange(0, col.Value, 0, col.Value));
                    // The entry selection is skipped when there are no rows, because
                    // leftHeader.Count - 1 would then be -1.
                    if (leftHeader.Count > 0)
                        selectedManager.SetEntryArea(new CellRange(0, col.Value, leftHeader.Count - 1, col.Value));
                }
            }
            catch (Exception ee) { AppLogManager.Error(ee, LogAppModul.Default); }
        }
    }
}
