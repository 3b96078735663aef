namespace EvroLor.UserManagement
{
    /// <summary>
    /// Which users a user list holds: the visible ones or the hidden ones.
    /// </summary>
    public enum LoginUserVisibility
    {
        VISIBLE = 0,
        INVISIBLE = 1
    }
}
