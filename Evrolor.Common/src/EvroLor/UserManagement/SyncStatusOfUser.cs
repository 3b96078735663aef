namespace EvroLor.UserManagement
{
    /// <summary>
    /// Whether the calendar sync of one kind is switched on for a user.
    /// </summary>
    public class SyncStatusOfUser
    {
        public ulong UserId { get; set; }

        public bool IsChecked { get; set; }
    }
}
