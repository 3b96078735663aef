/*
 * Holds one cell of the top header: its text, a date, flags and a Border that the grid can place.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace QuavaTor.DataFlexGrid
{
    public class TopHeaderCell
    {
        public string Text { get; set; }
        public string Text2 { get; set; }
        public bool IsSelected { get; set; }
        public DayTypes DayTyp { get; set; }
        public DateTime Date { get; set; }
        public bool IsHeuteTag { get; set; }
        public Border border = new Border();

        /// <summary>
        /// Gives the border a gray background at opacity 0.01, so it is nearly invisible, yet a
        /// non-null Background still lets it take hit tests.
        /// </summary>
        public TopHeaderCell(string txt)
        {
            Text = txt;
            border.Opacity = 0.01;
            border.Background = Brushes.Gray;
            border.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            border.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
        }

        /// <summary>
        /// A call with one argument goes to the first constructor, because it needs no default.
        /// This one runs only with two arguments, and its border keeps its default look.
        /// </summary>
        public TopHeaderCell(string txt, string txt2 = "")
        {
            Text = txt;
            Text2 = txt2;
        }
    }
}
