// Stand-in for Stimulsoft.Report.Components.StiText: a text box whose text may hold {expressions} resolved from the registered data.
using System.Drawing;
using Stimulsoft.Base.Drawing;

namespace Stimulsoft.Report.Components
{
    /// <summary>The text of a component: plain text with optional {Source.Column} expressions.</summary>
    public class StiExpression
    {
        public StiExpression()
        {
            Value = "";
        }

        public StiExpression(string value)
        {
            Value = value ?? "";
        }

        public string Value { get; set; }

        public static implicit operator StiExpression(string value)
        {
            return new StiExpression(value);
        }

        public override string ToString()
        {
            return Value;
        }
    }

    public class StiText : StiComponent
    {
        private StiExpression text = new StiExpression();
        private Font font;

        public StiText()
        {
            Width = 3;
            Height = 0.6;
        }

        public StiText(RectangleD rect)
        {
            ClientRectangle = rect;
        }

        public StiExpression Text
        {
            get { return text; }
            set { text = value ?? new StiExpression(); }
        }

        /// <summary>Arial 8 unless set.</summary>
        public Font Font
        {
            get { return font ?? (font = new Font("Arial", 8f)); }
            set { font = value; }
        }

        internal bool HasFont => font != null;

        public StiBrush TextBrush { get; set; } = new StiSolidBrush(Color.Black);
        public StiBrush Brush { get; set; } = new StiSolidBrush(Color.Transparent);
        public StiBorder Border { get; set; } = new StiBorder();
        public StiTextHorAlignment HorAlignment { get; set; } = StiTextHorAlignment.Left;
        public StiVertAlignment VertAlignment { get; set; } = StiVertAlignment.Top;
        public bool WordWrap { get; set; }
        public StringTrimming Trimming { get; set; } = StringTrimming.None;

        /// <summary>The text parsed by Compile, and the text it was parsed from.</summary>
        internal System.Collections.Generic.List<Engine.TextSegment> Segments;
        internal string SegmentsOf;
    }

    /// <summary>A horizontal line at the component's top, Size points thick.</summary>
    public class StiHorizontalLinePrimitive : StiComponent
    {
        public StiHorizontalLinePrimitive()
        {
            Color = Color.Black;
            Size = 1f;
        }

        public Color Color { get; set; }
        public float Size { get; set; }
    }
}
