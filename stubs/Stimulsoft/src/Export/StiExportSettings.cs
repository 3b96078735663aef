// Stand-in for Stimulsoft.Report.Export: the settings the PDF and Excel exports take.
namespace Stimulsoft.Report.Export
{
    public abstract class StiExportSettings
    {
    }

    public enum StiPdfComplianceMode
    {
        None,
        A3,
        PdfA3 = A3
    }

    public class StiPdfExportSettings : StiExportSettings
    {
        /// <summary>Taken, but the file stays a plain PDF: PDF/A needs embedded fonts, which the standard-14 fonts here are not.</summary>
        public StiPdfComplianceMode PdfComplianceMode { get; set; }
    }

    public class StiExcelExportSettings : StiExportSettings
    {
        /// <summary>When set, the page header is written only for the first page and the page footer only for the last.</summary>
        public bool UseOnePageHeaderAndFooter { get; set; }
    }
}
