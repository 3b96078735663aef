/*
 * Part of the DataGridPanel WPF user control, covering the cell tooltips, the comment markers, the
 * colours, the border drawing, the period label and the left-header rows of the grid.
 * DataGridCacheRecalculate walks every employee row's cached cells, in FlexGridDataCache keyed by
 * the row's No, and builds tooltip text. It also collects CommentControl records into
 * CommentCells, the same kind of list DrawCommentControl turns into small shapes on entryCanvas.
 * SetActivLeftHeader builds the visible leftHeader list from the org-unit tree, copying each row's
 * No from leftHeader_ALL, and then filters it by property filters and the ribbon search text.
 * Drawing uses cellWidth as the pitch for both rows and columns.
 */
using EvroLor.Common;
using EvroLor.Utils;
using EvroLor.Utils.Property;
using Evrolor.Common;
using Evrolor.Suite.Core;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using QuavaTor.Businnes;
using QuavaTor.Services;
using Exception = System.Exception;

using Microsoft.Win32;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Remoting.Messaging;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QuavaTor.DataFlexGrid
{
    /// <summary> 
    ///     Panel für den FlexGrid
    /// </summary> 
    public partial class DataGridPanel : UserControl
    {
        /// <summary> 
        /// Berechnung der DateGridCache-Tabelle.
        /// </summary> 
        private void DataGridCacheRecalculate()
        {
            // Cleared first so markers from a previous recalculation are not kept; the loop below
            // refills the list from scratch.
            CommentCells.Clear();
            PreVisualOneCell p;
            // Iterates leftHeader_ALL rather than the filtered leftHeader, so tooltips and markers
            // are computed for every employee row, including ones currently hidden by a filter or
            // the search text.
            foreach (FlexGrid_LeftHeader row in leftHeader_ALL)
            {
                if (row.IsMitarbeiter())
                {
                    // Loaded once per row and reused for every date: its FullName feeds the deputy
                    // line and its AbsUser is handed to CreateMultiToolTip.
                    Evrolor.Zeiterfassung.Data.Mitarbeiter mitarbeiterKeyConv = Facade.Instance.GetMitarbeiter((ulong)row.ContextId, false, false, false);
                    // Each row's cache is a dictionary from date to cell, found by the row's No,
                    // which GetLeftHeaderRecursive copies from leftHeader_ALL.
                    foreach (DateTime d in FlexGridDataCache[row.No].Keys)
                    {
                        // The key comes from the same dictionary, so this lookup finds the cell.
                        FlexGridDataCache[row.No].TryGetValue(d, out p);
                        // Reset so the appends below start fresh for this cell instead of adding
                        // to text from an earlier run.
                        p.MultiToolTip = null;
                        if (p.IsSomethingInCell)
                        {
                            foreach (SomethingInCell ainc in p.ListOfSomething)
                            {
                                // Only unrestricted calendar entries contribute their type name
                                // and comment to the tooltip.
                                if (ainc.TypOfSometingInCell == TypOfSometingInCellEnum.Entry && !ainc.calendarEntry.IsRestricted)
                                {
                                    // A null tooltip means nothing has been written yet; otherwise
                                    // the new line is added after a line break, so entries A then
                                    // B give "A", line break, "B".
                                    if (p.MultiToolTip != null)
                                    {
                                        p.MultiToolTip += Environment.NewLine +
                                            ainc.calendarEntry.LightType.AbsName;
                                    }
                                    else
                                    {
                                        p.MultiToolTip = ainc.calendarEntry.LightType.AbsName;
                                    }

                                    // The comment text is added to the tooltip only inside this
                                    // check, so turning comment markers off also leaves comments
                                    // out of the tooltip text.
                                    if (mainWindow.masterTabUM.showCommentMarkers)
                                    {
                                        if (!string.IsNullOrWhiteSpace(ainc.calendarEntry.Comment))
                                        {
                                            // The marker is recorded only on the cell where the
                                            // entry starts (an exact DateTime match with the cell
                                            // date), so an entry spanning several days gets one
                                            // marker, not one per day.
                                            if (ainc.calendarEntry.EntryStart == d)
                                            {
                                                CommentControl commentControl = new CommentControl();
                                                commentControl.Date = d;
                                                commentControl.Row = row.No;
                                                commentControl.Typ = CommentTypEnum.EntryComment;
                                                // The entry Id is stored so DrawCommentControl can
                                                // find this same entry in the cell later and place
                                                // the marker by its half-day flags.
                                                commentControl.KontextId = ainc.calendarEntry.Id;
                                                CommentCells.Add(commentControl);
                                            }
                                            // The type name was assigned just above, so the
                                            // tooltip can be null here only when that name itself
                                            // was null.
                                            if (p.MultiToolTip != null)
                                            {
                                                if (ainc.calendarEntry.LightType.IsCommentVisible == true)
                                                {
                                                    // Comment lines are indented by two spaces under the
                                                    // type name and prefixed with the localized comment
                                                    // label.
                                                    p.MultiToolTip += Environment.NewLine + "  " + mainWindow.masterTabUM.LabelKommentar + ": " +
                                                    ainc.calendarEntry.Comment;
                                                }
                                                else
                                                {
                                                    p.MultiToolTip = p.MultiToolTip;
                                                }
                                            }
                                            else
                                            {
                                                if (ainc.calendarEntry.LightType.IsCommentVisible == true)
                                                {
                                                    p.MultiToolTip =
                                                    "  " + mainWindow.masterTabUM.LabelKommentar + ": " + ainc.calendarEntry.Comment;
                                                }
                                                else
                                                {
                                                    // Leaves a non-null tooltip of two spaces, so any
                                                    // later item in this cell takes the line-break
                                                    // branch when appending.
                                                    p.MultiToolTip = "  ";
                                                }

                                            }
                                        }
                                    }
                                }
                                // Deputy items add a line built from the LabelStellvertreter
                                // format string, with the row employee's full name filling its
                                // placeholder.
                                if (ainc.TypOfSometingInCell == TypOfSometingInCellEnum.Deputy)
                                {
                                    if (p.MultiToolTip != null)
                                    {
                                        p.MultiToolTip += Environment.NewLine +
                                         String.Format(mainWindow.masterTabUM.LabelStellvertreter, mitarbeiterKeyConv.FullName);
                                    }
                                    else
                                    {
                                        p.MultiToolTip =
                                           String.Format(mainWindow.masterTabUM.LabelStellvertreter,
                                            mitarbeiterKeyConv.FullName);
                                    }
                                }
                            }
                        }
                        // Called for every date of every employee row, including cells with
                        // nothing in them, where MultiToolTip stays null.
                        mainWindow.masterTabUM.CreateMultiToolTip(p, mitarbeiterKeyConv.AbsUser, d, row.No);
                    }
                }
            }
        }
        /// <summary>
        /// Loads the four timeline colours from user settings and the header and background colours
        /// from the control's resources.
        /// </summary>
        public void LoadTimeLineColors()
        {
            int colorInt;
            System.Drawing.Color lineColor;
            System.Drawing.Color freeDayColor;
            System.Drawing.Color workDayColor;
            System.Drawing.Color selctionLineColor;



            // Each setting holds a packed ARGB integer; System.Drawing.Color.FromArgb(int) reads
            // alpha from the high byte, so -16776961 (0xFF0000FF) becomes opaque blue. The WPF
            // colour is rebuilt from its four bytes, and when the setting is missing or not a
            // number the constant default is used instead.
            if (Int32.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.LineColor), out colorInt))
            {
                lineColor = System.Drawing.Color.FromArgb(colorInt);
                LineColor = System.Windows.Media.Color.FromArgb(lineColor.A, lineColor.R, lineColor.G, lineColor.B);
            }
            else
            {
                LineColor = FlexGridConstants.LineColorDefault;
            }
            if (Int32.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.FreeDayColor), out colorInt))
            {
                freeDayColor = System.Drawing.Color.FromArgb(colorInt);
                FreeDayColor = System.Windows.Media.Color.FromArgb(freeDayColor.A, freeDayColor.R, freeDayColor.G, freeDayColor.B);
            }
            else
            {
                FreeDayColor = FlexGridConstants.FreeDayColorDefault;
            }
            if (Int32.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.WorkDayColor), out colorInt))
            {
                workDayColor = System.Drawing.Color.FromArgb(colorInt);
                WorkDayColor = System.Windows.Media.Color.FromArgb(workDayColor.A, workDayColor.R, workDayColor.G, workDayColor.B);
            }
            else
            {
                WorkDayColor = FlexGridConstants.WorkDayColorDefault;
            }
            if (Int32.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.SelectionLineColor), out colorInt))
            {
                selctionLineColor = System.Drawing.Color.FromArgb(colorInt);
                SelectionLineColor = System.Windows.Media.Color.FromArgb(selctionLineColor.A, selctionLineColor.R, selctionLineColor.G, selctionLineColor.B);
            }
            else
            {
                SelectionLineColor = FlexGridConstants.SelectionLineColorDefault;
            }

            // FindResource throws if a key is not found, so these keys, spelled as written here,
            // must exist in reachable resource dictionaries.
            ColorFlexGridTopHeader_Top = (Color)FindResource("FlexGridTopHeadre_TopLine");
            ColorFlexGridTopHeader_Bottom = (Color)FindResource("FlexGridTopHeadre_BottomLine");
            ColorFlexGridTopHeader_DaysLine = (Color)FindResource("FlexGridTopHeadre_DaysLine");
            HeuteTagColor = (Color)FindResource("FlexGridTopHeadre_HeuteTagColor");
            UnsichtbarMitarbeiterForeground = (Color)FindResource("FlexGridUnsichtbarMitarbeiterForeground");
            TopLeftBackground = (Color)FindResource("FlexGridBackground");
            borderBrushColor = (Color)FindResource("GroupBoxBorderBrush");
        }

        /// <summary> 
        /// Berechnung des Kalenderabschnitts, in dem sich der Tag befindet.
        /// </summary> 
        private static Int32 GetCalendarWeek(DateTime day, CultureInfo cultureInfo)
        {
            // Week numbering follows the given culture's CalendarWeekRule and FirstDayOfWeek, so
            // the same date can get different week numbers under different cultures.
            return cultureInfo.Calendar.GetWeekOfYear(day, cultureInfo.DateTimeFormat.CalendarWeekRule,
                cultureInfo.DateTimeFormat.FirstDayOfWeek);
        }

        /// <summary> 
        /// Einheitliche Rahmen zeichnen, die alle Elemente umgeben.
        /// </summary> 
        private void DrawMasterBorders()
        {
            // One rectangle covering the whole grid: rows use cellWidth as their height, so 10
            // rows of width 20 give a height of 200 plus the stroke thickness.
            System.Windows.Shapes.Rectangle mainB = new System.Windows.Shapes.Rectangle();
            mainB.Height = rowCount * cellWidth + FlexGridConstants.strokeThickness;
            mainB.Width = colCount * cellWidth + FlexGridConstants.strokeThickness;
            // With a stroke thickness of 0 the border brush set below is not visible; the
            // transparent fill, unlike a null fill, still takes part in WPF hit testing.
            mainB.StrokeThickness = 0;
            mainB.Stroke = new SolidColorBrush(borderBrushColor);
            mainB.Fill = Brushes.Transparent;
            mainB.Margin = new Thickness(0, 0, 0, 0);
            entryCanvas.Children.Add(mainB);
        }


        /// <summary>
        /// Draws one small marker per comment record whose date lies in the displayed range, at the
        /// position of the record's row in the visible leftHeader list.
        /// </summary>
        private void DrawCommentControl(List<CommentControl> commentCells)
        {
            double leftPointX, topPointY;
            int rowCounter;
            bool exists;
            PreVisualOneCell prevCell;
            System.Windows.Shapes.Ellipse ellip;
            System.Windows.Shapes.Polygon _hd;

            foreach (CommentControl cc in commentCells)
            {
                // Half-open range: dates equal to EntryEndDate are outside the display and are
                // skipped.
                if (cc.Date >= EntryStartDate && cc.Date < EntryEndDate)
                {
                    // rowCounter counts every visible row before the match, including org-unit and
                    // date-bar rows, so it is the on-screen row index. An employee hidden by a
                    // filter is not in leftHeader, so its marker is not drawn.
                    rowCounter = 0;
                    exists = false;
                    foreach (Evrolor.Common.FlexGrid_LeftHeader row in leftHeader)
                    {
                        if (row.IsMitarbeiter() && row.No == cc.Row)
                        {
                            exists = true;
                            break;
                        }
                        rowCounter++;
                    }

                    if (exists)
                    {
                        leftPointX = FlexGridUtil.GetStartCoordinateX(
                             cc.Date, EntryStartDate) + FlexGridConstants.strokeThickness;
                        // Rows are cellWidth apart vertically, the same pitch SetMasterCanvas uses
                        // for its lines.
                        topPointY =
                            rowCounter *
                            cellWidth + FlexGridConstants.strokeThickness;
                        // A new collection per marker; the polygons take it as Points before the
                        // vertices are added, and since it is the same object the added points
                        // still show. Stretch Fill scales the unit-square vertices to the 6 by 6
                        // (or 3 by 3) size.
                        PointCollection collection = new PointCollection();
                        switch (cc.Typ)
                        {
                            case CommentTypEnum.Birthday:
                                // Birthday: blue triangle with corners at top-left, top-right and
                                // bottom-right, placed in the top-right corner of the cell.
                                _hd = new System.Windows.Shapes.Polygon();
                                _hd.Points = collection; _hd.Width = 6;
                                _hd.Height = 6; _hd.Stretch = System.Windows.Media.Stretch.Fill; _hd.StrokeThickness = 0;
                                collection.Add(new System.Windows.Point(0, 0));
                                collection.Add(new System.Windows.Point(1, 0));
                                collection.Add(new System.Windows.Point(1, 1));
                                _hd.Fill = System.Windows.Media.Brushes.Blue;
                                _hd.Margin = new Thickness(leftPointX + CellWidthNetto - 6, topPointY, 0, 0);
                                entryCanvas.Children.Add(_hd);
                                break;



                            case CommentTypEnum.Jubilee:
                                // Jubilee: green triangle filling the bottom-right half, placed in
                                // the bottom-right corner of the cell.
                                _hd = new System.Windows.Shapes.Polygon();
                                _hd.Points = collection; _hd.Width = 6;
                                _hd.Height = 6; _hd.Stretch = System.Windows.Media.Stretch.Fill; _hd.StrokeThickness = 0;
                                collection.Add(new System.Windows.Point(1, 0));
                                collection.Add(new System.Windows.Point(1, 1));
                                collection.Add(new System.Windows.Point(0, 1));
                                _hd.Fill = System.Windows.Media.Brushes.Green;
                                _hd.Margin = new Thickness(leftPointX + CellWidthNetto - 6, topPointY + RowHeight - 6, 0, 0);
                                entryCanvas.Children.Add(_hd);
                                break;


                            case CommentTypEnum.Project:
                                // Project: black triangle filling the bottom-left half, placed in
                                // the bottom-left corner.
                                _hd = new System.Windows.Shapes.Polygon();
                                _hd.Points = collection;
                                _hd.Width = 6; _hd.Height = 6; _hd.Stretch = System.Windows.Media.Stretch.Fill; _hd.StrokeThickness = 0;
                                collection.Add(new System.Windows.Point(0, 0));
                                collection.Add(new System.Windows.Point(1, 1));
                                collection.Add(new System.Windows.Point(0, 1));
                                _hd.Fill = System.Windows.Media.Brushes.Black;
                                _hd.Margin = new Thickness(leftPointX, topPointY + RowHeight - 6, 0, 0);
                                entryCanvas.Children.Add(_hd);
                                break;
                            case CommentTypEnum.EntryComment:
                                // EntryComment: the same black bottom-left triangle, placed by the
                                // half-day flags of the matching entry in the cell.
                                _hd = new System.Windows.Shapes.Polygon();
                                _hd.Points = collection;
                                _hd.Width = 6; _hd.Height = 6; _hd.Stretch = System.Windows.Media.Stretch.Fill; _hd.StrokeThickness = 0;
                                _hd.Points = collection; _hd.Width = 6;
                                _hd.Height = 6; _hd.Stretch = System.Windows.Media.Stretch.Fill; _hd.StrokeThickness = 0;
                                collection.Add(new System.Windows.Point(0, 0));
                                collection.Add(new System.Windows.Point(1, 1));
                                collection.Add(new System.Windows.Point(0, 1));
                                _hd.Fill = System.Windows.Media.Brushes.Black;

                                // Finds the cached cell for this row and date and scans it for the
                                // entry whose Id equals KontextId, which DataGridCacheRecalculate
                                // took from calendarEntry.Id.
                                FlexGridDataCache[cc.Row].TryGetValue(cc.Date, out prevCell);

                                foreach (SomethingInCell inCell in prevCell.ListOfSomething)
                                {
                                    if (inCell.calendarEntry != null)
                                    {
                                        if (inCell.calendarEntry.Id == cc.KontextId)
                                        {
                                            // An entry ending in the morning puts the marker at
                                            // the cell's left; one starting in the afternoon
                                            // shifts it right by PieceWidth; any other uses
                                            // CellWidthNetto - 6 as the vertical offset. If no
                                            // entry matches, Margin is never set and keeps its
                                            // default.
                                            if (inCell.EndVormittag)
                                            {
                                                _hd.Margin = new Thickness(leftPointX, topPointY + RowHeight - 6, 0, 0);
                                                break;
                                            }
                                            else if (inCell.StartNachmittag)
                                            {
                                                _hd.Margin = new Thickness(leftPointX + PieceWidth, topPointY + RowHeight - 6, 0, 0);
                                                break;
                                            }
                                            else
                                            {
                                                _hd.Margin = new Thickness(leftPointX, topPointY + CellWidthNetto - 6, 0, 0);
                                                break;
                                            }
                                        }
                                    }
                                }
                                // Tag 1 is set only on the entry-linked markers (EntryComment,
                                // Serial and EntryGroup), not on the birthday, jubilee, project or
                                // ZeitProfil ones.
                                _hd.Tag = 1; entryCanvas.Children.Add(_hd);
                                break;
                            case CommentTypEnum.Serial:
                                // Serial: 3 by 3 black square at the top of the cell; only an
                                // afternoon start moves it right by PieceWidth, and the other two
                                // branches give the same position.
                                _hd = new System.Windows.Shapes.Polygon();
                                _hd.Points = collection;
                                _hd.Width = 3; _hd.Height = 3; _hd.Stretch = System.Windows.Media.Stretch.Fill; _hd.StrokeThickness = 0;
                                collection.Add(new System.Windows.Point(0, 0));
                                collection.Add(new System.Windows.Point(1, 0));
                                collection.Add(new System.Windows.Point(1, 1));
                                collection.Add(new System.Windows.Point(0, 1));
                                _hd.Fill = System.Windows.Media.Brushes.Black;

                                FlexGridDataCache[cc.Row].TryGetValue(cc.Date, out prevCell);

                                foreach (SomethingInCell inCell in prevCell.ListOfSomething)
                                {
                                    if (inCell.calendarEntry != null)
                                    {
                                        if (inCell.calendarEntry.Id == cc.KontextId)
                                        {
                                            if (inCell.EndVormittag)
                                            {

                                                _hd.Margin = new Thickness(leftPointX, topPointY, 0, 0);
                                                break;
                                            }
                                            else if (inCell.StartNachmittag)
                                            {
                                                _hd.Margin = new Thickness(leftPointX + PieceWidth, topPointY, 0, 0);
                                                break;
                                            }
                                            else
                                            {
                                                _hd.Margin = new Thickness(leftPointX, topPointY, 0, 0);
                                                break;

                                            }
                                        }
                                    }
                                }
                                _hd.Tag = 1; entryCanvas.Children.Add(_hd);
                                break;
                            case CommentTypEnum.EntryGroup:
                                // EntryGroup: placed like Serial, but yellow, so both kinds can
                                // appear in one cell while staying distinct.
                                _hd = new System.Windows.Shapes.Polygon();
                                _hd.Points = collection;
                                _hd.Width = 3; _hd.Height = 3; _hd.Stretch = System.Windows.Media.Stretch.Fill; _hd.StrokeThickness = 0;
                                collection.Add(new System.Windows.Point(0, 0));
                                collection.Add(new System.Windows.Point(1, 0));
                                collection.Add(new System.Windows.Point(1, 1));
                                collection.Add(new System.Windows.Point(0, 1));
                                _hd.Fill = System.Windows.Media.Brushes.Yellow;

                                FlexGridDataCache[cc.Row].TryGetValue(cc.Date, out prevCell);

                                foreach (SomethingInCell inCell in prevCell.ListOfSomething)
                                {
                                    if (inCell.calendarEntry != null)
                                    {
                                        if (inCell.calendarEntry.Id == cc.KontextId)
                                        {
                                            if (inCell.EndVormittag)
                                            {
                                                _hd.Margin = new Thickness(leftPointX, topPointY, 0, 0);
                                                break;

                                            }
                                            else if (inCell.StartNachmittag)
                                            {
                                                _hd.Margin = new Thickness(leftPointX + PieceWidth, topPointY, 0, 0);
                                                break;
                                            }
                                            else
                                            {
                                                _hd.Margin = new Thickness(leftPointX, topPointY, 0, 0);
                                                break;
                                            }
                                        }
                                    }
                                }
                                _hd.Tag = 1; entryCanvas.Children.Add(_hd);
                                break;
                            case CommentTypEnum.ZeitProfil:
                                // ZeitProfil: 6 by 6 circle in the record's background colour,
                                // centred in the cell by subtracting half its size; with
                                // CellWidthNetto and RowHeight both 20 it sits 7 across and 7
                                // down.
                                ellip = new System.Windows.Shapes.Ellipse();
                                ellip.Width = 6;
                                ellip.Height = 6; ellip.Stretch = System.Windows.Media.Stretch.Fill; ellip.StrokeThickness = 0;
                                ellip.Fill = new SolidColorBrush(cc.background);
                                ellip.Margin = new Thickness(leftPointX + (CellWidthNetto / 2) - 3, topPointY + RowHeight / 2 - 3, 0, 0);
                                entryCanvas.Children.Add(ellip);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary> 
        ///     Angegebener Zeitraum
        /// </summary> 
        private void SetPeriodLabel()
        {
            // Turns the label orange with a tooltip when the timeline is restricted and the main
            // window's start date falls in the month and year of the day 30 days before today;
            // otherwise black with no tooltip.
            if (mainWindow.IsTimeLineRestricted &&
                mainWindow.EntryStartDate.Year == DateTime.Now.Date.AddDays(-30).Year &&
                mainWindow.EntryStartDate.Month == DateTime.Now.Date.AddDays(-30).Month)
            {
                txtPeriod.Foreground = System.Windows.Media.Brushes.DarkOrange;
                txtPeriod.ToolTip = SuiteI18N.Res("DialogTimeLineToolTipMonatZuruck");
            }
            else
            {
                txtPeriod.Foreground = System.Windows.Media.Brushes.Black;
                txtPeriod.ToolTip = null;
            }

            // Format "Y" prints month and year only. The end is start plus
            // numberOfMonthsForDisplay months minus one day, so 3 months from the first of January
            // shows January to March.
            txtPeriod.Text = this.EntryStartDate.ToString("Y", culture) + " - " +
                             this.EntryStartDate.AddMonths(numberOfMonthsForDisplay).AddDays(-1).ToString("Y",
                                 culture);

        }


        /// <summary>
        /// The result becomes leftHeader, the visible row list that DrawCommentControl uses to find
        /// row positions.
        /// </summary>
        public void SetActivLeftHeader()
        {
            List<FlexGrid_LeftHeader> listWithoutFilter = GetCurentLeftHeader(mainWindow.masterTabUM.abteilungenTreeControl._authOrgUnitsVM);
            List<FlexGrid_LeftHeader> listWithFilter = RemoveMitarbeiternBasedOnFilter(listWithoutFilter);
            this.leftHeader = listWithFilter;
        }

        #region GetLeftHeader

        /// <summary>
        /// Builds the unfiltered row list for the org-unit tree and decides whether personal
        /// numbers can be shown.
        /// </summary>
        private List<FlexGrid_LeftHeader> GetCurentLeftHeader(EvroLor.Common.OrgUnitVM unitVM)
        {
            var sortBy = GetInitialMitarbeiterSortKey();
            // Reset before the recursion, which can only set it to false; SetShoePersonalNumbery
            // reads it, so it must run after the recursion.
            AllPersonalNumberIsEmpty = true;
            List<FlexGrid_LeftHeader> resultList =
                GetLeftHeaderRecursive(
                    unitVM,
                    mainWindow.masterTabUM.isFullOrgUnitPath,
                    sortBy);
            SetShoePersonalNumbery(resultList);
            return resultList;
        }


        /// <summary>
        /// Depth-first walk producing a flat list in this order for each unit: the unit row, its
        /// date-bar rows, its employees, then the rows of each child unit.
        /// </summary>
        private List<FlexGrid_LeftHeader> GetLeftHeaderRecursive(
            EvroLor.Common.OrgUnitVM unitVM,
            bool isFullOrgUnitPath,
            MitarbeiterSortEnum sortBy)
        {
            List<FlexGrid_LeftHeader> listAccumulator = new List<FlexGrid_LeftHeader>();
            List<Evrolor.Zeiterfassung.Data.Mitarbeiter> mitarbeiterByUnitList = new List<Evrolor.Zeiterfassung.Data.Mitarbeiter>();
            FlexGrid_LeftHeader oneElement = null;

            // Taken from the unit so that its non-alias employees share the unit's colours.
            System.Windows.Media.Color background = unitVM.Background;
            System.Windows.Media.Color foreColor = unitVM.ForeColor;

            // A unit row appears only when the unit is checked or its UnitID is 0; an unchecked
            // unit with a nonzero id adds nothing itself, but its children are still visited.
            if (unitVM.isChecked == true || unitVM.UnitID == 0)
            {
                oneElement = new FlexGrid_LeftHeader(unitVM, isFullOrgUnitPath);
                // The new row takes the No of the matching row in leftHeader_ALL (same RowTyp and
                // ContextId), since No is the key into FlexGridDataCache; without a match it keeps
                // the No its constructor gave it.
                foreach (FlexGrid_LeftHeader oneElement1 in leftHeader_ALL)
                {
                    if (
                        oneElement.RowTyp == oneElement1.RowTyp &&
                        oneElement.ContextId == oneElement1.ContextId
                        )
                    {
                        oneElement.No = oneElement1.No;
                        break;
                    }
                }
                listAccumulator.Add(oneElement);

                // Inside the outer check this loads employees for a checked unit with a nonzero id
                // or for a checked unit 0; an unchecked unit 0 shows its row with no employees.
                if (unitVM.UnitID != 0 || (unitVM.UnitID == 0 && unitVM.isChecked == true))
                {
                    mitarbeiterByUnitList = Facade.Instance.GetMitarbeiterListe(unitVM.UnitID, true);
                }

                // Datenbalken laden wenn nur aktiviert wird
                if (mainWindow.IsEnableDatebarsVisible)
                {
                    foreach (Datelist datebarOneUnit in unitVM.Datelists)
                    {
                        FlexGrid_LeftHeader oneElementDate =
                            new FlexGrid_LeftHeader(datebarOneUnit, unitVM.UnitID);
                        // Date bars must also match the parent unit, so a bar is matched only with
                        // the one already in that unit.
                        foreach (FlexGrid_LeftHeader oneElement1 in leftHeader_ALL)
                        {
                            if (
                                oneElementDate.RowTyp == oneElement1.RowTyp &&
                                oneElementDate.ContextId == oneElement1.ContextId &&
                                unitVM.UnitID == oneElement1.UnitParentId

                                )
                            {
                                oneElementDate.No = oneElement1.No;
                                break;
                            }
                        }
                        oneElementDate.DList = datebarOneUnit;
                        oneElementDate.UnitParentId = unitVM.UnitID;
                        listAccumulator.Add(oneElementDate);
                    }
                }

            }
            foreach (Evrolor.Zeiterfassung.Data.Mitarbeiter mitarbeiter in mitarbeiterByUnitList)
            {
                // Employees with ID 0 are skipped.
                if (mitarbeiter.ID != 0)
                {
                    FlexGrid_LeftHeader oneElement1 = new FlexGrid_LeftHeader(mitarbeiter);
                    oneElement1.LoggedUserIsLeaderOrAssistent = mitarbeiter.LoggedUserIsLeadeOrAsistent;
                    oneElement1.IsAlias = mitarbeiter.IsAlias;
                    // Alias rows are drawn light gray with black text to set them apart from the
                    // employee's regular row.
                    if (mitarbeiter.IsAlias)
                    {
                        oneElement1.Background = Colors.LightGray;
                        oneElement1.ForeColor = Colors.Black;
                    }
                    else
                    {
                        oneElement1.Background = background;
                        oneElement1.ForeColor = foreColor;
                    }

                    // IsAlias is part of the match, so an alias row and the regular row for the
                    // same employee keep separate numbers and cache entries.
                    foreach (FlexGrid_LeftHeader oneElementPR in leftHeader_ALL)
                    {
                        if (
                            oneElement1.RowTyp == oneElementPR.RowTyp &&
                            oneElement1.ContextId == oneElementPR.ContextId &&
                            oneElement1.IsAlias == oneElementPR.IsAlias
                            )
                        {
                            oneElement1.No = oneElementPR.No;
                            break;
                        }
                    }

                    // Checked before the visibility test, so an employee left out below still
                    // clears AllPersonalNumberIsEmpty if they have a number.
                    if (oneElement1.PersonalNumber != string.Empty)
                    {
                        AllPersonalNumberIsEmpty = false;
                    }

                    // With showDeactivated every employee is listed; otherwise only those whose
                    // AbsUser has AppVisible set.
                    if (mainWindow.showDeactivated)
                    {
                        listAccumulator.Add(oneElement1);
                    }

                    else if (mitarbeiter.AbsUser.AppVisible)
                    {
                        listAccumulator.Add(oneElement1);
                    }


                }
            }
            foreach (EvroLor.Common.OrgUnitVM oneUnit in unitVM.vmOrgUnits)
            {
                listAccumulator.AddRange(GetLeftHeaderRecursive(oneUnit, isFullOrgUnitPath, sortBy));
            }
            return listAccumulator;
        }

        #endregion

        /// <summary>
        /// Employee rows pass only if they match every active property filter and the search text;
        /// org-unit and date-bar rows always pass the first stage.
        /// </summary>
        private List<FlexGrid_LeftHeader> RemoveMitarbeiternBasedOnFilter(List<FlexGrid_LeftHeader> oldList)
        {
            List<FlexGrid_LeftHeader> newList = new List<FlexGrid_LeftHeader>();
            bool addCurrencyElement;
            foreach (FlexGrid_LeftHeader oneElement in oldList)
            {
                addCurrencyElement = true;
                // Nur für Mitarbeiter
                if (oneElement.IsMitarbeiter())
                {
                    //  Mitarbeiter über BtnFilter gefiltert werden
                    foreach (Property prop in mainWindow.PropertyFilterList)
                    {
                        // Only filters shown with a non-null FilterBoolValue take part; all of
                        // them must match, so for filter X = true an employee without property X,
                        // or with X false, is dropped.
                        if (prop.IsFilterShow)
                        {
                            if (prop.FilterBoolValue != null)
                            {
                                // If the user may not filter and is neither leader nor assistant
                                // of this employee, any active filter excludes the employee.
                                if (mainWindow.mayFilterUsing || oneElement.LoggedUserIsLeaderOrAssistent)
                                {
                                    if (oneElement.ListProperty.Any(
                                        p => p.propertyId == prop.propertyId) &&
                                        prop.FilterBoolValue ==
                                        oneElement.ListProperty
                                            .Find(p => p.propertyId == prop.propertyId).BoolValue
                                            )
                                    {
                                        // This filter matches, so move on to the next one; the
                                        // employee stays only if the loop ends without a break.
                                        continue;
                                    }
                                    else
                                    {
                                        addCurrencyElement = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    addCurrencyElement = false;
                                    break;
                                }
                            }
                        }
                    }

                    if (addCurrencyElement)
                    {
                        // The employee stays only when ContainsAny on the ribbon search text
                        // returns true for the row's name.
                        if (!mainWindow.ribbonTextUMSearch.Text.ContainsAny(oneElement.Name))
                        {
                            addCurrencyElement = false;
                        }
                    }
                }
                if (addCurrencyElement)
                {
                    newList.Add(oneElement);
                }
            }

            // With search text present, unit groups that lost all their employees are removed as
            // well.
            if (!string.IsNullOrWhiteSpace(mainWindow.ribbonTextUMSearch.Text))
            {
                newList = RemoveEmptyOrgUnits(newList);
            }

            return newList;
        }
        /// <summary>
        /// Applies only the search-text stage of RemoveMitarbeiternBasedOnFilter, with no property
        /// filters; non-employee rows are always kept before RemoveEmptyOrgUnits runs.
        /// </summary>
        private List<FlexGrid_LeftHeader> RemoveAusgeblendetMitarbeiter(List<FlexGrid_LeftHeader> oldList)
        {
            List<FlexGrid_LeftHeader> newList = new List<FlexGrid_LeftHeader>();

            foreach (FlexGrid_LeftHeader oneElement in oldList)
            {
                // Nur für Mitarbeiter
                if (oneElement.IsMitarbeiter())
                {

                    if (mainWindow.ribbonTextUMSearch.Text.ContainsAny(oneElement.Name))
                    {
                        newList.Add(oneElement);
                    }
                    else
                    {
                        continue;

                    }
                }
                else
                {
                    newList.Add(oneElement);
                }
            }
            if (!string.IsNullOrWhiteSpace(mainWindow.ribbonTextUMSearch.Text))
            {
                newList = RemoveEmptyOrgUnits(newList);
            }

            return newList;
        }

        /// <summary>
        /// Splits the flat list into groups, each starting at an org-unit row, and keeps a group
        /// only if it holds at least one employee row. For [UnitA, DateBar, UnitB, Emp1] the UnitA
        /// group, with its date bar, is dropped and UnitB with Emp1 is kept. A parent unit whose
        /// employees are all in child units is dropped too.
        /// </summary>
        private List<FlexGrid_LeftHeader> RemoveEmptyOrgUnits(List<FlexGrid_LeftHeader> oldList)
        {
            List<FlexGrid_LeftHeader> newList = new List<FlexGrid_LeftHeader>();
            List<FlexGrid_LeftHeader> tempList = new List<FlexGrid_LeftHeader>();

            // Rows before the first unit row form a group of their own and are kept only if they
            // include an employee.
            bool personFoundInThisOrgUnit = false;

            foreach (FlexGrid_LeftHeader oneElement in oldList)
            {
                // wenn eine Abteilung
                if (oneElement.IsAbteilung())
                {
                    // A new unit row closes the previous group, which is added only if it had an
                    // employee.
                    if (personFoundInThisOrgUnit)
                    {
                        newList.AddRange(tempList);
                    }
                    tempList.Clear();
                    personFoundInThisOrgUnit = false;
                    tempList.Add(oneElement);
                }
                else
                {
                    tempList.Add(oneElement);
                    if (oneElement.IsMitarbeiter())
                    {
                        personFoundInThisOrgUnit = true;
                    }
                }
            }

            // The last group has no following unit row to close it, so it is checked here after
            // the loop.
            if (personFoundInThisOrgUnit)
            {
                newList.AddRange(tempList);
            }

            return newList;
        }

        /// <summary>
        /// Employee rows show personal numbers only when the setting is on and at least one
        /// employee seen by the last GetCurentLeftHeader had a non-empty number.
        /// </summary>
        public void SetShoePersonalNumbery(List<FlexGrid_LeftHeader> list)
        {
            foreach (FlexGrid_LeftHeader flxeHeader in list)
            {
                if (flxeHeader.IsMitarbeiter())
                {
                    if (mainWindow.masterTabUM.showPersonalNr && AllPersonalNumberIsEmpty == false)
                        flxeHeader.IsShowPerSnumber = true;
                    else
                        flxeHeader.IsShowPerSnumber = false;
                }
            }
        }


        /// <summary>
        /// Later settings override earlier ones, so the order of precedence is personal number,
        /// then name, then creation date. With both name and personal number set to true the result
        /// is PersonalNumber; values that are missing, unparsable or false leave the earlier
        /// choice.
        /// </summary>
        private MitarbeiterSortEnum GetInitialMitarbeiterSortKey()
        {
            MitarbeiterSortEnum sortBy = MitarbeiterSortEnum.None;
            bool parseResult = false;

            if (bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.SortUserByCreationDate), out parseResult))
            {
                if (parseResult)
                {
                    sortBy = MitarbeiterSortEnum.Timestamp;
                }
            }
            if (bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.SortUserByName), out parseResult))
            {
                if (parseResult)
                {
                    sortBy = MitarbeiterSortEnum.Name;
                }
            }
            if (bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.SortUserByPersonalnummer), out parseResult))
            {
                if (parseResult)
                {
                    sortBy = MitarbeiterSortEnum.PersonalNumber;
                }
            }

            return sortBy;
        }


        /// <summary> 
        ///     Berechnung des Füllfeldrahmens.
        /// </summary> 
        private void SetMasterCanvas()
        {
            // Grid lines come from stroked rectangles one cell high (or wide) drawn at every
            // second row (or column); each one's two edges give the lines at r and r + 1, so
            // stepping by 2 covers every boundary.
            int colDifference = colCount;
            // Horizontal Linien
            for (int row = 0; row < rowCount; row += 2)
            {
                System.Windows.Shapes.Rectangle masterB = new System.Windows.Shapes.Rectangle();
                masterB.Height = cellWidth + FlexGridConstants.strokeThickness;
                masterB.Width = colDifference * cellWidth + FlexGridConstants.strokeThickness;
                masterB.StrokeThickness = FlexGridConstants.strokeThickness;
                masterB.Stroke = new SolidColorBrush(borderBrushColor);
                masterB.Fill = Brushes.Transparent;
                masterB.Margin = new Thickness(0, (cellWidth * row), 0, 0);
                entryCanvas.Children.Add(masterB);
            }
            // With 5 rows, rectangles at 0, 2 and 4 cover boundaries 0 to 5. With 4 rows, those at
            // 0 and 2 stop at boundary 3, so this extra rectangle at row rowCount - 1 adds
            // boundary 4. With 0 rows it would sit at row -1.
            if (rowCount % 2 == 0)
            {
                System.Windows.Shapes.Rectangle masterB = new System.Windows.Shapes.Rectangle();
                masterB.Height = cellWidth + FlexGridConstants.strokeThickness;
                masterB.Width = colDifference * cellWidth + FlexGridConstants.strokeThickness;
                masterB.StrokeThickness = FlexGridConstants.strokeThickness;
                masterB.Stroke = new SolidColorBrush(borderBrushColor);
                masterB.Fill = Brushes.Transparent;
                masterB.Margin = new Thickness(0, (cellWidth * (rowCount - 1)), 0, 0);
                entryCanvas.Children.Add(masterB);
            }
            // Vertikale Linien
            for (int col = 0; col < colDifference; col += 2)
            {
                System.Windows.Shapes.Rectangle masterB = new System.Windows.Shapes.Rectangle();
                masterB.Height = rowCount * cellWidth + FlexGridConstants.strokeThickness;
                masterB.Width = cellWidth + FlexGridConstants.strokeThickness;
                masterB.StrokeThickness = FlexGridConstants.strokeThickness;
                masterB.Stroke = new SolidColorBrush(borderBrushColor);
                masterB.Fill = Brushes.Transparent;
                masterB.Margin = new Thickness((cellWidth * col) + 0, 0, 0, 0);
                entryCanvas.Children.Add(masterB);
            }
            // With an even column count the last boundary is not reached by the loop, so this
            // extra rectangle at column colCount - 1 adds it.
            if (colDifference % 2 == 0)
            {
                System.Windows.Shapes.Rectangle masterB = new System.Windows.Shapes.Rectangle();
                masterB.Height = rowCount * cellWidth + FlexGridConstants.strokeThickness;
                masterB.Width = cellWidth + FlexGridConstants.strokeThickness;
                masterB.StrokeThickness = FlexGridConstants.strokeThickness;
                masterB.Stroke = new SolidColorBrush(borderBrushColor);
                masterB.Fill = Brushes.Transparent;
                masterB.Margin = new Thickness((cellWidth * (colDifference - 1)) + 0, 0, 0, 0);
                entryCanvas.Children.Add(masterB);
            }

        }
    }
}
