/*
 * Gives each report option one fixed text key, so the code that fills a report's parameter map,
 * the code that reads it and a saved schedule all agree on the spelling.
 */
namespace EvroLor.Utils
{
    /// <summary>
    /// Keys of the report parameters (the StringHashMap a report is built from), as stored with
    /// a scheduled report.
    /// </summary>
    public static class BerichtParameter
    {
        /// <summary>
        /// The value, not the constant's name, is what gets stored; changing a value's spelling
        /// leaves entries saved under the old text unmatched.
        /// </summary>
        public const string Abteilungen = "Abteilungen";
        public const string AnAbwesenheiten = "AnAbwesenheiten";
        public const string ArbeitsTageColor = "ArbeitsTageColor";
        public const string BerichtTyp = "BerichtTyp";
        public const string Bis = "Bis";
        public const string CalendarEntryTypes = "CalendarEntryTypes";
        public const string CustomTitle = "CustomTitle";
        /// <summary>
        /// The one value that differs from its constant's name: DpKWBis stores "dpKWBis",
        /// lower-case like dpKWVon.
        /// </summary>
        public const string DpKWBis = "dpKWBis";
        public const string EintrageInfoAnzeigen = "EintrageInfoAnzeigen";
        public const string FreieTageColor = "FreieTageColor";
        public const string HideNegativeValues = "HideNegativeValues";
        /// <summary>
        /// IsAllStatusChecked and Status are separate entries; neither key is derived from the
        /// other here.
        /// </summary>
        public const string IsAllStatusChecked = "IsAllStatusChecked";
        public const string IsIndustriestunden = "IsIndustriestunden";
        public const string IstVerfallsDatum = "IstVerfallsDatum";
        public const string Jahr = "Jahr";
        /// <summary>
        /// Kept exactly as written, like every key here, because saved parameters carry this exact
        /// text.
        /// </summary>
        public const string KomplteteBericht = "KomplteteBericht";
        public const string LCID = "LCID";
        public const string MitGerburtsTag = "MitGerburtsTag";
        public const string Mitarbeiter = "Mitarbeiter";
        public const string MitarbeiterAusgeblendete = "MitarbeiterAusgeblendete";
        public const string MonatAnzahl = "MonatAnzahl";
        public const string PersonalNummerAnzeigen = "PersonalNummerAnzeigen";
        public const string PrioritaatVon = "PrioritaatVon";
        /// <summary>
        /// Month and year of the start of a range and, with the Bis suffix, of its end; these are
        /// four separate keys.
        /// </summary>
        public const string SelectMonth = "SelectMonth";
        public const string SelectMonthBis = "SelectMonthBis";
        public const string SelectYear = "SelectYear";
        public const string SelectYearBis = "SelectYearBis";
        public const string SelectedSkills = "SelectedSkills";
        public const string Status = "Status";
        public const string ToSentTyp = "ToSentTyp";
        public const string UrlaubsuebersichtDreiSpaltenAnzeigen = "UrlaubsuebersichtDreiSpaltenAnzeigen";
        public const string VerfallsFixDatum = "VerfallsFixDatum";
        public const string VerfallsYear = "VerfallsYear";
        /// <summary>
        /// Von and Bis are separate keys from stringVon, stringKW, dpKWVon and dpKWBis; Year and
        /// Jahr are likewise two keys, not one.
        /// </summary>
        public const string Von = "Von";
        public const string Year = "Year";
        public const string chkDisplayOrgUnits = "chkDisplayOrgUnits";
        public const string chkDisplayPersonalNumber = "chkDisplayPersonalNumber";
        public const string chkIgnoreApplicationEntries = "chkIgnoreApplicationEntries";
        /// <summary>
        /// A key of its own, not an alias of chkIgnoreApplicationEntries; the same holds for
        /// chkPrintLegend2.
        /// </summary>
        public const string chkIgnoreApplicationEntries2 = "chkIgnoreApplicationEntries2";
        public const string chkLeaveColumn = "chkLeaveColumn";
        public const string chkPlain = "chkPlain";
        public const string chkPrintHolidays = "chkPrintHolidays";
        public const string chkPrintLeaveTable = "chkPrintLeaveTable";
        public const string chkPrintLegend = "chkPrintLegend";
        public const string chkPrintLegend2 = "chkPrintLegend2";
        public const string chkPrintProjects = "chkPrintProjects";
        public const string chkPrintSickLeave = "chkPrintSickLeave";
        public const string chkPrintSubstitutes = "chkPrintSubstitutes";
        public const string chkRemLeaveColumn = "chkRemLeaveColumn";
        public const string chkShowHolidays = "chkShowHolidays";
        /// <summary>
        /// Like every chk key, it is named after a check box but stored as a plain key; this class
        /// holds no values or defaults.
        /// </summary>
        public const string chkSkipUserWithoutData = "chkSkipUserWithoutData";
        public const string dpKWVon = "dpKWVon";
        public const string istHochformat = "istHochformat";
        public const string printStellvetretung = "printStellvetretung";
        public const string stringKW = "stringKW";
        public const string stringVon = "stringVon";
    }
}
