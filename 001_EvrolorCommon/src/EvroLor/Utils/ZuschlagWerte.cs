using System;
using System.Collections.Generic;
using System.Linq;

namespace EvroLor.Utils
{
    /// <summary>
    /// The surcharges of a user in a month, with the surcharge balances carried over from the
    /// month before.
    /// </summary>
    public class ZuschlagWerte
    {
        public ulong UserId { get; private set; }

        public int Jahr { get; private set; }

        public int Monat { get; private set; }

        public List<ZuschlagProTag> Werte { get; set; } = new List<ZuschlagProTag>();

        public TimeSpan VorMonatTax { get; set; }

        public TimeSpan VorMonatTaxFree { get; set; }

        public ZuschlagWerte(ulong userId, int jahr, int monat)
        {
            UserId = userId;
            Jahr = jahr;
            Monat = monat;
        }

        /// <summary>
        /// All surcharges of the month.
        /// </summary>
        public List<ZuschlagProTag> GetValuesOfMonat()
        {
            return Werte.Where(w => w.Tag.Year == Jahr && w.Tag.Month == Monat).ToList();
        }

        /// <summary>
        /// The surcharges of the month as time (Period Prozent).
        /// </summary>
        public List<ZuschlagProTag> GetValuesOfMonatOfProzent()
        {
            return GetValuesOfMonat().Where(w => w.Period == ZuschlagPeriod.Prozent).ToList();
        }

        /// <summary>
        /// The surcharges of the month with both the times they are paid for and the
        /// surcharges as time, for saving the month.
        /// </summary>
        public List<ZuschlagProTag> GetValuesOfMonatWithProzent()
        {
            return GetValuesOfMonat().Where(w => w.Period == ZuschlagPeriod.Day || w.Period == ZuschlagPeriod.Prozent).ToList();
        }

        /// <summary>
        /// The surcharge time earned in the month of the given date, taxed or tax-free.
        /// </summary>
        public TimeSpan GetSumOfMonatOfProzent(DateTime monat, bool isTaxFree = false)
        {
            return Sum(monat, ZuschlagPeriod.Prozent, isTaxFree);
        }

        /// <summary>
        /// The working time surcharges are paid for in the month of the given date, taxed or
        /// tax-free.
        /// </summary>
        public TimeSpan GetSumOfMonatOfArbeitszeit(DateTime monat, bool isTaxFree)
        {
            return Sum(monat, ZuschlagPeriod.Day, isTaxFree);
        }

        private TimeSpan Sum(DateTime monat, ZuschlagPeriod period, bool isTaxFree)
        {
            return new TimeSpan(Werte.Where(w => w.Tag.Year == monat.Year && w.Tag.Month == monat.Month
                                                 && w.Period == period && w.IsTaxFree == isTaxFree)
                                     .Sum(w => w.Value.Ticks));
        }
    }
}
