/*
 * Holds only string constants, with no state and no methods, so the code that fills the report and
 * the code that reads it share one spelling for each key instead of repeating literals.
 */
namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// Keys of the monthly report: of its values (the result map of the month evaluation) and of
    /// its translated texts (the report's I18N map). Each key is its own name.
    /// </summary>
    public static class MonatsberichtConst
    {
        /// <summary>
        /// Being const, each string is copied into the using code when that code is compiled, so a
        /// changed value reaches other assemblies only after they are rebuilt.
        /// </summary>
        public const string ANZAHL_TAGE_MIT_PLICHTSTUNDEN = "ANZAHL_TAGE_MIT_PLICHTSTUNDEN";
        public const string AnzahlAutomatischeBuchungen = "AnzahlAutomatischeBuchungen";
        public const string AnzahlFeiertage = "AnzahlFeiertage";
        /// <summary>
        /// BIS and Bis, like VON and Von further down, differ only in case and are separate keys
        /// under the default case-sensitive string comparison; using one for the other reads a
        /// different entry.
        /// </summary>
        public const string BIS = "BIS";
        public const string Beschaeftigter = "Beschaeftigter";
        public const string Bis = "Bis";
        public const string DRUCKDATUM = "DRUCKDATUM";
        public const string ERSTELLER = "ERSTELLER";
        public const string Ergebnis = "Ergebnis";
        public const string GESAMT = "GESAMT";
        public const string Gearbeitet = "Gearbeitet";
        public const string IArbeitspauseGebucht = "IArbeitspauseGebucht";
        public const string IArbeitszeitErgebnis = "IArbeitszeitErgebnis";
        public const string IArbeitszeitGebucht = "IArbeitszeitGebucht";
        public const string IArbeitszeitGebuchtMinusErgebnis = "IArbeitszeitGebuchtMinusErgebnis";
        public const string KampfpausenIst = "KampfpausenIst";
        public const string KampfpausenSoll = "KampfpausenSoll";
        public const string MONAT = "MONAT";
        public const string MinusdifferenzAnrechnen = "MinusdifferenzAnrechnen";
        public const string Monatsbericht = "Monatsbericht";
        public const string SEITENZAHL = "SEITENZAHL";
        public const string SUMME_DURCHSCHNITTLICHE_ARBEITSZEIT = "SUMME_DURCHSCHNITTLICHE_ARBEITSZEIT";
        public const string SUMME_GELEISTETE_ARBEITSZEIT = "SUMME_GELEISTETE_ARBEITSZEIT";
        public const string SUMME_IST = "SUMME_IST";
        /// <summary>
        /// The keys run in ordinal order, upper case before lower case: SYSTEM comes before Saldo
        /// because 'Y' (89) sorts before 'a' (97), and VON before Von the same way.
        /// </summary>
        public const string SYSTEM = "SYSTEM";
        public const string Saldo = "Saldo";
        public const string Soll = "Soll";
        public const string TAGE = "TAGE";
        public const string TITLE = "TITLE";
        public const string Tag = "Tag";
        public const string TagDtoListe = "TagDtoListe";
        public const string UEBERSTUNDENABBAU = "UEBERSTUNDENABBAU";
        public const string UeUebertrag = "UeUebertrag";
        public const string UeberstundenAusbezahlt = "UeberstundenAusbezahlt";
        public const string UeberstundenAusgezahltGleitzeit = "UeberstundenAusgezahltGleitzeit";
        public const string UeberstundenGenommen = "UeberstundenGenommen";
        public const string UeberstundenGenommenGleitzeit = "UeberstundenGenommenGleitzeit";
        public const string UeberstundenKontoMax = "UeberstundenKontoMax";
        public const string UeberstundenMax = "UeberstundenMax";
        public const string UeberstundenVerfall = "UeberstundenVerfall";
        public const string VON = "VON";
        public const string Von = "Von";
    }
}
