namespace Evrolor.Zeiterfassung.Data.Einstellungen
{
    /// <summary>
    /// The shared settings, with the merge of a parent level's values into this one.
    /// </summary>
    public class GemeinsamenEinstellungen : AbstractEinstellungen
    {
        public GemeinsamenEinstellungen()
        {
        }

        /// <summary>
        /// Takes over all shared settings of the given object.
        /// </summary>
        protected GemeinsamenEinstellungen(GemeinsamenEinstellungen quelle)
        {
            SwitchAlgemeinEinstellungen = quelle.SwitchAlgemeinEinstellungen;
            SwitchUberstundenEinstellungen = quelle.SwitchUberstundenEinstellungen;
            UebernehmeAllgemein(quelle);
            UebernehmeUeberstunden(quelle);
            BerechnungsverfAutomPausenabzug = quelle.BerechnungsverfAutomPausenabzug;
            PauseSettingsParent = quelle.PauseSettingsParent;
        }

        /// <summary>
        /// Takes the parent level's values for each group whose switch is null (inherit).
        /// </summary>
        public void UeberschreibeGemeinsEinstellungen(GemeinsamenEinstellungen uebergeordnet, bool? switchAlgemein, bool? switchUeberstunden)
        {
            if (!switchAlgemein.HasValue)
            {
                UebernehmeAllgemein(uebergeordnet);
            }
            if (!switchUeberstunden.HasValue)
            {
                UebernehmeUeberstunden(uebergeordnet);
            }
        }

        /// <summary>
        /// Takes the global values for each group whose switch is true.
        /// </summary>
        public void UeberschreibeGemeinsEinstellungenForGlobal(GlobaleEinstellungen global, bool? switchAlgemein, bool? switchUeberstunden)
        {
            if (switchAlgemein == true)
            {
                UebernehmeAllgemein(global);
            }
            if (switchUeberstunden == true)
            {
                UebernehmeUeberstunden(global);
            }
        }

        private void UebernehmeAllgemein(AbstractEinstellungen quelle)
        {
            ZeiterfassungAktiv = quelle.ZeiterfassungAktiv;
            ZeiterfassungAktivSeit = quelle.ZeiterfassungAktivSeit;
            Ruestzeit = quelle.Ruestzeit;
            Kernarbeitszeit1Von = quelle.Kernarbeitszeit1Von;
            Kernarbeitszeit1Bis = quelle.Kernarbeitszeit1Bis;
            Kernarbeitszeit2Von = quelle.Kernarbeitszeit2Von;
            Kernarbeitszeit2Bis = quelle.Kernarbeitszeit2Bis;
            ShowBtnNewTimeTableEntry = quelle.ShowBtnNewTimeTableEntry;
            PredefinedAbsence = quelle.PredefinedAbsence;
        }

        private void UebernehmeUeberstunden(AbstractEinstellungen quelle)
        {
            UeberstundenkontoMax = quelle.UeberstundenkontoMax;
            UeberstundenMonatMax = quelle.UeberstundenMonatMax;
            UeberstundenVerfall = quelle.UeberstundenVerfall;
            MinusstundenVerrechnen = quelle.MinusstundenVerrechnen;
            UeberstundenAuszahlen = quelle.UeberstundenAuszahlen;
        }
    }
}
