using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// An entry of the log: what happened, to which object, by whom and when.
    /// </summary>
    public class Protokoll
    {
        public string Text { get; set; }

        public LogKategorie Kategorie { get; set; }

        public LogKontextTyp KontextTyp { get; set; }

        public ulong KontextId { get; set; }

        public ulong Benutzer { get; set; }

        public DateTime Datum { get; set; }
    }
}
