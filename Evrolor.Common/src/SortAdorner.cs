/*
 * Draws a small black triangle near the right edge of the adorned column header, pointing up for
 * ascending and down for descending; headers under 20 units wide get no arrow.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Evrolor.Common
{
    /// <summary>
    /// Draws the sort arrow (up for ascending, down for descending) at the right edge of a list view column header.
    /// </summary>
    public class SortAdorner : Adorner
    {
        /// <summary>
        /// Both triangles are 7 wide and 4 high, parsed once and shared by every adorner.
        /// </summary>
        private static readonly Geometry AscGeometry = Geometry.Parse("M 0 4 L 3.5 0 L 7 4 Z");
        private static readonly Geometry DescGeometry = Geometry.Parse("M 0 0 L 3.5 4 L 7 0 Z");

        public ListSortDirection Direction { get; private set; }

        public SortAdorner(UIElement element, ListSortDirection dir)
            : base(element)
        {
            Direction = dir;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (AdornedElement.RenderSize.Width < 20)
            {
                return;
            }
            // For a 100 by 25 header the arrow starts at (85, 10): 15 from the right edge, centred
            // vertically for a box 5 high.
            TranslateTransform transform = new TranslateTransform(
                AdornedElement.RenderSize.Width - 15,
                (AdornedElement.RenderSize.Height - 5) / 2);
            drawingContext.PushTransform(transform);
            Geometry geometry = Direction == ListSortDirection.Descending ? DescGeometry : AscGeometry;
            drawingContext.DrawGeometry(Brushes.Black, null, geometry);
            // Pop undoes the pushed transform, so later drawing in this context is not shifted.
            drawingContext.Pop();
        }
    }
}
