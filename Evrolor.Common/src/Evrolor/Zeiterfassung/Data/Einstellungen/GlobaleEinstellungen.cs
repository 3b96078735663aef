namespace Evrolor.Zeiterfassung.Data.Einstellungen
{
    /// <summary>
    /// The settings of the global level.
    /// </summary>
    public class GlobaleEinstellungen : GemeinsamenEinstellungen
    {
        public bool AktTagImSaldoBeruecksichtigen { get; set; }

        public bool GleichTageImSaldoBeruecksichtigen { get; set; }

        public double? MaximallohnGeringfBeschaeftigung { get; set; }

        public double? Mindestlohn { get; set; }

        public bool? IstNettoZeitGlobalAktiviert { get; set; }

        public double? MaxArtbeitZeit { get; set; }

        public bool ZuschlagIsAktiv { get; set; }

        public bool ZuschlagAutoUmwandlung { get; set; }

        public bool ZuschlagMitRuestzeit { get; set; }

        public bool ZuschlagMitVormonatssaldo { get; set; }

        public bool DoubleHolidaySurchargeOnWeekend { get; set; }

        /// <summary>
        /// When saved, the global MinusstundenVerrechnen is copied to every department.
        /// </summary>
        public bool MinusstundenVerrechnenAlleAbteilungen { get; set; }

        /// <summary>
        /// When saved, the global MinusstundenVerrechnen is copied to every active employee.
        /// </summary>
        public bool MinusstundenVerrechnenAlleMitarbeiter { get; set; }

        public GlobaleEinstellungen()
        {
        }

        public GlobaleEinstellungen(GemeinsamenEinstellungen gemeinsame) : base(gemeinsame)
        {
        }
    }
}
