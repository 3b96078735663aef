namespace EvroLor.UserManagement
{
    /// <summary>
    /// The part a user has in a unit, as the flags the unit queries take (GetLeaderOrgUnitOfUser:
    /// 1 assistant, 2 leader, 3 either).
    /// </summary>
    public enum EnumAccessRight
    {
        Leader = 2
    }
}
