// Stand-in for Stimulsoft.Base.Drawing: the geometry, brush, border and alignment values a report component carries.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Stimulsoft.Base.Drawing
{
    /// <summary>A rectangle in report units (centimetres): left, top, width, height.</summary>
    public struct RectangleD
    {
        public RectangleD(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    [Flags]
    public enum StiBorderSides
    {
        None = 0,
        Top = 1,
        Left = 2,
        Right = 4,
        Bottom = 8,
        All = Top | Left | Right | Bottom
    }

    public enum StiPenStyle
    {
        Solid
    }

    /// <summary>Which sides of a component get a line, in which colour and width (points).</summary>
    public class StiBorder
    {
        public StiBorder()
        {
            Side = StiBorderSides.None;
            Color = Color.Black;
            Size = 1;
            Style = StiPenStyle.Solid;
        }

        public StiBorder(StiBorderSides side, Color color, double size, StiPenStyle style)
        {
            Side = side;
            Color = color;
            Size = size;
            Style = style;
        }

        public StiBorderSides Side { get; set; }
        public Color Color { get; set; }
        public double Size { get; set; }
        public StiPenStyle Style { get; set; }
    }

    public abstract class StiBrush
    {
        /// <summary>The colour that fills the area; transparent when nothing is painted.</summary>
        internal abstract Color FillColor { get; }
    }

    public class StiSolidBrush : StiBrush
    {
        public StiSolidBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }

        internal override Color FillColor => Color;
    }

    /// <summary>A hatched fill: the background colour with lines of the foreground colour.</summary>
    public class StiHatchBrush : StiBrush
    {
        public StiHatchBrush(HatchStyle style, Color foreColor, Color backColor)
        {
            Style = style;
            ForeColor = foreColor;
            BackColor = backColor;
        }

        public HatchStyle Style { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }

        internal override Color FillColor => BackColor;
    }

    public enum StiTextHorAlignment
    {
        Left,
        Center,
        Right
    }

    public enum StiVertAlignment
    {
        Top,
        Center,
        Bottom
    }
}
