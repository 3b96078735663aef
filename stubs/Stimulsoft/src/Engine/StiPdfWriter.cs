// Stand-in for the Stimulsoft PDF export: draws the rendered pages with PdfPig (standard-14 fonts, fills, borders, lines, aligned and wrapped text).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Stimulsoft.Base.Drawing;
using Stimulsoft.Report.Export;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts;
using UglyToad.PdfPig.Fonts.AdobeFontMetrics;
using UglyToad.PdfPig.Fonts.Encodings;
using UglyToad.PdfPig.Graphics.Operations.TextObjects;
using UglyToad.PdfPig.Graphics.Operations.TextPositioning;
using UglyToad.PdfPig.Graphics.Operations.TextShowing;
using UglyToad.PdfPig.Graphics.Operations.TextState;
using UglyToad.PdfPig.Tokens;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace Stimulsoft.Report.Engine
{
    internal static class StiPdfWriter
    {
        private const double PointsPerCm = 72.0 / 2.54;
        private const double Padding = 0.05 * PointsPerCm;

        /// <summary>
        /// A standard-14 font. PdfPig writes these fonts with StandardEncoding, which has no
        /// umlauts; so the text is written here as WinAnsi codes with the font's AFM widths, and
        /// the finished file names WinAnsiEncoding for the fonts (see Write).
        /// </summary>
        private class PdfFont
        {
            public PdfDocumentBuilder.AddedFont Added;
            public AdobeFontMetrics Metrics;

            public bool TryGetCode(char c, out byte code, out double width)
            {
                code = 0;
                width = 0;
                string name = GlyphList.AdobeGlyphList.UnicodeCodePointToName(c);
                if (name == null || !WinAnsiEncoding.Instance.NameToCodeMap.TryGetValue(name, out int value) || value > 255
                    || !Metrics.CharacterMetrics.TryGetValue(name, out var metric))
                    return false;
                code = (byte)value;
                width = metric.Width.X / 1000.0;
                return true;
            }
        }

        private class Fonts
        {
            public PdfFont Regular, Bold, Italic, BoldItalic;
        }

        public static void Write(List<RenderedPage> pages, Stream stream, StiPdfExportSettings settings)
        {
            using (var builder = new PdfDocumentBuilder())
            {
                // PDF/A (PdfComplianceMode) needs embedded fonts; the standard-14 fonts used here
                // can't be embedded, so the file is a plain PDF whatever the mode.
                var families = new Dictionary<string, Fonts>();

                foreach (var page in pages)
                {
                    double height = page.PaperHeight * PointsPerCm;
                    var pageBuilder = builder.AddPage(page.PaperWidth * PointsPerCm, height);
                    foreach (var item in page.Items)
                    {
                        if (item.IsLine)
                            DrawLine(pageBuilder, item, height);
                        else
                            DrawText(builder, pageBuilder, families, item, height);
                    }
                }
                byte[] bytes = UseWinAnsi(builder.Build());
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Names WinAnsiEncoding instead of StandardEncoding in the font dictionaries. Both names
        /// are padded to the same length, so the cross-reference offsets stay right.
        /// </summary>
        private static byte[] UseWinAnsi(byte[] pdf)
        {
            byte[] from = System.Text.Encoding.ASCII.GetBytes("/Encoding /StandardEncoding");
            byte[] to = System.Text.Encoding.ASCII.GetBytes("/Encoding /WinAnsiEncoding ");
            for (int i = 0; i <= pdf.Length - from.Length; i++)
            {
                int j = 0;
                while (j < from.Length && pdf[i + j] == from[j])
                    j++;
                if (j == from.Length)
                {
                    Array.Copy(to, 0, pdf, i, to.Length);
                    i += from.Length - 1;
                }
            }
            return pdf;
        }

        private static void DrawLine(PdfPageBuilder page, RenderedItem item, double pageHeight)
        {
            double y = pageHeight - item.Y * PointsPerCm;
            page.SetStrokeColor(item.LineColor.R, item.LineColor.G, item.LineColor.B);
            page.DrawLine(new PdfPoint(item.X * PointsPerCm, y), new PdfPoint((item.X + item.Width) * PointsPerCm, y), Math.Max(item.LineWidth, 0.1));
            page.ResetColor();
        }

        private static void DrawText(PdfDocumentBuilder builder, PdfPageBuilder page, Dictionary<string, Fonts> families, RenderedItem item, double pageHeight)
        {
            double left = item.X * PointsPerCm;
            double top = pageHeight - item.Y * PointsPerCm;
            double width = item.Width * PointsPerCm;
            double height = item.Height * PointsPerCm;

            if (item.Fill.A > 0)
            {
                page.SetTextAndFillColor(item.Fill.R, item.Fill.G, item.Fill.B);
                page.SetStrokeColor(item.Fill.R, item.Fill.G, item.Fill.B);
                page.DrawRectangle(new PdfPoint(left, top - height), width, height, 0.1, true);
                page.ResetColor();
            }
            if (item.Hatched && height > 0 && width > 0)
            {
                // Strokes rising at 45 degrees every 4 points (y = x + c in the box), cut at its edges.
                page.SetStrokeColor(item.HatchColor.R, item.HatchColor.G, item.HatchColor.B);
                double bottomEdge = top - height;
                // The brush's HatchStyle is ignored here, so every hatch becomes these diagonal
                // strokes, whereas Stimulsoft draws the hatch style that was chosen.
                for (double c = -width; c < height; c += 4)
                {
                    double x1 = Math.Max(0, -c), x2 = Math.Min(width, height - c);
                    if (x1 < x2)
                        page.DrawLine(new PdfPoint(left + x1, bottomEdge + x1 + c), new PdfPoint(left + x2, bottomEdge + x2 + c), 0.5);
                }
                page.ResetColor();
            }
            DrawBorder(page, item, left, top, width, height);

            if (string.IsNullOrEmpty(item.Text))
                return;
            var font = FontFor(builder, families, item);
            double size = item.FontSize > 0 ? item.FontSize : 8;
            double lineHeight = size * 1.15;
            double available = Math.Max(width - 2 * Padding, 1);

            var lines = new List<string>();
            foreach (var paragraph in item.Text.Replace("\r\n", "\n").Split('\n'))
            {
                string text = paragraph.Replace('\t', ' ');
                if (item.WordWrap)
                    lines.AddRange(Wrap(text, size, font, available));
                else
                    lines.Add(text);
            }

            double block = lines.Count * lineHeight;
            double firstBaseline;
            switch (item.VertAlignment)
            {
                case StiVertAlignment.Center:
                    firstBaseline = top - (height - block) / 2 - size;
                    break;
                case StiVertAlignment.Bottom:
                    firstBaseline = top - height + Padding + (lines.Count - 1) * lineHeight + (lineHeight - size);
                    break;
                default:
                    firstBaseline = top - Padding - size;
                    break;
            }

            string resourceName = null;
            page.SetTextAndFillColor(item.TextColor.R, item.TextColor.G, item.TextColor.B);
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i];
                if (line.Length == 0)
                    continue;
                double lineWidth = Measure(line, size, font);
                double x;
                switch (item.HorAlignment)
                {
                    case StiTextHorAlignment.Center:
                        x = left + (width - lineWidth) / 2;
                        break;
                    case StiTextHorAlignment.Right:
                        x = left + width - Padding - lineWidth;
                        break;
                    default:
                        x = left + Padding;
                        break;
                }
                double y = firstBaseline - i * lineHeight;
                if (resourceName == null)
                {
                    // PdfPig's own text call puts the font into the page resources and tells its name.
                    var letters = page.AddText(" ", size, new PdfPoint(x, y), font.Added);
                    resourceName = letters[0].FontName;
                }
                var ops = page.CurrentStream.Operations;
                ops.Add(BeginText.Value);
                ops.Add(new SetFontAndSize(NameToken.Create(resourceName), size));
                ops.Add(new MoveToNextLineWithOffset(x, y));
                ops.Add(new ShowText(Encode(line, font)));
                ops.Add(EndText.Value);
            }
            page.ResetColor();
        }

        private static void DrawBorder(PdfPageBuilder page, RenderedItem item, double left, double top, double width, double height)
        {
            var border = item.Border;
            if (border == null || border.Side == StiBorderSides.None)
                return;
            double lineWidth = Math.Max(border.Size, 0.1) * 0.5;
            page.SetStrokeColor(border.Color.R, border.Color.G, border.Color.B);
            double bottom = top - height, right = left + width;
            if ((border.Side & StiBorderSides.Top) != 0)
                page.DrawLine(new PdfPoint(left, top), new PdfPoint(right, top), lineWidth);
            if ((border.Side & StiBorderSides.Bottom) != 0)
                page.DrawLine(new PdfPoint(left, bottom), new PdfPoint(right, bottom), lineWidth);
            if ((border.Side & StiBorderSides.Left) != 0)
                page.DrawLine(new PdfPoint(left, top), new PdfPoint(left, bottom), lineWidth);
            if ((border.Side & StiBorderSides.Right) != 0)
                page.DrawLine(new PdfPoint(right, top), new PdfPoint(right, bottom), lineWidth);
            page.ResetColor();
        }

        /// <summary>Greedy word wrap; a word longer than the line is cut by characters.</summary>
        private static IEnumerable<string> Wrap(string text, double size, PdfFont font, double available)
        {
            var lines = new List<string>();
            string line = "";
            foreach (var word in text.Split(' '))
            {
                string candidate = line.Length == 0 ? word : line + " " + word;
                if (Measure(candidate, size, font) <= available)
                {
                    line = candidate;
                    continue;
                }
                if (line.Length > 0)
                    lines.Add(line);
                line = word;
                while (line.Length > 1 && Measure(line, size, font) > available)
                {
                    int cut = line.Length - 1;
                    while (cut > 1 && Measure(line.Substring(0, cut), size, font) > available)
                        cut--;
                    lines.Add(line.Substring(0, cut));
                    line = line.Substring(cut);
                }
            }
            lines.Add(line);
            return lines;
        }

        private static double Measure(string text, double size, PdfFont font)
        {
            double width = 0;
            foreach (char c in text)
            {
                if (!font.TryGetCode(c, out _, out double w))
                    font.TryGetCode('?', out _, out w);
                width += w * size;
            }
            return width;
        }

        /// <summary>WinAnsi codes of the text; a character the font lacks prints as '?'.</summary>
        private static byte[] Encode(string text, PdfFont font)
        {
            var bytes = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                if (!font.TryGetCode(text[i], out bytes[i], out _))
                    bytes[i] = (byte)'?';
            }
            return bytes;
        }

        private static PdfFont Add(PdfDocumentBuilder builder, Standard14Font font)
        {
            return new PdfFont { Added = builder.AddStandard14Font(font), Metrics = Standard14.GetAdobeFontMetrics(font) };
        }

        private static PdfFont FontFor(PdfDocumentBuilder builder, Dictionary<string, Fonts> families, RenderedItem item)
        {
            string name = item.FontName ?? "";
            // Every font name maps onto the Courier, Times or Helvetica standard-14 family here,
            // so Arial and other faces print as Helvetica and characters outside WinAnsi print as
            // '?', whereas Stimulsoft's own PDF export uses the report's actual fonts.
            string family = name.IndexOf("Courier", StringComparison.OrdinalIgnoreCase) >= 0 ? "Courier"
                : name.IndexOf("Times", StringComparison.OrdinalIgnoreCase) >= 0 ? "Times" : "Helvetica";
            if (!families.TryGetValue(family, out Fonts fonts))
            {
                fonts = new Fonts();
                switch (family)
                {
                    case "Courier":
                        fonts.Regular = Add(builder, Standard14Font.Courier);
                        fonts.Bold = Add(builder, Standard14Font.CourierBold);
                        fonts.Italic = Add(builder, Standard14Font.CourierOblique);
                        fonts.BoldItalic = Add(builder, Standard14Font.CourierBoldOblique);
                        break;
                    case "Times":
                        fonts.Regular = Add(builder, Standard14Font.TimesRoman);
                        fonts.Bold = Add(builder, Standard14Font.TimesBold);
                        fonts.Italic = Add(builder, Standard14Font.TimesItalic);
                        fonts.BoldItalic = Add(builder, Standard14Font.TimesBoldItalic);
                        break;
                    default:
                        fonts.Regular = Add(builder, Standard14Font.Helvetica);
                        fonts.Bold = Add(builder, Standard14Font.HelveticaBold);
                        fonts.Italic = Add(builder, Standard14Font.HelveticaOblique);
                        fonts.BoldItalic = Add(builder, Standard14Font.HelveticaBoldOblique);
                        break;
                }
                families[family] = fonts;
            }
            if (item.Bold && item.Italic)
                return fonts.BoldItalic;
            if (item.Bold)
                return fonts.Bold;
            return item.Italic ? fonts.Italic : fonts.Regular;
        }
    }
}
