namespace Evrolor.Zeiterfassung.Data.Einstellungen
{
    /// <summary>
    /// The settings of a department: the net-time window per weekday (hours of the day) and the
    /// texts of the booking corrections it causes.
    /// </summary>
    public class AbteilungEinstellungen : GemeinsamenEinstellungen
    {
        public double? NettoZeitVon_MO { get; set; }
        public double? NettoZeitBis_MO { get; set; }
        public double? NettoZeitVon_DI { get; set; }
        public double? NettoZeitBis_DI { get; set; }
        public double? NettoZeitVon_MI { get; set; }
        public double? NettoZeitBis_MI { get; set; }
        public double? NettoZeitVon_DO { get; set; }
        public double? NettoZeitBis_DO { get; set; }
        public double? NettoZeitVon_FR { get; set; }
        public double? NettoZeitBis_FR { get; set; }
        public double? NettoZeitVon_SA { get; set; }
        public double? NettoZeitBis_SA { get; set; }
        public double? NettoZeitVon_SO { get; set; }
        public double? NettoZeitBis_SO { get; set; }

        public string AnfangsZeitText { get; set; }

        public string EndeZeitText { get; set; }

        public AbteilungEinstellungen()
        {
        }

        public AbteilungEinstellungen(GemeinsamenEinstellungen gemeinsame) : base(gemeinsame)
        {
        }
    }
}
