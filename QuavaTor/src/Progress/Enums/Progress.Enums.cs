/*
 * ProgressUnit names kinds of progress data, and ProgressWorktype names jobs with fixed numbers.
 */
namespace QuavaTor.Progress.Enums
{
    public enum ProgressUnit
    {
        Worktype,
        Parameter,
        Facade,
        MsgErfolgreich,
        TitleErfolgreich
    }

    /// <summary>
    /// The numbers skip 0 and 3, so default(ProgressWorktype) matches no job.
    /// </summary>
    public enum ProgressWorktype
    {
        AlleMonatszwischenstaendeAktualisieren = 1,
        AbteilungMonatszwischenstaendeAktualisieren = 2,
        JahreswerteMitarbeiterUeberpruefen = 4,
        Mitarbeiter_ShadowTableUpdate = 5,
        Abteilung_ShadowTableUpdate = 6,
        All_ShadowTableUpdate = 7,
        NeuesJahrErstellen = 8,
        FingerManager = 9
    }
}
