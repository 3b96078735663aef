namespace EvroLor.Utils
{
    /// <summary>
    /// A change other clients have to take over: what kind of data changed, and for which user
    /// (0 for all).
    /// </summary>
    public class SyncObject
    {
        public SyncTypEnum SyncTyp { get; set; }

        public int SubTyp { get; set; }

        public ulong UserId { get; set; }
    }
}
