// Stand-in for the Stimulsoft render engine: lays the bands of each page out into paper pages (page header and footer on every page, report title on the first, data bands once per row, new pages where the space ends).
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using Stimulsoft.Base.Drawing;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Components.Table;
using Stimulsoft.Report.Dictionary;

namespace Stimulsoft.Report.Engine
{
    internal enum BandKind
    {
        Body,
        PageHeader,
        PageFooter
    }

    /// <summary>One placed element of a rendered page; positions in centimetres from the paper's top left corner.</summary>
    internal class RenderedItem
    {
        public double X, Y, Width, Height;
        public string Text;
        public string FontName = "Arial";
        public double FontSize = 8;
        public bool Bold, Italic;
        public Color TextColor = Color.Black;
        public Color Fill = Color.Transparent;
        public bool Hatched;
        public Color HatchColor;
        public StiBorder Border;
        public StiTextHorAlignment HorAlignment;
        public StiVertAlignment VertAlignment;
        public bool WordWrap;
        public bool IsLine;
        public Color LineColor;
        public double LineWidth;
        public BandKind Kind;
    }

    internal class RenderedPage
    {
        public double PaperWidth, PaperHeight;
        public List<RenderedItem> Items = new List<RenderedItem>();
    }

    internal class StiRenderContext
    {
        private readonly Dictionary<DataTable, DataRow> currentRows = new Dictionary<DataTable, DataRow>();

        public StiRenderContext(StiDictionary dictionary)
        {
            Dictionary = dictionary;
        }

        public StiDictionary Dictionary { get; }

        public void SetRow(DataTable table, DataRow row)
        {
            if (row == null)
                currentRows.Remove(table);
            else
                currentRows[table] = row;
        }

        public DataRow CurrentRowOf(DataTable table)
        {
            if (currentRows.TryGetValue(table, out DataRow row))
                return row;
            return table.Rows.Count > 0 ? table.Rows[0] : null;
        }
    }

    internal class StiRenderer
    {
        private readonly StiReport report;
        private readonly StiRenderContext context;
        private readonly List<RenderedPage> pages = new List<RenderedPage>();

        private StiPage page;
        private RenderedPage current;
        private double cursor;       // next free position on the current page
        private double contentTop;   // first position below the page headers
        private double contentBottom; // first position of the page footers
        private bool currentIsEmpty;
        private bool breakBeforeNext;

        public StiRenderer(StiReport report)
        {
            this.report = report;
            context = new StiRenderContext(report.Dictionary);
        }

        public List<RenderedPage> Render()
        {
            foreach (var reportPage in report.Pages)
                RenderPage(reportPage);

            int total = pages.Count;
            for (int i = 0; i < total; i++)
            {
                foreach (var item in pages[i].Items)
                {
                    if (item.Text != null)
                        item.Text = item.Text.Replace(StiExpressionParser.PageNumber, (i + 1).ToString())
                            .Replace(StiExpressionParser.TotalPageCount, total.ToString());
                }
            }
            return pages;
        }

        private void RenderPage(StiPage reportPage)
        {
            page = reportPage;
            NewPage();
            foreach (var title in page.Components.OfType<StiReportTitleBand>())
                PlaceBand(title, BandKind.Body);

            foreach (var component in page.Components)
            {
                if (component is StiPageHeaderBand || component is StiPageFooterBand || component is StiReportTitleBand)
                    continue;
                if (component is StiTable table)
                    PlaceTable(table);
                else if (component is StiDataBand dataBand)
                    PlaceDataBand(dataBand);
                else if (component is StiBand band)
                    PlaceBand(band, BandKind.Body);
                else
                    PlaceComponent(component, StiPage.Margin, contentTop, BandKind.Body);
            }
            FinishPage();
        }

        private void NewPage()
        {
            if (current != null)
                FinishPage();
            current = new RenderedPage { PaperWidth = page.PaperWidth, PaperHeight = page.PaperHeight };
            pages.Add(current);

            cursor = StiPage.Margin;
            foreach (var header in page.Components.OfType<StiPageHeaderBand>())
            {
                double height = BandHeight(header);
                PlaceChildren(header, StiPage.Margin, cursor, BandKind.PageHeader);
                cursor += height;
            }
            contentTop = cursor;
            double footerHeight = page.Components.OfType<StiPageFooterBand>().Sum(f => BandHeight(f));
            contentBottom = StiPage.Margin + page.PrintableHeight - footerHeight;
            currentIsEmpty = true;
            breakBeforeNext = false;
        }

        private void FinishPage()
        {
            double y = contentBottom;
            foreach (var footer in page.Components.OfType<StiPageFooterBand>())
            {
                PlaceChildren(footer, StiPage.Margin, y, BandKind.PageFooter);
                y += BandHeight(footer);
            }
            current = null;
        }

        private void EnsurePage()
        {
            if (current == null || breakBeforeNext)
                NewPage();
        }

        private void PlaceDataBand(StiDataBand band)
        {
            DataTable source = string.IsNullOrEmpty(band.DataSourceName) ? null : context.Dictionary.GetSource(band.DataSourceName);
            if (source == null)
            {
                PlaceBandWithBreaks(band);
                return;
            }
            foreach (DataRow row in source.Rows)
            {
                context.SetRow(source, row);
                PlaceBandWithBreaks(band);
            }
            context.SetRow(source, null);
        }

        private void PlaceBandWithBreaks(StiDataBand band)
        {
            EnsurePage();
            if (band.NewPageBefore && !currentIsEmpty)
                NewPage();
            PlaceBand(band, BandKind.Body);
            if (band.NewPageAfter)
                breakBeforeNext = true;
        }

        /// <summary>
        /// Places a band at the cursor. A band that does not fit starts a new page; one taller than
        /// a whole page is split between its components onto as many pages as it needs.
        /// </summary>
        private void PlaceBand(StiBand band, BandKind kind)
        {
            EnsurePage();
            double height = BandHeight(band);
            if (cursor + height > contentBottom && !currentIsEmpty)
                NewPage();

            if (cursor + height <= contentBottom)
            {
                PlaceChildren(band, StiPage.Margin + band.Left, cursor, kind);
                cursor += height;
            }
            else
            {
                double offset = 0;
                foreach (var child in band.Components.OrderBy(c => c.Top).ToList())
                {
                    if (cursor + child.Top - offset + child.Height > contentBottom && child.Top > offset && !currentIsEmpty)
                    {
                        NewPage();
                        offset = child.Top;
                    }
                    PlaceComponent(child, StiPage.Margin + band.Left, cursor - offset, kind);
                    currentIsEmpty = false;
                }
                cursor += height - offset;
            }
            if (band.Components.Count > 0 || height > 0)
                currentIsEmpty = false;
        }

        /// <summary>Stacks the table's rows; each row is as high as its highest cell.</summary>
        private void PlaceTable(StiTable table)
        {
            EnsurePage();
            if (table.NewPageBefore && !currentIsEmpty)
                NewPage();
            foreach (var row in table.Components.GroupBy(c => c is StiTableCell cell ? cell.Row : 0).OrderBy(g => g.Key))
            {
                double height = row.Max(c => c.Height);
                if (cursor + height > contentBottom && !currentIsEmpty)
                    NewPage();
                foreach (var cell in row)
                    PlaceItem(cell, StiPage.Margin + table.Left + cell.Left, cursor, cell.Width, height, BandKind.Body);
                cursor += height;
                currentIsEmpty = false;
            }
            if (table.NewPageAfter)
                breakBeforeNext = true;
        }

        /// <summary>
        /// Height comes only from the designed sizes in the template, and text is never measured,
        /// so a text marked CanGrow keeps its designed height here, unlike Stimulsoft, where such a
        /// component grows to fit its content and pushes its band taller.
        /// </summary>
        private static double BandHeight(StiBand band)
        {
            double height = band.Height;
            foreach (var child in band.Components)
                height = Math.Max(height, child.Top + child.Height);
            return height;
        }

        private void PlaceChildren(StiContainer container, double x, double y, BandKind kind)
        {
            foreach (var child in container.Components)
                PlaceComponent(child, x, y, kind);
        }

        private void PlaceComponent(StiComponent component, double x, double y, BandKind kind)
        {
            if (component is StiContainer container && !(component is StiText))
            {
                PlaceChildren(container, x + component.Left, y + component.Top, kind);
                return;
            }
            PlaceItem(component, x + component.Left, y + component.Top, component.Width, component.Height, kind);
        }

        private void PlaceItem(StiComponent component, double x, double y, double width, double height, BandKind kind)
        {
            if (component is StiHorizontalLinePrimitive line)
            {
                current.Items.Add(new RenderedItem
                {
                    X = x, Y = y, Width = width, Height = 0,
                    IsLine = true, LineColor = line.Color, LineWidth = line.Size, Kind = kind
                });
                return;
            }
            if (!(component is StiText text))
                return;

            var item = new RenderedItem
            {
                X = x, Y = y, Width = width, Height = height,
                Text = StiExpressionParser.Resolve(StiExpressionParser.Compile(text), context),
                TextColor = text.TextBrush?.FillColor ?? Color.Black,
                Fill = text.Brush?.FillColor ?? Color.Transparent,
                Border = text.Border,
                HorAlignment = text.HorAlignment,
                VertAlignment = text.VertAlignment,
                WordWrap = text.WordWrap,
                Kind = kind
            };
            if (text.Brush is StiHatchBrush hatch)
            {
                item.Hatched = true;
                item.HatchColor = hatch.ForeColor;
            }
            if (text.HasFont)
            {
                item.FontName = text.Font.Name;
                item.FontSize = text.Font.SizeInPoints;
                item.Bold = text.Font.Bold;
                item.Italic = text.Font.Italic;
            }
            current.Items.Add(item);
        }
    }
}
