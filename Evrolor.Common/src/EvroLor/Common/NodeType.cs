namespace EvroLor.Common
{
    /// <summary>
    /// What a node of the unit tree (OrgUnitVM) stands for: a department or an employee in it.
    /// </summary>
    public enum NodeType
    {
        Abteilung,
        Mitarbeiter
    }
}
