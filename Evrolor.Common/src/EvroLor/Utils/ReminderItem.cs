namespace EvroLor.Utils
{
    /// <summary>
    /// A reminder that was sent: to which address, about which user, of which kind.
    /// </summary>
    public class ReminderItem
    {
        public ulong userId { get; set; }

        public string recipient { get; set; }

        public int typ { get; set; }
    }
}
