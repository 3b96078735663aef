/*
 * Draws and tracks the selection in a grid made of three canvases: the top header, the left header
 * and the entry area. Each public Set*Area call first removes the current red outline and fill
 * rectangles from their canvases. It then rebuilds them from the new column and row ranges and
 * adds them back. Column selections live in SelectedTopCells and row selections in
 * SelectedLeftCells, and the entry selection is the rectangle where they cross. The removal must
 * come before the rebuild: the Create methods replace the rectangle fields, and once a field is
 * replaced its old rectangle can no longer be taken off the canvas.
 */
using EvroLor.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace QuavaTor.DataFlexGrid
{
    public class SelectedManager
    {
        /// <summary>
        /// Taken from the application's main window. The grid's live column and row counts are read
        /// through it.
        /// </summary>
        public MainWindow mainWindow;
        private Canvas topHeaderCanvas;
        private Canvas leftHeaderCanvas;
        private Canvas entryCanvas;

        /// <summary>
        /// AreaLinkTop and AreaLinkLeft go on the header canvases. EntryAreaLinkTop,
        /// EntryAreaLinkleft and SelectedEntryArea go on the entry canvas. A null field means
        /// nothing of that kind is shown.
        /// </summary>
        private Rectangle AreaLinkTop;
        private Rectangle AreaLinkLeft;
        private Rectangle EntryAreaLinkTop;
        private Rectangle EntryAreaLinkleft;
        private Rectangle SelectedEntryArea;

        /// <summary>
        /// Set together with SelectedEntryArea in both entry-building methods, so either both are
        /// null or both are set.
        /// </summary>
        public CellRange SelectedEntryCells;
        private CellRange SelectedTopCells;
        private CellRange SelectedLeftCells;
        /// <summary>
        /// Stores the start cell of the last single-cell click made without Shift. Such a click
        /// sets the one for its own area and clears the other two; a Shift-extended click leaves
        /// all three unchanged.
        /// </summary>
        public CellRange FirstCorner;
        public CellRange FirstTopCell;
        public CellRange FirstLeftCell;

        #region Properties

        /// <summary>
        /// Read through mainWindow on every access, so the bands are sized to the grid as it is
        /// when they are built.
        /// </summary>
        private int colCount
        {
            get { return mainWindow.masterTabUM.dataGridPanel.colCount; }
        }
        public int rowCount
        {
            get { return mainWindow.masterTabUM.dataGridPanel.rowCount; }
        }

        /// <summary>
        /// Spacing between cells: the net width plus one stroke. For example, a net width of 20 and
        /// a stroke of 1 give 21, so column 3 starts at 63.
        /// </summary>
        private double cellWidth
        {
            get { return FlexGridConstants.cellWidthNetto + FlexGridConstants.strokeThickness; }
        }
        private double CellWidthNetto
        {
            get { return FlexGridConstants.cellWidthNetto; }
        }
        private double RowHeight
        {
            get { return FlexGridConstants.cellWidthNetto; }
        }
        private double PieceWidth
        {
            get { return FlexGridConstants.cellWidthNetto / 2; }
        }

        #endregion

        /// <summary>
        /// The cast gives null unless Application.Current.MainWindow is a MainWindow, and colCount
        /// and rowCount would then throw. The manager must therefore be created once that window
        /// exists.
        /// </summary>
        public SelectedManager(Canvas topHeaderC, Canvas leftHeaderC, Canvas entryC)
        {
            mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            topHeaderCanvas = topHeaderC;
            leftHeaderCanvas = leftHeaderC;
            entryCanvas = entryC;
        }


        /// <summary>
        /// Selects columns. A null range drops the column selection but keeps any row selection,
        /// and the entry fill is then cleared because there is no longer a column range to cross
        /// with.
        /// </summary>
        public void SetTopArea(CellRange range)
        {
            if (range == null)
            {
                RemoveAllSelection();
                SelectedTopCells = null;
                AreaLinkTop = null;
                EntryAreaLinkTop = null;
                DinamicCreateSelectedEntrCells();
                CreateAllSelection();
                return;
            }
            // If the range matches the current selection, the call returns before removing and
            // re-adding the same rectangles.
            if (SelectedTopCells != null && SelectedTopCells.Equals(range)) return;
            if (range.IsOneCellRange())
            {
                // This compares for Shift alone, so Shift+Ctrl does not extend. The new range runs
                // from the start column of the existing selection to the clicked column. For
                // example, with columns 3–5 selected, a Shift-click on column 8 gives CellRange(0,
                // 3, 0, 8).
                if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Shift && SelectedTopCells != null)
                {
                    range = new CellRange(0, SelectedTopCells.Column, 0, range.Column);
                }
                else
                {
                    FirstTopCell = range;
                    FirstCorner = null;
                    FirstLeftCell = null;
                }
            }

            // This must come first, while the fields still point to the rectangles that are on the
            // canvases now.
            RemoveAllSelection();

            CreateAreaLinkTop(range);
            // Passing null rebuilds the row outline from SelectedLeftCells if it is set, so a row
            // selection survives a change of columns. DinamicCreateSelectedEntrCells then fills
            // the area where the two cross.
            CreateAreaLinkLeft(null);
            CreateEntryAreaLinkTop();
            CreateEntryAreaLinkleft();
            DinamicCreateSelectedEntrCells();

            CreateAllSelection();
        }
        /// <summary>
        /// Works the same way as SetTopArea with rows and columns swapped. Shift extends from the
        /// first row of the existing row selection to the clicked row.
        /// </summary>
        public void SetLeftArea(CellRange range)
        {
            if (range == null)
            {
                RemoveAllSelection();
                SelectedLeftCells = null;
                AreaLinkLeft = null;
                EntryAreaLinkleft = null;
                DinamicCreateSelectedEntrCells();
                CreateAllSelection();
                return;
            }
            if (SelectedLeftCells != null && SelectedLeftCells.Equals(range)) return;
            if (range.IsOneCellRange())
            {
                if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Shift && SelectedLeftCells != null)
                {
                    range = new CellRange(SelectedLeftCells.Row, 0, range.Row, 0);
                }
                else
                {
                    FirstLeftCell = range;
                    FirstTopCell = null;
                    FirstCorner = null;
                }
            }
            RemoveAllSelection();

            CreateAreaLinkLeft(range);
            CreateAreaLinkTop(null);
            CreateEntryAreaLinkleft();
            CreateEntryAreaLinkTop();
            DinamicCreateSelectedEntrCells();

            CreateAllSelection();
        }
        /// <summary>
        /// Selects a block of cells. The same range also becomes the column selection and the row
        /// selection, so both headers and both bands are outlined.
        /// </summary>
        public void SetEntryArea(CellRange range)
        {
            if (range == null)
            {
                RemoveAllSelection();
                // Reset clears the rectangle fields after they have been removed. SelectedTopCells
                // and SelectedLeftCells are kept, so a later Create call with null rebuilds from
                // them.
                Reset();
                return;
            }
            if (SelectedEntryCells != null && SelectedEntryCells.Equals(range)) return;
            if (range.IsOneCellRange())
            {
                // SelectedEntryArea and SelectedEntryCells are set together, so this check makes
                // sure there is an anchor cell to extend from.
                if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Shift && SelectedEntryArea != null)
                {
                    range = new CellRange(SelectedEntryCells.Row, SelectedEntryCells.Column, range.Row, range.Column);
                }
                else
                {
                    FirstCorner = range;
                    FirstTopCell = null;
                    FirstLeftCell = null;
                }
            }
            RemoveAllSelection();

            CreateSelectedEntrCells(range);
            CreateAreaLinkTop(range);
            CreateAreaLinkLeft(range);
            CreateEntryAreaLinkTop();
            CreateEntryAreaLinkleft();

            CreateAllSelection();
        }

        /// <summary>
        /// Builds the translucent fill for a given range. The size is the cell spacing times the
        /// cell count minus one stroke, and the margin is pushed one stroke inward. For example,
        /// with a spacing of 21 and a stroke of 1, WidthcellCount 3 at column 2 gives width 62 and
        /// left 43.
        /// </summary>
        private void CreateSelectedEntrCells(CellRange range)
        {
            if (range == null)
            {
                SelectedEntryCells = null;
                SelectedEntryArea = null;
                return;
            }

            SelectedEntryCells = range;
            SelectedEntryArea = new Rectangle();
            SelectedEntryArea.Height = cellWidth * range.HeightcellCount - FlexGridConstants.strokeThickness;
            SelectedEntryArea.Width = cellWidth * range.WidthcellCount - FlexGridConstants.strokeThickness;

            SelectedEntryArea.StrokeThickness = 0;
            SelectedEntryArea.Fill = FlexGridConstants.STANDARD_FLEXGRID_BACKGROUND_COLOR_SELECTED_CELL;
            SelectedEntryArea.Opacity = 0.35;
            var columnStart = range.Column * cellWidth + FlexGridConstants.strokeThickness;
            var RowStart = range.Row * cellWidth + FlexGridConstants.strokeThickness;
            SelectedEntryArea.Margin = new Thickness(columnStart, RowStart, 0, 0);
        }
        /// <summary>
        /// Builds the entry fill as the crossing of the selected rows and the selected columns. If
        /// either header outline is missing, it leaves the fill null.
        /// </summary>
        private void DinamicCreateSelectedEntrCells()
        {
            SelectedEntryCells = null;
            SelectedEntryArea = null;
            if (AreaLinkTop == null || AreaLinkLeft == null) return;


            // The rows come from the left selection and the columns from the top selection, and
            // the geometry uses the same formula as CreateSelectedEntrCells.
            SelectedEntryCells = new CellRange(SelectedLeftCells.Row, SelectedTopCells.Column, SelectedLeftCells.Row2, SelectedTopCells.Column2);
            SelectedEntryArea = new Rectangle();
            SelectedEntryArea.Height = cellWidth * SelectedLeftCells.HeightcellCount - FlexGridConstants.strokeThickness;
            SelectedEntryArea.Width = cellWidth * SelectedTopCells.WidthcellCount - FlexGridConstants.strokeThickness;

            SelectedEntryArea.StrokeThickness = 0;
            SelectedEntryArea.Fill = FlexGridConstants.STANDARD_FLEXGRID_BACKGROUND_COLOR_SELECTED_CELL;
            SelectedEntryArea.Opacity = 0.35;
            var columnStart = SelectedTopCells.Column * cellWidth + FlexGridConstants.strokeThickness;
            var RowStart = SelectedLeftCells.Row * cellWidth + FlexGridConstants.strokeThickness;
            SelectedEntryArea.Margin = new Thickness(columnStart, RowStart, 0, 0);
        }
        /// <summary>
        /// Draws a red outline down the full height of the entry canvas over the selected columns.
        /// Without a column selection it returns and leaves the field unchanged.
        /// </summary>
        private void CreateEntryAreaLinkTop()
        {
            int column, widthcellCount;
            if (SelectedTopCells != null)
            {
                column = SelectedTopCells.Column;
                widthcellCount = SelectedTopCells.WidthcellCount;
            }
            else
            {
                return;
            }

            EntryAreaLinkTop = new Rectangle();
            // Two extra strokes, together with the top margin of minus one stroke, push the
            // outline one stroke past the top and bottom edges of the grid.
            EntryAreaLinkTop.Height = cellWidth * rowCount + FlexGridConstants.strokeThickness * 2;
            EntryAreaLinkTop.Width = cellWidth * widthcellCount + FlexGridConstants.strokeThickness;

            EntryAreaLinkTop.StrokeThickness = 1;
            EntryAreaLinkTop.Stroke = System.Windows.Media.Brushes.Red;
            EntryAreaLinkTop.Fill = System.Windows.Media.Brushes.Transparent;
            double marginLeft = column * cellWidth;
            var top = -FlexGridConstants.strokeThickness;
            EntryAreaLinkTop.Margin = new Thickness(marginLeft, top, 0, 0);
        }
        /// <summary>
        /// With null, rebuilds from the stored column selection, or clears the outline if there is
        /// none. It copies only the columns into SelectedTopCells, with row 0.
        /// </summary>
        private void CreateAreaLinkTop(CellRange range = null)
        {
            if (range == null)
            {
                if (SelectedTopCells != null)
                {
                    range = SelectedTopCells;
                }
                else
                {
                    AreaLinkTop = null;
                    return;
                }
            }

            SelectedTopCells = new CellRange(0, range.Column, 0, range.Column2);
            AreaLinkTop = new Rectangle();
            AreaLinkTop.Height = FlexGridConstants.topHeaderRowDayHeight + FlexGridConstants.strokeThickness;
            AreaLinkTop.Width = cellWidth * range.WidthcellCount + FlexGridConstants.strokeThickness;

            AreaLinkTop.StrokeThickness = 1;
            AreaLinkTop.Stroke = System.Windows.Media.Brushes.Red;
            AreaLinkTop.Fill = System.Windows.Media.Brushes.Transparent;
            double marginLeft = range.Column * cellWidth;
            // Places the outline in the third header row, below the rows sized by the month and KW
            // heights. GetSelectedStartEndDate reads its dates from row index 2 of the header.
            double top = FlexGridConstants.topHeaderRowMonthHeight + FlexGridConstants.topHeaderRowKWHeight - FlexGridConstants.strokeThickness;
            AreaLinkTop.Margin = new Thickness(marginLeft, top, 0, 0);
        }
        /// <summary>
        /// Draws a red outline across the full width of the entry canvas over the selected rows.
        /// The extra strokes and the left margin of minus one stroke make it overhang the side
        /// edges by one stroke.
        /// </summary>
        private void CreateEntryAreaLinkleft()
        {
            int row, heightcellCount;
            if (SelectedLeftCells != null)
            {
                row = SelectedLeftCells.Row;
                heightcellCount = SelectedLeftCells.HeightcellCount;
            }
            else
            {
                return;
            }

            EntryAreaLinkleft = new Rectangle();
            EntryAreaLinkleft.Height = cellWidth * heightcellCount + FlexGridConstants.strokeThickness;
            EntryAreaLinkleft.Width = cellWidth * colCount + FlexGridConstants.strokeThickness * 2;

            EntryAreaLinkleft.StrokeThickness = 1;
            EntryAreaLinkleft.Stroke = System.Windows.Media.Brushes.Red;
            EntryAreaLinkleft.Fill = System.Windows.Media.Brushes.Transparent;
            double right = -FlexGridConstants.strokeThickness;
            double top = row * cellWidth;
            EntryAreaLinkleft.Margin = new Thickness(right, top, 0, 0);
        }
        /// <summary>
        /// With null, rebuilds from the stored row selection, or clears the outline if there is
        /// none. It copies only the rows into SelectedLeftCells, with column 0.
        /// </summary>
        private void CreateAreaLinkLeft(CellRange range = null)
        {
            if (range == null)
            {
                if (SelectedLeftCells != null)
                {
                    range = SelectedLeftCells;
                }
                else
                {
                    AreaLinkLeft = null;
                    return;
                }
            }

            SelectedLeftCells = new CellRange(range.Row, 0, range.Row2, 0);
            AreaLinkLeft = new Rectangle();
            AreaLinkLeft.Height = cellWidth * range.HeightcellCount + FlexGridConstants.strokeThickness;
            // Spans the full width of the left header plus two strokes, starting one stroke in
            // from the left.
            AreaLinkLeft.Width = FlexGridConstants.leftHeaderWidth + FlexGridConstants.strokeThickness * 2;

            AreaLinkLeft.StrokeThickness = 1;
            AreaLinkLeft.Stroke = System.Windows.Media.Brushes.Red;
            AreaLinkLeft.Fill = System.Windows.Media.Brushes.Transparent;

            double Left = FlexGridConstants.strokeThickness;//Left
            double top = range.Row * cellWidth;//Top
            AreaLinkLeft.Margin = new Thickness(Left, top, 0, 0);
        }

        /// <summary>
        /// Takes each rectangle that exists off its canvas and leaves the fields as they are, so
        /// CreateAllSelection can add the same objects again.
        /// </summary>
        private void RemoveAllSelection()
        {
            if (AreaLinkTop != null) topHeaderCanvas.Children.Remove(AreaLinkTop);
            if (AreaLinkLeft != null) leftHeaderCanvas.Children.Remove(AreaLinkLeft);
            if (EntryAreaLinkTop != null) entryCanvas.Children.Remove(EntryAreaLinkTop);
            if (EntryAreaLinkleft != null) entryCanvas.Children.Remove(EntryAreaLinkleft);
            if (SelectedEntryArea != null) entryCanvas.Children.Remove(SelectedEntryArea);

        }
        /// <summary>
        /// Adds each rectangle that is not null to its canvas. Calling this twice without
        /// RemoveAllSelection in between would try to add the same elements again.
        /// </summary>
        private void CreateAllSelection()
        {
            if (AreaLinkTop != null) topHeaderCanvas.Children.Add(AreaLinkTop);
            if (AreaLinkLeft != null) leftHeaderCanvas.Children.Add(AreaLinkLeft);
            if (EntryAreaLinkTop != null) entryCanvas.Children.Add(EntryAreaLinkTop);
            if (EntryAreaLinkleft != null) entryCanvas.Children.Add(EntryAreaLinkleft);
            if (SelectedEntryArea != null) entryCanvas.Children.Add(SelectedEntryArea);
        }

        /// <summary>
        /// Clears the fields without touching the canvases, so callers must remove the rectangles
        /// first, as SetEntryArea does.
        /// </summary>
        public void Reset()
        {
            AreaLinkTop = null;
            AreaLinkLeft = null;
            EntryAreaLinkTop = null;
            EntryAreaLinkleft = null;
            SelectedEntryArea = null;
            SelectedEntryCells = null;
            FirstCorner = null;
        }

        /// <summary>
        /// Returns the dates under the first and last selected columns, with the keys startDate and
        /// endDate. When no columns are selected, both are the current time.
        /// </summary>
        public StringHashMap GetSelectedStartEndDate(TopHeaderCell[,] topHeader)
        {
            var res = new StringHashMap();
            if (SelectedTopCells != null)
            {
                // Row index 2 of the header array holds the dates, and it matches the header row
                // that AreaLinkTop outlines.
                res.Add("startDate", topHeader[2, SelectedTopCells.Column].Date);
                res.Add("endDate", topHeader[2, SelectedTopCells.Column2].Date);
            }
            else
            {
                res.Add("startDate", System.DateTime.Now);
                res.Add("endDate", System.DateTime.Now);
            }
            return res;
        }

    }
}
