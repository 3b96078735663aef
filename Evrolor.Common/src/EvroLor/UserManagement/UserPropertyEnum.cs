namespace EvroLor.UserManagement
{
    /// <summary>
    /// Single properties of a user that are saved on their own.
    /// </summary>
    public enum UserPropertyEnum
    {
        PropFirstName,
        PropSurName,
        PropLoginName,
        SID,
        sapNumber
    }
}
