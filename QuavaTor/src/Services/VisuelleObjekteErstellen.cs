/*
 * Builds gradient brushes and rectangles from a base color for department and date-list displays.
 * Both brush methods lighten the base color toward white by 40 and 60 percent per channel and use
 * these tints as gradient stops. The department brush runs top to bottom, symmetric around the
 * middle. The date-list brush runs left to right from the base color to the 60 percent tint. The
 * rectangle methods only set Fill, so size and placement are left to the caller.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace QuavaTor.Services {
    public static class VisuelleObjekteErstellen {
        public static Rectangle AbteilungRectangleErstellen(Color background) {
            Rectangle shape = new Rectangle() {
                Fill = AbteilungBrushErstellen(background)
            };
            return shape;
        }
        public static LinearGradientBrush AbteilungBrushErstellen(Color background) {
            // Both numbers are percentages of each channel's distance from the base color to
            // white.
            int hightLighter = 40;
            int standard = 60;
            Color farbe = Colors.White;

            // Aufgehellte Farbtöne berechnen
            int rotHelligkeit = (hightLighter * (farbe.R - background.R)) / 100 + background.R;
            int gruenHelligkeit = (hightLighter * (farbe.G - background.G)) / 100 + background.G;
            int blauHelligkeit = (hightLighter * (farbe.B - background.B)) / 100 + background.B;
            // Worked example for one channel: with base 100 and white 255, 40 percent gives
            // 40*155/100 = 62 by integer division, plus 100 is 162; 60 percent gives 93, plus 100
            // is 193. White is the upper bound, so results stay within 0 to 255 and the byte casts
            // keep the value.
            Color gradientEnd = Color.FromRgb((byte)rotHelligkeit,
                (byte)gruenHelligkeit, (byte)blauHelligkeit);

            rotHelligkeit = (standard * (farbe.R - background.R)) / 100 + background.R;
            gruenHelligkeit = (standard * (farbe.G - background.G)) / 100 + background.G;
            blauHelligkeit = (standard * (farbe.B - background.B)) / 100 + background.B;
            Color gradientNormal = Color.FromRgb((byte)rotHelligkeit,
                (byte)gruenHelligkeit, (byte)blauHelligkeit);

            // Stops mirror around 0.5: the base color at both edges, the 40 percent tint at 0.2
            // and 0.8, and a flat 60 percent band from 0.45 to 0.55. The result is a lighter
            // horizontal band through the middle.
            LinearGradientBrush gradientBrush = new LinearGradientBrush() {
                StartPoint = new Point(0, 0), // Gradientenanfangspunkt (oben links)     
                EndPoint = new Point(0, 1), // Gradientendpunkt (unten links) 
                GradientStops = {
                    new GradientStop(background, 0.0),
                    new GradientStop(gradientEnd, 0.2),
                    new GradientStop(gradientNormal, 0.45),
                    new GradientStop(gradientNormal, 0.55),
                    new GradientStop(gradientEnd, 0.8),
                    new GradientStop(background, 1.0)
                }
            };
            return gradientBrush;
        }
        /// <summary>
        /// Same as the department rectangle, but filled with the horizontal date-list brush.
        /// </summary>
        public static Rectangle DateListRectangleErstellen(Color background) {
            Rectangle shape = new Rectangle() {
                Fill = DateListBrushErstellen(background)
            };
            return shape;
        }
        public static LinearGradientBrush DateListBrushErstellen(Color background) {
            int hightLighter = 40;
            int standard = 60;
            Color farbe = Colors.White;

            // Aufgehellte Farbtöne berechnen
            int rotHelligkeit = (hightLighter * (farbe.R - background.R)) / 100 + background.R;
            int gruenHelligkeit = (hightLighter * (farbe.G - background.G)) / 100 + background.G;
            int blauHelligkeit = (hightLighter * (farbe.B - background.B)) / 100 + background.B;
            Color gradientEnd = Color.FromRgb((byte)rotHelligkeit, (byte)gruenHelligkeit, (byte)blauHelligkeit);

            rotHelligkeit = (standard * (farbe.R - background.R)) / 100 + background.R;
            gruenHelligkeit = (standard * (farbe.G - background.G)) / 100 + background.G;
            blauHelligkeit = (standard * (farbe.B - background.B)) / 100 + background.B;
            Color gradientNormal = Color.FromRgb((byte)rotHelligkeit, (byte)gruenHelligkeit, (byte)blauHelligkeit);

            // The base color sits at the left edge, the 40 percent tint at 65 percent of the
            // width, and the 60 percent tint at the right edge. The fill only gets lighter toward
            // the right.
            LinearGradientBrush gradientBrush = new LinearGradientBrush() {
                StartPoint = new Point(0, 0), // Gradientenanfangspunkt (oben links)      
                EndPoint = new Point(1, 0), // Gradientendpunkt (oben rechts) 
                GradientStops = {
                    new GradientStop(background, 0.0),
                    new GradientStop(gradientEnd, 0.65),
                    new GradientStop(gradientNormal, 1)
                }
            };
            return gradientBrush;
        }
    }
}
