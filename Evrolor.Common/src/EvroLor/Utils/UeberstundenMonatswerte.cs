/*
 * Holds each stage of a month's overtime calculation as a separate settable value. The class
 * computes nothing, so no property is derived from another, and whoever fills it must keep related
 * stages consistent.
 */
namespace EvroLor.Utils
{
    /// <summary>
    /// The overtime account of a month, step by step (hours): the month's difference, what
    /// expired, what was capped, what was taken, and the standard and special accounts.
    /// </summary>
    public class UeberstundenMonatswerte
    {
        public double MonatSollIstDiff { get; set; }

        /// <summary>
        /// The month's settings, kept in the same record as the stage values.
        /// </summary>
        public double EinstellungMonatVerfall { get; set; }
        public double EinstellungMonatKappung { get; set; }
        public double EinstellungMaxStandardkonto { get; set; }

        /// <summary>
        /// Each Ist flag stands beside its amount, and both are set independently: nothing here
        /// checks that they agree.
        /// </summary>
        public bool IstVerfallen { get; set; }
        public double Verfallen { get; set; }
        public double NachVerfall { get; set; }

        public bool IstGekappt { get; set; }
        public double Gekappt { get; set; }
        public double NachKappung { get; set; }

        public bool IstEntnommen { get; set; }
        public double NachEntnahme { get; set; }

        /// <summary>
        /// Taken, paid out and withdrawn amounts per source; the withdrawn amount is stored, not
        /// summed from the other two.
        /// </summary>
        public double UeGenommenArbeitszeit { get; set; }
        public double UeAusgezahltArbeitszeit { get; set; }
        public double UeEntnommenArbeitszeit { get; set; }
        public double UeGenommenStandardkonto { get; set; }
        public double UeAusgezahltStandardkonto { get; set; }
        public double UeEntnommenStandardkonto { get; set; }
        public double UeGenommenSonderkonto { get; set; }
        public double UeAusgezahltSonderkonto { get; set; }
        public double UeEntnommenSonderkonto { get; set; }

        /// <summary>
        /// Standard account balances, listed from the previous month's balance to the current one.
        /// </summary>
        public double StandardkontoVormonat { get; set; }
        public double StandardkontoNachEntnahme { get; set; }
        public double StandardkontoNachArbeitszeitVerrechnung { get; set; }
        public bool IstStandardkontoMaxKappung { get; set; }
        public double StandardkontoUeberlauf { get; set; }
        public double StandardkontoNachKappung { get; set; }
        public double StandardkontoAktuell { get; set; }

        public double SonderkontoVormonat { get; set; }
        public double SonderkontoAktuell { get; set; }
    }
}
