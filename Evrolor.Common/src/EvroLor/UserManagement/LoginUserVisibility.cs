namespace EvroLor.UserManagement
{
    /// <summary>
    /// Which users a user list holds: the visible ones or the hidden ones (the value of the
    /// user's appVisible flag).
    /// </summary>
    public enum LoginUserVisibility
    {
        VISIBLE = 1,
        INVISIBLE = 0
    }
}
