using System;

namespace QuavaTor
{
    /// <summary>
    /// Class with functions to handle Excel cell ranges
    /// </summary>
    public class CellRange : IEquatable<CellRange>
    {
        /// <summary>
        /// After the four-argument constructor, row &lt;= row2 and column &lt;= column2 always
        /// hold. The two-argument constructor stores its values unchecked, negatives included.
        /// </summary>
        private int row;
        private int row2;
        private int column;
        private int column2;
        /// <summary>
        /// The row up in the selected range. Top boader
        /// </summary>
        public int Row
        {
            get { return this.row; }
        }
        /// <summary>
        /// The row down in the selected range. bottom boader
        /// </summary>
        public int Row2
        {
            get { return this.row2; }
        }
        /// <summary>
        /// The column left in the selected range. Left boader
        /// </summary>
        public int Column
        {
            get { return this.column; }
        }
        /// <summary>
        /// The column right in the selected range. right boader
        /// </summary>
        public int Column2
        {
            get { return this.column2; }
        }

        /// <summary>
        /// The numbers of columns in the selected range
        /// </summary>
        public int WidthcellCount
        {
            // Bounds are inclusive: columns 2 to 5 give 4, and a single cell gives 1.
            get { return this.Column2 - this.Column + 1; }
        }
        /// <summary>
        /// The numbers of rows in the selected range
        /// </summary>
        public int HeightcellCount
        {
            get { return this.Row2 - this.Row + 1; }
        }

        /// <summary>
        /// Construct a new CellRance from one row, column
        /// </summary>
        /// <param name="row">The row</param>
        /// <param name="col">The column</param>
        public CellRange(int row, int col)
        {
            this.row = row;
            this.row2 = row;
            this.column = col;
            this.column2 = col;
        }
        /// <summary>
        /// Construct a new CellRange from two corners
        /// </summary>
        /// <param name="row1">Top border</param>
        /// <param name="col1">left border</param>
        /// <param name="row2">Bottom border</param>
        /// <param name="col2">Right border</param>
        public CellRange(int row1, int col1, int row2, int col2)
        {
            // A negative corner does not throw; the whole range collapses to the single cell 0,0.
            if (row1 < 0 || col1 < 0 || row2 < 0 || col2 < 0)
            {
                this.row = 0;
                this.row2 = 0;
                this.column = 0;
                this.column2 = 0;
                return;
            }
            // Corners may come in either order: (5, 3, 2, 1) gives rows 2 to 5 and columns 1 to 3.
            this.row = Math.Min(row1, row2);
            this.row2 = Math.Max(row1, row2);
            this.column = Math.Min(col1, col2);
            this.column2 = Math.Max(col1, col2);
        }
        /// <summary>
        /// Check if the given CellRange is identical with this one.
        /// </summary>
        /// <param name="second">The second CellRange to check</param>
        /// <returns>True if identical</returns>
        public bool Equals(CellRange second)
        {
            // Only the four bounds are compared, and null is never equal.
            if (second == null)
                return false;
            if (this.Row == second.Row && this.Row2 == second.Row2 &&
                    this.Column == second.Column && this.Column2 == second.Column2)
                return true;
            return false;
        }
        /// <summary>
        /// Check is only one call is selected
        /// </summary>
        /// <returns>True if only one cell is selected</returns>
        public bool IsOneCellRange()
        {
            // True when width and height are both 1.
            if (this.Row == this.Row2 && this.Column == this.column2)
                return true;
            return false;
        }

        /// <summary>
        /// Check if the given point/position is in this range.
        /// </summary>
        /// <param name="col">Coloumn of the point</param>
        /// <param name="row">Row of the point</param>
        /// <returns>True if the point is in this range</returns>
        public bool IsPointIn(int col, int row)
        {
            // The argument order is col, row, the reverse of the constructors. Cells on the border
            // count as inside.
            if (col >= this.Column && col <= this.Column2 &&
                row >= this.Row && row <= this.Row2)
                return true;
            return false;
        }
    }

}
