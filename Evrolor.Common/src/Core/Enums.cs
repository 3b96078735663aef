namespace Evrolor.Common.Core
{
    /// <summary>
    /// Kind of a group, stored in Gruppe.typId (1 = group whose members work in shifts).
    /// </summary>
    public enum GruppenTyp
    {
        Unbestimmt = 0,
        Zeitarbeitgruppe = 1,
        ZeitprofilGruppe = 2,
        Abwesenheit = 3
    }

    /// <summary>
    /// Status filter of the shift search. The program names the values both ways.
    /// </summary>
    public enum SchichtStatus
    {
        Alle = 0,
        NurAktive = 1,
        NurInaktive = 2,
        alle = Alle,
        aktive = NurAktive,
        inaktive = NurInaktive
    }

    /// <summary>
    /// Status filter of the time profile search. The program names the values three ways.
    /// </summary>
    public enum ZeitprofilStatus
    {
        All = 0,
        Active = 1,
        Inactive = 2,
        ALLE = All,
        AKTIV = Active,
        INAKTIV = Inactive,
        None = All,
        Aktiv = Active,
        Inaktiv = Inactive
    }
}
