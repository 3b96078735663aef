// Stand-in for the Stimulsoft Excel export: maps the rendered pages onto one worksheet with ClosedXML (a grid from the items' edges, values, fills, borders, fonts, merged cells).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Stimulsoft.Base.Drawing;
using Stimulsoft.Report.Export;

namespace Stimulsoft.Report.Engine
{
    internal static class StiExcelWriter
    {
        private const double WidthUnitsPerCm = 5.0;
        private const double PointsPerCm = 72.0 / 2.54;

        public static void Write(List<RenderedPage> pages, Stream stream, StiExcelExportSettings settings)
        {
            // The pages are stacked one below the other.
            var placed = new List<Tuple<RenderedItem, double>>();
            double offset = 0;
            for (int i = 0; i < pages.Count; i++)
            {
                foreach (var item in pages[i].Items)
                {
                    if (item.IsLine || item.Width <= 0 || item.Height <= 0)
                        continue;
                    if (settings.UseOnePageHeaderAndFooter
                        && ((item.Kind == BandKind.PageHeader && i > 0) || (item.Kind == BandKind.PageFooter && i < pages.Count - 1)))
                        continue;
                    placed.Add(Tuple.Create(item, offset));
                }
                offset += pages[i].PaperHeight;
            }

            var xs = Edges(placed.SelectMany(p => new[] { p.Item1.X, p.Item1.X + p.Item1.Width }));
            var ys = Edges(placed.SelectMany(p => new[] { p.Item1.Y + p.Item2, p.Item1.Y + p.Item2 + p.Item1.Height }));

            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.Worksheets.Add("Page 1");
                for (int c = 1; c < xs.Count; c++)
                    sheet.Column(c).Width = (xs[c] - xs[c - 1]) * WidthUnitsPerCm;
                for (int r = 1; r < ys.Count; r++)
                    sheet.Row(r).Height = (ys[r] - ys[r - 1]) * PointsPerCm;

                var merged = new HashSet<long>();
                foreach (var entry in placed)
                {
                    var item = entry.Item1;
                    int c1 = Index(xs, item.X) + 1, c2 = Index(xs, item.X + item.Width);
                    int r1 = Index(ys, item.Y + entry.Item2) + 1, r2 = Index(ys, item.Y + entry.Item2 + item.Height);
                    if (c2 < c1 || r2 < r1)
                        continue;
                    var range = sheet.Range(r1, c1, r2, c2);

                    if (item.Fill.A > 0)
                    {
                        range.Style.Fill.BackgroundColor = XLColor.FromColor(item.Fill);
                        if (item.Hatched)
                        {
                            range.Style.Fill.PatternType = XLFillPatternValues.LightUp;
                            range.Style.Fill.PatternColor = XLColor.FromColor(item.HatchColor);
                        }
                    }
                    SetBorder(range, item.Border);

                    if (string.IsNullOrEmpty(item.Text))
                        continue;
                    var cell = sheet.Cell(r1, c1);
                    string existing = cell.GetString();
                    cell.SetValue(existing.Length > 0 ? existing + Environment.NewLine + item.Text : item.Text);
                    cell.DataType = XLDataType.Text;
                    cell.Style.Font.FontName = item.FontName;
                    cell.Style.Font.FontSize = item.FontSize;
                    cell.Style.Font.Bold = item.Bold;
                    cell.Style.Font.Italic = item.Italic;
                    cell.Style.Font.FontColor = XLColor.FromColor(item.TextColor);
                    cell.Style.Alignment.WrapText = item.WordWrap;
                    cell.Style.Alignment.Horizontal = item.HorAlignment == StiTextHorAlignment.Center ? XLAlignmentHorizontalValues.Center
                        : item.HorAlignment == StiTextHorAlignment.Right ? XLAlignmentHorizontalValues.Right : XLAlignmentHorizontalValues.Left;
                    cell.Style.Alignment.Vertical = item.VertAlignment == StiVertAlignment.Center ? XLAlignmentVerticalValues.Center
                        : item.VertAlignment == StiVertAlignment.Bottom ? XLAlignmentVerticalValues.Bottom : XLAlignmentVerticalValues.Top;

                    // Merge the item's cells unless one of them is merged already.
                    if (r2 > r1 || c2 > c1)
                    {
                        var keys = new List<long>();
                        for (int r = r1; r <= r2; r++)
                            for (int c = c1; c <= c2; c++)
                                keys.Add((long)r << 20 | (uint)c);
                        if (!keys.Any(merged.Contains))
                        {
                            range.Merge();
                            foreach (var key in keys)
                                merged.Add(key);
                        }
                    }
                }
                workbook.SaveAs(stream);
            }
        }

        private static void SetBorder(IXLRange range, StiBorder border)
        {
            if (border == null || border.Side == StiBorderSides.None)
                return;
            var color = XLColor.FromColor(border.Color);
            if ((border.Side & StiBorderSides.Top) != 0)
            {
                range.Style.Border.TopBorder = XLBorderStyleValues.Thin;
                range.Style.Border.TopBorderColor = color;
            }
            if ((border.Side & StiBorderSides.Bottom) != 0)
            {
                range.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
                range.Style.Border.BottomBorderColor = color;
            }
            if ((border.Side & StiBorderSides.Left) != 0)
            {
                range.Style.Border.LeftBorder = XLBorderStyleValues.Thin;
                range.Style.Border.LeftBorderColor = color;
            }
            if ((border.Side & StiBorderSides.Right) != 0)
            {
                range.Style.Border.RightBorder = XLBorderStyleValues.Thin;
                range.Style.Border.RightBorderColor = color;
            }
        }

        /// <summary>Sorted distinct positions, rounded to 0.01 cm.</summary>
        private static List<double> Edges(IEnumerable<double> values)
        {
            return values.Select(v => Math.Round(v, 2)).Distinct().OrderBy(v => v).ToList();
        }

        private static int Index(List<double> edges, double value)
        {
            return edges.BinarySearch(Math.Round(value, 2));
        }
    }
}
