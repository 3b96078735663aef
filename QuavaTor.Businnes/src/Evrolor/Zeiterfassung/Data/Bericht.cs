using Stimulsoft.Report;

namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// A report in the making: the report services load a template into Report (or build its
    /// pages in code), register their data with it and hand Report back under the key "report".
    /// </summary>
    public class Bericht
    {
        public Bericht()
        {
            Report = new StiReport();
        }

        public StiReport Report { get; set; }
    }
}
