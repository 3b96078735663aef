namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// Whether the overtime of the absence management may be carried over into the time tracking
    /// for an employee; when not, Fehler says why.
    /// </summary>
    public class UebertragSpeicherbarStatus
    {
        public bool Erfolgreich { get; set; }

        public UebertragSpeicherbarStatusFehler Fehler { get; set; }
    }

    public enum UebertragSpeicherbarStatusFehler
    {
        ZEnichtKonfiguriert = 0,
        VorZeiterfassungsaktivierung,
        ToViewRights,
        KeinAbteilungsleiterEintritt,
        MonatAbschlussVorhanden,
        ZeiterfassungIstNichtAktiv,
        BerechtigungRechteFehlt
    }
}
