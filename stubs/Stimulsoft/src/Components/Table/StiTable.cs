// Stand-in for Stimulsoft.Report.Components.Table: a table band whose cells are text components laid out row by row.
using System;

namespace Stimulsoft.Report.Components.Table
{
    public class StiTable : StiDataBand
    {
        public StiTable()
        {
            ColumnCount = 5;
            RowCount = 5;
            Width = 10;
        }

        public int ColumnCount { get; set; }
        public int RowCount { get; set; }
        public int HeaderRowsCount { get; set; }
        public int FooterRowsCount { get; set; }

        /// <summary>
        /// Replaces the components with RowCount x ColumnCount cells, row by row and left to right,
        /// each as wide as the table divided by the column count.
        /// </summary>
        public void CreateCell()
        {
            Components.Clear();
            double cellWidth = ColumnCount > 0 ? Width / ColumnCount : 0;
            for (int row = 0; row < RowCount; row++)
            {
                for (int column = 0; column < ColumnCount; column++)
                {
                    var cell = new StiTableCell();
                    cell.Name = Name + "_Cell" + (row * ColumnCount + column + 1);
                    cell.Left = column * cellWidth;
                    cell.Top = row * StiTableCell.DefaultHeight;
                    cell.Width = cellWidth;
                    cell.Height = StiTableCell.DefaultHeight;
                    cell.Row = row;
                    Components.Add(cell);
                }
            }
        }
    }

    public class StiTableCell : StiText
    {
        internal const double DefaultHeight = 0.5;

        /// <summary>Row of the table the cell belongs to; rows are stacked at render time.</summary>
        internal int Row { get; set; }
    }
}
