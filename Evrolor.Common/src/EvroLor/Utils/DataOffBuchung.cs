using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// A booking read from a fingerprint terminal.
    /// </summary>
    public class DataOffBuchung
    {
        public int MachineId { get; set; }

        public ulong UserId { get; set; }

        public DateTimeOffset TimeStamp { get; set; }

        public BuchungTyp buchungTyp { get; set; }

        public string Comment { get; set; }
    }
}
