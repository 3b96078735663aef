/*
 * A WPF Shape that draws one line of text in its OnRender and has no outline geometry. The
 * constructors set the text, the size, the color, the position and the weight, with defaults of
 * black, size 12 and position (0,0).
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace QuavaTor.DataFlexGrid
{

    public class TextShape : Shape
    {
        /// <summary>
        /// These are plain properties, not dependency properties, so setting them does not call
        /// InvalidateVisual. A change shows only when WPF renders the shape again.
        /// </summary>
        public string Text { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public Color TextColor { get; set; }
        public float TextHeight { get; set; }
        public FontWeight FontWeight { get; set; } = FontWeights.Normal;

        public TextShape()
        {
            Text = string.Empty;
            X = 0;
            Y = 0;
            TextColor = Colors.Black;
            TextHeight = 12;
        }

        public TextShape(string text)
        {
            Text = text;
            X = 0;
            Y = 0;
            TextColor = Colors.Black;
            TextHeight = 12;
        }

        public TextShape(string text, float textHeight)
        {
            Text = text;
            X = 0;
            Y = 0;
            TextColor = Colors.Black;
            TextHeight = textHeight;
        }

        public TextShape(string text, float textHeight, Color textColor)
        {
            Text = text;
            X = 0;
            Y = 0;
            TextColor = textColor;
            TextHeight = textHeight;
        }

        public TextShape(string text, float textHeight, Color textColor, double x, double y)
        {
            Text = text;
            X = x;
            Y = y;
            TextColor = textColor;
            TextHeight = textHeight;
        }

        /// <summary>
        /// The parameter has the same name as the property, so this.FontWeight is needed to assign
        /// the property rather than the parameter to itself.
        /// </summary>
        public TextShape(string text, float textHeight, Color textColor, double x, double y, FontWeight FontWeight)
        {
            Text = text;
            X = x;
            Y = y;
            TextColor = textColor;
            TextHeight = textHeight;
            this.FontWeight = FontWeight;
        }

        /// <summary>
        /// With an empty geometry, the Fill and Stroke that Shape provides outline nothing.
        /// OnRender draws only the text.
        /// </summary>
        protected override Geometry DefiningGeometry
        {
            get { return Geometry.Empty; }
        }

        /// <summary>
        /// Builds a new Arial typeface and FormattedText each time it renders. X and Y are the
        /// top-left of the text in the shape's own coordinates.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            Typeface typeface = new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeight, FontStretches.Normal);
            // This value goes into the pixels-per-DIP parameter of FormattedText. The font size
            // comes from TextHeight.
            double emSize = 1.0;
            FormattedText formattedText = new FormattedText(Text,
                                                            new System.Globalization.CultureInfo("ru-ru"),
                                                            FlowDirection.LeftToRight,
                                                            typeface,
                                                            TextHeight,
                                                            new SolidColorBrush(TextColor),
                                                            emSize);

            drawingContext.DrawText(formattedText, new System.Windows.Point(X, Y));
        }
    }
}
