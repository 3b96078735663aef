using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// From when on (gueltigVon) an automatic working time of a length (von) applies.
    /// </summary>
    public class AutoWorktimeDefinition
    {
        public long id { get; set; }

        public DateTime gueltigVon { get; set; }

        public TimeSpan von { get; set; }
    }
}
