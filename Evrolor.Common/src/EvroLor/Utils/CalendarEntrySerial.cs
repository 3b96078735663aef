using System;
using System.Collections.Generic;

namespace EvroLor.Utils
{
    /// <summary>
    /// The definition of a series of calendar entries, handed to the absence manager to create
    /// the series (its pattern: Evrolor.Common.Core.Serie.CalendarEntrySeriaDefinition).
    /// </summary>
    public class CalendarEntrySerial
    {
        /// <summary>
        /// The ID of the stored series (0 until it is stored).
        /// </summary>
        public ulong ID { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        /// <summary>
        /// Number of repetitions when the series ends after a count.
        /// </summary>
        public int Repeats { get; set; }

        public bool EveryWorkDay { get; set; }

        /// <summary>
        /// The days the pattern yields.
        /// </summary>
        public List<DateTime> Dates { get; set; }

        /// <summary>
        /// Days each entry of the series lasts beyond its first day (0: one day).
        /// </summary>
        public int EntryLength { get; set; }

        /// <summary>
        /// The entries are made even where deputies are absent themselves.
        /// </summary>
        public bool IgnoresDeputyEntries { get; set; }

        /// <summary>
        /// Days where an entry would collide with an existing one are left out.
        /// </summary>
        public bool SkipsCollisions { get; set; }
    }
}
