namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Whose personnel-file security the tab edits: one employee's or a security group's.
    /// </summary>
    public enum TabPersonalAkteSicherheitKontext
    {
        User,
        Gruppe
    }
}
