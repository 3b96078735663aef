/*
 * Carries one report row as settable properties without logic: which department and employee it
 * belongs to, flags that mark sum rows, the month's hours and overtime figures as TimeSpan values,
 * and the remaining leave as a number and as text.
 */
using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// A row of the department overtime report: an employee's month, or the sum of a department
    /// or of all.
    /// </summary>
    public class AbteilungListItemObject
    {
        public int AbteilungID { get; set; }
        public string AbteilungName { get; set; }
        public ulong MitarbeiterID { get; set; }
        public string MitarbeiterName { get; set; }
        /// <summary>
        /// Null when no closing date is set for the row.
        /// </summary>
        public DateTime? AbgeschlossenDatum { get; set; }
        public bool IsAbteilungSumme { get; set; }
        public bool IsGesamtSumme { get; set; }
        public bool InIndustriestunden { get; set; }

        /// <summary>
        /// These figures are TimeSpan values, so they can exceed 24 hours and can be negative, e.g.
        /// a negative MonatSaldoTS.
        /// </summary>
        public TimeSpan MonatSollTS { get; set; }
        public TimeSpan MonatIstTS { get; set; }
        public TimeSpan MonatSaldoTS { get; set; }
        public TimeSpan MonatUebertragTS { get; set; }
        public TimeSpan MonatGesamtTS { get; set; }
        public TimeSpan GenommenTS { get; set; }
        public TimeSpan AusbezahltTS { get; set; }
        public TimeSpan GutSchriftTS { get; set; }
        public TimeSpan ReduzierungTS { get; set; }
        public TimeSpan ZuschlageTS { get; set; }
        public TimeSpan ZuschlageTSTaxFree { get; set; }
        public TimeSpan ZuschlageBezahlenTaxTS { get; set; }
        public TimeSpan ZuschlageBezahlenTaxFreeTS { get; set; }
        public TimeSpan UeberstundenVerfallenTS { get; set; }
        public TimeSpan UeberstundenGekapptUmTS { get; set; }
        public TimeSpan UeberstundenNachEntnahmeTS { get; set; }
        public TimeSpan Verfall_KontoMaxTS { get; set; }
        public TimeSpan UeberstundenStandardTS { get; set; }

        /// <summary>
        /// Null when no figure is given; Resturlaub is set on its own and is not derived from
        /// ResturlaubDec here.
        /// </summary>
        public decimal? ResturlaubDec { get; set; }
        public string Resturlaub { get; set; }
    }
}
