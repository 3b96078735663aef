using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// A booking to be created, e.g. from a fingerprint terminal.
    /// </summary>
    public class TimeTableEntryRequest
    {
        public ulong UserID { get; set; }

        public DateTimeOffset TimeStamp { get; set; }

        public bool IsStart { get; set; }

        public int TypeID { get; set; }

        public string Comment { get; set; }

        public bool IsPending { get; set; }

        public bool isFingerEntry { get; set; }
    }
}
