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
        /// The surcharges of the month as time (Period Prozent, and monat for the values set
        /// for the whole month).
        /// </summary>
        public List<ZuschlagProTag> GetValuesOfMonatOfProzent()
        {
            return GetValuesOfMonat().Where(w => w.Period == ZuschlagPeriod.Prozent || w.Period == ZuschlagPeriod.monat).ToList();
        }

        /// <summary>
        /// The surcharges of the month with both the times they are paid for and the
        /// surcharges as time, and the values set for the whole month, for saving the month.
        /// </summary>
        public List<ZuschlagProTag> GetValuesOfMonatWithProzent()
        {
            return GetValuesOfMonat().ToList();
        }

        /// <summary>
        /// Sets the surcharge of one kind for the whole month (Period monat, on the given first
        /// day of the month): the time it is paid for, turned into the surcharge as time by its
        /// rate in percent. An earlier month value of that kind is replaced.
        /// </summary>
        public void AddMonatValue(ZuschlagComb comb, DateTime monat, TimeSpan arbeitszeit, int prozent, bool isTaxFree)
        {
            DeteleMonatValue(comb, monat);
            Werte.Add(new ZuschlagProTag
            {
                Tag = monat,
                Comb = comb,
                Period = ZuschlagPeriod.monat,
                IsTaxFree = isTaxFree,
                Value = TimeSpan.FromTicks(arbeitszeit.Ticks * prozent / 100)
            });
        }

        /// <summary>
        /// Removes the month value of one kind in the month of the given date.
        /// </summary>
        public void DeteleMonatValue(ZuschlagComb comb, DateTime monat)
        {
            Werte.RemoveAll(w => w.Period == ZuschlagPeriod.monat && w.Comb == comb
                                 && w.Tag.Year == monat.Year && w.Tag.Month == monat.Month);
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

        /// <summary>
        /// The taxed surcharge balance at the end of the month: the balance carried over from the
        /// month before plus the surcharge time earned in the month.
        /// </summary>
        public TimeSpan SaldoMonatTax()
        {
            return VorMonatTax + GetSumOfMonatOfProzent(new DateTime(Jahr, Monat, 1), false);
        }

        /// <summary>
        /// As SaldoMonatTax, for the tax-free surcharges.
        /// </summary>
        public TimeSpan SaldoMonatTaxFree()
        {
            return VorMonatTaxFree + GetSumOfMonatOfProzent(new DateTime(Jahr, Monat, 1), true);
        }

        private TimeSpan Sum(DateTime monat, ZuschlagPeriod period, bool isTaxFree)
        {
            return new TimeSpan(Werte.Where(w => w.Tag.Year == monat.Year && w.Tag.Month == monat.Month
                                                 && w.Period == period && w.IsTaxFree == isTaxFree)
                                     .Sum(w => w.Value.Ticks));
        }
    }
}
