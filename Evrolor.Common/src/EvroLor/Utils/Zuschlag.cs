using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// A surcharge rate: the percentage paid for a combination of conditions from a date on,
    /// taxed or tax-free.
    /// </summary>
    public class Zuschlag
    {
        public ZuschlagComb Comb { get; set; }

        public int Prozent { get; set; }

        public bool IsTaxFree { get; set; }

        public DateTime GueltigVon { get; set; }
    }
}
