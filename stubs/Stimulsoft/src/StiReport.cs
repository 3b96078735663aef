// Stand-in for Stimulsoft.Report.StiReport: holds pages and registered data, renders them into pages of placed items and exports those to PDF (PdfPig) or Excel (ClosedXML).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;
using Stimulsoft.Report.Engine;
using Stimulsoft.Report.Export;

namespace Stimulsoft.Report
{
    public enum StiExportFormat
    {
        Pdf,
        Excel
    }

    public class StiReport
    {
        private List<RenderedPage> renderedPages;

        public StiReport()
        {
            Pages = new StiPagesCollection { new StiPage() };
            Dictionary = new StiDictionary();
        }

        public StiPagesCollection Pages { get; private set; }

        public StiDictionary Dictionary { get; }

        internal bool IsCompiled { get; private set; }

        /// <summary>Replaces the pages and data sources with those of a template file (.mrt XML).</summary>
        public void Load(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("Report template not found.", path);
            Pages = StiTemplateLoader.Load(path, Dictionary);
            IsCompiled = false;
            renderedPages = null;
        }

        /// <summary>Registers data (a DataSet or DataTable) under a name the report's expressions can use.</summary>
        public void RegData(string name, object data)
        {
            Dictionary.Register(name, data);
        }

        /// <summary>Parses the text of every component into literal parts and {expressions}.</summary>
        public void Compile()
        {
            foreach (var page in Pages)
                StiExpressionParser.CompileAll(page);
            IsCompiled = true;
        }

        /// <summary>Lays the pages out with the registered data into rendered pages.</summary>
        public void Render()
        {
            if (!IsCompiled)
                Compile();
            renderedPages = new StiRenderer(this).Render();
        }

        /// <summary>Writes the rendered pages; a report that was not rendered has no pages to write.</summary>
        public void ExportDocument(StiExportFormat format, Stream stream, StiExportSettings settings)
        {
            var pages = renderedPages ?? new List<RenderedPage>();
            switch (format)
            {
                case StiExportFormat.Pdf:
                    StiPdfWriter.Write(pages, stream, settings as StiPdfExportSettings ?? new StiPdfExportSettings());
                    break;
                case StiExportFormat.Excel:
                    StiExcelWriter.Write(pages, stream, settings as StiExcelExportSettings ?? new StiExcelExportSettings());
                    break;
                default:
                    throw new NotSupportedException("Export format " + format + " is not supported.");
            }
        }

        public void ExportDocument(StiExportFormat format, string fileName, StiExportSettings settings)
        {
            using (var file = File.Create(fileName))
            {
                ExportDocument(format, file, settings);
            }
        }

        /// <summary>Shows the rendered report: writes it as PDF to a temporary file and opens that with the desktop's viewer.</summary>
        public void Show()
        {
            if (renderedPages == null)
                Render();
            string file = Path.Combine(Path.GetTempPath(), "report_" + Guid.NewGuid().ToString("N") + ".pdf");
            ExportDocument(StiExportFormat.Pdf, file, new StiPdfExportSettings());
            Process.Start(new ProcessStartInfo(file) { UseShellExecute = true });
        }

        /// <summary>There is no designer here: the report is shown as it renders.</summary>
        public void Design()
        {
            Show();
        }
    }
}
