using System;
using System.Collections.Generic;
using System.Linq;

namespace EvroLor.Utils
{
    /// <summary>
    /// The surcharge rates over time.
    /// </summary>
    public class ZuschlagEinstellungen : List<Zuschlag>
    {
        /// <summary>
        /// The rate of the combination valid on the day: the one with the latest GueltigVon on or
        /// before it, or null.
        /// </summary>
        private Zuschlag Gueltig(DateTime tag, ZuschlagComb comb)
        {
            return this.Where(z => z.Comb == comb && z.GueltigVon.Date <= tag.Date)
                       .OrderByDescending(z => z.GueltigVon)
                       .FirstOrDefault();
        }

        /// <summary>
        /// The percentage of the combination on the day, 0 when none is set.
        /// </summary>
        public int GetZuschlagValue(DateTime tag, ZuschlagComb comb)
        {
            Zuschlag zuschlag = Gueltig(tag, comb);
            return zuschlag != null ? zuschlag.Prozent : 0;
        }

        public bool IsTaxFree(DateTime tag, ZuschlagComb comb)
        {
            Zuschlag zuschlag = Gueltig(tag, comb);
            return zuschlag != null && zuschlag.IsTaxFree;
        }
    }
}
