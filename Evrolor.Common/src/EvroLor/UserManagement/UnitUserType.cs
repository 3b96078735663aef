namespace EvroLor.UserManagement
{
    /// <summary>
    /// How a user belongs to a unit. None (0) is the normal membership and so the same as User;
    /// Alias and ALIAS are one kind under two names.
    /// </summary>
    public enum UnitUserType
    {
        None = 0,
        User = None,
        ALIAS,
        Alias = ALIAS,
        CONTROL,
        ONLY_PRIORITY,
        Manager,
        Representative,
        AssistantAssignment,
        LogonAssignment,
        Absence,
        Flexible,
        Service,
        Stell,
        Sub,
        All,
        DoesntMatter
    }
}
