/*
 * Builds the three-row date header over the calendar grid and draws the shaded layers and entry
 * bars onto the grid's entry canvas. CreateTopHeaderObject fills the topHeader array with one
 * column per day from EntryStartDate up to, but excluding, EntryEndDate. DrawTopHeader reads that
 * array, so it must run afterwards, with colCount matching the number of days. The row-drawing
 * methods walk leftHeader in order and use each row's position times cellWidth as its vertical
 * offset; the per-day methods read the matching cells from FlexGridDataCache. The public sync
 * methods collect pairs of earlier and freshly loaded calendar entries and pass them to
 * UpdateNewEntrysInGrid.
 */
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using Evrolor.Common;
using QuavaTor;
using QuavaTor.Businnes;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace QuavaTor.DataFlexGrid
{
    /// <summary>
    /// Interaktionslogik für DataGridPanel.xaml
    /// </summary>
    public partial class DataGridPanel : UserControl
    {
        #region private methods

        /// <summary>
        /// Erzeugt TopHeader (oberen Kopf der vertikalen Kalendertage auf dem Diagram.).
        /// Z. B. Jan 2018 | 2 Tuesday | Feb 2018 | 1 Thursday
        /// </summary>
        private void CreateTopHeaderObject()
        {

            // Column of the current day; it rises by one per day, so the header columns line up
            // with the grid columns.
            int index = 0;
            // Row 0 holds the month text, row 1 the calendar-week text and row 2 the day cell;
            // colCount must be at least the number of days in the range, because one column is
            // written per day.
            topHeader = new TopHeaderCell[3, colCount];

            // The end date is exclusive: with a start of 1 January and an end of 8 January, seven
            // columns (0 to 6) are filled.
            for (DateTime dayDate = EntryStartDate; dayDate < EntryEndDate; dayDate = dayDate.AddDays(1))
            {
                TopHeaderCell topHeaderCell;

                //Month and year
                topHeaderCell = new TopHeaderCell(dayDate.ToString("MMMM", culture) + " " + dayDate.Year.ToString());
                // Every day of a month gets the same text; DrawTopHeader merges runs of equal text
                // into one labelled box.
                topHeader[0, index] = topHeaderCell;

                //Calendar Week
                int calendarWeek = GetCalendarWeek(dayDate, culture);
                // Every day of a week gets the same "KW" text, and consecutive equal texts are
                // merged into one box when drawn.
                topHeaderCell = new TopHeaderCell("KW " + calendarWeek.ToString());
                topHeader[1, index] = topHeaderCell;

                //Days
                topHeaderCell = new TopHeaderCell(dayDate.ToString("dddd", culture).Substring(0, 2), dayDate.Day.ToString());
                // The order decides ties: a regional holiday wins over a weekend, and a weekend
                // wins over a national holiday, so a Sunday that is a national holiday is typed
                // WeekendDay. When nothing matches, DayTyp keeps the default set by TopHeaderCell.
                // Each holiday's date is computed for the day's year and compared for equality
                // with dayDate.
                if (regionalCalendarDatelist.Exists(d => ((CalendarDate)d).GetHolidayValue(dayDate.Year) == dayDate))
                    topHeaderCell.DayTyp = DayTypes.RegionalHoliday;
                else if (dayDate.DayOfWeek == DayOfWeek.Saturday || dayDate.DayOfWeek == DayOfWeek.Sunday)
                    topHeaderCell.DayTyp = DayTypes.WeekendDay;
                else if (nationalCalendarDatelist.Exists(d => d.GetHolidayValue(dayDate.Year) == dayDate))
                    topHeaderCell.DayTyp = DayTypes.NationalHoliday;

                // Year, month and day are compared separately against the current local time, so
                // the time of day is ignored and at most one column is flagged as today.
                if (dayDate.Year == DateTime.Now.Year)
                    if (dayDate.Month == DateTime.Now.Month)
                        if (dayDate.Day == DateTime.Now.Day)
                            topHeaderCell.IsHeuteTag = true;

                topHeaderCell.Date = dayDate;

                topHeader[2, index] = topHeaderCell;

                index++;
            }

        }

        /// <summary>
        /// Erzeugt TopHeader (oberen Kopf der vertikalen Kalendertage auf dem Diagram.) auf der Zeichenfläche.
        /// </summary>
        private void DrawTopHeader()
        {
            #region MyRegion
            // Top edge of the day row, which sits below the month row and the calendar-week row.
            double topHeaderRowTotalHeight = FlexGridConstants.topHeaderRowMonthHeight + FlexGridConstants.topHeaderRowKWHeight;
            string actText;
            // Shared colour variable; every text drawn below sets it beforehand.
            Color tetColor = Colors.White;
            TextShape textShape;

            // Weekday text is drawn one point smaller than the base size, month and week labels
            // one point larger; the base size only serves to estimate label widths.
            var fontSize = (float)FlexGridConstants.fontSize - 1;
            var fontSizeKW = (float)FlexGridConstants.fontSize;
            var fontSizemM = (float)FlexGridConstants.fontSize + 1;

            double xShift;
            double yShift;

            // Vertically centres the month label: the free height (row height minus font size) is
            // halved and half a stroke is added. For example, with a row height of 20, a label
            // font of 13 and a stroke of 1: (20 - 13) / 2 + 0.5 = 4.
            double yShiftMonth = ((FlexGridConstants.topHeaderRowMonthHeight - fontSizemM) / 2) + (FlexGridConstants.strokeThickness / 2);
            // Same centring for the week label, shifted down by the month row.
            double yShiftKW = FlexGridConstants.topHeaderRowMonthHeight + (FlexGridConstants.topHeaderRowKWHeight - fontSizemM) / 2 + (FlexGridConstants.strokeThickness / 2);
            // The day row holds two text lines; the free height is split into three equal gaps,
            // and the weekday starts after the first gap.
            double yShiftDayText = FlexGridConstants.topHeaderRowMonthHeight + FlexGridConstants.topHeaderRowKWHeight + ((FlexGridConstants.topHeaderRowDayHeight - (fontSize * 2)) / 3) + (FlexGridConstants.strokeThickness / 2);
            // The day number starts after two gaps plus one text line. For example, with a day row
            // height of 40, a font of 11 and a stroke of 1: the gap is (40 - 22) / 3 = 6, so the
            // weekday sits at 6.5 and the number at 12 + 11 + 0.5 = 23.5 below the top of the day
            // row.
            double yShiftDayDate = FlexGridConstants.topHeaderRowMonthHeight + FlexGridConstants.topHeaderRowKWHeight + ((FlexGridConstants.topHeaderRowDayHeight - (fontSize * 2)) / 3) * 2 + fontSize + (FlexGridConstants.strokeThickness / 2);

            // First column of the week run and of the month run currently open; a run ends where
            // the header text changes.
            int trackCalendarWeek = 0;
            int trackMonth = 0;

            //Header aussen
            Rectangle rectH1 = new Rectangle();
            // Three full-width bands, one per header row, each one stroke taller and wider than
            // its slot so that neighbouring borders overlap rather than sit side by side.
            rectH1.Height = FlexGridConstants.topHeaderRowMonthHeight + FlexGridConstants.strokeThickness;
            rectH1.Width = colCount * cellWidth + FlexGridConstants.strokeThickness;
            rectH1.StrokeThickness = FlexGridConstants.strokeThickness;
            rectH1.Stroke = new SolidColorBrush(borderBrushColor);
            rectH1.Fill = GetGradientBackground(ColorFlexGridTopHeader_Top, ColorFlexGridTopHeader_Bottom, 100);
            rectH1.Margin = new Thickness(0, 0, 0, 0);
            topHeaderCanvas.Children.Add(rectH1);

            Rectangle rectH2 = new Rectangle();
            rectH2.Height = FlexGridConstants.topHeaderRowKWHeight + FlexGridConstants.strokeThickness;
            rectH2.Width = colCount * cellWidth + FlexGridConstants.strokeThickness;
            rectH2.StrokeThickness = FlexGridConstants.strokeThickness;
            rectH2.Stroke = new SolidColorBrush(borderBrushColor);
            rectH2.Fill = GetGradientBackground(ColorFlexGridTopHeader_Top, ColorFlexGridTopHeader_Bottom, 100);
            // The second band starts at the month row height, so its top border covers the bottom
            // border of the first band.
            rectH2.Margin = new Thickness(0, FlexGridConstants.topHeaderRowMonthHeight, 0, 0);
            topHeaderCanvas.Children.Add(rectH2);

            Rectangle rectH3 = new Rectangle();
            rectH3.Height = FlexGridConstants.topHeaderRowDayHeight + FlexGridConstants.strokeThickness;
            rectH3.Width = colCount * cellWidth + FlexGridConstants.strokeThickness;
            rectH3.StrokeThickness = FlexGridConstants.strokeThickness;
            rectH3.Stroke = new SolidColorBrush(borderBrushColor);
            // The day band gets a solid fill; the per-day cells drawn over it are transparent
            // except for today's.
            rectH3.Fill = new SolidColorBrush(ColorFlexGridTopHeader_DaysLine);
            rectH3.Margin = new Thickness(0, topHeaderRowTotalHeight, 0, 0);
            topHeaderCanvas.Children.Add(rectH3);


            // Reset so the value stays null when today lies outside the displayed range; the loop
            // sets it to today's column.
            heuteColumn = null;

            for (int col = 0; col < colCount; col++)
            {
                Rectangle rectH3Cell = new Rectangle();
                rectH3Cell.Height = FlexGridConstants.topHeaderRowDayHeight + FlexGridConstants.strokeThickness;
                rectH3Cell.Width = cellWidth + FlexGridConstants.strokeThickness;
                rectH3Cell.StrokeThickness = FlexGridConstants.strokeThickness;
                rectH3Cell.Stroke = new SolidColorBrush(borderBrushColor);
                // Only today's cell gets a fill; the others stay transparent so the band colour
                // shows through.
                if (topHeader[2, col].IsHeuteTag)
                {
                    rectH3Cell.Fill = new SolidColorBrush(HeuteTagColor);
                    heuteColumn = col;
                }
                else
                    rectH3Cell.Fill = Brushes.Transparent;

                // Cells sit at col * cellWidth but are one stroke wider, so each shares its border
                // line with its neighbour.
                rectH3Cell.Margin = new Thickness(cellWidth * col, topHeaderRowTotalHeight, 0, 0);

                topHeaderCanvas.Children.Add(rectH3Cell);

                //1.Row text
                #region
                actText = topHeader[2, col].Text;

                // Text colour follows the day type; a type not listed here keeps the colour last
                // assigned.
                switch (topHeader[2, col].DayTyp)
                {
                    case DayTypes.WorkDay:
                        tetColor = Colors.Black;
                        break;
                    case DayTypes.WeekendDay:
                        tetColor = Colors.Red;
                        break;
                    case DayTypes.NationalHoliday:
                        tetColor = Colors.Red;
                        break;
                    case DayTypes.RegionalHoliday:
                        tetColor = Colors.Orange;
                        break;
                }
                // Centres a text width of about one font size, the two-letter weekday, within the
                // net cell width.
                xShift = (col * cellWidth + ((CellWidthNetto - fontSize) / 2) + FlexGridConstants.strokeThickness / 2);
                textShape = new TextShape(actText, fontSize, tetColor, xShift, yShiftDayText);
                topHeaderCanvas.Children.Add(textShape);

                //2.Tow text
                actText = topHeader[2, col].Text2;
                // The day number's width is estimated as half the font size per character. For
                // example, with a net width of 20, a font of 11 and "15": (20 - 5.5 * 2) / 2 =
                // 4.5, plus the column offset and half a stroke.
                xShift = (col * cellWidth + (CellWidthNetto - fontSize / 2 * actText.Length) / 2 + FlexGridConstants.strokeThickness / 2);
                textShape = new TextShape(actText, fontSize + 1, tetColor, xShift, yShiftDayDate);
                topHeaderCanvas.Children.Add(textShape);
                #endregion

                //KW
                if (col == 0)
                {
                    // The first column opens the first week run.
                    trackCalendarWeek = col;
                }
                else if (topHeader[1, trackCalendarWeek].Text != topHeader[1, col].Text)
                {
                    // The week text changed at col, so the run from trackCalendarWeek to col - 1
                    // is closed with a box. For example, a run starting at column 3 and ending at
                    // column 10 is drawn at 3 * cellWidth with a width of 7 * cellWidth plus one
                    // stroke.
                    Rectangle rectKW = new Rectangle();
                    rectKW.Height = FlexGridConstants.topHeaderRowKWHeight + FlexGridConstants.strokeThickness;
                    rectKW.Width = (col - trackCalendarWeek) * cellWidth + FlexGridConstants.strokeThickness;
                    rectKW.StrokeThickness = FlexGridConstants.strokeThickness;
                    rectKW.Stroke = new SolidColorBrush(borderBrushColor);
                    rectKW.Fill = Brushes.Transparent;

                    xShift = trackCalendarWeek * cellWidth;
                    yShift = FlexGridConstants.topHeaderRowMonthHeight;

                    rectKW.Margin = new Thickness(xShift, yShift, 0, 0);

                    topHeaderCanvas.Children.Add(rectKW);

                    // Only runs of more than two days get a label, so short partial weeks at the
                    // edges show an empty box.
                    if (col - trackCalendarWeek > 2)
                    {
                        // col - 1 is the last column of the closed run; every column of that run
                        // carries the same text.
                        actText = topHeader[1, col - 1].Text;
                        // Estimates the label width as half the base font size per character,
                        // centres it in the run's width and shifts it 2 units to the left.
                        xShift = trackCalendarWeek * cellWidth + (cellWidth * (col - trackCalendarWeek) - fontSizeKW * actText.Length / 2) / 2 - 2;
                        tetColor = Colors.Black;
                        textShape = new TextShape(actText, fontSizemM, tetColor, xShift, yShiftKW, FontWeights.Bold);
                        topHeaderCanvas.Children.Add(textShape);
                    }
                    // The current column opens the next week run.
                    trackCalendarWeek = col;
                }

                #region
                // Same run logic for months, except that every closed month run is labelled,
                // whatever its length.
                if (col == 0)
                {
                    trackMonth = col;
                }
                else if (topHeader[0, trackMonth].Text != topHeader[0, col].Text)
                {
                    Rectangle rectTable = new Rectangle();
                    rectTable.Height = FlexGridConstants.topHeaderRowMonthHeight + FlexGridConstants.strokeThickness;
                    rectTable.Width = (col - trackMonth) * cellWidth + FlexGridConstants.strokeThickness;
                    rectTable.StrokeThickness = FlexGridConstants.strokeThickness;
                    rectTable.Stroke = new SolidColorBrush(borderBrushColor);
                    rectTable.Fill = Brushes.Transparent;

                    xShift = trackMonth * cellWidth;
                    yShift = 0;

                    rectTable.Margin = new Thickness(xShift, yShift, 0, 0);

                    topHeaderCanvas.Children.Add(rectTable);

                    // Takes the label from the last column of the closed month run.
                    actText = topHeader[0, col - 1].Text;
                    xShift = trackMonth * cellWidth + (cellWidth * (col - trackMonth) - fontSizeKW * actText.Length / 2) / 2 - 2;
                    tetColor = Colors.Black;
                    textShape = new TextShape(actText, fontSizemM, tetColor, xShift, yShiftMonth, FontWeights.Bold);
                    topHeaderCanvas.Children.Add(textShape);

                    // The current column opens the next month run.
                    trackMonth = col;
                }
                #endregion
            }

            //finally
            if (colCount - trackCalendarWeek > 2)
            {
                // The last week run ends at colCount and gets no box of its own, because the
                // full-width band closes it on the right; it is labelled only when it covers more
                // than two days.
                tetColor = Colors.Black;
                actText = topHeader[1, colCount - 1].Text;
                xShift = trackCalendarWeek * cellWidth + (cellWidth * (colCount - trackCalendarWeek) - fontSizeKW * actText.Length / 2) / 2 - 2;
                textShape = new TextShape(actText, fontSizemM, tetColor, xShift, yShiftKW, FontWeights.Bold);
                topHeaderCanvas.Children.Add(textShape);
            }

            // The last month run is always labelled; these final labels index column colCount - 1,
            // so the header needs at least one column.
            actText = topHeader[0, colCount - 1].Text;
            xShift = trackMonth * cellWidth + (cellWidth * (colCount - trackMonth) - fontSizeKW * actText.Length / 2) / 2 - 2;
            tetColor = Colors.Black;
            textShape = new TextShape(actText, fontSizemM, tetColor, xShift, yShiftMonth, FontWeights.Bold);
            topHeaderCanvas.Children.Add(textShape);
            #endregion
        }

        /// <summary>
        /// Paints a white strip over each department row when availability is shown and the
        /// personnel module is active; DrawAbteilungRowNach uses the opposite condition, so for a
        /// given setting only one of the two paints strips.
        /// </summary>
        private void DrawAbteilungRowsVor()
        {
            if (mainWindow.masterTabUM.showAvailability && Businnes.Facade.Instance.IsPersonalModulAktiviert())
            {
                // Counts every header row, not only departments, so it is the visual row index
                // used for the vertical offset.
                int row = 0;
                foreach (FlexGrid_LeftHeader oneRow in leftHeader)
                {
                    if (oneRow.IsAbteilung())
                    {
                        Rectangle rectH1 = new Rectangle();
                        // Rows are square cells: the strip is one net cell high and the row pitch
                        // is cellWidth.
                        rectH1.Height = CellWidthNetto;
                        // Shortened and shifted by one stroke so the strip stays inside the outer
                        // grid lines.
                        rectH1.Width = colCount * cellWidth - FlexGridConstants.strokeThickness;
                        rectH1.StrokeThickness = 0;
                        rectH1.Fill = Brushes.White;
                        // For example, row 3 with a cellWidth of 20 and a stroke of 1 has its top
                        // at 61.
                        rectH1.Margin = new Thickness(FlexGridConstants.strokeThickness, (cellWidth) * row + FlexGridConstants.strokeThickness, 0, 0);

                        entryCanvas.Children.Add(rectH1);
                    }
                    row++;
                }
            }
        }

        /// <summary>
        /// Paints the same white strip over date-list rows, but only when date bars are enabled and
        /// the availability conditions also hold.
        /// </summary>
        private void DraweDatebarsEmptyRows()
        {
            if (!mainWindow.IsEnableDatebarsVisible)
                return;

            if (mainWindow.masterTabUM.showAvailability && Businnes.Facade.Instance.IsPersonalModulAktiviert())
            {
                int row = 0;
                foreach (FlexGrid_LeftHeader oneRow in leftHeader)
                {
                    if (oneRow.IsDateList())
                    {
                        Rectangle rectH1 = new Rectangle();
                        rectH1.Height = CellWidthNetto;
                        rectH1.Width = colCount * cellWidth - FlexGridConstants.strokeThickness;
                        rectH1.StrokeThickness = 0;
                        rectH1.Fill = Brushes.White;
                        rectH1.Margin = new Thickness(FlexGridConstants.strokeThickness, (cellWidth) * row + FlexGridConstants.strokeThickness, 0, 0);

                        entryCanvas.Children.Add(rectH1);
                    }
                    row++;
                }
            }
        }

        /// <summary>
        /// Counterpart of DrawAbteilungRowsVor: paints the department strips when availability is
        /// hidden or the personnel module is inactive.
        /// </summary>
        private void DrawAbteilungRowNach()
        {
            if (!mainWindow.masterTabUM.showAvailability || !Businnes.Facade.Instance.IsPersonalModulAktiviert())
            {
                int row = 0;
                foreach (FlexGrid_LeftHeader oneRow in leftHeader)
                {
                    if (oneRow.IsAbteilung())
                    {
                        Rectangle rectH1 = new Rectangle();
                        rectH1.Height = CellWidthNetto;
                        rectH1.Width = colCount * cellWidth - FlexGridConstants.strokeThickness;
                        rectH1.StrokeThickness = 0;
                        rectH1.Fill = Brushes.White;
                        rectH1.Margin = new Thickness(FlexGridConstants.strokeThickness, (cellWidth) * row + FlexGridConstants.strokeThickness, 0, 0);

                        entryCanvas.Children.Add(rectH1);
                    }

                    row++;
                }
            }
        }

        /// <summary>
        /// Prüft, ob der Tag ein Arbeitstag und kein Feiertag ist.
        /// </summary>
        private bool IsWorkDay(PreVisualOneCell oneCell)
        {
            // A regional or national holiday is never a workday; only then does the cell's own
            // IsWorkDay flag decide.
            bool isWorkDay = oneCell.IsWorkDay;

            if (oneCell.IsRegionHoliday) return false;
            if (oneCell.IsHoliday) return false;

            return isWorkDay;
        }

        /// <summary>
        /// Zeichnet die arbeitsfreien Tage.
        /// Wenn der Tag frei ist und ein Benutzer auch noch anweseind, dann wird dies nicht gezeichnet.
        /// </summary>
        private void DrawNonWorkingDays()
        {
            // Shades runs of free days in each employee row with FreeDayColor at 60% opacity. A
            // day on which the user is not working closes the current run and is not shaded here.
            int row = 0;
            int col = 0;
            PreVisualOneCell oneCell = null;
            bool lastNotWorking = false;
            int actSeriesLenght = 0;
            bool isUserNotWorking = false;


            foreach (FlexGrid_LeftHeader oneRow in leftHeader)
            {
                if (oneRow.IsMitarbeiter())
                {
                    col = 0;
                    for (DateTime dayDate = EntryStartDate; dayDate < EntryEndDate; dayDate = dayDate.AddDays(1))
                    {
                        // The cache is expected to hold a cell for this row's No and every day in
                        // the range.
                        FlexGridDataCache[oneRow.No].TryGetValue(dayDate, out oneCell);
                        isUserNotWorking = oneCell.IsUserNotWorking();

                        if (!IsWorkDay(oneCell) || isUserNotWorking)
                        {
                            // A not-working day draws any pending free-day run, then resets, so
                            // the day itself never joins a run.
                            if (isUserNotWorking)
                            {
                                if (lastNotWorking)
                                {
                                    Rectangle rect = new Rectangle();
                                    rect.Height = CellWidthNetto;
                                    // The run ends just before col. For example, free days in
                                    // columns 5 and 6 closed at column 7 give a length of 2, an x
                                    // of 5 * cellWidth + stroke and a width of 2 * cellWidth -
                                    // stroke.
                                    rect.Width = (actSeriesLenght) * cellWidth - FlexGridConstants.strokeThickness;
                                    rect.StrokeThickness = 0;
                                    rect.Fill = new SolidColorBrush(FreeDayColor);
                                    rect.Opacity = 0.6;
                                    rect.Margin = new Thickness((col - actSeriesLenght) * cellWidth + FlexGridConstants.strokeThickness, (row) * cellWidth + FlexGridConstants.strokeThickness, 0, 0);
                                    entryCanvas.Children.Add(rect);
                                }

                                actSeriesLenght = 0;
                                lastNotWorking = false;
                            }
                            else
                            {
                                // A free day on which the user works extends the run.
                                actSeriesLenght++;
                                lastNotWorking = true;
                            }
                        }
                        else
                        {
                            // In this branch isUserNotWorking is false, so only lastNotWorking
                            // decides whether a run is drawn.
                            if (lastNotWorking && !isUserNotWorking)
                            {
                                Rectangle rect = new Rectangle();
                                rect.Height = CellWidthNetto;
                                rect.Width = (actSeriesLenght) * cellWidth - FlexGridConstants.strokeThickness;
                                rect.StrokeThickness = 0;
                                rect.Fill = new SolidColorBrush(FreeDayColor);
                                rect.Opacity = 0.6;
                                rect.Margin = new Thickness((col - actSeriesLenght) * cellWidth + FlexGridConstants.strokeThickness, (row) * cellWidth + FlexGridConstants.strokeThickness, 0, 0);
                                entryCanvas.Children.Add(rect);
                            }
                            actSeriesLenght = 0;
                            lastNotWorking = false;
                        }

                        col++;
                    }

                    // A run that reaches the last day is closed here, with colCount as its end
                    // column.
                    if (lastNotWorking && !isUserNotWorking)
                    {
                        Rectangle rect = new Rectangle();
                        rect.Height = CellWidthNetto;
                        rect.Width = (actSeriesLenght) * cellWidth - FlexGridConstants.strokeThickness;
                        rect.StrokeThickness = 0;
                        rect.Fill = new SolidColorBrush(FreeDayColor);
                        rect.Opacity = 0.6;
                        rect.Margin = new Thickness((colCount - actSeriesLenght) * cellWidth + FlexGridConstants.strokeThickness, (row) * cellWidth + FlexGridConstants.strokeThickness, 0, 0);
                        entryCanvas.Children.Add(rect);
                    }
                    // Reset per row so that a run does not carry over into the next employee row.
                    actSeriesLenght = 0;
                    lastNotWorking = false;
                }

                // Advances for every header row, so non-employee rows still take up their vertical
                // slot.
                row++;
            }
        }


        /// <summary>
        /// Zeichnet die arbeitsfreien Tage.
        /// Wenn der Tag frei ist und ein Benutzer auch noch anweseind, dann wird dies nicht gezeichnet.
        /// </summary>
        private void DrawNonWorkingUsers()
        {
            // Like DrawNonWorkingDays, but every non-workday joins the run; whether the run is
            // drawn depends on the not-working flag of its last day.
            int row = 0;
            int col = 0;
            PreVisualOneCell oneCell;
            bool lastNotWorking = false;
            int actSeriesLenght = 0;
            bool isUserNotWorking = false;

            foreach (FlexGrid_LeftHeader oneRow in leftHeader)
            {
                if (oneRow.IsMitarbeiter())
                {
                    col = 0;
                    for (DateTime dayDate = EntryStartDate; dayDate < EntryEndDate; dayDate = dayDate.AddDays(1))
                    {
                        FlexGridDataCache[oneRow.No].TryGetValue(dayDate, out oneCell);

                        if (!IsWorkDay(oneCell))
                        {
                            actSeriesLenght++;
                            lastNotWorking = true;
                            // Updated only on non-workdays, so when the run closes it holds the
                            // value of the run's last day. For example, a Saturday the user works
                            // followed by a Sunday the user does not gives a run of 2 that is not
                            // drawn.
                            isUserNotWorking = oneCell.IsUserNotWorking();
                        }
                        else
                        {
                            if (lastNotWorking && !isUserNotWorking)
                            {
                                Rectangle rect = new Rectangle();
                                rect.Height = CellWidthNetto;
                                rect.Width = (actSeriesLenght) * cellWidth - FlexGridConstants.strokeThickness;
                                rect.StrokeThickness = 0;
                                rect.Fill = new SolidColorBrush(FreeDayColor);
                                rect.Opacity = 0.6;
                                rect.Margin = new Thickness((col - actSeriesLenght) * cellWidth + FlexGridConstants.strokeThickness, (row) * cellWidth + FlexGridConstants.strokeThickness, 0, 0);
                                entryCanvas.Children.Add(rect);
                            }
                            actSeriesLenght = 0;
                            lastNotWorking = false;
                        }

                        col++;
                    }

                    // A run reaching the end of the range uses the same last-day check and
                    // colCount as its end column.
                    if (lastNotWorking && !isUserNotWorking)
                    {
                        Rectangle rect = new Rectangle();
                        rect.Height = CellWidthNetto;
                        rect.Width = (actSeriesLenght) * cellWidth - FlexGridConstants.strokeThickness;
                        rect.StrokeThickness = 0;
                        rect.Fill = new SolidColorBrush(FreeDayColor);
                        rect.Opacity = 0.6;
                        rect.Margin = new Thickness((colCount - actSeriesLenght) * cellWidth + FlexGridConstants.strokeThickness, (row) * cellWidth + FlexGridConstants.strokeThickness, 0, 0);
                        entryCanvas.Children.Add(rect);
                    }
                    actSeriesLenght = 0;
                    lastNotWorking = false;
                }

                row++;
            }
        }

        /// <summary>
        /// Zeichnet die nicht anweseide Benutzer.
        /// </summary>
        private void DrawUserNotWorking()
        {
            // Draws nothing unless marking of entry and exit is switched on.
            if (!mainWindow.masterTabUM.markEntryAndExpiry)
                return;

            int row = 0;
            int col = 0;
            PreVisualOneCell oneCell;
            bool lastNotWorking = false;
            int actSeriesLenght = 0;

            foreach (FlexGrid_LeftHeader oneRow in leftHeader)
            {
                if (oneRow.IsMitarbeiter())
                {
                    col = 0;
                    for (DateTime dayDate = EntryStartDate; dayDate < EntryEndDate; dayDate = dayDate.AddDays(1))
                    {
                        FlexGridDataCache[oneRow.No].TryGetValue(dayDate, out oneCell);

                        // Holidays play no part here; only the cell's not-working state forms the
                        // runs.
                        if (oneCell.IsUserNotWorking())
                        {
                            actSeriesLenght++;
                            lastNotWorking = true;
                        }
                        else
                        {
                            if (lastNotWorking)
                            {
                                Rectangle rect = new Rectangle();
                                rect.Height = CellWidthNetto;
                                rect.Width = (actSeriesLenght) * cellWidth - FlexGridConstants.strokeThickness;
                                rect.StrokeThickness = 0;
                                // Each rectangle gets the brush returned by its own
                                // GetUserNotWorkingBackground call.
                                rect.Fill = GetUserNotWorkingBackground();
                                rect.Opacity = 0.6;
                                rect.Margin = new Thickness((col - actSeriesLenght) * cellWidth + FlexGridConstants.strokeThickness, (row) * cellWidth + FlexGridConstants.strokeThickness, 0, 0);
                                entryCanvas.Children.Add(rect);
                            }
                            actSeriesLenght = 0;
                            lastNotWorking = false;
                        }

                        col++;
                    }

                    // Closes a not-working run that lasts until the end of the range.
                    if (lastNotWorking)
                    {
                        Rectangle rect = new Rectangle();
                        rect.Height = CellWidthNetto;
                        rect.Width = (actSeriesLenght) * cellWidth - FlexGridConstants.strokeThickness;
                        rect.StrokeThickness = 0;
                        rect.Fill = GetUserNotWorkingBackground();
                        rect.Opacity = 0.6;
                        rect.Margin = new Thickness((colCount - actSeriesLenght) * cellWidth + FlexGridConstants.strokeThickness, (row) * cellWidth + FlexGridConstants.strokeThickness, 0, 0);
                        entryCanvas.Children.Add(rect);
                    }
                    actSeriesLenght = 0;
                    lastNotWorking = false;
                }

                row++;
            }
        }

        /// <summary>
        /// Zeichnet Eintrage in das Kalendermatrix.
        /// </summary>
        private void DrawEntrys()
        {
            try
            {
                int row = 0;
                foreach (FlexGrid_LeftHeader oneRow in leftHeader)
                {
                    if (oneRow.IsMitarbeiter())
                    {
                        // EntryEndDate is exclusive for the grid, so the query ends on the last
                        // shown day.
                        var calendarEntries = Facade.Instance
                                .GetCalendarEntrieLightFromUser((ulong)oneRow.ContextId, EntryStartDate, EntryEndDate.AddDays(-1));

                        foreach (var calendarEntryLight in calendarEntries)
                        {
                            // The status ID selects the draw type: four rejection and cancellation
                            // states give Disaproval, five pending states give Create, PLAN gives
                            // Plan, and any other or unknown status gives Normal. The sets do not
                            // overlap, so the order of the checks does not matter.
                            if (calendarEntryLight.ActualStatus.StringId == "DISAPPROVAL" ||
                                   calendarEntryLight.ActualStatus.StringId == "CANCELATION" ||
                                    calendarEntryLight.ActualStatus.StringId == "CANCELAPPROVAL" ||
                                    calendarEntryLight.ActualStatus.StringId == "DEPUTYDISAPPROVAL")
                                GetOneEntryRectangle(calendarEntryLight, row, DrawEntryTyp.Disaproval);
                            else if (calendarEntryLight.ActualStatus.StringId == "CREATE" ||
                                    calendarEntryLight.ActualStatus.StringId == "APPLICATION" ||
                                    calendarEntryLight.ActualStatus.StringId == "DEPUTYAPPROVAL" ||
                                    calendarEntryLight.ActualStatus.StringId == "PARTIALAPPROVAL" ||
                                    calendarEntryLight.ActualStatus.StringId == "CANCELAPPLICATION")
                                GetOneEntryRectangle(calendarEntryLight, row, DrawEntryTyp.Create);
                            else if (calendarEntryLight.ActualStatus.StringId == "PLAN")
                                GetOneEntryRectangle(calendarEntryLight, row, DrawEntryTyp.Plan);
                            else
                                GetOneEntryRectangle(calendarEntryLight, row, DrawEntryTyp.Normal);
                        }
                    }
                    // Advances for every header row so that the row index matches the visual
                    // position.
                    row++;
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining rows; rectangles already added stay on the
                // canvas, and the error is logged, not rethrown.
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Zeichnet Eintrage in das Kalendermatrix.
        /// </summary>
        private void DrawStellvertreter(List<CalendarEntryLight> stellvertreterEntries)
        {
            // Draws nothing unless substitutions are shown; otherwise every employee row is
            // checked against every entry in the list.
            if (!mainWindow.masterTabUM.showSubstitutions)
                return;

            int row = 0;
            foreach (FlexGrid_LeftHeader oneRow in leftHeader)
            {
                if (oneRow.IsMitarbeiter())
                {
                    foreach (var calendarEntryLight in stellvertreterEntries)
                    {
                        // The row matches when its user fills any of the five deputy slots; the
                        // checks are joined by or, so an entry is drawn at most once per row.
                        if ((calendarEntryLight.DeputyId.HasValue
                                && oneRow.ContextId == (long)calendarEntryLight.DeputyId.Value)
                            || (calendarEntryLight.Deputy2Id.HasValue
                                && oneRow.ContextId == (long)calendarEntryLight.Deputy2Id.Value)
                            || (calendarEntryLight.Deputy3Id.HasValue
                                && oneRow.ContextId == (long)calendarEntryLight.Deputy3Id.Value)
                            || (calendarEntryLight.Deputy4Id.HasValue
                                && oneRow.ContextId == (long)calendarEntryLight.Deputy4Id.Value)
                            || (calendarEntryLight.Deputy5Id.HasValue
                                && oneRow.ContextId == (long)calendarEntryLight.Deputy5Id.Value))
                        {
                            // Entries outside the displayed range are skipped.
                            if (calendarEntryLight.IsInPeriod(EntryStartDate, EntryEndDate))
                                GetOneEntryRectangle(calendarEntryLight, row, DrawEntryTyp.Stellvertreter);
                        }
                    }
                }
                row++;
            }
        }
        #endregion
        #region public methodmortin
        /// <summary>
        /// Syncronisiert alle Kalendereintrage an wichtige Stempeln,
        /// dass für eine Benutzer verbunden ist.
        /// </summary>
        /// <param name="syncCalendarEntryStamps">Wichtige Stempeln für der Synchronisation.</param>
        public void SyncEntrysInGrid(List<SyncObject> syncCalendarEntryStamps)
        {
            // Key is the entry as last known to the light-entry cache; Value is the freshly loaded
            // entry.
            List<KeyValuePair<CalendarEntry, CalendarEntry>> calendarEntryPairList = new List<KeyValuePair<CalendarEntry, CalendarEntry>>();

            foreach (var syncStamp in syncCalendarEntryStamps)
            {
                //nocmal testen ob der Mitarbeiter noch besteht
                if (Businnes.Facade.Instance.GetAllMitarbeiters().Exists(m => m.ID == syncStamp.UserId))
                {

                    var calendarEntryCache = Facade.Instance
                        .GetCalendarEntryAfterTime(syncStamp.UserId);

                    foreach (CalendarEntry calendarEntryCacheObj in calendarEntryCache)
                    {
                        // Read before the cache update call, so the key is built from this earlier
                        // read.
                        CalendarEntryLight lightEntry = Facade.Instance
                            .GetCalendarEntryLight(calendarEntryCacheObj.ID, false);

                        Facade.Instance.UpdateLightCalendarEntriesCache(calendarEntryCacheObj);

                        CalendarEntry calendarEntry1 = null;
                        // With no cached light entry for this ID, the key is built from the loaded
                        // entry, so key and value carry the same dates and user.
                        if (lightEntry == null)
                        {
                            calendarEntry1 = new CalendarEntry(calendarEntryCacheObj.ID) { EntryStart = calendarEntryCacheObj.EntryStart, EntryEnd = calendarEntryCacheObj.EntryEnd, User = calendarEntryCacheObj.User };
                        }
                        else
                        {
                            // The key carries only the ID, the dates and a user with the light
                            // entry's user ID and empty name fields.
                            calendarEntry1 = new CalendarEntry(lightEntry.Id) { EntryStart = lightEntry.EntryStart, EntryEnd = lightEntry.EntryEnd, User = new AbsenceUser(lightEntry.UserId, "", "") };
                        }

                        KeyValuePair<CalendarEntry, CalendarEntry> kvp = new KeyValuePair<CalendarEntry, CalendarEntry>(calendarEntry1, calendarEntryCacheObj);
                        calendarEntryPairList.Add(kvp);
                    }
                }
            }

            // Called once with all collected pairs, even when the list is empty.
            UpdateNewEntrysInGrid(calendarEntryPairList);
        }

        /// <summary>
        /// Fügt der Ansicht andere Einträge hinzu.
        /// </summary>
        /// <param name="pairEntrys">Einträge.</param>
        public void AddDayOtherEntrysInView(List<KeyValuePair<CalendarEntry, CalendarEntry>> pairEntrys)
        {
            // Passes the pairs straight to the same update path used by the sync.
            UpdateNewEntrysInGrid(pairEntrys);
        }

        #endregion
    }
}
