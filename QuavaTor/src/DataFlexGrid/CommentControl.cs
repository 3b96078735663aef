/*
 * Plain data holder linking a date, grid row and context id to a comment type and background
 * color.
 */
using System;
using System.Windows.Media;

namespace QuavaTor.DataFlexGrid
{
    public class CommentControl
    {
        public DateTime Date;
        public Color background;
        public int Row;
        public CommentTypEnum Typ;
        public ulong KontextId;
    }
}
