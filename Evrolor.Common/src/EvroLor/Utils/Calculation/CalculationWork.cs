using System;

namespace EvroLor.Utils.Calculation
{
    /// <summary>
    /// A pending recalculation for a user: of which kind (CalculationTyp as number) and from which
    /// day on (null: all of it).
    /// </summary>
    public class CalculationWork
    {
        public ulong workId { get; set; }

        public ulong userid { get; set; }

        public int typ { get; set; }

        public string typString { get; set; }

        public DateTime? start { get; set; }
    }
}
