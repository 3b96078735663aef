/*
 * String constants shared by database code: two TABLE_ values and many EINSTELLUNG_ values, where
 * the string value, not the constant's name, is what any comparison sees. Being const fields, the
 * values are copied into every assembly compiled against them, so changing one also requires
 * rebuilding those callers. Any stored data already holding the old string would no longer match.
 * The class has no behavior of its own.
 */
namespace Evrolor.CommonDatabase.Core
{
	public class DBConst
	{
        /// <summary>
        /// Table name value; the value is English although the constant name is German.
        /// </summary>
        public const string TABLE_EINSTELLUNG = "TimeSetting";

        /// <summary>
        /// The three Uebergeordnet values share one prefix and differ only in the suffix, spelled
        /// as in their constant names.
        /// </summary>
        public const string EINSTELLUNG_UEBERGEORDNETE_EINSTELLUNGEN_VERWENDEN = 
                                        "UebergeordnetVerwenden";
        public const string EINSTELLUNG_UEBERGEORDNETE_EINSTELLUNGEN_ALGEMEIN =
                                        "UebergeordnetAlgemein";
        public const string EINSTELLUNG_UEBERGEORDNETE_EINSTELLUNGEN_UBERSTUNDEN =
                                        "UebergeordnetUberstunden";
        /// <summary>
        /// UeberstundenMax and UeberstundenKontoMax are distinct strings; pick by value, since the
        /// constant names differ only by KONTO.
        /// </summary>
        public const string EINSTELLUNG_UEBERSTUNDEN_MAXIMAL = 
                                        "UeberstundenMax";
        public const string EINSTELLUNG_UEBERSTUNDEN_VERFALL = 
                                        "UeberstundenVerfall";
        public const string EINSTELLUNG_UEBERSTUNDEN_KONTO_MAXIMAL = 
                                        "UeberstundenKontoMax";
        public const string EINSTELLUNG_UEBERSTUNDEN_AUSZAHLEN =
                                        "UeberstundenAuszahlen";
        public const string EINSTELLUNG_MINUSSTUNDEN_VERRECHNEN =
                                        "MinusstundenVerrechnen";
        /// <summary>
        /// These two values differ only in the leading word, Akt versus Gleich.
        /// </summary>
        public const string EINSTELLUNG_AKT_TAG_IM_SALDO_BERUECKSICHTIGEN =
                                        "AktTagImSaldoBeruecksichtigen";
        public const string EINSTELLUNG_GLEICH_TAGE_IM_SALDO_BERUECKSICHTIGEN =
                                        "GleichTageImSaldoBeruecksichtigen";
        public const string EINSTELLUNG_JUGENDLICHER =
                                        "Jugendlicher";
        public const string EINSTELLUNG_MUTTER =
                                        "Mutter";
        public const string EINSTELLUNG_SOZIALVERSICHERUNGSPFLICHT =
                                        "Sozialversicherungspflicht";
        public const string EINSTELLUNG_MINDESTLOHNPFLICHT =
                                        "Mindestlohnpflicht";
        public const string EINSTELLUNG_KLEINSTARBEITNEHMER =
                                        "Kleinstarbeitnehmer";
        public const string EINSTELLUNG_RUESTZEIT =
                                        "Ruestzeit";
        public const string EINSTELLUNG_ZEITERFASSUNG_AKTIV =
                                        "ZeiterfassungAktiv";
        public const string EINSTELLUNG_SHOW_BTN_NEW_TIMETABLEENTRY =
                                        "ShowBtnNewTimeTableEntry";
        public const string EINSTELLUNG_PREDEFINED_ABSENCE =
                                        "PredefinedAbsence";
        public const string EINSTELLUNG_KEINE_ZEIT_BUCHUNGEN =
                                        "KeineZeitBuchungen";
        /// <summary>
        /// The value uses the capitalization KernArbeitsZeit, unlike the
        /// Kernarbeitszeit1Start-style values below, so a case-sensitive prefix match would not
        /// group them.
        /// </summary>
        public const string EINSTELLUNG_KERNARBEITSZEIT_MAIL_SENDEN =
                                        "KernArbeitsZeitMailSenden";
        public const string EINSTELLUNG_ZEITERFASSUNG_AKTIV_SEIT =
                                        "ZeiterfassungAktivSeit";
        public const string EINSTELLUNG_MAXIMALLOHN_GERINGF_BESCH =
                                        "MaximallohnGeringfBesch";
        public const string EINSTELLUNG_MINDESTLOHN =
                                        "Mindestlohn";
        /// <summary>
        /// These two carry the TABLE_ prefix like TABLE_EINSTELLUNG although they sit among the
        /// EINSTELLUNG_ values; their strings differ only by the Sonderkonto suffix.
        /// </summary>
        public const string TABLE_UEBERSTUNDEN = "TimeUeberstunden";
        public const string TABLE_UEBERSTUNDEN_SONDERKONTO =
                                        "TimeUeberstundenSonderkonto";
        /// <summary>
        /// The value LetzteNachtpruefung is shorter than the constant name suggests; code must use
        /// this exact string.
        /// </summary>
        public const string EINSTELLUNG_LETZTE_NAECHTLICHE_PRUEFUNG =
                                        "LetzteNachtpruefung";
        /// <summary>
        /// Two numbered windows, each a Start and Ende pair: values are Kernarbeitszeit plus the
        /// number plus Start or Ende.
        /// </summary>
        public const string EINSTELLUNG_KERNARBEITSZEIT_1_START =
                                        "Kernarbeitszeit1Start";
        public const string EINSTELLUNG_KERNARBEITSZEIT_1_ENDE =
                                        "Kernarbeitszeit1Ende";
        public const string EINSTELLUNG_KERNARBEITSZEIT_2_START =
                                        "Kernarbeitszeit2Start";
        public const string EINSTELLUNG_KERNARBEITSZEIT_2_ENDE =
                                        "Kernarbeitszeit2Ende";
        public const string EINSTELLUNG_BERECHNUNGSVERF_AUTOM_PAUSENABZUG =
                                        "BerechnungsverfAutomPausenabzug";
        /// <summary>
        /// NettozeitAktiv here and NettozeitAktiviert further down are two different values that
        /// differ only in their ending.
        /// </summary>
        public const string EINSTELLUNG_NETTOZEIT_AKTIV =
                                        "NettozeitAktiv";
        /// <summary>
        /// Fourteen values follow one pattern, NettozeitVon_ or NettozeitBis_ plus a two-letter
        /// weekday suffix from MO to SO, one Von and Bis pair per day.
        /// </summary>
        public const string EINSTELLUNG_NETTOZEIT_VON_MO =
                                        "NettozeitVon_MO";
        public const string EINSTELLUNG_NETTOZEIT_BIS_MO =
                                        "NettozeitBis_MO";
        public const string EINSTELLUNG_NETTOZEIT_VON_DI =
                                        "NettozeitVon_DI";
        public const string EINSTELLUNG_NETTOZEIT_BIS_DI =
                                        "NettozeitBis_DI";
        public const string EINSTELLUNG_NETTOZEIT_VON_MI =
                                        "NettozeitVon_MI";
        public const string EINSTELLUNG_NETTOZEIT_BIS_MI =
                                        "NettozeitBis_MI";
        public const string EINSTELLUNG_NETTOZEIT_VON_DO =
                                        "NettozeitVon_DO";
        public const string EINSTELLUNG_NETTOZEIT_BIS_DO =
                                        "NettozeitBis_DO";
        public const string EINSTELLUNG_NETTOZEIT_VON_FR =
                                        "NettozeitVon_FR";
        public const string EINSTELLUNG_NETTOZEIT_BIS_FR =
                                        "NettozeitBis_FR";
        public const string EINSTELLUNG_NETTOZEIT_VON_SA =
                                        "NettozeitVon_SA";
        public const string EINSTELLUNG_NETTOZEIT_BIS_SA =
                                        "NettozeitBis_SA";
        public const string EINSTELLUNG_NETTOZEIT_VON_SO =
                                        "NettozeitVon_SO";
        public const string EINSTELLUNG_NETTOZEIT_BIS_SO =
											"NettozeitBis_SO";
		/// <summary>
		/// Paired values for a start text and an end text.
		/// </summary>
		public const string EINSTELLUNG_ANFANGSZEITTEXT =
											"AnfangsZeitText";
		public const string EINSTELLUNG_ENDEZEITTEXT =
											"EndeZeitText";
		public const string EINSTELLUNG_NETTOZEIT_IST_GLOBAL_AKTIVIERT =
											"NettozeitAktiviert";
		/// <summary>
		/// The value is IsPendingValidation, with an Is prefix unlike its neighbors, so it cannot
		/// be built from the constant name.
		/// </summary>
		public const string EINSTELLUNG_PANDING_VALIDATION_AKTIVIERT =
											"IsPendingValidation";
        public const string EINSTELLUNG_MAX_ARBEITS_ZEIT =
                                            "MaxArbeitsZeit";
        /// <summary>
        /// The value is PauseSettingsParent, not a transcription of the constant name.
        /// </summary>
        public const string EINSTELLUNG_PAUSEN_PARENT_STATUS =
                                            "PauseSettingsParent";
        public const string EINSTELLUNG_ZUSCHLAG_AKTIV =
                                            "ZuschlagAktiv";
        /// <summary>
        /// The value shortens MITARBEITER to MA, giving ZuschlagAktivMA next to ZuschlagAktiv.
        /// </summary>
        public const string EINSTELLUNG_ZUSCHLAG_AKTIV_MITARBEITER =
                                            "ZuschlagAktivMA";
        public const string EINSTELLUNG_ZUSCHLAG_AUTO_UMWANDLUNG =
                                            "ZuschlagAutoUmwandlung";
        public const string EINSTELLUNG_ZUSCHLAG_MIT_RUESTZEIT =
                                            "ZuschlagMitRuestzeit";
        public const string EINSTELLUNG_ZUSCHLAG_MIT_VORMONATSSALDO =
                                            "ZuschlagMitVormonatssaldo";
        /// <summary>
        /// Value and constant name are both English, unlike the German-named Zuschlag values above.
        /// </summary>
        public const string EINSTELLUNG_DOUBLE_HOLIDAY_SURCHARGE_ON_WEEKEND =
                                            "DoubleHolidaySurchargeOnWeekend";
    }
}
