using System.Collections.Generic;
using Evrolor.Common.Core;

namespace EvroLor.Utils
{
    /// <summary>
    /// The working time of a day (hours) and the shifts it comes from.
    /// </summary>
    public class WorktimeInfo
    {
        public decimal? Worktime { get; set; }

        public List<Schicht> Schichten { get; set; } = new List<Schicht>();
    }
}
