using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// A surcharge earned on a day: the time it is paid for under one combination of conditions
    /// (Period Day), or the surcharge itself as time (Period Prozent), taxed or tax-free.
    /// </summary>
    public class ZuschlagProTag
    {
        public DateTime Tag { get; set; }

        public ZuschlagComb Comb { get; set; }

        public ZuschlagPeriod Period { get; set; }

        public bool IsTaxFree { get; set; }

        public TimeSpan Value { get; set; }

        /// <summary>
        /// The place of the surcharge kind in lists (the order of ZuschlagComb).
        /// </summary>
        public int Position
        {
            get { return (int)Comb; }
        }
    }
}
