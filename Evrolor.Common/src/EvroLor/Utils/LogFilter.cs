using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// What the log view shows: a period, a category (-1 for all) and a text to search for.
    /// </summary>
    public class LogFilter
    {
        public DateTime? Von { get; set; }

        public DateTime? Bis { get; set; }

        public LogKategorie Kategorie { get; set; }

        public string Text { get; set; }
    }
}
