// Stand-in for the Stimulsoft template reader: reads the pages, bands, texts and data sources of a .mrt report template (XML).
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Stimulsoft.Base.Drawing;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;

namespace Stimulsoft.Report.Engine
{
    /// <summary>
    /// Reads the XML form of a template: StiSerializer/Pages/*[@type='Page'] with PaperSize,
    /// Orientation and Components; components by their type attribute (Text, DataBand with
    /// DataSourceName, PageHeaderBand, PageFooterBand, ReportTitleBand, HeaderBand, FooterBand,
    /// HorizontalLinePrimitive) with ClientRectangle "left,top,width,height", Text, Font
    /// "Arial,8,Bold", Brush/TextBrush (colour name or [r:g:b]), Border "All;Black;1;Solid",
    /// HorAlignment, VertAlignment, WordWrap. Dictionary/DataSources/* give Name (or Alias) and
    /// NameInSource ("Data.Daten": table Daten of the data registered as "Data").
    /// </summary>
    internal static class StiTemplateLoader
    {
        public static StiPagesCollection Load(string path, StiDictionary dictionary)
        {
            XDocument document = XDocument.Load(path);
            XElement root = document.Root;

            dictionary.ClearTemplateSources();
            var sources = root.Element("Dictionary")?.Element("DataSources");
            if (sources != null)
            {
                foreach (var source in sources.Elements())
                {
                    string name = Value(source, "Name") ?? Value(source, "Alias") ?? source.Name.LocalName;
                    string nameInSource = Value(source, "NameInSource");
                    if (!string.IsNullOrEmpty(nameInSource))
                        dictionary.AddTemplateSource(name, nameInSource);
                }
            }

            var pages = new StiPagesCollection();
            var pagesElement = root.Element("Pages");
            if (pagesElement != null)
            {
                foreach (var pageElement in pagesElement.Elements().Where(e => (string)e.Attribute("type") == "Page"))
                {
                    var page = new StiPage { Name = Value(pageElement, "Name") ?? pageElement.Name.LocalName };
                    string paper = Value(pageElement, "PaperSize");
                    if (paper != null && Enum.TryParse(paper, true, out PaperKind kind))
                        page.PaperSize = kind;
                    string orientation = Value(pageElement, "Orientation");
                    if (orientation != null && Enum.TryParse(orientation, true, out StiPageOrientation o))
                        page.Orientation = o;
                    ReadComponents(pageElement, page);
                    pages.Add(page);
                }
            }
            if (pages.Count == 0)
                pages.Add(new StiPage());
            return pages;
        }

        private static void ReadComponents(XElement element, StiContainer container)
        {
            var components = element.Element("Components");
            if (components == null)
                return;
            foreach (var child in components.Elements())
            {
                StiComponent component = Create((string)child.Attribute("type"), child);
                if (component == null)
                    continue;
                component.Name = Value(child, "Name") ?? child.Name.LocalName;
                string rect = Value(child, "ClientRectangle");
                if (rect != null)
                    component.ClientRectangle = ParseRectangle(rect);
                if (component is StiContainer inner)
                    ReadComponents(child, inner);
                container.Components.Add(component);
            }
        }

        private static StiComponent Create(string type, XElement element)
        {
            switch (type)
            {
                case "Text":
                case "TableCell":
                    return ReadText(new StiText(), element);
                case "DataBand":
                    return new StiDataBand
                    {
                        DataSourceName = Value(element, "DataSourceName"),
                        NewPageBefore = Bool(element, "NewPageBefore"),
                        NewPageAfter = Bool(element, "NewPageAfter")
                    };
                case "PageHeaderBand":
                    return new StiPageHeaderBand();
                case "PageFooterBand":
                    return new StiPageFooterBand();
                case "ReportTitleBand":
                    return new StiReportTitleBand();
                // These four band types all become the same plain band, and none of their own
                // properties are read, so the renderer places each one once, in its position among
                // the page's components. In Stimulsoft each kind has its own place, such as a
                // report summary printed after the end of the report's data.
                case "HeaderBand":
                case "FooterBand":
                case "ReportSummaryBand":
                case "ColumnHeaderBand":
                    return new StiStaticBand();
                case "HorizontalLinePrimitive":
                    return new StiHorizontalLinePrimitive
                    {
                        Color = ParseColor(Value(element, "Color")) ?? Color.Black,
                        Size = (float)(ParseDouble(Value(element, "Size")) ?? 1)
                    };
                // Any other type attribute, for example Image, Panel, Shape or Table, gives null,
                // so ReadComponents skips that element and everything nested in it. Stimulsoft, by
                // contrast, loads each of these component types.
                default:
                    return null;
            }
        }

        private static StiText ReadText(StiText text, XElement element)
        {
            text.Text = Value(element, "Text") ?? "";
            string font = Value(element, "Font");
            if (font != null)
                text.Font = ParseFont(font);
            var brush = ParseColor(Value(element, "Brush"));
            if (brush.HasValue)
                text.Brush = new StiSolidBrush(brush.Value);
            var textBrush = ParseColor(Value(element, "TextBrush"));
            if (textBrush.HasValue)
                text.TextBrush = new StiSolidBrush(textBrush.Value);
            string border = Value(element, "Border");
            if (border != null)
                text.Border = ParseBorder(border);
            if (Enum.TryParse(Value(element, "HorAlignment") ?? "", true, out StiTextHorAlignment hor))
                text.HorAlignment = hor;
            if (Enum.TryParse(Value(element, "VertAlignment") ?? "", true, out StiVertAlignment vert))
                text.VertAlignment = vert;
            text.WordWrap = Bool(element, "WordWrap");
            return text;
        }

        private static string Value(XElement element, string name)
        {
            var child = element.Element(name);
            if (child != null)
                return child.Value;
            return (string)element.Attribute(name);
        }

        private static bool Bool(XElement element, string name)
        {
            return string.Equals(Value(element, name), "True", StringComparison.OrdinalIgnoreCase);
        }

        private static double? ParseDouble(string value)
        {
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double result))
                return result;
            return null;
        }

        private static RectangleD ParseRectangle(string value)
        {
            var parts = value.Split(',').Select(p => ParseDouble(p.Trim()) ?? 0).ToArray();
            return new RectangleD(parts.ElementAtOrDefault(0), parts.ElementAtOrDefault(1), parts.ElementAtOrDefault(2), parts.ElementAtOrDefault(3));
        }

        private static Font ParseFont(string value)
        {
            var parts = value.Split(',').Select(p => p.Trim()).ToArray();
            float size = (float)(ParseDouble(parts.ElementAtOrDefault(1)) ?? 8);
            var style = FontStyle.Regular;
            foreach (var part in parts.Skip(2))
            {
                foreach (var flag in part.Split('|'))
                {
                    if (Enum.TryParse(flag.Trim(), true, out FontStyle s))
                        style |= s;
                }
            }
            return new Font(parts[0], size, style);
        }

        /// <summary>"Transparent", "Red", "[255:0:0]" or "[128:255:0:0]".</summary>
        private static Color? ParseColor(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;
            value = value.Trim();
            if (value.StartsWith("[") && value.EndsWith("]"))
            {
                var parts = value.Trim('[', ']').Split(':').Select(p => int.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                return parts.Length == 4
                    ? Color.FromArgb(parts[0], parts[1], parts[2], parts[3])
                    : Color.FromArgb(parts[0], parts[1], parts[2]);
            }
            var named = Color.FromName(value);
            return named.IsKnownColor ? named : (Color?)null;
        }

        private static StiBorder ParseBorder(string value)
        {
            var parts = value.Split(';');
            var border = new StiBorder();
            var side = StiBorderSides.None;
            foreach (var flag in parts[0].Split(','))
            {
                if (Enum.TryParse(flag.Trim(), true, out StiBorderSides s))
                    side |= s;
            }
            border.Side = side;
            if (parts.Length > 1)
                border.Color = ParseColor(parts[1]) ?? Color.Black;
            if (parts.Length > 2)
                border.Size = ParseDouble(parts[2]) ?? 1;
            return border;
        }
    }
}
