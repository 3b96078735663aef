namespace EvroLor.Common
{
    /// <summary>
    /// How the unit tree selects departments: the one unit only (the default of the tree control),
    /// the unit with all units below it, no unit, or one of the modes the selection dialogs pass.
    /// </summary>
    public enum EnumAbtAuswahlHierarchisch
    {
        NurEineAbteilung,
        AlleAbteilungen,
        KeineAbteilung,
        Hierarchisch,
        alle,
        Next,
        NextWithAllChilds,
        None,
        CheckBox,
        Ansprechpartner,
        Other
    }
}
